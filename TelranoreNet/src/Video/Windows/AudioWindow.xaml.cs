/*
 * Offers a choice between headset and speakerphone audio. Each button passes its mode to the video
 * service given at construction and then closes the window.
 */
using System.Windows;
using Telranor.eNet.Video.Services;
using Telranor.eNet.Video.Settings;
using Telranor.eNet.Windows;

namespace Telranor.eNet.Video.Windows
{
    /// <summary>
    /// Interaction logic for AudioWindow.xaml
    /// </summary>
    public partial class AudioWindow : PopupBaseWindow
    {
        private IVideoService _videoService;

        public AudioWindow(IVideoService videoService)
        {
            _videoService = videoService;

            InitializeComponent();

            // Set after InitializeComponent so the XAML bindings resolve against this window's own
            // properties.
            DataContext = this;
        }

        private void _headsetButton_Click(object sender, RoutedEventArgs e)
        {
            _videoService.SetAudioMode(AudioSettings.Mode.Headset);
            // Closes only after the service call returns.
            Close();
        }

        private void _speakersButton_Click(object sender, RoutedEventArgs e)
        {
            _videoService.SetAudioMode(AudioSettings.Mode.Speakerphone);
            Close();
        }
    }
}
