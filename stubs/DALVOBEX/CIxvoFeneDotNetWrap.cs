// Stand-in for the meeting SDK's .NET wrapper (DALVOBEX.CIxvoFeneDotNetWrap). The native meeting engine
// is not here: this keeps the SDK's state in process (initialised, authenticated, one local user in a
// meeting that this process starts or joins), raises the registered callbacks on each change, lists no
// audio or video devices, and reports no licence for the customised video UI (HasLicense answers an error).
using System;

namespace DALVOBEX
{
    public class CIxvoFeneDotNetWrap
    {
        private static readonly CIxvoFeneDotNetWrap _instance = new CIxvoFeneDotNetWrap();

        public static CIxvoFeneDotNetWrap Instance => _instance;

        private readonly AuthService _auth;
        private readonly MeetingService _meeting;
        private readonly SettingService _settings = new SettingService();
        private readonly CustomizedUIMgr _customizedUI = new CustomizedUIMgr();

        internal bool IsInitialized { get; private set; }

        private CIxvoFeneDotNetWrap()
        {
            _auth = new AuthService(this);
            _meeting = new MeetingService(this);
        }

        public SDKError Initialize(InitParam initParam)
        {
            if (string.IsNullOrEmpty(initParam.web_domain))
                return SDKError.SDKERR_INVALID_PARAMETER;
            IsInitialized = true;
            return SDKError.SDKERR_SUCCESS;
        }

        public SDKError CleanUp()
        {
            if (_meeting.GetMeetingStatus() == MeetingStatus.MEETING_STATUS_INMEETING)
                _meeting.Leave(LeaveMeetingCmd.LEAVE_MEETING);
            _auth.Reset();
            IsInitialized = false;
            return SDKError.SDKERR_SUCCESS;
        }

        public IAuthServiceDotNetWrap GetAuthServiceWrap() => _auth;

        public IMeetingServiceDotNetWrap GetMeetingServiceWrap() => _meeting;

        public ISettingServiceDotNetWrap GetSettingServiceWrap() => _settings;

        public ICustomizedUIMgrDotNetWrap GetCustomizedUIMgrWrap() => _customizedUI;

        internal bool IsAuthenticated => _auth.GetAuthResult() == AuthResult.AUTHRET_SUCCESS;
    }

    internal class AuthService : IAuthServiceDotNetWrap
    {
        private readonly CIxvoFeneDotNetWrap _sdk;
        private AuthResult _authResult = AuthResult.AUTHRET_NONE;
        private onAuthenticationReturn _onAuthenticationReturn;
        private onLoginRet _onLoginRet;
        private onLogout _onLogout;
        private onZoomIdentityExpired _onZoomIdentityExpired;

        public AuthService(CIxvoFeneDotNetWrap sdk) => _sdk = sdk;

        internal void Reset() => _authResult = AuthResult.AUTHRET_NONE;

        /// <summary>
        /// Sets the result only from whether key and secret are empty, and raises
        /// onAuthenticationReturn before returning; the SDK checks the credentials with its service
        /// and reports the result later through that callback.
        /// </summary>
        public SDKError SDKAuth(AuthParam authParam)
        {
            if (!_sdk.IsInitialized)
                return SDKError.SDKERR_UNINITIALIZE;
            _authResult = string.IsNullOrEmpty(authParam.appKey) || string.IsNullOrEmpty(authParam.appSecret)
                ? AuthResult.AUTHRET_KEYORSECRETEMPTY
                : AuthResult.AUTHRET_SUCCESS;
            _onAuthenticationReturn?.Invoke(_authResult);
            return SDKError.SDKERR_SUCCESS;
        }

        public AuthResult GetAuthResult() => _authResult;

        // The stand-in has no account sign-in: meetings are joined and started without login.
        public LOGINSTATUS GetLoginStatus() => LOGINSTATUS.LOGIN_IDLE;

        public SDKError LogOut()
        {
            _onLogout?.Invoke();
            return SDKError.SDKERR_SUCCESS;
        }

        public void Add_CB_onAuthenticationReturn(onAuthenticationReturn cb) => _onAuthenticationReturn += cb;
        public void Remove_CB_onAuthenticationReturn(onAuthenticationReturn cb) => _onAuthenticationReturn -= cb;
        public void Add_CB_onLoginRet(onLoginRet cb) => _onLoginRet += cb;
        public void Remove_CB_onLoginRet(onLoginRet cb) => _onLoginRet -= cb;
        public void Add_CB_onLogout(onLogout cb) => _onLogout += cb;
        public void Remove_CB_onLogout(onLogout cb) => _onLogout -= cb;
        public void Add_CB_onZoomIdentityExpired(onZoomIdentityExpired cb) => _onZoomIdentityExpired += cb;
        public void Remove_CB_onZoomIdentityExpired(onZoomIdentityExpired cb) => _onZoomIdentityExpired -= cb;
    }

    internal class UserInfo : IUserInfoDotNetWrap
    {
        public uint UserId;
        public string UserName;
        public bool Host;
        public bool VideoOn = true;

        public uint GetUserID() => UserId;
        public string GetUserNameW() => UserName;
        public UserRole GetUserRole() => Host ? UserRole.USERROLE_HOST : UserRole.USERROLE_ATTENDEE;
        public bool IsHost() => Host;
        public bool IsMySelf() => true;
        public bool IsVideoOn() => VideoOn;
        public bool IsInWaitingRoom() => false;
    }

    internal class MeetingInfo : IMeetingInfoDotNetWrap
    {
        public ulong MeetingNumber;
        public ulong GetMeetingNumber() => MeetingNumber;
    }

    internal class UserAudioStatus : IUserAudioStatusDotNetWrap
    {
        public uint UserId;
        public AudioStatus Status;
        public uint GetUserId() => UserId;
        public AudioStatus GetStatus() => Status;
        public AudioType GetAudioType() => AudioType.AUDIOTYPE_VOIP;
    }

    internal class MeetingService : IMeetingServiceDotNetWrap, IMeetingConfigurationDotNetWrap, IMeetingParticipantsControllerDotNetWrap,
        IMeetingRecordingControllerDotNetWrap, IMeetingAudioControllerDotNetWrap, IMeetingVideoControllerDotNetWrap, IMeetingH323HelperDotNetWrap
    {
        private const uint LocalUserId = 16778240;

        private readonly CIxvoFeneDotNetWrap _sdk;
        private MeetingStatus _status = MeetingStatus.MEETING_STATUS_IDLE;
        private MeetingInfo _meetingInfo;
        private UserInfo _localUser;
        private onMeetingStatusChanged _onMeetingStatusChanged;
        private onHostChangeNotification _onHostChangeNotification;
        private onLowOrRaiseHandStatusChanged _onLowOrRaiseHandStatusChanged;
        private onUserJoin _onUserJoin;
        private onUserLeft _onUserLeft;
        private onUserNameChanged _onUserNameChanged;
        private onRecordingStatus _onRecordingStatus;
        private onCloudRecordingStatus _onCloudRecordingStatus;
        private onRecordPriviligeChanged _onRecordPriviligeChanged;
        private onUserActiveAudioChange _onUserActiveAudioChange;
        private onUserAudioStatusChange _onUserAudioStatusChange;
        private onUserVideoStatusChange _onUserVideoStatusChange;

        public MeetingService(CIxvoFeneDotNetWrap sdk) => _sdk = sdk;

        private bool InMeeting => _status == MeetingStatus.MEETING_STATUS_INMEETING;

        /// <summary>
        /// Passes through CONNECTING to INMEETING and raises every callback before returning; the
        /// SDK only begins connecting here and reports each status later, as the meeting service
        /// answers.
        /// </summary>
        private SDKError Enter(ulong meetingNumber, string userName, bool host)
        {
            if (!_sdk.IsInitialized)
                return SDKError.SDKERR_UNINITIALIZE;
            if (!_sdk.IsAuthenticated)
                return SDKError.SDKERR_UNAUTHENTICATION;
            if (meetingNumber == 0 || _status == MeetingStatus.MEETING_STATUS_INMEETING)
                return SDKError.SDKERR_WRONG_USAGE;

            _meetingInfo = new MeetingInfo { MeetingNumber = meetingNumber };
            _localUser = new UserInfo { UserId = LocalUserId, UserName = userName, Host = host };
            SetStatus(MeetingStatus.MEETING_STATUS_CONNECTING);
            SetStatus(MeetingStatus.MEETING_STATUS_INMEETING);
            _onUserJoin?.Invoke(new[] { LocalUserId });
            return SDKError.SDKERR_SUCCESS;
        }

        private void SetStatus(MeetingStatus status)
        {
            _status = status;
            _onMeetingStatusChanged?.Invoke(status, 0);
        }

        public SDKError Join(JoinParam joinParam) =>
            Enter(joinParam.apiuserJoin.meetingNumber, joinParam.apiuserJoin.userName, false);

        public SDKError Start(StartParam startParam) =>
            Enter(startParam.withoutloginStart.meetingNumber, startParam.withoutloginStart.userName, true);

        public SDKError Leave(LeaveMeetingCmd leaveCmd)
        {
            if (!InMeeting)
                return SDKError.SDKERR_WRONG_USAGE;
            if (leaveCmd == LeaveMeetingCmd.END_MEETING && !_localUser.Host)
                return SDKError.SDKERR_NO_PERMISSION;

            SetStatus(MeetingStatus.MEETING_STATUS_DISCONNECTING);
            _localUser = null;
            _meetingInfo = null;
            SetStatus(MeetingStatus.MEETING_STATUS_ENDED);
            return SDKError.SDKERR_SUCCESS;
        }

        public MeetingStatus GetMeetingStatus() => _status;
        public IMeetingInfoDotNetWrap GetMeetingInfo() => _meetingInfo;
        public IMeetingConfigurationDotNetWrap GetMeetingConfiguration() => this;
        public IMeetingParticipantsControllerDotNetWrap GetMeetingParticipantsController() => this;
        public IMeetingRecordingControllerDotNetWrap GetMeetingRecordingController() => this;
        public IMeetingAudioControllerDotNetWrap GetMeetingAudioController() => this;
        public IMeetingVideoControllerDotNetWrap GetMeetingVideoController() => this;
        public IMeetingH323HelperDotNetWrap GetH323Helper() => this;
        public void Add_CB_onMeetingStatusChanged(onMeetingStatusChanged cb) => _onMeetingStatusChanged += cb;
        public void Remove_CB_onMeetingStatusChanged(onMeetingStatusChanged cb) => _onMeetingStatusChanged -= cb;

        // Configuration of the SDK's own meeting window: there is no such window here.
        public void EnableInviteButtonOnMeetingUI(bool enable) { }
        public void EnableLeaveMeetingOptionForHost(bool enable) { }
        public void SetSharingToolbarVisibility(bool show) { }
        public void EnableAutoEndOtherMeetingWhenStartMeeting(bool enable) { }
        public void EnableEnterAndExitFullScreenButtonOnMeetingUI(bool enable) { }
        public void EnableLButtonDBClick4SwitchFullScreenMode(bool enable) { }
        public void RedirectClickParticipantListBTNEvent(bool redirect) { }
        public void RedirectClickShareBTNEvent(bool redirect) { }
        public void DisableSplitScreenModeUIElements(bool disable) { }

        public uint[] GetParticipantsList() => _localUser == null ? new uint[0] : new[] { _localUser.UserId };

        // User ID 0 means the local user.
        public IUserInfoDotNetWrap GetUserByUserID(uint userid) =>
            _localUser != null && (userid == 0 || userid == _localUser.UserId) ? _localUser : null;

        /// <summary>
        /// Always INVALID_PARAMETER in this stub, where a meeting never holds anyone but the local
        /// user; the SDK hands host or co-host to another participant.
        /// </summary>
        public SDKError MakeHost(uint userid) => SDKError.SDKERR_INVALID_PARAMETER;

        public SDKError AssignCoHost(uint userid) => SDKError.SDKERR_INVALID_PARAMETER;

        public SDKError ChangeUserName(uint userid, string userName, bool bSaveUserName)
        {
            if (!(GetUserByUserID(userid) is UserInfo user))
                return SDKError.SDKERR_INVALID_PARAMETER;
            user.UserName = userName;
            _onUserNameChanged?.Invoke(user.UserId, userName);
            return SDKError.SDKERR_SUCCESS;
        }

        public void Add_CB_onHostChangeNotification(onHostChangeNotification cb) => _onHostChangeNotification += cb;
        public void Remove_CB_onHostChangeNotification(onHostChangeNotification cb) => _onHostChangeNotification -= cb;
        public void Add_CB_onLowOrRaiseHandStatusChanged(onLowOrRaiseHandStatusChanged cb) => _onLowOrRaiseHandStatusChanged += cb;
        public void Remove_CB_onLowOrRaiseHandStatusChanged(onLowOrRaiseHandStatusChanged cb) => _onLowOrRaiseHandStatusChanged -= cb;
        public void Add_CB_onUserJoin(onUserJoin cb) => _onUserJoin += cb;
        public void Remove_CB_onUserJoin(onUserJoin cb) => _onUserJoin -= cb;
        public void Add_CB_onUserLeft(onUserLeft cb) => _onUserLeft += cb;
        public void Remove_CB_onUserLeft(onUserLeft cb) => _onUserLeft -= cb;
        public void Add_CB_onUserNameChanged(onUserNameChanged cb) => _onUserNameChanged += cb;
        public void Remove_CB_onUserNameChanged(onUserNameChanged cb) => _onUserNameChanged -= cb;

        // Recording needs the engine; only a host may ask.
        public SDKError CanStartRecording(bool cloudRecording, uint userid) =>
            _localUser != null && _localUser.Host ? SDKError.SDKERR_SUCCESS : SDKError.SDKERR_NO_PERMISSION;

        public void Add_CB_onRecordingStatus(onRecordingStatus cb) => _onRecordingStatus += cb;
        public void Remove_CB_onRecordingStatus(onRecordingStatus cb) => _onRecordingStatus -= cb;
        public void Add_CB_onCloudRecordingStatus(onCloudRecordingStatus cb) => _onCloudRecordingStatus += cb;
        public void Remove_CB_onCloudRecordingStatus(onCloudRecordingStatus cb) => _onCloudRecordingStatus -= cb;
        public void Add_CB_onRecordPriviligeChanged(onRecordPriviligeChanged cb) => _onRecordPriviligeChanged += cb;
        public void Remove_CB_onRecordPriviligeChanged(onRecordPriviligeChanged cb) => _onRecordPriviligeChanged -= cb;

        /// <summary>
        /// Connects no audio in this stub and only reports success while in a meeting; the SDK
        /// joins computer audio here.
        /// </summary>
        public SDKError JoinVoip() => InMeeting ? SDKError.SDKERR_SUCCESS : SDKError.SDKERR_WRONG_USAGE;

        /// <summary>
        /// allowUnmuteBySelf is ignored and no audio status is stored, so only the callback fires;
        /// the SDK acts on the flag.
        /// </summary>
        public SDKError MuteAudio(uint userid, bool allowUnmuteBySelf) => SetAudio(userid, AudioStatus.Audio_Muted);

        public SDKError UnMuteAudio(uint userid) => SetAudio(userid, AudioStatus.Audio_UnMuted);

        private SDKError SetAudio(uint userid, AudioStatus status)
        {
            var user = GetUserByUserID(userid);
            if (user == null)
                return SDKError.SDKERR_INVALID_PARAMETER;
            _onUserAudioStatusChange?.Invoke(new IUserAudioStatusDotNetWrap[] { new UserAudioStatus { UserId = user.GetUserID(), Status = status } });
            return SDKError.SDKERR_SUCCESS;
        }

        public void Add_CB_onUserActiveAudioChange(onUserActiveAudioChange cb) => _onUserActiveAudioChange += cb;
        public void Remove_CB_onUserActiveAudioChange(onUserActiveAudioChange cb) => _onUserActiveAudioChange -= cb;
        public void Add_CB_onUserAudioStatusChange(onUserAudioStatusChange cb) => _onUserAudioStatusChange += cb;
        public void Remove_CB_onUserAudioStatusChange(onUserAudioStatusChange cb) => _onUserAudioStatusChange -= cb;

        public SDKError MuteVideo() => SetVideo(false);

        public SDKError UnmuteVideo() => SetVideo(true);

        private SDKError SetVideo(bool on)
        {
            if (_localUser == null)
                return SDKError.SDKERR_WRONG_USAGE;
            _localUser.VideoOn = on;
            _onUserVideoStatusChange?.Invoke(_localUser.UserId, on ? VideoStatus.Video_ON : VideoStatus.Video_OFF);
            return SDKError.SDKERR_SUCCESS;
        }

        public void Add_CB_onUserVideoStatusChange(onUserVideoStatusChange cb) => _onUserVideoStatusChange += cb;
        public void Remove_CB_onUserVideoStatusChange(onUserVideoStatusChange cb) => _onUserVideoStatusChange -= cb;

        // There is no SIP or H.323 gateway here.
        public SDKError CallOutH323(H323Device deviceInfo) =>
            InMeeting && !string.IsNullOrEmpty(deviceInfo.ip) ? SDKError.SDKERR_NO_PERMISSION : SDKError.SDKERR_WRONG_USAGE;
    }

    internal class SettingService : ISettingServiceDotNetWrap, IAudioSettingContextDotNetWrap, IVideoSettingContextDotNetWrap
    {
        private float _micVolume = 100;
        private float _speakerVolume = 100;
        private bool _alwaysMuteMicWhenJoinVoip;
        private onComputerMicDeviceChanged _onComputerMicDeviceChanged;
        private onComputerSpeakerDeviceChanged _onComputerSpeakerDeviceChanged;
        private onComputerCamDeviceChanged _onComputerCamDeviceChanged;

        public IAudioSettingContextDotNetWrap GetAudioSettings() => this;
        public IVideoSettingContextDotNetWrap GetVideoSettings() => this;

        // The stand-in sees no audio or video hardware.
        public IMicInfoDotNetWrap[] GetMicList() => new IMicInfoDotNetWrap[0];
        public ISpeakerInfoDotNetWrap[] GetSpeakerList() => new ISpeakerInfoDotNetWrap[0];
        public ICameraInfoDotNetWrap[] GetCameraList() => new ICameraInfoDotNetWrap[0];
        public SDKError SelectMic(string deviceId, string deviceName) => SDKError.SDKERR_INVALID_PARAMETER;
        public SDKError SelectSpeaker(string deviceId, string deviceName) => SDKError.SDKERR_INVALID_PARAMETER;
        public SDKError SelectCamera(string deviceId) => SDKError.SDKERR_INVALID_PARAMETER;

        /// <summary>
        /// The volumes live only in these fields in this stub; the SDK applies them to the selected
        /// device.
        /// </summary>
        public unsafe SDKError GetMicVol(float* value) => Get(value, _micVolume);
        public unsafe SDKError SetMicVol(float* value) => Set(value, ref _micVolume);
        public unsafe SDKError GetSpeakerVol(float* value) => Get(value, _speakerVolume);
        public unsafe SDKError SetSpeakerVol(float* value) => Set(value, ref _speakerVolume);

        private static unsafe SDKError Get(float* value, float current)
        {
            if (value == null)
                return SDKError.SDKERR_INVALID_PARAMETER;
            *value = current;
            return SDKError.SDKERR_SUCCESS;
        }

        private static unsafe SDKError Set(float* value, ref float current)
        {
            if (value == null || *value < 0 || *value > 255)
                return SDKError.SDKERR_INVALID_PARAMETER;
            current = *value;
            return SDKError.SDKERR_SUCCESS;
        }

        /// <summary>
        /// These toggles return success but store nothing in this stub, so no later read reflects
        /// them; the SDK records each setting.
        /// </summary>
        public SDKError EnableAutoJoinAudio(bool enable) => SDKError.SDKERR_SUCCESS;
        public SDKError EnableAutoAdjustMic(bool enable) => SDKError.SDKERR_SUCCESS;
        public SDKError EnableStereoAudio(bool enable) => SDKError.SDKERR_SUCCESS;
        public SDKError EnableHoldSpaceKeyToSpeak(bool enable) => SDKError.SDKERR_SUCCESS;

        public SDKError EnableAlwaysMuteMicWhenJoinVoip(bool enable)
        {
            _alwaysMuteMicWhenJoinVoip = enable;
            return SDKError.SDKERR_SUCCESS;
        }

        public bool IsAlwaysMuteMicWhenJoinVoipEnabled() => _alwaysMuteMicWhenJoinVoip;

        public SDKError EnableVideoMirrorEffect(bool enable) => SDKError.SDKERR_SUCCESS;
        public SDKError EnableFaceBeautyEffect(bool enable) => SDKError.SDKERR_SUCCESS;
        public SDKError EnableHDVideo(bool enable) => SDKError.SDKERR_SUCCESS;
        public SDKError EnableAlwaysShowNameOnVideo(bool enable) => SDKError.SDKERR_SUCCESS;
        public SDKError EnableHardwareEncode(bool enable) => SDKError.SDKERR_SUCCESS;

        public void Add_CB_onComputerMicDeviceChanged(onComputerMicDeviceChanged cb) => _onComputerMicDeviceChanged += cb;
        public void Remove_CB_onComputerMicDeviceChanged(onComputerMicDeviceChanged cb) => _onComputerMicDeviceChanged -= cb;
        public void Add_CB_onComputerSpeakerDeviceChanged(onComputerSpeakerDeviceChanged cb) => _onComputerSpeakerDeviceChanged += cb;
        public void Remove_CB_onComputerSpeakerDeviceChanged(onComputerSpeakerDeviceChanged cb) => _onComputerSpeakerDeviceChanged -= cb;
        public void Add_CB_onComputerCamDeviceChanged(onComputerCamDeviceChanged cb) => _onComputerCamDeviceChanged += cb;
        public void Remove_CB_onComputerCamDeviceChanged(onComputerCamDeviceChanged cb) => _onComputerCamDeviceChanged -= cb;
    }

    internal class CustomizedUIMgr : ICustomizedUIMgrDotNetWrap
    {
        private onVideoContainerDestroyed _onVideoContainerDestroyed;

        // The customised video UI is licensed separately; the stand-in holds no such licence.
        public SDKError HasLicense() => SDKError.SDKERR_NO_PERMISSION;

        /// <summary>
        /// Always null in this stub, whatever window and rectangle are given; the SDK creates a
        /// video container inside that window.
        /// </summary>
        public ICustomizedVideoContainerDotNetWrap CreateVideoContainer(IntPtr hParentWnd, RECT rc) => null;

        public SDKError DestroyVideoContainer(ICustomizedVideoContainerDotNetWrap container) => SDKError.SDKERR_INVALID_PARAMETER;

        public SDKError DestroyAllVideoContainer() => SDKError.SDKERR_SUCCESS;

        public void Add_CB_onVideoContainerDestroyed(onVideoContainerDestroyed cb) => _onVideoContainerDestroyed += cb;
        public void Remove_CB_onVideoContainerDestroyed(onVideoContainerDestroyed cb) => _onVideoContainerDestroyed -= cb;
    }
}
