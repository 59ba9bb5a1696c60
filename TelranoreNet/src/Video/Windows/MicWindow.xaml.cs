/*
 * Lets the user mute the microphone and adjust its input level. Level raises PropertyChanged so
 * that XAML can bind to it. A user change to the slider restarts a 500 ms hold-off timer, and only
 * when that timer fires is the current Level sent to SetMicLevel, so a burst of changes produces
 * one call. SetLevel raises a flag around its assignment so that a level pushed in from outside is
 * not written back. The mute state is kept in the mute button's Tag, which UpdateMicMuted sets and
 * the mute click reads.
 */
using Telranor.eNet.Video.Services;
using Telranor.Wpf;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Telranor.eNet.Video.Windows
{
    public partial class MicWindow : Telranor.eNet.Windows.PopupBaseWindow, INotifyPropertyChanged
    {
        IVideoService _videoService;
        double _level;
        DispatcherTimer _levellHoldOffTimer = new DispatcherTimer();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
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

        public MicWindow(IVideoService videoService)
        {
            _videoService = videoService;
            // Interval starts at zero, so adding 500 ms makes it 500 ms.
            _levellHoldOffTimer.Interval += TimeSpan.FromMilliseconds(500);
            _levellHoldOffTimer.Tick += _levelHoldOffTimer_Tick;

            InitializeComponent();
            DataContext = this;
            _videoService.GetMicLevel();
            // Sets the starting button image, caption and slider visibility from the service's
            // current mute state.
            UpdateMicMuted(_videoService.IsMicMuted());
        }

        /// <summary>
        /// Fires once after changes go quiet: it stops itself and sends Level truncated to int, so
        /// 37.8 is sent as 37.
        /// </summary>
        private void _levelHoldOffTimer_Tick(object sender, EventArgs e)
        {
            _levellHoldOffTimer.Stop();
            _videoService.SetMicLevel((int)Level);
        }

        private void _levelUpButton_Click(object sender, RoutedEventArgs e)
        {
            double level = Level;
            // Moves up by the slider's LargeChange and clamps to Maximum; for example, 95 with a
            // LargeChange of 10 and a Maximum of 100 becomes 100.
            level += _levelSlider.LargeChange;
            if (level > _levelSlider.Maximum)
            {
                level = _levelSlider.Maximum;
            }

            Level = level;
        }

        private void _levelDownButton_Click(object sender, RoutedEventArgs e)
        {
            double level = Level;
            // Moves down by LargeChange and clamps to Minimum, mirroring the up button.
            level -= _levelSlider.LargeChange;
            if (level < _levelSlider.Minimum)
            {
                level = _levelSlider.Minimum;
            }

            Level = level;
        }

        private void _muteButton_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the state last passed to UpdateMicMuted, which the constructor runs first.
            // The button itself is not changed here and only updates when UpdateMicMuted is called
            // again.
            bool muted = (bool)_muteButton.Tag;
            _videoService.MuteMic(!muted);
        }

        public void SetLevel(int level)
        {
            // The flag makes _levelSlider_ValueChanged ignore the change this assignment causes
            // when Level is bound to the slider, so an incoming level does not start a SetMicLevel
            // write-back.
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
            // When muted, the button shows the gray mic and "Unmute" and the level controls are
            // hidden; when unmuted, it shows the red mute icon and "Mute" and the controls are
            // visible.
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

            ShowLevelSlider(!muted);
            _muteButton.Tag = muted;
        }

        bool _sliderIsBeingSetProgrammatically = false;
        private void _levelSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_sliderIsBeingSetProgrammatically)
            {
                return;
            }
            // Stop followed by Start restarts the interval, so each change pushes the send another
            // 500 ms later.
            _levellHoldOffTimer.Stop();
            _levellHoldOffTimer.Start();
        }
    }
}
