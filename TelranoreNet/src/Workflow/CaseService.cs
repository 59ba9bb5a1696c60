/*
 * Keeps a WPF client's case list in step with a remote case service and pushes every change to the
 * CaseListControl and the public Action callbacks. On sign-in it shows the signed-in user's stored
 * cases, authenticates, pulls case summaries and any missing events, and connects to SignalR.
 * SignalR and PubNub change notifications then funnel into the same per-case download path,
 * serialized by a semaphore. Downloaded and uploaded cases and events are stored through CaseRepo,
 * their attachments fetched or sent, and header fields (status, priority, type, name, attachment
 * count) are recalculated from the events. The connection status shown combines a case-service
 * flag and a SignalR flag. DispatcherTimers drive reconnection and the periodic deletion of old
 * sent or failed cases. SetCaseListControl must be called before sign-in, because most paths use
 * the control without a null check.
 */
using AutoMapper;
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;
using Telranor.eNet.Messenger.Forwarding;
using Telranor.eNet.Workflow.Acknowledge;
using Telranor.eNet.Workflow.CaseNaming;
using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Database;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using Telranor.Utilities;
using NLog;
using PubNubSdk;
using PubNubSdk.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Case = Telranor.eNet.Workflow.Database.Entities.Case;
using CaseEvent = Telranor.eNet.Workflow.Database.Entities.CaseEvent;
using Template = Telranor.eNet.Workflow.Database.Entities.Template;
using AttachmentEvent = Telranor.eNet.Workflow.Database.Entities.AttachmentEvent;
using CaseInfo = Telranor.eNet.Workflow.Service.Dtos.CaseInfo;
using NotificationEvent = Telranor.eNet.Workflow.Database.Entities.NotificationEvent;
using TrackingEvent = Telranor.eNet.Workflow.Database.Entities.TrackingEvent;
using CaseStatusEvent = Telranor.eNet.Workflow.Database.Entities.CaseStatusEvent;
using CaseTypeEvent = Telranor.eNet.Workflow.Database.Entities.CaseTypeEvent;
using CustomEvent = Telranor.eNet.Workflow.Database.Entities.CustomEvent;
using FieldValueEvent = Telranor.eNet.Workflow.Database.Entities.FieldValueEvent;

namespace Telranor.eNet.Workflow
{
    public class CaseService : ICaseService
    {
        /// <summary>
        /// Assigned only by SetCaseListControl, after construction, so it is null until then;
        /// ForwardingManager_OnParsedForwardingInfo polls for it, while most other members
        /// dereference it directly.
        /// </summary>
        private CaseListControl _caseListControl;

        private readonly AuthService _authService;
        /// <summary>
        /// Every server call goes through this proxy, which is built in the constructor from the
        /// workflow service URL; its ErrorAuthenticating event is routed to OnErrorAuthenticating.
        /// </summary>
        private readonly CaseServiceProxy _caseServiceProxy;
        private readonly CaseRepo _caseRepo;
        private readonly IPubNubService _pubNubService;
        private readonly AcknowledgeService _acknowledgeService;
        private readonly ServerSettingsService _serverSettingsService;
        /// <summary>
        /// Assigned only in OnSignedIn, which is why the device lookup and the attachment calls
        /// further down use null-conditional access.
        /// </summary>
        private DeviceService _deviceService;
        private AttachmentManager _attachmentManager;
        private readonly IMapper _mapper;
        private readonly NotificationService _notificationService;

        /// <summary>
        /// The forwarding handler polls for the case list control up to
        /// CASE_LIST_CONTROL_WAIT_TIMES times at this interval, so it waits at most about 3 seconds
        /// (3 × 1000 ms) before giving up.
        /// </summary>
        private const int CASE_LIST_CONTROL_WAIT_MS = 1000;
        private const int CASE_LIST_CONTROL_WAIT_TIMES = 3;

        private readonly CacheService _cacheService;
        public CacheService CacheService => _cacheService;
        /// <summary>
        /// Captured from Application.Current in the constructor; used to run UI work from
        /// background downloads and to raise DeletedCase from the asynchronous deletion path.
        /// </summary>
        protected readonly Dispatcher _uiDispatcher;

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static with a count of 1, so push-notification downloads run one at a time across every
        /// CaseService instance; a waiter gives up after 30 seconds and that notification is
        /// dropped.
        /// </summary>
        private static readonly SemaphoreSlim _downloadingCaseSemaphore = new SemaphoreSlim(1, 1);
        
        /// <summary>
        /// Raised with the freshly loaded list after DisplayCasesFromDatabase fills the case list
        /// control.
        /// </summary>
        public Action<List<Case>> LoadedCasesFromDatabase;

        private DispatcherTimer _caseServiceReconnectionTimer;
        /// <summary>
        /// The two nullable flags use a three-state scheme read by UpdateServerStatus: null means
        /// still connecting, true means connected, and false means error.
        /// </summary>
        private bool? _isCaseServiceConnected;
        private bool? _isSignalrConnected;
        /// <summary>
        /// Set when SignalR drops, so that the next SignalrConnected raises CaseServiceReconnected
        /// instead of treating the connection as a first one.
        /// </summary>
        private bool _isSignalrReconnecting;
        private DispatcherTimer _signalrReconnectionTimer;
        /// <summary>
        /// Guards DownloadCasesOrEventsAsync so that an overlapping full download returns at once
        /// instead of queuing; push-notification downloads do not check it and use the semaphore
        /// instead.
        /// </summary>
        private bool _isDownloadingCases;

        public Action<Case> DownloadedCase;
        public Action<Case> DeletedCase;
        public Action<Case> UploadedCase;
        public Action<Case> CasePriorityChanged;
        public Action<Case> CaseStatusChanged;
        public Action<Case, bool> EmsArrivedEvent;
        public Action<Case, List<CaseEvent>> DownloadedEvents;

        private DispatcherTimer _autoDeleteTimer;
        private DispatcherTimer _autoDeleteUnsentTimer;

        /// <summary>
        /// Both cleanup timers tick every 30 seconds; the age thresholds they apply come from
        /// ServerSettingsService and are re-read on each tick.
        /// </summary>
        private const int AUTO_DELETE_TIMER_INTERVAL_IN_SECONDS = 30;
        private const int AUTO_DELETE_UNSENT_TIMER_INTERVAL_IN_SECONDS = 30;

        public CaseService(
            AuthService authService,
            CaseRepo caseRepo,
            IPubNubService pubNubService,
            AcknowledgeService acknowledgeService,
            CacheService cacheService,
            ForwardingManager forwardingManager,
            ServerSettingsService serverSettingsService)
        {
            _mapper = Mapper.Instance;
            _authService = authService;
            _caseRepo = caseRepo;
            _pubNubService = pubNubService;
            _acknowledgeService = acknowledgeService;
            _cacheService = cacheService;
            _serverSettingsService = serverSettingsService;
            _caseServiceProxy = new CaseServiceProxy(Globals.Settings.Messenger.GetWorkflowServiceUrl(), authService);
            _caseServiceProxy.ErrorAuthenticating += OnErrorAuthenticating;

            // NotificationService receives the dispatcher of the thread running this constructor,
            // whereas _uiDispatcher below comes from Application.Current.
            _notificationService = new NotificationService(
                System.Windows.Threading.Dispatcher.CurrentDispatcher);
            _notificationService.SignalrConnected += SignalrConnected;
            _notificationService.SignalrDisconnected += SignalrDisconnected;
            _notificationService.ReceivedPushNotification += OnReceivedSignalrNotification;
            _notificationService.ReceivedViewStatuses += ReceivedViewStatuses;
            // PubNub case-change messages enter the same download path as SignalR notifications,
            // through OnReceivedPushNotification.
            _pubNubService.ReceivedCaseChangedMessage += OnReceivedPubNubMessage;

            // Forwarded files and requests arriving from ForwardingManager are handled in
            // ForwardingManager_OnParsedForwardingInfo.
            forwardingManager.OnParsedForwardingInfo += ForwardingManager_OnParsedForwardingInfo;

            _uiDispatcher = Application.Current.Dispatcher;
        }

        public void SetCaseListControl(CaseListControl caseListControl)
        {
            _caseListControl = caseListControl;
        }

        /// <summary>
        /// Reloads the list only when the username differs from the one CaseRepo already holds, so
        /// signing in again as the same user keeps the current cards. Sign-out passes an empty
        /// string, which clears the list and blanks the repo's username; the download paths then
        /// refuse to run.
        /// </summary>
        private void DisplayCasesFromDatabase(string LoggedInUsername)
        {
            if (_caseRepo.LoggedInUsername == LoggedInUsername)
            {
                return;
            }
            _caseListControl.RemoveAllCases();
            _caseRepo.LoggedInUsername = LoggedInUsername;

            // With DeleteSentCasesTime = 86400, only cases from the last day are loaded, matching
            // what the auto-delete timer would keep. A value of 0 or less leaves startTime null,
            // and every stored case is loaded.
            DateTime? startTime = null;
            if (_serverSettingsService.DeleteSentCasesTime > 0)
            {
                int deleteTimeInSeconds = _serverSettingsService.DeleteSentCasesTime;
                startTime = DateTime.UtcNow - TimeSpan.FromSeconds(deleteTimeInSeconds);
            }

            var cases = _caseRepo.GetCasesWithoutEvents(startTime);
            _caseListControl.AddCases(cases);
            LoadedCasesFromDatabase?.Invoke(cases);
        }

        /// <summary>
        /// Order matters: the services are stored before anything uses them, and the stored cases
        /// are shown before the network sign-in. The result only reports whether the server sign-in
        /// succeeded; on failure a retry timer is already running.
        /// </summary>
        public async Task<bool> OnSignedIn(DeviceService deviceService, AttachmentManager attachmentManager)
        {
            _deviceService = deviceService;
            _attachmentManager = attachmentManager;
            DisplayCasesFromDatabase(_authService.LoggedInStandardOrParentAccount.User.Username);
            await StartAutoDeleteTimers();
            return await SignIntoCaseService();
        }

        public Action CaseServiceConnected { get; set; }
        public Action CaseServiceReconnected { get; set; }
        /// <summary>
        /// The retry timer is stopped first so that it does not tick again while this attempt is
        /// running; it is restarted only if the attempt fails. The status is set to connecting
        /// (null) first and to connected only after the case download and the SignalR connect have
        /// finished.
        /// </summary>
        private async Task<bool> SignIntoCaseService()
        {
            _caseServiceReconnectionTimer?.Stop();
            UpdateServerStatusBasedOnCaseService(null);
            if (await AuthenticateWithServer())
            {
                await DownloadCasesOrEventsAsync();
                await ConnectToSignalrServer();
                UpdateServerStatusBasedOnCaseService(true);
                CaseServiceConnected?.Invoke();
                return true;
            }
            StartCaseServiceReconnectionTimer();
            return false;
        }
        private void StartCaseServiceReconnectionTimer()
        {
            // The timer is created once and reused. Each tick calls SignIntoCaseService, which
            // stops the timer again, so every failed attempt schedules exactly one more try 10
            // seconds later.
            if (_caseServiceReconnectionTimer == null)
            {
                _caseServiceReconnectionTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(10)
                };
                _caseServiceReconnectionTimer.Tick +=
                    async (sender, args) => await SignIntoCaseService();
            }

            _caseServiceReconnectionTimer.Start();
        }

        /// <summary>
        /// The reconnection flag is cleared so that a late SignalrConnected does not raise
        /// CaseServiceReconnected after sign-out. DisplayCasesFromDatabase("") both clears the list
        /// and blocks further downloads, before the proxy session and the SignalR connection are
        /// torn down.
        /// </summary>
        public async Task OnSignedOut()
        {
            _caseServiceReconnectionTimer?.Stop();
            _signalrReconnectionTimer?.Stop();
            _isSignalrReconnecting = false;
            StopAutoDeleteTimers();
            DisplayCasesFromDatabase("");
            _caseServiceProxy.UnAuthenticate();
            _caseListControl.SetTemplateMenu(new List<TemplateViewModel>());

            await _notificationService.DisconnectFromSignalr();
        }

        /// <summary>
        /// Returns false with no error status when no standard or parent account is signed in. A
        /// stored access token takes precedence over the password. Only a failed password attempt
        /// calls OnErrorAuthenticating from here.
        /// </summary>
        private async Task<bool> AuthenticateWithServer()
        {
            if (!_authService.IsStandardOrParentAccountLoggedIn)
            {
                return false;
            }
            // If we have an access token, token-authenticate; otherwise password-authenticate (standard user)
            if (!string.IsNullOrEmpty(_authService.LoggedInStandardOrParentAccount.User.AccessToken))
            {
                return await _caseServiceProxy.AuthenticateWithToken(
                    _authService.LoggedInStandardOrParentAccount.User.Username,
                    _authService.LoggedInStandardOrParentAccount.User.AccessToken);
            }
            if (!await _caseServiceProxy.AuthenticateAsync(
                    _authService.LoggedInStandardOrParentAccount.User.Username,
                    _authService.LoggedInStandardOrParentAccount.User.Password))
            {
                OnErrorAuthenticating();
                return false;
            }
            return true;
        }

        private void OnErrorAuthenticating()
        {
            // Shows Error immediately, then records the case service as disconnected, so the
            // combined status stays Error whatever the SignalR flag holds.
            _caseListControl.UpdateServerStatus(ServerStatus.Error);
            UpdateServerStatusBasedOnCaseService(false);
        }

        /// <summary>
        /// Config templates come first, and setting templates are appended only when the workflow
        /// setting enables them. The combined list replaces the whole template menu.
        /// </summary>
        public async Task DownloadAndUpdateTemplateMenu(IEnumerable<TemplateInfo> configTemplates, bool force)
        {
            List<TemplateViewModel> templates = await LoadConfigTemplates(configTemplates, force);
            if (Globals.Settings.Workflow.EnableSettingTemplates)
            {
                templates.AddRange(await LoadSettingTemplates());
            }
             _caseListControl.SetTemplateMenu(templates);
        }

        /// <summary>
        /// Failures are only logged. The SignalR status flag is changed by the
        /// NotificationService's connect and disconnect events, not here.
        /// </summary>
        private async Task ConnectToSignalrServer()
        {
            try
            {
                if (_authService.IsStandardOrParentAccountLoggedIn)
                {
                    await _notificationService.ConnectToSignalrAsync(Globals.Settings.Messenger.GetWorkflowServiceUrl(),
                        _authService.LoggedInStandardOrParentAccount.Device.Id);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error connecting to SignalR!");
            }
        }

        private void UpdateServerStatusBasedOnCaseService(bool? connected)
        {
            _isCaseServiceConnected = connected;
            UpdateServerStatus();
        }

        private void UpdateServerStatusBasedOnSignalR(bool? connected)
        {
            _isSignalrConnected = connected;
            UpdateServerStatus();
        }

        /// <summary>
        /// Worked cases: case service true with SignalR null shows Connecting; true with false
        /// shows Error; both true shows Connected only while an account is signed in, otherwise
        /// Connecting. Any false flag wins over a null one.
        /// </summary>
        private void UpdateServerStatus()
        {
            if (_isCaseServiceConnected == true && _isSignalrConnected == true && _authService.IsStandardOrParentAccountLoggedIn)
            {
                _caseListControl.UpdateServerStatus(ServerStatus.Connected);
            }
            else if (_isCaseServiceConnected == false || _isSignalrConnected == false)
            {
                _caseListControl.UpdateServerStatus(ServerStatus.Error);
            }
            else
            {
                _caseListControl.UpdateServerStatus(ServerStatus.Connecting);
            }
        }

        private void SignalrConnected()
        {
            UpdateServerStatusBasedOnSignalR(true);
            // A reconnect that follows a disconnect raises CaseServiceReconnected once, and then
            // the flag is cleared.
            if (_isSignalrReconnecting)
            {
                CaseServiceReconnected?.Invoke();
            }
            _isSignalrReconnecting = false;
        }

        private void SignalrDisconnected()
        {
            // The timer is created once with a 10-second interval and reused for later
            // disconnects.
            _isSignalrReconnecting = true;
            if (_signalrReconnectionTimer == null)
            {
                _signalrReconnectionTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(10)
                };
                _signalrReconnectionTimer.Tick += OnSignalrReconnectionTimerTick;
            }

            _signalrReconnectionTimer.Start();
        }

        /// <summary>
        /// The status shows connecting while the attempt runs, and the timer is stopped so that
        /// only one attempt happens at a time. If no account is signed in or the device id is 0,
        /// the method returns with the timer left stopped.
        /// </summary>
        private async void OnSignalrReconnectionTimerTick(object sender, EventArgs args)
        {
            UpdateServerStatusBasedOnSignalR(null);
            _signalrReconnectionTimer.Stop();

            if (!_authService.IsStandardOrParentAccountLoggedIn)
            {
                return;
            }

            int deviceId = _authService.LoggedInStandardOrParentAccount.Device.Id;
            if (deviceId == 0)
            {
                return;
            }

            try
            {
                await _notificationService.ConnectToSignalrAsync(Globals.Settings.Messenger.GetWorkflowServiceUrl(), deviceId);
                // After reconnecting, the full case download catches up on changes missed while
                // disconnected; that method logs its own errors, so the catch below mainly handles
                // connect failures, which restart the 10-second timer.
                await DownloadCasesOrEventsAsync();
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error re-connecting to SignalR!");
                UpdateServerStatusBasedOnSignalR(false);
                _signalrReconnectionTimer.Start();
            }
        }

        private async void OnReceivedPubNubMessage(CaseChangedMessage caseChangedMessage)
        {
            if (caseChangedMessage == null)
            {
                return;
            }

            var caseInfo = new CaseInfo
            {
                CaseId = caseChangedMessage.CaseId,
                TemplateGuid = caseChangedMessage.TemplateGuid,
                TemplateRevision = caseChangedMessage.TemplateRevision,
                // When downloading cases from server, some events may get missed, so using MaxValue to force checking
                //  to make sure all events will be downloaded and added
                EventCount = int.MaxValue
            };
            // Because EventCount is int.MaxValue, DownloadCaseOrEventsAsync always finds fewer
            // local events than this count for an existing case, so it always asks the server for
            // newer events.
            await OnReceivedPushNotification(caseInfo);
        }

        /// <summary>
        /// Waits at most 30 seconds for the shared semaphore; on timeout the notification is logged
        /// and dropped. The semaphore is released in finally only on the path that acquired it, and
        /// download exceptions are logged rather than propagated to the async void callers.
        /// </summary>
        private async Task OnReceivedPushNotification(CaseInfo caseInfo)
        {
            _logger.Info($"Received push notification for case (server id: {caseInfo?.CaseId})");
            
            if (!await _downloadingCaseSemaphore.WaitAsync(TimeSpan.FromSeconds(30)))
            {
                _logger.Error($"Timed out acquiring downloadingCaseSemaphore!");
                return;
            }

            _logger.Info("Acquired downloadingCaseSemaphore");
            try
            {
                await DownloadCaseOrEventsAsync(caseInfo);
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error downloading case #{caseInfo?.CaseId}");
            }
            finally
            {
                _logger.Info("Released downloadingCaseSemaphore");
                _downloadingCaseSemaphore.Release();
            }
        }

        private async void OnReceivedSignalrNotification(WindowsNotification notification)
        {
            if (notification == null)
            {
                return;
            }
            var caseInfo = new CaseInfo
            {
                CaseId = notification.CaseId,
                TemplateGuid = notification.TemplateGuid,
                TemplateRevision = notification.TemplateRevision,
                // When downloading cases from server, some events may get missed, so using MaxValue to force checking
                //  to make sure all events will be downloaded and added
                EventCount = int.MaxValue
            };
            // Same conversion as the PubNub handler: only the case id and the template guid and
            // revision are taken from the notification.
            await OnReceivedPushNotification(caseInfo);
        }

        public Case GetCaseWithoutEvents(int caseId, bool usingServerId = false)
        {
            return _caseRepo.GetCaseWithoutEvents(caseId, usingServerId);
        }

        public Case GetCaseWithEvents(int caseId)
        {
            return _caseRepo.GetCaseWithEvents(caseId);
        }

        /// <summary>
        /// The flag is reset after the try/catch, so a failed download does not block later ones.
        /// With MaxCaseToDownloadAge = 3600, only cases from the last hour are requested; with 0 or
        /// less no start time is sent.
        /// </summary>
        public async Task DownloadCasesOrEventsAsync(bool checkForMissedEvents = false)
        {
            if (_isDownloadingCases)
            {
                return;
            }
            _isDownloadingCases = true;

            DateTime? startTime = null;
            if (_serverSettingsService.MaxCaseToDownloadAge > 0)
            {
                int maxCaseToDownloadAgeInSeconds = _serverSettingsService.MaxCaseToDownloadAge;
                startTime = DateTime.UtcNow - TimeSpan.FromSeconds(maxCaseToDownloadAgeInSeconds);
            }

            try
            {
                await DownloadCasesOrEventsAsync(startTime, checkForMissedEvents);
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error downloading cases");
            }

            _isDownloadingCases = false;
        }

        /// <summary>
        /// Fetches the case summaries for this device. A null result ends the pass, including the
        /// local-unclosed step. Each summary is handled in turn, awaiting each one.
        /// </summary>
        private async Task DownloadCasesOrEventsAsync(DateTime? startTime, bool checkForMissedEvents = false)
        {
            var caseInfos = await _caseServiceProxy.DownloadCaseInfosAsync(_authService.LoggedInStandardOrParentAccount.Device.Id, true, startTime);
            if (caseInfos == null)
            {
                return;
            }

            foreach (CaseInfo caseInfo in caseInfos)
            {
                await DownloadCaseOrEventsAsync(caseInfo, checkForMissedEvents);
            }

            await DownloadCaseEventsForLocalOldUnclosedCases(startTime, caseInfos);
        }

        /// <summary>
        /// Runs only when a download window exists. If the delete window is shorter, the start
        /// moves later: with a 7-day download age and a 1-day delete time, only cases from the last
        /// day are checked, since older ones are due for deletion.
        /// </summary>
        private async Task DownloadCaseEventsForLocalOldUnclosedCases(DateTime? startTime, List<CaseInfo> caseInfos)
        {
            if (!startTime.HasValue)
            {
                return;
            }

            if (_serverSettingsService.DeleteSentCasesTime > 0)
            {
                int deleteTimeInSeconds = _serverSettingsService.DeleteSentCasesTime;
                DateTime startTimeForDelete = DateTime.UtcNow - TimeSpan.FromSeconds(deleteTimeInSeconds);
                if (startTime.Value < startTimeForDelete)
                {
                    startTime = startTimeForDelete;
                }
            }

            var localOldUnclosedCaseIds = _caseRepo.GetLocalOldUnclosedCaseIds(startTime.Value);
            foreach (var caseId in localOldUnclosedCaseIds)
            {
                // The ids returned by the repo are compared with the server CaseIds, and
                // DownloadCaseEventsAsync treats them as server ids. The call passes no local
                // count and uses silent mode, so the missed events raise no audible notifications.
                if (caseInfos.All(ci => ci.CaseId != caseId))
                {
                    // The downloadedCases have the event counts that we currently have locally,
                    //  so we will download only events that weren't in the server batch.
                    await DownloadCaseEventsAsync(caseId, null, false, true);
                }
            }
        }

        /// <summary>
        /// Refreshes one-time link guests on an open case window (by server case id).
        /// </summary>
        public async Task RefreshOneTimeLinkGuestsForOpenCaseAsync(int serverCaseId)
        {
            // Looks up the open window by server case id; if the case is not open, nothing is
            // downloaded.
            if (serverCaseId <= 0) return;

            var caseWindow = _caseListControl.GetCaseWindowByCaseId(serverCaseId, isServerCaseId: true);
            if (caseWindow == null) return;

            await RefreshOneTimeLinkGuestsAsync(serverCaseId, caseWindow);
        }

        /// <summary>
        /// Refreshes one-time link guests using an already-resolved case window.
        /// </summary>
        public async Task RefreshOneTimeLinkGuestsForOpenCaseAsync(int serverCaseId, CaseWindow caseWindow)
        {
            // Same as the overload above, for callers that already hold the window; it does
            // nothing for a non-positive id or a null window.
            if (serverCaseId <= 0 || caseWindow == null) return;
            await RefreshOneTimeLinkGuestsAsync(serverCaseId, caseWindow);
        }

        /// <summary>
        /// Downloads the latest one-time link guests from the server and updates the UI.
        /// </summary>
        private async Task RefreshOneTimeLinkGuestsAsync(int serverCaseId, CaseWindow caseWindow)
        {
            // The whole case DTO is downloaded only to read its guest list. Invoke blocks until
            // the UI thread has applied it. A null list becomes an empty one, so the team control
            // never reads null. Errors are logged and not rethrown.
            try
            {
                var caseDto = await _caseServiceProxy.DownloadCaseAsync(serverCaseId);
                if (caseDto == null) return;

                _uiDispatcher.Invoke(() =>
                {
                    var teamControl = caseWindow.TemplateControl;
                    if (teamControl?.Case == null) return;

                    teamControl.Case.OneTimeLinkGuests = caseDto.OneTimeLinkGuests ?? new List<OneTimeLinkGuest>();
                    var teamControlView = teamControl.GetTeamControl();
                    teamControlView?.UpdateOneTimeLinkGuests();
                });
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error refreshing OTL guests for case (server id: {serverCaseId})");
            }
        }

        /// <summary>
        /// Three gates run in order: no signed-in user, a case deleted locally, and then whether
        /// the case is new. The deleted-locally check comes before the exists check so that a case
        /// the user removed is never downloaded again by a sync.
        /// </summary>
        private async Task DownloadCaseOrEventsAsync(CaseInfo caseInfo, bool checkForMissedEvents = false)
        {
            if (string.IsNullOrEmpty(_caseRepo.LoggedInUsername))
            {
                _logger.Info($"Not dowloading case (server id: {caseInfo.CaseId}), because LoggedInUsername is null or empty");
                return;
            }
            
            _logger.Debug($"Checking if case (server id: {caseInfo.CaseId}) was deleted locally");
            if (_caseRepo.CaseWasDeletedLocally(caseInfo.CaseId))
            {
                _logger.Info($"Not dowloading case (server id: {caseInfo.CaseId}), because it was deleted locally");
                return;
            }

            _logger.Debug($"Checking if case (server id: {caseInfo.CaseId}) exists");
            if (!_caseRepo.CaseExists(caseInfo.CaseId))
            {
                _logger.Debug($"Downloading case (server id: {caseInfo.CaseId}) because it does not exist");
                await DownloadCaseAsync(caseInfo);
            }
            else
            {
                // Handle the case that server has a newer version of the case than we currently have
                int localEventCount = _caseRepo.GetCaseEventCount(caseInfo.CaseId);
                if (localEventCount < caseInfo.EventCount)
                {
                    _logger.Debug($"Downloading new events for case (server id : {caseInfo.CaseId})");
                    await DownloadCaseEventsAsync(caseInfo.CaseId, localEventCount, checkForMissedEvents);
                }
                // Also refresh one-time link guest list (Quick Shares) even if no new events
                await RefreshOneTimeLinkGuestsForOpenCaseAsync(caseInfo.CaseId);
            }

            _logger.Debug($"Finished downloading case or case events for case (server id: {caseInfo.CaseId})");
        }

        /// <summary>
        /// The template has to be stored locally before the case can reference it. A template id of
        /// 0 means it could not be found or downloaded, and the case is then skipped. The case is
        /// added to the repo before the UI and cache are updated.
        /// </summary>
        private async Task<bool> DownloadCaseAsync(CaseInfo caseInfo)
        {
            _logger.Debug($"Ensuring template for case (server id: {caseInfo.CaseId}) exists");
            int templateId = await EnsureTemplateExistsAsync(caseInfo.TemplateGuid, caseInfo.TemplateRevision);
            if (templateId == 0)
            {
                return false;
            }

            var @case = await DownloadCaseAsync(caseInfo.CaseId, templateId);
            if (@case == null)
            {
                return false;
            }

            _logger.Info($"Adding downloaded case to repo (ClientId = {@case.ClientId}; ServerId = {@case.ServerId}; Sequence #{@case.SequenceNumber})");
            CaseRepo.AddCase(@case);

            ProcessDownloadedCase(@case);

            return true;
        }

        /// <summary>
        /// Order: the card is added or updated first, then notification events are handled (a muted
        /// case stays silent), then the cache, and finally the DownloadedCase subscribers.
        /// EnsureCaseDownloadedAsync also uses this method.
        /// </summary>
        public void ProcessDownloadedCase(Case @case)
        {
            _logger.Debug($"Adding or updating downloaded case #{@case.SequenceNumber} (server id: {@case.ServerId}) to list control");
            _caseListControl.AddOrUpdateCase(@case, false);
            _logger.Debug($"Handling downloaded notification events for case #{@case.SequenceNumber} (server id: {@case.ServerId}) to list control");
            HandleDownloadedNotificationEvents(@case.Events, @case.IsMuted);
            _logger.Debug($"Invoking handlers for downloaded case #{@case.SequenceNumber} (server id: {@case.ServerId}) to list control");
            _cacheService.UpdateValues(@case, @case.Events);
            DownloadedCase?.Invoke(@case);
        }

        /// <summary>
        /// Returns the mapped entity with attachments and header fields filled in, but not yet
        /// saved; the caller adds it to the repo.
        /// </summary>
        private async Task<Case> DownloadCaseAsync(int caseId, int templateId)
        {
            var caseDto = await _caseServiceProxy.DownloadCaseAsync(caseId);
            if (caseDto == null)
            {
                return null;
            }

            var caseEntity = BuildCaseEntityFromDto(caseDto, templateId);
            await FinalizeDownloadedCaseAsync(caseEntity);
            return caseEntity;
        }

        /// <summary>
        /// Creator display fields become empty strings when no device service or no matching device
        /// is available. Direction is Outgoing only when this device created the case. Every event
        /// is marked uploaded because it came from the server.
        /// </summary>
        private Case BuildCaseEntityFromDto(Service.Dtos.Case caseDto, int templateId)
        {
            var device = _deviceService?.GetDeviceById(caseDto.CreatedByDeviceId);
            var caseEntity = _mapper.Map<Case>(caseDto);
            caseEntity.TemplateId = templateId;
            caseEntity.CreatedByDisplayName = device?.Alias ?? "";
            caseEntity.CreatedByFacilityName = device?.Facility.Name ?? "";
            caseEntity.CreatedByOrganizationName = device?.OrganizationName ?? "";
            caseEntity.Direction = caseDto.CreatedByDeviceId == _authService.LoggedInStandardOrParentAccount.Device.Id ? CaseDirection.Outgoing : CaseDirection.Incoming;
            caseEntity.LocalOwnerUsername = _authService.LoggedInStandardOrParentAccount.User.Username;
            // LastUpdatedTime starts at the creation time and is then moved forward by
            // UpdateCaseHeaderPropertiesBasedOnEvents to the newest event time.
            caseEntity.LastUpdatedTime = caseEntity.CreatedTime;
            caseEntity.IsUploaded = true;
            caseEntity.Events.ForEach(e => e.IsUploaded = true);

            caseEntity.NamePattern = CaseNamePattern.ExtractTextFromTemplateJson(
                CaseRepo.GetTemplate(templateId)?.Content.Json);

            return caseEntity;
        }

        /// <summary>
        /// Attachments are downloaded first so that their events carry a LocalPath before the case
        /// is stored. The header pass sets SkipNameUpdate to true and clears it whenever an event
        /// recalculates the name, so the pattern is evaluated here only when no event already did
        /// it. HasUnopenedEvents highlights the new card.
        /// </summary>
        private async Task FinalizeDownloadedCaseAsync(Case caseEntity)
        {
            await DownloadAttachments(caseEntity.Events);
            UpdateCaseHeaderPropertiesBasedOnEvents(caseEntity, caseEntity.Events);

            if (!string.IsNullOrEmpty(caseEntity.NamePattern) && caseEntity.SkipNameUpdate)
            {
                caseEntity.Name = new CaseNamePattern(caseEntity, caseEntity.Events).GetValue();
            }

            caseEntity.HasUnopenedEvents = true;
        }

        public bool CaseExists(int caseId)
        {
            return _caseRepo.CaseExists(caseId);
        }

        /// <summary>
        /// Ensures a case is present locally by downloading it on demand. Returns true if the
        /// case is (or becomes) available to open, false otherwise.
        ///
        /// Used by flows like tracking cards that need to open cases directly without waiting
        /// for the next case list sync. This checks for a deleted-locally marker; tracking-card
        /// opening is explicit, so it will not silently resurrect a case the user intentionally
        /// deleted locally.
        /// </summary>
        public async Task<bool> EnsureCaseDownloadedAsync(int caseId)
        {
            if (string.IsNullOrEmpty(_caseRepo.LoggedInUsername))
            {
                return false;
            }
            if (_caseRepo.CaseWasDeletedLocally(caseId))
            {
                return false;
            }
            if (_caseRepo.CaseExists(caseId))
            {
                return true;
            }

            // Unlike the sync path there is no CaseInfo here, so the DTO is fetched first to learn
            // the template guid and revision. This path does not take _downloadingCaseSemaphore,
            // hence the repeated existence checks below.
            var caseDto = await _caseServiceProxy.DownloadCaseAsync(caseId);
            if (caseDto == null)
            {
                return false;
            }

            int templateId = await EnsureTemplateExistsAsync(caseDto.TemplateGuid, caseDto.TemplateRevision);
            if (templateId == 0)
            {
                return false;
            }

            // Re-check before writing in case another download path inserted it while we were
            // waiting on template download.
            if (_caseRepo.CaseExists(caseId))
            {
                return true;
            }

            var caseEntity = BuildCaseEntityFromDto(caseDto, templateId);
            await FinalizeDownloadedCaseAsync(caseEntity);

            // Re-check immediately before insert; if another path inserted while we were
            // awaiting attachment/template work, don't re-run expensive or intrusive
            // downstream processing for the same case.
            if (_caseRepo.CaseExists(caseId))
            {
                return true;
            }

            _logger.Info($"Adding tracking-card-triggered case to repo (ClientId = {caseEntity.ClientId}; ServerId = {caseEntity.ServerId}; Sequence #{caseEntity.SequenceNumber})");
            CaseRepo.AddCase(caseEntity);

            ProcessDownloadedCase(caseEntity);

            return true;
        }

        public void SetHasUnopenedEvents(int caseId, bool hasUnopenedEvents)
        {
            _caseRepo.SetHasUnopenedEvents(caseId, hasUnopenedEvents);
        }

        /// <summary>
        /// Loading and deletion share one context. Attachment paths are collected before the
        /// delete, while the events are still loaded, and the files are removed only if the
        /// database delete succeeded. DeletedCase goes through the UI dispatcher because the
        /// auto-delete timers call this method from inside Task.Run.
        /// </summary>
        public async Task<bool> DeleteCaseAsync(int caseId)
        {
            using (var context = new CaseDbContext())
            {
                var @case = await _caseRepo.GetCaseWithEventsAsync(context, caseId);
                if (@case == null)
                {
                    return false;
                }

                var attachmentsToDelete = @case.GetAttachmentUploadedEvents().Where(attachmentEvent => attachmentEvent.LocalPath != null).Select(attachmentEvent => new Attachment(attachmentEvent.LocalPath)).ToList();

                if (await _caseRepo.DeleteCaseAsync(context, @case))
                {
                    attachmentsToDelete.ForEach(a => _attachmentManager?.DeleteAttachment(a));

                    if (DeletedCase != null)
                        _uiDispatcher.Invoke(DeletedCase, @case);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Synchronous version of DeleteCaseAsync; here DeletedCase is raised on the caller's
        /// thread instead of through the UI dispatcher.
        /// </summary>
        public bool DeleteCase(int caseId)
        {
            using (var context = new CaseDbContext())
            {
                var @case = _caseRepo.GetCaseWithEvents(context, caseId);
                if (@case == null)
                {
                    return false;
                }

                var attachmentsToDelete = @case.GetAttachmentUploadedEvents().Where(attachmentEvent => attachmentEvent.LocalPath != null).Select(attachmentEvent => new Attachment(attachmentEvent.LocalPath)).ToList();

                if (_caseRepo.DeleteCase(context, @case))
                {
                    attachmentsToDelete.ForEach(a => _attachmentManager?.DeleteAttachment(a));
                    DeletedCase?.Invoke(@case);

                    return true;
                }
            }
            return false;
        }

        public async Task<bool> UploadCaseAsync(Case @case, CaseDbContext context)
        {
            try
            {
                // The template is loaded when missing because the name pattern below is read from
                // its JSON content.
                if (@case.Template == null)
                {
                    @case.Template = GetTemplate(@case.TemplateId);
                }

                var caseDto = _mapper.Map<Service.Dtos.Case>(@case);
                _logger.Info($"Uploading case (ClientId = {@case.ClientId})");
                var uploadCaseResponse = await _caseServiceProxy.UploadCaseAsync(caseDto);

                // A null Error also counts as failure, because a null Code is not equal to 0. On
                // failure the card is refreshed to show the case as it is, nothing is saved, and
                // false is returned.
                if (uploadCaseResponse == null || uploadCaseResponse.Error?.Code != 0)
                {
                    _caseListControl.AddOrUpdateCase(@case, false);
                    _logger.Error($"Error uploading case (client Id: {@case.ClientId}). {uploadCaseResponse?.Error}");
                    return false;
                }

                @case.IsUploaded = true;
                @case.ServerId = uploadCaseResponse.ServerCaseId;
                @case.SequenceNumber = uploadCaseResponse.SequenceNumber;
                // With a pattern present, an open window's ExpressionParser reads the live control
                // values and the case type; otherwise the name is built from the stored case
                // alone.
                @case.NamePattern = CaseNamePattern.ExtractTextFromTemplateJson(@case.Template?.Content?.Json);
                if (!string.IsNullOrEmpty(@case.NamePattern))
                {
                    var caseWindow = _caseListControl.GetCaseWindowByCaseId(@case.Id);
                    if (caseWindow != null)
                    {
                        var parsed = new ExpressionParser(@case.NamePattern, caseWindow?.TemplateControl.CaseType, caseWindow?.TemplateControl);
                        @case.Name = parsed.GetValue();
                    }
                    else
                    {
                        @case.Name = new CaseNamePattern(@case).GetValue();
                    }
                }
                // Event results are applied before SaveChanges so that the server ids, ItemOrder
                // and IsUploaded flags are stored in the same save as the case.
                HandleUploadedEvents(@case, @case.Events, uploadCaseResponse.EventResults);

                CaseRepo.SaveChanges(context);
                _caseListControl.AddOrUpdateCase(@case, false);
                _cacheService.UpdateValues(@case, @case.Events);
                UploadedCase?.Invoke(@case);

                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Exception uploading case (client Id: {@case.ClientId})");
                return false;
            }
        }

        /// <summary>
        /// Events are first marked from the server results, and the later handlers then see only
        /// the events actually accepted. Events without a matching result keep their current
        /// IsUploaded value.
        /// </summary>
        private void HandleUploadedEvents(Case @case, List<CaseEvent> events, List<UploadCaseEventResponse> eventResults)
        {
            UpdateEventsBasedOnUploadResponse(events, eventResults, @case.ServerId);

            var uploadedEvents = events.Where(e => e.IsUploaded).ToList();
            HandleUploadedNotificationEvents(uploadedEvents);
            HandleUploadAttachmentEvents(uploadedEvents);
            HandleUploadedTrackingEvents(uploadedEvents);
            UpdateCaseHeaderPropertiesBasedOnEvents(@case, uploadedEvents);
            HandleUploadedChatEvents(@case, uploadedEvents);
        }

        /// <summary>
        /// Results are matched to events by client event id. Results with no matching event are
        /// ignored, and a null result list changes nothing. A non-zero error code marks that event
        /// as not uploaded, so UploadCaseEventsAsync then returns false.
        /// </summary>
        private void UpdateEventsBasedOnUploadResponse(List<CaseEvent> events, List<UploadCaseEventResponse> eventResults, int? serverCaseId = null)
        {
            if (eventResults == null)
            {
                return;
            }

            foreach (var eventResult in eventResults)
            {
                var caseEvent = events.FirstOrDefault(e => e.ClientId == eventResult.ClientEventId);
                if (caseEvent != null)
                {
                    if (eventResult.Error.Code == 0)
                    {
                        caseEvent.IsUploaded = true;
                        caseEvent.ServerId = eventResult.ServerEventId;
                        caseEvent.AddedTime = eventResult.AddedTime;
                        caseEvent.ItemOrder = eventResult.ItemOrder;
                        if (serverCaseId.HasValue)
                        {
                            caseEvent.ServerCaseId = serverCaseId.Value;
                        }
                    }
                    else
                    {
                        caseEvent.IsUploaded = false;
                    }
                }
            }
        }

        /// <summary>
        /// All uploaded notification events go to the acknowledge service, but only
        /// AcknowledgeTimeout ones are passed on for sound or vibration handling.
        /// </summary>
        private void HandleUploadedNotificationEvents(List<CaseEvent> events)
        {
            var notificationEvents = events?.Where(e => e.TypeId == EventTypeId.Notification).Cast<NotificationEvent>().ToList();
            _acknowledgeService.OnUploadedNotificationEvents(notificationEvents);
            HandleAudibleNotificationEvents(notificationEvents?.Where(e => e.SubTypeId == EventSubTypeId.AcknowledgeTimeout).ToList());
        }

        private void HandleUploadAttachmentEvents(List<CaseEvent> events)
        {
            foreach (var caseEvent in events)
            {
                // For an added attachment the server event id becomes the file id on both the
                // attachment and the event before the file itself is sent.
                if (caseEvent.TypeId == EventTypeId.Attachment && caseEvent.SubTypeId == EventSubTypeId.Add)
                {
                    var attachmentEvent = (AttachmentEvent)caseEvent;
                    if (attachmentEvent.Attachment != null)
                    {
                        attachmentEvent.Attachment.FileId = attachmentEvent.ServerId;
                        attachmentEvent.FileId = attachmentEvent.ServerId;
                    }
                    UploadAttachment(attachmentEvent);
                }
            }
        }

        /// <summary>
        /// Raised per uploaded tracking event, and per uploaded custom removal whose name contains
        /// "EmsInboundEvent".
        /// </summary>
        public Action<TrackingEvent> UploadedTrackingEvent { get; set; }
        public Action<CaseEvent> DeletedTrackingEvent { get; set; }

        private void HandleUploadedTrackingEvents(List<CaseEvent> events)
        {
            foreach (var caseEvent in events)
            {
                if (caseEvent.TypeId == EventTypeId.Tracking)
                {
                    UploadedTrackingEvent?.Invoke(caseEvent as TrackingEvent);
                }
                else if (caseEvent.TypeId == EventTypeId.Custom && caseEvent.SubTypeId == EventSubTypeId.Remove && ((CustomEvent)caseEvent).Name.Contains("EmsInboundEvent"))  // Don't need .FullName
                {
                    DeletedTrackingEvent?.Invoke(caseEvent);
                }
            }
        }

        /// <summary>
        /// Chat updates reach only a case that is open in a window; otherwise nothing is done here.
        /// </summary>
        private void HandleUploadedChatEvents(Case @case, List<CaseEvent> events)
        {
            var caseWindow = _caseListControl.GetCaseWindowByCaseId(@case.Id);
            if (caseWindow != null && caseWindow.TemplateControl != null)
            {
                foreach (var caseEvent in events)
                {
                    if (caseEvent.TypeId == EventTypeId.Chat)
                    {
                        caseWindow.TemplateControl.GetTeamControl()?.UpdateChatEvent(caseEvent);
                    }
                }
            }
        }
        /// <summary>
        /// Events are applied in list order, so the last status or priority event wins, and
        /// LastUpdatedTime ends at the newest event time. SkipNameUpdate stays true unless an event
        /// recalculated the name. CaseStatusChanged and CasePriorityChanged fire once per matching
        /// event. The header is refreshed at the end, even when no event matched.
        /// </summary>
        private void UpdateCaseHeaderPropertiesBasedOnEvents(Case @case, List<CaseEvent> eventsToHandle, bool isDownloadingCaseEvents = false)
        {
            @case.SkipNameUpdate = true;
            foreach (CaseEvent caseEvent in eventsToHandle)
            {
                if (caseEvent.CreatedTime > @case.LastUpdatedTime)
                {
                    @case.LastUpdatedTime = caseEvent.CreatedTime;
                }

                if (caseEvent.TypeId == EventTypeId.CaseStatus)
                {
                    @case.StatusId = ((CaseStatusEvent)caseEvent).CaseStatusId;
                    CaseStatusChanged?.Invoke(@case);
                }
                else if (caseEvent.TypeId == EventTypeId.Attachment)
                {
                    if (caseEvent.SubTypeId == EventSubTypeId.Add)
                    {
                        // Add and Remove subtypes adjust the stored count; for example, 2 adds and
                        // 1 remove raise the count by 1.
                        @case.AttachmentCount++;
                    }
                    else if (caseEvent.SubTypeId == EventSubTypeId.Remove)
                    {
                        @case.AttachmentCount--;
                    }
                }
                else if (caseEvent.TypeId == EventTypeId.FieldValue)
                {
                    if (caseEvent.SubTypeId == EventSubTypeId.Set || caseEvent.SubTypeId == EventSubTypeId.Add)
                    {
                        var fieldValueEvent = (FieldValueEvent)caseEvent;

                        if (caseEvent.SubTypeId == EventSubTypeId.Set && fieldValueEvent.FieldName == "Priority")
                        {
                            // The value is lower-cased before matching, so "Med" and "MEDIUM" both
                            // map to Medium; a missing or unrecognised value sets Undefined.
                            var priority = fieldValueEvent.FieldValues.FirstOrDefault()?.DecryptedFieldValue?.ToLower();
                            switch (priority)
                            {
                                case "low":
                                    @case.Priority = Database.Entities.Priority.Low;
                                    break;
                                case "med":
                                case "medium":
                                    @case.Priority = Database.Entities.Priority.Medium;
                                    break;
                                case "high":
                                    @case.Priority = Database.Entities.Priority.High;
                                    break;
                                default:
                                    @case.Priority = Database.Entities.Priority.Undefined;
                                    break;
                            }
                            CasePriorityChanged?.Invoke(@case);
                        }
                        // Need to check for events that update the template variables and user text input fields, assuming these are
                        //  the only fields used in the name pattern. This will not include other field controls, such as ProQASearch and Transport
                        if (UpdateCaseNameBasedOnEvents(@case, fieldValueEvent.FieldName, isDownloadingCaseEvents))
                        {
                            @case.SkipNameUpdate = false;
                        }
                    }
                }
                else if (caseEvent.TypeId == EventTypeId.Custom)
                {
                    CustomEvent customEvent = (CustomEvent)caseEvent;
                    // Add and Remove of "EmsArrivedEvent" raise EmsArrivedEvent with true and
                    // false respectively.
                    if (customEvent.Name == "EmsArrivedEvent")
                    {
                        if (customEvent.SubTypeId == EventSubTypeId.Add)
                        {
                            EmsArrivedEvent?.Invoke(@case, true);
                        }
                        else if (customEvent.SubTypeId == EventSubTypeId.Remove)
                        {
                            EmsArrivedEvent?.Invoke(@case, false);
                        }
                    }

                    // Each field a custom event sets or adds is checked against the name pattern
                    // in the same way as a field value.
                    if (caseEvent.SubTypeId == EventSubTypeId.Set || (caseEvent.SubTypeId == EventSubTypeId.Add && customEvent.Fields != null))
                    {
                        foreach (var customEventField in customEvent.Fields)
                        {
                            if (UpdateCaseNameBasedOnEvents(@case, customEventField.FieldName, isDownloadingCaseEvents))
                            {
                                @case.SkipNameUpdate = false;
                            }
                        }
                    }
                }
                else if (caseEvent.TypeId == EventTypeId.CaseType)
                {
                    if (caseEvent.SubTypeId == EventSubTypeId.Set)
                    {
                        // The open window's case type is updated before the name is recalculated,
                        // so ExpressionParser sees the new type.
                        var caseTypeEvent = (CaseTypeEvent)caseEvent;
                        @case.Type = caseTypeEvent.CaseType;

                        var caseWindow = _caseListControl.GetCaseWindowByCaseId(@case.Id);
                        if (caseWindow != null && caseWindow.TemplateControl != null)
                        {
                            caseWindow.TemplateControl.CaseType = caseTypeEvent.CaseType;
                        }

                        if (string.IsNullOrEmpty(@case.NamePattern) || @case.NamePattern.Contains("CaseType"))
                        {
                            // Template either does not use any variables or at least refers to CaseType.
                            // Need to set CaseType now to get correct name, because UpdateValues will not update the case name
                            //  when it encounters the next case property.
                            if (!string.IsNullOrEmpty(@case.NamePattern))
                            {
                                UpdateCaseNameBasedOnEvents(@case, "CaseType", isDownloadingCaseEvents);
                            }

                            @case.SkipNameUpdate = false;
                        }
                    }
                }
            }

            UpdateCaseHeader(@case);
        }

        /// <summary>
        /// Returns true only when the field is used in the case name pattern, and the caller then
        /// clears SkipNameUpdate. An open window takes the name from its live controls and has its
        /// title refreshed; a closed case builds the name from its events.
        /// </summary>
        private bool UpdateCaseNameBasedOnEvents(Case @case, string fieldName, bool isDownloadingCaseEvents)
        {
            // If the field is part or the template, set the name accordingly.
            //  When downloading a case, we only want to update the case window name of the field is part of the name pattern,
            //  not to update the new case name for every event. It means that in the end of downloading case events, the new name
            //  will be set based on updated expression values.
            if (ExpressionParserBase.IsFieldUsedInCaseNamePattern(fieldName, @case.NamePattern))
            {
                CaseWindow caseWindow = _caseListControl.GetCaseWindowByCaseId(@case.Id);
                if (caseWindow != null)
                {
                    var parsed = new ExpressionParser(@case.NamePattern, caseWindow?.TemplateControl.CaseType, caseWindow?.TemplateControl);
                    @case.Name = parsed.GetValue();
                    // Make sure the open window title displays the new name (failed upload or downloaded events)
                    _caseListControl.UpdateOpenedCaseWindow(@case.Id, CaseNamePattern.GetDisplayCaseName(@case));
                }
                else
                {
                    // No need to check for null on "CaseEvent"s because it'll just create an empty list anyway.
                    var events = @case.Events;
                    // During an event download the case entity was loaded without events, so the
                    // stored events are read back from the repo by local id.
                    if (isDownloadingCaseEvents || events == null || events.Count == 0)
                    {
                        // Happens when the case isn't open on downloaded event.
                        events = _caseRepo.GetCaseWithEvents(@case.Id)?.Events;
                    }
                    @case.Name = new CaseNamePattern(@case, events).GetValue();
                }

                return true;
            }

            return false;
        }

        public void UpdateCaseHeader(Case @case)
        {
            _caseListControl.UpdateCaseHeader(@case);
        }

        public void UpdateCaseViewModel(Case @case)
        {
            _caseListControl.UpdateCaseViewModel(@case);
        }

        public async Task CancelNotificationReminders(Case @case)
        {
            // Cases that were never uploaded have no positive server id, so there is nothing to
            // cancel on the server.
            if (@case?.ServerId > 0)
            {
                await _caseServiceProxy.CancelNotificationReminders(@case.ServerId);
            }
        }

        public Action<Case, List<CaseEvent>> UploadedEvents { get; set; }

        public TrackingEvent GetTrackingEventWithCase(int eventServerId)
        {
            return CaseRepo.GetTrackingEventWithCase(eventServerId);
        }

        /// <summary>
        /// An empty list succeeds without calling the server. On an exception the events keep their
        /// previous IsUploaded values, and the cache and subscribers still receive whatever is
        /// marked uploaded. SaveChanges is not called here. The method returns true only if every
        /// event ended up uploaded.
        /// </summary>
        public async Task<bool> UploadCaseEventsAsync(Case caseWithoutEvents, List<CaseEvent> events)
        {
            if (events.Count == 0)
            {
                return true;
            }

            var eventDtos = _mapper.Map<List<Service.Dtos.CaseEvent>>(events);
            try
            {
                var eventResults = await _caseServiceProxy.UploadCaseEventsAsync(eventDtos);
                HandleUploadedEvents(caseWithoutEvents, events, eventResults);
            }
            catch (Exception)
            {
                _logger.Error($"Can't upload case events for id {caseWithoutEvents.Id}");
            }

            var uploadedEvents = events.Where(e => e.IsUploaded).ToList();
            _cacheService.UpdateValues(caseWithoutEvents, uploadedEvents);
            UploadedEvents?.Invoke(caseWithoutEvents, uploadedEvents);

            return events.All(e => e.IsUploaded);
        }

        /// <summary>
        /// Two modes. The incremental mode fetches everything after the last stored server event
        /// id. The full-sync mode compares the server's id list with the local id set and fetches
        /// only the missing events. With fullSyncDownload false, caseId is the server id and is
        /// converted to a local id before storing.
        /// </summary>
        private async Task<bool> DownloadCaseEventsAsync(int caseId, int? localEventCount = null, bool fullSyncDownload = false, bool isSilentDownload = false)
        {
            List<CaseEvent> eventEntities = new List<CaseEvent>();

            if (fullSyncDownload)
            {
                List<int> serverEventIds = await _caseServiceProxy.GetEventsIdsAsync(caseId);
                HashSet<int> localEventsHash = _caseRepo.GetCaseEventIdsByCaseId(caseId);

                IEnumerable<int> missingEventIds = serverEventIds.Where(e => !localEventsHash.Contains(e));

                if (missingEventIds.Any())
                {
                    var downloadCaseEventsResult = await _caseServiceProxy.DownloadEventsAsync(caseId, missingEventIds);

                    if (downloadCaseEventsResult == null || downloadCaseEventsResult.CaseEvents == null)
                    {
                        return false;
                    }

                    eventEntities = _mapper.Map<List<CaseEvent>>(downloadCaseEventsResult.CaseEvents);
                }
                else
                {
                    // In full sync, nothing missing means the case is already complete.
                    return true;
                }
            }
            else
            {
                int lastServerEventId = _caseRepo.GetCaseLastServerEventId(caseId);
                // Example: with a last stored server event id of 40, the request starts at id 41.
                var downloadCaseEventsResult = await _caseServiceProxy.DownloadEventsAsync(caseId, lastServerEventId + 1);
                if (downloadCaseEventsResult == null || downloadCaseEventsResult.CaseEvents == null)
                {
                    return false;
                }

                eventEntities = _mapper.Map<List<CaseEvent>>(downloadCaseEventsResult.CaseEvents);

                // Example: 12 local plus 2 downloaded against a server total of 15 means an event
                // was missed, so the method calls itself once in full-sync mode. That mode never
                // recurses, so there is at most one retry.
                if (localEventCount.HasValue && localEventCount.Value + eventEntities.Count != downloadCaseEventsResult.TotalEventCount)
                {
                    _logger.Warn($"DownloadCaseEvents: Not all events present locally. Local events count: {localEventCount} " +
                        $"Downloaded count: {eventEntities.Count} " +
                        $"Total Server Count: {downloadCaseEventsResult.TotalEventCount}");
                    return await DownloadCaseEventsAsync(caseId, localEventCount, true, isSilentDownload);
                }
            }

            if (eventEntities.Count > 0)
            {
                // The events are bound to the local case id and marked uploaded, because they came
                // from the server.
                int localCaseId = _caseRepo.ServerToLocalCaseId(caseId);
                using (var context = new CaseDbContext())
                {
                    foreach (var caseEvent in eventEntities)
                    {
                        caseEvent.CaseId = localCaseId;
                        caseEvent.IsUploaded = true;
                    }

                    if (!CaseRepo.AddEventEntities(context, eventEntities))
                    {
                        return false;
                    }

                    Case caseEntity = _caseRepo.GetCaseWithoutEvents(context, localCaseId);
                    if (caseEntity == null)
                    {
                        return false;
                    }

                    await DownloadAttachments(eventEntities);

                    // If opened we don't want to highlight the card
                    if (!_caseListControl.IsCaseWindowOpened(localCaseId))
                    {
                        caseEntity.HasUnopenedEvents = true;
                    }
                    _caseListControl.UpdateCase(caseEntity, eventEntities);
                    UpdateCaseHeaderPropertiesBasedOnEvents(caseEntity, eventEntities, true);

                    CaseRepo.SaveChanges(context);
                    // Silent downloads are treated as muted: acknowledgements are still processed,
                    // but no audible notification is raised.
                    HandleDownloadedNotificationEvents(eventEntities, caseEntity.IsMuted || isSilentDownload);
                    _cacheService.UpdateValues(caseEntity, eventEntities);
                    DownloadedEvents?.Invoke(caseEntity, eventEntities);
                }
            }

            return true;
        }

        public void SetChatEventIsRead(int chatEventId, bool isRead)
        {
            CaseRepo.SetChatEventIsRead(chatEventId, isRead);
        }

        public void SetNotificationEventIsOpened(int eventId, bool isOpened)
        {
            CaseRepo.SetNotificationEventIsOpened(eventId, isOpened);
        }

        public void SetUnopenedEventOpened(int caseId, string controlName)
        {
            CaseRepo.SetUnopenedEventIsOpened(caseId, controlName);
        }

        public void SetUnopenedEventIsOpenedByObjectId(int caseId, string objectId)
        {
            CaseRepo.SetUnopenedEventIsOpenedByObjectId(caseId, objectId);
        }

        public bool IsAnyUnopenedEvent(int caseId)
        {
            return CaseRepo.IsAnyUnopenedEvent(caseId);
        }

        public void SetControlNameToCaseEvent(int caseId, int eventId, string controlName)
        {
            CaseRepo.SetControlNameToCaseEvent(caseId, eventId, controlName);
        }

        public async Task<int> UpdateGroupCollapsedState(CaseEvent caseEvent)
        {
            return await CaseRepo.UpdateCollapsedGroupState(caseEvent);
        }

        public async Task<int> UpdateGroupCollapsedStateForEvent(CaseEvent caseEvent)
        {
            return await CaseRepo.UpdateCollapsedGroupStateForEvent(caseEvent);
        }

        /// <summary>
        /// Only attachment events with the Upload subtype are fetched, one after another. An empty
        /// returned path leaves that event without a LocalPath. Otherwise the file is moved into
        /// the attachment directory and the event records the encrypted path.
        /// </summary>
        private async Task DownloadAttachments(IEnumerable<CaseEvent> events)
        {
            var attachmentEvents = events?.Where(e => e.TypeId == EventTypeId.Attachment && e.SubTypeId == EventSubTypeId.Upload).Cast<AttachmentEvent>();
            if (attachmentEvents == null)
            {
                return;
            }
            foreach (var attachmentEvent in attachmentEvents)
            {
                var encryptedLocalPath = await _caseServiceProxy.DownloadAttachment(attachmentEvent.FileId, attachmentEvent.FileName);
                
                if (!string.IsNullOrEmpty(encryptedLocalPath))
                {
                    var attachment = new Attachment(encryptedLocalPath);
                    _attachmentManager?.MoveAttachmentToAttachmentDirectory(attachment);
                    attachmentEvent.LocalPath = attachment.EncryptedPath;
                }
            }
        }

        public bool UploadAttachment(AttachmentEvent addAttachmentEvent)
        {
            return _caseServiceProxy.UploadAttachment(addAttachmentEvent);
        }

        /// <summary>
        /// The acknowledge service receives every downloaded notification event, even for muted
        /// cases. Only the audible step is skipped or filtered.
        /// </summary>
        private void HandleDownloadedNotificationEvents(IEnumerable<CaseEvent> events, bool isCaseMuted)
        {
            var notificationEvents = events?.Where(e => e.TypeId == EventTypeId.Notification).Cast<NotificationEvent>().ToList();
            if (notificationEvents == null)
            {
                return;
            }
            _acknowledgeService.OnDownloadedNotificationEvents(notificationEvents);
            // If the case is muted or asked to be downloaded silently, then don't notify the user in any way
            if (isCaseMuted)
            {
                return;
            }

            // Don't want to display receive confirmation timeout notifications for cases created by current device
            notificationEvents.RemoveAll(n => n.SubTypeId == EventSubTypeId.AcknowledgeTimeout &&
                n.CreatedByDeviceId == _authService.LoggedInStandardOrParentAccount.Device.Id);

            // Don't want to display old audio notification events that display sounds/vibrates
            DateTime? startTime = null;
            if (_serverSettingsService.MaxCaseToDownloadAge > 0)
            {
                int maxCaseToDownloadAgeInSeconds = _serverSettingsService.MaxCaseToDownloadAge;
                startTime = DateTime.UtcNow - TimeSpan.FromSeconds(maxCaseToDownloadAgeInSeconds);
            }
            // Example: with MaxCaseToDownloadAge = 3600, a notification created two hours ago is
            // dropped, so catching up on old cases does not replay sounds.
            if (startTime.HasValue)
            {
                notificationEvents.RemoveAll(n => n.CreatedTime < startTime);
            }

            HandleAudibleNotificationEvents(notificationEvents);
        }

        /// <summary>
        /// Only notifications that have text and list this device among their destinations reach
        /// the case list control.
        /// </summary>
        private void HandleAudibleNotificationEvents(List<NotificationEvent> notificationEvents)
        {
            if (notificationEvents == null)
            {
                return;
            }

            foreach (NotificationEvent notificationEvent in notificationEvents)
            {
                if (!string.IsNullOrEmpty(notificationEvent.Text) &&
                    notificationEvent.Destinations.Any(nd => nd.DeviceId == _authService.LoggedInStandardOrParentAccount.Device.Id))
                {
                    _caseListControl.OnReceivedAudibleNotification(notificationEvent);
                }
            }
        }

        public Template GetTemplate(int templateId)
        {
            return CaseRepo.GetTemplate(templateId);
        }

        /// <summary>
        /// A positive local id is returned as is. Otherwise the template is downloaded, mapped and
        /// added. A failed download or add returns 0, which callers treat as "cannot store this
        /// case".
        /// </summary>
        private async Task<int> EnsureTemplateExistsAsync(string guid, int revision)
        {
            int templateId = CaseRepo.GetTemplateId(guid, revision);
            if (templateId > 0)
            {
                return templateId;
            }

            var templateDto = await _caseServiceProxy.DownloadTemplateAsync(guid, revision);
            if (templateDto == null)
            {
                return 0;
            }

            var template = _mapper.Map<Database.Entities.Template>(templateDto);
            if (CaseRepo.AddTemplate(template))
            {
                return template.Id;
            }
            return 0;
        }

        /// <summary>
        /// Each entry is copied into a new TemplateInfo with four fields. The projection is lazy
        /// and runs inside LoadOrDownloadTemplates' loop.
        /// </summary>
        private async Task<List<TemplateViewModel>> LoadConfigTemplates(IEnumerable<TemplateInfo> configTemplates, bool force)
        {
            var templateInfos = configTemplates.Select(ct => new TemplateInfo
            {
                Guid = ct.Guid,
                Revision = ct.Revision,
                StartArguments = ct.StartArguments,
                DisplayName = ct.DisplayName,
            });
            
            return await LoadOrDownloadTemplates(templateInfos, force);
        }

        /// <summary>
        /// Only server templates whose guid is listed in the settings are kept, with the highest
        /// revision per guid: revisions 2, 5 and 3 of one guid yield 5. A null server response
        /// becomes an empty list downstream.
        /// </summary>
        private async Task<List<TemplateViewModel>> LoadSettingTemplates()
        {
            var serverTemplateInfos = (await _caseServiceProxy.GetTemplateInfosAsync())?
                .Where(t => Globals.Settings.Workflow.TemplateGuids.Contains(t.Guid))
                .GroupBy(t => t.Guid, (key, g) => g.OrderByDescending(gt => gt.Revision).First());
            return await LoadOrDownloadTemplates(serverTemplateInfos);
        }

        /// <summary>
        /// Templates that cannot be loaded or downloaded are left out. The rest keep their input
        /// order and take StartArguments and DisplayName from the info.
        /// </summary>
        private async Task<List<TemplateViewModel>> LoadOrDownloadTemplates(IEnumerable<TemplateInfo> templateInfos, bool force = false)
        {
            List<TemplateViewModel> loadedTemplates = new List<TemplateViewModel>();

            if (templateInfos == null)
            {
                return loadedTemplates;
            }

            foreach (TemplateInfo templateInfo in templateInfos)
            {
                var template = await LoadOrDownloadTemplate(templateInfo, force);
                if (template != null)
                {
                    loadedTemplates.Add(new TemplateViewModel(template)
                    {
                        StartArguments = templateInfo.StartArguments,
                        DisplayName = templateInfo.DisplayName,
                    });
                }
            }

            return loadedTemplates;
        }

        private async Task<Template> LoadOrDownloadTemplate(TemplateInfo templateInfo, bool force)
        {
            var templateLoadedFromDatabase = CaseRepo.GetTemplate(templateInfo.Guid, templateInfo.Revision);

            // Without force the stored copy is used and the server is not contacted.
            if (templateLoadedFromDatabase != null && !force)
            {
                return templateLoadedFromDatabase;
            }

            var downloadTemplate = await _caseServiceProxy.DownloadTemplateAsync(templateInfo.Guid, templateInfo.Revision);
            if (downloadTemplate == null)
            {
                return null;
            }

            var template = _mapper.Map<Template>(downloadTemplate);
            // A forced refresh keeps the stored template's id, content id and content entity id on
            // the downloaded copy before it is added. If that download fails, null is returned
            // even when a stored copy exists.
            if (force && templateLoadedFromDatabase != null)
            {
                template.Id = templateLoadedFromDatabase.Id;
                template.ContentId = templateLoadedFromDatabase.ContentId;
                template.Content.Id = templateLoadedFromDatabase.Content.Id;
            }
            CaseRepo.AddTemplate(template);
            return template;
        }

        /// <summary>
        /// With no revision given, the latest revision stored locally is used; a template not
        /// stored locally opens no window and returns null.
        /// </summary>
        public CaseWindow ShowCaseWindow(string templateGuid, int? templateRevision = null, string startArguments = null)
        {
            if (templateRevision == null)
            {
                templateRevision = CaseRepo.GetLatestTemplateRevision(templateGuid);
            }

            if (templateRevision != null)
            {
                return _caseListControl?.ShowCaseWindow(templateGuid, templateRevision.Value, startArguments);
            }
            return null;
        }

        /// <summary>
        /// Sends one status and applies every status the server returns to the local case,
        /// converting server ids to local ids. If a case is missing, false is returned after
        /// earlier statuses were already saved. The card is muted only when the save succeeds.
        /// </summary>
        public async Task<bool> UploadCaseMuteStatusesAsync(int deviceId, int caseId, bool isMuted)
        {
            try
            {
                var muteStatuses = new List<CaseMuteStatusRequest>
                {
                    new CaseMuteStatusRequest { DeviceId = deviceId, CaseId = caseId, IsMuted = isMuted }
                };
                var response = await _caseServiceProxy.UploadCaseMuteStatusesAsync(muteStatuses);
                if (response == null || response.Error?.Code != 0)
                {
                    _logger.Error($"Error uploading case mute status. {response?.Error}");
                    return false;
                }

                using (var context = new CaseDbContext())
                {
                    foreach (var muteStatus in response.MuteStatuses)
                    {
                        int localCaseId = _caseRepo.ServerToLocalCaseId(muteStatus.CaseId);
                        Case caseEntity = _caseRepo.GetCaseWithoutEvents(context, localCaseId);
                        if (caseEntity == null)
                        {
                            return false;
                        }

                        caseEntity.IsMuted = muteStatus.IsMuted;

                        if (CaseRepo.SaveChanges(context))
                        {
                            _caseListControl.MuteCase(caseEntity, caseEntity.IsMuted);
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Exception uploading case mute statuses");
                return false;
            }
        }

        public async Task<OneTimeLinkResponse> CreateOneTimeLinkAsync(int caseId)
        {
            return await _caseServiceProxy.CreateOneTimeLinkAsync(caseId);
        }

        public async Task<OneTimeLinkResponse> RevokeOneTimeLinkAsync(int caseId)
        {
            return await _caseServiceProxy.DeleteOneTimeLinkAsync(caseId);
        }

        public async Task<OneTimeLinkZoomStartResult> StartOneTimeLinkZoomAsync(int caseId)
        {
            return await _caseServiceProxy.StartOneTimeLinkZoomAsync(caseId);
        }

        public async Task<OneTimeLinkZoomEndResult> EndOneTimeLinkZoomAsync(int caseId)
        {
            return await _caseServiceProxy.EndOneTimeLinkZoomAsync(caseId);
        }

        public async Task<CaseViewStatusResponse> SetCaseViewStatus(int caseId, int deviceId, bool hasViewedLatest = true)
        {
            return await _caseServiceProxy.SetCaseViewStatus(caseId, deviceId, hasViewedLatest);
        }

        public async Task<List<CaseViewStatus>> GetCaseViewStatuses(int caseId)
        {
            return await _caseServiceProxy.GetCaseViewStatuses(caseId);
        }

        /// <summary>
        /// Only a response with error code 0 is applied; a null response or a null error is
        /// ignored.
        /// </summary>
        private void ReceivedViewStatuses(CaseViewStatusResponse viewStatusResponse)
        {
            if (viewStatusResponse?.Error?.Code == 0)
            {
                _caseListControl.UpdateCaseViewStatuses(viewStatusResponse.CaseId, viewStatusResponse.ViewStatuses);
            }
        }

        public async Task<List<DeviceStatus>> GetDeviceAlertsStatus(List<int> deviceIds = null)
        {
            // With no list given, the request covers this device only, or device id 0 when nobody
            // is signed in.
            if (deviceIds == null)
            {
                deviceIds = new List<int> { _authService?.LoggedInStandardOrParentAccount?.Device?.Id ?? 0 };
            }
            return await _caseServiceProxy.GetDeviceAlertsStatus(deviceIds);
        }

        public async Task<List<DeviceStatus>> SetDeviceAlertsStatus(bool areAlertsEnabled, int deviceId = 0,
            DateTime? nextAlertStatusChange = null, bool untilNextSchedule = false)
        {
            // A device id of 0 means the signed-in device.
            if (deviceId == 0)
            {
                deviceId = _authService.LoggedInStandardOrParentAccount.Device.Id;
            }
            return await _caseServiceProxy.SetDeviceAlertsStatus(deviceId, areAlertsEnabled, nextAlertStatusChange, untilNextSchedule);
        }

        public bool OpenCard(int caseId, string nameOfControlToScrollTo = "")
        {
            var caseWindow = _caseListControl.OpenCase(caseId, OpenCaseReason.DashboardCard, nameOfControlToScrollTo);
            return caseWindow != null;
        }

        /// <summary>
        /// Both thresholds are logged in friendly units. Each timer is created once and started
        /// only if its threshold is positive, so a threshold of 0 leaves that cleanup off. Sign-out
        /// stops both timers.
        /// </summary>
        private async Task StartAutoDeleteTimers()
        {
            var sentFriendlyTime = _serverSettingsService.DeleteSentCasesTime.SecondsToFriendlyUnit();
            var unsentFriendlyTime = _serverSettingsService.DeleteUnsentCasesTime.SecondsToFriendlyUnit();
            _logger.Info(
                "StartAutoDeleteTimers for Cases: " +
                $"DeleteSentCasesTime: {sentFriendlyTime.quantity} {sentFriendlyTime.unit.UnitToName()} " +
                $"DeleteUnsentCasesTime: {unsentFriendlyTime.quantity} {unsentFriendlyTime.unit.UnitToName()}");

            if (_serverSettingsService.DeleteSentCasesTime > 0)
            {
                if (_autoDeleteTimer == null)
                {
                    _autoDeleteTimer = new DispatcherTimer
                    {
                        Interval = TimeSpan.FromSeconds(AUTO_DELETE_TIMER_INTERVAL_IN_SECONDS)
                    };
                    _autoDeleteTimer.Tick +=
                        async (sender, args) => await AutoDeleteOldCasesAsync();
                }

                _autoDeleteTimer.Start();
            }

            if (_serverSettingsService.DeleteUnsentCasesTime > 0)
            {
                if (_autoDeleteUnsentTimer == null)
                {
                    _autoDeleteUnsentTimer = new DispatcherTimer
                    {
                        Interval = TimeSpan.FromSeconds(AUTO_DELETE_UNSENT_TIMER_INTERVAL_IN_SECONDS)
                    };
                    _autoDeleteUnsentTimer.Tick +=
                        async (sender, args) => await DeleteUnsentCasesAsync();
                }
                _autoDeleteUnsentTimer.Start();
            }
        }

        private void StopAutoDeleteTimers()
        {
            _autoDeleteTimer?.Stop();
            _autoDeleteUnsentTimer?.Stop();
        }

        /// <summary>
        /// Task.Run moves the repository query and the deletions off the UI thread. Cases with an
        /// error that are older than DeleteUnsentCasesTime are passed to DeleteIfNotOpened. Because
        /// the threshold is re-read on each tick, changing it to 0 makes later ticks do nothing.
        /// </summary>
        private async Task DeleteUnsentCasesAsync()
        {
            await Task.Run(async () =>
            {
                if (_serverSettingsService.DeleteUnsentCasesTime > 0)
                {
                    int deleteTimeInSeconds = _serverSettingsService.DeleteUnsentCasesTime;
                    DateTime deleteTime = DateTime.UtcNow - TimeSpan.FromSeconds(deleteTimeInSeconds);
                    foreach (var caseTuple in await _caseRepo.GetCasesWithErrorOlderThanAsync(deleteTime))
                    {
                        await DeleteIfNotOpened(caseTuple, _serverSettingsService.DeleteUnsentCasesTime);
                    }
                }
            });
        }

        /// <summary>
        /// Same as DeleteUnsentCasesAsync, but for cases older than DeleteSentCasesTime, selected
        /// by GetCasesOlderThanAsync.
        /// </summary>
        private async Task AutoDeleteOldCasesAsync()
        {
            await Task.Run(async () =>
            {
                if (_serverSettingsService.DeleteSentCasesTime > 0)
                {
                    int deleteTimeInSeconds = _serverSettingsService.DeleteSentCasesTime;
                    DateTime deleteTime = DateTime.UtcNow - TimeSpan.FromSeconds(deleteTimeInSeconds);
                    foreach (var caseTuple in await _caseRepo.GetCasesOlderThanAsync(deleteTime))
                    {
                        await DeleteIfNotOpened(caseTuple, _serverSettingsService.DeleteSentCasesTime);
                    }
                }
            });
        }

        /// <summary>
        /// A case that is open in a window is skipped and logged, and is tried again on a later
        /// tick. A failed delete is not logged. The threshold parameter is used only for the log
        /// text.
        /// </summary>
        private async Task DeleteIfNotOpened((
            int localId,
            int server_id,
            int sequenceNumber,
            DateTime createdTime,
            DateTime? addedTime) caseTuple,
            int deleteTimeInSeconds)
        {
            string addedTimeText = caseTuple.addedTime != null ? caseTuple.addedTime.ToString() : "null";
            var time = deleteTimeInSeconds.SecondsToFriendlyUnit();
            if (_caseListControl?.GetCaseWindowByCaseId(caseTuple.localId) != null)
            {
                _logger.Info($"Skipping deleting an old case (local id: {caseTuple.localId}, server id: {caseTuple.server_id}, sequence: #{caseTuple.sequenceNumber}," +
                    $" created time: {caseTuple.createdTime}, added time: {addedTimeText}), because it's opened in a window");
            }
            else if (await DeleteCaseAsync(caseTuple.localId))
            {
                _logger.Info($"Deleted case (local id: {caseTuple.localId}, server id: {caseTuple.server_id}, sequence: #{caseTuple.sequenceNumber}," +
                    $" created time: {caseTuple.createdTime}, added time: {addedTimeText}), because it was older than specified threshold of" +
                    $" {time.quantity} {time.unit.UnitToName()}");
            }
        }

        /// <summary>
        /// Only case forwarding is handled. The handler polls up to three times, one second apart,
        /// for the case list control. "{MOST_RECENT_CASE}" targets the last active case window; any
        /// other guid reuses the last window for that template or opens a new one from its latest
        /// stored revision.
        /// </summary>
        private async void ForwardingManager_OnParsedForwardingInfo(Info forwardingInfo)
        {
            if (forwardingInfo.ForwardingType != Info.ForwardingTypes.Case)
            {
                return;
            }

            // Wait for case list control to become available... but don't wait too long.
            for (int waitTimes = 0; _caseListControl == null && waitTimes < CASE_LIST_CONTROL_WAIT_TIMES; waitTimes++)
            {
                await Task.Delay(CASE_LIST_CONTROL_WAIT_MS);
            }

            if (_caseListControl == null)
            {
                _logger.Error($"_caseListControl was not initialized for Case Service in time.");
                return;
            }

            CaseWindow caseWindow;
            if (forwardingInfo.CaseTemplateGuid == "{MOST_RECENT_CASE}")
            {
                caseWindow = _caseListControl.GetLastActiveCaseWindow();
            }
            else
            {
                caseWindow = _caseListControl.GetLastCaseWindowByTemplateGuid(forwardingInfo.CaseTemplateGuid);
                if (caseWindow == null)
                {
                    caseWindow = ShowCaseWindow(forwardingInfo.CaseTemplateGuid);
                }
            }

            if (caseWindow == null)
            {
                return;
            }

            // Without a file to forward, the handler only finds or opens the window.
            if (!string.IsNullOrEmpty(forwardingInfo.FileToForward))
            {
                AttachmentControl attachmentControl = caseWindow.TemplateControl?.GetAttachmentControl();
                if (attachmentControl == null)
                {
                    return;
                }

                // The forwarded file is handed to the attachment window together with its
                // delete-when-done flag, and the case window scrolls to the attachment control.
                _attachmentManager?.ShowAttachmentWindow(attachmentControl, null, new List<string> { forwardingInfo.FileToForward }, forwardingInfo.DeleteWhenDone);

                caseWindow.ScrollIntoView(attachmentControl.Name);

                // ensure it's the foremost window

                if (caseWindow.Owner?.WindowState == WindowState.Minimized)
                {
                    caseWindow.Owner.WindowState = WindowState.Normal;
                }

                caseWindow.Owner?.Activate();

                if (caseWindow.WindowState == WindowState.Minimized)
                {
                    caseWindow.WindowState = WindowState.Normal;
                }

                caseWindow.Activate();

                // Setting Topmost to true and straight back to false brings the window to the
                // front without leaving it always on top.
                caseWindow.Topmost = true;
                caseWindow.Topmost = false;
            }
        }
    }
}
