/*
 * Drives a Zoom SDK wrapper (IxvoFen) for the signed-in user. It logs in to Zoom when a non-child
 * account with live streaming enabled logs in. It creates, starts, joins, leaves and rejects
 * meetings, and forwards SDK events to Action properties. The public methods ending in Async check
 * the connected flag and queue work onto one background thread, so their SDK calls run one at a
 * time in queue order. Call signalling to other devices goes over PubNub, and received messages
 * update the shared Meeting object before CallStatusChanged is posted to the UI dispatcher. Polly
 * policies retry connecting, starting an outgoing meeting and hang-up-then-join, while timers
 * clear the saved last meeting id and prompt an idle host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using Delimon.Win32.IO;
using VelnoTor;
using Telranor.eNet.Authorization;
using Telranor.eNet.Video.Contacts;
using Telranor.eNet.Video.History;
using Telranor.eNet.Video.Settings;
using Telranor.eNet.Windows;
using PubNubSdk;
using PubNubSdk.Messages;
using Polly;

namespace Telranor.eNet.Video.Zoom
{
    /// <summary>
    /// Fields are read and written from several threads: the task pump thread, thread-pool timer
    /// callbacks, the UI thread and whatever threads raise the IxvoFen and PubNub events. Only
    /// _otlStartInProgress is changed with Interlocked.
    /// </summary>
    public class ZoomVideoService : IZoomVideoService
    {
        /// <summary>
        /// Every raise of CallStatusChanged goes through _uiDispatcher, mostly with BeginInvoke, so
        /// handlers run on the UI thread after the raising code has moved on. StatusChanged is
        /// instead invoked directly on whichever thread reaches that point.
        /// </summary>
        public Action<ZoomVideoCallStatus, Meeting> CallStatusChanged { get; set; }
        public Action<ZoomVideoStatus> StatusChanged { get; set; }

        /// <summary>
        /// The device-related actions from here down to MuteLocalVideoCompleted are filled only by
        /// the forwarding lambdas in the constructor. Each lambda reads the property when the
        /// IxvoFen event fires, so a handler assigned after construction still receives later
        /// events, and a null property silently drops them.
        /// </summary>
        public Action<LoadDevicesCompletedArgs> LoadDevicesCompleted { get; set; }
        public Action<AudioSettings.Mode> SetAudioModeCompleted { get; set; }
        public Action<int> GetSpeakerVolumeCompleted { get; set; }
        public Action<int> GetMicLevelCompleted { get; set; }
        public Action<int> SetSpeakerVolumeCompleted { get; set; }
        public Action<int> SetMicLevelCompleted { get; set; }
        public Action<bool> MuteSpeakerCompleted { get; set; }
        public Action<bool> MuteMicCompleted { get; set; }
        public Action ReleasedDevices { get; set; }
        public Action<VideoRecordingType> RecordingVideo { get; set; }
        public Action<DALVOBEX.ICustomizedVideoContainerDotNet> VideoContainerDestroyed { get; set; }
        public Action<DALVOBEX.VideoStatus> LocalUserVideoStatusChanged { get; set; }
        public Action SwitchLocalCameraCompleted { get; set; }
        public Action<bool> SpeakerDeviceExist { get; set; }
        public Action<bool> MicrophoneDeviceExist { get; set; }
        /// <summary>
        /// Invoked on the UI thread when the idle-call prompt goes unanswered. When it is null,
        /// IdleZoomCallTimerExpired leaves the meeting itself through LeaveZoomMeetingAsync.
        /// </summary>
        public Action IdleCallTimerExpired { get; set; }
        public Action<bool> MuteLocalVideoCompleted { get; set; }

        /// <summary>
        /// Logs on every read, which makes each public guard visible in the log. The underlying
        /// flag becomes true only when OnStatusChanged receives LoggedIn, and Disconnect clears it.
        /// </summary>
        private bool IsConnectedToZoomServer
        {
            get
            {
                _logger.Debug($"Is{(_isConnected? "" : " not")} connected to Zoom");
                return _isConnected;
            }

        }
        private Authorization.Account _account;
        private readonly Authorization.AuthService _authService;
        private readonly IMidatraService _midatraService;
        private readonly IxvoFen _ixvoFen;
        private readonly IPubNubService _pubNubService;
        private readonly ServerSettingsService _serverSettingsService;
        /// <summary>
        /// Sent as the Sound field of the typed start and join call messages; the legacy
        /// ZoomMessage form carries no sound.
        /// </summary>
        private const string MIDATRA_IOS_NOTIFICATION_SOUND = "alertmidatra";
        /// <summary>
        /// Together with the retry count below, a hang-up-then-join makes at most six attempts with
        /// five 3-second pauses, so it can wait up to 15 seconds for the old meeting to finish
        /// disconnecting.
        /// </summary>
        private const int DEFAULT_ZOOM_MEETING_TRANSITION_DELAY_IN_SEC = 3;
        private const int MAX_ZOOM_MEETING_TRANSITION_RETRY_COUNT = 5;
        /// <summary>
        /// Seconds the idle prompt waits, counted from its latest activation, before
        /// IdleZoomCallTimerExpired acts.
        /// </summary>
        private const int IDLE_ZOOM_WINDOW_RESPONSE_TIME_IN_SEC = 60;
        /// <summary>
        /// Compared with a strict greater-than in UpdateZoomTokens. Tokens aged exactly one day are
        /// kept, and tokens aged 1.5 days are refreshed.
        /// </summary>
        private readonly int ZOOM_USER_TOKEN_EXPIRES_IN_DAYS = 1;
        /// <summary>
        /// Outgoing invitees remembered by CreateZoomMeeting and read by OnMeetingStarted to send
        /// start notifications. Joining, ending a meeting and StartMeetingAsHost clear it, so a
        /// later meeting start does not notify an earlier call's callees.
        /// </summary>
        private List<VelnoTor.Zoom.ZoomCallee> _callees;
        /// <summary>
        /// String form of the current meeting number. CreateZoomMeeting and AddToZoomMeeting set
        /// it, and OnMeetingEnded resets it to null. LeaveZoomMeeting falls back to the SDK's id
        /// when this does not parse as a long.
        /// </summary>
        private string _meetingId;
        private bool _isAudioOnly;
        /// <summary>
        /// Stays at default(DateTime) until tokens first arrive, so the first UpdateZoomTokens call
        /// sees an age of many years and always requests new tokens.
        /// </summary>
        private DateTime _zoomTokensReceivedTime;

        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        // is PubNub service connected flag
        private bool _isPubNubServiceConnected;
        // user ignored and denied outgoing video call flag
        private bool _isVideoCallRejectedWhileDialingOut;
        // user in active zoom meeting/conference flag
        private bool _isActiveZoomMeeting;
        // is connected (logged in) into zoom flag
        private bool _isConnected;
        /// <summary>
        /// LeaveZoomMeeting sets this to true, and starting or joining a meeting resets it to
        /// false. OnMeetingDisconnecting reads it to report the end of the call as local or remote,
        /// then clears it.
        /// </summary>
        private bool _isHangupRequestedLocally;
        /// <summary>
        /// Set by login and logout even for child logins. Disconnect raises Disconnected only while
        /// this is true, and a PubNub drop triggers a reconnect only while it is true.
        /// </summary>
        private bool _isGdAccountLoggedIn = false;
        private readonly AsyncPolicy _connectionPolicy;
        private readonly AsyncPolicy _startVideoCallPolicy;
        private readonly Policy<bool> _hangupAndJoinVideoCallPolicy;
        /// <summary>
        /// A fresh source is made for every hang-up-then-join. LeaveZoomMeetingAsync cancels it
        /// while IxvoFen reports hanging up and answering.
        /// </summary>
        private CancellationTokenSource _hangupAndJoinVideoCallPolicyCancellationToken;
        /// <summary>
        /// Started after Connect succeeds and stopped at the start of every ConnectWithRetries. Its
        /// tick checks whether the LoggedIn status has arrived in the meantime.
        /// </summary>
        private readonly Common.ITimer _reconnectionTimer = new Common.Timer();
        /// <summary>
        /// Used both as the seconds between connection retries and as the argument to the
        /// reconnection timer's StartTimer.
        /// </summary>
        private const int RECONNECTION_INTERVAL = 5;
        private readonly System.Windows.Threading.Dispatcher _uiDispatcher;
        /// <summary>
        /// One Meeting object lives for the whole service. Its direction, participants, host flag
        /// and incoming or outgoing details are overwritten call after call, and the same instance
        /// is handed to every CallStatusChanged, UserJoined and UserLeft handler.
        /// </summary>
        private readonly Meeting _meeting = new Meeting();
        /// <summary>
        /// Unbounded queue consumed only by TaskPump. Nothing in this class calls CompleteAdding,
        /// so the pump thread waits on it for the life of the process.
        /// </summary>
        private System.Collections.Concurrent.BlockingCollection<Action> _ixvoFenTaskQue = null;
        private System.Threading.Thread _ixvoFenTaskThread = null;
        /// <summary>
        /// Guards ConnectWithRetries against overlapping runs; it is cleared when a run ends and
        /// when logout cancels one.
        /// </summary>
        private bool _isConnecting;
        /// <summary>
        /// Checked in the connection policy's onRetry. When it is false, the current connect run is
        /// cancelled instead of waiting for another attempt.
        /// </summary>
        private bool _canRetryConnect;
        /// <summary>
        /// Also stored in the Polly context under "CancellationTokenSource", so onRetry can reach
        /// it without a field read. Logout cancels it while a connect is in progress.
        /// </summary>
        private CancellationTokenSource _connectionPolicyCancellationToken;
        /// <summary>
        /// Holds 0 or 1. StartMeetingAsHost swaps in 1 only when the value is 0. A failed SDK start
        /// or OnMeetingEnded puts it back to 0, so after a successful start no second host start is
        /// accepted until the meeting ends.
        /// </summary>
        private int _otlStartInProgress;

        /// <summary>
        /// Must run where Application.Current exists, since the UI dispatcher is captured here. The
        /// pump thread starts before any event is wired, and IxvoFen.Initialize runs last, after
        /// every handler, policy and timer is in place, so events raised during initialization
        /// reach the service.
        /// </summary>
        public ZoomVideoService(Authorization.AuthService authService, IMidatraService midatraService, IPubNubService pubNubService, Messenger.DeviceService deviceService, ServerSettingsService serverSettingsService)
        {
            _authService = authService;
            _midatraService = midatraService;
            _ixvoFen = new IxvoFen(deviceService);
            _pubNubService = pubNubService;
            _serverSettingsService = serverSettingsService;
            _uiDispatcher = Application.Current.Dispatcher;
            _ixvoFenTaskQue = new System.Collections.Concurrent.BlockingCollection<Action>();
            // A background thread does not keep the process alive at exit. With a single consumer,
            // queued actions never overlap and run in the order they were added.
            _ixvoFenTaskThread = new System.Threading.Thread(TaskPump);

            _ixvoFenTaskThread.IsBackground = true;
            _ixvoFenTaskThread.Name = "ZoomVideoServiceThread";
            _ixvoFenTaskThread.Start();
            

            _ixvoFen.MeetingDisconnecting += OnMeetingDisconnecting;
            _ixvoFen.MeetingEnded += OnMeetingEnded;
            _ixvoFen.SdkEndMeeting += OnSdkEndMeeting;
            _ixvoFen.MeetingConnecting += OnMeetingConnecting;
            _ixvoFen.MeetingStarted += OnMeetingStarted;
            _ixvoFen.UserJoined += OnUserJoined;
            _ixvoFen.UserLeft += OnUserLeft;
            // The async lambda becomes an async void handler. IxvoFen's raise returns at the first
            // await inside OnStatusChanged instead of waiting for the whole status handling to
            // finish.
            _ixvoFen.StatusChanged += async (status) => await OnStatusChanged(status);
            _ixvoFen.LoadDevicesCompleted += (args) => LoadDevicesCompleted?.Invoke(args);
            _ixvoFen.SetAudioModeCompleted += (mode) => SetAudioModeCompleted?.Invoke(mode);
            _ixvoFen.GetSpeakerVolumeCompleted += (speakerVolume) => GetSpeakerVolumeCompleted?.Invoke(speakerVolume);
            _ixvoFen.GetMicLevelCompleted += (micLevel) => GetMicLevelCompleted?.Invoke(micLevel);
            _ixvoFen.SetSpeakerVolumeCompleted += (volume) => SetSpeakerVolumeCompleted?.Invoke(volume);
            _ixvoFen.SetMicLevelCompleted += (micLevel) => SetMicLevelCompleted?.Invoke(micLevel);
            _ixvoFen.MuteSpeakerCompleted += (mute) => MuteSpeakerCompleted?.Invoke(mute);
            _ixvoFen.MuteMicCompleted += (mute) => MuteMicCompleted?.Invoke(mute);
            _ixvoFen.OnReleasedDevices += () => ReleasedDevices?.Invoke();
            _ixvoFen.OnRecordingVideo += (type) => RecordingVideo?.Invoke(type);
            _ixvoFen.OnVideoContainerDestroyed += (container) => VideoContainerDestroyed?.Invoke(container);
            _ixvoFen.OnLocalUserVideoStatusChanged += (status) => LocalUserVideoStatusChanged?.Invoke(status);
            _ixvoFen.SwitchLocalCameraCompleted += () => SwitchLocalCameraCompleted?.Invoke();
            _ixvoFen.SpeakerDeviceExist += (exist) => SpeakerDeviceExist?.Invoke(exist);
            _ixvoFen.MicrophoneDeviceExist += (exist) => MicrophoneDeviceExist?.Invoke(exist);
            _ixvoFen.MuteLocalVideoCompleted += (mute) => MuteLocalVideoCompleted?.Invoke(mute);

            // Either service may be null. Without the auth service nothing triggers an automatic
            // connect on login, and without PubNub no call messages are received.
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

            // Retries every exception forever, five seconds apart. onRetry runs before each pause;
            // if _canRetryConnect has turned false it cancels the run's token, so the pause ends
            // with the TaskCanceledException that ConnectWithRetries catches and logs.
            _connectionPolicy = Policy
               .Handle<Exception>()
               .WaitAndRetryForeverAsync((retryCount, context) =>
               {
                   return TimeSpan.FromSeconds(RECONNECTION_INTERVAL);
               }, (exception, retryCount, timeSpan, context) =>
               {
                   _logger.Error(exception, $"Retry #{retryCount} for {context.OperationKey}, after waiting {timeSpan} seconds");
                   if (!_canRetryConnect)
                    {
                        ((CancellationTokenSource)context["CancellationTokenSource"]).Cancel();
                        return;
                    }
               });
            // Two retries three seconds apart give at most three attempts.
            // CreateAndStartZoomMeeting throws on every failed step, so each retry repeats the
            // whole sequence, starting again from ending the last meeting.
            _startVideoCallPolicy = Policy
               .Handle<Exception>()
               .WaitAndRetryAsync(2, (retryCount) =>
               {
                   return TimeSpan.FromSeconds(3);
               }, (exception, timeSpan, retryCount, context) =>
               {
                   _logger.Error(exception, $"Retry #{retryCount} for {context.OperationKey}, after waiting {timeSpan} seconds");
               });
            // Retries when HangupAndJoin returns false or throws. The synchronous WaitAndRetry
            // sleeps on the task pump thread, so other queued SDK work waits during those pauses.
            _hangupAndJoinVideoCallPolicy = Policy
               .HandleResult<bool>(r => r == false)
               .Or<Exception>()
               .WaitAndRetry(MAX_ZOOM_MEETING_TRANSITION_RETRY_COUNT, (retryCount) =>
               {
                   return TimeSpan.FromSeconds(DEFAULT_ZOOM_MEETING_TRANSITION_DELAY_IN_SEC);
               }, (response, timeSpan, retryCount, context) =>
               {
                   _logger.Error(response.Exception, $"Retry #{retryCount} for {context.OperationKey}, after waiting {timeSpan} seconds");
               });
            _canRetryConnect = true;
            _reconnectionTimer.Tick += ReconnectionTimerTick;

            _ixvoFen.Initialize(Globals.Settings.Video.UseCustomizedZoom);
        }

        /// <summary>
        /// GetConsumingEnumerable blocks while the queue is empty. Each task's exception is logged
        /// and swallowed, so one failing SDK call does not end the thread or the tasks behind it.
        /// </summary>
        private void TaskPump()
        {
            foreach (Action task in _ixvoFenTaskQue.GetConsumingEnumerable())
            {
                _logger.Trace($"ZoomVideoService task pump executing: {task.Method.Name}");
                try
                {
                    task();
                }
                catch (Exception e)
                {
                    _logger.Error(e, $"ZoomVideoService task pump error in: {task.Method.Name}");
                }
            }
        }

        /// <summary>
        /// _account is taken from LoggedInStandardOrParentAccount rather than from the argument.
        /// The logged-in flag is set before the child check, so a child login still counts as
        /// logged in, yet it starts no connection.
        /// </summary>
        private void OnAccountLoggedIn(Account account)
        {
            _account = _authService?.LoggedInStandardOrParentAccount; 
            _isGdAccountLoggedIn = true;

            if (account.Device.LoginType == Messenger.LoginType.Child)
            {
                return;
            }

            // When live streaming is disabled, Disconnect also uninitializes IxvoFen, so a session
            // left from an earlier login is torn down.
            if (IsVideoAccountEnabled())
            {
                _logger.Info($"Live streaming is enabled for: {account?.User?.DisplayName}");
                _canRetryConnect = true;
                ConnectWithRetries();
            }
            else
            {
                _logger.Info($"Live streaming is disabled for: {account?.User?.DisplayName}");
                Disconnect("live streaming disabled");
            }
        }

        /// <summary>
        /// A child logout only clears the logged-in flag and leaves the Zoom session as it is.
        /// Otherwise the reconnection timer is stopped and retrying is disabled before the cancel,
        /// so the cancelled run cannot be restarted by a timer tick.
        /// </summary>
        private void OnAccountLoggedOut(Account account)
        {
            _isGdAccountLoggedIn = false;
            if (account.Device.LoginType == Messenger.LoginType.Child)
            {
                return;
            }

            _reconnectionTimer?.StopTimer();
            _canRetryConnect = false;
            if (_isConnecting)
            {
                // Cancel can throw when a registered callback fails; that is logged so that the
                // Disconnect below still runs.
                try
                {
                    _connectionPolicyCancellationToken.Cancel();
                    _isConnecting = false;
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Error canceling retry CancellationToken!");
                }
            }
            Disconnect($"{account.User.DisplayName} logged out");
        }

        /// <summary>
        /// All three conditions must hold; a missing account gives false even when the application
        /// setting is on.
        /// </summary>
        private bool IsVideoAccountEnabled()
        {
            var isApplicationEnabled = Globals.Settings.Midatra.IsEnabled;
            return isApplicationEnabled && _account != null && _account.LiveStreamingSettings.Enabled;
        }

        /// <summary>
        /// async void, so callers get control back at the first await and never see its outcome.
        /// When video is disabled it only resets the flags. The connect loop otherwise ends only
        /// when Connect returns true or the run is cancelled.
        /// </summary>
        private async void ConnectWithRetries()
        {
            if (_isConnecting) 
            {
                return;
            }
            _isConnecting = true;
            // Stopping the timer here keeps a pending tick from starting a second run while this
            // one is connecting.
            _reconnectionTimer.StopTimer();
            _connectionPolicyCancellationToken = new CancellationTokenSource();
            var context = new Context("ConnectToZoom");
            context.Add("CancellationTokenSource", _connectionPolicyCancellationToken);
            if (IsVideoAccountEnabled())
            {
                try
                {
                    await _connectionPolicy.ExecuteAsync((ctx, ct) => Connect(), context, _connectionPolicyCancellationToken.Token);
                } 
                catch (TaskCanceledException)
                {
                    _logger.Error("Connect to Zoom retry Task was canceled.");
                }
            }
            _isConnecting = false;
        }

        /// <summary>
        /// Fires one interval after Connect succeeded. If LoggedIn has arrived it turns retrying
        /// off and stops. Otherwise it re-enables retrying and starts a new connect run, which
        /// calls Connect again from the beginning.
        /// </summary>
        private void ReconnectionTimerTick()
        {
            _logger.Info("Zoom reconnection timer tick. Stopping reconnection timer.");
            _reconnectionTimer.StopTimer();
            if (_isConnected)
            {
                _canRetryConnect = false;
                _logger.Info("No need to restart reconnection timer because we are connected to Zoom");
                return;
            }
            else
            {
                _logger.Error($"Timed out connecting to Zoom. Retrying...");
                _canRetryConnect = true;
                ConnectWithRetries();
            }
        }

        /// <summary>
        /// Each failed step raises its own status and throws, so the connection policy retries the
        /// whole sequence. A true result means only that authentication was requested: _isConnected
        /// stays false until OnStatusChanged sees LoggedIn, and the reconnection timer started
        /// below checks for that.
        /// </summary>
        private async Task<bool> Connect()
        {
            try
            {
                _logger.Info("Connecting to Zoom");
                StatusChanged?.Invoke(ZoomVideoStatus.Connecting);

                if (!_ixvoFen.IsInitialized)
                {
                    _ixvoFen.Initialize(Globals.Settings.Video.UseCustomizedZoom);
                }
                // Disconnect clears _isConnected and calls UnInitialize(false) on IxvoFen, so a
                // session left over from an earlier attempt does not carry into this one.
                Disconnect("releasing existing Zoom session before connecting");

                var sdkCredentials = await _midatraService.GetSdkCredentials();
                _logger.Debug("Obtained Zoom SDK credentials");
                if (sdkCredentials == null)
                {
                    StatusChanged?.Invoke(ZoomVideoStatus.CannotObtainSdkCredentials);
                    throw new Exception("Cannot connect to Zoom due to failure to obtain Zoom SDK credentials from e-Bridge service");
                }

                var zoomAccessTokens = await GetZoomAccessTokens();
                if (zoomAccessTokens == null)
                {
                    StatusChanged?.Invoke(ZoomVideoStatus.CannotObtainZoomAccessTokens);
                    throw new Exception("Cannot connect to Zoom due to failure to obtain Zoom access tokens from e-Bridge service");
                }

                if (!await AuthenticateIxvoFen(sdkCredentials.Zoom?.SdkKey, sdkCredentials.Zoom?.SdkSecret))
                {
                    StatusChanged?.Invoke(ZoomVideoStatus.CannotAuthorizeIxvoFen);
                    throw new Exception("Cannot connect to Zoom due to failure to Authorize with Zoom SDK");
                }
                _logger.Info("Starting reconnection timer while waiting for Zoom authentication callback.");
                // Reports Connected only when PubNub is also up; otherwise the PubNub status is
                // reported so the UI shows that calls cannot be signalled.
                if (_isPubNubServiceConnected)
                {
                    StatusChanged?.Invoke(ZoomVideoStatus.Connected);
                }
                else
                {
                    _logger.Debug("IxvoFen Connected - PubNub connected cross check failed.");
                    StatusChanged?.Invoke(ZoomVideoStatus.DisconnectedFromPubNubService);
                }
                _reconnectionTimer.StartTimer(RECONNECTION_INTERVAL);
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Raises Disconnected only when Zoom was connected and an account is still logged in.
        /// Logout clears that flag first, so a logout disconnect raises nothing. An open idle
        /// prompt is closed synchronously on the UI thread, and the idle timer is disposed before
        /// IxvoFen is uninitialized.
        /// </summary>
        private void Disconnect(string reason)
        {
            _logger.Info($"Disconnecting from Zoom due to {reason}");

            if (_isConnected && _isGdAccountLoggedIn) 
            { 
                StatusChanged?.Invoke(ZoomVideoStatus.Disconnected);
            }

            if (_idleZoomCallTimeoutWindow != null && !_idleZoomCallTimeoutWindow.IsClosed)
            {
                _uiDispatcher.Invoke(() =>
                {
                    _idleZoomCallTimeoutWindow.Close();
                });
            }
            if (_idleZoomCallTimeoutTimer != null)
            {
                StartIdleZoomCallTimeoutTimer(false);
            }

            _isConnected = false;

            _ixvoFen?.UnInitialize(false);
        }

        /// <summary>
        /// On success the tokens are pushed into IxvoFen and their time is stamped for
        /// UpdateZoomTokens. On failure null is returned, which Connect turns into
        /// CannotObtainZoomAccessTokens.
        /// </summary>
        private async Task<VelnoTor.Zoom.ZoomToken> GetZoomAccessTokens()
        {
            var zoomToken = await _midatraService.GetZoomAccessTokens();
            if (zoomToken != null)
            {
                _ixvoFen.SetZoomAccessTokens(zoomToken);
                _zoomTokensReceivedTime = System.DateTime.Now;
                _logger.Info("Got Zoom access token from e-Bridge Service");
            }
            else
            {
                _logger.Error("Cannot get zoom access token from e-Bridge Service");
            }

            return zoomToken;
        }

        /// <summary>
        /// Only a successful creation overwrites the callees, the audio-only flag and the meeting
        /// id; a failure leaves the previous call's values. For the log, each callee shows its
        /// device id or, without one, its Sms: DeviceId 12 plus an Sms-only callee gives "12,"
        /// followed by that Sms text.
        /// </summary>
        private async Task<VelnoTor.Zoom.ZoomMeeting> CreateZoomMeeting(VelnoTor.Zoom.CreateZoomMeetingRequest request)
        {
            var zoomMeeting = await _midatraService.CreateZoomMeetingV4(request);
            var callees = request.Callees == null ? "-" : string.Join(",", request.Callees.Select(c => c.DeviceId?.ToString() ?? c.Sms));
            if (zoomMeeting == null)
            {
                _logger.Error($"Error creating Zoom meeting for device ids: {callees}");
            }
            else
            {
                _callees = request.Callees;
                _isAudioOnly = request.IsAudioOnly;
                _meetingId = zoomMeeting.Id.ToString();

                _logger.Info($"Created Zoom meeting #{zoomMeeting.Id} for device ids: {callees}");
            }
            return zoomMeeting;
        }

        public CallDirection GetCallDirection()
        {
            return _meeting.Direction;
        }

        /// <summary>
        /// Comes from the last start or join message stored in Meeting.Incoming, so it belongs to
        /// the most recently offered call.
        /// </summary>
        private string GetIncomingZoomVideoPassword()
        {
            return _meeting?.Incoming?.MeetingPassword;
        }

        /// <summary>
        /// Like the other public Async methods, it logs and drops the request when not connected,
        /// and otherwise queues the work for the pump thread without waiting for it.
        /// </summary>
        public void JoinZoomMeetingAsync(Contact contact)
        {
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute JoinZoomMeetingAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() =>
            {
                JoinZoomMeeting(contact);
            });
        }

        /// <summary>
        /// The meeting number comes from the last incoming PubNub message, and nothing happens when
        /// there is none. _callees is cleared so that OnMeetingStarted sends no start notifications
        /// for a joined meeting.
        /// </summary>
        private void JoinZoomMeeting(Contact contact)
        {
            var meetingNumber = _meeting?.Incoming?.MeetingId;
            if (string.IsNullOrEmpty(meetingNumber))
            {
                return;
            }

            UpdateZoomTokens();

            _callees = null;

            _isHangupRequestedLocally = false;

            var zoomVideoCallPassword = GetIncomingZoomVideoPassword();

            if (_ixvoFen.JoinMeeting(_account.Device.Alias, meetingNumber, _account.Device.Id, zoomVideoCallPassword))
            {
                var contacts = new List<ZoomParticipant>();
                // A DeviceId above zero or equal to -1 is kept on the participant; any other
                // value, such as 0, leaves only the name.
                if (contact != null) {
                    if (contact?.DeviceId > 0 || contact?.DeviceId == -1) 
                    {
                        var zoomParticipant = new ZoomParticipant { DeviceId = contact.DeviceId, Name = contact?.Name };
                        contacts.Add(zoomParticipant);
                    }
                    else
                    {
                        var zoomParticipant = new ZoomParticipant { Name = contact?.Name };
                        contacts.Add(zoomParticipant);
                    }
                }
                _meeting?.Update(meetingNumber, new ZoomParticipant { Name = _account.Device.Name, DeviceId = _account.Device.Id }, contacts, CallDirection.Incoming, zoomVideoCallPassword, ZoomMeetingStatus.InMeeting, null);
                // Blocks the pump thread until the server has been told about the join. The
                // awaited call inside uses ConfigureAwait(false), so it does not need this thread
                // to finish, and the returned bool is ignored.
                UpdateJoinToZoomMeeting(meetingNumber).GetAwaiter().GetResult();
                
                // The idle-call countdown starts once the meeting has been joined.
                StartIdleZoomCallTimeoutTimer(true);

                _logger.Info($"Joined Zoom meeting #{meetingNumber}");
            }
            else
            {
                _logger.Error($"Error joining Zoom meeting #{meetingNumber} with {contact?.Name} (device #{contact?.DeviceId})!");
            }
        }

        public void HangupAndJoinZoomMeetingAsync(Contact contact)
        {
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute HangupAndJoinZoomMeetingAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() =>
            {
                HangupAndJoinZoomMeeting(contact);
            });
        }

        /// <summary>
        /// The hanging-up-and-answering flag stays on for the whole retry run so that
        /// LeaveZoomMeetingAsync can cancel it. ExecuteAndCapture never throws, and a failure
        /// caused by that cancellation is not reported: only other failures post Error and schedule
        /// the end-of-meeting cleanup.
        /// </summary>
        private void HangupAndJoinZoomMeeting(Contact contact)
        {
            SetHangingUpAndAnswering(true);
            _hangupAndJoinVideoCallPolicyCancellationToken = new CancellationTokenSource();
            var context = new Context("HangupAndJoinZoomMeeting");
            context.Add("CancellationTokenSource", _hangupAndJoinVideoCallPolicyCancellationToken);
            var response = _hangupAndJoinVideoCallPolicy.ExecuteAndCapture((ctx, cancellationToken) =>
            {
                return HangupAndJoin(contact);
            }, context, _hangupAndJoinVideoCallPolicyCancellationToken.Token);
            if (response.Outcome == OutcomeType.Failure && _hangupAndJoinVideoCallPolicyCancellationToken.IsCancellationRequested == false)
            {
                if (CallStatusChanged != null)
                {
                    _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.Error, _meeting);
                }
                StartZoomEndOfMeetingCleanupTimer(true);
            }
            SetHangingUpAndAnswering(false);
        }

        /// <summary>
        /// Leaving is not instantaneous. While the SDK still reports disconnecting or in-meeting,
        /// false makes the policy wait three seconds and call again, and later calls skip
        /// LeaveZoomMeeting because disconnecting is already under way. JoinZoomMeeting reports
        /// failure only by logging, so true means a join was attempted.
        /// </summary>
        private bool HangupAndJoin(Contact contact)
        {
            if (_ixvoFen.IsInMeeting())
            {
                if (!_ixvoFen.IsMeetingDisconnecting())
                {
                    _ixvoFen.LeaveZoomMeeting();
                    StartIdleZoomCallTimeoutTimer(false);
                }
            }

            if (!_ixvoFen.IsMeetingDisconnecting() && !_ixvoFen.IsInMeeting())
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
        /// A number that does not parse gives false. Zero or a negative id gives true without a
        /// server call. For example "123" parses to 123 and its server result is returned.
        /// </summary>
        private async Task<bool> UpdateJoinToZoomMeeting(string meetingNumber)
        {
            long zoomMeetingId;
            if (!long.TryParse(meetingNumber, out zoomMeetingId))
            {
                return false;
            }
            if (zoomMeetingId > 0)
            {
                _logger.Info($"Notified Zoom meeting id to be joined: #{zoomMeetingId}");
                return await _midatraService.JoinZoomMeeting(zoomMeetingId).ConfigureAwait(false);
            }
            return true;
        }

        /// <summary>
        /// The SDK start runs on a thread-pool thread. With no account, the .Value read throws
        /// inside that task, and the start policy counts this as a failed attempt.
        /// </summary>
        private async Task<bool> StartZoomMeeting(VelnoTor.Zoom.ZoomMeeting zoomMeeting)
        {
            UpdateZoomTokens();

            _isHangupRequestedLocally = false;

            var username = _account?.Device.Alias;
            var userId = _account?.User.Username;
            var result = await Task.Run(() =>
            {
                return _ixvoFen.StartMeeting(username, userId, zoomMeeting, (_account?.Device.Id).Value);
            });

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
        /// A null callee or a failed SIP call gives false; every SIP participant is labelled "Sip
        /// Caller".
        /// </summary>
        private bool CallZoomSipParticipant(VelnoTor.Zoom.ZoomCallee callee)
        {
            bool result = true;

            if (callee == null)
            {
                return false;
            }

            if (!_ixvoFen.CallSipDevice(callee.SipAddress, "Sip Caller"))
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// ExecuteAndCaptureAsync keeps exceptions from reaching the caller. The result is true
        /// only if one of up to three attempts of CreateAndStartZoomMeeting finished without
        /// throwing.
        /// </summary>
        public async Task<bool> StartZoomMeeting(List<ZoomParticipant> callees, bool isAudioOnlyCall, string caseClientId)
        {
            return ((await _startVideoCallPolicy.ExecuteAndCaptureAsync(async (context) =>
            {
                return await CreateAndStartZoomMeeting(callees, isAudioOnlyCall, caseClientId);
            }, new Context("CreateAndStartZoomMeeting"))).Outcome == OutcomeType.Successful);
        }

        /// <summary>
        /// The CompareExchange admits one host start at a time, and a concurrent caller gets false.
        /// The meeting context and host expectation are set before the SDK call, so
        /// ReconcileLocalHostRole can compare what Zoom reports when the local user joins. The call
        /// does not go through the task pump.
        /// </summary>
        public async Task<bool> StartMeetingAsHost(string meetingNumber, string zak, string userName, int deviceId, string caseClientId, string passcode)
        {
            if (Interlocked.CompareExchange(ref _otlStartInProgress, 1, 0) != 0)
            {
                _logger.Warn($"StartMeetingAsHost ignored - another OTL Zoom start is in progress (meeting #{meetingNumber})");
                return false;
            }

            ClearOutgoingCallees();

            var host = new ZoomParticipant { Name = userName, DeviceId = deviceId };
            _meeting.SetStartContext(meetingNumber, host, CallDirection.Outgoing, passcode, caseClientId);
            _meeting.SetIsHost(true, "ZoomVideoService.StartMeetingAsHost - alt-host start initiating");
            _meeting.SetIsOneTimeLinkZoom(true);

            try
            {
                var started = await Task.Run(() =>
                {
                    return _ixvoFen.StartMeetingAsHost(meetingNumber, zak, userName, deviceId);
                });
                // On failure both the host expectation and the guard are reset, so the next
                // StartMeetingAsHost can go ahead.
                if (!started)
                {
                    _meeting.SetIsHost(false, "ZoomVideoService.StartMeetingAsHost - SDK Start() returned failure");
                    Interlocked.Exchange(ref _otlStartInProgress, 0);
                }
                return started;
            }
            catch
            {
                _meeting.SetIsHost(false, "ZoomVideoService.StartMeetingAsHost - SDK Start() threw");
                Interlocked.Exchange(ref _otlStartInProgress, 0);
                throw;
            }
        }

        /// <summary>
        /// Only the local user matters here. When Meeting expects host but Zoom reports not-host,
        /// the expectation is dropped. When Meeting expects not-host but Zoom reports host, it is
        /// raised. When the two agree nothing changes.
        /// </summary>
        private void ReconcileLocalHostRole(ZoomUser user, string source)
        {
            if (user?.IsLocal != true)
            {
                return;
            }

            var expectedHost = _meeting?.IsHost ?? false;
            var reportedHost = user.IsHost;
            if (expectedHost == reportedHost)
            {
                return;
            }

            if (expectedHost && !reportedHost)
            {
                _logger.Error($"[{source}] Local user joined but Zoom reports IsHost=false; expected host. Flipping Meeting.IsHost=false (alt-host elevation failed or was downgraded).");
                _meeting?.SetIsHost(false, $"{source} reconciliation: Zoom reports not-host for local user");
                return;
            }

            _logger.Info($"[{source}] Local user joined and Zoom reports IsHost=true; expected IsHost=false. Promoting Meeting.IsHost=true (Zoom-side promotion).");
            _meeting?.SetIsHost(true, $"{source} reconciliation: Zoom promoted local user to host");
        }

        /// <summary>
        /// Ending the last meeting, creating the new one and starting it must succeed in that
        /// order. Each failure posts its own status and throws so the start policy retries.
        /// Awaiting BeginInvoke waits until the UI handler has run, so ZoomMeetingStarted is
        /// handled before Meeting.Update records the id, status and case id.
        /// </summary>
        private async Task<bool> CreateAndStartZoomMeeting(List<ZoomParticipant> callees, bool isAudioOnlyCall, string caseClientId)
        {
            var endLastZoomMeetingResult = await EndLastZoomMeeting();
            if (!endLastZoomMeetingResult)
            {
                if (CallStatusChanged != null)
                {
                    await _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.CannotEndLastZoomMeeting, _meeting);
                }
                throw new Exception("Error ending last zoom meeting");
            }

            var zoomMeeting = await CreateZoomMeeting(new VelnoTor.Zoom.CreateZoomMeetingRequest
            {
                Callees = new List<VelnoTor.Zoom.ZoomCallee>(callees),
                IsPasswordProtected = true,
                IsAudioOnly = isAudioOnlyCall
            });
            if (zoomMeeting == null)
            {
                if (CallStatusChanged != null)
                {
                    await _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.CannotCreateZoomMeeting, _meeting);
                }
                throw new Exception("Error creating Zoom meeting");
            }

            _meeting?.Outgoing?.Update(zoomMeeting, callees);

            if (await StartZoomMeeting(zoomMeeting))
            {
                if (CallStatusChanged != null)
                {
                    await _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.ZoomMeetingStarted, _meeting);
                }
                _meeting?.Update(zoomMeeting.Id.ToString(), new ZoomParticipant { Name = _account.Device.Name, DeviceId = _account.Device.Id }, callees, CallDirection.Outgoing, zoomMeeting.Password, ZoomMeetingStatus.InMeeting, caseClientId);

                StartIdleZoomCallTimeoutTimer(true);

                return true;
            }
            else
            {
                if (CallStatusChanged != null)
                {
                    await _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.CannotStartZoomMeeting, _meeting);
                }
                throw new Exception($"Error starting Zoom meeting #{zoomMeeting.Id}");
            }
        }

        /// <summary>
        /// The cancel runs at once on the caller's thread, while the leave waits in the queue. If
        /// the pump is busy with a hang-up-then-join retry loop, cancelling ends that loop so the
        /// queued leave can run.
        /// </summary>
        public void LeaveZoomMeetingAsync()
        {
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute LeaveZoomMeetingAsync");
                return;
            }
            if (_ixvoFen.IsHangingUpAndAnswering)
            {
                _hangupAndJoinVideoCallPolicyCancellationToken.Cancel();
            }
            _ixvoFenTaskQue.Add(LeaveZoomMeeting);
        }

        /// <summary>
        /// Both Left and End count as success. After joining an incoming call _meetingId is not
        /// set, so the id is read from the SDK instead. Only an End with a positive id tells the
        /// server to end the meeting, and that call is not awaited.
        /// </summary>
        private void LeaveZoomMeeting()
        {
            _isHangupRequestedLocally = true;
            var leaveZoomMeetingStatus = _ixvoFen.LeaveZoomMeeting();
            if (leaveZoomMeetingStatus == LeaveZoomMeetingStatus.Left || leaveZoomMeetingStatus == LeaveZoomMeetingStatus.End)
            {
                long meetingId;
                if (!long.TryParse(_meetingId, out meetingId))
                {
                    meetingId = _ixvoFen.GetMeetingId();
                }

                _logger.Info($"Left Zoom meeting #{meetingId}");

                if (leaveZoomMeetingStatus == LeaveZoomMeetingStatus.End && meetingId > 0)
                {
                    _midatraService.EndZoomMeeting((ulong)meetingId);
                }

                StartIdleZoomCallTimeoutTimer(false);
            }
            else
            {
                _logger.Error($"Fail to leave Zoom meeting #{_meetingId}");
            }
        }

        /// <summary>
        /// Schedules removal of the saved last meeting id in 500 ms and stops the idle-call
        /// countdown.
        /// </summary>
        private void OnSdkEndMeeting()
        {
            StartZoomEndOfMeetingCleanupTimer(true);
            StartIdleZoomCallTimeoutTimer(false);
        }

        /// <summary>
        /// The saved id is cleared and saved whatever the server answers, so a start retry after a
        /// false result finds 0 and goes on with true. With nothing saved, the method returns true
        /// without a server call.
        /// </summary>
        private async Task<bool> EndLastZoomMeeting()
        {
            var meetingId = Properties.Settings.Default.LastZoomMeetingId;
            if (meetingId > 0)
            {
                _logger.Info($"Last Zoom meeting id to be ended: #{meetingId}");
                var result = await _midatraService.EndZoomMeeting(meetingId);
                Properties.Settings.Default.LastZoomMeetingId = 0;
                Properties.Settings.Default.Save();
                return result;
            }
            return true;
        }

        public void RejectZoomMeetingAsync()
        {
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute RejectZoomMeetingAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() =>
            {
                RejectZoomMeeting();
            });
        }

        /// <summary>
        /// Needs both the caller's device id and the meeting number from the last incoming message.
        /// The reject goes only to the caller, addressed as a Dispatcher device. The queued call
        /// ignores the returned result.
        /// </summary>
        private bool RejectZoomMeeting()
        {
            var meetingNumber = _meeting?.Incoming?.MeetingId;
            var deviceId = _meeting?.Incoming?.Caller?.DeviceId;
            if (deviceId == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(meetingNumber))
            {
                return false;
            }

            ZoomMessage message;
            if (!Globals.Settings.Video.UseLegacyZoomProtocol)
            {
                message = new RejectZoomVideoCallMessage
                {
                    FromDeviceId = _account.Device.Id,
                    MeetingId = meetingNumber
                };
            }
            else
            {
                message = new ZoomMessage
                {
                    Type = MessageType.ZoomVideoCall,
                    Action = ZoomActionType.Reject,
                    FromDeviceId = _account.Device.Id,
                    MeetingId = meetingNumber
                };
            }
            return _pubNubService.SendMessageToDevices(message, PubNubSdk.Device.From(deviceId.Value, DeviceType.Dispatcher));
        }

        /// <summary>
        /// Unlike the queued methods, this runs synchronously on the caller's thread with no
        /// connection check, and it needs _account to be set.
        /// </summary>
        public bool BusyZoomMeeting(string meetingNumber, int fromDeviceId)
        {
            ZoomMessage message; 
            if (!Globals.Settings.Video.UseLegacyZoomProtocol)
            {
                message = new ZoomVideoCallBusyMessage
                {
                    FromDeviceId = _account.Device.Id,
                    MeetingId = meetingNumber
                };
            } 
            else
            {
                message = new ZoomMessage
                {
                    Type = MessageType.ZoomVideoCall,
                    Action = ZoomActionType.Busy,
                    FromDeviceId = _account.Device.Id,
                    MeetingId = meetingNumber
                };
            }
            return _pubNubService.SendMessageToDevices(message, PubNubSdk.Device.From(fromDeviceId, DeviceType.Dispatcher));
        }

        public void AddToZoomMeetingAsync(List<ZoomParticipant> callees)
        {
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute AddToZoomMeetingAsync (not connected to Zoom Server)");
                return;
            }
            _ixvoFenTaskQue.Add(() =>
            {
                AddToZoomMeeting(callees);
            });
        }

        /// <summary>
        /// The meeting number is re-read from the SDK and overwrites _meetingId. Callees with an
        /// Sms or Email are invited through the server one by one. Callees with a device id get a
        /// PubNub start message, and callees with neither are skipped. True is returned even when
        /// individual sends fail, since those are only logged.
        /// </summary>
        private bool AddToZoomMeeting(List<ZoomParticipant> callees)
        {
            if (callees == null || !_ixvoFen.IsInMeeting())
            {
                _logger.Error($"Failed to ask to join meeting. Callees = {callees}; In meeting = {_ixvoFen.IsInMeeting()};");
                return false;
            }
            _meetingId = _ixvoFen.GetMeetingNumber();
            if (string.IsNullOrEmpty(_meetingId))
            {
                _logger.Error($"Failed to ask to join meeting (no meeting ID provided)");
                return false;
            }

            foreach (var callee in callees)
            {
                if (!string.IsNullOrEmpty(callee.Sms) || !string.IsNullOrEmpty(callee.Email))
                {
                    long meetingId;
                    if (long.TryParse(_meetingId, out meetingId))
                    {
                        _midatraService.AddToZoomMeeting(meetingId, new List<VelnoTor.Zoom.ZoomCallee> { callee });
                    }
                }
                else
                {
                    ZoomMessage message;
                    if (!Globals.Settings.Video.UseLegacyZoomProtocol)
                    {
                        message = new StartZoomVideoCallMessage
                        {
                            FromDeviceId = _account.Device.Id,
                            MeetingId = _meetingId,
                            NotificationText = $"Incoming call from {_account.Device.Alias}",
                            Sound = MIDATRA_IOS_NOTIFICATION_SOUND,
                            MeetingPassword = _meeting?.Password,
                            IsAudioCall = _isAudioOnly
                        };
                    }
                    else
                    {
                        message = new ZoomMessage
                        {
                            Type = MessageType.ZoomVideoCall,
                            Action = ZoomActionType.Start,
                            FromDeviceId = _account.Device.Id,
                            MeetingId = _meetingId,
                            NotificationText = $"Incoming call from {_account.Device.Alias}"
                        };
                    }

                    if (callee != null && callee.DeviceId != null)
                    {
                        if (!_pubNubService.SendMessageToDevices(message, PubNubSdk.Device.From(callee.DeviceId ?? 0, DeviceType.Dispatcher)))
                        {
                            _logger.Error("Failed to ask to join meeting (meetingId = " + _meetingId + "), due to failure to to send PubNub message");
                        }
                    }

                }
            }

            return true;
        }

        public void AskToJoinZoomMeetingAsync(Contact contact)
        {
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute AskToJoinZoomMeetingAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() =>
            {
                AskToJoinZoomMeeting(contact);
            });
        }

        /// <summary>
        /// Always sends the typed join message, whatever the legacy-protocol setting. Participant
        /// names are joined with newlines: participants A and B give "Join conference call
        /// with:\nA\nB.".
        /// </summary>
        private bool AskToJoinZoomMeeting(Contact contact)
        {
            if (contact == null || !_ixvoFen.IsInMeeting())
            {
                _logger.Error($"Failed to ask to join meeting invalid contact:{contact}; in meeting {_ixvoFen.IsInMeeting()};");
                return false;
            }
            var meetingId = _ixvoFen.GetMeetingNumber();
            if (string.IsNullOrEmpty(meetingId))
            {
                _logger.Error($"Failed to ask to join meeting invalid meeting Id {meetingId}");
                return false;
            }
            var calleesNames = string.Join("\n", _ixvoFen.GetMeetingParticipants());

            var message = new JoinZoomVideoCallMessage
            {
                FromDeviceId = _account.Device.Id,
                MeetingId = meetingId,
                NotificationText = $"Join conference call with:\n{calleesNames}.",
                Sound = MIDATRA_IOS_NOTIFICATION_SOUND,
                MeetingPassword = _meeting?.Password,
                IsAudioCall = _isAudioOnly
            };

            _logger.Info("Ask to join meeting Id " + meetingId + " to " + calleesNames);

            return _pubNubService.SendMessageToDevices(message, PubNubSdk.Device.From(contact.DeviceId, DeviceType.Dispatcher));
        }

        /// <summary>
        /// A true result does not set _isConnected; only a LoggedIn status in OnStatusChanged does.
        /// </summary>
        private async Task<bool> AuthenticateIxvoFen(string appKey, string appSecret)
        {
            var result = await _ixvoFen.Authenticate(appKey, appSecret);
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
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute ReleaseZoomDevicesAsync");
                return;
            }
            _ixvoFenTaskQue.Add(ReleaseZoomDevices);
        }

        /// <summary>
        /// The result is only logged; callers learn nothing from it.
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
            if (!IsConnectedToZoomServer)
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

        public void SetAudioModeAsync(AudioSettings.Mode mode)
        {
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute SetAudioModeAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() =>
            {
                SetAudioMode(mode);
            });
        }

        private void SetAudioMode(AudioSettings.Mode mode)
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
            if (!IsConnectedToZoomServer)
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
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute GetSpeakerVolumeAsync");
                return;
            }
            _ixvoFenTaskQue.Add(GetSpeakerVolume);
        }

        /// <summary>
        /// Does nothing unless the customized Zoom setting is on. The bool from IxvoFen only
        /// reports whether the request succeeded, and the volume itself reaches callers through
        /// GetSpeakerVolumeCompleted.
        /// </summary>
        private void GetSpeakerVolume()
        {
            if (!Globals.Settings.Video.UseCustomizedZoom)
            {
                return;
            }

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
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute GetMicLevelAsync");
                return;
            }
            _ixvoFenTaskQue.Add(GetMicLevel);
        }

        /// <summary>
        /// Same rule as GetSpeakerVolume: it is skipped without the customized Zoom setting, and
        /// the level comes back through GetMicLevelCompleted.
        /// </summary>
        private void GetMicLevel()
        {
            if (!Globals.Settings.Video.UseCustomizedZoom)
            {
                return;
            }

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
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute SetSpeakerVolumeAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() =>
            {
                SetSpeakerVolume(volume);
            });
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

        /// <summary>
        /// The argument is a microphone level despite its parameter name.
        /// </summary>
        public void SetMicLevelAsync(int volume)
        {
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute SetMicLevelAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() =>
            {
                SetMicLevel(volume);
            });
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
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute MuteSpeakerAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() =>
            {
                MuteSpeaker(mute);
            });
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
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute MuteMicAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() =>
            {
                MuteMic(mute);
            });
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
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute MuteLocalVideoAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() =>
            {
                MuteLocalVideo(mute);
            });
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
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute UpdateSpaceKeyStatusAsync");
                return;
            }
            _ixvoFenTaskQue.Add(() =>
            {
                UpdateSpaceKeyStatus(down);
            });
        }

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
        /// Runs directly on the caller's thread, with no connection check and no queueing.
        /// isClosing is passed through unchanged, while Disconnect always passes false.
        /// </summary>
        public void UniInitialize(bool isClosing = false)
        {
            _ixvoFen.UnInitialize(isClosing);
        }

        public bool IsSpeakerMuted()
        {
            return _ixvoFen.IsSpeakerMuted();
        }

        public bool IsMicMuted()
        {
            return _ixvoFen.IsMicMuted();
        }

        /// <summary>
        /// These state queries run directly on the caller's thread and give false while not logged
        /// in to Zoom, whatever the SDK reports.
        /// </summary>
        public bool IsInMeeting()
        {
            return IsConnectedToZoomServer && _ixvoFen.IsInMeeting();
        }

        public bool IsMeetingConnecting()
        {
            return IsConnectedToZoomServer && _ixvoFen.IsMeetingConnecting();
        }

        public bool IsInConference()
        {
            return IsConnectedToZoomServer && _ixvoFen.IsInConference();
        }

        public bool IsCloudRecordingEnabledForCurrentMeeting()
        {
            return _ixvoFen.IsCloudRecordingEnabledForCurrentMeeting();
        }

        public bool InitializeZoomSettings()
        {
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute InitializeZoomSettings");
                return false;
            }
            _logger.Info("Zoom settings are re-initializing");
            _ixvoFen.InitializeZoomAudioSettings();
            _ixvoFen.InitializeZoomVideoSettings();
            _logger.Info("Zoom settings re-initialized");
            return true;
        }

        /// <summary>
        /// Runs directly on the caller's thread. Devices are re-applied only when the audio or
        /// video device changed; other setting changes re-initialize settings alone.
        /// </summary>
        public bool InitializeZoomSettings(Settings.ChangedSettings changedSettings)
        {
            if (!IsConnectedToZoomServer)
            {
                _logger.Error("Cannot execute InitializeZoomSettings");
                return false;
            }
            _logger.Info("Zoom settings are re-initializing");
            _ixvoFen.InitializeZoomAudioSettings();
            _ixvoFen.InitializeZoomVideoSettings();
            if (changedSettings.AudioDevice || changedSettings.VideoDevice)
            {
                _ixvoFen.SetDevices();
            }
            _logger.Info("Zoom settings re-initialized");
            return true;
        }

        /// <summary>
        /// The flag lives on IxvoFen, where LeaveZoomMeetingAsync reads it to decide whether to
        /// cancel a hang-up-then-join.
        /// </summary>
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
        /// True only while in a meeting and when every contact is already in Meeting. An empty list
        /// therefore gives true whenever a meeting is active.
        /// </summary>
        public bool IsAlreadyInCall(List<Contact> contacts)
        {
            var result = true;
            if (!IsInMeeting() || _meeting == null)
            {
                return false;
            }
            foreach (var contact in contacts)
            {
                if (!_meeting.IsInMeeting(contact))
                {
                    result = false;
                }
            }
            return result;
        }
        public void OnMeetingDisconnecting()
        {
            _logger.Info("Zoom meeting disconnecting");

            //Make sure we are connected, otherwise even a self hanging up will have UI notified of disconnection
            if (!_isConnected) {
                return;
            }

            // Chooses a local or remote end of the call from the flag that LeaveZoomMeeting set;
            // the flag is then cleared for the next call.
            if (_isHangupRequestedLocally)
            {
                if (CallStatusChanged != null)
                {
                    _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.VideoCallEndedLocally, _meeting);
                }
            }
            else
            {
                if (CallStatusChanged != null)
                {
                    _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.VideoCallEndedRemotely, _meeting);
                }
            }
            _isHangupRequestedLocally = false;
        }

        public Action MeetingEnded { get; set; }
        /// <summary>
        /// Resets all per-meeting state, including the host expectation and the one-time-link start
        /// guard, so the next StartMeetingAsHost is accepted. The prompt is closed synchronously on
        /// the UI thread before the ended events are posted; the one-time-link mark is cleared after
        /// them, once their handlers have read it.
        /// </summary>
        public void OnMeetingEnded()
        {
            _logger.Info("Zoom meeting ended");
            _isActiveZoomMeeting = false;
            _meetingId = null;
            _isAudioOnly = false;
            // Clearing the callees keeps the next meeting's start from notifying this call's
            // invitees.
            ClearOutgoingCallees();
            _meeting?.SetIsHost(false, "OnMeetingEnded - resetting host expectation for next meeting");
            Interlocked.Exchange(ref _otlStartInProgress, 0);
            if (_idleZoomCallTimeoutWindow != null && !_idleZoomCallTimeoutWindow.IsClosed)
            {
                _uiDispatcher.Invoke(() =>
                {
                    _idleZoomCallTimeoutWindow.Close();
                });
            }

            if (CallStatusChanged != null)
            {
                _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.VideoCallEnded, _meeting);
            }
            if (MeetingEnded != null)
            {
                _uiDispatcher.BeginInvoke(MeetingEnded);
            }
            _uiDispatcher.BeginInvoke(new Action(() => _meeting?.SetIsOneTimeLinkZoom(false)));
            _logger.Info("Update call status on meeting ended");
        }

        internal void ClearOutgoingCallees()
        {
            _callees = null;
        }


        public void OnMeetingConnecting()
        {
            _logger.Info("Connecting to Zoom meeting #" + _meetingId);
            if (CallStatusChanged != null)
            {
                _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.VideoCallConnecting, _meeting);
            }
        }

        /// <summary>
        /// Stored callees without a device id get a SIP call when they have an address and are
        /// skipped otherwise. Callees with a device id get a start message through PubNub. _callees
        /// is not cleared here.
        /// </summary>
        public void OnMeetingStarted()
        {
            _logger.Info("Zoom meeting #" + _meetingId + " started");
            if (_callees != null)
            {
                foreach (var callee in _callees)
                {
                    if (callee == null || !callee.DeviceId.HasValue)
                    {
                        if (!string.IsNullOrWhiteSpace(callee?.SipAddress))
                        {
                            CallZoomSipParticipant(callee);
                        }
                    }
                    else
                    {
                        _logger.Info($"Sending zoom meeting notification from {_account.Device.Name} to (device id: {callee.DeviceId})");
                        ZoomMessage message;
                        if (!Globals.Settings.Video.UseLegacyZoomProtocol)
                        {
                            message = new StartZoomVideoCallMessage
                            {
                                FromDeviceId = _account.Device.Id,
                                MeetingId = _meetingId,
                                NotificationText = $"Incoming call from {_account.Device.Alias}",
                                Sound = MIDATRA_IOS_NOTIFICATION_SOUND,
                                MeetingPassword = _meeting?.Password,
                                IsAudioCall = _isAudioOnly
                            };
                        }
                        else
                        {
                            message = new ZoomMessage
                            {
                                Type = MessageType.ZoomVideoCall,
                                Action = ZoomActionType.Start,
                                FromDeviceId = _account.Device.Id,
                                MeetingId = _meetingId,
                                NotificationText = $"Incoming call from {_account.Device.Alias}"
                            };
                        }
                        _pubNubService.SendMessageToDevices(message, PubNubSdk.Device.From(callee.DeviceId.Value, DeviceType.Dispatcher));
                    }
                }
            }
            if (_isVideoCallRejectedWhileDialingOut)
            {
                _ixvoFen.LeaveZoomMeeting();
                _isVideoCallRejectedWhileDialingOut = false;   // reset after using
            }
            else
            {
                // if on a call when joining meeting with another user
                _isActiveZoomMeeting = true;

                if (CallStatusChanged != null)
                {
                    _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.VideoCallStarted, _meeting);
                }
            }
        }

        public Action<ZoomUser, Meeting, bool> UserJoined { get; set; }
        /// <summary>
        /// The host role is reconciled before UserJoined runs, so handlers see the corrected
        /// expectation. For outgoing calls only a remote non-host join counts as answered. For
        /// other directions any non-host join, the local user included, posts
        /// IncomingVideoCallAnswered. The user is added to Meeting after the handlers run.
        /// </summary>
        public void OnUserJoined(ZoomUser user)
        {
            _logger.Info("Zoom user joined " + user?.Username);
            if (user == null)
            {
                return;
            }

            ReconcileLocalHostRole(user, "OnUserJoined");
            UserJoined?.Invoke(user, _meeting, _isAudioOnly);
            if (_meeting?.Direction == CallDirection.Outgoing)
            {
                if (!user.IsHost && !user.IsLocal)
                {
                    if (CallStatusChanged != null)
                    {
                        _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.OutgoingVideoCallAnswered, _meeting);
                    }
                }
            }
            else
            {
                if (!user.IsHost)
                {
                    if (CallStatusChanged != null)
                    {
                        _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.IncomingVideoCallAnswered, _meeting);
                    }
                }
            }
            _meeting?.AddRemoteParticipant(user);
        }

        public Action<ZoomUser, Meeting> UserLeft { get; set; }
        /// <summary>
        /// UserLeft handlers run before the user is removed, so they still find that user in
        /// Meeting.
        /// </summary>
        public void OnUserLeft(ZoomUser user)
        {
            _logger.Info("Zoom user left " + user?.Username);
            if (user == null)
            {
                return;
            }

            UserLeft?.Invoke(user, _meeting);
            _meeting?.RemoveRemoteParticipant(user);
        }

        /// <summary>
        /// LoggedIn is the only place that sets _isConnected. Apart from child logins, it then ends
        /// any saved last meeting, applies the configured mic level, and reports Ready followed by
        /// Connected when PubNub is up. The error statuses are mapped for the UI, and any other
        /// status is only logged.
        /// </summary>
        public async Task OnStatusChanged(ZoomStatus status)
        {
            _logger.Info($"Zoom SDK status changed to {status}");

            switch (status)
            {
                case ZoomStatus.LoggedIn:
                    _logger.Info("Connected to Zoom");
                    _isConnected = true;
                    if (_account?.Device?.LoginType != Messenger.LoginType.Child)
                    {
                        await EndLastZoomMeeting();
                    }
                    _ixvoFen.SetMicLevel(Globals.Settings.Audio.MicLevel);
                    StatusChanged?.Invoke(ZoomVideoStatus.Ready);
                    if (_isPubNubServiceConnected)
                    {
                        StatusChanged?.Invoke(ZoomVideoStatus.Connected);
                    }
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
                        await _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.Error, _meeting);
                    }
                    break;
            }
        }

        /// <summary>
        /// Messages are matched either by the typed Type or by the legacy Action. A start stores
        /// the offer in Meeting.Incoming; the status then depends on whether a meeting is already
        /// active. A busy reply leaves the meeting at once, and a join request is stored and passed
        /// on.
        /// </summary>
        private void OnReceivedPubNubMessage(ZoomMessage message)
        {
            _logger.Info($"PubNub message is received type:{message?.Type}; meeting id:{message?.MeetingId}; from device id:{message?.FromDeviceId}");

            if (message.Type == MessageType.StartZoomVideoCall || 
                message.Action == ZoomActionType.Start)
            {
                if (_isActiveZoomMeeting)
                {
                    _meeting?.Incoming?.Update(message);

                    if (CallStatusChanged != null)
                    {
                        _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.IncomingVideoCallRequestWhileInCall, _meeting);
                    }
                }
                else
                {
                    _meeting?.Incoming?.Update(message);

                    if (CallStatusChanged != null)
                    {
                        _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.IncomingVideoCallRequest, _meeting);
                    }
                }
            }
            else if (message.Type == MessageType.RejectZoomVideoCall || 
                     message.Action == ZoomActionType.Reject)
            {
                var deviceId = message?.FromDeviceId;

                // Outside a conference, a reject ends the call only once every remote participant
                // has rejected. With two remote participants listed, the first reject returns
                // silently and the second leaves the meeting and posts VideoCallRejectRequest.
                // Inside a conference the reject is posted without leaving.
                SetOutgoingCallRemoteUsersRejected(deviceId.Value);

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
                    _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.VideoCallRejectRequest, _meeting);
                }
            }
            else if (message.Type == MessageType.ZoomVideoCallBusy || 
                     message.Action == ZoomActionType.Busy)
            {
                _ixvoFen.LeaveZoomMeeting();

                if (CallStatusChanged != null)
                {
                    _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.VideoCallBusyRequest, _meeting);
                }
            }
            else if (message.Type == MessageType.JoinZoomVideoCall)
            {
                _meeting?.Incoming?.Update(message);
                if (CallStatusChanged != null)
                {
                    _uiDispatcher.BeginInvoke(CallStatusChanged, ZoomVideoCallStatus.JoinVideoCallRequest, _meeting);
                }
            }
        }

        /// <summary>
        /// A PubNub connect starts a Zoom connect when Zoom is down, or reports Connected when Zoom
        /// is up. A PubNub drop matters only while an account is logged in. ConnectWithRetries
        /// itself does nothing when IsVideoAccountEnabled is false.
        /// </summary>
        private void OnPubNubConnected(bool connected)
        {
            _logger.Info("PubNub service is " + (connected ? "connected" : "disconnected") + "; Zoom service is " + (_isConnected ? "connected" : "disconnected"));
            _isPubNubServiceConnected = connected;

            if (connected)
            {
                if (!_isConnected)
                {
                    _logger.Debug("PubNub Connected - Zoom connected cross check failed.");
                    _canRetryConnect = true;
                    ConnectWithRetries();
                }
                else
                {
                    StatusChanged?.Invoke(ZoomVideoStatus.Connected);
                }
            }
            else
            {
                if (_isGdAccountLoggedIn)
                {
                    if (!_isConnected)
                    {
                        _canRetryConnect = true;
                        ConnectWithRetries();
                    }
                    else
                    {
                        StatusChanged?.Invoke(ZoomVideoStatus.DisconnectedFromPubNubService);
                    }
                }
            }
        }

        /// <summary>
        /// Applies only to outgoing calls, and marks the first remote participant whose device id
        /// matches the sender.
        /// </summary>
        private bool SetOutgoingCallRemoteUsersRejected(int deviceId)
        {
            if (_meeting == null)
            {
                return false;
            }

            if (_meeting.Direction == CallDirection.Outgoing)
            {
                var remoteUser = _meeting.RemoteParticipants.FirstOrDefault(u => u.DeviceId == deviceId);

                if (remoteUser != null)
                {
                    remoteUser.IsRejectMeeting = true;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A missing meeting, an incoming call or an outgoing call with no remote participants all
        /// give true, since Any finds nothing unrejected.
        /// </summary>
        private bool IsOutgoingCallRemoteUsersAllRejected()
        {
            if (_meeting == null)
            {
                return true;
            }

            if (_meeting.Direction == CallDirection.Outgoing)
            {
                if (_meeting.RemoteParticipants.Any(u => u.IsRejectMeeting == false))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// async void, so callers continue at the first await. Tokens are refreshed only when older
        /// than one day. A failed refresh keeps the old tokens and time, so the next call tries
        /// again.
        /// </summary>
        private async void UpdateZoomTokens()
        {
            var timeSpan = DateTime.Now - _zoomTokensReceivedTime;
            if (timeSpan.TotalDays > ZOOM_USER_TOKEN_EXPIRES_IN_DAYS)
            {
                _logger.Info($"Requesting new Zoom access token, because current one is over {timeSpan.TotalDays} days old");
                var zoomToken = await _midatraService.GetZoomAccessTokens();
                if (zoomToken != null)
                {
                    _ixvoFen.SetZoomAccessTokens(zoomToken);
                    _zoomTokensReceivedTime = DateTime.Now;
                    _logger.Info("Got Zoom access token from e-Bridge service [update]");
                }
                else
                {
                    _logger.Info("Cannot get Zoom access token from e-Bridge service [update]");
                }
            }
        }

        private const int END_OF_MEETING_TIMEOUT_INTERVAL_IN_MILLIE_SECONDS = 500;
        System.Threading.Timer _endOfMeetingCleanupTimer = null;
        /// <summary>
        /// One-shot 500 ms timer: a period of 0 disables repeating. Starting it again before it
        /// fires pushes the tick back another 500 ms. Stopping disposes it and nulls the field, and
        /// the next start creates a new timer.
        /// </summary>
        private void StartZoomEndOfMeetingCleanupTimer(bool start)
        {
            if (_endOfMeetingCleanupTimer == null)
            {
                _endOfMeetingCleanupTimer = new System.Threading.Timer(_endOfMeetingCleanupTimer_Tick);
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
        /// Clears the saved last meeting id without asking the server to end that meeting, unlike
        /// EndLastZoomMeeting, and then disposes its own timer.
        /// </summary>
        private async void _endOfMeetingCleanupTimer_Tick(object state)
        {
            var meetingId = Properties.Settings.Default.LastZoomMeetingId;
            _logger.Info($"Zoom end of meeting timer tick, meeting Id {meetingId}");
            if (meetingId != 0)
            {
                Properties.Settings.Default.LastZoomMeetingId = 0;
                Properties.Settings.Default.Save();
            }
            StartZoomEndOfMeetingCleanupTimer(false);
        }

        System.Threading.Timer _idleZoomCallTimeoutTimer = null;
        /// <summary>
        /// One-shot countdown of the server-configured idle seconds, converted to milliseconds:
        /// 3600 seconds gives 3,600,000 ms. Stopping disposes the timer, and the next start creates
        /// a new one.
        /// </summary>
        private void StartIdleZoomCallTimeoutTimer(bool start)
        {
            if (_idleZoomCallTimeoutTimer == null)
            {
                _idleZoomCallTimeoutTimer = new System.Threading.Timer(IdleZoomCallTimeout);
            }
            if (start)
            {
                _idleZoomCallTimeoutTimer.Change(Convert.ToInt32(TimeSpan.FromSeconds(_serverSettingsService.IdleZoomCallTimeoutInSeconds).TotalMilliseconds), 0);
            }
            else
            {
                _idleZoomCallTimeoutTimer.Dispose();
                _idleZoomCallTimeoutTimer = null;
            }
        }

        PromptWindow _idleZoomCallTimeoutWindow = null;
        System.Threading.Timer _idleZoomCallTimeoutWindowTimer = null;

        /// <summary>
        /// Runs on a thread-pool thread. A non-host simply re-arms the countdown, so only the host
        /// is prompted. ShowDialog is run through Invoke, which holds this thread until the prompt
        /// closes. If a prompt is already open it is brought forward and the countdown is stopped.
        /// </summary>
        private void IdleZoomCallTimeout(object state)
        {
            if (!_ixvoFen.IsMeetingHost())
            {
                StartIdleZoomCallTimeoutTimer(true);
                return;
            }
            else
            {
                if (_idleZoomCallTimeoutWindow == null || _idleZoomCallTimeoutWindow.IsClosed)
                {
                    _idleZoomCallTimeoutWindow = _uiDispatcher.Invoke(() => new PromptWindow
                    {
                        Owner = Application.Current.MainWindow,
                        Title = "Are you still on a call?",
                        Image = "/Resources/Buttons/GradientImages/hourglass_orange_32x32.png",
                        Text = $"Call active for {Convert.ToInt32(TimeSpan.FromSeconds(_serverSettingsService.IdleZoomCallTimeoutInSeconds).TotalMinutes)} minutes. Stay connected? Disconnects in {IDLE_ZOOM_WINDOW_RESPONSE_TIME_IN_SEC} seconds if ignored.",
                        ShowYesButton = true
                    });
                    _idleZoomCallTimeoutWindow.Activated += IdleZoomCallTimeoutWindowActivated;
                    // After the prompt closes, the countdown restarts only if Yes was clicked and
                    // the meeting is still on; otherwise the idle timer is disposed.
                    _idleZoomCallTimeoutWindow.Closed += (sender, args) =>
                    {
                        _idleZoomCallTimeoutWindowTimer.Dispose();
                        _idleZoomCallTimeoutWindowTimer = null;

                        StartIdleZoomCallTimeoutTimer(((PromptWindow)sender).WasYesButtonClicked && _ixvoFen.IsInMeeting());
                    };
                    _uiDispatcher.Invoke(() => _idleZoomCallTimeoutWindow.ShowDialog());
                }
                else
                {
                    _uiDispatcher.Invoke(() => _idleZoomCallTimeoutWindow.Activate());
                    StartIdleZoomCallTimeoutTimer(false);
                }
            }
        }

        /// <summary>
        /// Every activation restarts the 60-second response countdown, so each time the prompt
        /// regains focus the user gets a full 60 seconds again.
        /// </summary>
        private void IdleZoomCallTimeoutWindowActivated(object sender, EventArgs e)
        {
            if (_idleZoomCallTimeoutWindowTimer == null)
            {
                _idleZoomCallTimeoutWindowTimer = new System.Threading.Timer(IdleZoomCallTimerExpired);
            }
            _idleZoomCallTimeoutWindowTimer.Change(Convert.ToInt32(TimeSpan.FromSeconds(IDLE_ZOOM_WINDOW_RESPONSE_TIME_IN_SEC).TotalMilliseconds), 0);
        }

        /// <summary>
        /// Does nothing once the meeting is already over. Closing the prompt runs its Closed
        /// handler, and with Yes not clicked that disposes the idle timer before the call is ended.
        /// The call ends through the app's handler on the UI thread, or through
        /// LeaveZoomMeetingAsync when no handler is set.
        /// </summary>
        private void IdleZoomCallTimerExpired(object state)
        {
            if (!_ixvoFen.IsInMeeting())
            {
                return;
            }

            _logger.Info($"User did not confirm that still on a call after {Convert.ToInt32(TimeSpan.FromSeconds(_serverSettingsService.IdleZoomCallTimeoutInSeconds).TotalMinutes)} minutes");
            if (_idleZoomCallTimeoutWindow != null && !_idleZoomCallTimeoutWindow.IsClosed)
            {
                _uiDispatcher.Invoke(() =>
                {
                    _idleZoomCallTimeoutWindow.Close();
                });
            }

            if (IdleCallTimerExpired != null)
            {
                _uiDispatcher.Invoke(IdleCallTimerExpired);
            }
            else
            {
                LeaveZoomMeetingAsync();
            }
        }
    }
}
