/*
 * Builds and runs the application's main window, a set of tabs for home, messages, video calls,
 * call history, telemetry, tracking, dashboard and cases. The constructor creates the shared
 * services and the controls its local settings call for. A standard or parent login connects
 * PubNub, loads server settings, and then runs SetServerConfiguredComponents and InitWorkflow.
 * Those create any component the server settings now enable, only once, and pass the login to the
 * controls that exist. Connection events from the controls flow into the Update*Status methods.
 * These keep one error flag per server, share a single sound, timer and window-flash alarm, and
 * recolour the tab button icons. Window placement and the last tab are restored when the window is
 * built and loaded, and saved when it closes; a close prompt can cancel the close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace Telranor.eNet
{
    public partial class MainWindow : Window, Authorization.ILoginCallbackTarget, IMainWindow, INotifyPropertyChanged
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Telranor, SignalR, Workflow and Zoom each have an error flag. Config has none and only
        /// drives the home icon.
        /// </summary>
        public enum ServerType
        {
            /// <summary>
            /// UpdateJalnoDexStatus reports under this member. Its error flag alone decides the
            /// online value that UpdateServerStatus broadcasts, and its status recolours the
            /// message and telemetry icons, plus the dashboard icon when workflow is off.
            /// </summary>
            Gd,
            SignalR,
            Workflow,
            Zoom,
            Config
        }

        /// <summary>
        /// The logo is inset by this amount on each side, so TabLogoWidth is always the tab button
        /// size minus twice this margin.
        /// </summary>
        private static int TAB_LOGO_MARGIN = 5;

        private readonly SettingsService _settingsService;
        private readonly Updates.UpdateService _updateService;
        public Authorization.AuthService AuthService => _authService;
        private readonly Authorization.AuthService _authService;
        private readonly Workflow.Database.CaseRepo _caseRepo;
        
        /// <summary>
        /// Stays null until workflow is enabled, at construction or later in InitWorkflow. A
        /// DashboardService created before then receives null here and gets the real instance
        /// through SetWorkflowServices.
        /// </summary>
        private Workflow.Database.CacheService _cacheService;
        
        private readonly Messenger.MessageService _messageService;
        /// <summary>
        /// Null while workflow is off. HomeScreenService and AlertManager are given it through
        /// setters once InitWorkflow creates it.
        /// </summary>
        private Workflow.CaseService _caseService;
        /// <summary>
        /// The tracking service trio is built either in the constructor or in
        /// SetServerConfiguredComponents, whichever first sees tracking enabled.
        /// </summary>
        private Tracking.Gps.GpsService _gpsService;
        private Tracking.Mapbox.MapService _mapService;
        private Tracking.TrackingService _trackingService;
        private Dashboard.DashboardService _dashboardService;
        private PubNubSdk.IPubNubService _pubNubService;
        private VelnoTor.IMidatraService _midatraService;
        private ServerSettingsService _serverSettingsService;
        private readonly Authorization.CredentialService _credentialService;
        private readonly Uploads.UploadService _uploadService;
        private readonly Workflow.Acknowledge.AcknowledgeService _acknowledgeService;
        private readonly HomeScreen.HomeScreenService _homeScreenService;

        private readonly Telemetry.Lifenet.LifenetService _lifenetService;
        private readonly Workflow.Controls.Epcr.EpcrService _epcrService;
        private readonly Telemetry.Zentevik.ZentevikService _zentevikService;
        private readonly Telemetry.Ralberen.RalberenService _ralberenService;

        private readonly Video.Services.VideoService _videoService;
        private readonly Video.Zoom.ZoomVideoService _zoomVideoService;
        private readonly Messenger.DeviceService _deviceService;
        
        private readonly Messenger.Forwarding.ForwardingManager _forwardingManager;
        
        /// <summary>
        /// Null unless AI demo mode is on and both keys are non-empty. CaseListControl receives
        /// null in that case.
        /// </summary>
        private readonly PatientDataImport.IPatientDataImporter _patientDataImporter;

        /// <summary>
        /// Null unless video or server-downloaded settings were on at construction, which is why
        /// every handler below reaches it through a null check or a null-conditional call.
        /// </summary>
        private readonly Video.Controls.VideoContainerControl _videoContainerControl;
        private readonly Video.History.CallHistoryControl _callHistoryControl;
        /// <summary>
        /// Null when the messenger is disabled locally. The message service, tracking, dashboard
        /// and alert manager are then handed null.
        /// </summary>
        private readonly Messenger.MessageListControl _messageListControl;
        private Telemetry.Ralberen.Control.TelemetryControl _telemetryControl;
        private Tracking.TrackingControl _trackingControl;
        private Dashboard.DashboardControl _dashboardControl;
        private Workflow.CaseListControl _caseListControl;
        private readonly HomeScreen.HomeScreenControl _homeScreenControl;

        /// <summary>
        /// Reused while open: the info button and the disabled-component prompt activate the
        /// existing window instead of opening a second one.
        /// </summary>
        private InfoWindow _infoWindow;
        private Windows.PromptWindow _disabledComponentPrompt;
        private Windows.PromptWindow _closeConfirmationPrompt;

        /// <summary>
        /// Set on Alt+F4 and never cleared here. Window_Closing then skips the disabled-close check
        /// and the confirmation prompt.
        /// </summary>
        private bool _wasAltF4Pressed;
        private bool _wasUnhandledException;
        private readonly StatusViewModel _statusViewModel = new StatusViewModel();
        /// <summary>
        /// The last list reported by the message control, passed to the settings window when it
        /// opens. It is null until the first load.
        /// </summary>
        private ICollection<Messenger.Device> _availableDevices;
        /// <summary>
        /// Created lazily on the first alarm and reused afterwards. While an alarm is active it
        /// replays the error sound every 10 minutes.
        /// </summary>
        private DispatcherTimer _serverErrorAudioIntervalTimer;
        private string _serverErrorAudioPath;
        private const string SERVER_ERROR_WAV_FILE = "error.wav";
        private System.Media.SoundPlayer _serverErrorSoundPlayer;
        /// <summary>
        /// One flag per server: set by an Error status and cleared only by Connected. Connecting
        /// and Undefined leave a flag as it is, so an earlier error keeps the alarm running until
        /// that server reports Connected.
        /// </summary>
        private bool _jalnoDexHasError;
        private bool _signalrServerHasError;
        private bool _workflowServerHasError;
        private bool _zoomServerHasError;
        /// <summary>
        /// Guards the alarm start, so a second failing server or a repeated error does not restart
        /// the sound, timer and flashing.
        /// </summary>
        private bool _isServerErrorAlarmInProgress;
        /// <summary>
        /// Only a default. LoadUserSettings replaces it with the saved tab, and SelectTab updates
        /// it on each selection that finds its control.
        /// </summary>
        private TabPages _lastSelectedTabPage = TabPages.VideoCall;

        /// <summary>
        /// These starting values are overwritten from Globals.Settings.General in LoadUserSettings.
        /// </summary>
        private int _tabButtonSize = 90;
        private int _tabButtonImageSize = 44;
        private int _tabButtonFontSize = 90;
        /// <summary>
        /// Starts at 90 - 2 * 5 = 80, matching the starting button size of 90.
        /// </summary>
        private int _tabLogoWidth = 90 - (TAB_LOGO_MARGIN * 2);

        private Tracking.TrackingWindow _trackingWindow;
        /// <summary>
        /// Read once in the constructor, so later setting changes do not move the tracking control
        /// between the tab and a separate window.
        /// </summary>
        private readonly bool _showTrackingInSeparateWindow;

        private Dashboard.DashboardWindow _dashboardWindow;
        /// <summary>
        /// Assigned only in the constructor in this class, like the tracking flag above.
        /// </summary>
        private bool _showDashboardInSeparateWindow;

        /// <summary>
        /// Zoom log folders last written more than this many days ago are deleted at startup.
        /// </summary>
        private const int NUMBER_OF_DAYS_TO_KEEP_ZOOM_LOGS = 7;
        private readonly Alert.AlertManager _alertManager;

        /// <summary>
        /// Mirrors the alert button's blink state, so BlinkHangUpButton can ignore a request that
        /// changes nothing.
        /// </summary>
        private bool _isAlertButtonBlinking;

        public MainWindow()
        {
            // Creates the XAML-named tabs and buttons. Everything below reads or wires them, so
            // this must come first.
            InitializeComponent();

            // The XAML binds to TabButtonSize and the other tab properties on this window, and
            // their setters raise PropertyChanged.
            DataContext = this;

            Icon = Globals.Settings.GetIcon();
            Title = Globals.Settings.GetTitle();

            // The login window manager gets this window, which implements ILoginCallbackTarget, so
            // a deferred tab selection can run after login through Execute.
            var loginWindowManager = new Authorization.LoginWindowManager(this);
            _authService = new Authorization.AuthService(new Common.Timer(), loginWindowManager);
            // The events are void-returning, so the async lambda runs as async void. AuthService
            // does not wait for OnAccountLoggedIn to finish, and the login work continues after
            // the event returns.
            _authService.AccountLoggedIn += async (account) => await OnAccountLoggedIn(account);
            _authService.AccountLoggedOut += (account) => OnAccountLoggedOut(account);

            // If parsing fails, eServerType holds the zero value of VelnoTor.ServerType.
            var serverType = Enum.TryParse(Globals.Settings.Messenger.GetServerType().ToString(), out VelnoTor.ServerType eServerType);

            // Built from the executing assembly as its name, a comma and a space, and its version,
            // and passed to MidatraService.
            var libVers = $"{Assembly.GetExecutingAssembly().GetName().Name}, {Assembly.GetExecutingAssembly().GetName().Version.ToString()}";

            // Either the proxy configured for Midatra or the system proxy. The system proxy is
            // given the current Windows user's default network credentials so it can authenticate.
            System.Net.IWebProxy proxy;
            if (Globals.Settings.Messenger.UseMidatraProxySettings)
            {
                proxy = Globals.Settings.General.GetMidatraProxy();
            }
            else
            {
                proxy = System.Net.WebRequest.GetSystemWebProxy();
                proxy.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
            }

            _midatraService = new VelnoTor.MidatraService(eServerType, libVers, proxy);
            // Request logging follows the general setting at construction only.
            _midatraService.LogRequests = Globals.Settings.General.LogServiceRequests;

            // CredentialService needs PubNub and PubNub needs CredentialService. The credential
            // service is built first and gets PubNub later through SetPubNubService.
            _credentialService = new Authorization.CredentialService(_midatraService, _authService);
            // Receives the synchronization context of the thread constructing the window.
            _pubNubService = new PubNubSdk.PubNubService(_credentialService, SynchronizationContext.Current);
            // These three PubNub commands restart the app, re-run login, or log the user out;
            // their handlers are at the end of this class.
            _pubNubService.ReceivedRestartAppMessage += ReceivedRestartAppMessage;
            _pubNubService.ReceivedReloginUserMessage += ReceivedReloginUserMessage;
            _pubNubService.ReceivedLogoutUserMessage += ReceivedLogoutUserMessage;
            // ServerSettingsService needs the midatra, PubNub and auth services. It is then set
            // back into AuthService and the login window manager, which were created before it
            // existed.
            _serverSettingsService = new ServerSettingsService(_midatraService, _pubNubService, _authService);
            _authService.SetServerSettingsService(_serverSettingsService);
            loginWindowManager.SetServerSettingsService(_serverSettingsService);
            // A server-settings change re-runs SetServerConfiguredComponents for the standard or
            // parent account. A completed load runs OnServerSettingsLoaded, which handles the
            // telemetry tab.
            _serverSettingsService.SettingsChanged += async () => await _settingsWindow_OnServerSettingsChanged();
            _serverSettingsService.SettingsLoaded += OnServerSettingsLoaded;
            _updateService = new Updates.UpdateService(_pubNubService, _serverSettingsService);
            _credentialService.SetPubNubService(_pubNubService);
            _uploadService = new Uploads.UploadService(_authService, _pubNubService);

            // The telemetry and ePCR services are built before the settings service, the case list
            // and the message list, which all take them as arguments.
            _lifenetService = new Telemetry.Lifenet.LifenetService(_midatraService);
            _epcrService = new Workflow.Controls.Epcr.EpcrService(_midatraService);
            _zentevikService = new Telemetry.Zentevik.ZentevikService(_midatraService, _serverSettingsService);
            _ralberenService = new Telemetry.Ralberen.RalberenService(_serverSettingsService);

            _settingsService = new SettingsService(_lifenetService, _serverSettingsService);
            // A local settings change is applied to video without restart and re-applies the
            // folder monitors, through _settingsWindow_OnSettingsChanged.
            _settingsService.SettingsChanged += _settingsWindow_OnSettingsChanged;

            _caseRepo = new Workflow.Database.CaseRepo(null);
            _acknowledgeService = new Workflow.Acknowledge.AcknowledgeService(_authService);

            _deviceService = new Messenger.DeviceService();
            // The Zoom video service is built before VideoService, which wraps it. The same
            // DeviceService instance is shared with the video and message controls.
            _zoomVideoService = new Video.Zoom.ZoomVideoService(_authService, _midatraService, _pubNubService, _deviceService, _serverSettingsService);
            _videoService = new Video.Services.VideoService(_zoomVideoService, _authService, _deviceService, _serverSettingsService, this);

            // One ForwardingManager is shared by the message service, the case service and the
            // home screen. Its PDF routing prompt is set only by SetPdfRoutingPrompt.
            _forwardingManager = new Messenger.Forwarding.ForwardingManager();

            // The importer is built only in AI demo mode and only when both keys are non-empty.
            // The region is fixed to USEast1 for all three extractors.
            if (Globals.Settings.General.EnableAiDemoMode)
            {
                var accessKey = Globals.Settings.General.AwsAccessKey;
                var secretKey = Globals.Settings.General.AwsSecretKey;

                if (!string.IsNullOrEmpty(accessKey) && !string.IsNullOrEmpty(secretKey))
                {
                    var awsCredentials = new Amazon.Runtime.BasicAWSCredentials(accessKey, secretKey);
                    var regionEndpoint = Amazon.RegionEndpoint.USEast1;

                    _patientDataImporter = new PatientDataImport.PatientDataImporter(
                        new PatientDataImport.DocumentDataExtractor(awsCredentials, regionEndpoint),
                        new PatientDataImport.AudioDataExtractor(awsCredentials, regionEndpoint),
                        new PatientDataImport.PatientDataMapper(awsCredentials, regionEndpoint)
                        );
                }
            }

            // Runs before any video control is created. It catches its own errors, so a failed
            // cleanup cannot stop construction.
            DeleteOldZoomLogFiles();

            // LoadUserSettings reads _serverSettingsService.MonitorType, so it must follow that
            // service's creation above.
            LoadUserSettings();
            // Adds the scroll bar size and arrow geometry resources before any control that uses
            // them is created below.
            ConfigureScrollBars();
            PerformOsSpecificInitialization();

            // The key handlers track the Space key for the video container, and Deactivated clears
            // that state. This way a Space release that happens while another window has focus
            // cannot leave the key reported as held.
            KeyDown += MainWindow_KeyDown;
            KeyUp += MainWindow_KeyUp;
            Deactivated += MainWindow_Deactivated;

            _videoCallButton.PreviewKeyDown += _videoCallButton_PreviewKeyDown;
            _videoCallButton.PreviewKeyUp += _videoCallButton_PreviewKeyUp;

            // Built when video is enabled locally, or when settings come from the server, since
            // the server may enable video after login.
            if (Globals.Settings.Midatra.IsEnabled || Globals.Settings.Messenger.DownloadSettingsFromServer)
            {
                _videoContainerControl = new Video.Controls.VideoContainerControl(_authService, _pubNubService, _videoService, _zoomVideoService, _deviceService, this);
                _videoContainerControl.OnAnsweredCall += VideoContainerControlOnAnsweredContainer;
                _videoContainerControl.OnReleasedDevices += VideoContainerControlOnReleasedDevices;
                _videoContainerControl.OnInitializingZoomServerConnection += VideoContainerControlOnInitializingZoomServerConnection;
                _videoContainerControl.OnConnectedToZoomServer += VideoContainerControlOnConnectedToZoomServer;
                _videoContainerControl.OnErrorConnectingToZoomServer += VideoContainerControlOnErrorConnectingToZoomServer;
                _videoContainerControl.OnIncomingCall += VideoContainerControlOnIncomingCall;
                _videoCallTabItem.Content = _videoContainerControl;
            }

            // The call history control follows the same rule, with the call-history setting in
            // place of the video setting.
            if (Globals.Settings.Midatra.IsCallHistoryEnabled || Globals.Settings.Messenger.DownloadSettingsFromServer)
            {
                _callHistoryControl = new Video.History.CallHistoryControl(_authService, _videoService);
                _callHistoryTabItem.Content = _callHistoryControl;
                // Repeats the video condition above, so _videoContainerControl is non-null
                // whenever this subscription is made.
                if (Globals.Settings.Midatra.IsEnabled || Globals.Settings.Messenger.DownloadSettingsFromServer)
                {
                    _videoContainerControl.CompletedCallHistoryItem += CompletedCallHistoryItem;
                }
            }
            else
            {
                // With no call history control, the button is hidden; OnAccountLoggedIn resets its
                // visibility after each standard login.
                _callHistoryButton.Visibility = Visibility.Collapsed;
            }

            // The messenger depends only on the local setting. When it is off, _messageListControl
            // and _messageService stay null for the life of the window.
            if (Globals.Settings.Messenger.Enable)
            {
                _messageListControl = new Messenger.MessageListControl(_authService, _pubNubService, _lifenetService, _zentevikService, _ralberenService, _videoService, this, _deviceService, _serverSettingsService);
                _messageListControl.OnConnectingToJalnoDex += _messageListControl_OnConnectingToJalnoDex;
                _messageListControl.OnConnectedToJalnoDex += _messageListControl_OnConnectedToJalnoDex;
                _messageListControl.OnErrorConnectingToJalnoDex += _messageListControl_OnErrorConnectingToJalnoDex;
                _messageListControl.OnReceivedMessage += _messageListControl_OnReceivedMessage;
                _messageListControl.OnUnacknowledgedSentMessage += _messageListControl_OnUnacknowledgedSentMessage;
                _messageListControl.OnRequestingCamera += _messageListControl_RequestingCamera;
                _messageListControl.OnReleasedCamera += _messageListControl_OnReleasedCamera;
                _messageListControl.OnDevicesLoaded += _messageListControl_OnDevicesLoaded;
                _messageListControl.ErrorConnectingToSignalrServer += _messageListControl_OnErrorConnectingToSignalrServer;
                _messageListControl.ConnectingToSignalrServer += _messageListControl_OnConnectingToSignalrServer;
                _messageListControl.ConnectedToSignalrServer += _messageListControl_OnConnectedToSignalrServer;
                _messengerTabItem.Content = _messageListControl;

                // The message service is built after the list control, which it takes as an
                // argument. SetMessageService then hands the service back to the control.
                _messageService = new Messenger.MessageServiceMidatra(this, _messageListControl, _authService, Globals.StatusManager,
                    _pubNubService,
                    _deviceService,
                    _serverSettingsService,
                    _midatraService,
                    _forwardingManager);
                _messageListControl.SetMessageService(_messageService);
            }

            // Shown later only by OnServerSettingsLoaded, when the monitor type is LegacyRalberen.
            _telemetryButton.Visibility = Visibility.Collapsed; // We only want this visible for Ralberen Legacy

            // The case database must exist before CacheService, CaseService or CaseListControl
            // touch it, here or later in InitWorkflow.
            Workflow.Database.DatabaseHelper.InitializeDatabase(true);

            if (Globals.Settings.Workflow.Enable)
            {
                _cacheService = new Workflow.Database.CacheService(_caseRepo, _serverSettingsService);
                _caseService = new Workflow.CaseService(_authService, _caseRepo, _pubNubService, _acknowledgeService, _cacheService, _forwardingManager, _serverSettingsService);
                _caseListControl = new Workflow.CaseListControl(this, _messageListControl, _caseService, _authService, _caseRepo, _acknowledgeService, _lifenetService, _epcrService, _zentevikService, _ralberenService, _serverSettingsService, _videoService, _patientDataImporter);
                _casesTabItem.Content = _caseListControl;
                // Sets the PDF routing prompt only if the message service exists as well, since
                // the prompt needs its attachment manager.
                SetPdfRoutingPrompt();
            }

            // The case list control and case service may be null here. InitWorkflow supplies them
            // later through SetCaseListControl and SetCaseService.
            _alertManager = new Alert.AlertManager(_authService, _pubNubService, new Alert.AlertWindowManager(),  new Alert.CachingSoundPlayer(), _messageListControl, _caseListControl, _deviceService, _midatraService, _serverSettingsService, _caseService, _videoService);
            _alertManager.AlertCountChanged += AlertCountChanged;
            _alertManager.AddedAlert += AddedAlert;
            // The banner is shown whenever the alert manager reports alerts disabled.
            _alertManager.AlertsStateChanged += ShowAlertsDisabledBanner;


            _showTrackingInSeparateWindow = Globals.Settings.Tracking.ShowInSeparateWindow;
            if (Globals.Settings.Tracking.Enable)
            {
                _gpsService = new Tracking.Gps.GpsService(Globals.Settings.Tracking.GpsSnapBufferSize);
                _mapService = new Tracking.Mapbox.MapService(_credentialService);
                // The tracking service is built before the dashboard, because DashboardService
                // takes _trackingService, which is null when tracking is off.
                _trackingService = new Tracking.TrackingService(Globals.Settings.Tracking, new Common.Timer(), _caseService, _gpsService, _mapService, _pubNubService, _messageListControl, _authService, this, _alertManager, _caseListControl);
            }

            _showDashboardInSeparateWindow = Globals.Settings.Dashboard.ShowInSeparateWindow;
            if (Globals.Settings.Dashboard.Enable)
            {
                _dashboardService = new Dashboard.DashboardService(_authService, _cacheService, _caseService, _trackingService, _caseRepo, _pubNubService, _messageListControl, _serverSettingsService);
                _dashboardControl = new Dashboard.DashboardControl(_dashboardService, _settingsService, _uploadService, _authService, _updateService, _serverSettingsService);
                // The dashboard button is shown even when the dashboard lives in its own window.
                // In that case the tab stays empty and SelectTab opens the window.
                _dashboardButton.Visibility = Visibility.Visible;
            
                if (!_showDashboardInSeparateWindow)
                   _dashboardTabItem.Content = _dashboardControl;
            }

            if (Globals.Settings.Tracking.Enable)
            {
                // The tracking control is built after the dashboard service because it takes
                // _dashboardService as an argument.
                _trackingControl = new Tracking.TrackingControl(_authService, _trackingService, _dashboardService);
                if (!_showTrackingInSeparateWindow)
                {
                    _trackingTabItem.Content = _trackingControl;
                }
            }

            //home tab
            _homeScreenControl = new HomeScreen.HomeScreenControl();
            // The home screen service may receive a null message or case service. The case service
            // is supplied later through SetCaseService in InitWorkflow.
            _homeScreenService = new HomeScreen.HomeScreenService(_homeScreenControl, _midatraService, _messageService, _caseService, _pubNubService, _authService, this, _forwardingManager, _videoService);
            _homeScreenTabItem.Content = _homeScreenControl;
            // The message list reaches the home screen service only after it exists, so this is
            // set last.
            _messageListControl?.SetHomeScreenService(_homeScreenService);
        }

        /// <summary>
        /// Ralberen is initialized for both Ralberen and LegacyRalberen, but only LegacyRalberen gets the telemetry
        /// tab. The control is created once. A later non-legacy load hides the button but keeps the
        /// control, so SelectTab(Telemetry) still succeeds.
        /// </summary>
        private void OnServerSettingsLoaded()
        {
            // Runs on every settings load, so a Ralberen or LegacyRalberen monitor type calls
            // Initialize again on each reload.
            if (_serverSettingsService.MonitorType == Telemetry.MonitorType.Ralberen || _serverSettingsService.MonitorType == Telemetry.MonitorType.LegacyRalberen)
            {
                _ralberenService.Initialize();
            }

            if (_serverSettingsService.MonitorType == Telemetry.MonitorType.LegacyRalberen)
            {
                // The null check makes the tab and its send-message handler get wired only once,
                // however often settings reload.
                if (_telemetryControl == null)
                {
                    _telemetryControl = new Telemetry.Ralberen.Control.TelemetryControl(_ralberenService);
                    _telemetryControl.OnSendMessage += _telemetryControl_OnSendMessage;
                    _telemetryTabItem.Content = _telemetryControl;
                    _telemetryButton.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // Collapses only the button. Any telemetry control already created stays attached
                // to its tab item.
                _telemetryButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A child login only runs InitWorkflow. A standard or parent login runs the full sequence:
        /// check device alerts, connect PubNub, load server settings, check for updates, mark
        /// messaging connected, move off a disabled video tab, then apply the server-configured
        /// components.
        /// </summary>
        private async Task OnAccountLoggedIn(Authorization.Account account)
        {
            // Child accounts share the parent's connections, so they only start the case list and
            // skip PubNub, settings and updates.
            if (account.Device.LoginType == Messenger.LoginType.Child)
            {
                await InitWorkflow(account);
                _logger.Info($"User (Child) Account Logged In: Username: {account.User.Username}; Alias: {account.Device.Alias}; Device: {account.Device.Name} ({account.Device.Id})");
            }
            else
            {
                // Awaited first, so the alert manager knows the device's alert status before any
                // PubNub messages or settings arrive.
                await _alertManager.CheckDeviceAlertsStatus();

                // Returns the proxy details or null. With null, both proxy arguments below are
                // null.
                var systemProxy = Utilities.PubNubProxyHelper.GetProxySettings();

                // The last channel part joins app name, environment name and device id with dots;
                // app "a", environment "b" and device "42" give "a.b.42". The call is not awaited.
                _pubNubService?.ConnectWithRetries(new PubNubSdk.Config(
                    account.Device.Id,
                    account.Device.Facility.Id,
                    account.Device.OrganizationId,
                    Globals.Settings.Messenger.GetPubNubServerChannelName(),
                    $"{Globals.Settings.Messenger.PubNubAppName}.{Globals.Settings.Messenger.GetPunNubEnvironmentName()}.{account.Device.Id}",
                    Globals.Settings.General.PubNubPresenceTimeoutInSeconds,
                    proxyUri: systemProxy?.ProxyUri,
                    proxyCredentials: systemProxy?.ProxyCredentials));

                // Awaited before the Globals.Settings checks below, so those checks run only after
                // the load has completed.
                await _serverSettingsService.LoadSettings(account.Device.Id, account.Device.Facility.Id, account.Device.OrganizationId);

                await _updateService.CheckForUpdates(new Updates.UpdateOptions { });

                // Messaging is marked Connected directly after the settings load, which also
                // clears any earlier messaging error flag.
                UpdateJalnoDexStatus(ServerStatus.Connected);
                // With video off, the Zoom icon goes gray. If video was the current tab, the view
                // moves to Messages; SelectTab does nothing there when the message control is
                // null.
                if (!Globals.Settings.Midatra.IsEnabled)
                {
                    UpdateVideoServerStatus(ServerStatus.Undefined);

                    if (_lastSelectedTabPage == TabPages.VideoCall)
                    {
                        _lastSelectedTabPage = TabPages.Messages;
                        SelectTab(TabPages.Messages, SelectTabReason.VideoOptionDisabled);
                    }
                }

                // Creates or retires the messenger, workflow, tracking and dashboard parts to
                // match the settings that are now in effect.
                await SetServerConfiguredComponents(account);
                // Re-evaluated on every standard login, so the button follows the current
                // call-history flag even if the constructor hid it.
                _callHistoryButton.Visibility = Globals.Settings.Midatra.IsCallHistoryEnabled ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void OnAccountLoggedOut(Authorization.Account account)
        {
            // A child logout only logs, leaving the parent's connections, settings and server
            // statuses untouched.
            if (account.Device.LoginType == Messenger.LoginType.Child)
            {
                _logger.Info($"User (Child) Account Logged Out: Username: {account.User.Username}; Alias: {account.Device.Alias}; Device: {account.Device.Name} ({account.Device.Id})");
            }
            else
            {
                // Settings are reset and PubNub disconnected before the status updates, so the
                // gray icons reflect a session with no server connection.
                _serverSettingsService.ResetSettings();
                _pubNubService?.Disconnect(true);
                _credentialService.Reset();
                // Setting Undefined does not clear the error flags, so an alarm started before
                // logout keeps running; the Config status grays the home icon.
                UpdateJalnoDexStatus(ServerStatus.Undefined);
                UpdateVideoServerStatus(ServerStatus.Undefined);
                UpdateWorkflowServerStatus(ServerStatus.Undefined);
                UpdateSignalrServerStatus(ServerStatus.Undefined);
                UpdateServerStatus(ServerType.Config, ServerStatus.Undefined);
            }
        }

        /// <summary>
        /// Called after each standard login and on every server-settings change. Each part is
        /// created only on its first enabled pass and is kept when later disabled. Tracking
        /// services are created before the dashboard, and the tracking control after it, because
        /// each one takes the other's service.
        /// </summary>
        private async Task SetServerConfiguredComponents(Authorization.Account account)
        {
            if (Globals.Settings.Messenger.Enable)
            {
                // Only when the messenger was enabled at construction, since _messageService is
                // created only there.
                _messageService.OnServerSettingsUpdated(account);
            }

            // Workflow is handled first, so the dashboard and tracking created below receive the
            // current case service.
            await InitWorkflow(account);

            if (!Globals.Settings.Tracking.Enable)
            {
                // A tracking control created earlier is told about the logout, its status goes
                // gray, and the view leaves its tab if that tab is current.
                if (_trackingControl != null)
                {
                    _trackingControl.OnAccountLoggedOut(account);
                    UpdateSignalrServerStatus(ServerStatus.Undefined);
                    if (_lastSelectedTabPage == TabPages.Tracking)
                    {
                        _lastSelectedTabPage = TabPages.Messages;
                        SelectTab(TabPages.Messages, SelectTabReason.TrackingOptionDisabled);
                    }
                }

                if (_showTrackingInSeparateWindow == true)
                {
                    // A separate tracking window stays open only while tracking is enabled.
                    if (_trackingWindow != null && _trackingWindow.IsClosed == false)
                    {
                        _trackingWindow.Close();
                    }
                }
            }
            else if (_trackingControl == null)
            {
                _gpsService = new Tracking.Gps.GpsService(Globals.Settings.Tracking.GpsSnapBufferSize);
                _mapService = new Tracking.Mapbox.MapService(_credentialService); 
                _trackingService = new Tracking.TrackingService(Globals.Settings.Tracking, new Common.Timer(), _caseService, _gpsService, _mapService, _pubNubService, _messageListControl, _authService, this, _alertManager, _caseListControl);
            }

            if (!Globals.Settings.Dashboard.Enable)
            {
                _dashboardButton.Visibility = Visibility.Collapsed;

                if (_showDashboardInSeparateWindow)
                {
                    // A disabled dashboard loses its button and any open separate window, but
                    // _dashboardControl is kept for a later re-enable.
                    if (_dashboardWindow != null && _dashboardWindow.IsClosed == false)
                        _dashboardWindow.HardClose();
                }
            }
            else
            {
                // On its first enabled pass, the dashboard gets the current cache, case and
                // tracking services, any of which may still be null.
                if (_dashboardControl == null)
                {
                    _dashboardService = new Dashboard.DashboardService(_authService, _cacheService, _caseService, _trackingService, _caseRepo, _pubNubService, _messageListControl, _serverSettingsService);
                    _dashboardControl = new Dashboard.DashboardControl(_dashboardService, _settingsService, _uploadService, _authService, _updateService, _serverSettingsService);

                    if (!_showDashboardInSeparateWindow)
                        _dashboardTabItem.Content = _dashboardControl;
                }

                _dashboardButton.Visibility = Visibility.Visible;
            }

            // Runs every pass while tracking is enabled, so an existing control also gets
            // OnAccountLoggedIn after a settings change.
            if (Globals.Settings.Tracking.Enable)
            {
                if (_trackingControl == null)
                {
                    _trackingControl = new Tracking.TrackingControl(_authService, _trackingService, _dashboardService);

                    if (!_showTrackingInSeparateWindow)
                        _trackingTabItem.Content = _trackingControl;
                }

                _trackingControl.OnAccountLoggedIn(account);
            }
        }

        /// <summary>
        /// For both child and standard logins, this brings the case list in line with the workflow
        /// setting. When disabled, an existing list is logged out and left in place. When enabled,
        /// the workflow stack is built on the first pass and wired into the home screen, alert
        /// manager and dashboard; after that every pass passes the account to the list.
        /// </summary>
        private async Task InitWorkflow(Authorization.Account account)
        {
            if (!Globals.Settings.Workflow.Enable)
            {
                if (_caseListControl != null)
                {
                    _caseListControl.OnAccountLoggedOut(account);
                    // The workflow icon and dashboard icon go gray, and the view moves to Messages
                    // if Cases was current.
                    UpdateWorkflowServerStatus(ServerStatus.Undefined);
                    if (_lastSelectedTabPage == TabPages.Cases)
                    {
                        _lastSelectedTabPage = TabPages.Messages;
                        SelectTab(TabPages.Messages, SelectTabReason.WorkflowOptionDisabled);
                    }
                }
            }
            else
            {
                if (_caseListControl == null)
                {
                    // Same construction order as the constructor: cache, then case service, then
                    // list control.
                    _cacheService = new Workflow.Database.CacheService(_caseRepo, _serverSettingsService);
                    _caseService = new Workflow.CaseService(_authService, _caseRepo, _pubNubService, _acknowledgeService, _cacheService, _forwardingManager, _serverSettingsService);
                    _caseListControl = new Workflow.CaseListControl(this, _messageListControl, _caseService, _authService, _caseRepo, _acknowledgeService, _lifenetService, _epcrService, _zentevikService, _ralberenService, _serverSettingsService, _videoService, _patientDataImporter);
                    _casesTabItem.Content = _caseListControl;
                    SetPdfRoutingPrompt();
                    // Every holder of a null case service is updated here: the home screen, the
                    // alert manager and, when enabled, the dashboard.
                    await _homeScreenService.SetCaseService(_caseService);
                    _alertManager.SetCaseListControl(_caseListControl);
                    _alertManager.SetCaseService(_caseService);

                    // Dashboard services are given the new workflow services only if the dashboard
                    // is enabled; a null _dashboardService is skipped.
                    if (Globals.Settings.Dashboard.Enable)
                        _dashboardService?.SetWorkflowServices(_cacheService, _caseService);
                }

                _caseListControl.OnAccountLoggedIn(account);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property names are passed as literals, so renaming a property also requires changing its
        /// string in the setter.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Publishes scroll bar sizes and arrow shapes as application resources named for the XAML
        /// styles. The thumb is 6 units narrower than the bar. With width 16 the thumb is 10 and
        /// the up arrow path is "M 0 10 L 10 10 L 5 0 Z".
        /// </summary>
        private void ConfigureScrollBars()
        {
            double width = Globals.Settings.General.ScrollBarWidth;
            Application.Current.Resources.Add("ScrollBarWidth", width);
            
            var thumbWidth = width - 6;
            Application.Current.Resources.Add("ScrollBarThumbWidth", thumbWidth);

            // Up arrow: Triangle pointing up, centered horizontally
            var up = Geometry.Parse(FormattableString.Invariant($"M 0 {thumbWidth} L {thumbWidth} {thumbWidth} L {thumbWidth / 2} 0 Z"));
            Application.Current.Resources.Add("ScrollBarUpButtonData", up);

            // Down arrow: Triangle pointing down, centered horizontally
            var down = Geometry.Parse(FormattableString.Invariant($"M 0 0 L {thumbWidth / 2} {thumbWidth} L {thumbWidth} 0 Z"));
            Application.Current.Resources.Add("ScrollBarDownButtonData", down);

            // Left arrow: Triangle pointing left, centered horizontally
            var left = Geometry.Parse(FormattableString.Invariant($"M 0 {thumbWidth / 2} L {thumbWidth} {thumbWidth} L {thumbWidth} 0 Z"));
            Application.Current.Resources.Add("ScrollBarLeftButtonData", left);

            // Right arrow: Triangle pointing right, centered horizontally
            var right = Geometry.Parse(FormattableString.Invariant($"M 0 0 L {thumbWidth} {thumbWidth / 2} L 0 {thumbWidth} Z"));
            Application.Current.Resources.Add("ScrollBarRightButtonData", right);
        }

        /// <summary>
        /// This setter and the three below raise PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        public int TabButtonSize
        {
            get => _tabButtonSize;
            set
            {
                if (_tabButtonSize != value)
                {
                    _tabButtonSize = value;
                    NotifyPropertyChanged("TabButtonSize");
                }
            }
        }

        public int TabButtonImageSize
        {
            get => _tabButtonImageSize;
            set
            {
                if (_tabButtonImageSize != value)
                {
                    _tabButtonImageSize = value;
                    NotifyPropertyChanged("TabButtonImageSize");
                }
            }
        }

        public int TabButtonFontSize
        {
            get => _tabButtonFontSize;
            set
            {
                if (_tabButtonFontSize != value)
                {
                    _tabButtonFontSize = value;
                    NotifyPropertyChanged("TabButtonFontSize");
                }
            }
        }

        public int TabLogoWidth
        {
            get => _tabLogoWidth;
            set
            {
                if (_tabLogoWidth != value)
                {
                    _tabLogoWidth = value;
                    NotifyPropertyChanged("TabLogoWidth");
                }
            }
        }

        #region Initialization

        /// <summary>
        /// Restores placement from user settings, picks a start tab that is still available,
        /// applies tab sizes, and subscribes to later size changes.
        /// </summary>
        private void LoadUserSettings()
        {
            //Moved position save logic to Windows Closing since we now have window style allow move to adjust
            //postition manually. Saving postition while bouncing will cause application to open with cut off
            //of the window.
            //Was causing issue with how the width/height of window was saved after maximized was set.
            var appRect = GetAdjustedAppRect(new Rect(Properties.Settings.Default.MainWindowLeft,
                Properties.Settings.Default.MainWindowTop,
                Properties.Settings.Default.MainWindowWidth,
                Properties.Settings.Default.MainWindowHeight));

            this.Left = appRect.X;
            this.Top = appRect.Y;
            this.Width = appRect.Width;
            this.Height = appRect.Height;

            // SaveUserSettings always stores false here, so centering applies only until the
            // window has been closed once.
            if (Properties.Settings.Default.MainWindowCentered)
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // If the saved name fails to parse, the out parameter gets the zero value of TabPages,
            // which then goes through the availability checks below.
            Enum.TryParse(Properties.Settings.Default.LastSelectedTabPage, out _lastSelectedTabPage);
            // Any saved tab whose component is off falls back to Home. Telemetry is kept only if
            // MonitorType already reads LegacyRalberen at this point, which is before any login
            // has loaded server settings.
            if ((_lastSelectedTabPage == TabPages.Messages && !Globals.Settings.Messenger.Enable) ||
                (_lastSelectedTabPage == TabPages.VideoCall && !Globals.Settings.Midatra.IsEnabled) ||
                (_lastSelectedTabPage == TabPages.CallHistory && !Globals.Settings.Midatra.IsCallHistoryEnabled) ||
                (_lastSelectedTabPage == TabPages.Telemetry && _serverSettingsService.MonitorType != Telemetry.MonitorType.LegacyRalberen) ||
                (_lastSelectedTabPage == TabPages.Tracking && !Globals.Settings.Tracking.Enable) ||
                (_lastSelectedTabPage == TabPages.Tracking && Globals.Settings.Tracking.ShowInSeparateWindow) ||
                (_lastSelectedTabPage == TabPages.Cases && !Globals.Settings.Workflow.Enable))
            {
                _lastSelectedTabPage = TabPages.Home;
            }

            TabButtonSize = Globals.Settings.General.TabButtonSize;
            TabButtonFontSize = Globals.Settings.General.TabButtonFontSize;
            TabButtonImageSize = Globals.Settings.General.TabButtonImageSize;
            // The logo width follows the button size minus both margins, e.g. 100 - 10 = 90, and
            // the handler below keeps it in step.
            TabLogoWidth = Globals.Settings.General.TabButtonSize - (TAB_LOGO_MARGIN * 2);

            // The three handlers subscribe to Globals.Settings events and are never removed in
            // this class, so the settings object holds a reference to this window.
            Globals.Settings.General.TabButtonSizeChanged += size =>
            {
                TabButtonSize = size;
                TabLogoWidth = size - (TAB_LOGO_MARGIN * 2);
            };

            Globals.Settings.General.TabButtonFontSizeChanged += size =>
            {
                TabButtonFontSize = size;
            };

            Globals.Settings.General.TabButtonImageSizeChanged += size =>
            {
                TabButtonImageSize = size;
            };
        }
        /// <summary>
        /// Returns the saved rectangle, enlarged if too small, or replaced by the primary screen's
        /// work area if it overlaps no screen. The stored width is used only if it is at least 100
        /// and the height at least 50; otherwise they become 1024 and 768. A window saved at (5000,
        /// 0) on a now-missing monitor moves to the primary screen.
        /// </summary>
        private Rect GetAdjustedAppRect(Rect appRect)
        {
            _logger.Info($"Saved app rect: {appRect}");

            bool isAppInScreenRect = false;
            var minimumWidth = 100;
            var minimumHeight = 50;

            if (appRect.Width < minimumWidth)
            {
                _logger.Info($"Adjusting minimum app rect width from {appRect.Width} to 1024");
                appRect.Width = 1024;
            }

            if (appRect.Height < minimumHeight)
            {
                _logger.Info($"Adjusting minimum app rect height from {appRect.Height} to 768");
                appRect.Height = 768;
            }

            _logger.Info("Enumerating screens:");
            // Each screen's work area is DPI-scaled before comparison, and the app rectangle is
            // truncated to whole pixels. A single overlapping screen is enough to keep the saved
            // position.
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                var screenRect = Utilities.Dpi.Scale(screen.WorkingArea);

                var intersectsWithApp = screenRect.IntersectsWith(new System.Drawing.Rectangle((int)appRect.Left, (int)appRect.Top, (int)appRect.Width, (int)appRect.Height));
                _logger.Info($"\tName: {screen.DeviceName}; Primary: {screen.Primary}; Rect: {screen.WorkingArea}; Scaled screen rect: {screenRect}; Intersects with app rect: {intersectsWithApp}");

                isAppInScreenRect |= intersectsWithApp;
            }
            if (isAppInScreenRect)
            {
                _logger.Info("No adjustment needed, since app rect is intersecting with a screen rect");
            }
            else
            {
                _logger.Warn("Since app rect is not intersecting with any of the screen rects, will adjusting it to primary screen rect");
                // Without a primary screen, the rectangle keeps its size adjustments but not a
                // position change.
                var primaryRect = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(s => s.Primary)?.WorkingArea;
                if (!primaryRect.HasValue)
                {
                    _logger.Error("Could not find primary monitor to adjust app rect to.  App rect will remain unchanged");
                }
                else
                {
                    // Scaled the same way as the screens above, so the result is in the window's
                    // own coordinate units.
                    appRect = Utilities.Dpi.Scale(new Rect(primaryRect.Value.X, primaryRect.Value.Y, primaryRect.Value.Width, primaryRect.Value.Height));
                }
            }

            _logger.Info($"App rect to be applied: {appRect}");
            return appRect;
        }

        /// <summary>
        /// Space held on the video call button marks the key down for the video container, and
        /// Space released clears it.
        /// </summary>
        private void _videoCallButton_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Space)
            {
                _videoContainerControl?.UpdateSpaceKeyStatus(true);
            }
        }

        private void _videoCallButton_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Space)
            {
                _videoContainerControl?.UpdateSpaceKeyStatus(false);
            }
        }

        private void MainWindow_Deactivated(object sender, EventArgs e)
        {
            _videoContainerControl?.UpdateSpaceKeyStatus(false);
        }

        private void MainWindow_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Space)
            {
                _videoContainerControl?.UpdateSpaceKeyStatus(false);
            }
        }

        /// <summary>
        /// Alt+F4 sets the close-bypass flag. With Alt held, WPF reports the real key in SystemKey,
        /// which is why F4 is checked there rather than in Key.
        /// </summary>
        private void MainWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if ((e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Alt) && (e.SystemKey == System.Windows.Input.Key.F4))
            {
                _wasAltF4Pressed = true;
                _logger.Log(NLog.LogLevel.Info, "Alt+F4 was pressed");
            }
            else if (e.Key == System.Windows.Input.Key.Space)
            {
                // Space counts as held only while the video tab is the last selected one;
                // elsewhere, it clears any held state.
                if (_lastSelectedTabPage == TabPages.VideoCall)
                {
                    _videoContainerControl?.UpdateSpaceKeyStatus(true);
                }
                else // Clear out keydown if control not visible
                {
                    _videoContainerControl?.UpdateSpaceKeyStatus(false);
                }
            }
        }

        /// <summary>
        /// A close that is not from Alt+F4, a running updater or an unhandled exception is
        /// cancelled if the close button is disabled or the prompt is declined. Otherwise the steps
        /// run in order: user settings saved, video library cleaned up, global settings saved,
        /// controls told to close, media folders cleared.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                var isUpdaterRunning = IsUpdaterRunning();
                if ((!_wasAltF4Pressed) && (!isUpdaterRunning) && (!_wasUnhandledException))
                {
                    // The status entry tells the user why nothing happened; the close is cancelled
                    // before anything is saved.
                    if (Globals.Settings.Misc.DisableCloseButton)
                    {
                        Globals.StatusManager.AddStatus(Status.Ids.CloseButtonDisabled);
                        e.Cancel = true;
                        _logger.Log(NLog.LogLevel.Info, "Cancelling close operation, because close button is disabled");
                        return;
                    }

                    if (!ShowCloseConfirmationPrompt())
                    {
                        _logger.Log(NLog.LogLevel.Info, "Cancelling close operation, because user canceled Close Confirmation Dialog");
                        e.Cancel = true;
                        return;
                    }       
                }

                SaveUserSettings();

                if (Globals.Settings.Midatra.IsEnabled)
                {
                    // Only when video is enabled, and after the user settings are already saved.
                    DALVOBEX.CIxvoFeneDotNetWrap.Instance.CleanUp();
                }
                Globals.Settings.Save();

                _videoContainerControl?.OnClosing();
                _messageListControl?.OnClosing();
                _caseListControl?.OnClosing();

                // Clears the same folders as Window_Loaded, so media files are removed both when
                // the window opens and when it closes.
                ClearDecryptedDirectories();

                // The reason is chosen in order: updater, then Alt+F4, then unhandled exception,
                // then other.
                var msg = string.Empty;
                if (isUpdaterRunning)
                    msg = "UpdaterRunning";
                else if (_wasAltF4Pressed)
                    msg = "AltF4Pressed";
                else if (_wasUnhandledException)
                    msg = "UnhandledException";
                else
                    msg = $"Other. CloseButtonDisabled: {Globals.Settings.Misc.DisableCloseButton})";

                _logger.Log(NLog.LogLevel.Info, $"Closing Main Window... ({msg})");
            }
            catch (Exception ex)
            {
                _logger.Log(NLog.LogLevel.Error, $"Error closing Main Window: {ex.Message}");
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _logger.Log(NLog.LogLevel.Info, $"Memory Used: {System.Diagnostics.Process.GetCurrentProcess().PrivateMemorySize64}");
            _logger.Log(NLog.LogLevel.Info, $"Main Window closed");
        }

        /// <summary>
        /// Modal; returns true only if Yes was clicked, so closing the prompt any other way counts
        /// as a refusal.
        /// </summary>
        private bool ShowCloseConfirmationPrompt()
        {
            _closeConfirmationPrompt = new Windows.PromptWindow
            {
                Owner = Window.GetWindow(this),
                Title = "Close",
                Image = "/Resources/Buttons/GradientImages/cross_red_32x32.png",
                Text = $"Are you sure you want to close?  You will not be able to send/receive messages and/or video calls.",
                ShowYesButton = true,
                ShowNoButton = true,
            };
            _closeConfirmationPrompt.ShowDialog();
            return _closeConfirmationPrompt.WasYesButtonClicked;
        }

        private bool IsUpdaterRunning() 
        {
            // Matches running processes by exact process name; any count above zero counts as
            // running.
            var processes = System.Diagnostics.Process.GetProcessesByName("midatra-updater");
            if (processes.Length > 0)
                return true;

            return false;
        }

        private void ClearDecryptedDirectories()
        {
            // Clears the Video and Audio folders under the app-data messenger directory.
            Utilities.Files.ClearDirectory(System.IO.Path.Combine(Utilities.Paths.GetGdAppDataDirectory(), "e-Net", "Messenger", "Video"), true);
            Utilities.Files.ClearDirectory(System.IO.Path.Combine(Utilities.Paths.GetGdAppDataDirectory(), "e-Net", "Messenger", "Audio"), true);
        }

        /// <summary>
        /// Stores size, position, maximized and minimized flags, and the current tab name, which
        /// LoadUserSettings parses back.
        /// </summary>
        private void SaveUserSettings()
        {
            Properties.Settings.Default.MainWindowWidth = this.Width;
            Properties.Settings.Default.MainWindowHeight = this.Height;
            Properties.Settings.Default.MainWindowMaximized = (this.WindowState == WindowState.Maximized);
            Properties.Settings.Default.MainWindowMinimized = (this.WindowState == WindowState.Minimized);
            Properties.Settings.Default.MainWindowLeft = this.Left;
            Properties.Settings.Default.MainWindowTop = this.Top;
            Properties.Settings.Default.MainWindowCentered = false;
            Properties.Settings.Default.LastSelectedTabPage = Enum.GetName(typeof(TabPages), _lastSelectedTabPage);
            Properties.Settings.Default.Save();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A configured startup position overrides the saved state. Otherwise the saved flags
            // apply, and minimized is checked last, so it wins if both were saved.
            if (Globals.Settings.General.StartupPosition == GeneralSettings.StartupPositions.Minimized)
                this.WindowState = WindowState.Minimized;
            else if (Globals.Settings.General.StartupPosition == GeneralSettings.StartupPositions.Maximized)
                this.WindowState = WindowState.Maximized;
            else
            {
                if (Properties.Settings.Default.MainWindowMaximized)
                    this.WindowState = WindowState.Maximized;
                if (Properties.Settings.Default.MainWindowMinimized)
                    this.WindowState = WindowState.Minimized;
            }

            // LastUsed uses the tab chosen in LoadUserSettings. A tab whose control is null is
            // ignored by SelectTab, and the XAML's own default tab stays shown.
            if (Globals.Settings.General.StartupTabPage == TabPages.LastUsed)
                SelectTab(_lastSelectedTabPage, SelectTabReason.InitialLoadLastSelected);
            else
                SelectTab(Globals.Settings.General.StartupTabPage, SelectTabReason.InitialLoadConfigured);

            ClearDecryptedDirectories();
        }

        /// <summary>
        /// Restores a minimized window. Toggling Topmost on and then off raises the window above
        /// others without leaving it permanently on top.
        /// </summary>
        public void BringToFront()
        {
            if (this.WindowState == WindowState.Minimized)
                this.WindowState = WindowState.Normal;

            this.Activate();
            this.Topmost = true;
            this.Topmost = false;
            this.Focus();
        }
        #endregion

        #region Button events

        private void _homeScreenButton_Click(object sender, RoutedEventArgs e)
        {
            SelectTab(TabPages.Home, SelectTabReason.ButtonClick);
        }

        private void _messagesButton_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.Settings.Messenger.Enable)
            {
                // Returns true when it had to show the login window; the tab is then selected
                // later through the SelectMessagesTab callback in Execute.
                if (!_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(new Authorization.LoginCallback(this, Authorization.LoginCallbackType.SelectMessagesTab)))
                {
                    SelectTab(TabPages.Messages, SelectTabReason.ButtonClick);
                }
            }
            else
            {
                ShowDisabledComponentPrompt(TabPages.Messages);
            }
        }

        private void _videoCallButton_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.Settings.Midatra.IsEnabled)
            {
                SelectTab(TabPages.VideoCall, SelectTabReason.ButtonClick);
            }
            else
            {
                ShowDisabledComponentPrompt(TabPages.VideoCall);
            }
        }

        private void _callHistoryButton_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.Settings.Midatra.IsCallHistoryEnabled)
            {
                SelectTab(TabPages.CallHistory, SelectTabReason.ButtonClick);
            }
            else
            {
                ShowDisabledComponentPrompt(TabPages.CallHistory);
            }
        }

        private void _telemetryButton_Click(object sender, RoutedEventArgs e)
        {
            SelectTab(TabPages.Telemetry, SelectTabReason.ButtonClick);
        }

        private void _trackingButton_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.Settings.Tracking.Enable)
            {
                ShowTrackingControl(SelectTabReason.ButtonClick);
            }
            else
            {
                ShowDisabledComponentPrompt(TabPages.Tracking);
            }
        }

        private void _dashboardButton_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.Settings.Dashboard.Enable)
            {
                ShowDashboardControl();
            }
            else
            {
                ShowDisabledComponentPrompt(TabPages.Dashboard);
            }
        }

        /// <summary>
        /// Shows one reusable error prompt naming the disabled component. If it is already open, it
        /// is activated and only its text changes.
        /// </summary>
        private void ShowDisabledComponentPrompt(TabPages tabPage)
        {
            var popupText = GetTabFriendlyName(tabPage) + " component is disabled.";
            if (_disabledComponentPrompt == null || _disabledComponentPrompt.IsClosed)
            {
                _disabledComponentPrompt = new Windows.PromptWindow
                {
                    Owner = Window.GetWindow(this),
                    Title = "Error",
                    Image = "/Resources/Buttons/GradientImages/cross_red_32x32.png",
                    ShowOkButton = true,
                };

                // The tracking hint and splash image are added only when the prompt is newly
                // created, but the text is set again on every call.
                if (tabPage == TabPages.Tracking)
                {
                    popupText += "\nContact your e-Bridge administrator and ask to be connected.";
                    _disabledComponentPrompt.SplashImage = "/eNet;component/Resources/Images/tracking_splash_screen.png";
                }
                _disabledComponentPrompt.Show();
            }
            else
            {
                _disabledComponentPrompt.Activate();
            }
            // Set after Show as well as on reuse, so an open prompt always shows the most recent
            // component name.
            _disabledComponentPrompt.Text = popupText;
        }

        private void _settingsButton_Click(object sender, RoutedEventArgs e)
        {
            _settingsService.ShowSettingsWindow(this, _availableDevices);
        }

        private void _loginButton_Click(object sender, RoutedEventArgs e)
        {
            _authService.ShowLoginWindow();
        }

        private void _infoButton_Click(object sender, RoutedEventArgs e)
        {
            // At most one info window is open; a closed one is replaced by a new instance.
            if (_infoWindow == null || _infoWindow.IsClosed)
            {
                _infoWindow = new InfoWindow(_authService, _uploadService, _homeScreenService, _updateService);
                _infoWindow.Owner = this;
                _infoWindow.Show();
            }
            else
            {
                _infoWindow.Activate();
            }
        }
        #endregion

        #region Other Methods
        private void PerformOsSpecificInitialization()
        {
            var os = Utilities.Os.GetOs();
            if (os == Utilities.Os.OsTypes.WinXP)
            {
                // Only on Windows XP is the tab control's padding adjusted.
                _pagesTabControl.Padding = new Thickness(-1, -3, -2, -2);
            }
        }

        public void UpdateStatus(Status status)
        {
            _statusViewModel.UpdateStatus(status);
        }

        /// <summary>
        /// Ignores the request and leaves the last tab unchanged when the target control is null or
        /// the tab has no case here. Home is always allowed. Otherwise it records the tab, finds
        /// the tab item by header text, and updates the title and selection.
        /// </summary>
        public void SelectTab(TabPages tabPage, SelectTabReason reason)
        {
            _logger.Info($"Selected tab: {tabPage} due to {reason}");
            string tabName;
            switch (tabPage)
            {
                case TabPages.Home:
                    tabName = "Home";
                    break;
                case TabPages.Messages:
                    if (_messageListControl == null)
                    {
                        return;
                    }

                    tabName = "Messages";
                    break;
                case TabPages.VideoCall:
                    if (_videoContainerControl == null)
                    {
                        return;
                    }

                    tabName = "VideoCall";
                    break;
                case TabPages.CallHistory:
                    if (_callHistoryControl == null)
                    {
                        return;
                    }

                    tabName = "CallHistory";
                    break;
                case TabPages.Telemetry:
                    if (_telemetryControl == null)
                    {
                        return;
                    }

                    tabName = "Telemetry";
                    break;
                case TabPages.Tracking:
                    if (_trackingControl == null)
                    {
                        return;
                    }
                    // The header text looked up here is "EMS Tracking", so the tracking tab's XAML
                    // header must match it exactly.
                    tabName = "EMS Tracking";
                    break;
                case TabPages.Dashboard:
                    if (_dashboardControl == null)
                    {
                        return;
                    }

                    // A separate-window dashboard opens its window here, and the empty tab item is
                    // still selected below.
                    if (_showDashboardInSeparateWindow)
                        ShowDashboardWindow();

                    tabName = "Dashboard";
                    break;
                case TabPages.Cases:
                    if (_caseListControl == null)
                    {
                        return;
                    }

                    tabName = "Cases";
                    break;
                default:
                    return;
            }
                                    
            // Recorded before the lookup, so a header that matches no tab item still becomes the
            // saved tab, while the title and selection stay unchanged.
            _lastSelectedTabPage = tabPage;
            
            var item = GetTabItem(tabName);
            if (item != null)
            {
                Title = Globals.Settings.GetTitle() + " - " + GetTabFriendlyName(tabPage);
                _pagesTabControl.SelectedItem = item;
            }
        }

        /// <summary>
        /// Display names for the title and prompts. Any other value, such as LastUsed, throws.
        /// </summary>
        private string GetTabFriendlyName(TabPages tabPage)
        {
            switch (tabPage)
            {
                case TabPages.Home:
                    return "Home";
                case TabPages.Messages:
                    return "Messages";
                case TabPages.VideoCall:
                    return "Calls";
                case TabPages.CallHistory:
                    return "Call History";
                case TabPages.Telemetry:
                    return "Telemetry";
                case TabPages.Tracking:
                    return "EMS Tracking";
                case TabPages.Dashboard:
                    return "Dashboard";
                case TabPages.Cases:
                    return "Cases";
                default:
                    throw new ArgumentOutOfRangeException(nameof(tabPage), tabPage, null);
            }
        }

        /// <summary>
        /// Compares each header's ToString with the name and returns the first match or null.
        /// </summary>
        private TabItem GetTabItem(string tabName)
        {
            foreach (TabItem item in _pagesTabControl.Items)
            {
                if (item.Header.ToString() == tabName)
                {
                    return item;
                }
            }
            return null;
        }

        private async Task _settingsWindow_OnServerSettingsChanged()
        {
            // Uses the standard or parent account, the same account OnAccountLoggedIn passes for a
            // non-child login.
            await SetServerConfiguredComponents(_authService.LoggedInStandardOrParentAccount);
        }

        private void _settingsWindow_OnSettingsChanged(Video.Settings.ChangedSettings changedSettings)
        {
            _videoContainerControl?.ApplySettingsWithoutRestart(changedSettings);
            _forwardingManager.ReapplyFolderMonitors(_serverSettingsService.GetEffectiveFolderMonitors());
        }
        #endregion

        #region IMainWindow

        public void OnUnhandledException()
        {
            // The flag makes Window_Closing skip the close prompt and the disabled-close check, so
            // this Close always proceeds.
            _wasUnhandledException = true;
            Close();
        }
        #endregion

        #region Video/message/media server connection events
        private void _messageListControl_OnConnectedToSignalrServer()
        {
            UpdateSignalrServerStatus(ServerStatus.Connected);
        }

        private void _messageListControl_OnConnectingToSignalrServer()
        {
            UpdateSignalrServerStatus(ServerStatus.Connecting);
        }

        private void _messageListControl_OnErrorConnectingToSignalrServer()
        {
            UpdateSignalrServerStatus(ServerStatus.Error);
        }

        private void _messageListControl_OnConnectingToJalnoDex()
        {
            UpdateJalnoDexStatus(ServerStatus.Connecting);
        }

        private void _messageListControl_OnConnectedToJalnoDex()
        {
            UpdateJalnoDexStatus(ServerStatus.Connected);
        }

        private void _messageListControl_OnErrorConnectingToJalnoDex(Messenger.JalnoDexErrors error)
        {
            UpdateJalnoDexStatus(ServerStatus.Error, error);
        }


        private void _messageListControl_OnReceivedMessage(Messenger.Message message)
        {
            // Messages marked to suppress alerts reach the list without adding an alert.
            if (!message.SuppressAlert)
            {
                _alertManager.AddIncomingMessageAlert(message);
            }
        }

        private void _messageListControl_OnUnacknowledgedSentMessage(Messenger.Message message)
        {
            _alertManager.AddUnacknowledgedMessageAlert(message);
        }

        private void _messageListControl_OnReleasedCamera()
        {
            _videoContainerControl?.AcquireDevices();
        }

        /// <summary>
        /// When the message list asks for the camera and a video container is active, the container
        /// releases its devices and raises OnReleasedDevices. Otherwise the list is told to take
        /// the camera at once through the same handler.
        /// </summary>
        private void _messageListControl_RequestingCamera()
        {
            if (_videoContainerControl != null && Globals.Settings.Midatra.IsEnabled)
            {
                _videoContainerControl.ReleaseDevices();
            }
            else 
            {
                VideoContainerControlOnReleasedDevices();
            }
        }

        /// <summary>
        /// Keeps the list for the next settings window and passes it to the settings service now.
        /// </summary>
        private void _messageListControl_OnDevicesLoaded(ICollection<Messenger.Device> devices)
        {
            _availableDevices = devices;
            _settingsService?.OnDevicesLoaded(_availableDevices);
        }

        private void VideoContainerControlOnInitializingZoomServerConnection()
        {
            UpdateVideoServerStatus(ServerStatus.Connecting);
        }

        private void VideoContainerControlOnConnectedToZoomServer()
        {
            UpdateVideoServerStatus(ServerStatus.Connected);
        }

        private void VideoContainerControlOnErrorConnectingToZoomServer()
        {
            UpdateVideoServerStatus(ServerStatus.Error);
        }
        /// <summary>
        /// Any incoming call restores and raises the window.
        /// </summary>
        private void VideoContainerControlOnIncomingCall(Video.Contacts.Contact contact)
        {
            BringToFront();
        }

        private void VideoContainerControlOnAnsweredContainer()
        {
            SelectTab(TabPages.VideoCall, SelectTabReason.AnsweredVideoCall);
        }

        private void VideoContainerControlOnReleasedDevices()
        {
            _messageListControl?.AcquireCamera();
        }

        private void CompletedCallHistoryItem(Video.History.CallHistoryItem callHistoryItem)
        {
            _callHistoryControl?.AddCallHistoryItem(callHistoryItem);
        }

        /// <summary>
        /// Async void event handler; the create-message window is shown only if the messenger
        /// exists.
        /// </summary>
        private async void _telemetryControl_OnSendMessage(Messenger.MessageInfo messageInfo)
        {
            if (_messageListControl != null)
            {
                await _messageListControl.ShowCreateMessageWindow(messageInfo);
            }
        }

        #endregion

        #region Usb device changes event
        /// <summary>
        /// The window's HwndSource exists only once the source is initialized, so the message hook
        /// is added here.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Passes the named device-change notification to the video container when it exists. It
        /// returns zero and never sets handled, so normal message processing continues.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            int WM_DEVICECHANGE = 537;
            int DBT_DEVNODES_CHANGED = 7;
            if (msg == WM_DEVICECHANGE && wParam.ToInt32() == DBT_DEVNODES_CHANGED && _videoContainerControl != null)
            {
                _videoContainerControl.OnUsbDevicesChanged();
            }
            return IntPtr.Zero;
        }
        #endregion

        private void UpdateVideoServerStatus(ServerStatus status)
        {
            UpdateServerStatus(ServerType.Zoom, status);
        }

        /// <summary>
        /// Records a status entry for the new state, with error text for failures, then applies the
        /// shared flag and icon logic. An Undefined error maps to empty text, giving "Error
        /// initializing Messaging ()".
        /// </summary>
        private void UpdateJalnoDexStatus(ServerStatus status, Messenger.JalnoDexErrors error = Messenger.JalnoDexErrors.Undefined)
        {
            switch (status)
            {
                case ServerStatus.Connecting:
                    Globals.StatusManager.AddStatus(Status.Ids.ConnectingToJalnoDex);
                    break;
                case ServerStatus.Connected:
                    Globals.StatusManager.AddStatus(Status.Ids.ConnectedToJalnoDex);
                    break;
                case ServerStatus.Error:
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorConnectingToJalnoDex, $"Error initializing Messaging ({JalnoDexErrorToText(error)})");
                    break;
            }

            UpdateServerStatus(ServerType.Gd, status);
        }

        private void UpdateSignalrServerStatus(ServerStatus status)
        {
            switch (status)
            {
                case ServerStatus.Connecting:
                    Globals.StatusManager.AddStatus(Status.Ids.ConnectingToSignalrServer);
                    break;
                case ServerStatus.Connected:
                    Globals.StatusManager.AddStatus(Status.Ids.ConnectedToSignalrServer);
                    break;
                case ServerStatus.Error:
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorConnectingToSignalrServer);
                    break;
            }

            UpdateServerStatus(ServerType.SignalR, status);
        }

        public void UpdateWorkflowServerStatus(ServerStatus status)
        {
            switch (status)
            {
                case ServerStatus.Connecting:
                    Globals.StatusManager.AddStatus(Status.Ids.ConnectingToWorkflowServer);
                    break;
                case ServerStatus.Connected:
                    Globals.StatusManager.AddStatus(Status.Ids.ConnectedToWorkflowServer);
                    break;
                case ServerStatus.Error:
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorConnectingToWorkflowServer);
                    break;
            }

            UpdateServerStatus(ServerType.Workflow, status);
        }

        /// <summary>
        /// CommunicationError and UnExpectedError share one text; Undefined and any unlisted value
        /// give an empty string.
        /// </summary>
        private string JalnoDexErrorToText(Messenger.JalnoDexErrors error)
        {
            switch (error)
            {
                case Messenger.JalnoDexErrors.ErrorInitializingSdk:
                    return "error initializing SDK";

                case Messenger.JalnoDexErrors.CannotReachServer:
                    return "cannot reach server";

                case Messenger.JalnoDexErrors.InvalidCredentials:
                    return "invalid credentials";

                case Messenger.JalnoDexErrors.InvalidPassword:
                    return "invalid password";

                case Messenger.JalnoDexErrors.InvalidUsername:
                    return "invalid username";

                case Messenger.JalnoDexErrors.UserLockedOut:
                    return "user locked out";

                case Messenger.JalnoDexErrors.InvalidHandle:
                    return "invalid handle";

                case Messenger.JalnoDexErrors.InvalidLogin:
                    return "invalid login";

                case Messenger.JalnoDexErrors.WrongTime:
                    return "check local PC time";

                case Messenger.JalnoDexErrors.CommunicationError:
                case Messenger.JalnoDexErrors.UnExpectedError:
                    return "communication error";

                case Messenger.JalnoDexErrors.Undefined:
                default:
                    return "";
            }
        }

        /// <summary>
        /// Updates one server's error flag, then starts or stops the shared alarm, broadcasts the
        /// online state, and recolours icons. Example: Zoom Error sets its flag and starts the
        /// sound, timer and flashing once. A later SignalR Error leaves that alarm alone. Zoom
        /// Connected keeps it on because SignalR still errs. Only when every flag is clear does the
        /// alarm stop.
        /// </summary>
        private void UpdateServerStatus(ServerType type, ServerStatus status)
        {
            if (type == ServerType.Gd && status == ServerStatus.Error)
            {
                _jalnoDexHasError = true;
            }

            if (type == ServerType.Gd && status == ServerStatus.Connected)
            {
                _jalnoDexHasError = false;
            }

            if (type == ServerType.SignalR && status == ServerStatus.Error)
            {
                _signalrServerHasError = true;
            }

            if (type == ServerType.SignalR && status == ServerStatus.Connected)
            {
                _signalrServerHasError = false;
            }
            if (type == ServerType.Workflow && status == ServerStatus.Error)
            {
                _workflowServerHasError = true;
            }

            if (type == ServerType.Workflow && status == ServerStatus.Connected)
            {
                _workflowServerHasError = false;
            }

            if (type == ServerType.Zoom && status == ServerStatus.Error)
            {
                _zoomServerHasError = true;
            }

            if (type == ServerType.Zoom && status == ServerStatus.Connected)
            {
                _zoomServerHasError = false;
            }
            
            // Config has no flag, so its statuses only change the home icon.
            if (_jalnoDexHasError || _signalrServerHasError || _workflowServerHasError || _zoomServerHasError)
            {
                if (_isServerErrorAlarmInProgress == false)
                {
                    StartServerErrorAlertTimer();
                    PlayServerErrorAudio(true);
                    Utilities.FlashWindow.Start(this, 2);
                    _isServerErrorAlarmInProgress = true;
                }
            }
            else
            {
                // Runs on every update with no flags set; the stop calls tolerate an alarm that is
                // already off.
                StopServerErrorAlertTimer();
                PlayServerErrorAudio(false);
                Utilities.FlashWindow.Stop(this);
                _isServerErrorAlarmInProgress = false;
            }

            // Broadcast online status to Carepoint
            Utilities.WindowsMessage.Broadcast(Utilities.WindowsMessage.UMSG_FROM_ENET_TO_CAREPOINT, Utilities.WindowsMessage.WPARAM_ENET_ONLINE_STATUS, _jalnoDexHasError ? 0 : 1);

            // The icon changes on every status, including Connecting and Undefined, which leave
            // the flags alone.
            UpdateServerIcon(type, status);
        }

        private void StartServerErrorAlertTimer()
        {
            // The timer is created once and reused; starting it again while enabled is skipped.
            if (_serverErrorAudioIntervalTimer == null)
            {
                _serverErrorAudioIntervalTimer = new DispatcherTimer();
                _serverErrorAudioIntervalTimer.Interval = TimeSpan.FromMinutes(10);
                _serverErrorAudioIntervalTimer.Tick += _serverErrorAudioIntervalTimer_Tick;
            }

            if (!_serverErrorAudioIntervalTimer.IsEnabled)
            {
                _serverErrorAudioIntervalTimer.Start();
            }
        }

        private void StopServerErrorAlertTimer()
        {
            if (_serverErrorAudioIntervalTimer != null)
            {
                _serverErrorAudioIntervalTimer.Stop();
            }
        }

        private void _serverErrorAudioIntervalTimer_Tick(object sender, EventArgs e)
        {
            PlayServerErrorAudio(true);
        }

        /// <summary>
        /// Builds the sound path under app data on first use and reuses one player.
        /// SoundPlayer.Play plays asynchronously, and any error, such as a missing file, is logged
        /// and does not escape.
        /// </summary>
        private void PlayServerErrorAudio(bool play)
        {
            if (play)
            {
                if (string.IsNullOrEmpty(_serverErrorAudioPath))
                {
                    _serverErrorAudioPath = System.IO.Path.Combine(Utilities.Paths.GetGdAppDataDirectory(), "e-Net", "Sounds", SERVER_ERROR_WAV_FILE);
                }
                try
                {
                    if (_serverErrorSoundPlayer == null)
                    {
                        _serverErrorSoundPlayer = new System.Media.SoundPlayer
                        {
                            SoundLocation = _serverErrorAudioPath
                        };
                    }
                    _serverErrorSoundPlayer.Play();
                }
                catch (Exception ex)
                {
                    _logger.Log(NLog.LogLevel.Error, ex, "Error playing sound. Path = " + _serverErrorAudioPath);
                }
            }
            else
            {
                if (_serverErrorSoundPlayer != null)
                {
                    _serverErrorSoundPlayer.Stop();
                }
            }
        }

        /// <summary>
        /// Maps status to a colour: Connecting orange, Connected green, Error red, anything else
        /// gray. It then swaps the images of the buttons tied to that server type; the file name is
        /// the prefix, the colour and a size suffix.
        /// </summary>
        public void UpdateServerIcon(ServerType type, ServerStatus status)
        {
            string statusColor;
            switch (status)
            {
                case ServerStatus.Connecting:
                    statusColor = "orange";
                    break;
                case ServerStatus.Connected:
                    statusColor = "green";
                    break;
                case ServerStatus.Error:
                    statusColor = "red";
                    break;

                case ServerStatus.Undefined:
                default:
                    statusColor = "gray";
                    break;
            }

            string imagePath = "/eNet;component/Resources/Buttons/HighResImages/";
            if (type == ServerType.Zoom) // For e-Bridge, use zoom status for video call button
            {
                // The video icons turn red only while some account exists or is being logged in.
                // With no account, an Error status leaves the previous images in place.
                if (_authService.AccountBeingLoggedIn != Authorization.Account.Null
                    || _authService.ChildAccount != Authorization.Account.Null
                    || _authService.ParentAccount != Authorization.Account.Null
                    || _authService.StandardAccount != Authorization.Account.Null
                    || statusColor != "red") // This is the case where everything is good, but we're not logged in
                {
                    string imagePathName = imagePath + "audio_video_" + statusColor + "_64x64_96dpi.png";
                    _videoCallButton.SetValue(Telranor.Wpf.Button.ImageProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri(imagePathName, UriKind.Relative)));

                    string imagePathNameHistory = imagePath + "history_" + statusColor + "_64x64_96dpi.png";
                    _callHistoryButton?.SetValue(Telranor.Wpf.Button.ImageProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri(imagePathNameHistory, UriKind.Relative)));

                }
            }

            if (type == ServerType.Gd)
            {
                string imagePathName = imagePath + "message_" + statusColor + "_64x64.png";
                _messagesButton.SetValue(Telranor.Wpf.Button.ImageProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri(imagePathName, UriKind.Relative)));

                string imagePathNameTelemetry = imagePath + "telemetry_" + statusColor + "_64x64.png";
                _telemetryButton.SetValue(Telranor.Wpf.Button.ImageProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri(imagePathNameTelemetry, UriKind.Relative)));

                // With workflow enabled, only the workflow status below recolours the dashboard
                // icon.
                if (!Globals.Settings.Workflow.Enable) // With workflow enabled, the workflow status sets the Dashboard icon
                {
                    SetDashboardIcon(imagePath, statusColor);
                }
            }
            else if (type == ServerType.SignalR)
            {
                // The tracking button follows the SignalR status.
                imagePath = imagePath + "ambulance_" + statusColor + "_64x64_96dpi.png";
                _trackingButton.SetValue(Telranor.Wpf.Button.ImageProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri(imagePath, UriKind.Relative)));
            }
            else if (type == ServerType.Workflow)
            {
                string imagePathName = imagePath + "case_" + statusColor + "_64x64_96dpi.png";
                _casesButton.SetValue(Telranor.Wpf.Button.ImageProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri(imagePathName, UriKind.Relative)));

                SetDashboardIcon(imagePath, statusColor);
            }
            else if (type == ServerType.Config)
            {
                imagePath = imagePath + "home_" + statusColor + "_64x64_96dpi.png";
                _homeScreenButton.SetValue(Telranor.Wpf.Button.ImageProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri(imagePath, UriKind.Relative)));
            }
        }

        /// <summary>
        /// Prompt-mode folder monitors and the PDF printer ask where a captured file goes: the
        /// forwarding manager gets the routing dialog once the case list and the message service's
        /// attachment manager exist. Without either, such files are dropped with a message.
        /// </summary>
        private void SetPdfRoutingPrompt()
        {
            // A null message service yields a null attachment manager, so a disabled messenger
            // always returns early.
            var attachmentManager = _messageService?.AttachmentManager;
            if (_caseListControl == null || attachmentManager == null)
                return;

            _forwardingManager.SetPdfRoutingPrompt(new Messenger.Forwarding.PdfRoutingPrompt(_caseListControl, attachmentManager),
                path => ValidatePdfIntake(path, attachmentManager),
                request => Dispatcher.Invoke(() => MessageBox.Show(this,
                    $"'{request.FileName}' could not be routed to a case. e-Bridge attachment routing is unavailable.",
                    "e-Bridge", MessageBoxButton.OK, MessageBoxImage.Exclamation)));
        }

        /// <summary>
        /// A missing or empty file has nothing to attach; with no attachment types from the server,
        /// attaching is unavailable.
        /// </summary>
        private static Messenger.Forwarding.PdfIntakeValidation ValidatePdfIntake(string path, Messenger.AttachmentManager attachmentManager)
        {
            // The existence and size check comes first: a 0-byte file is Invalid even when
            // attachment types exist, and an existing file with an empty AllowedExtensions list is
            // Unavailable.
            if (!System.IO.File.Exists(path) || new System.IO.FileInfo(path).Length == 0)
                return Messenger.Forwarding.PdfIntakeValidation.Invalid;
            if (attachmentManager.AllowedExtensions.Count == 0)
                return Messenger.Forwarding.PdfIntakeValidation.Unavailable;
            return Messenger.Forwarding.PdfIntakeValidation.Select;
        }

        private void SetDashboardIcon(string imagePath, string imageColor)
        {
            var imagePathName = imagePath + "dashboard_" + imageColor + "_64x64_96dpi.png";
            _dashboardButton.SetValue(Telranor.Wpf.Button.ImageProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri(imagePathName, UriKind.Relative)));
        }

        /// <summary>
        /// Does nothing when no tracking control exists; otherwise it opens the separate window or
        /// selects the tab, according to the setting read at construction.
        /// </summary>
        public void ShowTrackingControl(SelectTabReason reason)
        {
            if (_trackingControl == null)
                return;

            if (_showTrackingInSeparateWindow == true)
            {
                ShowTrackingWindow();
            }
            else
            {
                SelectTab(TabPages.Tracking, reason);
            }
        }

        private void ShowTrackingWindow()
        {
            // One tracking window is reused while open. A minimized one is restored before
            // activation, and a closed one is replaced by a new window around the same control.
            if (_trackingWindow == null || _trackingWindow.IsClosed)
            {
                _trackingWindow = new Tracking.TrackingWindow(_trackingControl);
                _trackingWindow.Owner = this;
                _trackingWindow.Show();
            }
            else
            {
                if (_trackingWindow.WindowState == WindowState.Minimized)
                    _trackingWindow.WindowState = WindowState.Normal;

                _trackingWindow.Activate();
            }
        }
        /// <summary>
        /// Returns early when no dashboard control exists; SelectTab opens the window itself when
        /// the dashboard is set to a separate window.
        /// </summary>
        private void ShowDashboardControl()
        {
            if (_dashboardControl == null)
                return;

            SelectTab(TabPages.Dashboard, SelectTabReason.ButtonClick);
        }

        private void ShowDashboardWindow()
        {
            if (_dashboardWindow == null || _dashboardWindow.IsClosed)
            {
                _dashboardWindow = new Dashboard.DashboardWindow(_dashboardControl);
                _dashboardWindow.Owner = this;
                _dashboardWindow.Show();
            }
            else
            {
                if (_dashboardWindow.WindowState == WindowState.Minimized)
                    _dashboardWindow.WindowState = WindowState.Normal;

                _dashboardWindow.Activate();
            }
        }

        private void _casesButton_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.Settings.Workflow.Enable)
            {
                // When alerts are not enabled, or there is no alert manager, a download is started
                // on each button click. The task is not awaited.
                if (_alertManager?.AreAlertsEnabled != true)
                {
                    _caseService?.DownloadCasesOrEventsAsync(true);
                }
                
                // Preview mode selects Cases without any login check. Otherwise a missing login
                // shows the login window and defers the selection to the SelectCasesTab callback.
                if (Globals.Settings.Workflow.EnablePreviewTemplate ||
                    !_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(new Authorization.LoginCallback(this, Authorization.LoginCallbackType.SelectCasesTab)))
                {
                    SelectTab(TabPages.Cases, SelectTabReason.ButtonClick);
                }
            }
            else
            {
                ShowDisabledComponentPrompt(TabPages.Cases);
            }
        }

        public void CaseControl_OnIncomingCase(Workflow.Database.Entities.Case @case)
        {
            // Moves to Cases only when switching on new cases is on; ShowCaseControl ignores a
            // missing list.
            if(Globals.Settings.General.SwitchScreenOnNewCase)
            {
                ShowCaseControl();
            }
        }

        private void ShowCaseControl()
        {
            if (_caseListControl == null)
                return;

            SelectTab(TabPages.Cases, SelectTabReason.IncomingCase);
        }

        private void _alertButton_Click(object sender, RoutedEventArgs e)
        {
            OpenAlertWindow();
        }

        private void OpenAlertWindow()
        {
            _alertManager.ShowAlertWindow();
        }

        public void CaseControl_OnIncomingNotification(Workflow.Database.Entities.NotificationEvent notificationEvent)
        {
            _alertManager.AddCaseNotificationAlert(notificationEvent);
        }

        private void AddedAlert()
        {
            BringToFront();
        }

        private void ShowAlertsDisabledBanner(bool alertsEnabled)
        {
            _alertsDisableBanner.Visibility = alertsEnabled ? Visibility.Collapsed : Visibility.Visible;
        }

        private void AlertCountChanged(int alertCount)
        {
            BlinkHangUpButton(alertCount > 0);
        }

        /// <summary>
        /// Skips a request that matches the current state. Calls from other threads are marshalled
        /// with a blocking Dispatcher.Invoke, because the attached property must be set on the UI
        /// thread.
        /// </summary>
        public void BlinkHangUpButton(bool blink)
        {
            if (_isAlertButtonBlinking == blink)
                return;

            _isAlertButtonBlinking = blink;
            if (Dispatcher.CheckAccess())
            {
                Telranor.Wpf.Button.SetIsBlinking(_alertButton, blink);
            }
            else
            {
                this.Dispatcher.Invoke(() => { Telranor.Wpf.Button.SetIsBlinking(_alertButton, blink); });
            }
        }

        /// <summary>
        /// Runs after a login that a tab button deferred, selecting the tab that was requested;
        /// other callback types are ignored.
        /// </summary>
        void Authorization.ILoginCallbackTarget.Execute(Authorization.LoginCallbackType loginCallbackType)
        {
            switch (loginCallbackType)
            {
                case Authorization.LoginCallbackType.SelectCasesTab:
                    SelectTab(TabPages.Cases, SelectTabReason.LoginCallback);
                    break;
                case Authorization.LoginCallbackType.SelectMessagesTab:
                    SelectTab(TabPages.Messages, SelectTabReason.LoginCallback);
                    break;
            }
        }

        private void DeleteOldZoomLogFiles()
        {
            try
            {
                // Builds the log path from the current Windows user name.
                var username = Environment.UserName;
                var zoomLogFolder = $"C:\\Users\\{username}\\AppData\\Roaming\\IxvoFen\\logs";
                if (System.IO.Directory.Exists(zoomLogFolder))
                {
                    foreach (var folder in System.IO.Directory.GetDirectories(zoomLogFolder))
                    {
                        var folderInfo = new System.IO.DirectoryInfo(folder);
                        // Age is measured from each folder's last write time in UTC; a folder last
                        // written 8 days ago is deleted, one written 6 days ago is kept.
                        if (DateTime.UtcNow - folderInfo.LastWriteTimeUtc > TimeSpan.FromDays(NUMBER_OF_DAYS_TO_KEEP_ZOOM_LOGS))
                        {
                            // Each folder has its own try, so one locked folder is logged and the
                            // rest are still checked; the outer catch covers the enumeration
                            // itself.
                            try
                            {
                                _logger.Info($"Deleting {folderInfo}");
                                Utilities.DirectoryHelper.DeleteDirectory(folder, true);
                            }
                            catch (Exception eex)
                            {
                                _logger.Error(eex, $"Error deleting {folderInfo}");
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                _logger.Error(ex, "Error deleting Zoom log files");
            }
        }

        private void ReceivedRestartAppMessage(PubNubSdk.Messages.RestartAppMessage message)
        {
            _logger.Info($"*** Restarting application due to PubNub force restart received from {message.FromDeviceId}.");

            // Starts a new copy of the application's own executable before shutting this one down.
            System.Diagnostics.Process.Start(System.Windows.Application.ResourceAssembly.Location);
            Application.Current.Shutdown();
        }

        private void ReceivedReloginUserMessage(PubNubSdk.Messages.ReloginUserMessage message)
        {
            _logger.Info($"*** Relogin due to PubNub force relogin received from {message.FromDeviceId}.");

            // Logs out and then logs in again programmatically, in that order.
            _authService.LogOutProgramatically(false);
            _authService.LogInProgramatically();
        }

        private void ReceivedLogoutUserMessage(PubNubSdk.Messages.LogoutUserMessage message)
        {
            _logger.Info($"*** Logging out due to PubNub logout message received from {message.FromDeviceId}.");

            _authService.LogOutProgramatically(true);
        }
    }
}
