/*
 * Wraps one IAlert for display, forwarding its fields and keeping a refreshable relative-age text
 * that raises PropertyChanged so bound views update.
 */
using Telranor.eNet.Messenger;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Telranor.eNet.Alert
{
    public class AlertViewModel : INotifyPropertyChanged
    {
        public AlertType Type => Alert.Type;
        public Priorities Priority => Alert.Priority;
        public string From => Alert.From;
        public string Info => Alert.Info;
        public DateTime CreatedTime => Alert.CreatedTime;
        public IAlert Alert { get; }

        private string _timeAgoText;
        public string TimeAgoText
        {
            get => _timeAgoText;
            set
            {
                // Only a real change raises the event, so refreshing with the same text does not
                // notify listeners.
                if (_timeAgoText != value)
                {
                    _timeAgoText = value;
                    OnPropertyChanged(nameof(TimeAgoText));
                }
            }
        }

        /// <summary>
        /// Set once in the constructor; changing it later raises no notification.
        /// </summary>
        public bool CanOpen { get; set; } = true;

        public AlertViewModel(IAlert alert)
        {
            Alert = alert;

            if (alert is AmbulanceArrivedAlert)
            {
                // disable open button for AmbulanceArrivedAlert
                CanOpen = false;
            }
            
            UpdateTimeAgo();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void UpdateTimeAgo()
        {
            // When snoozed the text is assigned twice, so listeners can see two notifications:
            // first the plain age, then the age with the snoozed marker on a second line.
            TimeAgoText = TimeAgo.From(Alert.CreatedTime);
            if (Alert.SoundInfo.IsSnoozed)
            {
                TimeAgoText += "\n( Snoozed )";
            }
        }
    }
}
