/*
 * Provides a volume popup that keeps a Volume property in sync with the video service's speaker.
 * The up and down buttons step Volume by the slider's LargeChange, clamped to its range. User
 * changes on the slider restart a 500 ms timer, so the value goes to the service only after the
 * slider has been still for that long. The mute button keeps its current state in its Tag, and
 * UpdateSpeakerMuted swaps its image and caption and hides the level controls while muted.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Telranor.eNet.Video.Services;
using Telranor.eNet.Windows;

namespace Telranor.eNet.Video
{
    public partial class VolumeWindow : PopupBaseWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Speaker service used for mute and volume calls; it is passed in once through the
        /// constructor.
        /// </summary>
        IVideoService _videoContainerService;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if(handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Backing value for Volume; the setter raises PropertyChanged on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        double _volume;
        public double Volume
        {
            get
            { 
                return _volume;
            }
            set
            {
                _volume = value;
                
                OnPropertyChanged("Volume");
            }
        }
        
        /// <summary>
        /// Debounce timer: each user slider change restarts it, and its tick sends the latest
        /// volume to the service.
        /// </summary>
        DispatcherTimer _volumeHoldOffTimer = new DispatcherTimer();
        
        /// <summary>
        /// True only while SetVolume assigns Volume, so slider ValueChanged events raised during
        /// that assignment are not treated as user input.
        /// </summary>
        bool _sliderIsBeingSetProgrammatically;

        public VolumeWindow(IVideoService videoContainerService)
        {
            _videoContainerService = videoContainerService;
            
            // A new DispatcherTimer's Interval starts at zero, so adding 500 ms gives an interval
            // of exactly 500 ms.
            _volumeHoldOffTimer.Interval += TimeSpan.FromMilliseconds(500);
            _volumeHoldOffTimer.Tick += new EventHandler(_volumeHoldOffTimer_Tick); ;

            InitializeComponent();
            DataContext = this;

            _videoContainerService.GetSpeakerVolume();
            
            // Sets the mute button's Tag before any click can read it in _muteButton_Click.
            UpdateSpeakerMuted(_videoContainerService.IsSpeakerMuted());
        }

        void _volumeHoldOffTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per pause instead of repeating every 500
            // ms.
            _volumeHoldOffTimer.Stop();

            // Any fractional part is dropped by the cast, so 42.9 is sent as 42.
            _videoContainerService.SetSpeakerVolume((int)Volume);            
        }

        void _volumeUpButton_Click(object sender, RoutedEventArgs e)
        {
            double volume = Volume;
            // Example: Volume 90, LargeChange 20, Maximum 100 gives 110, which is clamped to 100.
            volume += _volumeSlider.LargeChange;
            if(volume > _volumeSlider.Maximum)
            {
                volume = _volumeSlider.Maximum;
            }
            this.Volume = volume;
        }

        void _volumeDownButton_Click(object sender, RoutedEventArgs e)
        {
            double volume = Volume;
            volume -= _volumeSlider.LargeChange;
            if(volume < _volumeSlider.Minimum)
            {
                volume = _volumeSlider.Minimum;
            }
            Volume = volume;
        }

        void _muteButton_Click(object sender, RoutedEventArgs e)
        {
            // The Tag always holds a bool once the constructor has run UpdateSpeakerMuted.
            bool muted = (bool)_muteButton.Tag;
            // Only asks the service to toggle; the button's look and Tag change only when
            // UpdateSpeakerMuted is called again.
            _videoContainerService.MuteSpeaker(!muted);
        }

        public void SetVolume(int volume)
        {
            // Lets ValueChanged events raised while this assignment runs return early, so a volume
            // reported by the service is not sent back to it.
            _sliderIsBeingSetProgrammatically = true;

            Volume = volume;

            _sliderIsBeingSetProgrammatically = false;
        }

        private void ShowLevelSlider(bool show)
        {
            _volumeUpButton.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            _volumeSlider.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            _volumeDownButton.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public void UpdateSpeakerMuted(bool muted)
        {
            if(muted)
            {
                _muteButton.SetValue(Telranor.Wpf.Button.ImageProperty, new BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/volume_3_gray_64x64.png", UriKind.Relative)));
                _muteButton.Content = "Unmute";
            }
            else
            {
                _muteButton.SetValue(Telranor.Wpf.Button.ImageProperty, new BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/mute_volume_red_64x64.png", UriKind.Relative)));
                _muteButton.Content = "Mute";
            }

            // The up button, slider and down button are collapsed while muted and shown again when
            // unmuted.
            ShowLevelSlider(!muted);

            // Stored last, after the UI is updated, so the next mute click toggles from this
            // state.
            _muteButton.Tag = muted;

            _videoContainerService.GetSpeakerVolume();
        }

        void _volumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if(_sliderIsBeingSetProgrammatically)
            {
                return;
            }

            // Stop then Start resets the countdown, so a steady drag sends nothing until 500 ms
            // after the last change.
            _volumeHoldOffTimer.Stop();
            _volumeHoldOffTimer.Start();
        }
    }
}
