/*
 * Hosts a ReadMessageControl in its own window, owned by and centred on the main window. The
 * window title follows the subject box, and the window closes when the control's close button is
 * clicked. When the server's close-after setting is positive, a one-shot timer closes the window
 * after that many seconds. The timer is disposed when the window closes.
 */
using NLog;
using System;
using System.Threading;
using System.Windows;

namespace Telranor.eNet.Messenger
{
    public partial class ReadMessageWindow : Window
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly ServerSettingsService _serverSettingsService;
        private readonly Timer _closeWindowTimer;
        private const string DEFAULT_WINDOW_TITLE = "Read Message";
        
        public ReadMessageControl Control { get; }
        
        public ReadMessageWindow(
            Authorization.AuthService authService,
            Video.Services.IVideoService videoService,
            IMainWindow mainWindow,
            DeviceService deviceService,
            ServerSettingsService serverSettingsService)
        {
            InitializeComponent();

            Control = new ReadMessageControl(authService, videoService, mainWindow, deviceService);
            _rootGrid.Children.Add(Control);

            Icon = Globals.Settings.GetIcon();
            Control.OnCloseButtonClicked += OnCloseButtonClicked;
            Control._subjectTextBox.TextChanged += OnSubjectChanged;
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Closed += OnClosed;
            
            this._serverSettingsService = serverSettingsService;
            // A null settings service makes this comparison false, so no timer is created.
            if (this._serverSettingsService?.CloseMessageWindowAfterTimeInSeconds > 0)
            {
                this._closeWindowTimer = new Timer(CloseWindowTimer);
                // A period of 0 makes the timer fire only once; a setting of 30 seconds gives a
                // due time of 30000 ms.
                this._closeWindowTimer.Change(Convert.ToInt32(TimeSpan.FromSeconds(this._serverSettingsService.CloseMessageWindowAfterTimeInSeconds).TotalMilliseconds), 0);
            }
        }
        
        private void OnSubjectChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // An empty subject falls back to "Read Message".
            if (string.IsNullOrEmpty(this.Control._subjectTextBox.Text))
            {
                Title = DEFAULT_WINDOW_TITLE;
                return;
            }
            Title = this.Control._subjectTextBox.Text;
        }
        
        private void OnCloseButtonClicked(object sender, EventArgs e)
        {
            Close();
        }
        
        private void OnClosed(object sender, EventArgs eventArgs)
        {
            if (this._closeWindowTimer != null)
            {
                // Disposing the timer keeps it from firing after the window has been closed by
                // hand.
                this._closeWindowTimer.Dispose();
            }
        }
        
        private void CloseWindowTimer(object state)
        {
            Messenger.Message message = this.Control?.Message;
            // The log uses the message's TransactionId, falling back to its Id when that is null.
            _logger.Info($"Closing read message window ({message?.TransactionId ?? message?.Id}) due to opened time {this._serverSettingsService.CloseMessageWindowAfterTimeInSeconds} seconds");
            // The timer callback runs on a thread-pool thread, so Close is sent to the UI
            // dispatcher.
            Application.Current.Dispatcher.Invoke(() => this.Close());
        }
    }
    
}
