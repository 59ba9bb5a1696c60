/*
 * Hosts the video-call area of the window and connects it to the Zoom and call services. The
 * constructor builds a ZoomVideoService and a VideoContainerService and subscribes to their
 * events. Most handlers either forward to this control's own events or update buttons and popup
 * windows, moving to the UI thread through the Dispatcher where they check for it. Participant
 * videos are placed by a VideoGridService, which calls back into the IVideoGridControl methods at
 * the end of the class to fill the grid and the sidebar. The UseCustomizedZoom setting picks the
 * mode: in customized mode a VideoControl is built for each joined user, and otherwise a legacy
 * window handler is told about the host's load, size and position while the call buttons are
 * hidden.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;
using Telranor.eNet.midaTra.History;
using Telranor.eNet.midaTra.Zoom;
using Telranor.Utilities;
using VelnoTor;
using PubNubSdk;

namespace Telranor.eNet.midaTra
{
	/// <summary>
	/// Interaction logic for VideoContainerControl.xaml
	/// </summary>
	public partial class VideoContainerControl : UserControl, ILoginCallbackTarget, IVideoGridControl
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		public delegate void OnAnsweredCallHandler();
		public event OnAnsweredCallHandler OnAnsweredCall;

		public delegate void OnIncomingCallHandler(Contact contact);
		public event OnIncomingCallHandler OnIncomingCall;

		public delegate void OnReleasedDevicesHandler();
		public event OnReleasedDevicesHandler OnReleasedDevices;

		/// <summary>
		/// Plain delegate fields rather than events, so an outside assignment with = replaces any
		/// earlier handler; each is raised from the matching VideoContainerService handler below.
		/// </summary>
		public Action OnInitializingZoomServerConnection;

		public Action OnConnectedToZoomServer;

		public Action OnErrorConnectingToZoomServer;

        public event OnNewCallHistoryItemHandler OnNewCallHistoryItem;

        /// <summary>
        /// Guards the one-time setup in UserControl_Loaded, since WPF raises Loaded again each time
        /// the control re-enters the visual tree.
        /// </summary>
        private bool _isLoaded;
		/// <summary>
		/// Started on the first load with a 0.1 second interval, and it stops itself on its first
		/// tick.
		/// </summary>
		readonly DispatcherTimer _initialLayoutDelayTimer = new DispatcherTimer();

		private IncomingCallWindow _incomingCallWindow;
		private ContactMenuWindow _contactMenuWindow;
		private OutgoingCallWindow _outgoingCallWindow;
		private VolumeWindow _volumeWindow;
		private MicWindow _micWindow;
		private AudioWindow _audioWindow;
		/// <summary>
		/// Created only in the first UserControl_Loaded, so BlinkHangUpButton and the tick handler
		/// need that load to have happened.
		/// </summary>
		private DispatcherTimer _pressTwiceToHangUpTimer;

		/// <summary>
		/// Filled by OnDevicesLoaded; used to resolve the device ids of incoming calls and handed
		/// to ContactMenuWindow as the list to dial from.
		/// </summary>
		readonly List<Device> _devices = new List<Device>();

		/// <summary>
		/// Read once in the constructor, so changing the setting later does not switch modes for
		/// this instance.
		/// </summary>
		readonly bool _useCustomizedZoom;

		readonly VideoGridService _videoGridService;

		readonly IZoomVideoService _zoomVideoService;

		readonly IVideoContainerService _videoContainerService;

		/// <summary>
		/// Only created when customized Zoom is off and null otherwise, which is why most uses go
		/// through ?.; UserControl_Loaded calls it directly, but only inside the same mode check.
		/// </summary>
		readonly IZoomLegacyWindowHandler _legacyZoomLegacyWindowHandler;

		readonly AuthService _authService;

		readonly IPubNubService _pubNubService;

		/// <summary>
		/// Base sidebar video height, passed through Dpi.Scale before it is applied in
		/// AddSidebarVideo.
		/// </summary>
		const int DEFAULT_SCROLL_BAR_VIDEO_HEIGHT = 200;

		/// <summary>
		/// Last type given to ShowRecordingIndicator; it is reapplied whenever a user joins so the
		/// new video matches, and MeetingEnded resets it to None.
		/// </summary>
		private VideoRecordingType _meetingRecordingType;

		/// <summary>
		/// Order matters: the Zoom service is created and subscribed first because
		/// VideoContainerService takes it, along with this control as its callback target.
		/// </summary>
		public VideoContainerControl(AuthService authService, IPubNubService pubNubService, IMidatraService midatraService)
		{
			InitializeComponent();

			// Makes XAML bindings resolve against this control's own members.
			DataContext = this;

			_useCustomizedZoom = Globals.Settings.Video.UseCustomizedZoom;

			_pubNubService = pubNubService;

			_authService = authService;
			_authService.AccountLoggedOut += OnAccountLoggedOut;

			Unloaded += UserControl_Unloaded;
			
			// Hooked in both modes; the handler only has an effect when the legacy window handler
			// exists.
			_videoGridContainer.SizeChanged += _videoGrid_SizeChanged;

			_zoomVideoService = new ZoomVideoService(authService, midatraService, _pubNubService);
			_zoomVideoService.UserJoined += UserJoined;
			_zoomVideoService.UserLeft += UserLeft;
			_zoomVideoService.MeetingEnded += MeetingEnded;
			_zoomVideoService.SpeakerDeviceExist += SpeakerDeviceExist;
			_zoomVideoService.MicrophoneDeviceExist += MicrophoneDeviceExist;

			_videoContainerService = new VideoContainerService(this, authService, _pubNubService, _zoomVideoService);
			_videoContainerService.OnInitializingZoomServerConnection += VideoContainerServiceOnInitializingZoomServerConnection;
			_videoContainerService.OnConnectedToZoomServer += VideoContainerServiceOnConnectedToZoomServer;
			_videoContainerService.OnErrorConnectingToZoomServer += VideoContainerServiceOnErrorConnectingToZoomServer;
			_videoContainerService.OnZoomVideoMeetingStarted += VideoContainerServiceOnZoomVideoMeetingStarted;
            _videoContainerService.OnZoomVideoMeetingEnded += VideoContainerServiceOnZoomVideoMeetingEnded;
            _videoContainerService.OnNewCallHistoryItem += VideoContainerServiceOnNewContainerHistoryItem;
           
			_videoContainerService.OnIncomingZoomCall += VideoContainerServiceOnIncomingZoomCall;
			_videoContainerService.OnIncomingZoomCallWhileInCall += VideoContainerServiceOnIncomingZoomCallWhileInCall;
			_videoContainerService.OnIncomingJoinVideoCall += VideoContainerServiceOnIncomingJoinVideoCall;
			_videoContainerService.OnAnsweredCall += VideoContainerServiceOnAnsweredCall;
			_videoContainerService.OnHangupCall += VideoContainerServiceOnHangupCall;
			_videoContainerService.OnReleasedDevices += VideoContainerServiceOnReleasedDevices;

			// The grid service caps the video grid at the configured maximum row and column
			// counts.
			_videoGridService = new VideoGridService(this, Globals.Settings.Video.MaxVideoGridRowCount, Globals.Settings.Video.MaxVideoGridColumnCount);

			if (!_useCustomizedZoom)
			{
				_legacyZoomLegacyWindowHandler = new ZoomLegacyWindowHandler();
			}

			// Preview (tunnelling) events reach this control before any focused child, and marking
			// Space handled keeps a child such as a focused button from also acting on it.
			PreviewKeyDown += UserControl_PreviewKeyDownEvent;
			PreviewKeyUp += UserControl_PreviewKeyUpEvent;
		}

		private void UserControl_PreviewKeyUpEvent(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Space)
			{
				UpdateSpaceKeyStatus(false);
				e.Handled = true;
			}
		}

		private void UserControl_PreviewKeyDownEvent(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Space)
			{
				UpdateSpaceKeyStatus(true);

				e.Handled = true;
			}
		}

		/// <summary>
		/// Only customized mode builds per-user controls. Each join adds a new VideoControl to the
		/// grid and then reapplies the stored recording type, so the new tile shows the indicator
		/// if recording is already on.
		/// </summary>
		private void UserJoined(ZoomUser zoomUser)
		{
			if (!_useCustomizedZoom)
			{
				return;
			}

			var videoControl = new VideoControl(zoomUser, _videoContainerService, _zoomVideoService, _pubNubService);

			_videoGridService.AddToGrid(videoControl);

			ShowRecordingIndicator(_meetingRecordingType);
		}

		/// <summary>
		/// Returns the first control with a matching Id, or null when there is none or the grid has
		/// no control list.
		/// </summary>
		private IVideoControl GetVideoControl(uint Id)
		{
			return _videoGridService.Controls?.FirstOrDefault(v => v.Id == Id);
		}

		private void UserLeft(ZoomUser zoomUser)
		{
			if (!_useCustomizedZoom)
			{
				return;
			}

			// A user with no UserId cannot be matched, and an id with no control is ignored, so a
			// leave event never throws for unknown users.
			if (zoomUser != null && zoomUser.UserId != null)
			{
				var userId = zoomUser?.UserId;
				var videoControl = GetVideoControl((uint) userId);
				if (videoControl != null)
				{
					_videoGridService.Remove(videoControl);
				}
			}
		}

		private void MeetingEnded()
		{
			// Reset before clearing the grid, so users joining a later meeting do not inherit a
			// cloud recording indicator.
			_meetingRecordingType = VideoRecordingType.None;
			
			_videoGridService.RemoveAllVideos();
		}

		private void SpeakerDeviceExist(bool exists)
		{
			_volumeButton.Visibility = exists ? Visibility.Visible : Visibility.Collapsed;
		}

		private void MicrophoneDeviceExist(bool exists)
		{
			_micButton.Visibility = exists ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Null controls are ignored, and nothing happens if the grid service is missing.
		/// </summary>
		public void RemoveVideoControl(IVideoControl videoControl)
		{
			if (videoControl != null)
			{
				_videoGridService?.Remove(videoControl);
			}
		}

		public void AddVideoControl(IVideoControl videoControl)
		{
			if (videoControl != null)
			{
				_videoGridService?.AddToGrid(videoControl);
			}
		}

		private void OnAccountLoggedOut(Account account)
		{
			_ = account.Device.LoginType;
		}

		/// <summary>
		/// Runs after the login window opened by ShowContacts completes, and reopens the contact
		/// menu as a Call menu.
		/// </summary>
		void ILoginCallbackTarget.Execute(LoginCallbackType loginCallbackType)
		{
			ShowContacts();
		}

		private void VideoContainerServiceOnInitializingZoomServerConnection()
		{
			OnInitializingZoomServerConnection?.Invoke();
		}

		private void VideoContainerServiceOnConnectedToZoomServer()
		{
			OnConnectedToZoomServer?.Invoke();
		}

		/// <summary>
		/// A null delegate check comes before Dispatcher.Invoke because invoking a null delegate
		/// inside the lambda would throw. Dispatcher.Invoke is synchronous, so the service thread
		/// waits until the UI handlers finish.
		/// </summary>
		private void VideoContainerServiceOnErrorConnectingToZoomServer()
		{
			if (Dispatcher == null)
			{
				return;
			}

			if (Dispatcher.CheckAccess())
			{
				OnErrorConnectingToZoomServer?.Invoke();
			}
			else
			{
				if (OnErrorConnectingToZoomServer != null)
				{
					Dispatcher.Invoke(() => OnErrorConnectingToZoomServer());
				}
			}
		}

        /// <summary>
        /// The legacy handler is told first; the cloud indicator is shown only when the Zoom
        /// service reports cloud recording for the current meeting.
        /// </summary>
        private void VideoContainerServiceOnZoomVideoMeetingStarted()
		{
			_legacyZoomLegacyWindowHandler?.VideoMeetingStarted();

			if (_zoomVideoService.IsCloudRecordingEnabledForCurrentMeeting())
			{
				ShowRecordingIndicator(VideoRecordingType.Cloud);
			}
        }

        private void VideoContainerServiceOnZoomVideoMeetingEnded()
        {
            _legacyZoomLegacyWindowHandler?.VideoMeetingStopped();
        }

        private void VideoContainerServiceOnNewContainerHistoryItem(CallHistoryItem callHistoryItem)
        {
            OnNewCallHistoryItem?.Invoke(callHistoryItem);
        }

        /// <summary>
        /// Calls from devices that are not in _devices are dropped silently. For the others a
        /// Contact is built from the device's name and alias, OnIncomingCall is raised on the UI
        /// thread, and the incoming-call window opens with the default Incoming alert.
        /// </summary>
        private void VideoContainerServiceOnIncomingZoomCall(int fromDeviceId)
		{
			var device = _devices.Find(d => d.Id == fromDeviceId);
			if (device == null)
			{
				return;
			}

			var contact = new Contact
			{
				Name = device.Name,
				DisplayName = device.Alias,
				SipAddress = " ",
				DeviceId = device.Id
			};

			// With no Dispatcher the method returns before showing any window, so neither the
			// event nor the window appears.
			if (Dispatcher == null)
			{
				return;
			}

			if (Dispatcher.CheckAccess())
			{
				OnIncomingCall?.Invoke(contact);
			}
			else
			{
				if (OnIncomingCall != null)
				{
					Dispatcher.Invoke(() => OnIncomingCall(contact));
				}
			}
			ShowIncomingCallWindow(contact);
		}

		/// <summary>
		/// Same flow as VideoContainerServiceOnIncomingZoomCall, but the window uses the Conference
		/// alert type.
		/// </summary>
		private void VideoContainerServiceOnIncomingZoomCallWhileInCall(int fromDeviceId)
		{
			var device = _devices.Find(d => d.Id == fromDeviceId);
			if (device == null)
			{
				return;
			}

			var contact = new Contact
			{
				Name = device.Name,
				DisplayName = device.Alias,
				SipAddress = " ",
				DeviceId = device.Id
			};

			if (Dispatcher == null)
			{
				return;
			}

			if (Dispatcher.CheckAccess())
			{
				OnIncomingCall?.Invoke(contact);
			}
			else
			{
				if (OnIncomingCall != null)
				{
					Dispatcher.Invoke(() => OnIncomingCall(contact));
				}
			}
			ShowIncomingCallWindow(contact, IncomingCallAlertType.Conference);
		}

		/// <summary>
		/// Same flow again, with the Join alert type and the service's notification text shown in
		/// the window.
		/// </summary>
		private  void VideoContainerServiceOnIncomingJoinVideoCall(int fromDeviceId, string notificationText)
		{
			var device = _devices.Find(d => d.Id == fromDeviceId);
			if (device == null)
			{
				return;
			}

			var contact = new Contact
			{
				Name = device.Name,
				DisplayName = device.Alias,
				SipAddress = " ",
				DeviceId = device.Id
			};

			if (Dispatcher == null)
			{
				return;
			}

			if (Dispatcher.CheckAccess())
			{
				OnIncomingCall?.Invoke(contact);
			}
			else
			{
				if (OnIncomingCall != null)
				{
					Dispatcher.Invoke(() => OnIncomingCall(contact));
				}
			}
			ShowIncomingCallWindow(contact, IncomingCallAlertType.Join, notificationText);
		}

		private void VideoContainerServiceOnAnsweredCall()
		{
			OnAnsweredCall?.Invoke();
		}

		/// <summary>
		/// A hang-up ends any pending blink, which also stops the blink timer.
		/// </summary>
		private void VideoContainerServiceOnHangupCall()
		{
			BlinkHangUpButton(false);
		}

		private void VideoContainerServiceOnReleasedDevices()
		{
			OnReleasedDevices?.Invoke();
		}

		/// <summary>
		/// The block guarded by _isLoaded runs once. It applies the default audio icon, creates the
		/// hang-up timer, and in legacy mode hides the call buttons and listens for main-window
		/// moves and mouse entry. The HostingControlPanelLoaded call after it runs on every load,
		/// which pairs it with HostingControlPanelUnloaded in UserControl_Unloaded.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (!_isLoaded)
			{
				_isLoaded = true;

				UpdateAudioMode(Globals.Settings.Audio.DefaultAudioMode);

				_pressTwiceToHangUpTimer = new DispatcherTimer();
				// The blink started by BlinkHangUpButton(true) lasts 5 seconds unless a hang-up
				// ends it first.
				_pressTwiceToHangUpTimer.Interval = TimeSpan.FromSeconds(5);
				_pressTwiceToHangUpTimer.Tick += _pressTwiceToHangUpTimer_Tick;

				_initialLayoutDelayTimer.Interval = TimeSpan.FromSeconds(0.1);
				_initialLayoutDelayTimer.Tick += _initialLayoutDelayTimer_Tick;
				_initialLayoutDelayTimer.Start();

				if (!_useCustomizedZoom)
				{
					_hangUpButton.Visibility = Visibility.Collapsed;
					_volumeButton.Visibility = Visibility.Collapsed;
					_micButton.Visibility = Visibility.Collapsed;
					_headsetAudioButton.Visibility = Visibility.Collapsed;

					if (Globals.MainWindow != null)
					{
						Globals.MainWindow.LocationChanged += MainWindow_LocationChanged;
					}
					_videoGridContainer.MouseEnter += _videoGridContainer_MouseEnter;
					// A transparent background lets the container still receive MouseEnter over
					// the area the legacy handler manages.
					_videoGridContainer.Background = System.Windows.Media.Brushes.Transparent;

				}
			}

			if (!_useCustomizedZoom)
			{
				var mainControlGrid = (UIElement)(_mainGrid);
				_legacyZoomLegacyWindowHandler.HostingControlPanelLoaded(_videoGridContainer, mainControlGrid);
			}
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			_legacyZoomLegacyWindowHandler?.HostingControlPanelUnloaded();
		}

		private void _videoGrid_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (_videoGridContainer.IsLoaded)
			{
				// Deferred to ContextIdle so layout has finished and positions are current when
				// the legacy handler reads them.
				Dispatcher.BeginInvoke(new Action(() => { UpdateZoomWindowHandlerSizeChange();}), DispatcherPriority.ContextIdle);
			}
		}

		private void _volumeButton_Click(object sender, RoutedEventArgs e)
		{
			ShowVolumeWindow();
		}

		private void _micButton_Click(object sender, RoutedEventArgs e)
		{
			ShowMicWindow();
		}

		/// <summary>
		/// Nothing happens if the login window had to be shown. Otherwise force is true only while
		/// the blink from BlinkHangUpButton(true) is active, that is before the 5-second tick or a
		/// hang-up turns it off.
		/// </summary>
		private void _hangUpButton_Click(object sender, RoutedEventArgs e)
		{
			if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(null))
			{
				return;
			}

			var force = Telranor.Wpf.Button.GetIsBlinking(_hangUpButton);
			_videoContainerService.HangUp(force);
		}

		private void _callButton_Click(object sender, RoutedEventArgs e)
		{
			ShowContacts(ContactMenuType.Call);
		}

		private void _conferenceButton_Click(object sender, RoutedEventArgs e)
		{
			ShowContacts(ContactMenuType.Conference);
		}

		private void _audioButton_Click(object sender, RoutedEventArgs e)
		{
			ShowAudioWindow();
		}

		/// <summary>
		/// Stopping here makes the timer fire once per blink instead of every 5 seconds.
		/// </summary>
		private void _pressTwiceToHangUpTimer_Tick(object sender, EventArgs e)
		{
			Telranor.Wpf.Button.SetIsBlinking(_hangUpButton, false);
			_pressTwiceToHangUpTimer.Stop();
		}

		private void _initialLayoutDelayTimer_Tick(object sender, EventArgs e)
		{
			_initialLayoutDelayTimer.Stop();
		}

		#region Public Methods

		public void OnClosing()
		{
			// Asks the container service to uninitialize with its flag set to true; nothing
			// happens if the service is null.
			_videoContainerService?.Uninitialize(true);
		}

		public void _videoGridContainer_MouseEnter(object sender, MouseEventArgs e)
		{
			if (Dispatcher == null)
			{
				return;
			}

			//main grid might not have figured out its position if video grid is all black
			if (!DesignerProperties.GetIsInDesignMode(this) && !_useCustomizedZoom && _videoGridContainer.IsLoaded)
			{
				Dispatcher.BeginInvoke(new Action(() => { UpdateZoomWindowHandlerSizeChange();}), DispatcherPriority.ContextIdle);
			}
		}

		public void OnDevicesLoaded(ICollection<Device> devices)
		{
			// Cleared first, so a null collection leaves the device list empty rather than stale.
			_devices.Clear();

			if (devices == null)
			{
				return;
			}

			foreach (Device device in devices)
			{
				// && binds tighter than ||, so a device with Id -1 is kept whatever its other
				// fields are. Any other device must be non-custom, have a non-empty SipAddress and
				// be one of the three messenger types; for example, a custom messenger device with
				// Id 5 is excluded.
				if (device.Id == -1 || !device.IsCustom && !string.IsNullOrEmpty(device.SipAddress) && (device.Type == Device.Types.EnetMessenger || device.Type == Device.Types.EnetMessenger_Ios || device.Type == Device.Types.EnetMessenger_Android))
				{
					_devices.Add(device);
				}
			}
		}
		
		/// <summary>
		/// Calls from other threads are re-run on the UI thread through Dispatcher.Invoke.
		/// </summary>
		public void ShowIncomingCallWindow(Contact contact, IncomingCallAlertType type = IncomingCallAlertType.Incoming, string message = "")
		{
			if (Dispatcher == null)
			{
				return;
			}

			if (Dispatcher.CheckAccess())
			{
				// When Misc.WindowExists reports a window under that name, the existing instance
				// is only activated, so the new contact, type and message are not applied to it.
				if (Misc.WindowExists("IncomingCall"))
				{
					_incomingCallWindow.Activate();
				}
				else
				{
					_incomingCallWindow = new IncomingCallWindow(_authService, _videoContainerService);
					_incomingCallWindow.Owner = Window.GetWindow(this);
					_incomingCallWindow.Contact = contact;
					_incomingCallWindow.Type = type;
					_incomingCallWindow.Text = message;
					_incomingCallWindow.Show();
					_incomingCallWindow.Activate();
				}
			}
			else
			{
				Dispatcher.Invoke(() => { ShowIncomingCallWindow(contact, type, message); });
			}
		}

		/// <summary>
		/// If a login window is shown, this control is passed as the callback target so Execute
		/// reopens the menu once login completes.
		/// </summary>
		private void ShowContacts(ContactMenuType type = ContactMenuType.Call)
		{
			if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(new LoginCallback(this, LoginCallbackType.Default)))
			{
				return;
			}

			ShowContactMenu(type);
		}

		/// <summary>
		/// Acts as a toggle per menu type. With a Call menu open, pressing Conference closes it,
		/// IsClosed is then true, and a Conference menu opens. Pressing Conference again finds the
		/// same type still open and closes it.
		/// </summary>
		private void ShowContactMenu(ContactMenuType type)
		{
			if (type != _contactMenuWindow?.Type)
			{
				_contactMenuWindow?.Close();
			}

			if (_contactMenuWindow == null || _contactMenuWindow.IsClosed)
			{
				_contactMenuWindow = new ContactMenuWindow(_authService, _videoContainerService.Dial, _devices, type);
				_contactMenuWindow.Owner = Window.GetWindow(this);
				// The menu opens below the call button's bottom-left corner for both menu types,
				// with the screen point converted by Dpi.Scale.
				_contactMenuWindow.TopLeft = Dpi.Scale(_callButton.PointToScreen(new Point(0, _callButton.ActualHeight)));
				_contactMenuWindow.Show();
			}
			else
			{
				_contactMenuWindow.Close();
			}
		}

		/// <summary>
		/// Same toggle as the contact menu: it opens below the volume button if no open window
		/// exists, and otherwise closes the open one.
		/// </summary>
		private void ShowVolumeWindow()
		{
			if (_volumeWindow == null || _volumeWindow.IsClosed)
			{
				_volumeWindow = new VolumeWindow(_videoContainerService);
				_volumeWindow.Owner = Window.GetWindow(this);
				_volumeWindow.TopLeft = Dpi.Scale(_volumeButton.PointToScreen(new Point(0, _volumeButton.ActualHeight)));
				_volumeWindow.Show();
			}
			else
			{
				_volumeWindow.Close();
			}
		}

		/// <summary>
		/// Toggles the mic window below the mic button, just as ShowVolumeWindow does.
		/// </summary>
		private void ShowMicWindow()
		{
			if (_micWindow == null || _micWindow.IsClosed)
			{
				_micWindow = new MicWindow(_videoContainerService);
				_micWindow.Owner = Window.GetWindow(this);
				_micWindow.TopLeft = Dpi.Scale(_micButton.PointToScreen(new Point(0, _micButton.ActualHeight)));
				_micWindow.Show();
			}
			else
			{
				_micWindow.Close();
			}
		}

		/// <summary>
		/// Toggles the audio window below the headset button, just as ShowVolumeWindow does.
		/// </summary>
		private void ShowAudioWindow()
		{
			if (_audioWindow == null || _audioWindow.IsClosed)
			{
				_audioWindow = new AudioWindow(_videoContainerService);
				_audioWindow.Owner = Window.GetWindow(this);
				_audioWindow.TopLeft = Dpi.Scale(_headsetAudioButton.PointToScreen(new Point(0, _headsetAudioButton.ActualHeight)));
				_audioWindow.Show();
			}
			else
			{
				_audioWindow.Close();
			}
		}

		/// <summary>
		/// This method does not switch to the UI thread itself. An existing outgoing window is only
		/// activated, so the new contacts are not applied to it.
		/// </summary>
		public void ShowOutgoingCallWindow(List<Contact> contacts)
		{
            if (Misc.WindowExists("OutgoingCall"))
            {
                _outgoingCallWindow.Activate();
            }
            else
            {
                _outgoingCallWindow = new OutgoingCallWindow(_videoContainerService);
                _outgoingCallWindow.Owner = Window.GetWindow(this);
                _outgoingCallWindow.Contacts = contacts;
                _outgoingCallWindow.Show();
            }
		}

		/// <summary>
		/// Headset mode shows the headset icon, and any other mode shows the speakers icon.
		/// </summary>
		public void UpdateAudioMode(AudioSettings.Mode mode)
		{
			if (Dispatcher == null)
			{
				return;
			}

			if (Dispatcher.CheckAccess())
			{
				if (mode == AudioSettings.Mode.Headset)
				{
					_headsetAudioButton.SetValue(Telranor.Wpf.Button.ImageProperty, new BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/headset_gray_64x64.png", UriKind.Relative)));
				}
				else
				{
					_headsetAudioButton.SetValue(Telranor.Wpf.Button.ImageProperty, new BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/speakers_gray_64x64.png", UriKind.Relative)));
				}
			}
			else
			{
				Dispatcher.Invoke(() => { UpdateAudioMode(mode); });
			}
		}

		/// <summary>
		/// While the mic is muted this returns early, leaving the mute icon and the mic window
		/// level unchanged. Otherwise a level of 0 shows the muted-mic icon and any other level
		/// shows the normal mic icon.
		/// </summary>
		public void UpdateMicLevel(int level)
		{
			if (Dispatcher == null)
			{
				return;
			}

			if (Dispatcher.CheckAccess())
			{
				if (_videoContainerService.IsMicMuted())
				{
					return;
				}

				if (level == 0)
				{
					_micButton.SetValue(Telranor.Wpf.Button.ImageProperty, new BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/mute_mic_red_64x64.png", UriKind.Relative)));
				}
				else
				{
					_micButton.SetValue(Telranor.Wpf.Button.ImageProperty, new BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/mic_gray_64x64.png", UriKind.Relative)));
				}
				_micWindow?.SetLevel(level);
			}
			else
			{
				Dispatcher.Invoke(() => { UpdateMicLevel(level); });
			}
		}

		/// <summary>
		/// Muted speakers keep their mute icons. Otherwise volume picks one of four icon levels: 0,
		/// up to 33, up to 66, and above 66. For example, 50 gives level 2 and 90 gives level 3. A
		/// negative value falls into the up-to-33 branch.
		/// </summary>
		public void UpdateSpeakerVolume(int volume)
		{
			if (Dispatcher == null)
			{
				return;
			}

			if (Dispatcher.CheckAccess())
			{
				if (_videoContainerService.IsSpeakerMuted())
				{
					return;
				}

				var volumeImagePath = "";
				var volumeOverImagePath = "";

				if (volume == 0)
				{
					// Level 0 uses the gray image for the hover state too, while the other levels
					// switch to a blue image on hover.
					volumeImagePath = "volume_0_gray_64x64.png";
					volumeOverImagePath = "volume_0_gray_64x64.png";
				}
				else if (volume <= 33)
				{
					volumeImagePath = "volume_1_gray_64x64.png";
					volumeOverImagePath = "volume_1_blue_64x64.png";
				}
				else if (volume <= 66)
				{
					volumeImagePath = "volume_2_gray_64x64.png";
					volumeOverImagePath = "volume_2_blue_64x64.png";
				}
				else
				{
					volumeImagePath = "volume_3_gray_64x64.png";
					volumeOverImagePath = "volume_3_blue_64x64.png";
				}

				_volumeButton.SetValue(Telranor.Wpf.Button.ImageProperty, new BitmapImage(new Uri($"/eNet;component/Resources/Buttons/HighResImages/{volumeImagePath}", UriKind.Relative)));
				_volumeButton.SetValue(Telranor.Wpf.Button.ImageOverProperty, new BitmapImage(new Uri($"/eNet;component/Resources/Buttons/HighResImages/{volumeOverImagePath}", UriKind.Relative)));

				_volumeWindow?.SetVolume(volume);
			}
			else
			{
				Dispatcher.Invoke(() => { UpdateSpeakerVolume(volume); });
			}
		}

		/// <summary>
		/// Unmuting shows the level-3 volume icons whatever the actual volume is, until the next
		/// UpdateSpeakerVolume call sets the matching level.
		/// </summary>
		public void UpdateSpeakerMuted(bool muted)
		{
			if (Dispatcher == null)
			{
				return;
			}

			if (Dispatcher.CheckAccess())
			{
				if (muted)
				{
					_volumeButton.SetValue(Telranor.Wpf.Button.ImageProperty, new BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/mute_volume_red_64x64.png", UriKind.Relative)));
					_volumeButton.SetValue(Telranor.Wpf.Button.ImageOverProperty, new BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/mute_volume_blue_64x64.png", UriKind.Relative)));
				}
				else
				{
					_volumeButton.SetValue(Telranor.Wpf.Button.ImageProperty, new BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/volume_3_gray_64x64.png", UriKind.Relative)));
					_volumeButton.SetValue(Telranor.Wpf.Button.ImageOverProperty, new BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/volume_3_blue_64x64.png", UriKind.Relative)));
				}

				_volumeWindow?.UpdateSpeakerMuted(muted);
			}
			else
			{
				Dispatcher.Invoke(() => { UpdateSpeakerMuted(muted); });
			}
		}

		/// <summary>
		/// Unlike its neighbours this sets button properties without going through the Dispatcher,
		/// so the caller must already be on the UI thread.
		/// </summary>
		public void UpdateMicMuted(bool muted)
		{
			if (muted)
			{
				_micButton.SetValue(Telranor.Wpf.Button.ImageProperty, new BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/mute_mic_red_64x64.png", UriKind.Relative)));
			}
			else
			{
				_micButton.SetValue(Telranor.Wpf.Button.ImageProperty, new BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/mic_gray_64x64.png", UriKind.Relative)));
			}

			_micWindow?.UpdateMicMuted(muted);
		}

		/// <summary>
		/// The reference is cleared after closing so a second call does nothing.
		/// </summary>
		public void CloseOutgoingCallWindow()
		{
			if (Dispatcher == null)
			{
				return;
			}

			if (Dispatcher.CheckAccess())
			{
				if (_outgoingCallWindow != null)
				{
					_outgoingCallWindow.Close();
					_outgoingCallWindow = null;
				}
			}
			else
			{
				Dispatcher.Invoke(() => { CloseOutgoingCallWindow(); });
			}
		}

		/// <summary>
		/// The reference is cleared after closing so a second call does nothing.
		/// </summary>
		public void CloseIncomingCallWindow()
		{
			if (Dispatcher == null)
			{
				return;
			}

			if (Dispatcher.CheckAccess())
			{
				if (_incomingCallWindow != null)
				{
					_incomingCallWindow.Close();
					_incomingCallWindow = null;
				}
			}
			else
			{
				Dispatcher.Invoke(() => { CloseIncomingCallWindow(); });
			}
		}

		/// <summary>
		/// Blinking and the 5-second timer are started and stopped together, so the blink ends
		/// either when the timer ticks or when blink is false.
		/// </summary>
		public void BlinkHangUpButton(bool blink)
		{
			if (Dispatcher == null)
			{
				return;
			}

			if (Dispatcher.CheckAccess())
			{
				Telranor.Wpf.Button.SetIsBlinking(_hangUpButton, blink);

				if (blink)
				{
					_pressTwiceToHangUpTimer.Start();
				}
				else
				{
					_pressTwiceToHangUpTimer.Stop();
				}
			}
			else
			{
				Dispatcher.Invoke(() => { BlinkHangUpButton(blink); });
			}
		}

		/// <summary>
		/// The devices are acquired before the local user's video is shown. ReleaseDevices does the
		/// reverse, hiding the local video before releasing them.
		/// </summary>
		public void AcquireDevices()
		{
			_videoContainerService?.AcquireDevices();
			(_videoGridService.Controls?.FirstOrDefault(v => v.IsLocal) as VideoControl)?.ShowMeetingVideo(true);
		}

		public void ApplySettingsWithoutRestart(ChangedSettings changedSettings)
		{
			_videoContainerService?.ApplySettingsWithoutRestart(changedSettings);
		}

		public void ReleaseDevices()
		{
			(_videoGridService.Controls?.FirstOrDefault(v => v.IsLocal) as VideoControl)?.ShowMeetingVideo(false);
			_videoContainerService?.ReleaseDevices();
		}

		/// <summary>
		/// The type is stored before any thread or dispatcher check, so UserJoined can reapply it
		/// even when no controls exist yet. Only Cloud and None change indicators; any other type
		/// leaves them as they are.
		/// </summary>
		public void ShowRecordingIndicator(VideoRecordingType recordingType)
		{
			_meetingRecordingType = recordingType;

			if (Dispatcher == null)
			{
				return;
			}

			if (Dispatcher.CheckAccess())
			{
				if (_videoGridService.Controls == null)
				{
					return;
				}

				foreach (var videoControl in _videoGridService.Controls)
				{
					if (videoControl is VideoControl vc)
					{
						if (recordingType == VideoRecordingType.Cloud)
						{
							vc?.ShowRecordingIndicator(true);
						}
						else if (recordingType == VideoRecordingType.None)
						{
							vc?.ShowRecordingIndicator(false);
						}
						
					}
				}
			}
			else
			{
				Dispatcher.Invoke(() => { ShowRecordingIndicator(recordingType); });
			}
		}

		public void OnUsbDevicesChanged()
		{

		}

		/// <summary>
		/// Forwards the Space key state from the preview key handlers; the async call is not
		/// awaited.
		/// </summary>
		public void UpdateSpaceKeyStatus(bool down)
		{
			_zoomVideoService?.UpdateSpaceKeyStatusAsync(down);
		}

		#endregion

		/// <summary>
		/// Does nothing in customized mode because the legacy handler is null there.
		/// </summary>
		private void UpdateZoomWindowHandlerSizeChange()
		{
			var mainControlGrid = (UIElement)(_mainGrid);
			_legacyZoomLegacyWindowHandler?.HostWindowSizeChanged(_videoGridContainer, mainControlGrid);
		}

		/// <summary>
		/// Deferred to ContextIdle, just as the size and mouse-enter handlers are, so the handler
		/// sees the settled layout after the main window moves.
		/// </summary>
		public void MainWindow_LocationChanged(object sender, EventArgs e)
		{
			//main grid might not have figured out its position if video grid is all black
			if (!DesignerProperties.GetIsInDesignMode(this) && _videoGridContainer.IsLoaded)
			{
				Dispatcher?.BeginInvoke(new Action(() => { UpdateZoomWindowHandlerSizeChange();}), DispatcherPriority.ContextIdle);
			}
		}

		#region IVideoGridControl

		/// <summary>
		/// Rebuilds the grid with equal star-sized rows and columns; for example, 2 rows and 3
		/// columns give six equal cells, and 0 for either count leaves no definitions on that axis.
		/// </summary>
		public void SetGridSize(int rowCount, int columnCount)
		{
			_videoGrid.RowDefinitions.Clear();
			for (var rowIndex = 0; rowIndex < rowCount; ++rowIndex)
			{
				_videoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star)});
			}

			_videoGrid.ColumnDefinitions.Clear();
			for (var columnIndex = 0; columnIndex < columnCount; ++columnIndex)
			{
				_videoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			}
		}

		private void ShowVideoSideBar(bool show)
		{
			_verticalGridSplitter.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
			_videoSidebarScrollViewer.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Only adds the control as a child; it does not set any row or column here.
		/// </summary>
		public void AddGridVideo(IVideoControl videoControl)
		{
			_videoGrid.Children.Add(videoControl.Control);
		}

		public void RemoveGridVideo(IVideoControl videoControl)
		{
			_videoGrid.Children.Remove(videoControl.Control);
		}

		/// <summary>
		/// Makes the sidebar visible, then fixes the video host's height to the scaled default of
		/// 200; the width passed into Dpi.Scale is not used afterwards.
		/// </summary>
		public void AddSidebarVideo(IVideoControl videoControl)
		{
			ShowVideoSideBar(true);

			var size = Dpi.Scale(new System.Drawing.Size((int) videoControl.VideoHost.ActualWidth, DEFAULT_SCROLL_BAR_VIDEO_HEIGHT));
			videoControl.VideoHost.Height = size.Height;

			_videoSidebar.Children.Add(videoControl.Control);
		}

		/// <summary>
		/// The sidebar and its splitter are hidden once the last sidebar video is removed.
		/// </summary>
		public void RemoveSidebarVideo(IVideoControl videoControl)
		{
			_videoSidebar.Children.Remove(videoControl.Control);

			if (_videoSidebar.Children.Count == 0)
			{
				ShowVideoSideBar(false);
			}
		}

		#endregion
	}
}
