/*
 * A popup that shows and changes the microphone level and mute state through
 * IVideoContainerService. When it opens, it asks the service for the level and shows the current
 * mute state. Slider changes restart a 500 ms hold-off timer, so only the level left once movement
 * pauses is sent. That send also mutes at 0 and unmutes above 0. SetLevel applies a level from
 * outside without echoing it back. The mute button asks the service to toggle, and the button and
 * level controls change only when UpdateMicMuted is called.
 */
using Telranor.eNet.Windows;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Telranor.eNet.midaTra
{
    /// <summary>
    /// Interaction logic for MicWindow.xaml
    /// </summary>
    public partial class MicWindow : PopupBaseWindow, INotifyPropertyChanged
    {
        private IVideoContainerService _videoContainerService;
        private double _level;
        private bool _sliderIsBeingSetProgrammatically;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public double Level
        {
            get
            {
                return _level;
            }

            set
            {
                _level = value;
                OnPropertyChanged("Level");
            }
        }

        private System.Windows.Threading.DispatcherTimer _levellHoldOffTimer = new System.Windows.Threading.DispatcherTimer();

        public MicWindow(IVideoContainerService videoContainerService)
        {
            _videoContainerService = videoContainerService;
            // A new DispatcherTimer starts with a zero interval, so adding 500 ms makes the
            // interval exactly 500 ms.
            _levellHoldOffTimer.Interval += TimeSpan.FromMilliseconds(500);
            _levellHoldOffTimer.Tick += _levelHoldOffTimer_Tick;

            InitializeComponent();
            // Bindings in the XAML resolve against this window, including its Level property.
            DataContext = this;

            // Ask for the current level and when you get it, the levelChanged event
            // handler will be called to set the levelSlider's value
            _videoContainerService.GetMicLevel();
            // The mute state is read synchronously, which also sets the mute button's Tag before
            // any click can read it.
            UpdateMicMuted(_videoContainerService.IsMicMuted());
        }


        /// <summary>
        /// Stopping first makes each pause in slider movement send one update. Level is a double
        /// cast to int, so 42.7 is sent as 42. Example: dragging to 0 sends 0 and then mutes if not
        /// already muted, and moving later to 30 sends 30 and unmutes.
        /// </summary>
        private void _levelHoldOffTimer_Tick(object sender, EventArgs e)
        {
            _levellHoldOffTimer.Stop();
            _videoContainerService.SetMicLevel((int)Level);
            if (Level == 0)
            {
                if (!_videoContainerService.IsMicMuted())
                {
                    _videoContainerService.MuteMic(true);
                }
            }
            else
            {
                if (_videoContainerService.IsMicMuted())
                {
                    _videoContainerService.MuteMic(false);
                }
            }
        }


        /// <summary>
        /// Example: Level 40 and LargeChange 10 gives 50. With a Maximum of 100, a Level of 95
        /// clamps to 100.
        /// </summary>
        private void _levelUpButton_Click(object sender, RoutedEventArgs e)
        {
            double level = Level;
            level += _levelSlider.LargeChange;
            if (level > _levelSlider.Maximum) level = _levelSlider.Maximum;
            Level = level;
        }


        private void _levelDownButton_Click(object sender, RoutedEventArgs e)
        {
            double level = Level;
            level -= _levelSlider.LargeChange;
            if (level < _levelSlider.Minimum) level = _levelSlider.Minimum;
            Level = level;
        }


        private void _muteButton_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the bool stored by UpdateMicMuted. This handler only asks the service to
            // toggle, and the button's look does not change until UpdateMicMuted runs again.
            bool muted = (bool)_muteButton.Tag;
            _videoContainerService.MuteMic(!muted);
        }


        /// <summary>
        /// The flag is true only while this synchronous set runs, so a slider change raised inside
        /// it is not sent back to the service.
        /// </summary>
        public void SetLevel(int level)
        {
            _sliderIsBeingSetProgrammatically = true;
            Level = level;
            _sliderIsBeingSetProgrammatically = false;
        }

        private void ShowLevelSlider(bool show)
        {
            _volumeUpButton.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            _levelSlider.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            _volumeDownButton.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public void UpdateMicMuted(bool muted)
        {
            if (muted)
            {
                _muteButton.SetValue(Telranor.Wpf.Button.ImageProperty, new BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/mic_gray_64x64.png", UriKind.Relative)));
                _muteButton.Content = "Unmute";
            }
            else
            {
                _muteButton.SetValue(Telranor.Wpf.Button.ImageProperty, new BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/mute_mic_red_64x64.png", UriKind.Relative)));
                _muteButton.Content = "Mute";
            }
            // The level buttons and slider are hidden while the mic is muted.
            ShowLevelSlider(!muted);
            _muteButton.Tag = muted;
        }


        private void _levelSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // When the level is set programmatically the change must not be sent back,
            // so a flag marks that case and the call is ignored
            if (_sliderIsBeingSetProgrammatically) return;

            // Start a hold off timer because sending too many messages too fast overflows the Zoom client
            _levellHoldOffTimer.Stop();
            // Restarting on each change resets the 500 ms countdown, so continuous dragging sends
            // nothing until the slider rests.
            _levellHoldOffTimer.Start();
        }
    }
}
