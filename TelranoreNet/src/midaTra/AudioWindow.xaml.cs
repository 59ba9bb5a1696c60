/*
 * Popup for choosing the audio output. Each button passes headset or speakerphone mode to the
 * injected video container service and then closes the window.
 */
using Telranor.eNet.Windows;
using System.Windows;

namespace Telranor.eNet.midaTra
{
	/// <summary>
	/// Interaction logic for AudioWindow.xaml
	/// </summary>
	public partial class AudioWindow : eNet.Windows.PopupBaseWindow
	{
		private IVideoContainerService _videoContainerService;
		public AudioWindow(IVideoContainerService videoContainerService)
		{
			_videoContainerService = videoContainerService;
			InitializeComponent();
			// Binds the window's XAML to this instance.
			DataContext = this;
		}

		private void _headsetButton_Click(object sender, RoutedEventArgs e)
		{
			_videoContainerService.SetAudioMode(AudioSettings.Mode.Headset);
			this.Close();
		}

		private void _speakersButton_Click(object sender, RoutedEventArgs e)
		{
			_videoContainerService.SetAudioMode(AudioSettings.Mode.Speakerphone);
			this.Close();
		}

	}

}
