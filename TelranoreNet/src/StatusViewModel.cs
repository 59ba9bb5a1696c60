using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace Telranor.eNet
{
    /// <summary>
    /// What the status bar of the main window shows: the general status, the specific (call and
    /// task) status, each with its colour, and the time since the connection timer started. The
    /// three status text blocks share this as their data context; StatusManager fills it.
    /// </summary>
    public class StatusViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private DispatcherTimer _connectionTimer;
        private DateTime _connectionStartTime;

        private string _generalStatusText = "";
        private System.Drawing.Color _generalStatusColor = System.Drawing.Color.Black;
        private string _specificStatusText = "";
        private System.Drawing.Color _specificStatusColor = System.Drawing.Color.Black;
        private string _connectionTimerText = "";

        public string GeneralStatusText
        {
            get => _generalStatusText;
            private set { _generalStatusText = value; NotifyPropertyChanged(nameof(GeneralStatusText)); }
        }

        public System.Drawing.Color GeneralStatusColor
        {
            get => _generalStatusColor;
            private set { _generalStatusColor = value; NotifyPropertyChanged(nameof(GeneralStatusColor)); NotifyPropertyChanged(nameof(GeneralStatusBrush)); }
        }

        public System.Windows.Media.Brush GeneralStatusBrush => ToBrush(_generalStatusColor);

        public string SpecificStatusText
        {
            get => _specificStatusText;
            private set { _specificStatusText = value; NotifyPropertyChanged(nameof(SpecificStatusText)); }
        }

        public System.Drawing.Color SpecificStatusColor
        {
            get => _specificStatusColor;
            private set { _specificStatusColor = value; NotifyPropertyChanged(nameof(SpecificStatusColor)); NotifyPropertyChanged(nameof(SpecificStatusBrush)); }
        }

        public System.Windows.Media.Brush SpecificStatusBrush => ToBrush(_specificStatusColor);

        /// <summary>
        /// "m:ss" (or "h:mm:ss") since StartConnectionTimer; empty while the timer is stopped.
        /// </summary>
        public string ConnectionTimerText
        {
            get => _connectionTimerText;
            private set { _connectionTimerText = value; NotifyPropertyChanged(nameof(ConnectionTimerText)); }
        }

        /// <summary>
        /// Shows the status in the line of its type. ClearStatus blanks that line.
        /// </summary>
        public void UpdateStatus(Status status)
        {
            string text = status.Id == Status.Ids.ClearStatus ? "" : status.Text ?? "";
            if (status.Type == Status.Types.General)
            {
                GeneralStatusText = text;
                GeneralStatusColor = status.Color;
            }
            else
            {
                SpecificStatusText = text;
                SpecificStatusColor = status.Color;
            }
        }

        public void StartConnectionTimer()
        {
            _connectionStartTime = DateTime.Now;
            if (_connectionTimer == null)
            {
                _connectionTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                _connectionTimer.Tick += (sender, args) => UpdateConnectionTimerText();
            }
            UpdateConnectionTimerText();
            _connectionTimer.Start();
        }

        public void StopConnectionTimer()
        {
            _connectionTimer?.Stop();
            ConnectionTimerText = "";
        }

        private void UpdateConnectionTimerText()
        {
            var elapsed = DateTime.Now - _connectionStartTime;
            ConnectionTimerText = elapsed.TotalHours >= 1 ? elapsed.ToString(@"h\:mm\:ss") : elapsed.ToString(@"m\:ss");
        }

        private static System.Windows.Media.Brush ToBrush(System.Drawing.Color color)
        {
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
