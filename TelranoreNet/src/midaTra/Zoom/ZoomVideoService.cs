/*
 * Connects the app to Zoom through the _ixvoFen object once an account is logged in and PubNub is
 * up, then creates, starts, joins, leaves and rejects meetings and passes device and audio
 * requests through. Each public ...Async method checks the connected flag and then queues its work
 * onto one background thread through a BlockingCollection, so queued work runs one item at a time
 * in the order it was added. Invitations, rejections and busy replies travel as PubNub messages.
 * Incoming messages update the shared _zoomMeetingInfo and reach the UI through CallStatusChanged
 * on the dispatcher. Polly policies retry connecting forever, starting a call twice more, and
 * hang-up-then-join five more times, while a meeting id kept in application settings is ended on
 * the server and cleared.
 */
using VelnoTor;
using Telranor.eNet.midaTra.History;
using Telranor.eNet.Messenger;
using NLog;
using Polly;
using Polly.Retry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static Telranor.eNet.AudioSettings;
using MidatraZoomToken = VelnoTor.Zoom.ZoomToken;
using MidatraZoomCallee = VelnoTor.Zoom.ZoomCallee;
using MidatraZoomMeeting = VelnoTor.Zoom.ZoomMeeting;
using Telranor.eNet.Authorization;
using Telranor.eNet.Common;
using PubNubSdk;
using PubNubSdk.Messages;
using DALVOBEX;

namespace Telranor.eNet.midaTra.Zoom
{
    /// <summary>
    /// Events from _ixvoFen arrive on whatever thread raises them. CallStatusChanged and
    /// MeetingEnded are always marshalled through _uiDispatcher, while StatusChanged, UserJoined,
    /// UserLeft and the forwarded device callbacks run on the raising thread.
    /// </summary>
    public class ZoomVideoService: IZoomVideoService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set on login from the auth service's standard-or-parent account, not from the event
        /// argument. It is null until then, and IsVideoAccountEnabled treats null as disabled.
        /// Message senders and join or start calls dereference it for the device id, alias and
        /// name.
        /// </summary>
        private Account _account;
        private readonly AuthService _authService;
        private readonly IMidatraService _midatraService;
        private readonly IxvoFen _ixvoFen;
        private readonly IPubNubService _pubNubService;
        /// <summary>
        /// Sent as the Sound field of start and join invitations built for the non-legacy protocol.
        /// Legacy messages carry no sound.
        /// </summary>
        private const string MIDATRA_IOS_NOTIFICATION_SOUND = "alertmidatra";
        private const int DEFAULT_ZOOM_MEETING_TRANSITION_DELAY_IN_SEC = 3;
        private const int MAX_ZOOM_MEETING_TRANSITION_RETRY_COUNT = 5;
        /// <summary>
        /// Age limit for UpdateZoomTokens. For example, a token received 25 hours ago has TotalDays
        /// of about 1.04, which exceeds 1, so a new one is requested. With no token yet the
        /// received time is DateTime.MinValue, so the age is huge and a refresh is requested.
        /// </summary>
        private readonly int ZOOM_USER_TOKEN_EXPIRES_IN_DAYS = 1;
        /// <summary>
        /// Set only when a meeting is created, and cleared when an incoming meeting is joined.
        /// OnMeetingStarted reads it to decide whom to invite or dial, so a joined meeting sends no
        /// invitations.
        /// </summary>
        private List<MidatraZoomCallee> _callees;

        /// <summary>
        /// Started after authentication begins. If the LoggedIn status has not set _isConnected by
        /// the tick, the tick starts a new retry loop.
        /// </summary>
        private readonly ITimer _reconnectionTimer = new Telranor.eNet.Common.Timer();
        /// <summary>
        /// One instance for the whole service lifetime, shared by outgoing and incoming paths. It
        /// is also the argument of every CallStatusChanged raise, so handlers see whatever state it
        /// holds when the dispatcher runs them.
        /// </summary>
        private readonly ZoomMeetingInfo _zoomMeetingInfo = new ZoomMeetingInfo();
        /// <summary>
        /// Meeting number used in start invitations and in log lines. It is set on meeting creation
        /// or by AddToZoomMeeting, and cleared when a meeting ends.
        /// </summary>
        private string _meetingId;
        private DateTime _zoomTokensReceivedTime;
        private bool _isPubNubServiceConnected = false;
        private bool _isVideoCallRejectedWhileDialingOut = false;
        /// <summary>
        /// True between OnMeetingStarted and OnMeetingEnded. A start message received while it is
        /// true is reported as a request during a call rather than as a new incoming call.
        /// </summary>
        private bool _isActiveZoomMeeting = false;
        /// <summary>
        /// Set true only by the LoggedIn status in OnStatusChanged and false by Disconnect. Every
        /// queued operation and the reconnection tick gate on it.
        /// </summary>
        private bool _isConnected;
        /// <summary>
        /// Set before a local leave, and reset by starting, joining and OnMeetingDisconnecting. It
        /// decides whether a disconnect is reported as ended locally or remotely.
        /// </summary>
        private bool _isHangupRequestedLocally;
        /// <summary>
        /// Tracks the app login and is cleared before the logout disconnect, so logging out does
        /// not raise the Disconnected status.
        /// </summary>
        private bool _isGdAccountLoggedIn;

        private readonly AsyncPolicy _connectionPolicy;
        private readonly AsyncPolicy _startVideoCallPolicy;
        private readonly Policy<bool> _hangupAndJoinVideoCallPolicy;
        /// <summary>
        /// Recreated on each hang-up-and-join so LeaveZoomMeetingAsync can cancel the current retry
        /// loop. It is only cancelled while _ixvoFen.IsHangingUpAndAnswering is set.
        /// </summary>
        private CancellationTokenSource _hangupAndJoinVideoCallPolicyCancellationToken;

        /// <summary>
        /// Seconds between connection retries. The same number is passed to the reconnection
        /// timer's StartTimer.
        /// </summary>
        private const int RECONNECTION_INTERVAL = 5;
        /// <summary>
        /// Always raised through _uiDispatcher.BeginInvoke, so handlers run on the UI thread after
        /// the raising method has moved on, except where CreateAndStartZoomMeeting awaits the
        /// operation.
        /// </summary>
        public Action<ZoomVideoCallStatus, ZoomMeetingInfo> CallStatusChanged { get; set; }
        public Action<ZoomVideoStatus> StatusChanged { get; set; }
        public Action<LoadDevicesCompletedArgs> LoadDevicesCompleted { get; set; }
        public Action<Mode> SetAudioModeCompleted { get; set; }
        public Action<int> GetSpeakerVolumeCompleted { get; set; }
        public Action<int> GetMicLevelCompleted { get; set; }
        public Action<int> SetSpeakerVolumeCompleted { get; set; }
        public Action<int> SetMicLevelCompleted { get; set; }
        public Action<bool> MuteSpeakerCompleted { get; set; }
        public Action<bool> MuteMicCompleted { get; set; }
        public Action ReleasedDevices { get; set; }
        public Action<VideoRecordingType> RecordingVideo { get; set; }
        public Action<ICustomizedVideoContainerDotNet> VideoContainerDestroyed { get; set; }
        public Action<VideoStatus> LocalUserVideoStatusChanged { get; set; }
        public Action SwitchLocalCameraCompleted { get; set; }
        public Action<bool> SpeakerDeviceExist { get; set; }
        public Action<bool> MicrophoneDeviceExist { get; set; }

        /// <summary>
        /// Every read writes a debug log line, so hot paths that read it repeatedly log repeatedly.
        /// </summary>
        private bool IsConnectedZoomServer
        {
            get
            {
                _logger.Debug($"Is{(_isConnected ? "" : " not")} connected to Zoom");
                return _isConnected;
            }
        }

        /// <summary>
        /// Captured from Application.Current in the constructor, so the service must be built while
        /// a WPF Application exists.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher _uiDispatcher;
        /// <summary>
        /// Work queue drained by TaskPump. The shown code does not call CompleteAdding on it, so
        /// the pump thread waits for work for the life of the process.
        /// </summary>
        private BlockingCollection<Action> _ixvoFenTaskQue;
        private Thread _ixvoFenTaskThread;

        /// <summary>
        /// Order matters: the pump thread starts before any work can be queued, handlers are wired
        /// before Initialize so no early _ixvoFen event is missed, and policies exist before any
        /// login or PubNub event can start a connection. authService and pubNubService may be null,
        /// but midatraService is used without a check.
        /// </summary>
        public ZoomVideoService(AuthService authService,  IMidatraService midatraService, IPubNubService pubNubService)
        {
            _authService = authService;
            _midatraService = midatraService;
            _ixvoFen = new IxvoFen();
            _pubNubService = pubNubService;
            _uiDispatcher = Application.Current.Dispatcher;
            _ixvoFenTaskQue = new BlockingCollection<Action>();
            _ixvoFenTaskThread = new Thread(TaskPump);
            // A background thread does not keep the process alive when the UI closes.
            _ixvoFenTaskThread.IsBackground = true;
            _ixvoFenTaskThread.Name = "ZoomVideoServiceThread";
            _ixvoFenTaskThread.Start();

            _ixvoFen.MeetingDisconnecting += OnMeetingDisconnecting;
            _ixvoFen.MeetingEnded += OnMeetingEnded;
            _ixvoFen.SdkEndMeeting += OnSdkEndMeeting;
            _ixvoFen.MeetingStarted += OnMeetingStarted;
            _ixvoFen.UserJoined += OnUserJoined;
            _ixvoFen.UserLeft += OnUserLeft;
            _ixvoFen.StatusChanged += OnStatusChanged;
            // Each forwarding lambda reads the public property at event time, so handlers assigned
            // after construction still receive the callbacks.
            _ixvoFen.LoadDevicesCompleted += (LoadDevicesCompletedArgs args) => LoadDevicesCompleted?.Invoke(args);
            _ixvoFen.SetAudioModeCompleted += (Mode mode) => SetAudioModeCompleted?.Invoke(mode);
            _ixvoFen.GetSpeakerVolumeCompleted += (int speakerVolume) => GetSpeakerVolumeCompleted?.Invoke(speakerVolume);
            _ixvoFen.GetMicLevelCompleted += (int micLevel) => GetMicLevelCompleted?.Invoke(micLevel);
            _ixvoFen.SetSpeakerVolumeCompleted += (int volume) => SetSpeakerVolumeCompleted?.Invoke(volume);
            _ixvoFen.SetMicLevelCompleted += (int micLevel) => SetMicLevelCompleted?.Invoke(micLevel);
            _ixvoFen.MuteSpeakerCompleted += (bool mute) => MuteSpeakerCompleted?.Invoke(mute);
            _ixvoFen.MuteMicCompleted += (bool mute) => MuteMicCompleted?.Invoke(mute);
            _ixvoFen.OnReleasedDevices += () => ReleasedDevices?.Invoke();
            _ixvoFen.OnRecordingVideo += (VideoRecordingType type) => RecordingVideo?.Invoke(type);
            _ixvoFen.OnVideoContainerDestroyed += (ICustomizedVideoContainerDotNet container) => VideoContainerDestroyed?.Invoke(container);
            _ixvoFen.OnLocalUserVideoStatusChanged += (VideoStatus status) => LocalUserVideoStatusChanged?.Invoke(status);
            _ixvoFen.SwitchLocalCameraCompleted += () => SwitchLocalCameraCompleted?.Invoke();
            _ixvoFen.SpeakerDeviceExist += (bool exist) => SpeakerDeviceExist?.Invoke(exist);
            _ixvoFen.MicrophoneDeviceExist += (bool exist) => MicrophoneDeviceExist?.Invoke(exist);
            if (_authService != null)
            {
                _authService.AccountLoggedIn += OnAccountLoggedIn;
                _authService.AccountLoggedOut += OnAccountLoggedOut;
            }
            if (_pubNubService != null)
            {
                _pubNubService.ReceivedZoomMessage += OnReceivedPubNubMessage;
                _pubNubService.Connected += OnPubNubConnected;
            }

            // Retries Connect every 5 seconds for as long as it throws. Connect throws at each
            // failed step, so the loop ends only when it returns true after authentication has
            // started.
            _connectionPolicy = Policy
                    .Handle<Exception>()
                    .WaitAndRetryForeverAsync(
                        retryCount => TimeSpan.FromSeconds(RECONNECTION_INTERVAL),
                        (ex, retryCount, timeSpan, context) =>
                        {
                            _logger.Error(ex, $"Retry #{retryCount} for {context.OperationKey}, after waiting {timeSpan} seconds");
                        }
                    );

            // One try plus two retries, three seconds apart. It is run with
            // ExecuteAndCaptureAsync, so a final failure becomes an outcome instead of an
            // exception.
            _startVideoCallPolicy = Policy
                .Handle<Exception>()
                .WaitAndRetryAsync(
                    2,
                    retryCount => TimeSpan.FromSeconds(3),
                    (ex, timeSpan, retryCount, context) =>
                    {
                        _logger.Error(ex, $"Retry #{retryCount} for {context.OperationKey}, after waiting {timeSpan} seconds");
                    }
                );

            // Synchronous policy that retries when HangupAndJoin returns false or throws, up to
            // five more times, three seconds apart. That gives at most six attempts over about
            // fifteen seconds of waiting.
            _hangupAndJoinVideoCallPolicy = Policy
                .HandleResult<bool>(r => r == false)
                .Or<Exception>()
                .WaitAndRetry(
                    5,
                    retryCount => TimeSpan.FromSeconds(3),
                    (response, timeSpan, retryCount, context) =>
                    {
                        // response.Exception is null when the retry was caused by a false result
                        // rather than an exception.
                        _logger.Error(response.Exception, $"Retry #{retryCount} for {context.OperationKey}, after waiting {timeSpan} seconds");
                    }
                );

            _reconnectionTimer.Tick += ReconnectionTimerTick;

            // Called last so all handlers and policies are in place. The setting chooses between
            // the customized and standard Zoom modes, which also gates the volume and mic-level
            // queries.
            _ixvoFen.Initialize(Globals.Settings.Video.UseCustomizedZoom);
        }

        /// <summary>
        /// Runs on the dedicated thread, taking queued actions one at a time in insertion order. A
        /// task that throws is logged and skipped, so the pump keeps running. A task that blocks,
        /// such as a join waiting on the server, holds up every task queued after it.
        /// </summary>
        private void TaskPump()
        {
            foreach (Action task in _ixvoFenTaskQue.GetConsumingEnumerable())
            {
                _logger.Trace("ZoomVideoService task pump executing: " + task.Method.Name);
                try
                {
                    task();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "ZoomVideoService task pump task failed: " + task.Method.Name);
                }
            }
        }

        /// <summary>
        /// Child logins only record the logged-in flag and the account. For other logins, the
        /// service connects when video is enabled and PubNub is already up; otherwise
        /// OnPubNubConnected starts the connection later. When video is disabled, it tears down any
        /// existing session.
        /// </summary>
        private void OnAccountLoggedIn(Account account)
        {
            _account = _authService?.LoggedInStandardOrParentAccount;
            _isGdAccountLoggedIn = true;
            if (account.Device.LoginType == LoginType.Child)
            {
                return;
            }
            if (IsVideoAccountEnabled())
            {
                _logger.Info($"Live streaming is enabled for: {account?.User?.DisplayName}");
                if (_isPubNubServiceConnected)
                {
                    ConnectWithRetries();
                }
            }
            else
            {
                _logger.Info($"Live streaming is disabled for: {account?.User?.DisplayName}");
                Disconnect("live streaming disabled");
            }
        }

        /// <summary>
        /// The flag is cleared before Disconnect, so no Disconnected status reaches listeners on
        /// logout. The timer is stopped so a pending tick cannot start reconnecting.
        /// </summary>
        private void OnAccountLoggedOut(Account account)
        {
            _isGdAccountLoggedIn = false;
            if (account.Device.LoginType == LoginType.Child)
            {
                return;
            }
            _reconnectionTimer?.StopTimer();
            Disconnect($"{account.User.DisplayName} logged out");
        }

        /// <summary>
        /// Both the global setting and a stored account are required.
        /// </summary>
        private bool IsVideoAccountEnabled()
        {
            return Globals.Settings.Midatra.IsEnabled && _account != null;
        }

        private bool _isConnecting = false;
        /// <summary>
        /// The _isConnecting guard stops overlapping retry loops from login, timer ticks and PubNub
        /// events. Because the policy retries forever, the flag stays set until a Connect succeeds,
        /// and calls made meanwhile return at once. The timer is stopped first so a tick cannot
        /// start a second loop while this one runs.
        /// </summary>
        private async void ConnectWithRetries()
        {
            if (_isConnecting)
            {
                return;
            }
            _isConnecting = true;
            _reconnectionTimer.StopTimer();
            if (IsVideoAccountEnabled())
            {
                await _connectionPolicy.ExecuteAsync(context => Connect(), new Context("ConnectToZoom"));
            }
            _isConnecting = false;
        }

        /// <summary>
        /// Acts as a one-shot: the timer is stopped on every tick. If the LoggedIn status arrived
        /// within the interval, nothing more happens; otherwise the connection is attempted again
        /// from the start.
        /// </summary>
        private void ReconnectionTimerTick()
        {
            _logger.Info("Zoom reconnection timer tick. Stopping reconnection timer.");
            _reconnectionTimer.StopTimer();
            if (_isConnected)
            {
                _logger.Info("No need to restart reconnection timer because we are connected to Zoom");
                return;
            }
            _logger.Error($"Timed out connecting to Zoom. Retrying...");
            ConnectWithRetries();
        }

        /// <summary>
        /// Steps run in a fixed order: PubNub must be up, any old session is released, SDK
        /// credentials and access tokens are fetched, and authentication is started. Each failed
        /// step raises its own status and throws, so the policy retries after 5 seconds. Success
        /// only means authentication has begun. Connected is raised here, but _isConnected becomes
        /// true only when OnStatusChanged reports LoggedIn.
        /// </summary>
        private async Task<bool> Connect()
        {
            _logger.Info("Connecting to Zoom");
            StatusChanged?.Invoke(ZoomVideoStatus.Connecting);
            if (!_isPubNubServiceConnected)
            {
                StatusChanged?.Invoke(ZoomVideoStatus.DisconnectedFromPubNubService);
                throw new Exception("Cannot connect to Zoom due to failure to connect to PubNub server");
            }
            // release any pre-existing Zoom session
            Disconnect("releasing existing Zoom session before connecting");

            // A null result means no credentials; the step fails and the whole sequence is
            // retried.
            var sdkCredentials = await _midatraService.GetSdkCredentials();
            _logger.Debug($"Obtained Zoom SDK credentials");
            if (sdkCredentials == null)
            {
                StatusChanged?.Invoke(ZoomVideoStatus.CannotObtainSdkCredentials);
                throw new Exception("Cannot connect to Zoom due to failure to obtain Zoom SDK credentials from e-Bridge service");
            }

            if (await GetZoomAccessTokens() == null)
            {
                StatusChanged?.Invoke(ZoomVideoStatus.CannotObtainZoomAccessTokens);
                throw new Exception("Cannot connect to Zoom due to failure to obtain Zoom access tokens from e-Bridge service");
            }

            // Null Zoom credentials pass null key and secret straight to AuthenticateIxvoFen.
            if (await AuthenticateIxvoFen(sdkCredentials.Zoom?.SdkKey, sdkCredentials.Zoom?.SdkSecret))
            {
                _logger.Info("Starting reconnection timer while waiting for Zoom authentication callback.");
                StatusChanged?.Invoke(ZoomVideoStatus.Connected);
                _reconnectionTimer.StartTimer(RECONNECTION_INTERVAL);
            }
            else
            {
                StatusChanged?.Invoke(ZoomVideoStatus.CannotAuthorizeIxvoFen);
                throw new Exception("Cannot connect to Zoom due to failure to Authorize with Zoom SDK");
            }
            return true;
        }

        /// <summary>
        /// Disconnected is raised only when a connection existed and the app account is still
        /// logged in. For example, during logout _isGdAccountLoggedIn is already false, so nothing
        /// is raised. The flag is cleared and UnInitialize is called whether or not a connection
        /// existed.
        /// </summary>
        private void Disconnect(string reason)
        {
            _logger.Info($"Disconnecting from Zoom due to {reason}");
            if (_isConnected)
            {
                if (_isGdAccountLoggedIn)
                {
                    StatusChanged?.Invoke(ZoomVideoStatus.Disconnected);
                }
            }
            _isConnected = false;
            _ixvoFen?.UnInitialize();
        }

        /// <summary>
        /// Hands a received token to _ixvoFen and records the receive time that UpdateZoomTokens
        /// later compares against. It returns null on failure without changing the stored time.
        /// </summary>
        private async Task<MidatraZoomToken> GetZoomAccessTokens()
        {
            MidatraZoomToken token = await _midatraService.GetZoomAccessTokens();
            if (token != null)
            {
                _ixvoFen.SetZoomAccessTokens(token);
                _zoomTokensReceivedTime = DateTime.Now;
                _logger.Info("Got Zoom access token from e-Bridge Service");
            }
            else
            {
                _logger.Error("Cannot get zoom access token from e-Bridge Service");
            }
            return token;
        }
        /// <summary>
        /// Asks the service to create the meeting, then keeps the callees and meeting id for
        /// OnMeetingStarted only on success. The log lists each callee's DeviceId, or the Sms value
        /// when DeviceId is null; for example, ids 12 and 15 log as "12,15", and a null list logs
        /// as "-".
        /// </summary>
        private async Task<MidatraZoomMeeting> CreateZoomMeeting(List<MidatraZoomCallee> callees)
        {
            var zoomMeeting = await _midatraService.CreateZoomMeetingWithPooledUsersV2(callees);

            string deviceLog = callees == null ? "-" : string.Join(",", callees.Select(c => c.DeviceId?.ToString() ?? c.Sms));
            if (zoomMeeting == null)
            {
                _logger.Error("Error creating Zoom meeting for device ids: " + deviceLog);
            }
            else
            {
                _callees = callees;
                _meetingId = zoomMeeting.Id.ToString();
                _logger.Info($"Created Zoom meeting #{zoomMeeting.Id} for device ids: {deviceLog}");
            }
            return zoomMeeting;
        }

        public CallDirection GetCallDirection()
        {
            return _zoomMeetingInfo.Direction;
        }

        /// <summary>
        /// Null when no incoming meeting info exists; that null is passed on as the join password.
        /// </summary>
        private string GetIncomingZoomVideoPassword()
        {
            return _zoomMeetingInfo?.Incoming?.MeetingPassword;
        }
        /// <summary>
        /// All public ...Async methods follow this pattern: if Zoom is not connected, the request
        /// is logged and dropped; otherwise the work is queued for the pump thread and the method
        /// returns at once.
        /// </summary>
        public void JoinZoomMeetingAsync(Contact contact)
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute JoinZoomMeetingAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() => JoinZoomMeeting(contact));
        }

        /// <summary>
        /// Joins the meeting named in the last received PubNub invitation and does nothing if no
        /// meeting id is stored. Clearing _callees stops OnMeetingStarted from sending invitations
        /// for a meeting this side did not create. On success it records an incoming, in-meeting
        /// state and then tells the service which meeting was joined.
        /// </summary>
        private void JoinZoomMeeting(Contact contact)
        {
            string mn = _zoomMeetingInfo?.Incoming?.MeetingId;
            if (string.IsNullOrEmpty(mn)) return;

            UpdateZoomTokens();
            _callees = null;
            _isHangupRequestedLocally = false;
            string incomingZoomVideoPassword = GetIncomingZoomVideoPassword();
                
            // _account must be set by this point; a null account throws, and the pump logs the
            // failure.
            string username = _account.Device.Alias;
            if (_ixvoFen.JoinMeeting(username, mn, _account.Device.Id, incomingZoomVideoPassword))
            {

                var incomingParticipants = new List<ZoomParticipant>();
                if (contact != null)
                {
                    // A DeviceId above 0, or the value -1, is kept with the participant. Any other
                    // value, such as 0 or -2, records the name only.
                    if (contact?.DeviceId > 0 || contact?.DeviceId == -1)
                    {
                        var participant = new ZoomParticipant { DeviceId = contact.DeviceId, Name = contact?.Name };
                        incomingParticipants.Add(participant);
                    }
                    else
                    {
                        var participant = new ZoomParticipant { Name = contact?.Name };
                        incomingParticipants.Add(participant);
                    }
                }
                _zoomMeetingInfo?.Update(mn, new ZoomParticipant { Name = _account.Device.Name, DeviceId = _account.Device.Id }, incomingParticipants, CallDirection.Incoming, incomingZoomVideoPassword, ZoomMeetingStatus.InMeeting);
                // Blocks the pump thread until the server call returns. Its result is not checked,
                // and tasks queued behind it wait.
                UpdateJoinToZoomMeeting(mn).GetAwaiter().GetResult();
                _logger.Info("Joined Zoom meeting #" + mn);
            }
            else
            {
                _logger.Error($"Error joining Zoom meeting #{mn} with {contact?.Name} (device #{contact?.DeviceId})!");
            }
        }
        public void HangupAndJoinZoomMeetingAsync(Contact contact)
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute HangupAndJoinZoomMeetingAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() => HangupAndJoinZoomMeeting(contact));
        }
        /// <summary>
        /// Sets the hanging-up flag so LeaveZoomMeetingAsync can cancel, then runs HangupAndJoin
        /// under the retry policy. Cancelling also ends the policy as a failure, so the
        /// IsCancellationRequested check keeps a user-requested leave from being reported as an
        /// error. Only a real failure raises Error and schedules the end-of-meeting cleanup. The
        /// flag is cleared on every path.
        /// </summary>
        private void HangupAndJoinZoomMeeting(Contact contact)
        {
            SetHangingUpAndAnswering(true);
            _hangupAndJoinVideoCallPolicyCancellationToken = new CancellationTokenSource();
            var context = new Context("HangupAndJoinZoomMeeting");
            context.Add("CancellationTokenSource", _hangupAndJoinVideoCallPolicyCancellationToken);

            PolicyResult<bool> hangupAndJoinResult = _hangupAndJoinVideoCallPolicy.ExecuteAndCapture(((ctx, cancellationToken) => HangupAndJoin(contact)), context, _hangupAndJoinVideoCallPolicyCancellationToken.Token);
            if (hangupAndJoinResult.Outcome == OutcomeType.Failure && !_hangupAndJoinVideoCallPolicyCancellationToken.IsCancellationRequested)
            {
                if (CallStatusChanged != null)
                {
                    _uiDispatcher.BeginInvoke(CallStatusChanged,
                                        ZoomVideoCallStatus.Error,
                                        _zoomMeetingInfo);
                }
                StartZoomEndOfMeetingCleanupTimer(true);
            }
            SetHangingUpAndAnswering(false);
        }

        /// <summary>
        /// Leaves the current meeting when one is active and not already disconnecting. It joins
        /// only once neither is true; otherwise it returns false, and the policy tries again three
        /// seconds later. For example, the first attempt starts the leave and returns false, and a
        /// later attempt finds the leave done and joins. True means JoinZoomMeeting ran, not that
        /// the join succeeded, because that method reports only through logs.
        /// </summary>
        private bool HangupAndJoin(Contact contact)
        {
            if (_ixvoFen.IsInMeeting() && _ixvoFen.IsMeetingDisconnecting() == false)
            {
                _ixvoFen.LeaveZoomMeeting();
            }
            if (_ixvoFen.IsMeetingDisconnecting() == false && _ixvoFen.IsInMeeting() == false) // OnMeeting Disconnecting leave meeting is locked, maybe a bug in v5.5;
            {
                JoinZoomMeeting(contact);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A meeting number that does not parse as a long returns false without a server call. A
        /// parsed id of 0 or less returns true with no call. For example, "0" gives true, while
        /// "8123" is sent to the service. ConfigureAwait(false) keeps the continuation off any
        /// captured context while the caller blocks on it.
        /// </summary>
        private async Task<bool> UpdateJoinToZoomMeeting(string meetingNumber)
        {
            if (!long.TryParse(meetingNumber, out long id))
            {
                return false;
            }
            if (id > 0)
            {
                _logger.Info($"Notified Zoom meeting id to be joined: #{id}");
                return await _midatraService.JoinZoomMeeting(id).ConfigureAwait(false);
            }
            return true;
        }

        /// <summary>
        /// Checks token age, resets the local hang-up flag, and runs the blocking StartMeeting on a
        /// thread-pool thread. With no account, .Value on the null device id throws, and the start
        /// policy counts that as a failed attempt.
        /// </summary>
        private async Task<bool> StartZoomMeeting(MidatraZoomMeeting zoomMeeting)
        {
            UpdateZoomTokens();
            _isHangupRequestedLocally = false;
            string username = _account?.Device.Alias;
            string userId = _account?.User.Username;
            bool result = await Task.Run(() => _ixvoFen.StartMeeting(username, userId, zoomMeeting, (_account?.Device.Id).Value));
            if (result)
            {
                _logger.Info($"Started Zoom meeting #{zoomMeeting.Id}");
            }
            else
            {
                _logger.Error($"Error starting Zoom meeting #{zoomMeeting.Id}!");
            }
            return result;
        }

        /// <summary>
        /// A null callee gives false. Otherwise it dials the callee's SIP address under a fixed
        /// display name and returns CallSipDevice's result.
        /// </summary>
        private bool CallZoomSipParticipant(MidatraZoomCallee callee)
        {
            bool result = true;
            if (callee == null)
            {
                return false;
            }
            if (_ixvoFen.CallSipDevice(callee.SipAddress, "Sip Caller"))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns false only when all three attempts failed. Exceptions are captured, not rethrown
        /// to the caller.
        /// </summary>
        public async Task<bool> StartZoomMeeting(List<ZoomParticipant> callees)
        {
            var startVideoCallPolicyResult = await _startVideoCallPolicy.ExecuteAndCaptureAsync(context => CreateAndStartZoomMeeting(callees), new Context("CreateAndStartZoomMeeting"));
            return startVideoCallPolicyResult.Outcome != OutcomeType.Failure;
        }

        /// <summary>
        /// Each attempt ends any leftover meeting, creates a new one on the server and starts it.
        /// Every failure raises a status and throws so the policy retries, which means one call can
        /// raise the same failure status up to three times. Awaiting the dispatcher operation waits
        /// until the UI handler has run. The participant list is passed as callees through
        /// IEnumerable covariance, so the same participant objects are shared.
        /// </summary>
        private async Task<bool> CreateAndStartZoomMeeting(List<ZoomParticipant> callees)
        {
            if (!await EndLastZoomMeeting())
            {
                if (CallStatusChanged != null)
                {
                    await _uiDispatcher.BeginInvoke(CallStatusChanged,
                                        ZoomVideoCallStatus.CannotEndLastZoomMeeting,
                                        _zoomMeetingInfo);
                }
                throw new Exception("Error ending last zoom meeting");
            }
            var zoomMeeting = await CreateZoomMeeting(new List<MidatraZoomCallee>(callees));
            if (zoomMeeting == null)
            {
                if (CallStatusChanged != null)
                {
                    await _uiDispatcher.BeginInvoke(CallStatusChanged,
                                        ZoomVideoCallStatus.CannotCreateZoomMeeting,
                                        _zoomMeetingInfo);
                }
                throw new Exception("Error creating Zoom meeting");
            }

            // Outgoing details are recorded before starting, so listeners to events during the
            // start can read them.
            _zoomMeetingInfo?.Outgoing?.Update(zoomMeeting, callees);
            if (await StartZoomMeeting(zoomMeeting))
            {
                if (CallStatusChanged != null)
                {
                    await _uiDispatcher.BeginInvoke(CallStatusChanged,
                                        ZoomVideoCallStatus.ZoomMeetingStarted,
                                        _zoomMeetingInfo);
                }
                // The full update runs after ZoomMeetingStarted has been handled, so that handler
                // still sees the state from before the update.
                _zoomMeetingInfo?.Update(zoomMeeting.Id.ToString(), new ZoomParticipant { Name = _account.Device.Name, DeviceId = _account.Device.Id }, callees, CallDirection.Outgoing, zoomMeeting.Password, ZoomMeetingStatus.InMeeting);
                return true;
            }
            if (CallStatusChanged != null)
            {
                await _uiDispatcher.BeginInvoke(CallStatusChanged,
                                    ZoomVideoCallStatus.CannotStartZoomMeeting,
                                    _zoomMeetingInfo);
            }
            throw new Exception($"Error starting Zoom meeting #{zoomMeeting.Id}");
        }

        /// <summary>
        /// The cancel happens at once on the calling thread, while the leave itself waits behind
        /// the running hang-up-and-join task on the pump. Without the cancel, that task could keep
        /// retrying for up to about fifteen seconds before the leave runs.
        /// </summary>
        public void LeaveZoomMeetingAsync()
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute LeaveZoomMeetingAsync");
                return;
            }

            if (_ixvoFen.IsHangingUpAndAnswering)
                _hangupAndJoinVideoCallPolicyCancellationToken.Cancel();

            _ixvoFenTaskQue.Add(LeaveZoomMeeting);
        }
        private void LeaveZoomMeeting()
        {
            // Set before leaving so the disconnect callback reports the call as ended locally.
            _isHangupRequestedLocally = true;
            if (_ixvoFen.LeaveZoomMeeting())
            {
                _logger.Info("Left Zoom meeting #" + _meetingId);
            }
            else
            {
                _logger.Error("Fail to leave Zoom meeting #" + _meetingId);
            }
        }

        /// <summary>
        /// An SDK-side end schedules the server cleanup 500 ms later rather than running it inline.
        /// </summary>
        private void OnSdkEndMeeting()
        {
            StartZoomEndOfMeetingCleanupTimer(true);
        }

        /// <summary>
        /// Ends the meeting whose id is kept in application settings. The setting is cleared and
        /// saved whatever the server answers, so a failed end is not retried. For example, stored
        /// id 42 ends meeting 42, stores 0 and returns the service result; a stored 0 returns true
        /// with no call.
        /// </summary>
        private async Task<bool> EndLastZoomMeeting()
        {
            ulong lastZoomMeetingId = Properties.Settings.Default.LastZoomMeetingId;
            if (lastZoomMeetingId > 0)
            {
                _logger.Info($"Last Zoom meeting id to be ended: #{lastZoomMeetingId}");
                bool result = await _midatraService.EndZoomMeeting(lastZoomMeetingId);
                Properties.Settings.Default.LastZoomMeetingId = 0;
                Properties.Settings.Default.Save();
                return result;
            }
            return true;
        }

        public void RejectZoomMeetingAsync()
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute RejectZoomMeetingAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() => RejectZoomMeeting());
        }
        /// <summary>
        /// Needs both the caller's device id and the meeting id from the last invitation, and
        /// returns false without sending when either is missing. The legacy setting picks the
        /// message shape. The reply goes only to the caller's device, and the queue discards the
        /// result.
        /// </summary>
        private bool RejectZoomMeeting()
        {
            string meetingNumber = _zoomMeetingInfo?.Incoming?.MeetingId;
            if (_zoomMeetingInfo?.Incoming?.Caller?.DeviceId == null)
            {
                return false;
            }
            int deviceId = (int)_zoomMeetingInfo?.Incoming?.Caller.DeviceId;
            if (string.IsNullOrEmpty(meetingNumber)) return false;

            ZoomMessage message;
            if (!Globals.Settings.Video.UseLegacyZoomProtocol)
            {
                message = new RejectZoomVideoCallMessage()
                {
                    FromDeviceId = _account.Device.Id,
                    MeetingId = meetingNumber
                };
            }
            else
            {
                message = new ZoomMessage()
                {
                    Type = MessageType.Zoom,
                    Action = ZoomActionType.FromLegacyReject,
                    FromDeviceId = _account.Device.Id,
                    MeetingId = meetingNumber
                };
            }

            return _pubNubService.SendMessageToDevices(message, Device.From(deviceId, DeviceType.Zoom));
        }

        /// <summary>
        /// Unlike the queued methods, this sends immediately on the calling thread and does not
        /// check the Zoom connection. It does dereference _account.
        /// </summary>
        public bool BusyZoomMeeting(string meetingNumber, int fromDeviceId)
        {
            ZoomMessage message;
            if (!Globals.Settings.Video.UseLegacyZoomProtocol)
            {
                message = new ZoomVideoCallBusyMessage()
                {
                    FromDeviceId = _account.Device.Id,
                    MeetingId = meetingNumber
                };
            }
            else
            {
                message = new ZoomMessage()
                {
                    Type = MessageType.Zoom,
                    Action = ZoomActionType.FromLegacyBusy,
                    FromDeviceId = _account.Device.Id,
                    MeetingId = meetingNumber
                };
            }

            return _pubNubService.SendMessageToDevices(message, Device.From(fromDeviceId, DeviceType.Zoom));
        }

        public void AddToZoomMeetingAsync(List<ZoomParticipant> callees)
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute AddToZoomMeetingAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() => AddToZoomMeeting(callees));
        }
        /// <summary>
        /// Refreshes _meetingId from the live meeting, then sends each callee a start invitation
        /// using the current protocol. Callees without a DeviceId are skipped. A failed send is
        /// only logged, so the method returns true once the meeting id is valid.
        /// </summary>
        private bool AddToZoomMeeting(List<ZoomParticipant> callees)
        {
            if (callees == null || !_ixvoFen.IsInMeeting())
            {
                _logger.Error($"Failed to ask to join meeting invalid contact:{callees}; in meeting {_ixvoFen.IsInMeeting()};");
                return false;
            }

            // Add to meeting case - in case of adding a caller.
            // Currently if a user is an external zoom user or a sip we won't be able to add them. only internal users.
            _meetingId = _ixvoFen.GetMeetingNumber();
            if (string.IsNullOrEmpty(_meetingId))
            {
                _logger.Error("Failed to ask to join meeting invalid meeting Id " + _meetingId);
                return false;
            }
            
            foreach (var callee in callees)
            {
                ZoomMessage message;
                if (!Globals.Settings.Video.UseLegacyZoomProtocol)
                {
                    message = new StartZoomVideoCallMessage()
                    {
                        FromDeviceId = _account.Device.Id,
                        MeetingId = _meetingId,
                        NotificationText = "Incoming call from " + _account.Device.Name,
                        Sound = MIDATRA_IOS_NOTIFICATION_SOUND,
                        MeetingPassword = _zoomMeetingInfo?.Password
                    };
                }
                else
                {
                    message = new ZoomMessage()
                    {
                        Type = MessageType.Zoom,
                        Action = ZoomActionType.FromLegacyStart,
                        FromDeviceId = _account.Device.Id,
                        MeetingId = _meetingId,
                        NotificationText = "Incoming call from " + _account.Device.Name
                    };
                }

                if (callee?.DeviceId != null)
                    if (!_pubNubService.SendMessageToDevices(message, Device.From((int)callee?.DeviceId, DeviceType.Zoom)))
                    {
                        _logger.Error("Failed to ask to join meeting invalid meeting Id " + _meetingId);
                    }
            }
            return true;
        }
        public void AskToJoinZoomMeetingAsync(Contact contact)
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute AskToJoinZoomMeetingAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() => AskToJoinZoomMeeting(contact));
        }
        /// <summary>
        /// Invites one contact into the running meeting. The notification lists current
        /// participants on separate lines; for example, participants A and B give "Join conference
        /// call with:\nA\nB.". This message type has no legacy variant.
        /// </summary>
        private bool AskToJoinZoomMeeting(Contact contact)
        {
            if (contact == null || !_ixvoFen.IsInMeeting())
            {
                _logger.Error($"Failed to ask to join meeting invalid contact:{contact}; in meeting {_ixvoFen.IsInMeeting()};");
                return false;
            }

            string meetingNumber = _ixvoFen.GetMeetingNumber();
            if (string.IsNullOrEmpty(meetingNumber))
            {
                _logger.Error("Failed to ask to join meeting invalid meeting Id " + meetingNumber);
                return false;
            }
            var participants = string.Join("\n", _ixvoFen.GetMeetingParticipants());
            var message = new JoinZoomVideoCallMessage()
            {
                FromDeviceId = _account.Device.Id,
                MeetingId = meetingNumber,
                NotificationText = "Join conference call with:\n" + participants + ".",
                Sound = MIDATRA_IOS_NOTIFICATION_SOUND,
                MeetingPassword = _zoomMeetingInfo?.Password
            };

            _logger.Info("Ask to join meeting Id " + meetingNumber + " to " + participants);
            return _pubNubService.SendMessageToDevices(message, Device.From(contact.DeviceId, DeviceType.Zoom));
        }

        /// <summary>
        /// Runs the blocking call on a thread-pool thread. True only means authentication began;
        /// completion arrives later as a status change through OnStatusChanged.
        /// </summary>
        private async Task<bool> AuthenticateIxvoFen(string appKey, string appSecret)
        {
            bool result = await Task.Run(()=> _ixvoFen.Authenticate(appKey, appSecret));
            if (result)
            {
                _logger.Info("Started authenticating with Zoom SDK");
            }
            else
            {
                _logger.Error("Error starting authenticating with Zoom SDK");
            }
            return result;
        }
        public void ReleaseZoomDevicesAsync()
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute ReleaseZoomDevicesAsync");
                return;
            }
            _ixvoFenTaskQue.Add(ReleaseZoomDevices);
        }
        /// <summary>
        /// The device and audio wrappers below all run on the pump thread. They log the boolean
        /// result of the _ixvoFen call, and any values come back through the matching ...Completed
        /// events wired in the constructor.
        /// </summary>
        private void ReleaseZoomDevices()
        {
            if (_ixvoFen.ReleaseDevices())
            {
                _logger.Info("Released Zoom SDK devices");
            }
            else
            {
                _logger.Error("Error releasing Zoom SDK devices");
            }
        }
        public void AcquireZoomDevicesAsync()
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute AcquireZoomDevicesAsync");
                return;
            }
            _ixvoFenTaskQue.Add(AcquireZoomDevices);
        }
        private void AcquireZoomDevices()
        {
            if (_ixvoFen.AcquireDevices())
            {
                _logger.Info("Acquire Zoom SDK devices");
            }
            else
            {
                _logger.Error("Error acquiring Zoom SDK devices");
            }
        }
        public void SetAudioModeAsync(Mode mode)
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute SetAudioModeAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() => SetAudioMode(mode));
        }
        private void SetAudioMode(Mode mode)
        {
            if (_ixvoFen.SetAudioMode(mode))
            {
                _logger.Info("Set audio mode for Zoom SDK devices");
            }
            else
            {
                _logger.Error("Error setting audio mode for Zoom SDK devices");
            }
        }
        public void SwitchLocalCameraAsync()
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute SwitchLocalCameraAsync");
                return;
            }
            _ixvoFenTaskQue.Add(SwitchLocalCamera);
        }
        private void SwitchLocalCamera()
        {
            if (_ixvoFen.SwitchLocalCamera())
            {
                _logger.Info("Switch local camera");
            }
            else
            {
                _logger.Error("Error switching local camera");
            }
        }
        public void GetSpeakerVolumeAsync()
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute GetSpeakerVolumeAsync");
                return;
            }
            _ixvoFenTaskQue.Add(GetSpeakerVolume);
        }
        private void GetSpeakerVolume()
        {
            // In non-customized mode the query is skipped, so GetSpeakerVolumeCompleted is not
            // raised for this request.
            if (!Globals.Settings.Video.UseCustomizedZoom) return;

            if (_ixvoFen.GetSpeakerVolume())
            {
                _logger.Info("Got speaker volume");
            }
            else
            {
                _logger.Error("Error getting speaker volume");
            }
        }
        public void GetMicLevelAsync()
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute GetMicLevelAsync");
                return;
            }
            _ixvoFenTaskQue.Add(GetMicLevel);
        }
        private void GetMicLevel()
        {
            // Same gate as the speaker query: without customized mode, no mic level is requested
            // or reported.
            if (!Globals.Settings.Video.UseCustomizedZoom) return;

            if (_ixvoFen.GetMicLevel())
            {
                _logger.Info("Got mic level");
            }
            else
            {
                _logger.Error("Error getting mic level");
            }
        }
        public void SetSpeakerVolumeAsync(int volume)
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute SetSpeakerVolumeAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() => SetSpeakerVolume(volume));
        }
        private void SetSpeakerVolume(int volume)
        {
            if (_ixvoFen.SetSpeakerVolume(volume))
            {
                _logger.Info("Set speaker volume");
            }
            else
            {
                _logger.Error("Error setting speaker volume");
            }
        }
        public void SetMicLevelAsync(int volume)
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute SetMicLevelAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() => SetMicLevel(volume));
        }
        private void SetMicLevel(int level)
        {
            if (_ixvoFen.SetMicLevel(level))
            {
                _logger.Info($"Set mic level {level}");
            }
            else
            {
                _logger.Error("Error setting mic level");
            }
        }
        public void MuteSpeakerAsync(bool mute)
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute MuteSpeakerAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() => MuteSpeaker(mute));
        }
        private void MuteSpeaker(bool mute)
        {
            if (_ixvoFen.MuteSpeaker(mute))
            {
                _logger.Info("Mute speaker");
            }
            else
            {
                _logger.Error("Error muting speaker");
            }
        }
        public void MuteMicAsync(bool mute)
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute MuteMicAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() => MuteMic(mute));
        }
        private void MuteMic(bool mute)
        {
            if (_ixvoFen.MuteMic(mute))
            {
                _logger.Info("Mute mic");
            }
            else
            {
                _logger.Error("Error muting mic");
            }
        }

        public void MuteLocalVideoAsync(bool mute)
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute MuteLocalVideoAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() => MuteLocalVideo(mute));
        }

        private void MuteLocalVideo(bool mute)
        {
            if (_ixvoFen.MuteLocalVideo(mute))
            {
                _logger.Info("Mute local video");
            }
            else
            {
                _logger.Error("Error muting local video");
            }
        }

        public void UpdateSpaceKeyStatusAsync(bool down)
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute UpdateSpaceKeyStatusAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() => UpdateSpaceKeyStatus(down));
        }

        /// <summary>
        /// Success is logged at Trace rather than Info, unlike the other wrappers.
        /// </summary>
        private void UpdateSpaceKeyStatus(bool down)
        {
            if (_ixvoFen.UpdateSpaceKeyStatus(down))
            {
                _logger.Trace($"Update Space key status down: {down}");
            }
            else
            {
                _logger.Error("Error updating space key status");
            }
        }

        /// <summary>
        /// Runs directly on the caller's thread with no connection check, bypassing the task queue.
        /// </summary>
        public void UniInitialize(bool isClosing = false)
        {
            _ixvoFen.UnInitialize(isClosing);
        }

        /// <summary>
        /// Reads _ixvoFen state directly with no connection check, unlike IsInMeeting below.
        /// </summary>
        public bool IsSpeakerMuted()
        {
            return _ixvoFen.IsSpeakerMuted();
        }

        public bool IsMicMuted()
        {
            return _ixvoFen.IsMicMuted();
        }

        /// <summary>
        /// Reports false while Zoom is not connected, even if _ixvoFen still reports an active
        /// meeting.
        /// </summary>
        public bool IsInMeeting()
        {
            return IsConnectedZoomServer && _ixvoFen.IsInMeeting();
        }

        public bool IsMeetingConnecting()
        {
            return IsConnectedZoomServer && _ixvoFen.IsMeetingConnecting();
        }

        public bool IsInConference()
        {
            return IsConnectedZoomServer && _ixvoFen.IsInConference();
        }

        /// <summary>
        /// Not gated on the connection flag; the answer comes straight from _ixvoFen.
        /// </summary>
        public bool IsCloudRecordingEnabledForCurrentMeeting()
        {
            var retVal = _ixvoFen.IsCloudRecordingEnabledForCurrentMeeting();
            return retVal;
        }

        /// <summary>
        /// Runs on the caller's thread rather than the pump, and returns false without changes when
        /// not connected.
        /// </summary>
        public bool InitializeZoomSettings()
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute InitializeZoomSettings");
                return false;
            }
            
            _logger.Info($"Zoom settings are re-initializing");
            _ixvoFen.InitializeZoomAudioSettings();
            _ixvoFen.InitializeZoomVideoSettings();
            _logger.Info($"Zoom settings re-initialized");
            return true;
        }

        public bool InitializeZoomSettings(ChangedSettings changedSettings)
        {
            if (!IsConnectedZoomServer)
            {
                _logger.Error("Cannot execute InitializeZoomSettings");
                return false;
            }
            _logger.Info($"Zoom settings are re-initializing");
            _ixvoFen.InitializeZoomAudioSettings();
            _ixvoFen.InitializeZoomVideoSettings();
            // Devices are re-applied only when an audio or video device changed; other setting
            // changes only reload the settings.
            if (changedSettings.AudioDevice || changedSettings.VideoDevice)
            {
                _ixvoFen.SetDevices();
            }
            _logger.Info($"Zoom settings re-initialized");

            return true;
        }

        private void SetHangingUpAndAnswering(bool set)
        {
            if (_ixvoFen != null)
            {
                _ixvoFen.IsHangingUpAndAnswering = set;
            }
        }

        public bool IsHangingUpAndAnswering()
        {
            return _ixvoFen.IsHangingUpAndAnswering;
        }

        /// <summary>
        /// True only when a meeting is active and every contact is in the meeting info. An empty
        /// contact list gives true whenever a meeting is active. For example, with contacts X and Y
        /// and only X in the meeting, the result is false.
        /// </summary>
        public bool IsAlreadyInCall(List<Contact> contacts)
        {
            bool result = true;
            if (!IsInMeeting() || _zoomMeetingInfo == null) return false;
            foreach (Contact c in contacts)
            {
                if (!_zoomMeetingInfo.IsInMeeting(c)) result = false;
            }
            return result;
        }

        /// <summary>
        /// Ignored while not connected. The local flag decides which end status is sent and is then
        /// reset, so the next disconnect defaults to remote unless a local leave sets it again.
        /// </summary>
        public void OnMeetingDisconnecting()
        {
            _logger.Info("Zoom meeting disconnecting");
            if (!_isConnected) return;
            if (_isHangupRequestedLocally)
            {
                if (CallStatusChanged != null)
                {
                    _uiDispatcher.BeginInvoke(CallStatusChanged,
                                        ZoomVideoCallStatus.VideoCallEndedLocally,
                                        _zoomMeetingInfo);
                }
            }
            else
            {
                if (CallStatusChanged != null)
                {
                    _uiDispatcher.BeginInvoke(CallStatusChanged,
                                        ZoomVideoCallStatus.VideoCallEndedRemotely,
                                        _zoomMeetingInfo);
                }
            }
            _isHangupRequestedLocally = false;
        }

        public Action MeetingEnded { get; set; }
        /// <summary>
        /// Clears the active flag and meeting id, then raises VideoCallEnded and MeetingEnded on
        /// the dispatcher. _zoomMeetingInfo is not reset here.
        /// </summary>
        public void OnMeetingEnded()
        {
            _logger.Info("Zoom meeting ended");
            _isActiveZoomMeeting = false;
            _meetingId = null;
            if (CallStatusChanged != null)
            {
                _uiDispatcher.BeginInvoke(CallStatusChanged,
                                    ZoomVideoCallStatus.VideoCallEnded,
                                    _zoomMeetingInfo);
            }

            if (MeetingEnded != null)
            {
                _uiDispatcher.BeginInvoke(MeetingEnded);
            }

            _logger.Info("Update call status on meeting ended");
        }

        /// <summary>
        /// Only meetings this side created have _callees set. Entries without a DeviceId are dialed
        /// over SIP when they have an address, and the rest get a PubNub start invitation carrying
        /// _meetingId. After that, the meeting is either left at once or marked active and reported
        /// as started.
        /// </summary>
        public void OnMeetingStarted()
        {
            _logger.Info("Zoom meeting #" + _meetingId + " started");
            if (_callees != null)
            {
                foreach (MidatraZoomCallee callee in _callees)
                {
                    // A null entry has a null SipAddress through the ?. operator, so it is skipped
                    // without dialing.
                    if (callee == null || callee.DeviceId.HasValue == false)
                    {
                        if (!string.IsNullOrWhiteSpace(callee?.SipAddress))
                            CallZoomSipParticipant(callee);
                    }
                    else
                    {
                        _logger.Info("Sending zoom meeting notification from " + _account.Device.Name + " to (device id: " + callee.DeviceId + ")");
                        ZoomMessage message;
                        if (!Globals.Settings.Video.UseLegacyZoomProtocol)
                        {
                            message = new StartZoomVideoCallMessage()
                            {
                                FromDeviceId = _account.Device.Id,
                                MeetingId = _meetingId,
                                NotificationText = "Incoming call from " + _account.Device.Name,
                                Sound = MIDATRA_IOS_NOTIFICATION_SOUND,
                                MeetingPassword = _zoomMeetingInfo?.Password
                            };
                        }
                        else
                        {
                            message = new ZoomMessage()
                            {
                                Type = MessageType.Zoom,
                                Action = ZoomActionType.FromLegacyStart,
                                FromDeviceId = _account.Device.Id,
                                MeetingId = _meetingId,
                                NotificationText = "Incoming call from " + _account.Device.Name
                            };
                        }
                        _pubNubService.SendMessageToDevices(message, Device.From((int)callee.DeviceId, DeviceType.Zoom));
                    }
                }
            }

            if (_isVideoCallRejectedWhileDialingOut)
            {
                // It doesn't matter if the other side joins the meeting or not, if we are not in conference, so we leave
                _ixvoFen.LeaveZoomMeeting();
                _isVideoCallRejectedWhileDialingOut = false;
            }
            else
            {
                _isActiveZoomMeeting = true;
                if (CallStatusChanged != null)
                {
                    _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.VideoCallStarted, _zoomMeetingInfo);
                }
            }
        }
        public Action<ZoomUser> UserJoined { get; set; }
        /// <summary>
        /// Forwards the user, then decides whether this join means the call was answered. On
        /// outgoing calls that needs a remote non-host user; on other directions any non-host user
        /// counts. The user is added to the meeting info after the status is raised.
        /// </summary>
        public void OnUserJoined(ZoomUser user)
        {
            _logger.Info("Zoom user joined " + user?.Username);
            if (user == null) return;

            UserJoined?.Invoke(user);

            if (_zoomMeetingInfo?.Direction == CallDirection.Outgoing)
            {
                if (!user.IsHost && !user.IsLocal)
                {
                    if (CallStatusChanged != null)
                    {
                        _uiDispatcher.BeginInvoke(CallStatusChanged,
                                            ZoomVideoCallStatus.OutgoingVideoCallAnswered,
                                            _zoomMeetingInfo);
                    }
                }
            }
            else
            {
                if (!user.IsHost)
                {
                    if (CallStatusChanged != null)
                    {
                        _uiDispatcher.BeginInvoke(CallStatusChanged,
                                            ZoomVideoCallStatus.IncomingVideoCallAnswered,
                                            _zoomMeetingInfo);
                    }
                }
            }
            _zoomMeetingInfo?.AddRemoteUser(user);
        }
        public Action<ZoomUser> UserLeft { get; set; }
        /// <summary>
        /// A null user is ignored; otherwise listeners are told before the user is removed from the
        /// meeting info.
        /// </summary>
        public void OnUserLeft(ZoomUser user)
        {
            _logger.Info("Zoom user left " + user?.Username);
            if (user == null) return;
            UserLeft?.Invoke(user);
            _zoomMeetingInfo?.RemoveRemoteUser(user);
        }
        /// <summary>
        /// LoggedIn is the only status that completes a connection. It sets the flag, ends any
        /// leftover meeting for non-child logins, applies the configured mic level and reports
        /// Ready. Error statuses map to one general status each, and the remaining statuses are
        /// ignored.
        /// </summary>
        public void OnStatusChanged(ZoomStatus status)
        {
            _logger.Info($"Zoom SDK status changed to {status}");
            switch (status)
            {
                case ZoomStatus.LoggedIn:
                    _logger.Info($"Connected to Zoom");
                    _isConnected = true;
                    if (_account?.Device?.LoginType != LoginType.Child)
                        EndLastZoomMeeting(); // Just to make sure
                    _ixvoFen.SetMicLevel(Globals.Settings.Audio.MicLevel);
                    StatusChanged?.Invoke(ZoomVideoStatus.Ready);
                    break;
                case ZoomStatus.ErrorInitialize:
                case ZoomStatus.ErrorAuthenticating:
                    StatusChanged?.Invoke(ZoomVideoStatus.CannotInitializeIxvoFen);
                    break;
                case ZoomStatus.ErrorJoiningMeeting:
                case ZoomStatus.ErrorStartingMeeting:
                case ZoomStatus.ErrorLeaveMeeting:
                case ZoomStatus.ErrorEndMeeting:
                    if (CallStatusChanged != null)
                    {
                        _uiDispatcher.BeginInvoke(CallStatusChanged,
                                            ZoomVideoCallStatus.Error,
                                            _zoomMeetingInfo);
                    }
                    break;
                case ZoomStatus.Unknown:
                case ZoomStatus.Initialized:
                case ZoomStatus.Authenticated:
                case ZoomStatus.ErrorUnInitialize:
                default:
                    break;
            }
        }

        /// <summary>
        /// Dispatches on the new-protocol Type or the legacy Action, so either protocol's start,
        /// reject and busy messages are handled. Join requests exist only in the new protocol.
        /// </summary>
        private void OnReceivedPubNubMessage(ZoomMessage message)
        {
            _logger.Info($"PubNub message is received type:{message?.Type}; meeting id:{message?.MeetingId}; from device id:{message?.FromDeviceId}");
            if (message.Type == MessageType.StartZoomVideoCall || message.Action == ZoomActionType.FromLegacyStart)
            {
                // onto the main thread
                if (_isActiveZoomMeeting)
                {
                    // Both branches store the invitation first, so a later JoinZoomMeeting or
                    // RejectZoomMeeting acts on this meeting.
                    _zoomMeetingInfo?.Incoming?.Update(message);
                    if (CallStatusChanged != null)
                    {
                        _uiDispatcher.BeginInvoke(CallStatusChanged,
                                            ZoomVideoCallStatus.IncomingVideoCallRequestWhileInCall,
                                            _zoomMeetingInfo);
                    }
                }
                else
                {
                    _zoomMeetingInfo?.Incoming?.Update(message);
                    if (CallStatusChanged != null)
                    {
                        _uiDispatcher.BeginInvoke(CallStatusChanged,
                                            ZoomVideoCallStatus.IncomingVideoCallRequest,
                                            _zoomMeetingInfo);
                    }
                }
            }
            else if (message.Type == MessageType.RejectZoomVideoCall || message.Action == ZoomActionType.FromLegacyReject)
            {
                // Marks the rejecting device. Outside a conference, the call is left and reported
                // only once every invited device has rejected. For example, with devices 5 and 7
                // invited, a reject from 5 returns silently, and a later reject from 7 leaves and
                // reports. Inside a conference, the reject is reported without leaving.
                int deviceId = (int)message?.FromDeviceId;
                SetOutgoingCallRemoteUsersRejected(deviceId);
                if (!_ixvoFen.IsInConference())
                {
                    if (IsOutgoingCallRemoteUsersAllRejected())
                    {
                        _ixvoFen.LeaveZoomMeeting();
                    }
                    else
                    {
                        return;
                    }
                }
                if (CallStatusChanged != null)
                {
                    _uiDispatcher.BeginInvoke(CallStatusChanged,
                                        ZoomVideoCallStatus.VideoCallRejectRequest,
                                        _zoomMeetingInfo);
                }
            }
            else if (message.Type == MessageType.ZoomVideoCallBusy || message.Action == ZoomActionType.FromLegacyBusy)
            {
                // A busy reply leaves the meeting unconditionally, whatever other callees have
                // answered.
                _ixvoFen.LeaveZoomMeeting();

                if (CallStatusChanged != null)
                {
                    _uiDispatcher.BeginInvoke(CallStatusChanged,
                                        ZoomVideoCallStatus.VideoCallBusyRequest,
                                        _zoomMeetingInfo);
                }
            }
            else if (message.Type == MessageType.JoinZoomVideoCall)
            {
                _zoomMeetingInfo?.Incoming?.Update(message);
                if (CallStatusChanged != null)
                {
                    _uiDispatcher.BeginInvoke(CallStatusChanged,
                                        ZoomVideoCallStatus.JoinVideoCallRequest,
                                        _zoomMeetingInfo);
                }
            }
        }

        /// <summary>
        /// Records PubNub state for Connect. When PubNub comes up while Zoom is down, it starts
        /// connecting. When PubNub drops while Zoom is up, the retry loop starts; each Connect then
        /// throws until PubNub returns, so attempts repeat every 5 seconds.
        /// </summary>
        private void OnPubNubConnected(bool connected)
        {
            _logger.Info("PubNub service is " + (connected ? "connected" : "disconnected") + "; Zoom service is " + (_isConnected ? "connected" : "disconnected"));
            _isPubNubServiceConnected = connected;
            if (connected)
            {
                if (!_isConnected)
                {
                    // Add retries policy when PubNub is connected but Zoom is not
                    ConnectWithRetries();
                }
            }
            else
            {
                if (_isConnected)
                {
                    ConnectWithRetries();
                }
            }
        }

        /// <summary>
        /// Applies only to outgoing calls and marks the first remote user with that device id. It
        /// returns whether a user was marked; an unknown device id changes nothing.
        /// </summary>
        private bool SetOutgoingCallRemoteUsersRejected(int deviceId)
        {
            if (_zoomMeetingInfo == null) return false;
            if (_zoomMeetingInfo.Direction == CallDirection.Outgoing)
            {
                var remoteUser = _zoomMeetingInfo.RemoteUsers.FirstOrDefault(u => u.DeviceId == deviceId);
                if (remoteUser != null)
                {
                    remoteUser.IsRejectMeeting = true;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True when there is no meeting info, when the call is not outgoing, or when no remote
        /// user is still unrejected. An empty remote list also counts as all rejected.
        /// </summary>
        private bool IsOutgoingCallRemoteUsersAllRejected()
        {
            if (_zoomMeetingInfo == null) return true;
            if (_zoomMeetingInfo.Direction == CallDirection.Outgoing)
            {
                if (_zoomMeetingInfo.RemoteUsers.Any(u => u.IsRejectMeeting == false))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Refreshes the token only when it is older than the day limit. Callers do not await it,
        /// so the join or start goes ahead with the current token while any refresh is in flight. A
        /// failed refresh keeps the old receive time, so the next call tries again.
        /// </summary>
        private async void UpdateZoomTokens()
        {
            TimeSpan timeSpan = DateTime.Now - _zoomTokensReceivedTime;
            if (timeSpan.TotalDays > ZOOM_USER_TOKEN_EXPIRES_IN_DAYS)
            {
                _logger.Info($"Requesting new Zoom access token, because current one is over {timeSpan.TotalDays} days old");
                MidatraZoomToken token = await _midatraService.GetZoomAccessTokens();
                if (token != null)
                {
                    _ixvoFen.SetZoomAccessTokens(token);
                    _zoomTokensReceivedTime = DateTime.Now;
                    _logger.Info("Got Zoom access token from e-Bridge service [update]");
                }
                else
                {
                    _logger.Info("Cannot get Zoom access token from e-Bridge service [update]");
                }
            }
        }

        /// <summary>
        /// Created on first use and disposed after each run, so each cleanup schedules a fresh
        /// timer.
        /// </summary>
        private System.Threading.Timer _endOfMeetingCleanupTimer = null;
        private const int END_OF_MEETING_TIMEOUT_INTERVAL_IN_MILLIE_SECONDS = 500;

        /// <summary>
        /// With true, the timer is created if needed and armed to fire once after 500 ms; a period
        /// of 0 means it does not repeat. Calling it again before it fires pushes the run back to
        /// 500 ms from that call. With false, the timer is disposed and cleared.
        /// </summary>
        private void StartZoomEndOfMeetingCleanupTimer(bool start)
        {
            if (_endOfMeetingCleanupTimer == null)
            {
                // A timer built from only a callback does not fire until Change arms it.
                _endOfMeetingCleanupTimer = new System.Threading.Timer((data) => { _endOfMeetingCleanupTimer_Tick(data); });
            }

            if (start)
            {
                _endOfMeetingCleanupTimer.Change(END_OF_MEETING_TIMEOUT_INTERVAL_IN_MILLIE_SECONDS, 0);
            }
            else
            {
                _endOfMeetingCleanupTimer.Dispose();
                _endOfMeetingCleanupTimer = null;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. A non-zero stored meeting id is ended on the server, then
        /// cleared and saved. For example, id 42 is ended and 0 is stored, while a stored 0 skips
        /// the call. The timer is then disposed so the next start builds a new one.
        /// </summary>
        private async void _endOfMeetingCleanupTimer_Tick(object state)
        {
            ulong lastZoomMeetingId = Properties.Settings.Default.LastZoomMeetingId;
            _logger.Info($"Zoom end of meeting timer tick, meeting Id {lastZoomMeetingId}");
            if (lastZoomMeetingId != 0)
            {
                await _midatraService.EndZoomMeeting(lastZoomMeetingId);
                Properties.Settings.Default.LastZoomMeetingId = 0;
                Properties.Settings.Default.Save();
            }
            StartZoomEndOfMeetingCleanupTimer(false);
        }
    }
}
