// Stand-in for the meeting SDK's .NET wrapper (DALVOBEX): its enums, parameter structs and delegates,
// with the members that TelranoreNet's video code uses. The native SDK is not here.
using System;

namespace DALVOBEX
{
    /// <summary>
    /// Declares only the enums, parameter structs and callback delegates that the video code names,
    /// with no native calls behind them, so nothing here shows which values the SDK returns or when
    /// it raises these callbacks.
    /// </summary>
    public enum SDKError
    {
        SDKERR_SUCCESS = 0,
        SDKERR_WRONG_USAGE,
        SDKERR_INVALID_PARAMETER,
        SDKERR_UNINITIALIZE,
        SDKERR_UNAUTHENTICATION,
        SDKERR_NO_PERMISSION,
        SDKERR_UNKNOWN
    }

    public enum MeetingStatus
    {
        MEETING_STATUS_IDLE,
        MEETING_STATUS_CONNECTING,
        MEETING_STATUS_WAITINGFORHOST,
        MEETING_STATUS_INMEETING,
        MEETING_STATUS_DISCONNECTING,
        MEETING_STATUS_RECONNECTING,
        MEETING_STATUS_FAILED,
        MEETING_STATUS_ENDED,
        MEETING_STATUS_UNKNOWN,
        MEETING_STATUS_LOCKED,
        MEETING_STATUS_UNLOCKED,
        MEETING_STATUS_IN_WAITING_ROOM,
        MEETING_STATUS_WEBINAR_PROMOTE,
        MEETING_STATUS_WEBINAR_DEPROMOTE,
        MEETING_STATUS_JOIN_BO,
        MEETING_STATUS_REQUEST_LOCAL_RECORDING_PRIVILEGE,
        MEETING_STATUS_START_LOCAL_RECORDING_DISABLED
    }

    public enum AuthResult { AUTHRET_SUCCESS, AUTHRET_KEYORSECRETEMPTY, AUTHRET_NONE }

    public enum LOGINSTATUS { LOGIN_IDLE, LOGIN_PROCESSING, LOGIN_SUCCESS, LOGIN_FAILED }

    public enum LoginType { LoginType_Unknown, LoginType_SSO }

    public enum LeaveMeetingCmd { LEAVE_MEETING, END_MEETING }

    public enum SDKUserType { SDK_UT_WITHOUT_LOGIN, SDK_UT_APIUSER }

    public enum ZoomUserType { ZoomUserType_APIUSER }

    public enum UserRole { USERROLE_NONE, USERROLE_HOST, USERROLE_ATTENDEE }

    public enum AudioType { AUDIOTYPE_NONE, AUDIOTYPE_VOIP }

    public enum AudioStatus { Audio_None, Audio_Muted, Audio_UnMuted }

    public enum VideoStatus { Video_ON, Video_OFF }

    public enum RecordingStatus { Recording_Start, Recording_Stop, Recording_Pause, Recording_Resume }

    public enum VideoRenderElementType { UNKOWN, PREVIEW_VIDEO_ELEMENT, ACTIVE_VIDEO_ELEMENT, NORMAL_VIDEO_ELEMENT }

    public enum VideoRenderDataType { None, Video, Avatar }

    public enum H323DeviceType { H323DeviceType_H323, H323DeviceType_SIP }

    /// <summary>The kind of shared content (screen or application).</summary>
    public enum ShareType { SHARE_TYPE_UNKNOWN, SHARE_TYPE_AS, SHARE_TYPE_DS }

    /// <summary>A native window handle as the wrapper passes it.</summary>
    public struct HWNDDotNet
    {
        public uint value;
    }

    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public struct ConfigurableOptions
    {
        public int optionalFeatures;
    }

    public struct InitParam
    {
        public string web_domain;
        public string sdk_dll_path;
        public bool enable_log;
        public ConfigurableOptions config_opts;
    }

    public struct AuthParam
    {
        public string appKey;
        public string appSecret;
    }

    public struct JoinParam4APIUser
    {
        public ulong meetingNumber;
        public string userName;
        public string psw;
        public bool isDirectShareDesktop;
    }

    public struct JoinParam
    {
        public SDKUserType userType;
        public JoinParam4APIUser apiuserJoin;
    }

    public struct StartParam4WithoutLogin
    {
        public ulong meetingNumber;
        public string userID;
        public string userToken;
        public string userZAK;
        public string userName;
        public bool isDirectShareDesktop;
        public ZoomUserType zoomuserType;
    }

    public struct StartParam
    {
        public SDKUserType userType;
        public StartParam4WithoutLogin withoutloginStart;
    }

    public struct H323Device
    {
        public string name;
        public string ip;
        public H323DeviceType type;
    }

    public delegate void onAuthenticationReturn(AuthResult ret);
    public delegate void onLoginRet(LOGINSTATUS ret, IAccountInfo pAccountInfo);
    public delegate void onLogout();
    public delegate void onZoomIdentityExpired();
    public delegate void onMeetingStatusChanged(MeetingStatus status, int iResult);
    public delegate void onHostChangeNotification(uint userId);
    public delegate void onLowOrRaiseHandStatusChanged(bool bLow, uint userid);
    public delegate void onUserJoin(Array lstUserID);
    public delegate void onUserLeft(Array lstUserID);
    public delegate void onRecordingStatus(RecordingStatus status);
    public delegate void onCloudRecordingStatus(RecordingStatus status);
    public delegate void onUserActiveAudioChange(uint[] lstActiveAudio);
    public delegate void onUserAudioStatusChange(IUserAudioStatusDotNetWrap[] lstAudioStatusChange);
    public delegate void onUserVideoStatusChange(uint userId, VideoStatus status);
    public delegate void onVideoContainerDestroyed(ICustomizedVideoContainerDotNet pContainer);
    public delegate void onComputerMicDeviceChanged(IMicInfoDotNetWrap[] pNewMicList);
    public delegate void onComputerSpeakerDeviceChanged(ISpeakerInfoDotNetWrap[] pNewSpeakerList);
    public delegate void onComputerCamDeviceChanged(ICameraInfoDotNetWrap[] pNewCameraList);
    public delegate void onLayoutNotification(RECT wndClientRect);
    public delegate void onRenderDataTypeChanged(IVideoRenderElementDotNetWrap pElement, VideoRenderDataType dataType);
    public delegate void onRenderUserChanged(IVideoRenderElementDotNetWrap pElement, uint userid);
    public delegate void onVideoRenderElementDestroyed(IVideoRenderElementDotNetWrap pElement);
    public delegate void onWindowMsgNotification(uint uMsg, UIntPtr wParam, IntPtr lParam);
}
