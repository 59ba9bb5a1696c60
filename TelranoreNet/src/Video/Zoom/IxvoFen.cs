/*
 * Wraps the meeting SDK reached through CIxvoFeneDotNetWrap.Instance. It initializes and
 * authenticates the SDK, joins or starts meetings with a device id hidden in the display name, and
 * controls the mic, speaker and camera. Callers run Initialize first, which registers the SDK
 * callbacks, and then Authenticate. From then on, the callbacks for login, meeting status,
 * participants, recording, audio and devices drive the class. Results reach callers through public
 * Action fields, nearly all queued on the UI dispatcher captured at construction. Shared fields
 * hold the UI mode, mute state, saved levels, a camera cycle index and whether the last leave
 * should broadcast SdkEndMeeting.
 */
using VelnoTor.Zoom;
using Telranor.Utilities;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DALVOBEX;
using Telranor.eNet.Video.Settings;
using ZoomToken = VelnoTor.Zoom.ZoomToken;

namespace Telranor.eNet.Video.Zoom
{
    /// <summary>
    /// Every instance drives the same CIxvoFeneDotNetWrap.Instance and writes the static
    /// _lastSdkError. SDK state and the last error code are therefore shared by all instances, not
    /// owned by one.
    /// </summary>
    public class IxvoFen
    {
        /// <summary>
        /// Passed to the SDK as optionalFeatures only when Initialize is asked for the customized
        /// UI; otherwise zero is passed, so the value matters only on that path.
        /// </summary>
        private readonly int ENABLE_CUSTOMIZED_UI_FLAG = 1 << 5;

        /// <summary>
        /// One static logger serves all instances. Every SDK call, device list and callback is
        /// logged through it, so the log is the main record of what the SDK reported and in what
        /// order.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds the token given to SetZoomAccessTokens. The public StartMeeting reads its user
        /// name, user token and ZAK only where the meeting's pool values are null, and those values
        /// stay null if no token was ever set.
        /// </summary>
        private ZoomToken _accessToken;

        /// <summary>
        /// These public Action fields are plain delegates that a caller assigns or replaces
        /// directly. Each is null-checked before use. All except OnVideoContainerDestroyed are
        /// queued with BeginInvoke, so handlers run later on the UI thread and not inside the SDK
        /// call.
        /// </summary>
        public Action MeetingEnded;

        public Action MeetingStarted;

        public Action MeetingConnecting;

        /// <summary>
        /// Raised once for each joined participant the SDK can still describe, with DeviceId
        /// decoded from the display name. A name that carries no encoded id gives DeviceId 0.
        /// </summary>
        public Action<ZoomUser> UserJoined;

        /// <summary>
        /// Raised by MeetingUsersLeft, which also runs for every remaining participant when the
        /// meeting ends or fails. The ZoomUser sent here has no DeviceId set.
        /// </summary>
        public Action<ZoomUser> UserLeft;

        /// <summary>
        /// Carries Initialized, Authenticated and LoggedIn on the success paths, plus one Error
        /// value for each step that fails, in the order those steps happen.
        /// </summary>
        public Action<ZoomStatus> StatusChanged;

        /// <summary>
        /// Stored before the SDK is initialized, so a failed Initialize still records the choice
        /// and a later retry may replace it. Once initialization succeeds, the value no longer
        /// changes.
        /// </summary>
        private bool _isCustomizedUserInterface;

        /// <summary>
        /// The mic, speaker and camera lists mirror the SDK lists as of the last LoadDevices call.
        /// Each Device gets its position in the SDK list as its index, and the lists are cleared
        /// and refilled on every load.
        /// </summary>
        private List<Device> _micDevices;

        private List<Device> _speakerDevices;

        /// <summary>
        /// The camera list is only reported through LoadDevicesCompleted. Camera selection and
        /// cycling work from Globals.Settings.Video.Devices instead.
        /// </summary>
        private List<Device> _videoDevices;

        /// <summary>
        /// Read from Application.Current at construction, so a WPF Application must exist before an
        /// instance is built. It is the target of every queued event, whichever thread raises it.
        /// </summary>
        private readonly Dispatcher _uiDispatcher;

        /// <summary>
        /// Until SetAudioMode runs, this holds the enum's default value. SetAudioDevices tests only
        /// for Speakerphone, so every other mode uses the headset device names.
        /// </summary>
        private AudioSettings.Mode _audioMode;

        /// <summary>
        /// Snapshot of Globals.Settings taken at construction and used for device names and SDK
        /// options. The camera methods read Globals.Settings directly instead.
        /// </summary>
        private readonly Telranor.eNet.Settings _settings;

        /// <summary>
        /// Only MuteSpeaker writes this, and IsSpeakerMuted returns it as stored without asking the
        /// SDK.
        /// </summary>
        private bool _isSpeakerMuted;

        /// <summary>
        /// Written by MuteMic and MuteMicInternallyWhileInMeeting. It is read when the space key is
        /// pressed, after a device switch and when a meeting starts, so the mute choice carries
        /// over from one meeting to the next.
        /// </summary>
        private bool _isMicMuted;

        /// <summary>
        /// Index into the enabled and existing cameras for the next SwitchLocalCamera call.
        /// SetVideoDevice moves it to just after the selected camera.
        /// </summary>
        private int _nextVideoDeviceId;

        /// <summary>
        /// Set only after a successful SDK initialization. Nothing in this class clears it,
        /// UnInitialize included.
        /// </summary>
        private bool _isZoomInstanceInitialized;

        /// <summary>
        /// False until the first onLoginRet with the customized UI, and cleared again by
        /// UnInitialize. The next login after a clear therefore reapplies SDK options and device
        /// choices.
        /// </summary>
        private bool _isZoomDevicesInitialized;

        /// <summary>
        /// Written by LeaveZoomMeeting, cleared before each join or start, and read by
        /// MeetingEndedOrFailed to decide whether to queue SdkEndMeeting.
        /// </summary>
        private bool _leftSingleParticipantUserMeetingByHimSelfOrWithSingleUser;

        /// <summary>
        /// Set by callers. While it is true, the unhosted single-participant check reports "not
        /// alone". The hosted variant, used by LeaveZoomMeeting and MeetingUsersLeft, does not read
        /// it.
        /// </summary>
        public bool IsHangingUpAndAnswering;

        /// <summary>
        /// Queued by EndMeeting on every end attempt, and by MeetingEndedOrFailed when
        /// LeaveZoomMeeting flagged the leave as leaving alone.
        /// </summary>
        public Action SdkEndMeeting;

        /// <summary>
        /// Queued only after both the video and the audio release return true.
        /// </summary>
        public Action OnReleasedDevices;

        /// <summary>
        /// Receives the mode that was applied, queued only after a mic and speaker were chosen for
        /// it.
        /// </summary>
        public Action<AudioSettings.Mode> SetAudioModeCompleted;

        /// <summary>
        /// Queued at the end of SwitchLocalCamera even when no camera could be chosen. It marks
        /// that the call finished, not that the camera changed.
        /// </summary>
        public Action SwitchLocalCameraCompleted;

        /// <summary>
        /// Receives the speaker level already scaled to 0..100. GetSpeakerVolume itself returns
        /// only a bool, so this event is the only way the value comes back.
        /// </summary>
        public Action<int> GetSpeakerVolumeCompleted;

        /// <summary>
        /// Written by each static unsafe get or set helper and read by its caller right after. The
        /// helpers return a level or nothing, so this field is how their SDK result reaches the
        /// caller.
        /// </summary>
        public static SDKError _lastSdkError;

        public Action<int> GetMicLevelCompleted;

        /// <summary>
        /// Receives the clamped 0..100 level, not the SDK value. For example, SetMicLevel(150)
        /// sends 100.
        /// </summary>
        public Action<int> SetMicLevelCompleted;

        /// <summary>
        /// Like SetMicLevelCompleted, receives the clamped 0..100 volume rather than the SDK level.
        /// </summary>
        public Action<int> SetSpeakerVolumeCompleted;

        /// <summary>
        /// Receives the requested mute state. It is queued even when the idle mute underneath
        /// failed.
        /// </summary>
        public Action<bool> MuteSpeakerCompleted;

        /// <summary>
        /// Speaker level in SDK units, 0..255, that an idle unmute writes back. SetSpeakerVolume
        /// and an idle mute both update it.
        /// </summary>
        private float _speakerSdkLevelPriorToSpeakerMute;

        public Action<bool> MuteMicCompleted;

        /// <summary>
        /// Mic level in SDK units that an idle unmute writes back. Only an idle mute stores it, so
        /// a SetMicLevel call made in between is not remembered here.
        /// </summary>
        private float _micSdkLevelPriorToMicMute;

        /// <summary>
        /// Queued only with the customized UI, after the video containers have been destroyed.
        /// </summary>
        public Action MeetingDisconnecting;

        /// <summary>
        /// Receives Cloud while recording runs and None otherwise. None is also sent once at every
        /// meeting end, failure or return to idle.
        /// </summary>
        public Action<VideoRecordingType> OnRecordingVideo;

        /// <summary>
        /// Called synchronously on the SDK callback thread, unlike the other actions here.
        /// </summary>
        public Action<ICustomizedVideoContainerDotNet> OnVideoContainerDestroyed;

        /// <summary>
        /// Raised only for video changes of the local user, as matched by IsMeetingLocalUser.
        /// </summary>
        public Action<VideoStatus> OnLocalUserVideoStatusChanged;

        /// <summary>
        /// The args hold new lists made with ToList, so a handler can keep them while a later load
        /// clears and refills the fields.
        /// </summary>
        public Action<LoadDevicesCompletedArgs> LoadDevicesCompleted;

        /// <summary>
        /// Queued with true or false from every selected-speaker lookup, and with true for every
        /// entry of a speaker change. Handlers therefore see it many times per operation.
        /// </summary>
        public Action<bool> SpeakerDeviceExist;

        /// <summary>
        /// Follows the same pattern as SpeakerDeviceExist, for microphones.
        /// </summary>
        public Action<bool> MicrophoneDeviceExist;

        /// <summary>
        /// Queued only when the SDK mute or unmute call succeeded, carrying the requested state.
        /// </summary>
        public Action<bool> MuteLocalVideoCompleted;

        /// <summary>
        /// Reports whether the SDK was initialized. Once set, it stays true for the life of the
        /// instance.
        /// </summary>
        public bool IsInitialized => _isZoomInstanceInitialized;

        /// <summary>
        /// Only reads settings and the dispatcher and creates empty device lists. The SDK is not
        /// touched until Initialize, which every other SDK method here needs to have run first.
        /// </summary>
        public IxvoFen(Messenger.DeviceService deviceService)
        {
            _settings = Globals.Settings;
            _micDevices = new List<Device>();
            _speakerDevices = new List<Device>();
            _videoDevices = new List<Device>();
            _uiDispatcher = Application.Current.Dispatcher;
        }

        /// <summary>
        /// Initializes the SDK once per instance and registers all callbacks. The flag picks
        /// between the customized UI and the SDK's own meeting window, and is fixed from the first
        /// successful call.
        /// </summary>
        public bool Initialize(bool isCustomizedUserInterface = false)
        {
            // Repeat calls return true at once, so the UI flag passed on a later call is ignored
            // and callbacks are not registered twice.
            if (_isZoomInstanceInitialized)
            {
                _logger.Info("ZOOM SDK instance is already initialized");
                return true;
            }
            _isCustomizedUserInterface = isCustomizedUserInterface;

            // sdk_dll_path points at the application folder, so the SDK binaries are looked up
            // next to the executable. SDK logging follows the EnableZoomLogging application
            // setting.
            InitParam initParam = new ()
            {
                sdk_dll_path = AppDomain.CurrentDomain.BaseDirectory,
                web_domain = "https://zoom.us",
                enable_log = Telranor.eNet.Properties.Settings.Default.EnableZoomLogging,
                config_opts = new ConfigurableOptions
                {
                    optionalFeatures = isCustomizedUserInterface ? ENABLE_CUSTOMIZED_UI_FLAG : 0
                }
            };
            // Only a zero result is treated as success. Any other value is logged and reported as
            // ErrorInitialize, leaving the instance uninitialized so a later call tries again.
            SDKError retVal = CIxvoFeneDotNetWrap.Instance.Initialize(initParam);

            if (retVal == 0)
            {
                // Each handler is removed before it is added so a repeated registration never
                // leaves two copies that would fire twice.
                CIxvoFeneDotNetWrap.Instance.GetAuthServiceWrap().Remove_CB_onAuthenticationReturn(onAuthenticationReturn);
                CIxvoFeneDotNetWrap.Instance.GetAuthServiceWrap().Remove_CB_onLoginRet(onLoginRet);
                CIxvoFeneDotNetWrap.Instance.GetAuthServiceWrap().Remove_CB_onLogout(onLogout);
                CIxvoFeneDotNetWrap.Instance.GetAuthServiceWrap().Remove_CB_onZoomIdentityExpired(onZoomIdentityExpired);

                CIxvoFeneDotNetWrap.Instance.GetAuthServiceWrap().Add_CB_onAuthenticationReturn(onAuthenticationReturn);
                CIxvoFeneDotNetWrap.Instance.GetAuthServiceWrap().Add_CB_onLoginRet(onLoginRet);
                CIxvoFeneDotNetWrap.Instance.GetAuthServiceWrap().Add_CB_onLogout(onLogout);
                CIxvoFeneDotNetWrap.Instance.GetAuthServiceWrap().Add_CB_onZoomIdentityExpired(onZoomIdentityExpired);

                // Meeting, participant, recording, audio, UI and device callbacks are registered
                // only after initialization succeeds, since they are reached through services of
                // the initialized instance.
                RegisterCallBacks();

                // Status events are posted to the UI dispatcher because SDK callbacks and callers
                // may run on other threads.
                if (StatusChanged != null)
                    _uiDispatcher.BeginInvoke(StatusChanged, ZoomStatus.Initialized);

                _logger.Info("Success initializing ZOOM SDK");
                // Set last, so an exception from any registration above leaves the flag false and
                // lets Initialize run again.
                _isZoomInstanceInitialized = true;
                return true;
            }

            if (StatusChanged != null)
                _uiDispatcher.BeginInvoke(StatusChanged, ZoomStatus.ErrorInitialize);

            _logger.Error($"Error initializing Zoom SDK: {retVal}");
            return false;
        }

        /// <summary>
        /// When authenticated, leaves and ends any meeting, then clears the devices flag. The SDK
        /// instance itself stays initialized, and exceptions are logged and reported as
        /// ErrorUnInitialize rather than thrown to the caller.
        /// </summary>
        public void UnInitialize(bool isClosing = false)
        {
            try {
                // Gated on authentication, not on meeting status, so the leave and end calls are
                // made even when no meeting is running.
                if (IsAuthenticated())
                {
                    // The plain leave goes first and the end command second, so a non-host still
                    // leaves and a host then ends the meeting.
                    CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().Leave(LeaveMeetingCmd.LEAVE_MEETING);
                    CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().Leave(LeaveMeetingCmd.END_MEETING);
                }
                // Cleared so the next login callback reapplies audio and video settings and
                // reselects devices.
                _isZoomDevicesInitialized = false;

                if (isClosing)
                {
                    // Log out only when the app closes; otherwise the SDK session is kept for the
                    // next meeting.
                    CIxvoFeneDotNetWrap.Instance.GetAuthServiceWrap().LogOut();
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error uninitializing Zoom SDK: {ex}");

                if (StatusChanged != null)
                    _uiDispatcher.BeginInvoke(StatusChanged, ZoomStatus.ErrorUnInitialize);
            }
        }

        /// <summary>
        /// Asks the SDK for the authentication result on every call instead of caching it, so it
        /// reflects any change reported since the last call.
        /// </summary>
        private bool IsAuthenticated()
        {
            var result = CIxvoFeneDotNetWrap.Instance.GetAuthServiceWrap().GetAuthResult();
            _logger.Info($"Zoom authentication status {result}");
            if (result == AuthResult.AUTHRET_SUCCESS)
            {
                _logger.Info("Zoom account already authenticated");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checked only by Authenticate, to report LoggedIn again when the SDK already holds a
        /// login.
        /// </summary>
        private bool IsLoggedIn()
        {
            var result = CIxvoFeneDotNetWrap.Instance.GetAuthServiceWrap().GetLoginStatus();
            _logger.Info($"Zoom login status {result}");
            // Any status other than LOGIN_FAILED counts as logged in, including a login still in
            // progress.
            if (result != LOGINSTATUS.LOGIN_FAILED)
            {
                _logger.Info("Zoom account already logged in");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts SDK authentication with an app key and secret. True means either already
        /// authenticated or request accepted. The body has no await, so the task is already
        /// complete when it returns.
        /// </summary>
        public async Task<bool> Authenticate(string appKey, string appSecret)
        {
            // Already authenticated: report the current state again, since no new
            // onAuthenticationReturn will arrive.
            if (IsAuthenticated())
            {
                if (StatusChanged != null)
                    _uiDispatcher.BeginInvoke(StatusChanged, ZoomStatus.Authenticated);

                // Only checked on the already-authenticated path. A fresh authentication leaves
                // login reporting to onLoginRet.
                if (IsLoggedIn())
                {
                    if (StatusChanged != null)
                        _uiDispatcher.BeginInvoke(StatusChanged, ZoomStatus.LoggedIn);
                }

                return true;
            }
            // The key and secret are passed through unchanged; no check for empty values is made
            // here.
            AuthParam authParam = new ()
            {
                appKey = appKey,
                appSecret = appSecret
            };
            // A zero result means only that the request was accepted; the outcome arrives later in
            // onAuthenticationReturn.
            if (CIxvoFeneDotNetWrap.Instance.GetAuthServiceWrap().SDKAuth(authParam) != 0)
            {
                // A rejected request returns false with only a log line and no StatusChanged
                // value. An accepted one reports later through onAuthenticationReturn.
                _logger.Error("Cannot authenticate with Zoom");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the token for later StartMeeting calls and always returns true. Null is accepted,
        /// and it makes every token fallback null.
        /// </summary>
        public bool SetZoomAccessTokens(ZoomToken token)
        {
            _accessToken = token;
            return true;
        }

        /// <summary>
        /// Joins an existing meeting as an API user, with the device id appended to the display
        /// name. meetingNumber must parse as ulong; otherwise ulong.Parse throws out of this method
        /// before any SDK join.
        /// </summary>
        public bool JoinMeeting(string userName, string meetingNumber, int deviceId, string password)
        {
            if (!_isCustomizedUserInterface)
            {
                LegacyCustomizeUI();
            }
            else
            {
                CustomizeUI();
            }

            // For example, userName "Room" with deviceId 7 becomes "Room" followed by the
            // zero-width encoding of "7", which other participants see as "Room".
            JoinParam joinParam = new()
            {
                userType = SDKUserType.SDK_UT_APIUSER,
                apiuserJoin = new JoinParam4APIUser
                {
                    meetingNumber = ulong.Parse(meetingNumber),
                    userName = userName + EncodeDeviceIdIntoZoomUserName(deviceId),
                    isDirectShareDesktop = false,
                    psw = password
                }
            };

            // Cleared before every join, so a SdkEndMeeting broadcast never carries over from the
            // last meeting.
            _leftSingleParticipantUserMeetingByHimSelfOrWithSingleUser = false;
            // Success only means the join request was accepted. MeetingConnecting and
            // MeetingStarted arrive later through onMeetingStatusChanged.
            SDKError error = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().Join(joinParam);
            if (error == SDKError.SDKERR_SUCCESS)
            {
                _logger.Info("Success joining Zoom meeting #" + meetingNumber);
                return true;
            }

            // A join failure is logged and reported as ErrorJoiningMeeting, and the call also
            // returns false, so callers get both signals.
            _logger.Error($"Error joining Zoom meeting #{meetingNumber}: {error}");
            if (StatusChanged != null)
                _uiDispatcher.BeginInvoke(StatusChanged, ZoomStatus.ErrorJoiningMeeting);
            return false;
        }

        /// <summary>
        /// Starts meeting zoomMeeting.Id without an SDK login. It uses the meeting's pool user
        /// credentials when present and the stored access token otherwise.
        /// </summary>
        public bool StartMeeting(string userName, string userId, ZoomMeeting zoomMeeting, int deviceId)
        {
            // Each of user id, token and ZAK falls back on its own. A meeting with a pool user id
            // but no pool token pairs that id with the stored token's user token.
            StartParam startParam = new() {
                userType = SDKUserType.SDK_UT_WITHOUT_LOGIN,
                withoutloginStart = new StartParam4WithoutLogin()
                {
                    meetingNumber = (ulong)zoomMeeting.Id,

                    userID = zoomMeeting?.PoolUserId ?? _accessToken?.ZoomUsername,
                    userToken = zoomMeeting?.PoolUserToken ?? _accessToken?.UserToken,
                    userZAK = zoomMeeting?.PoolUserZakToken ?? _accessToken?.ZakToken,

                    userName = userName + EncodeDeviceIdIntoZoomUserName(deviceId),
                    isDirectShareDesktop = false,
                    zoomuserType = ZoomUserType.ZoomUserType_APIUSER
                }
            };

            // The meeting id string is used only in log lines. UI setup and the start call live in
            // the private overload.
            return StartMeeting(startParam, zoomMeeting.Id.ToString());
        }

        /// <summary>
        /// Starts an existing meeting as its host with the host's ZAK token (a one-time-link
        /// meeting), rather than a meeting created for this device.
        /// </summary>
        public bool StartMeetingAsHost(string meetingNumber, string zak, string userName, int deviceId)
        {
            // No user id or user token is set; only the ZAK supplied by the caller identifies the
            // host.
            StartParam startParam = new() {
                userType = SDKUserType.SDK_UT_WITHOUT_LOGIN,
                withoutloginStart = new StartParam4WithoutLogin()
                {
                    meetingNumber = ulong.Parse(meetingNumber),
                    userZAK = zak,
                    userName = userName + EncodeDeviceIdIntoZoomUserName(deviceId),
                    isDirectShareDesktop = false,
                    zoomuserType = ZoomUserType.ZoomUserType_APIUSER
                }
            };

            // A label such as "123 as host" only lets the log lines tell the two start paths
            // apart.
            return StartMeeting(startParam, meetingNumber + " as host");
        }

        /// <summary>
        /// Customizes the meeting UI, then starts the meeting; a failure is logged and reported as
        /// ErrorStartingMeeting.
        /// </summary>
        private bool StartMeeting(StartParam startParam, string meeting)
        {
            // Same UI setup as JoinMeeting, applied before every start.
            if (!_isCustomizedUserInterface)
            {
                LegacyCustomizeUI();
            }
            else
            {
                CustomizeUI();
            }

            // Cleared for the same reason as in JoinMeeting, so MeetingEndedOrFailed judges only
            // the meeting being started.
            _leftSingleParticipantUserMeetingByHimSelfOrWithSingleUser = false;
            // Success means the start request was accepted. The meeting status callbacks report
            // the outcome later.
            SDKError error = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().Start(startParam);
            if (error == SDKError.SDKERR_SUCCESS)
            {
                _logger.Info($"Success starting meeting #{meeting}");
                return true;
            }

            _logger.Error($"Error starting meeting #{meeting}: {error}");
            if (StatusChanged != null)
                _uiDispatcher.BeginInvoke(StatusChanged, ZoomStatus.ErrorStartingMeeting);
            return false;
        }

        /// <summary>
        /// Asks the SDK to dial out to a SIP endpoint from the current meeting; the device name is
        /// what the SDK shows for it.
        /// </summary>
        public bool CallSipDevice(string sipAddress, string deviceName)
        {
            H323Device device = new ()
            {
                name = deviceName,
                ip = sipAddress,
                type = H323DeviceType.H323DeviceType_SIP
            };
            // The SIP address goes in the device's ip field with type SIP; success means only that
            // the call-out was started.
            var error = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetH323Helper().CallOutH323(device);
            if (error == SDKError.SDKERR_SUCCESS)
            {
                _logger.Info("Success calling sip device #" + sipAddress);
                return true;
            }

            _logger.Error($"Error calling sip device #{sipAddress}: {error}");
            return false;
        }

        /// <summary>
        /// Leaves without ending the meeting for others. A failure is logged at Info level and
        /// reported as ErrorLeaveMeeting.
        /// </summary>
        private bool LeaveMeeting()
        {
            var error = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().Leave(LeaveMeetingCmd.LEAVE_MEETING);
            if (error == SDKError.SDKERR_SUCCESS)
            {
                _logger.Info("Success leaving meeting");
                return true;
            }

            _logger.Info($"Error leaving meeting: {error}");
            if (StatusChanged != null)
                _uiDispatcher.BeginInvoke(StatusChanged, ZoomStatus.ErrorLeaveMeeting);

            return false;
        }

        /// <summary>
        /// Ends the meeting for all participants. Outside a meeting it returns false at once,
        /// without queuing SdkEndMeeting.
        /// </summary>
        private bool EndMeeting()
        {
            if (!IsInMeeting())
            {
                return false;
            }

            SDKError error = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().Leave(LeaveMeetingCmd.END_MEETING);
            // SdkEndMeeting is queued whether or not the end call succeeded, so listeners react
            // even on an error result.
            if (SdkEndMeeting != null)
            {
                _uiDispatcher.BeginInvoke(SdkEndMeeting);
            }
            if (error == SDKError.SDKERR_SUCCESS)
            {
                _logger.Info("Success ending meeting");
                return true;
            }

            // A failed end is reported as ErrorLeaveMeeting, the same value as a failed leave, so
            // listeners cannot tell the two apart.
            _logger.Info($"Error ending meeting: {error}");
            if (StatusChanged != null)
                _uiDispatcher.BeginInvoke(StatusChanged, ZoomStatus.ErrorLeaveMeeting);

            return false;
        }

        /// <summary>
        /// Leaves the current meeting, or ends it when the local user is host and alone. It returns
        /// End, Left or Error, where Error also covers not being in a meeting.
        /// </summary>
        public LeaveZoomMeetingStatus LeaveZoomMeeting()
        {
            // Returns before any flag or participant work, so the flag keeps whatever value it had
            // since the last join or start.
            if (!IsInMeeting())
            {
                return LeaveZoomMeetingStatus.Error;
            }
            LogCurrentMeetingParticipants();
            // User id 0 is treated throughout as the local user. If it returns null, .Value on the
            // empty bool? throws InvalidOperationException.
            bool isMeetingHost = (CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(0)?.IsHost()).Value;
            // Host and alone: end the meeting for everyone rather than leave it behind with no one
            // in it.
            if (isMeetingHost && IsSingleParticipantUserHostedMeetingByHimSelfOrWithSingleUser(false))
            {
                // This path does not touch the flag. Unless an earlier leave in this meeting set
                // it, MeetingEndedOrFailed clears the remembered meeting id on an ended status
                // instead of queuing SdkEndMeeting again.
                return EndMeeting() ? LeaveZoomMeetingStatus.End : LeaveZoomMeetingStatus.Error;
            }
            // Recorded before leaving so MeetingEndedOrFailed, which runs on the later status
            // callback, knows to broadcast SdkEndMeeting.
            _leftSingleParticipantUserMeetingByHimSelfOrWithSingleUser = IsSingleParticipantUserMeetingByHimSelfOrWithSingleUser(false);
            // In either case, MeetingEndedOrFailed runs later from the status callback and reads
            // the flag just set.
            return LeaveMeeting() ? LeaveZoomMeetingStatus.Left : LeaveZoomMeetingStatus.Error;
        }

        /// <summary>
        /// Hands host to the first other participant whose name carries an encoded device id.
        /// Returns true after one successful MakeHost; returns false when not host, when nobody
        /// qualifies, or when MakeHost fails.
        /// </summary>
        private bool MakeOtherParticipantHost()
        {
            if (!IsMeetingHost())
            {
                return false;
            }
            _logger.Info("Making other participant host");
            // Picks the first other participant whose name decodes to a non-zero device id, so
            // only one of this app's devices is made host.
            foreach (uint userId in CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetParticipantsList())
            {
                // Id 0 is skipped as the local user alias; the local user under its real id is
                // caught by IsMySelf below.
                if (userId != 0)
                {
                    var userInfo = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(userId);
                    // If GetUserByUserID returns null, IsMySelf throws here before the later ?.
                    // can apply.
                    if (!userInfo.IsMySelf())
                    {
                        // The decoded name decides eligibility. A participant whose name has no
                        // encoded id decodes to 0 and is passed over.
                        int deviceId = DecodeDeviceIdFromZoomUserName(userInfo?.GetUserNameW());
                        if (deviceId != 0)
                        {
                            _logger.Info("Other participant " + $"User Id:{userInfo?.GetUserID()} " + "User Name:" + userInfo?.GetUserNameW() + " " + $"User Role:{userInfo?.GetUserRole()} " + $"Is Host:{userInfo?.IsHost()}");

                            var error = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().MakeHost(userId);
                            if (error != SDKError.SDKERR_SUCCESS)
                            {
                                _logger.Error($"Error make other participant {userId} host : {error}");
                                return false;
                            }
                            // Returns on the first candidate, so at most one participant is made
                            // host per call.
                            return true;
                        }
                    }
                    else
                    {
                        _logger.Info("Other participant " + $"User Id:{userInfo?.GetUserID()} " + "User Name:" + userInfo?.GetUserNameW() + " " + $"User Role:{userInfo?.GetUserRole()} " + $"Is Host:{userInfo?.IsHost()}");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Makes the given participant a co-host if the local user is host. Returns false when not
        /// host or when the SDK refuses.
        /// </summary>
        private bool MakeOtherParticipantCoHost(uint userId)
        {
            if (!IsMeetingHost())
            {
                return false;
            }
            // Uses the co-host call; the error text reads "host" but the failing call is
            // AssignCoHost.
            var error = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().AssignCoHost(userId);
            if (error != SDKError.SDKERR_SUCCESS)
            {
                _logger.Error($"Error make other participant {userId} host : {error}");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Queries the SDK and logs on every call. Many methods here begin with this check, so one
        /// public call can log the meeting status several times.
        /// </summary>
        public bool IsInMeeting()
        {
            var result = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingStatus();
            _logger.Info($"Current meeting status (IxvoFen::IsInMeeting()): {result}");
            // Any state other than idle, ended or failed counts as in a meeting, including
            // connecting and disconnecting.
            switch (result)
            {
                case MeetingStatus.MEETING_STATUS_IDLE:
                case MeetingStatus.MEETING_STATUS_ENDED:
                case MeetingStatus.MEETING_STATUS_FAILED:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reconnecting counts as connecting, so callers see a connection being restored the same
        /// way as a first connection.
        /// </summary>
        public bool IsMeetingConnecting()
        {
            var result = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingStatus();
            _logger.Info($"Current meeting status (IxvoFen::IsMeetingConnecting()): {result}");
            if (result == MeetingStatus.MEETING_STATUS_CONNECTING || result == MeetingStatus.MEETING_STATUS_RECONNECTING)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only in the disconnecting state; ended and failed meetings return false.
        /// </summary>
        public bool IsMeetingDisconnecting()
        {
            var result = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingStatus();
            _logger.Info($"Current meeting status (IxvoFen::IsMeetingDisconnecting()): {result}");
            if (result == MeetingStatus.MEETING_STATUS_DISCONNECTING)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the current meeting number as text. The log line reads the number a second time
        /// on the way.
        /// </summary>
        public string GetMeetingNumber()
        {
            var meetingInfo = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingInfo();
            // This log line calls GetMeetingNumber directly, so a null meeting info throws before
            // the ?. on the return.
            _logger.Info($"Current meeting id (IxvoFen::GetMeetingNumber()): {meetingInfo.GetMeetingNumber()}");

            return meetingInfo?.GetMeetingNumber().ToString();
        }

        /// <summary>
        /// Same lookup as GetMeetingNumber, but returned as long. The explicit cast from ulong
        /// wraps numbers above long.MaxValue to negative unless overflow checking is enabled for
        /// the build.
        /// </summary>
        public long GetMeetingId()
        {
            var meetingInfo = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingInfo();
            _logger.Info($"Current meeting id (IxvoFen::GetMeetingNumber()): {meetingInfo.GetMeetingNumber()}");

            // Casting a null ulong? to long throws, so the ?. only delays the failure when no
            // meeting info exists.
            return (long)meetingInfo?.GetMeetingNumber();
        }

        /// <summary>
        /// True only in a meeting with more than two participant entries: three entries give true,
        /// two give false.
        /// </summary>
        public bool IsInConference()
        {
            if (!IsInMeeting())
            {
                return false;
            }

            // Two or fewer entries are not a conference; a null list gives a null count, the
            // comparison is false, and the result is true.
            int? userCount = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetParticipantsList()?.GetLength(0);
            _logger.Info($"Current meeting user count (IxvoFen::IsInConference()): {userCount}");
            if (userCount <= 2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wires every meeting, participant, recording, audio, UI and device callback to this
        /// instance's handlers. It is called from a successful Initialize.
        /// </summary>
        private void RegisterCallBacks()
        {
            // Same remove-then-add pattern as for the auth callbacks, so each meeting, audio,
            // video and device event reaches one handler only.
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().Remove_CB_onMeetingStatusChanged(onMeetingStatusChanged);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().Remove_CB_onHostChangeNotification(onHostChangeNotification);

            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().Remove_CB_onLowOrRaiseHandStatusChanged(onLowOrRaiseHandStatusChanged);

            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().Remove_CB_onUserJoin(onUserJoin);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().Remove_CB_onUserLeft(onUserLeft);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().Remove_CB_onUserNameChanged(onUserNameChanged);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingRecordingController().Remove_CB_onRecordingStatus(onRecordingStatus);

            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingRecordingController().Remove_CB_onRecordPriviligeChanged(onRecordPriviligeChanged);

            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingRecordingController().Remove_CB_onCloudRecordingStatus(onCloudRecordingStatus);

            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingAudioController().Remove_CB_onUserActiveAudioChange(onUserActiveAudioChange);

            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingAudioController().Remove_CB_onUserAudioStatusChange(onUserAudioStatusChange);

            CIxvoFeneDotNetWrap.Instance.GetCustomizedUIMgrWrap().Remove_CB_onVideoContainerDestroyed(onVideoContainerDestroyed);

            CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().Remove_CB_onComputerMicDeviceChanged(onComputerMicDeviceChanged);
            CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().Remove_CB_onComputerSpeakerDeviceChanged(onComputerSpeakerDeviceChanged);

            CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetVideoSettings().Remove_CB_onComputerCamDeviceChanged(onComputerCamDeviceChanged);

            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingVideoController().Remove_CB_onUserVideoStatusChange(onUserVideoStatusChange);

            // Handlers added here run on the SDK callback thread, which is why each handler queues
            // its events on _uiDispatcher.
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().Add_CB_onMeetingStatusChanged(onMeetingStatusChanged);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().Add_CB_onHostChangeNotification(onHostChangeNotification);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().Add_CB_onLowOrRaiseHandStatusChanged(onLowOrRaiseHandStatusChanged);

            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().Add_CB_onUserJoin(onUserJoin);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().Add_CB_onUserLeft(onUserLeft);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().Add_CB_onUserNameChanged(onUserNameChanged);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingRecordingController().Add_CB_onCloudRecordingStatus(onCloudRecordingStatus);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingRecordingController().Add_CB_onRecordingStatus(onRecordingStatus);

            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingRecordingController().Add_CB_onRecordPriviligeChanged(onRecordPriviligeChanged);

            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingAudioController().Add_CB_onUserActiveAudioChange(onUserActiveAudioChange);

            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingAudioController().Add_CB_onUserAudioStatusChange(onUserAudioStatusChange);

            CIxvoFeneDotNetWrap.Instance.GetCustomizedUIMgrWrap().Add_CB_onVideoContainerDestroyed(onVideoContainerDestroyed);

            CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().Add_CB_onComputerMicDeviceChanged(onComputerMicDeviceChanged);
            CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().Add_CB_onComputerSpeakerDeviceChanged(onComputerSpeakerDeviceChanged);
            CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetVideoSettings().Add_CB_onComputerCamDeviceChanged(onComputerCamDeviceChanged);

            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingVideoController().Add_CB_onUserVideoStatusChange(onUserVideoStatusChange);
        }

        /// <summary>
        /// Releases video, then audio, and queues OnReleasedDevices only when both succeed. The
        /// first failure returns false and skips the rest.
        /// </summary>
        public bool ReleaseDevices()
        {
            // This guard appears across the device methods: with the SDK's own UI they run only
            // until the devices are first initialized, and after that the SDK manages them.
            if (!_isCustomizedUserInterface && _isZoomDevicesInitialized)
            {
                return false;
            }

            // Video is released first; returning false here leaves audio untouched.
            if (!ReleaseVideoDevice())
            {
                _logger.Error("Error releasing video device");
                return false;
            }

            if (!ReleaseAudioDevices())
            {
                _logger.Error("Error releasing audio device");
                return false;
            }

            if (OnReleasedDevices != null)
                _uiDispatcher.BeginInvoke(OnReleasedDevices);

            return true;
        }

        /// <summary>
        /// Reapplies the configured mic, speaker and camera. The results of those selections are
        /// not checked, so true means only that the guard let the call through.
        /// </summary>
        public bool AcquireDevices()
        {
            if (!_isCustomizedUserInterface && _isZoomDevicesInitialized)
            {
                return false;
            }

            SetDevices();

            return true;
        }

        /// <summary>
        /// Handles the push-to-talk key. Returns true even when the feature is off and nothing
        /// changed.
        /// </summary>
        public bool UpdateSpaceKeyStatus(bool down)
        {
            if (!_isCustomizedUserInterface && _isZoomDevicesInitialized)
            {
                return false;
            }

            // Push-to-talk: a key press unmutes only if muted; a release always mutes. Nothing
            // happens outside a meeting.
            if (_settings.Audio.EnableZoomHoldSpaceKeyToSpeak)
            {
                if (down)
                {
                    if (_isMicMuted)
                    {
                        // Further presses while already unmuted send nothing more to the SDK.
                        MuteMicInternallyWhileInMeeting(false);
                    }
                }
                else
                {
                    // A release mutes even if the mic was unmuted before the press, so inside a
                    // meeting push-to-talk always leaves the mic muted afterwards.
                    MuteMicInternallyWhileInMeeting(true);
                }
            }

            return true;
        }

        /// <summary>
        /// Switches between speakerphone and headset by storing the mode and reselecting the mic
        /// and speaker by name. The completion event is queued only if selection succeeded.
        /// </summary>
        public bool SetAudioMode(AudioSettings.Mode audioMode)
        {
            if (!_isCustomizedUserInterface && _isZoomDevicesInitialized)
            {
                return false;
            }

            // Stored before devices are chosen, because SetAudioDevices picks mic and speaker
            // names from this mode.
            _audioMode = audioMode;

            // On failure, the new mode stays stored, so the next device selection uses it even
            // though this call returned false.
            if (!SetAudioDevices())
            {
                return false;
            }

            if (SetAudioModeCompleted != null)
                _uiDispatcher.BeginInvoke(SetAudioModeCompleted, audioMode);

            return true;
        }

        /// <summary>
        /// Selects the next camera in a round robin over the enabled and existing cameras, matching
        /// each one by hardware id in the SDK camera list.
        /// </summary>
        public bool SwitchLocalCamera()
        {
            // Only cameras both enabled and present take part in the cycle.
            var videoDevices = Globals.Settings.Video.Devices?.Where(d => d.Enabled && d.Exists).ToList();
            // Null only when settings hold no device list at all; an empty list passes this check.
            if (videoDevices == null)
            {
                _logger.Error("There is not an enabled camera [SwitchLocalCamera]");
                return false;
            }
            // Wraps the cycle: with three cameras the index runs 0, 1, 2, then back to 0. An empty
            // list leaves it at 0, ElementAtOrDefault gives null, and the error branch logs.
            if (_nextVideoDeviceId >= videoDevices.Count())
            {
                _nextVideoDeviceId = 0;
            }

            var videoDevice = videoDevices.ElementAtOrDefault(_nextVideoDeviceId);
            // The index is advanced before the lookup succeeds, so a camera the SDK lacks is
            // skipped on the next call.
            _nextVideoDeviceId++;
            // The SDK camera list is fetched after the index moves, so a missing SDK list also
            // uses up a step of the cycle.
            var cameraList = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetVideoSettings().GetCameraList();

            if (cameraList != null && videoDevice != null)
            {
                // Cameras are matched by hardware id, not name, because names may repeat.
                ICameraInfoDotNetWrap camera = cameraList.FirstOrDefault(c => c.GetDeviceId() == videoDevice?.HardwareId);
                if (camera == null)
                {
                    _logger.Error("Error switching  camera invalid device");
                    return false;
                }

                // SelectCamera receives the SDK's own id for the matched camera, which equals the
                // settings hardware id because of the match above.
                var error = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetVideoSettings().SelectCamera(camera?.GetDeviceId());

                if (error != 0)
                {
                    _logger.Error($"Error switching  camera: {error}");
                    return false;
                }

                // The logged index is already the next one, so after choosing the first camera it
                // reads 1.
                _logger.Info($"Current local camera {camera?.GetDeviceName()}; index {_nextVideoDeviceId} [SwitchLocalCamera]");
            }
            else
                _logger.Error("Not valid camera list or video device [SwitchLocalCamera]");


            // Completion is posted and true returned even when no camera could be chosen; only a
            // missing match or a select error returns false.
            if (SwitchLocalCameraCompleted != null)
                _uiDispatcher.BeginInvoke(SwitchLocalCameraCompleted);

            return true;
        }

        /// <summary>
        /// Reads the speaker level in SDK units through a pointer to a local. The SDK result goes
        /// to _lastSdkError rather than being returned. Taking a local's address needs no fixed
        /// statement, because locals do not move.
        /// </summary>
        private static unsafe float GetAudioSettingsSpeakerVolume()
        {
            float speakerLevel = 0;
            // The SDK writes through the pointer into this local before the call returns.
            float* levelPtr = &speakerLevel;

            _lastSdkError = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().GetSpeakerVol(levelPtr);
            return speakerLevel;
        }

        /// <summary>
        /// Reads the speaker volume and delivers it scaled to 0..100 through
        /// GetSpeakerVolumeCompleted. Returns false when no speaker is selected, on an SDK error,
        /// or on an exception.
        /// </summary>
        public bool GetSpeakerVolume()
        {
            if (!_isCustomizedUserInterface && _isZoomDevicesInitialized)
            {
                return false;
            }

            // The selected-speaker lookup also queues SpeakerDeviceExist, so this check notifies
            // listeners on every call.
            if (GetSelectedZoomSpeaker() == null)
            {
                _logger.Error("There is not an available selected speaker");
                return false;
            }

            try
            {
                _logger.Info("Get speaker volume called");
                _logger.Info("Get speaker volume [Called]");
                float volume = GetAudioSettingsSpeakerVolume();

                // The level comes back in a local, but only _lastSdkError tells whether it is
                // valid; on an error the value is discarded.
                if (_lastSdkError != SDKError.SDKERR_SUCCESS)
                {
                    _logger.Error($"Error getting speaker volume: {_lastSdkError}");
                    return false;
                }

                _logger.Info("Get speaker volume [Ended]");
                // The SDK scale is 0 to 255, shown to users as 0 to 100; for example 128 becomes
                // (128/255)*100+0.5 = 50.7, truncated to 50.
                int scaledVolume = (int)((volume / 255.0) * 100 + 0.5);
                _logger.Info($"Read speaker level: {scaledVolume}");
                if (GetSpeakerVolumeCompleted != null)
                    _uiDispatcher.BeginInvoke(GetSpeakerVolumeCompleted, scaledVolume);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error get speaker volume native code exception: {ex.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mic counterpart of GetAudioSettingsSpeakerVolume, using the same pointer and
        /// _lastSdkError pattern.
        /// </summary>
        private static unsafe float GetAudioSettingsMicLevel()
        {
            float speakerLevel = 0;
            float* levelPtr = &speakerLevel;

            _lastSdkError = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().GetMicVol(levelPtr);
            return speakerLevel;
        }

        /// <summary>
        /// Mic counterpart of GetSpeakerVolume. The same scaling maps 255 to 100 and 0 to 0.
        /// </summary>
        public bool GetMicLevel()
        {
            if (!_isCustomizedUserInterface && _isZoomDevicesInitialized)
            {
                return false;
            }

            if (GetSelectedZoomMicrophone() == null)
            {
                _logger.Error("There is not an available selected microphone");
                return false;
            }

            try
            {
                _logger.Info("Get mic level called");
                _logger.Info($"Get mic level [Called]");
                float level = GetAudioSettingsMicLevel();

                if (_lastSdkError != SDKError.SDKERR_SUCCESS)
                {
                    _logger.Error($"Error getting mic level: {_lastSdkError}");
                    return false;
                }

                _logger.Info($"Get mic level [Ended]");
                // The level is divided by 255, multiplied by 100, increased by 0.5 and then
                // truncated. For example, 64 gives 25.6, which becomes 25.
                int scaledLevel = (int) ((level / 255.0) * 100 + 0.5);
                _logger.Info($"Read mic level: {scaledLevel}");
                if (GetMicLevelCompleted != null)
                    _uiDispatcher.BeginInvoke(GetMicLevelCompleted, scaledLevel);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error get mic level native code exception: {ex.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The level parameter is a local copy, so its address stays valid for the whole SDK call.
        /// </summary>
        private static unsafe void SetAudioSettingsMicLevel(float scaledLevel)
        {
            float* levelPtr = &scaledLevel;
            _lastSdkError = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().SetMicVol(levelPtr);
        }

        /// <summary>
        /// Sets the mic level from a 0..100 value; out-of-range values are clamped rather than
        /// rejected. A mic must be selected, or the call returns false.
        /// </summary>
        public bool SetMicLevel(int level)
        {
            if (!_isCustomizedUserInterface && _isZoomDevicesInitialized)
            {
                return false;
            }

            if (GetSelectedZoomMicrophone() == null)
            {
                _logger.Error("There is not an available selected microphone");
                return false;
            }

            try
            {
                // Clamped to 0..100 first; for example 50 becomes 50*2.55+0.5 = 128.0, and 100
                // gives 255.5, trimmed to 255 below.
                if (level < 0) { level = 0; }
                else if (level > 100) { level = 100; }
                // After the clamp, the product lies between 0.5 and 255.5, so only the top of the
                // range can exceed 255; that case is trimmed below.
                float scaledLevel = (float)((level * 255.0 / 100) + 0.5);
                if (scaledLevel > 255)
                {
                    scaledLevel = 255;
                }

                _logger.Info("Set mic level called");
                _logger.Info($"Set mic level [Called]");

                // The level is sent in SDK units. _micSdkLevelPriorToMicMute is left as it was.
                SetAudioSettingsMicLevel(scaledLevel);

                if (_lastSdkError != SDKError.SDKERR_SUCCESS)
                {
                    _logger.Error($"Error setting mic level: {_lastSdkError}");
                    return false;
                }

                _logger.Info($"Set mic level [Ended]");
                // The log truncates to int, so the logged value can be lower than the float that
                // was sent.
                _logger.Info($"Set mic level: {(int) scaledLevel}");
                if (SetMicLevelCompleted != null)
                    _uiDispatcher.BeginInvoke(SetMicLevelCompleted, level);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error set mic level native code exception: {ex.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Speaker counterpart of SetAudioSettingsMicLevel, with the same parameter-address
        /// pattern.
        /// </summary>
        private static unsafe void SetAudioSettingsSpeakerVolume(float scaledLevel)
        {
            float* levelPtr = &scaledLevel;
            _lastSdkError = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().SetSpeakerVol(levelPtr);
        }

        /// <summary>
        /// Sets the speaker volume from 0..100, clamped like SetMicLevel, and records the SDK level
        /// for later idle unmutes.
        /// </summary>
        public bool SetSpeakerVolume(int volume)
        {
            if (!_isCustomizedUserInterface && _isZoomDevicesInitialized)
            {
                return false;
            }

            if (GetSelectedZoomSpeaker() == null)
            {
                _logger.Error("There is not an available selected speaker");
                return false;
            }

            try
            {
                if (volume < 0) { volume = 0; }
                else if (volume > 100) { volume = 100; }
                float scaledVolume = (float)(volume * 255.0 / 100 + 0.5);
                if (scaledVolume > 255)
                {
                    scaledVolume = 255;
                }

                // Stored before the call so unmuting restores the last volume set, even if the set
                // then fails.
                _speakerSdkLevelPriorToSpeakerMute = scaledVolume;

                _logger.Info("Set speaker volume called");
                _logger.Info($"Set speaker volume {scaledVolume} [Called]");

                SetAudioSettingsSpeakerVolume(scaledVolume);

                if (_lastSdkError != SDKError.SDKERR_SUCCESS)
                {
                    _logger.Error($"Error setting speaker volume: {_lastSdkError}");
                    return false;
                }

                _logger.Info($"Set speaker volume [Ended]");
                _logger.Info($"Set speaker level: {(int) scaledVolume}");
                // Receives the clamped user value, so SetSpeakerVolume(-10) reports 0.
                if (SetSpeakerVolumeCompleted != null)
                    _uiDispatcher.BeginInvoke(SetSpeakerVolumeCompleted, volume);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error set speaker volume native code exception: {ex.Message}");
                return false;
            }

            return true;

        }

        /// <summary>
        /// Mutes or unmutes the speaker by volume only, and only with the customized UI. Returns
        /// true whatever the idle mute returned.
        /// </summary>
        public bool MuteSpeaker(bool mute)
        {
            // Muting the speaker only changes volume, with or without a meeting; the in-meeting
            // variant is not called here.
            if (!_isCustomizedUserInterface)
            {
                return false;
            }

            MuteSpeakerWhileIdle(mute);
            // Recorded even if the idle mute failed, so this state can drift from the device.
            _isSpeakerMuted = mute;

            if (MuteSpeakerCompleted != null)
                _uiDispatcher.BeginInvoke(MuteSpeakerCompleted, mute);

            return true;
        }

        /// <summary>
        /// Mutes or unmutes the local user's meeting audio through the audio controller. Returns
        /// true only when the SDK call succeeded, and false on an error or exception.
        /// </summary>
        private bool MuteSpeakerWhileInMeeting(bool mute)
        {
            try
            {
                if (mute)
                {
                    // User id 0 addresses the local user, so this mutes our own audio.
                    uint micUserId = 0;
                    var error = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingAudioController().MuteAudio(micUserId, true);
                    if (error != SDKError.SDKERR_SUCCESS)
                    {
                        _logger.Error($"Error muting speaker [InMeeting]: {error}");
                        return false;
                    }
                }
                else
                {
                    uint micUserId = 0;
                    var error = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingAudioController().UnMuteAudio(micUserId);
                    if (error != SDKError.SDKERR_SUCCESS)
                    {
                        _logger.Error($"Error un-muting speaker [InMeeting]: {error}");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error mute speaker while in meeting native code exception: {ex.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mutes by saving the current level and writing 0; unmutes by writing the saved level
        /// back. Returns false when no speaker is selected, on any SDK error, or on an exception.
        /// </summary>
        private bool MuteSpeakerWhileIdle(bool mute)
        {
            if (GetSelectedZoomSpeaker() == null)
            {
                _logger.Error("There is not an available selected speaker");
                return false;
            }

            try
            {
                if (mute)
                {
                    _logger.Info("Mute speaker volume while idle");
                    _logger.Info("Get speaker volume [Called]");
                    // A fresh reading is taken so that unmute restores the level in effect now,
                    // not an older one.
                    float volume = GetAudioSettingsSpeakerVolume();

                    if (_lastSdkError != SDKError.SDKERR_SUCCESS)
                    {
                        _logger.Error($"Error getting speaker volume: {_lastSdkError}");
                        return false;
                    }

                    _logger.Info($"Get speaker volume [Ended]");
                    // The current level is saved before zeroing so unmuting restores it; a second
                    // mute in a row would save 0.
                    _speakerSdkLevelPriorToSpeakerMute = volume;
                    _logger.Info($"Muting speaker sdk volume level {_speakerSdkLevelPriorToSpeakerMute}");
                    volume = 0;
                    _logger.Info($"Set speaker volume {volume} [Called]");

                    // If this set fails, the saved level has already been updated, so a later
                    // unmute still restores it.
                    SetAudioSettingsSpeakerVolume(volume);

                    if (_lastSdkError != SDKError.SDKERR_SUCCESS)
                    {
                        _logger.Error($"Error setting speaker volume: {_lastSdkError}");
                        return false;
                    }

                    _logger.Info($"Set speaker volume [Ended]");
                }
                else
                {
                    // Unmute restores the saved level, which is 0 if nothing was saved or set yet.
                    var volume = _speakerSdkLevelPriorToSpeakerMute;
                    _logger.Info($"Un-muting speaker sdk volume level {volume}");
                    _logger.Info($"Set speaker volume {volume} [Called]");

                    SetAudioSettingsSpeakerVolume(volume);

                    if (_lastSdkError != SDKError.SDKERR_SUCCESS)
                    {
                        _logger.Error($"Error setting speaker volume: {_lastSdkError}");
                        return false;
                    }

                    _logger.Info($"Set speaker volume [Ended]");
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error mute speaker while in idle native code exception: {ex.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mutes or unmutes the mic, only with the customized UI. On that path it always returns
        /// true, whatever the inner call did.
        /// </summary>
        public bool MuteMic(bool mute)
        {
            if (!_isCustomizedUserInterface)
            {
                return false;
            }

            // Idle mute lowers the mic level; in-meeting mute uses the meeting audio controller.
            if (!IsInMeeting())
            {
                MuteMicWhileIdle(mute);
            }
            else
            {
                MuteMicWhileInMeeting(mute);
            }

            // Set regardless of the result above, so it records the user's wish, and later joins
            // and device changes reapply it.
            _isMicMuted = mute;

            if (MuteMicCompleted != null)
                _uiDispatcher.BeginInvoke(MuteMicCompleted, mute);

            return true;
        }

        /// <summary>
        /// Idle mute works on the mic level itself: mute saves the level and writes 0, and unmute
        /// writes the saved level back.
        /// </summary>
        private bool MuteMicWhileIdle(bool mute)
        {
            if (!_isCustomizedUserInterface)
            {
                return false;
            }

            if (GetSelectedZoomMicrophone() == null)
            {
                _logger.Error("There is not an available selected microphone");
                return false;
            }

            try
            {
                if (mute)
                {
                    _logger.Info("Get mic level called");
                    _logger.Info($"Get mic level [Called]");
                    float micLevel = GetAudioSettingsMicLevel();

                    if (_lastSdkError != SDKError.SDKERR_SUCCESS)
                    {
                        _logger.Error($"Error getting mic level: {_lastSdkError}");
                        return false;
                    }

                    _logger.Info($"Get mic level [Ended]");
                    // Saved in SDK units, 0..255, and restored as is on unmute.
                    _micSdkLevelPriorToMicMute = micLevel;
                    micLevel = 0;
                    _logger.Info("Set mic level called");
                    _logger.Info($"Set mic level [Called]");

                    SetAudioSettingsMicLevel(micLevel);

                    if (_lastSdkError != SDKError.SDKERR_SUCCESS)
                    {
                        _logger.Error($"Error setting mic level: {_lastSdkError}");
                        return false;
                    }

                    _logger.Info($"Set mic level [Ended]");

                }
                else
                {
                    // The restored value is the last level saved by an idle mute, or 0 if nothing
                    // has been saved yet.
                    var scaledLevel = _micSdkLevelPriorToMicMute;
                    _logger.Info("Set mic level called");
                    _logger.Info($"Set mic level [Called]");

                    SetAudioSettingsMicLevel(scaledLevel);

                    if (_lastSdkError != SDKError.SDKERR_SUCCESS)
                    {
                        _logger.Error($"Error setting mic level: {_lastSdkError}");
                        return false;
                    }

                    _logger.Info($"Set mic level [Ended]");
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error mute mic native code exception: {ex.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mutes by the local user's real id, unlike the speaker variant, which passes 0. Returns
        /// false when there is no local user id, no selected mic, an SDK error or an exception.
        /// </summary>
        private bool MuteMicWhileInMeeting(bool mute)
        {
            if (!_isCustomizedUserInterface)
            {
                return false;
            }

            uint? userId = GetMeetingLocalUserId();
            // No local user id means no meeting, so there is nothing to mute.
            if (!userId.HasValue)
            {
                return false;
            }

            if (GetSelectedZoomMicrophone() == null)
            {
                _logger.Error("There is not an available selected microphone");
                return false;
            }

            try
            {
                if (mute)
                {
                    _logger.Info("Mute mic while in meeting called");
                    SDKError error = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingAudioController().MuteAudio(userId.Value, true);
                    if (error != SDKError.SDKERR_SUCCESS)
                    {
                        _logger.Error($"Error muting microphone [InMeeting]: {error}");
                        return false;
                    }
                    _logger.Info($"Mute mic while in meeting [Ended]");
                }
                else
                {
                    _logger.Info("Un-Mute mic while in meeting called");
                    SDKError error = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingAudioController().UnMuteAudio(userId.Value);
                    if (error != SDKError.SDKERR_SUCCESS)
                    {
                        _logger.Error($"Error un-muting microphone [InMeeting]: {error}");
                        return false;
                    }
                    _logger.Info($"Un-Mute mic while in meeting [Ended]");
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error mute mic native code exception: {ex.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Toggles the local video, only with the customized UI and a selected camera. Returns
        /// false when the state already matches, on an SDK error, or on an exception.
        /// </summary>
        public bool MuteLocalVideo(bool mute)
        {
            if (!_isCustomizedUserInterface)
            {
                return false;
            }

            if (GetSelectedZoomCamera() == null)
            {
                _logger.Error("There is not an available selected camera");
                return false;
            }

            try
            {
                if (mute)
                {
                    // Returns false when the video is already in the requested state, so the
                    // caller can tell no change was made.
                    if (!IsMeetingLocalUserVideoOn())
                    {
                        // Outside a meeting, IsMeetingLocalUserVideoOn is false, so a mute request
                        // ends here while an unmute request goes on to the SDK call.
                        _logger.Info("Zoom user local video is already muted");
                        return false;
                    }

                    _logger.Info("Zoom mute local video [Called]");
                    // If Instance were null, the ?. would yield a null result, which differs from
                    // success and is handled as a failure.
                    SDKError? result = CIxvoFeneDotNetWrap.Instance?.GetMeetingServiceWrap().GetMeetingVideoController().MuteVideo();
                    _logger.Info("Zoom mute local video [Ended]");
                    if (result != SDKError.SDKERR_SUCCESS) 
                    {
                        _logger.Error($"Error muting own video: {result}");
                        return false;
                    }

                    _logger.Info("Local meeting video is muted");
                }
                else
                {
                    // Mirror of the mute check: inside a meeting, an unmute with video already on
                    // returns false and queues no event.
                    if (IsMeetingLocalUserVideoOn())
                    {
                        _logger.Info("Zoom user local video is already unmuted");
                        return false;
                    }

                    _logger.Info("Zoom unmute local video [Called]");
                    SDKError? result = CIxvoFeneDotNetWrap.Instance?.GetMeetingServiceWrap().GetMeetingVideoController().UnmuteVideo();
                    _logger.Info("Zoom unmute local video [Ended]");
                    if (result != SDKError.SDKERR_SUCCESS) 
                    {
                        _logger.Error($"Error un-muting own video: {result}");
                        return false;
                    }

                    _logger.Info("Local meeting video is un-muted");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error mute video native code exception: " + ex.Message);
                return false;
            }

            if (MuteLocalVideoCompleted != null)
                _uiDispatcher.BeginInvoke(MuteLocalVideoCompleted, mute);
            return true;
        }

        /// <summary>
        /// Returns the stored flag, not the current device state.
        /// </summary>
        public bool IsSpeakerMuted()
        {
            return _isSpeakerMuted;
        }

        public bool IsMicMuted()
        {
            return _isMicMuted;
        }

        /// <summary>
        /// Returns the display names of participants other than id 0, including any encoded device
        /// id characters. An entry is null where the SDK has no user info.
        /// </summary>
        public List<string> GetMeetingParticipants()
        {
            uint[] participants = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetParticipantsList();
            List<string> deviceNames = new ();

            foreach (uint userId in participants)
            {
                // Id 0 is skipped; it stands for the local user and is not a real participant id.
                if (userId != 0)
                {
                    var userInfo = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(userId);
                    deviceNames.Add(userInfo?.GetUserNameW());
                }
            }

            return deviceNames;
        }

        /// <summary>
        /// Only reports the outcome of SDKAuth to StatusChanged. Device setup and the LoggedIn
        /// status happen in onLoginRet.
        /// </summary>
        public void onAuthenticationReturn(AuthResult authResult)
        {
            try
            {
                if (authResult == AuthResult.AUTHRET_SUCCESS)
                {
                    _logger.Info("Success authenticating with Zoom SDK");
                    if (StatusChanged != null)
                        _uiDispatcher.BeginInvoke(StatusChanged, ZoomStatus.Authenticated);
                }
                else
                {
                    _logger.Error($"Error authenticating with Zoom SDK: {authResult}");
                    if (StatusChanged != null)
                        _uiDispatcher.BeginInvoke(StatusChanged, ZoomStatus.ErrorAuthenticating);
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error callback on authentication native code exception: {ex.Message}");
            }
            finally
            {
                _logger.Info("Ended authenticating with Zoom SDK");
            }
        }

        /// <summary>
        /// Only logged; no status is raised, so callers are not told that the identity expired.
        /// </summary>
        public void onZoomIdentityExpired()
        {
            _logger.Error("Zoom identity expired");
        }

        /// <summary>
        /// Runs for each login result the SDK reports, whatever the status. With the customized UI
        /// it loads devices, applies settings once per cycle and reports LoggedIn.
        /// </summary>
        public void onLoginRet(LOGINSTATUS loginStatus, IAccountInfo pAccountInfo)
        {
            try
            {
                // A login callback leaves any current meeting first, so devices are set up from a
                // clean state.
                LeaveZoomMeeting();
                // The status is logged but not checked, so a failed login goes through the same
                // device setup.
                _logger.Info($"Zoom SDK login callback.  Status: {loginStatus}; Account display name: {pAccountInfo?.GetDisplayName()}; Account login type: {pAccountInfo?.GetLoginType()}");
                // With the SDK's own UI, nothing happens beyond the leave and the log, and
                // LoggedIn is not reported from here.
                if (_isCustomizedUserInterface)
                {
                    if (!LoadDevices())
                    {
                        _logger.Error("Error initializing Zoom SDK: Unable to load devices");
                        // This return skips setting the devices-initialized flag, so the next
                        // login retries the full setup.
                        return;
                    }
                    // Settings and device choices are applied once per login cycle; later logins
                    // only reload the device lists.
                    if (!_isZoomDevicesInitialized)
                    {
                        // Audio and video options are pushed before devices are selected; a
                        // failure in either is only logged.
                        InitializeZoomAudioSettings();
                        InitializeZoomVideoSettings();
                        SetDevices();
                    }
                    // Set even when not first initialized; this disables the device-method guard
                    // only for the SDK's own UI.
                    _isZoomDevicesInitialized = true;

                    if (StatusChanged != null)
                        _uiDispatcher.BeginInvoke(StatusChanged, ZoomStatus.LoggedIn);
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error callback on login return native code exception: {ex.Message}");
            }
            finally
            {
                _logger.Info($"Ended login with Zoom SDK");
            }
        }

        public void onLogout()
        {
            _logger.Info("Zoom SDK logout callback");
        }

        /// <summary>
        /// Routes meeting status changes to the handlers below. The result code is only logged.
        /// </summary>
        public void onMeetingStatusChanged(MeetingStatus status, int result)
        {
            try
            {
                _logger.Info($"onMeetingStatusChanged; status: {status}; result: {result}");
                switch (status)
                {
                    // Idle, ended and failed all go through MeetingEndedOrFailed, so each one
                    // reports departures and MeetingEnded.
                    case MeetingStatus.MEETING_STATUS_IDLE:
                        MeetingEndedOrFailed();
                        break;

                    // Reconnecting has no case in this switch, so it raises nothing here, even
                    // though IsMeetingConnecting counts it as connecting.
                    case MeetingStatus.MEETING_STATUS_CONNECTING:
                        if (MeetingConnecting != null)
                            _uiDispatcher.BeginInvoke(MeetingConnecting);
                        break;

                    case MeetingStatus.MEETING_STATUS_INMEETING:
                        // In meeting status
                        MeetingInProgress();
                        break;

                    case MeetingStatus.MEETING_STATUS_DISCONNECTING:
                        // Disconnecting status
                        MeetingIsDisconnecting();
                        break;

                    case MeetingStatus.MEETING_STATUS_UNKNOWN:
                        // Not used
                        break;

                    case MeetingStatus.MEETING_STATUS_LOCKED:
                        // Not used
                        break;

                    case MeetingStatus.MEETING_STATUS_UNLOCKED:
                        // Not used
                        break;

                    case MeetingStatus.MEETING_STATUS_IN_WAITING_ROOM:
                        // Not used
                        break;

                    case MeetingStatus.MEETING_STATUS_REQUEST_LOCAL_RECORDING_PRIVILEGE:
                        // Not used
                        break;

                    case MeetingStatus.MEETING_STATUS_START_LOCAL_RECORDING_DISABLED:
                        // Not used
                        break;

                    case MeetingStatus.MEETING_STATUS_WEBINAR_PROMOTE:
                        // Not used
                        break;

                    case MeetingStatus.MEETING_STATUS_WEBINAR_DEPROMOTE:
                        // Not used
                        break;

                    case MeetingStatus.MEETING_STATUS_JOIN_BO:
                        // Not used
                        break;

                    case MeetingStatus.MEETING_STATUS_ENDED:
                        MeetingEndedOrFailed();
                        break;

                    case MeetingStatus.MEETING_STATUS_FAILED:
                        MeetingEndedOrFailed();
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error callback on meeting status native code exception: {ex.Message}");
            }
            finally
            {
                _logger.Info("Ended meeting status changed Zoom SDK");
            }
        }

        /// <summary>
        /// Only logged; a host change does not update any state in this class.
        /// </summary>
        public void onHostChangeNotification(uint userId)
        {
            _logger.Info($"onHostChangeNotification; userId: {userId}");
        }

        public void onLowOrRaiseHandStatusChanged(bool isRaiseHand, uint userId)
        {
            _logger.Info($"onLowOrRaiseHandStatusChanged; isRaiseHand: {isRaiseHand}, userid: {userId}");
        }

        /// <summary>
        /// Builds a ZoomUser for each joined id and queues UserJoined. A null array returns at
        /// once, and ids the SDK cannot describe are skipped.
        /// </summary>
        public void onUserJoin(Array userIds)
        {
            if (userIds == null)
                return;

            try
            {
                // The bounds are read from the array itself, so arrays with any lower bound are
                // walked correctly.
                for (int index = userIds.GetLowerBound(0); index <= userIds.GetUpperBound(0); index++)
                {
                    // Each element is unboxed as uint. An element of another type throws
                    // InvalidCastException, which the catch below logs, and the remaining ids are
                    // not processed.
                    uint userId = (uint)userIds.GetValue(index);
                    var userInfo = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(userId);
                    if (userInfo != null)
                    {
                        string userName = userInfo.GetUserNameW();
                        var deviceId = DecodeDeviceIdFromZoomUserName(userName);
                        ZoomUser user = new ()
                        {
                            Username = userName,
                            IsHost = userInfo.IsHost(),
                            IsLocal = userInfo.IsMySelf(),
                            UserId = userInfo.GetUserID(),
                            DeviceId = deviceId
                        };

                        _logger.Info($"User joined Zoom meeting (username: {user.Username}; userId: {userId}; email: {user.Email}; host: {user.IsHost}; self: {user.IsLocal}; deviceId: {user.DeviceId})");
                        // The full participant list is logged once per joined user, so three users
                        // joining together log it three times.
                        LogCurrentMeetingParticipants();

                        if (UserJoined != null)
                            _uiDispatcher.BeginInvoke(UserJoined, user);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error callback on user join native code exception: {ex.Message}");
            }
            finally
            {
                _logger.Info("Ended user join Zoom SDK");
            }
        }

        /// <summary>
        /// Logs the ids, then reports each departing user and may end the meeting through
        /// MeetingUsersLeft.
        /// </summary>
        public void onUserLeft(Array userIds)
        {
            try
            {
                // Cast<object> lets string.Join print a non-generic Array; a null array logs "-".
                _logger.Info("onUserLeft; userIds: " + (userIds == null ? "-" : string.Join(",", userIds.Cast<object>())));
                MeetingUsersLeft(userIds);
                LogCurrentMeetingParticipants();

            }
            catch (Exception ex)
            {
                _logger.Error($"Error callback on user left native code exception: {ex.Message}");
            }
            finally
            {
                _logger.Info("Ended user left Zoom SDK");
            }
        }

        public void onUserNameChanged(uint userId, string userName)
        {
            _logger.Info($"onUserNameChanged; userId: {userId}; userName: {userName}");
        }

        public void onRecordPriviligeChanged(bool bCanRec)
        {
            try
            {
                _logger.Info($"onRecordPriviligeChanged; can record: {bCanRec}");
            }
            catch (Exception ex)
            {
                _logger.Error($"Error callback on cloud recording native code exception: {ex.Message}");
            }
            finally
            {
                _logger.Info("Ended record priviledge changed Zoom SDK");
            }
        }

        /// <summary>
        /// Local and cloud recording statuses both go to UpdateVideoRecordingType, so either one
        /// reports VideoRecordingType.Cloud while recording.
        /// </summary>
        public void onRecordingStatus(RecordingStatus status)
        {
            try
            {
                UpdateVideoRecordingType(status);
                _logger.Info($"onCloudRecordingStatus; status: {status}");
            }
            catch (Exception ex)
            {
                _logger.Error($"Error callback on cloud recording native code exception: {ex.Message}");
            }
            finally
            {
                _logger.Info("Ended recording status changed Zoom SDK");
            }
        }

        public void onCloudRecordingStatus(RecordingStatus status)
        {
            try
            {
                UpdateVideoRecordingType(status);
                _logger.Info($"onCloudRecordingStatus; status: {status}");
            }
            catch (Exception ex)
            {
                _logger.Error($"Error callback on cloud recording native code exception: {ex.Message}");
            }
            finally
            {
                _logger.Info("Ended cloud recording status changed Zoom SDK");
            }
        }

        /// <summary>
        /// Queues Cloud or None on every status change, so handlers can receive the same value
        /// repeatedly.
        /// </summary>
        private void UpdateVideoRecordingType(RecordingStatus status)
        {
            // Only start and resume count as recording; every other status, pause included,
            // reports none.
            if (status == RecordingStatus.Recording_Start ||
                status == RecordingStatus.Recording_Resume)
            {
                if (OnRecordingVideo != null)
                    _uiDispatcher.BeginInvoke(OnRecordingVideo, VideoRecordingType.Cloud);
            }
            else
            {
                if (OnRecordingVideo != null)
                    _uiDispatcher.BeginInvoke(OnRecordingVideo, VideoRecordingType.None);
            }
        }

        /// <summary>
        /// Active speaker changes are received and ignored.
        /// </summary>
        public void onUserActiveAudioChange(uint[] lstActiveAudio)
        {
        }

        /// <summary>
        /// For each status entry, joins computer audio when a remote user has no audio type. A null
        /// list is logged and ignored.
        /// </summary>
        public void onUserAudioStatusChange(IUserAudioStatusDotNetWrap[] lstAudioStatusChange)
        {
            try
            {
                if (lstAudioStatusChange == null)
                {
                    _logger.Info("onUserAudioStatusChange empty status changed list");
                    return;
                }

                foreach (IUserAudioStatusDotNetWrap userAudioStatus in lstAudioStatusChange)
                {
                    _logger.Info($"onUserAudioStatusChange; status: {userAudioStatus.GetStatus()}; audio type: {userAudioStatus.GetAudioType()}; user Id: {userAudioStatus.GetUserId()} ");
                    // A remote user who has joined with no audio is answered by joining VoIP
                    // ourselves; userAudioStatus is dereferenced in the log line before this null
                    // check.
                    if (userAudioStatus != null && userAudioStatus.GetAudioType() == AudioType.AUDIOTYPE_NONE && userAudioStatus.GetUserId() != 0)
                    {
                        _logger.Info($"Join voip [Called]");
                        // The JoinVoip result is not checked, and the call is made once per
                        // qualifying entry, so two such entries call it twice.
                        CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingAudioController().JoinVoip();
                        _logger.Info($"Join voip [Ended]");
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error callback audio status change native code exception: {ex.Message}");
            }
            finally
            {
                _logger.Info("Ended audio status changed Zoom SDK");
            }
        }

        /// <summary>
        /// Logs the destroyed container and hands it to OnVideoContainerDestroyed. Exceptions from
        /// the handler are caught and logged here.
        /// </summary>
        public void onVideoContainerDestroyed(ICustomizedVideoContainerDotNet pContainer)
        {
            try
            {
                _logger.Info($"onVideoContainerDestroyed; container: {pContainer}");
                // Invoked directly, not through the dispatcher, so the handler runs on the SDK's
                // callback thread while the container still exists.
                OnVideoContainerDestroyed?.Invoke(pContainer);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error callback on video container destroyed native code exception: {ex.Message}");
            }
            finally
            {
                _logger.Info("Ended video container destroyed Zoom SDK");
            }
        }

        /// <summary>
        /// Logs each mic in the changed list and reports existence as true once per entry. An empty
        /// array raises nothing.
        /// </summary>
        public void onComputerMicDeviceChanged(IMicInfoDotNetWrap[] newMics)
        {
            if (newMics == null)
            {
                _logger.Info("onComputerMicDeviceChanged empty status changed list");
                return;
            }

            foreach (IMicInfoDotNetWrap newMicDevice in newMics)
            {
                    _logger.Info($"onComputerMicDeviceChanged; device Id: {newMicDevice.GetDeviceId()}; device name: {newMicDevice.GetDeviceName()}; selected: {newMicDevice.IsSelectedDevice()} ");
                    // Any mic change reports that a mic exists, even if the list names none as
                    // selected.
                    if (MicrophoneDeviceExist != null)
                        _uiDispatcher.BeginInvoke(MicrophoneDeviceExist, true);

            }

        }

        /// <summary>
        /// Same handling as the mic change callback, for speakers.
        /// </summary>
        public void onComputerSpeakerDeviceChanged(ISpeakerInfoDotNetWrap[] newSpeakers)
        {
            if (newSpeakers == null)
            {
                _logger.Info("onComputerSpeakerDeviceChanged empty status changed list");
                return;
            }

            foreach (ISpeakerInfoDotNetWrap newSpeakerDevice in newSpeakers)
            {
                _logger.Info($"onComputerSpeakerDeviceChanged; device Id: {newSpeakerDevice.GetDeviceId()}; device name: {newSpeakerDevice.GetDeviceName()}; selected: {newSpeakerDevice.IsSelectedDevice()} ");
                if (SpeakerDeviceExist != null)
                    _uiDispatcher.BeginInvoke(SpeakerDeviceExist, true);
            }
        }

        /// <summary>
        /// Camera changes are only logged; no selection or event follows.
        /// </summary>
        public void onComputerCamDeviceChanged(ICameraInfoDotNetWrap[] newCameras)
        {
            if (newCameras == null)
            {
                _logger.Info("onComputerCamDeviceChanged empty status changed list");
                return;
            }

            foreach (ICameraInfoDotNetWrap newVideoDevice in newCameras)
            {
                _logger.Info($"onComputerCamDeviceChanged; device Id: {newVideoDevice.GetDeviceId()}; device name: {newVideoDevice.GetDeviceName()}; selected: {newVideoDevice.IsSelectedDevice()} ");
            }
        }

        /// <summary>
        /// Logs every user's video change but forwards only the local user's.
        /// </summary>
        public void onUserVideoStatusChange(uint userId, VideoStatus status)
        {
            _logger.Info($"onUserVideoStatusChange; user Id: {userId}; video status: {status} ");
            // IsMeetingLocalUser queries the SDK and returns false outside a meeting, so no video
            // change is forwarded then.
            if (IsMeetingLocalUser(userId) && OnLocalUserVideoStatusChanged != null)
            {
                _uiDispatcher.BeginInvoke(OnLocalUserVideoStatusChanged, status);
            }
        }

        /// <summary>
        /// Reports each departed user the SDK still describes, then strips the local name, and ends
        /// the meeting if the local user is host and effectively alone.
        /// </summary>
        private void MeetingUsersLeft(Array userIds)
        {
            if (userIds == null)
                return;

            // A foreach with a uint loop variable casts each element, so the array must hold uint
            // values.
            foreach (uint userId in userIds)
            {
                var userInfo = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(userId);
                if (userInfo != null)
                {
                    ZoomUser user = new ()
                    {
                        Username = userInfo.GetUserNameW(),
                        IsHost = userInfo.IsHost(),
                        IsLocal = userInfo.IsMySelf(),
                        UserId = userId
                    };

                    _logger.Info($"User left Zoom meeting (username: {user.Username}; userId: {userId}; email: {user.Email}; host: {user.IsHost}; self: {user.IsLocal})");
                    if (UserLeft != null)
                        _uiDispatcher.BeginInvoke(UserLeft, user);
                }
            }
            // Runs after the UserLeft events are queued, so the local name is rewritten before the
            // single-participant check below may end the meeting.
            SanitizeUnicodeCharactersFromMeetingUsername();

            // Passing true skips the three-participant branch, so after someone leaves only a
            // count of under two, or a two-entry list whose second entry is this user as host,
            // ends the meeting for everyone.
            if (IsSingleParticipantUserHostedMeetingByHimSelfOrWithSingleUser(true))
            {
                // Ends the meeting for everyone; the outcome reaches the class later through
                // onMeetingStatusChanged.
                SDKError error = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().Leave(LeaveMeetingCmd.END_MEETING);
            }
        }

        /// <summary>
        /// Answers whether the local user is effectively alone; LeaveZoomMeeting uses it to flag
        /// the leave. Returns false while IsHangingUpAndAnswering is set, for four or more entries,
        /// and for three entries when someone just left.
        /// </summary>
        private bool IsSingleParticipantUserMeetingByHimSelfOrWithSingleUser(bool userLeft)
        {
            // While a hang-up-and-answer is under way this never reports alone, so
            // LeaveZoomMeeting will not flag the later SdkEndMeeting broadcast.
            if (IsHangingUpAndAnswering)
            {
                return false;
            }
            uint[] participants = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetParticipantsList();
            int? userCount = participants?.GetLength(0);
            // A count below two, or a null list (the null comparison is false), is handled here:
            // below two is logged as invalid yet still reported as alone, so callers end or leave
            // the meeting.
            if (userCount < 2)
            {
                _logger.Error("Invalid user meeting participant count [IsSingleParticipantUserMeetingByHimSelfOrWithSingleUser]");
                return true;
            }
            else if (userCount == 2)
            {
                // User 0 resolves to the local user, whose real id is compared with the list
                // below.
                var userInfo = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(0);
                _logger.Info($"Single participant user  meeting (username: {userInfo.GetUserNameW()}; userId: {userInfo.GetUserID()}; single participant Id: {participants[0]}; host: {userInfo.IsHost()}; self: {userInfo.IsMySelf()})");
                // With two entries, the second one matching user 0's id means the only other entry
                // is not a separate person, so this user counts as alone.
                if (participants[1] == userInfo.GetUserID())
                {
                    // For example, a list {100, 200} with local id 200 returns true, while local
                    // id 100 falls through to false.
                    return true;
                }
            }
            else if (userCount == 3 && !userLeft)
            {
                var meetingUser = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(0);
                _logger.Info($"Single participant user meeting (username: {meetingUser.GetUserNameW()}; userId: {meetingUser.GetUserID()}; single participant Id: {participants[0]}; host: {meetingUser.IsHost()}; self: {meetingUser.IsMySelf()})");
                bool sameUser = false;
                // For example, {100, 200, 300} with local id 300 sets sameUser. If no non-zero
                // entry carries the local id, the result is false.
                foreach (uint userId in participants)
                {
                    if (userId != 0)
                    {
                        var userInfo = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(userId);
                        if (userInfo != null)
                        {
                            _logger.Info("Single participant " + $"User Id:{userInfo?.GetUserID()} " + "User Name:" + userInfo?.GetUserNameW() + " " + $"User Role:{userInfo?.GetUserRole()} " + $"Is Host:{userInfo?.IsHost()}");
                            if (userInfo.GetUserID() == meetingUser.GetUserID())
                            {
                                sameUser = true;
                            }
                        }
                    }
                }
                if (sameUser)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same count rules as the unhosted variant, but the two- and three-entry cases
        /// also require the local user to be host, while a count below two returns true without
        /// that test. LeaveZoomMeeting and MeetingUsersLeft both use it.
        /// </summary>
        private bool IsSingleParticipantUserHostedMeetingByHimSelfOrWithSingleUser(bool userLeft)
        {
            uint[] participants = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetParticipantsList();
            int? userCount = participants?.GetLength(0);
            if (userCount < 2)
            {
                _logger.Error("Invalid user meeting participant count [IsSingleParticipantUserHostedMeetingByHimSelfOrWithSingleUser]");
                return true;
            }
            else if (userCount == 2)
            {
                var userInfo = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(0);
                _logger.Info($"Single participant user hosted meeting (username: {userInfo.GetUserNameW()}; userId: {userInfo.GetUserID()}; single participant Id: {participants[0]}; host: {userInfo.IsHost()}; self: {userInfo.IsMySelf()})");
                // Same test as the unhosted variant, but the local user must also be host, because
                // only the host may end the meeting for all.
                if (userInfo.IsHost() && participants[1] == userInfo.GetUserID())
                {
                    return true;
                }
            }
            else if (userCount == 3 && !userLeft)
            {
                var meetingUser = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(0);
                _logger.Info($"Single participant user hosted meeting (username: {meetingUser.GetUserNameW()}; userId: {meetingUser.GetUserID()}; single participant Id: {participants[0]}; host: {meetingUser.IsHost()}; self: {meetingUser.IsMySelf()})");
                bool sameUser = false;
                foreach (uint userId in participants)
                {
                    if (userId != 0)
                    {
                        var userInfo = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(userId);
                        if (userInfo != null)
                        {
                            _logger.Info("Single participant " +
                                $"User Id:{userInfo?.GetUserID()} " +
                                "User Name:" + userInfo?.GetUserNameW() + " " +
                                $"User Role:{userInfo?.GetUserRole()} " +
                                $"Is Host:{userInfo?.IsHost()}");
                            // The host test sits inside the loop, so a non-host local user never
                            // sets sameUser.
                            if (meetingUser.IsHost() && userInfo.GetUserID() == meetingUser.GetUserID())
                            {
                                sameUser = true;
                            }
                        }
                    }
                }
                if (sameUser)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With the customized UI, only the auto-end option is set; the window options in
        /// LegacyCustomizeUI are not applied.
        /// </summary>
        private void CustomizeUI()
        {
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingConfiguration().EnableAutoEndOtherMeetingWhenStartMeeting(true);
        }

        /// <summary>
        /// Sets options of the SDK's own meeting window before each join or start, each as its
        /// call's name reads. The auto-end option matches CustomizeUI.
        /// </summary>
        private void LegacyCustomizeUI()
        {
            var configuration = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingConfiguration();
            configuration.EnableInviteButtonOnMeetingUI(false);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingConfiguration().EnableLeaveMeetingOptionForHost(false);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingConfiguration().SetSharingToolbarVisibility(false);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingConfiguration().EnableAutoEndOtherMeetingWhenStartMeeting(true);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingConfiguration().EnableEnterAndExitFullScreenButtonOnMeetingUI(false);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingConfiguration().EnableLButtonDBClick4SwitchFullScreenMode(false);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingConfiguration().RedirectClickParticipantListBTNEvent(false);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingConfiguration().RedirectClickShareBTNEvent(true);
            CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingConfiguration().DisableSplitScreenModeUIElements(true);
        }

        /// <summary>
        /// The device id rides inside the display name as zero-width characters, so other
        /// participants can read it back without it showing; an empty string is appended when
        /// encoding yields null.
        /// </summary>
        private string EncodeDeviceIdIntoZoomUserName(int deviceId) =>
            ZeroWidthCodec.Encode(deviceId.ToString()) ?? "";

        /// <summary>
        /// Reverses the encoding above; a name carrying no encoded id, or one that does not parse,
        /// yields 0, which callers treat as "not one of our devices".
        /// </summary>
        private int DecodeDeviceIdFromZoomUserName(string userName) =>
            Conversion.StringToInt(ZeroWidthCodec.Decode(userName), 0);

        /// <summary>
        /// Refreshes the three device lists from the SDK and publishes copies. Returns false only
        /// for the SDK's own UI, and treats a null SDK list as empty.
        /// </summary>
        private bool LoadDevices()
        {
            _logger.Info("Loading devices...");

            if (!_isCustomizedUserInterface)
            {
                return false;
            }

            _logger.Info("Sdk Library initialized");

            // Load speakers
            _speakerDevices.Clear();
            // Speaker, mic and camera lists are read independently, so a null list for one kind
            // still leaves the others filled.
            ISpeakerInfoDotNetWrap[] speakers = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().GetSpeakerList();
            if (speakers != null)
            {
                var deviceCounter = 0;
                foreach (ISpeakerInfoDotNetWrap speaker in speakers)
                {
                    _logger.Info($"Speaker device # {deviceCounter} Hardware : {speaker.GetDeviceId()} : {speaker.GetDeviceName()}; Selected: {speaker.IsSelectedDevice()}");
                    // The counter gives each device its position in the SDK list, and it restarts
                    // at 0 for each kind of device.
                    _speakerDevices.Add(new Device(speaker.GetDeviceId(), speaker.GetDeviceName(), speaker.IsSelectedDevice(), deviceCounter++));
                }
            }

            // Load microphones
            _micDevices.Clear();
            IMicInfoDotNetWrap[] micDevices = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().GetMicList();
            if (micDevices != null)
            {
                var deviceCounter = 0;
                foreach (IMicInfoDotNetWrap micDevice in micDevices)
                {
                    _logger.Info($"Mic device # {deviceCounter} Hardware : {micDevice.GetDeviceId()} : {micDevice.GetDeviceName()}; Selected: {micDevice.IsSelectedDevice()}");
                    _micDevices.Add(new Device(micDevice.GetDeviceId(), micDevice.GetDeviceName(), micDevice.IsSelectedDevice(), deviceCounter++));
                }
            }

            // Load video
            _videoDevices.Clear();
            ICameraInfoDotNetWrap[] videoDevices = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetVideoSettings().GetCameraList();
            if (videoDevices != null)
            {
                var deviceCounter = 0;
                foreach (ICameraInfoDotNetWrap videoDevice in videoDevices)
                {
                    _logger.Info($"Video device # {deviceCounter} Hardware : {videoDevice.GetDeviceId()} : {videoDevice.GetDeviceName()}; Selected: {videoDevice.IsSelectedDevice()}");
                    _videoDevices.Add(new Device(videoDevice.GetDeviceId(), videoDevice.GetDeviceName(), videoDevice.IsSelectedDevice(), deviceCounter++));
                }
            }

            // Copies are made with ToList, so a later load clearing the fields does not change the
            // lists a handler holds.
            if (LoadDevicesCompleted != null)
            {
                LoadDevicesCompletedArgs loadDevicesCompletedArgs = new LoadDevicesCompletedArgs();
                loadDevicesCompletedArgs.SpeakerDevices = _speakerDevices.ToList();
                loadDevicesCompletedArgs.MicDevices = _micDevices.ToList();
                loadDevicesCompletedArgs.VideoDevices = _videoDevices.ToList();
                _uiDispatcher.BeginInvoke(LoadDevicesCompleted, loadDevicesCompletedArgs);
            }

            return true;
        }

        /// <summary>
        /// Picks the mic and speaker by the names stored for the current mode, and selects them in
        /// the SDK when they differ from its current choice. Returns false on the SDK's own UI, on
        /// a select error, or on an exception.
        /// </summary>
        private bool SetAudioDevices()
        {
            if (!_isCustomizedUserInterface)
            {
                return false;
            }

            try
            {
                Device selectedMicDevice = null;
                foreach (var micDevice in _micDevices)
                {
                    // Mode picks which stored device names apply; the first device whose name
                    // matches exactly wins.
                    if (_audioMode == AudioSettings.Mode.Speakerphone)
                    {
                        // Names are compared with ==, which is exact and case-sensitive. If no
                        // device matches, no mic is chosen and the SDK keeps its current one.
                        if (micDevice.Name == _settings.Audio.SpeakerPhoneMicName)
                        {
                            selectedMicDevice = micDevice;
                            break;
                        }
                    }
                    else
                    {
                        if (micDevice.Name == _settings.Audio.HeadsetMicName)
                        {
                            selectedMicDevice = micDevice;
                            break;
                        }
                    }
                }

                Device selectedSpeakerDevice = null;
                foreach (var speakerDevice in _speakerDevices)
                {
                    if (_audioMode == AudioSettings.Mode.Speakerphone)
                    {
                        if (speakerDevice.Name == _settings.Audio.SpeakerphoneSpeakerName)
                        {
                            selectedSpeakerDevice = speakerDevice;
                            break;
                        }
                    }
                    else
                    {
                        if (speakerDevice.Name == _settings.Audio.HeadsetSpeakerName)
                        {
                            selectedSpeakerDevice = speakerDevice;
                            break;
                        }
                    }
                }

                // With no matching mic, the SDK's selection is left as it is and the method still
                // goes on to the speaker.
                if (selectedMicDevice != null)
                {
                    // The active device is read fresh from the SDK, which also queues
                    // MicrophoneDeviceExist.
                    var activeMicDevice = GetSelectedZoomMicrophone();
                    // Reselect only when the choice differs from the SDK's current one, to avoid
                    // needless switches.
                    if (activeMicDevice == null || activeMicDevice.GetDeviceId() != selectedMicDevice?.HardwareId)
                    {
                        // The mic is selected before the speaker, so a mic failure returns before
                        // the speaker is touched.
                        SDKError error = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().SelectMic(selectedMicDevice?.HardwareId, selectedMicDevice?.Name);
                        if (error != SDKError.SDKERR_SUCCESS)
                        {
                            _logger.Error($"Error selecting microphone: {selectedMicDevice.Name}; {error}");
                            return false;
                        }
                    }
                }

                if (selectedSpeakerDevice != null)
                {
                    var activeSpeakerDevice = GetSelectedZoomSpeaker();
                    if (activeSpeakerDevice == null || activeSpeakerDevice.GetDeviceId() != selectedSpeakerDevice?.HardwareId)
                    {
                        SDKError error = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().SelectSpeaker(selectedSpeakerDevice?.HardwareId,  selectedSpeakerDevice?.Name);
                        if (error != SDKError.SDKERR_SUCCESS)
                        {
                            _logger.Error($"Error selecting speaker: {selectedSpeakerDevice.Name}; {error}");
                            return false;
                        }
                    }
                }

                // After a device switch the saved mute state is reapplied, but only inside a
                // meeting.
                MuteMicInternallyWhileInMeeting(_isMicMuted);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error setting audio device native code exception: {ex.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inside a meeting, mutes through the meeting audio controller, records the state and
        /// queues MuteMicCompleted. Outside a meeting it does nothing and leaves _isMicMuted
        /// unchanged.
        /// </summary>
        private void MuteMicInternallyWhileInMeeting(bool mute)
        {
            if (IsInMeeting())
            {
                MuteMicWhileInMeeting(mute);
                // The flag follows the request even when MuteMicWhileInMeeting returned false.
                _isMicMuted = mute;
                if (MuteMicCompleted != null)
                    _uiDispatcher.BeginInvoke(MuteMicCompleted, mute);
            }
        }

        /// <summary>
        /// Asks the SDK whether the host may start cloud recording. Returns false on the SDK's own
        /// UI, outside a meeting, when no host is found, or on any SDK error.
        /// </summary>
        public bool IsCloudRecordingEnabledForCurrentMeeting()
        {
            if (!_isCustomizedUserInterface)
            {
                return false;
            }

            if (!IsInMeeting())
            {
                return false;
            }

            uint? hostUserId = GetMeetingHostUserId();
            if (!hostUserId.HasValue)
            {
                return false;
            }

            // True asks about cloud recording; the check is made for the host, who controls
            // recording.
            if (CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingRecordingController().CanStartRecording(true, hostUserId.Value) != SDKError.SDKERR_SUCCESS)
            {
                _logger.Info($"Cloud recording is not enabled for meeting host {hostUserId}");
                return false;
            }

            _logger.Info($"Cloud recording is enabled for meeting host {hostUserId}");
            return true;
        }

        /// <summary>
        /// Selects the camera marked IsSelected among the enabled cameras in settings. With none
        /// marked, it returns true without changes; it returns false on the SDK's own UI, on a
        /// select error, or on an exception.
        /// </summary>
        private bool SetVideoDevice()
        {
            if (!_isCustomizedUserInterface)
            {
                return false;
            }

            try {
                _logger.Info("Set video device called");
                // The selected camera comes from settings, not from the SDK list, and it must be
                // enabled to be considered.
                var videoDevices = Globals.Settings.Video.Devices?.Where(d => d.Enabled).ToList();
                Device videoDevice = videoDevices?.FirstOrDefault(d => d.IsSelected);
                if (videoDevice != null)
                {
                    // The next SwitchLocalCamera call starts from the camera after the selected
                    // one. This list holds every enabled camera, while SwitchLocalCamera also
                    // requires Exists, so the index can point elsewhere.
                    _nextVideoDeviceId = videoDevices.IndexOf(videoDevice) + 1;

                    // For example, with enabled cameras A, B and C and B selected, the index is
                    // set to 2, so the next SwitchLocalCamera picks C when all three exist.
                    _logger.Info("Valid camera found in settings camera name:" + videoDevice.Name + "; camera Id:" + videoDevice?.HardwareId + " [SetVideoDevice]");
                    var activeVideoDevice = GetSelectedZoomCamera();
                    // Selection is skipped when the SDK already has this camera, so repeated calls
                    // do not switch cameras again.
                    if (activeVideoDevice == null || activeVideoDevice.GetDeviceId() != videoDevice?.HardwareId)
                    {
                        _logger.Info("Select Camera Id:" + videoDevice?.HardwareId + " [Called]");

                        SDKError error = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetVideoSettings().SelectCamera(videoDevice?.HardwareId);

                        _logger.Info("Select Camera Id:" + videoDevice?.HardwareId + " [Ended]");

                        if (error != SDKError.SDKERR_SUCCESS)
                        {
                            _logger.Error($"Error selecting camera: {videoDevice.Name}; {error}");
                            return false;
                        }
                    }
                    _logger.Info("Camera Id:" + videoDevice?.HardwareId + " selected successfully");
                }
            }
                catch (Exception ex)
            {
                _logger.Error($"Error setting video device native code exception: {ex.Message}");
                return false;
            }

            return true;
        }

        private bool ReleaseVideoDevice()
        {
            return true;
        }


        /// <summary>
        /// Outside a meeting, nothing is done and true is returned.
        /// </summary>
        private bool ReleaseAudioDevices()
        {
            try
            {
                _logger.Info("Release audio device called");

                if (IsInMeeting())
                {
                    _logger.Info("Mute audio [Called]");
                    // Releasing audio means muting our own meeting audio; idle devices are left
                    // alone.
                    SDKError? error = CIxvoFeneDotNetWrap.Instance?.GetMeetingServiceWrap().GetMeetingAudioController().MuteAudio(0, true);
                    _logger.Info("Mute audio [Ended]");
                    if (error != SDKError.SDKERR_SUCCESS)
                    {
                        _logger.Error($"Error muting own audio: {error}");
                        return false;
                    }
                    _logger.Info("Meeting audio muted successfully");
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error release audio device native code exception: {ex.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies audio first, then video. Both results are discarded, so callers cannot tell
        /// whether either selection worked.
        /// </summary>
        public void SetDevices()
        {
            SetAudioDevices();
            SetVideoDevice();
        }

        /// <summary>
        /// Queries the SDK list on every call instead of the cached _speakerDevices, so it sees the
        /// SDK's current selection. Returns null when nothing is marked selected or the list is
        /// null.
        /// </summary>
        private ISpeakerInfoDotNetWrap GetSelectedZoomSpeaker()
        {
            _logger.Info("Get selected zoom speaker called");

            ISpeakerInfoDotNetWrap[] speakers = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().GetSpeakerList();
            if (speakers != null)
            {
                var deviceCounter = 0;
                foreach (ISpeakerInfoDotNetWrap speaker in speakers)
                {
                    _logger.Info($"Speaker device # {deviceCounter} Hardware : {speaker.GetDeviceId()} : {speaker.GetDeviceName()}; Selected: {speaker.IsSelectedDevice()}");
                    // The first device marked selected wins; the existence event is fired on every
                    // lookup.
                    if (speaker.IsSelectedDevice())
                    {
                        if (SpeakerDeviceExist != null)
                            _uiDispatcher.BeginInvoke(SpeakerDeviceExist, true);
                        return speaker;
                    }
                }
            }
            // Reached when no entry is selected or the list is null; listeners then receive false.
            if (SpeakerDeviceExist != null)
                _uiDispatcher.BeginInvoke(SpeakerDeviceExist, false);
            return null;
        }

        /// <summary>
        /// Mic counterpart of GetSelectedZoomSpeaker, raising the same existence events.
        /// </summary>
        private IMicInfoDotNetWrap GetSelectedZoomMicrophone()
        {
            _logger.Info("Get selected zoom microphone called");

            IMicInfoDotNetWrap[] micDevices = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().GetMicList();
            if (micDevices != null)
            {
                var deviceCounter = 0;
                foreach (IMicInfoDotNetWrap micDevice in micDevices)
                {
                    _logger.Info($"Mic device # {deviceCounter} Hardware : {micDevice.GetDeviceId()} : {micDevice.GetDeviceName()}; Selected: {micDevice.IsSelectedDevice()}");
                    if (micDevice.IsSelectedDevice())
                    {
                        if (MicrophoneDeviceExist != null)
                            _uiDispatcher.BeginInvoke(MicrophoneDeviceExist, true);
                        return micDevice;
                    }
                }
            }
            if (MicrophoneDeviceExist != null)
                _uiDispatcher.BeginInvoke(MicrophoneDeviceExist, false);
            return null;
        }

        /// <summary>
        /// Camera counterpart of the selected-device lookups, without any existence event.
        /// </summary>
        private ICameraInfoDotNetWrap GetSelectedZoomCamera()
        {
            _logger.Info("Get selected zoom camera called");

            ICameraInfoDotNetWrap[] videoDevices = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetVideoSettings().GetCameraList();
            if (videoDevices != null)
            {
                var deviceCounter = 0;
                foreach (ICameraInfoDotNetWrap videoDevice in videoDevices)
                {
                    _logger.Info($"Camera device # {deviceCounter} Hardware : {videoDevice.GetDeviceId()} : {videoDevice.GetDeviceName()}; Selected: {videoDevice.IsSelectedDevice()}");
                    if (videoDevice.IsSelectedDevice())
                    {
                        return videoDevice;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Pushes five audio options from settings to the SDK. Each failure is only logged and the
        /// rest still run, so false comes only from an exception.
        /// </summary>
        public bool InitializeZoomAudioSettings()
        {
            try
            {
                _logger.Info("Initialize audio devices called");
                bool enable = _settings.Audio.EnableZoomAlwaysMuteMicWhenJoinVoip;
                SDKError error = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().EnableAlwaysMuteMicWhenJoinVoip(enable);
                if (error != SDKError.SDKERR_SUCCESS)
                {
                    _logger.Error($"Error enable zoom always mute mic when join voip : {error}");
                }

                enable = _settings.Audio.EnableZoomAutoAdjustMic;
                error = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().EnableAutoAdjustMic(enable);
                if (error != SDKError.SDKERR_SUCCESS)
                {
                    _logger.Error($"Error enable zoom auto adjust mic : {error}");
                }

                enable = _settings.Audio.EnableZoomAutoJoinAudio;
                error = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().EnableAutoJoinAudio(enable);
                if (error != SDKError.SDKERR_SUCCESS)
                {
                    _logger.Error($"Error enable zoom auto join audio : {error}");
                }

                enable = _settings.Audio.EnableZoomHoldSpaceKeyToSpeak;
                error = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().EnableHoldSpaceKeyToSpeak(enable);
                if (error != SDKError.SDKERR_SUCCESS)
                {
                    _logger.Error($"Error enable zoom hold space key to speak : {error}");
                }

                enable = _settings.Audio.EnableZoomStereoAudio;
                error = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().EnableStereoAudio(enable);
                if (error != SDKError.SDKERR_SUCCESS)
                {
                    _logger.Error($"Error enable zoom stereo audio : {error}");
                }
                _logger.Info("Initialize audio devices ended");
            }
            catch (Exception ex)
            {
                _logger.Error($"Error Initialize audio devices native code exception: {ex.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Video counterpart of InitializeZoomAudioSettings: five video options from settings,
        /// failures logged, and false only on an exception.
        /// </summary>
        public bool InitializeZoomVideoSettings()
        {
            try
            {
                _logger.Info("Initialize video devices called");

                bool enable = _settings.Video.EnableZoomAlwaysShowNameOnVideo;
                SDKError error = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetVideoSettings().EnableAlwaysShowNameOnVideo(enable);
                if (error != SDKError.SDKERR_SUCCESS)
                {
                    _logger.Error($"Error enable zoom always show name on video : {error}");
                }

                enable = _settings.Video.EnableZoomFaceBeautyEffect;
                error = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetVideoSettings().EnableFaceBeautyEffect(enable);
                if (error != SDKError.SDKERR_SUCCESS)
                {
                    _logger.Error($"Error enable zoom face beauty effect : {error}");
                }

                enable = _settings.Video.EnableZoomVideoMirrorEffect;
                error = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetVideoSettings().EnableVideoMirrorEffect(enable);
                if (error != SDKError.SDKERR_SUCCESS)
                {
                    _logger.Error($"Error enable zoom video mirror effect : {error}");
                }

                enable = _settings.Video.EnableZoomHardwareEncode;
                error = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetVideoSettings().EnableHardwareEncode(enable);
                if (error != SDKError.SDKERR_SUCCESS)
                {
                    _logger.Error($"Error enable zoom hardware encode : {error}");
                }

                enable = _settings.Video.EnableZoomHdVideo;
                error = CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetVideoSettings().EnableHDVideo(enable);
                if (error != SDKError.SDKERR_SUCCESS)
                {
                    _logger.Error($"Error enable zoom Hd video : {error}");
                }
                _logger.Info("Initialize video devices ended");
            }
            catch (Exception ex)
            {
                _logger.Error($"Error Initialize video devices native code exception: {ex.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs when the meeting starts disconnecting, and only for the customized UI.
        /// </summary>
        private void MeetingIsDisconnecting()
        {
            if (!_isCustomizedUserInterface)
            {
                return;
            }

            // Containers are destroyed while the meeting still disconnects, before the SDK tears
            // it down.
            SDKError error = CIxvoFeneDotNetWrap.Instance.GetCustomizedUIMgrWrap().DestroyAllVideoContainer();
            // A failure to destroy the containers is only logged; the disconnect event and name
            // cleanup still follow.
            if (error != SDKError.SDKERR_SUCCESS)
            {
                _logger.Error($"Error destroying all video containers : {error}");
            }

            if (MeetingDisconnecting != null)
                _uiDispatcher.BeginInvoke(MeetingDisconnecting);

            // Removes the zero-width encoded device id, and any other non-ASCII text, from the
            // local name when leaving.
            SanitizeUnicodeCharactersFromMeetingUsername();
        }

        /// <summary>
        /// Strips non-ASCII characters from the local participant's name and sends the result to
        /// ChangeUserName. Nothing happens outside a meeting or when the name is blank.
        /// </summary>
        private void SanitizeUnicodeCharactersFromMeetingUsername()
        {
            uint? localUserId = GetMeetingLocalUserId();
            if (!localUserId.HasValue)
            {
                return;
            }
            var userInfo = GetMeetingUserInfo(localUserId);
            if (userInfo != null)
            {
                string userName = userInfo.GetUserNameW();
                // The empty check is redundant, since IsNullOrWhiteSpace already covers it.
                if (!String.IsNullOrWhiteSpace(userName) && !String.IsNullOrEmpty(userName))
                {
                    // Remove all non-ASCII characters
                    userName = Regex.Replace(userName, @"[^\u0000-\u007F]+", string.Empty);

                    // For example, "Room" plus an encoded device id becomes "Room", and "Café"
                    // becomes "Caf". A name made only of non-ASCII characters is sent as an empty
                    // string.
                    CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().ChangeUserName(localUserId.Value, userName, true);
                }

            }
        }

        /// <summary>
        /// Runs when the SDK reports the meeting in progress: queues MeetingStarted, then sets the
        /// mic mute state for the new meeting.
        /// </summary>
        private void MeetingInProgress()
        {
            if (MeetingStarted != null)
                _uiDispatcher.BeginInvoke(MeetingStarted);

            // The SDK's always-mute setting wins over the saved state; otherwise the user's last
            // choice is reapplied.
            if (CIxvoFeneDotNetWrap.Instance.GetSettingServiceWrap().GetAudioSettings().IsAlwaysMuteMicWhenJoinVoipEnabled())
            {
                MuteMicInternallyWhileInMeeting(true);
            }
            else
            {
                // Unlike the branch above, this does not raise MuteMicCompleted, since the state
                // does not change.
                MuteMicWhileInMeeting(_isMicMuted);
            }
        }

        /// <summary>
        /// Runs for idle, ended and failed statuses. It reports departures, queues MeetingEnded,
        /// then either broadcasts SdkEndMeeting or clears the remembered meeting id, and finally
        /// reports recording as None.
        /// </summary>
        private void MeetingEndedOrFailed()
        {
            // A null list is passed on, and MeetingUsersLeft returns at once without events.
            uint[] participants = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetParticipantsList();
            // The participant list is still read at this point so that every remaining user gets a
            // UserLeft before MeetingEnded.
            MeetingUsersLeft(participants);

            // MeetingEnded is queued after the UserLeft events, so handlers see the departures
            // first.
            if (MeetingEnded != null)
                _uiDispatcher.BeginInvoke(MeetingEnded);

            if (_isCustomizedUserInterface)
            {
                // This flag is set only by LeaveZoomMeeting and cleared on each join or start, so
                // it describes the meeting just left.
                if (_leftSingleParticipantUserMeetingByHimSelfOrWithSingleUser)
                {
                    // If we from the app leave meeting because we are single participant our meeting then broadcast SdkEndMeeting
                    // So all participants are notified at the same time and thus initiate re-joining another meeting at the same time
                    if (SdkEndMeeting != null)
                        _uiDispatcher.BeginInvoke(SdkEndMeeting);
                }
                else
                {
                    // Only a real end, not a failure or return to idle, clears the remembered
                    // meeting id, so a failed session can still be rejoined.
                    if (CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingStatus() == MeetingStatus.MEETING_STATUS_ENDED)
                    {
                        // Zero is written and saved at once, so the cleared id persists even if
                        // the application closes right after.
                        Telranor.eNet.Properties.Settings.Default.LastZoomMeetingId = 0;
                        Telranor.eNet.Properties.Settings.Default.Save();
                    }
                }
            }

            // Always queued last, so recording indicators are cleared after every end, failure or
            // idle status.
            if (OnRecordingVideo != null)
                _uiDispatcher.BeginInvoke(OnRecordingVideo, VideoRecordingType.None);
        }

        /// <summary>
        /// True only inside a meeting where user 0 reports as host.
        /// </summary>
        public bool IsMeetingHost()
        {
            if (!IsInMeeting())
            {
                return false;
            }
            var hostInfo = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(0);
            // A null user info throws on .Value instead of returning false.
            bool isMeetingHost = (hostInfo?.IsHost()).Value;
            if (isMeetingHost)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the given id with the real id of user 0. Returns false outside a meeting or
        /// when user 0 has no info.
        /// </summary>
        private bool IsMeetingLocalUser(uint userId)
        {
            if (!IsInMeeting())
            {
                return false;
            }
            var myUserInfo = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(0);
            bool localUserUserId = myUserInfo?.GetUserID() == userId;
            if (localUserUserId)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only inside a meeting where user 0 exists and reports video on.
        /// </summary>
        private bool IsMeetingLocalUserVideoOn()
        {
            if (!IsInMeeting())
            {
                return false;
            }
            var userInfo = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(0);
            if (userInfo != null)
            {
                bool localUserVideoOn = (userInfo?.IsVideoOn()).Value;
                if (localUserVideoOn)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the participant list in order and returns the id of the first participant
        /// reporting as host.
        /// </summary>
        private uint? GetMeetingHostUserId()
        {
            if (!IsInMeeting())
            {
                return null;
            }
            uint[] participants = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetParticipantsList();
            if (participants != null)
            {
                foreach (uint userId in participants)
                {
                    var userInfo = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(userId);
                    if (userInfo != null)
                    {
                        // The first participant found as host is returned; null if none or not in
                        // a meeting.
                        bool isUserHostUserId = (userInfo?.IsHost()).Value;
                        if (isUserHostUserId)
                        {
                            return userInfo?.GetUserID();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves user 0 to the local user's real id. Returns null outside a meeting or when the
        /// SDK has no entry for it.
        /// </summary>
        private uint? GetMeetingLocalUserId()
        {
            if (!IsInMeeting())
            {
                return null;
            }
            return CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(0)?.GetUserID();
        }

        /// <summary>
        /// A null input returns null without calling the SDK.
        /// </summary>
        private IUserInfoDotNetWrap GetMeetingUserInfo(uint? userId)
        {
            if (!userId.HasValue)
            {
                return null;
            }
            return CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(userId.Value);
        }

        /// <summary>
        /// Logs every participant with index, id, name, role and host state. Nothing is logged
        /// outside a meeting or when the list is null.
        /// </summary>
        private void LogCurrentMeetingParticipants()
        {
            if (!IsInMeeting())
            {
                return;
            }

            uint[] participants = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetParticipantsList();
            if (participants != null)
            {
                _logger.Info("------------------- Meeting participants --------------");
                int index = 0;
                foreach (uint userId in participants)
                {
                    var userInfo = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingParticipantsController().GetUserByUserID(userId);
                    _logger.Info($"Meeting participant [{index++}] " + $"User Id:{userInfo?.GetUserID()} " +"User Name:" + userInfo?.GetUserNameW() + " " + $"User Role:{userInfo?.GetUserRole()} " + $"Is Host:{userInfo?.IsHost()}");
                }
                _logger.Info("-------------------------------------------------------");
            }
        }

    }
}
