/*
 * Shows the message list and acts as the go-between for a MessageService and every window opened
 * from the list: read and create windows, the destination picker, confirmation prompts, the
 * password window and the quick-message menu. SetMessageService subscribes to the service's events
 * and re-raises them as this control's own events and actions, so outside code can listen without
 * holding the service. Most members read MessageService directly, so it must be set before they
 * run. Read windows are tracked per message and create windows in a list, and both are dropped
 * when they close. Window sizes, maximized state and grid column widths are loaded once on first
 * Loaded and saved in OnClosing. Actions that need a login pass a LoginCallback to the auth
 * service, and ILoginCallbackTarget.Execute later maps that callback back to the same action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telranor.eNet.Authorization;
using Telranor.eNet.HomeScreen;
using Telranor.eNet.Properties;
using Telranor.eNet.Telemetry.Lifenet;
using Telranor.eNet.Telemetry.Zentevik;
using Telranor.eNet.Telemetry.Ralberen;
using Telranor.eNet.Tracking;
using Telranor.eNet.Video.Services;
using Telranor.eNet.Windows;
using Telranor.Utilities;
using NLog;
using Message = Telranor.eNet.Messenger.Message;

namespace Telranor.eNet.Messenger
{
    public partial class MessageListControl : UserControl, IMessageListControl, ILoginCallbackTarget
    {
        /// <summary>
        /// Used by LogClick to write one info line per button or menu click.
        /// </summary>
        static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// WPF can raise Loaded again when the control re-enters the visual tree, so this flag
        /// limits settings loading, the login prompt and tracking banner creation to the first
        /// Loaded.
        /// </summary>
        bool _isLoaded = false;
        readonly AuthService _authService;
        readonly LifenetService _lifenetService;
        readonly ZentevikService _zentevikService;
        readonly RalberenService _ralberenService;
        readonly IVideoService _videoService;
        readonly IMainWindow _mainWindow;
        readonly DeviceService _deviceService;
        readonly ServerSettingsService _serverSettingsService;
        DestinationWindow _destinationWindow;
        PromptWindow _deleteMessagePrompt;
        PromptWindow _openingTooManyMessagesPrompt;
        PasswordWindow _passwordWindow;
        /// <summary>
        /// One entry per message that has an open read window. CreateReadMessageWindow adds it and
        /// ReadMessageWindow_Closing removes it, so a second open request for the same message
        /// reuses the window. Key matching uses Message's own equality.
        /// </summary>
        readonly Dictionary<Message, ReadMessageWindow> _readMessageWindowDictionary;
        /// <summary>
        /// Create windows in the order they were built. The last entry is where ExternalForward and
        /// QuickMessage content gets appended, and each window removes itself in its Closing
        /// handler.
        /// </summary>
        readonly List<CreateMessageWindow> _createMessageWindows;
        TrackingBanner _trackingBanner;
        HomeScreenService _homeScreenService;
        /// <summary>
        /// Shared by all create windows: every SizeChanged overwrites it, the next constructed
        /// window starts at this size, and SaveUserSettings persists it.
        /// </summary>
        Size _createMessageWindowSize;
        bool _isCreateMessageWindowMaximized;
        /// <summary>
        /// Selection size at which OpenSelectedMessages asks first. For example, 10 selected
        /// messages show the prompt and 9 open at once.
        /// </summary>
        const int TOO_MANY_READ_MESSAGE_WINDOW_THRESHOLD = 10;
        Size _readMessageWindowSize;
        bool _isReadMessageWindowMaximized;
        QuickMessageMenuWindow _quickMessageMenuWindow;
        /// <summary>
        /// Created on first use in SetSearchFilterAfterDelay and restarted on each keystroke, so
        /// the filter runs only after typing pauses.
        /// </summary>
        DispatcherTimer _searchDelayTimer;
        bool _showDebugButtons;

        public MessageService MessageService { get; private set; }
        /// <summary>
        /// Pass-through to the service's collection, so it throws if read before SetMessageService
        /// has run.
        /// </summary>
        public MessageCollection Messages { get { return MessageService.Messages; } }

        /// <summary>
        /// The JalnoDex events are raised by the _messageManager_ handlers further down. The
        /// SignalR actions are invoked from lambdas attached in SetMessageService, and every one of
        /// them may be null.
        /// </summary>
        public delegate void OnConnectingToJalnoDexHandler();
        public event OnConnectingToJalnoDexHandler OnConnectingToJalnoDex;
        public Action ConnectingToSignalrServer;
        public delegate void OnConnectedToJalnoDexHandler();
        public event OnConnectedToJalnoDexHandler OnConnectedToJalnoDex;
        public Action ConnectedToSignalrServer;
        public delegate void OnErrorConnectingToJalnoDexHandler(JalnoDexErrors error);
        public event OnErrorConnectingToJalnoDexHandler OnErrorConnectingToJalnoDex;
        public Action ErrorConnectingToSignalrServer;
        public event MessageEventHandler OnReceivedMessage;
        public event MessageEventHandler OnUnacknowledgedSentMessage;
        public Action<SignalR.ISignalrMessage> ReceivedTripUpdateMessage;
        public Action<int> ReceivedStopTrackingMessage;
        public Action<Message> DeletedMessage { get; set; }
        public delegate void OnRequestingCameraHandler();
        public event OnRequestingCameraHandler OnRequestingCamera;
        public delegate void OnReleasedCameraHandler();
        public event OnReleasedCameraHandler OnReleasedCamera;
        public event DeviceService.OnDevicesLoadedHandler OnDevicesLoaded;
        public Action DeviceUpdated;
        public ITrackingService TrackingService { get; set; }

        public MessageListControl(
            AuthService authService,
            PubNubSdk.IPubNubService pubNubService,
            LifenetService lifenetService,
            ZentevikService zentevikService,
            RalberenService ralberenService,
            IVideoService videoService,
            IMainWindow mainWindow,
            DeviceService deviceService,
            ServerSettingsService serverSettingsService)
        {
            InitializeComponent();
            // Makes XAML bindings resolve against this control's own properties, such as Messages.
            DataContext = this;
            _messageDataGrid.Visibility = Visibility.Collapsed;
            // The debug buttons start hidden and are toggled later by Ctrl plus right-click in
            // Rectangle_MouseRightButtonDown.
            ShowDebugButtons(false);
            _authService = authService;
            _lifenetService = lifenetService;
            _zentevikService = zentevikService;
            _ralberenService = ralberenService;
            _videoService = videoService;
            _mainWindow = mainWindow;
            _deviceService = deviceService;
            _serverSettingsService = serverSettingsService;
            _readMessageWindowDictionary = new Dictionary<Message, ReadMessageWindow>();
            _createMessageWindows = new List<CreateMessageWindow>();
        }

        /// <summary>
        /// Handlers are added without removing any earlier ones, so calling this twice on the same
        /// service makes each event forward twice.
        /// </summary>
        public void SetMessageService(MessageService messageService)
        {
            MessageService = messageService;
            MessageService.OnLoadedDatabaseMessages += _messageManager_OnLoadedDatabaseMessages;
            MessageService.OnConnectingToJalnoDex += _messageManager_OnConnectingToJalnoDex;
            MessageService.OnConnectedToJalnoDex += _messageManager_OnConnectedToJalnoDex;
            MessageService.OnErrorConnectingToJalnoDex += _messageManager_OnErrorConnectingToJalnoDex;
            MessageService.OnDevicesLoaded += _messageManager_OnDevicesLoaded;
            MessageService.OnMessageReceived += _messageManager_OnReceivedMessage;
            MessageService.OnUnacknowledgedSentMessage += _messageManager_OnUnacknowledgedSentMessage;
            // The lambdas read the action fields only when they fire, so subscribers may assign
            // those fields after this method has run.
            MessageService.ConnectingToSignalrServer += () => ConnectingToSignalrServer?.Invoke();
            MessageService.ConnectedToSignalrServer += () => ConnectedToSignalrServer?.Invoke();
            MessageService.ErrorConnectingToSignalrServer += () => ErrorConnectingToSignalrServer?.Invoke();
            MessageService.ReceivedTripUpdateMessage += (SignalR.ISignalrMessage message) => { ReceivedTripUpdateMessage?.Invoke(message); };
            MessageService.ReceivedStopTrackingMessage += (int linkedMessageOrCaseId) => { ReceivedStopTrackingMessage?.Invoke(linkedMessageOrCaseId); };

            // A deleted message is passed both to the DeletedMessage action and to the tracking
            // service, and each of them is skipped when null.
            MessageService.DeletedMessage += (Message message) =>
            {
                DeletedMessage?.Invoke(message);
                TrackingService?.OnDeletedMessage(message);
            };
            MessageService.OnRequestingCamera += MessageManager_OnRequestingCamera;
            MessageService.OnReleasedCamera += MessageManager_OnReleasedCamera;
            MessageService.DeviceUpdated += () => DeviceUpdated?.Invoke();
        }

        public void SetHomeScreenService(HomeScreenService homeScreenService)
        {
            // Only create windows constructed after this call receive the new service; windows
            // built earlier keep the one they were given.
            _homeScreenService = homeScreenService;
        }

        void MessageManager_OnRequestingCamera()
        {
            OnRequestingCamera?.Invoke();
        }

        void MessageManager_OnReleasedCamera()
        {
            OnReleasedCamera?.Invoke();
        }

        public void AcquireCamera()
        {
            // Needs SetMessageService to have run; unlike the calls below it does not null-check
            // the service.
            MessageService.AcquireCamera();
        }

        /// <summary>
        /// Reads the global settings every time the control loads, so a changed setting shows up on
        /// the next Loaded event.
        /// </summary>
        private void ShowEnabledButtons()
        {
            _createMessageButton.Visibility = Globals.Settings.Misc.EnableNewMessageButton ? Visibility.Visible : Visibility.Collapsed;
            _deleteMessageButton.Visibility = Globals.Settings.Misc.EnableDeleteMessageButton ? Visibility.Visible : Visibility.Collapsed;
            _quickMessageButton.Visibility = Globals.Settings.Misc.EnableQuickMessageButton ? Visibility.Visible : Visibility.Collapsed;
        }

        public void OnReceivedMidatraTrackingMessage()
        {
            // With no service set, this and the three methods below do nothing.
            MessageService?.OnReceivedMidatraTrackingMessage();
        }

        public void SendArrivedMessage(Trip trip)
        {
            MessageService?.SendArrivedMessage(trip);
        }

        public void SendStopTrackingMessage(Trip trip)
        {
            MessageService?.SendStopTrackingMessage(trip);
        }

        public void MessageTripArrived(Trip trip)
        {
            MessageService?.MessageTripArrived(trip);
        }

        #region Initialization / Saving Methods

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs on every Loaded, unlike the guarded block below it.
            ShowEnabledButtons();
            if (!_isLoaded)
            {
                _isLoaded = true;
                LoadUserSettings();
                // The login window is shown only while the messenger is enabled in settings.
                if (Globals.Settings.Messenger.Enable)
                    _authService.ShowLoginWindow();

                // The banner receives the TrackingService value that exists at the first load, so
                // that property has to be set before the control is first shown.
                _trackingBanner = new TrackingBanner(TrackingService, _trackingDockPanel, _trackingTextBlock, _stopTrackingButton);
            }
        }

        public void OnClosing()
        {
            // Settings are saved before the service is told to close.
            SaveUserSettings();
            MessageService.OnClosing();
        }

        void LoadUserSettings()
        {
            _readMessageWindowSize.Width = Properties.Settings.Default.ReadMessageWindowWidth;
            _readMessageWindowSize.Height = Properties.Settings.Default.ReadMessageWindowHeight;
            _isReadMessageWindowMaximized = Properties.Settings.Default.ReadMessageWindowMaximized;

            _createMessageWindowSize.Width = Properties.Settings.Default.CreateMessageWindowWidth;
            // A stored width of exactly 800 is replaced with 900; any other value is kept as
            // stored.
            if (_createMessageWindowSize.Width == 800)
                _createMessageWindowSize.Width = 900;
            _createMessageWindowSize.Height = Properties.Settings.Default.CreateMessageWindowHeight;
            _isCreateMessageWindowMaximized = Properties.Settings.Default.CreateMessageWindowMaximized;

            // The stored fractions come back as star widths, so only their ratios matter. For
            // example, 0.3 and 0.1 make the first column three times as wide as the second.
            _toFromColumn.Width = new DataGridLength(Properties.Settings.Default.ToFromColumnWidth, DataGridLengthUnitType.Star);
            _subjectColumn.Width = new DataGridLength(Properties.Settings.Default.SubjectColumnWidth, DataGridLengthUnitType.Star);
            _sentColumn.Width = new DataGridLength(Properties.Settings.Default.SentColumnWidth, DataGridLengthUnitType.Star);
            _receivedColumn.Width = new DataGridLength(Properties.Settings.Default.ReceivedColumnWidth, DataGridLengthUnitType.Star);
            _openedColumn.Width = new DataGridLength(Properties.Settings.Default.OpenedColumnWidth, DataGridLengthUnitType.Star);
            _acknowledgedColumn.Width = new DataGridLength(Properties.Settings.Default.AcknowledgedColumnWidth, DataGridLengthUnitType.Star);
        }

        void SaveUserSettings()
        {
            Properties.Settings.Default.ReadMessageWindowWidth = _readMessageWindowSize.Width;
            Properties.Settings.Default.ReadMessageWindowHeight = _readMessageWindowSize.Height;
            Properties.Settings.Default.ReadMessageWindowMaximized = _isReadMessageWindowMaximized;

            Properties.Settings.Default.CreateMessageWindowWidth = _createMessageWindowSize.Width;
            Properties.Settings.Default.CreateMessageWindowHeight = _createMessageWindowSize.Height;
            Properties.Settings.Default.CreateMessageWindowMaximized = _isCreateMessageWindowMaximized;

            // Each column is saved as its share of the total actual width. For example, widths of
            // 300 and 100 out of a total of 1000 save as 0.3 and 0.1.
            double totalWidth = _toFromColumn.ActualWidth + _subjectColumn.ActualWidth + _sentColumn.ActualWidth + _receivedColumn.ActualWidth + _openedColumn.ActualWidth + _acknowledgedColumn.ActualWidth;

            Properties.Settings.Default.ToFromColumnWidth = _toFromColumn.ActualWidth / totalWidth;
            Properties.Settings.Default.SubjectColumnWidth = _subjectColumn.ActualWidth / totalWidth;
            Properties.Settings.Default.SentColumnWidth = _sentColumn.ActualWidth / totalWidth;
            Properties.Settings.Default.ReceivedColumnWidth = _receivedColumn.ActualWidth / totalWidth;
            Properties.Settings.Default.OpenedColumnWidth = _openedColumn.ActualWidth / totalWidth;
            Properties.Settings.Default.AcknowledgedColumnWidth = _acknowledgedColumn.ActualWidth / totalWidth;

            // Writes the values to the application's user settings store so LoadUserSettings can
            // read them on the next run.
            Properties.Settings.Default.Save();
        }
        #endregion

        #region Event Handlers
        void _messageManager_OnConnectingToJalnoDex()
        {
            // Each handler in this region re-raises the matching service event on this control,
            // and skips it when nobody has subscribed.
            if (OnConnectingToJalnoDex != null)
                OnConnectingToJalnoDex();
        }
        void _messageManager_OnConnectedToJalnoDex()
        {
            if (OnConnectedToJalnoDex != null)
                OnConnectedToJalnoDex();
        }

        void _messageManager_OnErrorConnectingToJalnoDex(JalnoDexErrors error)
        {
            if (OnErrorConnectingToJalnoDex != null)
                OnErrorConnectingToJalnoDex(error);
        }

        void _messageManager_OnReceivedMessage(Message message)
        {
            if (OnReceivedMessage != null)
                OnReceivedMessage(message);
        }

        void _messageManager_OnUnacknowledgedSentMessage(Message message)
        {
            if (OnUnacknowledgedSentMessage != null)
                OnUnacknowledgedSentMessage(message);
        }

        void _messageManager_OnDevicesLoaded(ICollection<Device> devices)
        {
            if (OnDevicesLoaded != null)
                OnDevicesLoaded(devices);

            // A destination window that was opened before the devices arrived gets the list here
            // as well, so its picker can fill in.
            if (_destinationWindow != null)
                _destinationWindow.OnDevicesLoaded(devices);
        }
        #endregion

        #region Device Methods
        public Device GetDeviceById(int deviceId)
        {
            // Returns null when the service or its device service is missing, as well as when no
            // device has the id.
            return MessageService?.DeviceService?.GetDeviceById(deviceId);
        }

        public Device GetDeviceById(int? deviceId)
        {
            // A null id returns null without a lookup.
            if (deviceId.HasValue)
                return GetDeviceById(deviceId.Value);

            return null;
        }

        public Device GetDeviceByDisplayName(string displayName)
        {
            // Looks the display name up as an alias in the device service.
            return MessageService?.DeviceService?.GetDeviceByAlias(displayName);
        }

        public List<Device> GetDevicesByRole(string roleName, List<int> organizationIds)
        {
            return MessageService?.DeviceService?.GetDevicesByRole(roleName, organizationIds);
        }
        #endregion

        #region Button Methods
        void _createMessageButton_Click(object sender, RoutedEventArgs e)
        {
            // The click is logged first; the login check happens inside ShowCreateMessageWindow.
            LogClick("'New' message button");
            ShowCreateMessageWindow();
        }

        private void LogClick(string objectName)
        {
            _logger.Info($"{objectName} clicked inside Message List window");
        }
        #endregion

        #region Create Message Window Methods
        public void ShowCreateMessageWindow()
        {
            // When the auth service shows the login window, the window is not opened now. The
            // callback type ShowCreateMessageWindow makes Execute call this method again after
            // login.
            if (!_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(new LoginCallback(this, LoginCallbackType.ShowCreateMessageWindow)))
                ShowCreateMessageWindow(null, MessageInfo.Modes.New);
        }

        /// <summary>
        /// An async void wrapper, so the caller cannot await it or observe exceptions thrown by the
        /// awaited call.
        /// </summary>
        public async void ShowCreateMessageWindow(Message message, MessageInfo.Modes mode)
        {
            MessageInfo messageInfo = new MessageInfo(message, mode);
            await ShowCreateMessageWindow(messageInfo);
        }

        /// <summary>
        /// Compares the two lists position by position, by device Id. For example, ids [5, 7] and
        /// [7, 5] count as different, and so do lists of different lengths.
        /// </summary>
        private bool AreDestinationsIdentical(List<Device> recipients, System.Collections.ObjectModel.ObservableCollection<Device> destinations)
        {
            if (recipients.Count != destinations.Count)
            {
                return false;
            }

            for (int i = 0; i < recipients.Count; i++)
            {
                if (recipients[i].Id != destinations[i].Id)
                {
                    return false;
                }
            }

            return true;
        }

        public async Task ShowCreateMessageWindow(MessageInfo messageInfo)
        {
            CreateMessageWindow createMessageWindow = null;

            // A reference id targets the create window whose control Guid matches it and adds
            // attachments there. If no window matches, a clean window is used further down.
            if (!string.IsNullOrEmpty(messageInfo.ReferenceId))
            {
                createMessageWindow = _createMessageWindows.FirstOrDefault(w => w?.Control.Guid == messageInfo.ReferenceId);
                createMessageWindow?.Control.AppendAttachments(messageInfo);
            }
            else if (messageInfo.Mode == MessageInfo.Modes.ExternalForward || messageInfo.Mode == MessageInfo.Modes.QuickMessage)
            {
                // ExternalForward and QuickMessage add to the most recently built open window when
                // the new content has no recipients or exactly the same ones in the same order.
                // Otherwise a different window is chosen below.
                if (_createMessageWindows.Count > 0)
                {
                    createMessageWindow = _createMessageWindows[_createMessageWindows.Count - 1];

                    if (messageInfo.Recipients.Count == 0 || AreDestinationsIdentical(messageInfo.Recipients, createMessageWindow.Control.Destinations))
                    {
                        createMessageWindow.Control.AppendAttachments(messageInfo);
                    }
                    else
                    {
                        createMessageWindow = null;
                    }
                }
            }

            // A new or clean window receives the whole message through SetMessage, whereas a
            // reused window only has attachments appended.
            if (createMessageWindow == null)
            {
                createMessageWindow = GetCleanCreateMessageWindow();
                createMessageWindow.Control.SetMessage(messageInfo);
            }

            // A minimized window is restored first; otherwise Show would leave it minimized.
            if (createMessageWindow.WindowState == WindowState.Minimized)
                createMessageWindow.WindowState = WindowState.Normal;
            
            createMessageWindow.Show();

            // Activation happens only when the message info asks for it, so other windows can
            // appear without taking focus.
            if (messageInfo.IsMaximizeRequired())
                createMessageWindow.Activate();

            // Auto-send runs only when there are no attachments; with attachments the window stays
            // open for the user.
            if (messageInfo.AutoSend && messageInfo.Attachments.Count == 0)
            {
                await createMessageWindow.Control.OnSendButtonClicked();
            }
        }

        /// <summary>
        /// Reuses the first open window in list order whose content is not dirty, and builds a new
        /// one only when none qualifies.
        /// </summary>
        CreateMessageWindow GetCleanCreateMessageWindow()
        {
            foreach (CreateMessageWindow window in _createMessageWindows)
                if (!window.IsClosed && !window.Control.IsDirty())
                    return window;

            return ConstructCreateMessageWindow();
        }

        CreateMessageWindow ConstructCreateMessageWindow()
        {
            // The window takes the last recorded create-window size and is owned by the window
            // that hosts this control.
            CreateMessageWindow createMessageWindow = new CreateMessageWindow(_authService, TrackingService, _homeScreenService, _lifenetService, _zentevikService, _ralberenService, _serverSettingsService)
            {
                Owner = Window.GetWindow(this),
                Width = _createMessageWindowSize.Width,
                Height = _createMessageWindowSize.Height
            };

            // Sizes that are too small, such as a stored 0, fall back to 800 wide or 600 high.
            if (createMessageWindow.Width < 100)
                createMessageWindow.Width = 800;

            if (createMessageWindow.Height < 50)
                createMessageWindow.Height = 600;

            // Width and Height are already set, so they become the window's size when the user
            // restores it from maximized.
            if (_isCreateMessageWindowMaximized)
                createMessageWindow.WindowState = WindowState.Maximized;

            // Each create window shares the service's attachment manager and device service, which
            // requires SetMessageService to have run.
            createMessageWindow.Control.AttachmentManager = MessageService.AttachmentManager;
            createMessageWindow.Control.DeviceService = MessageService.DeviceService;
            createMessageWindow.Control.OnShowDestinationWindow += Control_OnShowDestinationWindow;
            createMessageWindow.Control.OnSendMessages += CreateMessageControl_OnSendMessages;
            createMessageWindow.SizeChanged += CreateMessageWindow_SizeChanged;
            createMessageWindow.Closing += CreateMessageWindow_Closing;

            // Adding the window to the list lets GetCleanCreateMessageWindow and the append branch
            // find it later.
            _createMessageWindows.Add(createMessageWindow);

            return createMessageWindow;
        }

        private void Control_OnShowDestinationWindow(List<Device> pickedDevices, IDestinationCallback callback)
        {
            // Forwards with the default role filter and without email devices.
            ShowDestinationWindow(pickedDevices, callback);
        }

        void CreateMessageWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every resize overwrites the shared size and clears the maximized flag, including the
            // resize caused by maximizing. The Closing handler then sets the flag again from the
            // final window state.
            _createMessageWindowSize.Width = e.NewSize.Width;
            _createMessageWindowSize.Height = e.NewSize.Height;
            _isCreateMessageWindowMaximized = false;
        }

        void CreateMessageWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CreateMessageWindow createMessageWindow = sender as CreateMessageWindow;
            if (createMessageWindow != null)
            {
                // The window leaves the list as soon as it starts closing, so it is never picked
                // for reuse or appending afterwards.
                _createMessageWindows.Remove(createMessageWindow);
                _isCreateMessageWindowMaximized = createMessageWindow.WindowState == WindowState.Maximized;
                createMessageWindow.Owner = null;
            }
        }

        public async void CreateMessageControl_OnSendMessages(List<Message> messages, MessageInfo messageInfo, CreateMessageWindow window)
        {
            // For a resend, the source message is deleted before the batch is sent.
            if (messageInfo.Mode == MessageInfo.Modes.Resend)
            {
                MessageService.DeleteMessage(messageInfo.SourceMessage);
            }

            await MessageService.SendMessagesAsBatch(messages);

            // Runs only after the batch send completes, and closes the window without asking the
            // user to confirm.
            window.CloseWithoutConfirmation();
        }

        public void ShowDestinationWindow(List<Device> pickedDevices, IDestinationCallback callback, string roleFilter = "", bool showEmailDevices = false)
        {
            // A single destination window is shared. It is rebuilt only when none exists or the
            // last one has closed; otherwise the open one is reused.
            if (_destinationWindow == null || _destinationWindow.IsClosed)
            {
                _destinationWindow = new DestinationWindow(roleFilter);
                // If devices are already loaded the list is filled now; otherwise
                // _messageManager_OnDevicesLoaded fills it when they arrive.
                if (MessageService.DeviceService?.AreDevicesLoaded ?? false)
                    _destinationWindow.OnDevicesLoaded(MessageService.DeviceService.Devices);
                // The owner is set only when the window is built, so a reused window keeps its
                // first owner while its callback changes below.
                _destinationWindow.Owner = callback.Window;
                _destinationWindow.OnOkButtonClicked += DestinationWindowOnOkButtonClicked;
                _destinationWindow.Closed += DestinationWindowOnClosed;
                _destinationWindow.Closing += DestinationWindowOnClosing;
            }

            // The callback, role filter and picked devices are refreshed on every call, so OK
            // always reports to the latest caller.
            _destinationWindow.Callback = callback;
            _destinationWindow.SetRoleFilter(roleFilter, showEmailDevices);
            _destinationWindow.SetPickedDevices(pickedDevices);
            _destinationWindow.WindowState = WindowState.Maximized;
            _destinationWindow.Show();
            _destinationWindow.Activate();
        }

        private static void DestinationWindowOnOkButtonClicked(List<Device> pickedDevices, IDestinationCallback callback)
        {
            // The picked devices are ignored when the callback has no window or has already
            // closed.
            if (callback?.Window != null && !callback.IsClosed)
            {
                callback.SetDestinations(pickedDevices);
            }
        }

        private void DestinationWindowOnClosing(object sender, EventArgs e)
        {
            _destinationWindow.Owner = null;
        }

        private void DestinationWindowOnClosed(object sender, EventArgs e)
        {
            // Unsubscribing and clearing the field makes the next ShowDestinationWindow build a
            // fresh window.
            _destinationWindow.OnOkButtonClicked -= DestinationWindowOnOkButtonClicked;
            _destinationWindow.Closed -= DestinationWindowOnClosed;
            _destinationWindow.Closing -= DestinationWindowOnClosing;
            _destinationWindow = null;
        }
        #endregion

        #region Read Message Window Methods
        void _openMessageButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Open' message button");
            // Selected messages are opened only when no login window had to be shown.
            if (!_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn())
                OpenSelectedMessages();
        }

        void OpenSelectedMessage()
        {
            Message message = (Message)_messageDataGrid.SelectedItem;
            ShowReadMessageWindow(message);
        }

        void OpenSelectedMessages(bool skipTooManyMessagesPrompt = false)
        {
            // display a prompt before opening a lot of messages, too many open message
            // windows at once results in horrible performance
            if (!skipTooManyMessagesPrompt && _messageDataGrid.SelectedItems.Count >= TOO_MANY_READ_MESSAGE_WINDOW_THRESHOLD)
            {
                ShowOpeningTooManyMessagesPrompt();
                return;
            }

            // Each selected message either gets a new window or has its existing window brought
            // forward.
            foreach (Message message in _messageDataGrid.SelectedItems)
            {
                ShowReadMessageWindow(message);
            }
        }

        private void _messageDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // open the message that was double clicked
            Message doubleClickedMessage = GetDoubleClickedMessage((DependencyObject)e.OriginalSource);
            // A double-click on a header or an empty area of the grid finds no message and opens
            // nothing.
            if (doubleClickedMessage != null)
                ShowReadMessageWindow(doubleClickedMessage);
        }

        Message GetDoubleClickedMessage(DependencyObject source)
        {
            // Walks up the visual tree from the clicked element. It stops at a row, at a column
            // header, at the grid itself, or at the top of the tree.
            while (source != null && !(source is DataGridRow) && !(source is System.Windows.Controls.Primitives.DataGridColumnHeader) && !(source is DataGrid))
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);

            if (source != null && source is DataGridRow)
            {
                DataGridRow row = source as DataGridRow;
                // Only rows whose item is a Message count; anything else returns null.
                if (row.Item is Message)
                    return row.Item as Message;
            }

            return null;
        }

        public void ShowReadMessageWindow(int transactionId, Directions direction)
        {
            // Returns quietly when the service is missing or no message has that transaction id
            // and direction.
            Message message = MessageService?.GetMessageByTransactionId(transactionId, direction);
            ShowReadMessageWindow(message);
        }

        public void ShowReadMessageWindow(Message message)
        {
            if (message == null)
            {
                return;
            }

            if (!_readMessageWindowDictionary.TryGetValue(message, out ReadMessageWindow readMessageWindow))
            {
                readMessageWindow = CreateReadMessageWindow(message);
                readMessageWindow.Show();
            }
            else
            {
                // An existing window is set to Normal even if it was maximized, then activated
                // below.
                readMessageWindow.WindowState = WindowState.Normal;
            }

            readMessageWindow.Activate();
        }

        ReadMessageWindow CreateReadMessageWindow(Message message)
        {
            ReadMessageWindow readMessageWindow = new ReadMessageWindow(_authService, _videoService, _mainWindow, _deviceService, _serverSettingsService)
            {
                Owner = Window.GetWindow(this),
                Width = _readMessageWindowSize.Width,
                Height = _readMessageWindowSize.Height
            };

            // The same fallbacks as create windows apply: widths below 100 become 800 and heights
            // below 50 become 600.
            if (readMessageWindow.Width < 100)
                readMessageWindow.Width = 800;

            if (readMessageWindow.Height < 50)
                readMessageWindow.Height = 600;

            if (_isReadMessageWindowMaximized)
                readMessageWindow.WindowState = WindowState.Maximized;

            // Messages with an empty or null subject get the title "Read Message".
            readMessageWindow.Title = message.Subject;
            if (string.IsNullOrEmpty(readMessageWindow.Title))
                readMessageWindow.Title = "Read Message";

            readMessageWindow.Control.AttachmentManager = MessageService.AttachmentManager;
            readMessageWindow.Control.OnOpenedMessage += ReadMessageControl_OnOpenedMessage;
            readMessageWindow.Control.OnReplyToMessage += ReadMessageControl_OnReplyToMessage;
            readMessageWindow.Control.OnForwardMessage += ReadMessageControl_OnForwardMessage;
            readMessageWindow.Control.OnResendMessage += Control_OnResendMessage;
            readMessageWindow.Control.OnAcknowledgeMessage += ReadMessageControl_OnAcknowledgeMessage;
            readMessageWindow.Control.OnDeleteMessage += ReadMessageControl_OnDeleteMessage;
            readMessageWindow.SizeChanged += ReadMessageWindow_SizeChanged;
            readMessageWindow.Closing += ReadMessageWindow_Closing;

            // The message is assigned after the handlers are attached, so any event the control
            // raises on receiving it reaches this class.
            readMessageWindow.Control.Message = message;
            // Dictionary.Add throws on a duplicate key; ShowReadMessageWindow checks for an
            // existing window before calling this method.
            _readMessageWindowDictionary.Add(message, readMessageWindow);

            return readMessageWindow;
        }

        void ReadMessageWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Works like the create-window handler: any resize clears the maximized flag, and
            // Closing sets it again.
            _readMessageWindowSize.Width = e.NewSize.Width;
            _readMessageWindowSize.Height = e.NewSize.Height;
            _isReadMessageWindowMaximized = false;
        }

        void ReadMessageWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ReadMessageWindow readMessageWindow = sender as ReadMessageWindow;
            if (readMessageWindow == null)
                return;

            // The owner is activated so focus goes back to the main window once the read window is
            // gone.
            readMessageWindow.Owner?.Activate();

            Message message = readMessageWindow.Control.Message;
            _readMessageWindowDictionary.Remove(message);
            // The message's decrypted files are deleted as soon as its read window closes.
            MessageService.DeleteDecryptedFiles(message);

            _isReadMessageWindowMaximized = readMessageWindow.WindowState == WindowState.Maximized;
        }

        public Action<Message> OpenedMessage { get; set; }

        void ReadMessageControl_OnOpenedMessage(Message message)
        {
            // message is opened
            OpenedMessage?.Invoke(message);

            // update flag
            if (!message.Opened.ToBool() && message.Direction == Directions.Incoming)
                MessageService.SetMessageFlagOnServer(message, Flag.Types.Opened, true);
        }

        void ReadMessageControl_OnReplyToMessage(Message message)
        {
            // Reply, forward and resend all go through ShowCreateMessageWindow and differ only in
            // the mode passed.
            ShowCreateMessageWindow(message, MessageInfo.Modes.Reply);
        }

        void ReadMessageControl_OnForwardMessage(Message message)
        {
            ShowCreateMessageWindow(message, MessageInfo.Modes.Forward);
        }

        void Control_OnResendMessage(Message message)
        {
            ShowCreateMessageWindow(message, MessageInfo.Modes.Resend);
        }

        void ReadMessageControl_OnAcknowledgeMessage(Message message)
        {
            // Skips the server call when the message is already acknowledged.
            if (!message.Acknowledged.ToBool())
                MessageService.SetMessageFlagOnServer(message, Flag.Types.Acknowledged, true);
        }

        void ReadMessageControl_OnDeleteMessage(Message message)
        {
            // Deletes right away without a prompt; the prompt exists only on the list's delete
            // button and Delete key.
            MessageService.DeleteMessage(message);
        }
        #endregion

        #region Prompt Window Methods
        void ShowOpeningTooManyMessagesPrompt()
        {
            // Only one prompt exists at a time; while it is open, another request just brings it
            // to the front.
            if (_openingTooManyMessagesPrompt == null || _openingTooManyMessagesPrompt.IsClosed)
            {
                // The count is captured when the prompt is built, so the text does not change if
                // the selection changes later.
                int numberOfMessages = _messageDataGrid.SelectedItems.Count;
                _openingTooManyMessagesPrompt = new PromptWindow()
                {
                    Owner = Window.GetWindow(this),
                    Image = "/Resources/Buttons/HighResImages/open_message_gray_64x64.png",
                    Title = "Confirm Open",
                    Text = "You are about to open " + numberOfMessages.ToString() + " messages.  This may slow down the application while the windows are opening.  Are you sure you want to continue?",
                    ShowYesButton = true,
                    ShowNoButton = true
                };
                _openingTooManyMessagesPrompt.YesButtonClicked += _openingTooManyMessagesPrompt_YesButtonClicked;
                _openingTooManyMessagesPrompt.Show();
            }
            else
                _openingTooManyMessagesPrompt.Activate();
        }

        void _openingTooManyMessagesPrompt_YesButtonClicked(object sender, EventArgs e)
        {
            // Opens the selection as it is at click time and skips the threshold check.
            OpenSelectedMessages(true);
        }

        void _deleteMessageButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Delete' message button");
            ShowDeleteMessagePrompt();
        }

        void DeleteSelectedMessages()
        {
            // The selection is copied first, so the loop does not enumerate SelectedItems while
            // deletions may change it.
            foreach (Message message in _messageDataGrid.SelectedItems.OfType<Message>().ToArray())
            {
                MessageService.DeleteMessage(message);
            }
        }

        void ShowDeleteMessagePrompt()
        {
            // Returns when the login window had to be shown.
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(new LoginCallback(this, LoginCallbackType.Default)))
                return;

            if (_deleteMessagePrompt == null || _deleteMessagePrompt.IsClosed)
            {
                int numberOfMessagesSelected = _messageDataGrid.SelectedItems.Count;
                _deleteMessagePrompt = new PromptWindow()
                {
                    Owner = Window.GetWindow(this),
                    Title = "Delete Message",
                };

                // The text follows the count. For example, 3 selected gives "Delete Messages" and
                // "...selected messages?", while 1 gives the singular forms. With nothing
                // selected, the prompt only shows an OK button and has no Yes handler.
                if (numberOfMessagesSelected > 0)
                {
                    _deleteMessagePrompt.Image = "/Resources/Buttons/HighResImages/delete_gray_64x64.png";
                    _deleteMessagePrompt.Title += numberOfMessagesSelected > 1 ? "s" : "";
                    _deleteMessagePrompt.Text = "Are you sure you want to delete selected message";
                    _deleteMessagePrompt.Text += numberOfMessagesSelected > 1 ? "s?" : "?";
                    _deleteMessagePrompt.ShowYesButton = true;
                    _deleteMessagePrompt.ShowNoButton = true;
                    _deleteMessagePrompt.YesButtonClicked += _deleteMessagePrompt_YesButtonClicked;
                }
                else
                {
                    _deleteMessagePrompt.Text = "No messages selected.";
                    _deleteMessagePrompt.ShowOkButton = true;
                }

                _deleteMessagePrompt.Show();
            }
            else
                _deleteMessagePrompt.Activate();
        }

        void _deleteMessagePrompt_YesButtonClicked(object sender, EventArgs e)
        {
            // if the password has timed out...show user the PasswordWindow
            if (Globals.PasswordManager.IsPasswordTimedOut)
            {
                // The prompt does not activate its owner when it closes, and deletion is postponed
                // until the password window reports authorization.
                _deleteMessagePrompt.ActivateOwnerOnClose = false;
                ShowPasswordWindow();
            }
            // otherwise we're still authorized for this level
            else
                DeleteSelectedMessages();
        }

        void ShowPasswordWindow()
        {
            // Only one password window exists at a time; another request activates the open one.
            if (_passwordWindow == null || _passwordWindow.IsClosed)
            {
                _passwordWindow = new PasswordWindow
                {
                    Owner = Window.GetWindow(this),
                };
                _passwordWindow.OnAuthorized += _passwordWindow_OnAuthorized;
                _passwordWindow.Show();
            }
            else
                _passwordWindow.Activate();
        }

        void _passwordWindow_OnAuthorized(PasswordManager.AuthorizationLevels level)
        {
            // Any level other than None deletes whatever is selected when authorization arrives.
            if (level != PasswordManager.AuthorizationLevels.None)
                DeleteSelectedMessages();
        }

        async void _quickMessageButton_Click(object sender, RoutedEventArgs e)
        {
            LogClick("'Quick Message' button");
            await ShowQuickMessageMenu();
        }

        async Task ShowQuickMessageMenu()
        {
            // if user isn't logged in, display the login window, come back here when they log in
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(new LoginCallback(this, LoginCallbackType.ShowQuickMessageMenu)))
                return;

            // When exactly one quick message is enabled it is executed directly and no menu is
            // shown; with zero or several enabled, the menu path runs.
            if (Globals.QuickMessageSettings.QuickMessages.Count(quickMessage => quickMessage.Enabled) == 1)
            {
                // if there's only one quick message, execute it
                await ExecuteQuickMessage(Globals.QuickMessageSettings.QuickMessages.FirstOrDefault(quickMessage => quickMessage.Enabled));
                return;
            }

            // otherwise, show the menu
            if (_quickMessageMenuWindow == null || _quickMessageMenuWindow.IsClosed)
            {
                // The menu is placed at the bottom-left corner of the button, converted to screen
                // coordinates and scaled for DPI.
                _quickMessageMenuWindow = new QuickMessageMenuWindow
                {
                    Owner = Window.GetWindow(this),
                    Position = Dpi.Scale(_quickMessageButton.PointToScreen(new Point(0, _quickMessageButton.ActualHeight)))
                };
                _quickMessageMenuWindow.OnQuickMessageClicked += _quickMessageMenuWindow_OnQuickTextClicked;
                _quickMessageMenuWindow.Show();
            }
            else
            {
                // Clicking the button while the menu is open closes it, so the button toggles the
                // menu.
                _quickMessageMenuWindow.Close();
            }
        }

        async void _quickMessageMenuWindow_OnQuickTextClicked(QuickMessage quickMessage)
        {
            LogClick($"'Quick Message' menu item '{quickMessage.Title}'");
            await ExecuteQuickMessage(quickMessage);
        }

        async Task ExecuteQuickMessage(QuickMessage quickMessage)
        {
            // A null quick message is ignored, for example when FirstOrDefault finds no enabled
            // message.
            if (quickMessage == null)
                return;

            // create the message
            MessageInfo messageInfo = new MessageInfo(quickMessage, MessageService.DeviceService);
            // ShowCreateMessageWindow decides whether to reuse an open create window or build a
            // new one.
            await ShowCreateMessageWindow(messageInfo);
        }
        #endregion

        #region Misc Methods
        public Action LoadedDatabaseMessages;

        void _messageManager_OnLoadedDatabaseMessages()
        {
            LoadedDatabaseMessages?.Invoke();
        }

        void _messageDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Non-text columns with no sort direction are marked Ascending before the grid's
            // default sort runs. That sort switches an Ascending column to Descending, so these
            // columns sort descending on the first click.
            if (!e.Column.SortDirection.HasValue && !(e.Column is DataGridTextColumn))
                e.Column.SortDirection = System.ComponentModel.ListSortDirection.Ascending;
        }
        #endregion

        #region Search Methods
        void _messageDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled in the preview phase, so Return and Space open the selection before the
            // grid's own key handling runs.
            if (e.Key == Key.Return || e.Key == Key.Space)
                OpenSelectedMessages();
            else if (e.Key == Key.Delete && Globals.Settings.Misc.EnableDeleteMessageButton)
                ShowDeleteMessagePrompt();
            else
                return;

            // Only the three handled keys are marked handled; other keys go to the grid as normal.
            e.Handled = true;
        }

        void _clearSearchImage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing the text raises TextChanged, which hides this image and starts a delayed
            // filter with empty text.
            _searchTextBox.Text = "";
            _searchTextBox.Focus();
        }

        void _searchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each change restarts the delay timer. The image is shown only while the box has
            // text.
            SetSearchFilterAfterDelay();

            if (string.IsNullOrEmpty(_searchTextBox.Text))
                ShowClearSearchImage(false);
            else
                ShowClearSearchImage(true);
        }

        void _searchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Return filters right away. Escape clears the text, and the delayed filter then
            // clears the search.
            if (e.Key == Key.Return)
                SetSearchFilter(_searchTextBox.Text);
            else if (e.Key == Key.Escape)
                _searchTextBox.Text = "";
        }

        void ShowClearSearchImage(bool show)
        {
            // Hidden rather than Collapsed keeps the image's space in the layout when it
            // disappears.
            if (show && _clearSearchImage.Visibility == Visibility.Hidden)
                _clearSearchImage.Visibility = Visibility.Visible;
            else if (!show && _clearSearchImage.Visibility == Visibility.Visible)
                _clearSearchImage.Visibility = Visibility.Hidden;
        }

        void SetSearchFilterAfterDelay()
        {
            if (_searchDelayTimer == null)
            {
                _searchDelayTimer = new DispatcherTimer();
                _searchDelayTimer.Interval = TimeSpan.FromSeconds(0.5);
                _searchDelayTimer.Tick += _searchDelayTimer_Tick;
            }

            // Stop and Start restart the half-second interval. For example, three keys typed 0.2 s
            // apart apply the filter once, 0.5 s after the last key.
            _searchDelayTimer.Stop();
            _searchDelayTimer.Start();
        }

        void _searchDelayTimer_Tick(object sender, EventArgs e)
        {
            // Reads the text box when the timer fires, so the filter uses the latest text rather
            // than the text present when typing began.
            SetSearchFilter(_searchTextBox.Text);
        }

        void SetSearchFilter(string searchFilter)
        {
            // A DispatcherTimer repeats until stopped, so stopping it here makes each pause apply
            // the filter once.
            if (_searchDelayTimer != null)
                _searchDelayTimer.Stop();

            Messages.SetFilter(searchFilter);
        }

        void Rectangle_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // if ctrl + right button clicked, toggle debug buttons
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                _showDebugButtons = !_showDebugButtons;
                ShowDebugButtons(_showDebugButtons);                
            }
        }

        void ShowDebugButtons(bool show)
        {
            _getTransactionsButton.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            _getStatusButton.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        void _getTransactionsButton_Click(object sender, RoutedEventArgs e)
        {
            // The two debug buttons ask the service directly for new messages and for message
            // status.
            MessageService.CheckForNewMessages();
        }

        void _getStatusButton_Click(object sender, RoutedEventArgs e)
        {
            MessageService.GetMessageStatus();
        }

        void _testButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs after a login that was started with a LoginCallback. Callback types not listed here
        /// do nothing, and this is async void, so its caller cannot await it.
        /// </summary>
        async void ILoginCallbackTarget.Execute(LoginCallbackType loginCallbackType)
        {
            switch (loginCallbackType)
            {
                case LoginCallbackType.DeleteMessage:
                    ShowDeleteMessagePrompt();
                    break;

                case LoginCallbackType.ShowCreateMessageWindow:
                    ShowCreateMessageWindow();
                    break;

                case LoginCallbackType.ShowQuickMessageMenu:
                    await ShowQuickMessageMenu();
                    break;
            }
        }
        #endregion
    }
}
