/*
 * Hosts one Zoom participant's video in a grid cell, with a title row and a button bar that move
 * into a separate overlay window during full-screen mode. The constructor picks a local or remote
 * camera controller from the participant, wires the load, unload and visibility handlers, and sets
 * up two dispatcher timers. On the first load it creates the overlay window and a
 * ZoomWindowWrapper that shows the participant's video. Later loads only show the overlay again,
 * and unloading hides it. Size changes are debounced through the resize timer before the video is
 * resized. Full-screen requests are handed to the container service, and SetFullScreenMode moves
 * the title and buttons between this control and the overlay.
 */
#region

using System;
using System.ComponentModel;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using Telranor.eNet.midaTra.Zoom;
using Telranor.eNet.midaTra.Zoom.Custom;
using NLog;

#endregion

namespace Telranor.eNet.midaTra
{
	/// <summary>
	///     Interaction logic for VideoControl.xaml
	/// </summary>
	public partial class VideoControl : INotifyPropertyChanged, IVideoControl
	{
		#region Class Data Members

		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		private string _title;
		/// <summary>
		/// Created once, on the first load. While in full-screen mode it also hosts the title text
		/// block and the button bar.
		/// </summary>
		private VideoOverlayWindow _overlayWindow;
		/// <summary>
		/// Debounces size changes: each SizeChanged restarts it, so ResizeVideo runs once, 250 ms
		/// after the last change.
		/// </summary>
		private readonly System.Windows.Threading.DispatcherTimer _resizeTimer;
		/// <summary>
		/// One-shot 1 s timer, started when the video host becomes visible; its tick activates the
		/// main window.
		/// </summary>
		private readonly System.Windows.Threading.DispatcherTimer _refreshTimer;
		/// <summary>
		/// When true at unload, the overlay window is closed rather than only hidden.
		/// </summary>
		public bool IsChildVideoWrapperHandleDestroyed;

		/// <summary>
		/// Keeps the last requested indicator state so it can be applied to the overlay once the
		/// overlay exists on the first load.
		/// </summary>
		private bool _isRecordingIndicatorOn = false;
		#endregion

		#region Public Attributes

		/// <summary>
		/// e link service to handle video container related events
		/// </summary>
		private readonly IVideoContainerService _videoContainerService;

		/// <summary>
		/// reference to the Zoom video Widget
		/// </summary>
		private IZoomWindowWrapper _zoomWindowWrapper;

		/// <summary>
		/// Chosen once in the constructor from whether the participant is remote, then handed to
		/// the overlay window.
		/// </summary>
		private readonly ICameraController _cameraController;

		/// <summary>
		/// Set at the end of the first OnLoaded, so later Loaded events only show the existing
		/// overlay again.
		/// </summary>
		private bool _isLoaded;

		#endregion

		#region Member Variables

		/// <summary>
		/// the id of the associated Zoom participant
		/// </summary>
		private readonly ZoomUser _zoomUser;


		private IZoomVideoService _videoService;
		#endregion

		#region Events

		/// <summary>
		///     Event raised when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		///     Raise the property changed event
		/// </summary>
		/// <param name="propertyName"></param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copies the delegate first, so a handler removed between the null check and the call
			// cannot cause a null invocation.
			var handler = PropertyChanged;
			if(null != handler)
			{
				var eventArgs = new PropertyChangedEventArgs(propertyName);
				handler(this, eventArgs);
			}
		}

		#endregion

		#region Public Properties
		public System.Windows.FrameworkElement VideoHost
		{
			get { return _videoHost;}
		}

		public string Title
		{
			get { return _title; }
			set
			{
				// Raises PropertyChanged only on a real change, so the bound title text block is
				// not refreshed needlessly.
				if(_title != value)
				{
					_title = value;
					OnPropertyChanged("Title");
				}
			}
		}

		public UIElement Control => this;

		public int Row
		{
			// Row and Column are stored as Grid attached properties on this control, so the parent
			// grid uses them to place it.
			get { return Grid.GetRow(this); }
			set { Grid.SetRow(this, value); }
		}

		public int Column
		{
			get { return Grid.GetColumn(this); }
			set { Grid.SetColumn(this, value); }
		}


		public bool IsLocal => _zoomUser?.IsLocal ?? false;

		public uint Id => _zoomUser?.UserId ?? 0;

		/// <summary>
		/// True while windowed, which shows the full-screen button. SetFullScreenMode(true) clears
		/// it, so the exit button shows instead and an ended meeting leaves full screen.
		/// </summary>
		private bool _showFullScreenButton = true;

		#endregion

		#region Constructor

		public VideoControl(ZoomUser zoomUser, IVideoContainerService containerService, IZoomVideoService videoService, PubNubSdk.IPubNubService pubNubService)
		{
			InitializeComponent();
			DataContext = this;

			_zoomUser = zoomUser;
			_videoContainerService = containerService;
			_videoService = videoService;

			// Subscribed so that an ended meeting can take this control out of full-screen mode.
			_videoContainerService.OnZoomVideoMeetingEnded += VideoContainerServiceOnZoomVideoMeetingEnded;

			// Remote participants get RemotePubNubCameraController and the local participant gets
			// LocalCameraController. Both are built on the same PubNub service and given the
			// participant's device id.
			if(_zoomUser.IsRemote)
			{
				_cameraController = new RemotePubNubCameraController(pubNubService);
			}
			else
			{
				_cameraController = new LocalCameraController(pubNubService);
			}

			_cameraController.SetRemoteDeviceId(_zoomUser.DeviceId);

			Loaded += OnLoaded;
			Unloaded += OnUnLoaded;

			// we need to handle the Window being moved in the screen, as the SizeChanged event is not fired when the borders are changed
			_videoHost.IsVisibleChanged += _videoHost_IsVisibleChanged;

			_titleTextBlock.DataContext = this;

			_resizeTimer = new System.Windows.Threading.DispatcherTimer();
			// 250 ms quiet period. For example, a drag that fires SizeChanged every 50 ms resizes
			// once, 250 ms after it stops.
			_resizeTimer.Interval = TimeSpan.FromMilliseconds(250);
			_resizeTimer.Tick += _resizeTimer_Tick;

			_refreshTimer = new System.Windows.Threading.DispatcherTimer();
			_refreshTimer.Interval = TimeSpan.FromMilliseconds(1000);
			_refreshTimer.Tick += _refreshTimer_Tick;

			if(_zoomUser.IsRemote)
			{
				// The switch button calls SwitchLocalCamera, so remote tiles hide it.
				_switchCameraButton.Visibility = Visibility.Collapsed;
			}
		}
		#endregion

		#region Event Handlers

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Loaded can fire again after an Unloaded. The overlay and wrapper already exist then,
			// so only the hidden overlay is shown.
			if(_isLoaded)
			{
				_overlayWindow?.Show();
				return;
			}

			// The overlay must exist before ShowRecordingIndicator below, which forwards the
			// stored flag to it.
			CreateOverlayWindow();

			// initialize the video widget
			_zoomWindowWrapper = new ZoomWindowWrapper(this, _videoContainerService?.GetVideoService());
			// Clicking the video opens the overlay with the PTZ controls; the bool that
			// ShowPtzControls returns is discarded.
			_zoomWindowWrapper.Clicked += () => ShowPtzControls();
			_zoomWindowWrapper?.ShowParticipantVideo(_zoomUser);

			UpdateVideoLayoutButtons();
			// Applies any indicator state requested before the load, when there was no overlay to
			// receive it.
			ShowRecordingIndicator(_isRecordingIndicatorOn);
			_logger.Info("Zoom video control OnLoaded [Called]");
			_isLoaded = true;
		}

		private void OnUnLoaded(object sender, RoutedEventArgs e)
		{
			if(_isLoaded)
			{
				_overlayWindow?.Hide();

				// When the flag is set, the overlay is closed as well as hidden. Otherwise it
				// stays alive for the next OnLoaded to show.
				if(IsChildVideoWrapperHandleDestroyed == true)
				{
					_overlayWindow?.Close();
				}

				_logger.Info("Zoom video control OnUnLoaded [Called]");
			}
		}

		private void _videoHost_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Restarting on each change to visible means the main window is activated once, 1 s
			// after the last such change.
			if((bool)e.NewValue == true)
			{
				_refreshTimer.Stop();
				_refreshTimer.Start();
			}
		}

		private void _refreshTimer_Tick(object sender, EventArgs e)
		{
			// Stopped at once, so each start activates the main window a single time.
			_refreshTimer.Stop();

			Globals.MainWindow?.Activate();
		}

		private void _resizeTimer_Tick(object sender, EventArgs e)
		{
			_resizeTimer.Stop();
			ResizeVideo();
		}

		private void _videoHost_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			_resizeTimer.Stop();
			_resizeTimer.Start();
		}
		public void ResizeVideo()
		{
			// Resizing only applies when the customized Zoom setting is on; otherwise the call
			// does nothing.
			if(Globals.Settings.Video.UseCustomizedZoom == false) return;
			_zoomWindowWrapper?.Resize();
		}
		private void _switchCameraButton_Click(object sender, RoutedEventArgs e)
		{
			_videoContainerService.SwitchLocalCamera();
		}

		private void _showVideoButton_Click(object sender, RoutedEventArgs e)
		{
			ShowVideo(true);
		}
		private void ShowVideo(bool show)
		{
			// The video host and hint text use Hidden, not Collapsed, so they keep their layout
			// space. The two buttons collapse so that they swap in place.
			_videoHost.Visibility = show == true ? Visibility.Visible : Visibility.Hidden;
			_hideVideoButton.Visibility = show == true ? Visibility.Visible : Visibility.Collapsed;

			_videoTextBlock.Visibility = show == true ? Visibility.Hidden : Visibility.Visible;
			_showVideoButton.Visibility = show == true ?Visibility.Collapsed :  Visibility.Visible;

			// Also shows or stops the local meeting video; ShowMeetingVideo ignores remote
			// participants.
			ShowMeetingVideo(show);
		}
		private void _hideVideoButton_Click(object sender, RoutedEventArgs e)
		{
			ShowVideo(false);
		}

		private void _fullScreenButton_Click(object sender, RoutedEventArgs e)
		{
			_videoContainerService.FullScreenVideo(this);
		}

		private void _exitFullScreenButton_Click(object sender, RoutedEventArgs e)
		{
			_videoContainerService.ExitFullScreenVideo(this);
		}

		private void VideoContainerServiceOnZoomVideoMeetingEnded()
		{
			// The flag is false only after SetFullScreenMode(true), so this leaves full-screen
			// mode when the meeting ends.
			if(!_showFullScreenButton)
			{
				_videoContainerService.ExitFullScreenVideo(this);
			}
		}

		#endregion

		#region Layout

		private void UpdateVideoLayoutButtons()
		{
			ShowTitleAndButtons(true);

			_fullScreenButton.Visibility = _showFullScreenButton ? Visibility.Visible : Visibility.Collapsed;
			_exitFullScreenButton.Visibility = !_showFullScreenButton ? Visibility.Visible : Visibility.Collapsed;
		}
		
		public void ShowTitleAndButtons(bool show)
		{
			// A zero height removes the title and button rows; Auto sizes them to their content.
			_titleRow.Height = show ? new GridLength(1, GridUnitType.Auto) : new GridLength(0);
			_buttonRow.Height = show ? new GridLength(1, GridUnitType.Auto) : new GridLength(0);
		}

		public void SetFullScreenMode(bool set)
		{
			if(set == true)
			{
				// A WPF element can have only one logical parent. The title and buttons must
				// therefore leave these borders before the overlay adopts them in
				// ShowFullScreenOverlayWindow.
				_titleBorder.Child = null;
				_buttonBorder.Child = null;
				ShowFullScreenOverlayWindow(true);
				_showFullScreenButton = false;
			}
			else
			{
				ShowFullScreenOverlayWindow(false);
				_showFullScreenButton = true;
				// Reattached only after ShowFullScreenOverlayWindow(false) has released them from
				// the overlay.
				_titleBorder.Child = _titleTextBlock;
				_buttonBorder.Child = _buttonsDockPanel;
			}

			UpdateVideoLayoutButtons();
		}

		public void ShowMeetingVideo(bool show)
		{
			if(_zoomUser.IsLocal == true)
			{
				_zoomWindowWrapper?.ShowMeetingLocalVideo(show);
			}
		}

		#endregion

		#region Support Methods

		/// <summary>
		///     Create the overlay windows
		/// </summary>
		private void CreateOverlayWindow()
		{
			// Prevents a second overlay window from being created.
			if(_overlayWindow != null) return;

			_overlayWindow = new VideoOverlayWindow( this, _videoContainerService, _cameraController);
			// Setting the owner to the hosting window keeps the overlay above that window and ties
			// its minimizing and closing to it.
			_overlayWindow.Owner = Window.GetWindow(this);

			_overlayWindow.Show();
		}

		private bool ShowPtzControls()
		{
			// Returns false before the overlay exists, that is, before the first load.
			if(_overlayWindow == null) return false;
			{
				_overlayWindow.Topmost = true;
				_overlayWindow.ShowOverlay(true);
				_overlayWindow.ShowPtzControls(true);
			}

			return true;
		}

		/// <summary>
		///     Move the buttons to the overlay window and place over the video
		/// </summary>
		/// <param name="show"></param>
		public bool ShowFullScreenOverlayWindow(bool show)
		{
			if(_overlayWindow == null) return false;

			if(show == true)
			{
				// The caller must already have removed the title text block from _titleBorder, or
				// this assignment fails.
				_overlayWindow._titleBorder.Child = _titleTextBlock;

				_overlayWindow.AddButtonBar(_buttonsDockPanel);
				_overlayWindow.Topmost = true;
				_overlayWindow.ShowOverlay(true);
			}
			else
			{
				// Undoes the show steps: hides the overlay, drops topmost, then releases the
				// buttons and title so the caller can put them back.
				_overlayWindow.ShowOverlay(false);
				_overlayWindow.Topmost = false;
				_overlayWindow.RemoveButtonBar();
				_overlayWindow._titleBorder.Child = null;
			}

			return true;
		}


		public void ShowRecordingIndicator(bool show)
		{
			// Stored even when there is no overlay yet, so OnLoaded can apply it later.
			_isRecordingIndicatorOn = show;
			_overlayWindow?.ShowRecordingIndicator(show);
		}

		#endregion

	}

	#region Unused

	internal static class HexUtilities
	{
		/// <summary>
		/// Converts a hex string to a byte array
		/// </summary>
		/// <param name="hexString">Hex string to convert to byte array</param>
		/// <returns>Byte array</returns>
		public static byte[] HexStringToBytes(string hexString)
		{
			// Remove any spaces from the hex string
			hexString = hexString.Replace(" ", "");

			// convert the hex characters to bytes
			byte[] bytes = new byte[hexString.Length / 2];
			// Reads the hex digits in pairs after the spaces are removed. For example, "0A FF"
			// becomes "0AFF" and yields the bytes 10 and 255.
			for(int i = 0; i < hexString.Length; i += 2)
			{
				bytes[i / 2] = Convert.ToByte(hexString.Substring(i, 2), 16);
			}

			return bytes;
		}
		public static string BytesToHexString(byte[] bytes)
		{
			var sb = new System.Text.StringBuilder(bytes.Length * 2);
			foreach(byte b in bytes)
			{
				// Writes each byte as two lowercase hex digits followed by a space, so {10, 255}
				// gives "0a ff " with a trailing space.
				sb.AppendFormat("{0:x2} ", b);
			}

			return sb.ToString();
		}
	}
	#endregion
}
