// Stand-in for the meeting SDK's .NET wrapper (DALVOBEX): the service and info interfaces, with the
// members that TelranoreNet's video code calls.
using System;

namespace DALVOBEX
{
    public interface IAccountInfo
    {
        string GetDisplayName();
        LoginType GetLoginType();
    }

    public interface IChatMsgInfoDotNetWrap
    {
        string GetContent();
    }

    public interface IUserInfoDotNetWrap
    {
        uint GetUserID();
        string GetUserNameW();
        UserRole GetUserRole();
        bool IsHost();
        bool IsMySelf();
        bool IsVideoOn();
        bool IsInWaitingRoom();
    }

    public interface IMeetingInfoDotNetWrap
    {
        ulong GetMeetingNumber();
    }

    public interface IUserAudioStatusDotNetWrap
    {
        uint GetUserId();
        AudioStatus GetStatus();
        AudioType GetAudioType();
    }

    public interface IMicInfoDotNetWrap
    {
        string GetDeviceId();
        string GetDeviceName();
        bool IsSelectedDevice();
    }

    public interface ISpeakerInfoDotNetWrap
    {
        string GetDeviceId();
        string GetDeviceName();
        bool IsSelectedDevice();
    }

    public interface ICameraInfoDotNetWrap
    {
        string GetDeviceId();
        string GetDeviceName();
        bool IsSelectedDevice();
    }

    public interface IAuthServiceDotNetWrap
    {
        SDKError SDKAuth(AuthParam authParam);
        AuthResult GetAuthResult();
        LOGINSTATUS GetLoginStatus();
        SDKError LogOut();
        void Add_CB_onAuthenticationReturn(onAuthenticationReturn cb);
        void Remove_CB_onAuthenticationReturn(onAuthenticationReturn cb);
        void Add_CB_onLoginRet(onLoginRet cb);
        void Remove_CB_onLoginRet(onLoginRet cb);
        void Add_CB_onLogout(onLogout cb);
        void Remove_CB_onLogout(onLogout cb);
        void Add_CB_onZoomIdentityExpired(onZoomIdentityExpired cb);
        void Remove_CB_onZoomIdentityExpired(onZoomIdentityExpired cb);
    }

    public interface IMeetingConfigurationDotNetWrap
    {
        void EnableInviteButtonOnMeetingUI(bool enable);
        void EnableLeaveMeetingOptionForHost(bool enable);
        void SetSharingToolbarVisibility(bool show);
        void EnableAutoEndOtherMeetingWhenStartMeeting(bool enable);
        void EnableEnterAndExitFullScreenButtonOnMeetingUI(bool enable);
        void EnableLButtonDBClick4SwitchFullScreenMode(bool enable);
        void RedirectClickParticipantListBTNEvent(bool redirect);
        void RedirectClickShareBTNEvent(bool redirect);
        void DisableSplitScreenModeUIElements(bool disable);
    }

    public interface IMeetingParticipantsControllerDotNetWrap
    {
        uint[] GetParticipantsList();
        IUserInfoDotNetWrap GetUserByUserID(uint userid);
        SDKError MakeHost(uint userid);
        SDKError AssignCoHost(uint userid);
        SDKError ChangeUserName(uint userid, string userName, bool bSaveUserName);
        void Add_CB_onHostChangeNotification(onHostChangeNotification cb);
        void Remove_CB_onHostChangeNotification(onHostChangeNotification cb);
        void Add_CB_onLowOrRaiseHandStatusChanged(onLowOrRaiseHandStatusChanged cb);
        void Remove_CB_onLowOrRaiseHandStatusChanged(onLowOrRaiseHandStatusChanged cb);
        void Add_CB_onUserJoin(onUserJoin cb);
        void Remove_CB_onUserJoin(onUserJoin cb);
        void Add_CB_onUserLeft(onUserLeft cb);
        void Remove_CB_onUserLeft(onUserLeft cb);
        void Add_CB_onUserNameChanged(onUserNameChanged cb);
        void Remove_CB_onUserNameChanged(onUserNameChanged cb);
    }

    public interface IMeetingRecordingControllerDotNetWrap
    {
        SDKError CanStartRecording(bool cloudRecording, uint userid);
        void Add_CB_onRecordingStatus(onRecordingStatus cb);
        void Remove_CB_onRecordingStatus(onRecordingStatus cb);
        void Add_CB_onCloudRecordingStatus(onCloudRecordingStatus cb);
        void Remove_CB_onCloudRecordingStatus(onCloudRecordingStatus cb);
        void Add_CB_onRecordPriviligeChanged(onRecordPriviligeChanged cb);
        void Remove_CB_onRecordPriviligeChanged(onRecordPriviligeChanged cb);
    }

    public interface IMeetingAudioControllerDotNetWrap
    {
        SDKError JoinVoip();
        SDKError MuteAudio(uint userid, bool allowUnmuteBySelf);
        SDKError UnMuteAudio(uint userid);
        void Add_CB_onUserActiveAudioChange(onUserActiveAudioChange cb);
        void Remove_CB_onUserActiveAudioChange(onUserActiveAudioChange cb);
        void Add_CB_onUserAudioStatusChange(onUserAudioStatusChange cb);
        void Remove_CB_onUserAudioStatusChange(onUserAudioStatusChange cb);
    }

    public interface IMeetingVideoControllerDotNetWrap
    {
        SDKError MuteVideo();
        SDKError UnmuteVideo();
        void Add_CB_onUserVideoStatusChange(onUserVideoStatusChange cb);
        void Remove_CB_onUserVideoStatusChange(onUserVideoStatusChange cb);
    }

    public interface IMeetingH323HelperDotNetWrap
    {
        SDKError CallOutH323(H323Device deviceInfo);
    }

    public interface IMeetingServiceDotNetWrap
    {
        SDKError Join(JoinParam joinParam);
        SDKError Start(StartParam startParam);
        SDKError Leave(LeaveMeetingCmd leaveCmd);
        MeetingStatus GetMeetingStatus();
        IMeetingInfoDotNetWrap GetMeetingInfo();
        IMeetingConfigurationDotNetWrap GetMeetingConfiguration();
        IMeetingParticipantsControllerDotNetWrap GetMeetingParticipantsController();
        IMeetingRecordingControllerDotNetWrap GetMeetingRecordingController();
        IMeetingAudioControllerDotNetWrap GetMeetingAudioController();
        IMeetingVideoControllerDotNetWrap GetMeetingVideoController();
        IMeetingH323HelperDotNetWrap GetH323Helper();
        void Add_CB_onMeetingStatusChanged(onMeetingStatusChanged cb);
        void Remove_CB_onMeetingStatusChanged(onMeetingStatusChanged cb);
    }

    public interface IAudioSettingContextDotNetWrap
    {
        IMicInfoDotNetWrap[] GetMicList();
        ISpeakerInfoDotNetWrap[] GetSpeakerList();
        SDKError SelectMic(string deviceId, string deviceName);
        SDKError SelectSpeaker(string deviceId, string deviceName);
        unsafe SDKError GetMicVol(float* value);
        unsafe SDKError SetMicVol(float* value);
        unsafe SDKError GetSpeakerVol(float* value);
        unsafe SDKError SetSpeakerVol(float* value);
        SDKError EnableAutoJoinAudio(bool enable);
        SDKError EnableAutoAdjustMic(bool enable);
        SDKError EnableStereoAudio(bool enable);
        SDKError EnableHoldSpaceKeyToSpeak(bool enable);
        SDKError EnableAlwaysMuteMicWhenJoinVoip(bool enable);
        bool IsAlwaysMuteMicWhenJoinVoipEnabled();
        void Add_CB_onComputerMicDeviceChanged(onComputerMicDeviceChanged cb);
        void Remove_CB_onComputerMicDeviceChanged(onComputerMicDeviceChanged cb);
        void Add_CB_onComputerSpeakerDeviceChanged(onComputerSpeakerDeviceChanged cb);
        void Remove_CB_onComputerSpeakerDeviceChanged(onComputerSpeakerDeviceChanged cb);
    }

    public interface IVideoSettingContextDotNetWrap
    {
        ICameraInfoDotNetWrap[] GetCameraList();
        SDKError SelectCamera(string deviceId);
        SDKError EnableVideoMirrorEffect(bool enable);
        SDKError EnableFaceBeautyEffect(bool enable);
        SDKError EnableHDVideo(bool enable);
        SDKError EnableAlwaysShowNameOnVideo(bool enable);
        SDKError EnableHardwareEncode(bool enable);
        void Add_CB_onComputerCamDeviceChanged(onComputerCamDeviceChanged cb);
        void Remove_CB_onComputerCamDeviceChanged(onComputerCamDeviceChanged cb);
    }

    public interface ISettingServiceDotNetWrap
    {
        IAudioSettingContextDotNetWrap GetAudioSettings();
        IVideoSettingContextDotNetWrap GetVideoSettings();
    }

    public interface IVideoRenderElementDotNetWrap
    {
        VideoRenderElementType GetType();
        uint GetCurrentRenderUserId();
        SDKError SetPos(RECT pos);
        SDKError Show();
        SDKError Hide();
    }

    public interface IPreviewVideoRenderElementDotNetWrap : IVideoRenderElementDotNetWrap
    {
        SDKError Start();
        SDKError Stop();
    }

    public interface IActiveVideoRenderElementDotNetWrap : IVideoRenderElementDotNetWrap
    {
        SDKError Start();
        SDKError Stop();
    }

    public interface INormalVideoRenderElementDotNetWrap : IVideoRenderElementDotNetWrap
    {
        SDKError Subscribe(uint userid);
        SDKError Unsubscribe(uint userid);
    }

    public interface ICustomizedVideoContainerDotNet
    {
        IVideoRenderElementDotNetWrap[] GetVideoElementList();
        SDKError DestroyVideoElement(IVideoRenderElementDotNetWrap element);
    }

    public interface ICustomizedVideoContainerDotNetWrap : ICustomizedVideoContainerDotNet
    {
        IVideoRenderElementDotNetWrap CreateVideoElement(VideoRenderElementType type);
        SDKError Show();
        SDKError Hide();
        SDKError Resize(RECT rc);
        void Add_CB_onLayoutNotification(onLayoutNotification cb);
        void Remove_CB_onLayoutNotification(onLayoutNotification cb);
        void Add_CB_onRenderDataTypeChanged(onRenderDataTypeChanged cb);
        void Remove_CB_onRenderDataTypeChanged(onRenderDataTypeChanged cb);
        void Add_CB_onRenderUserChanged(onRenderUserChanged cb);
        void Remove_CB_onRenderUserChanged(onRenderUserChanged cb);
        void Add_CB_onVideoRenderElementDestroyed(onVideoRenderElementDestroyed cb);
        void Remove_CB_onVideoRenderElementDestroyed(onVideoRenderElementDestroyed cb);
        void Add_CB_onWindowMsgNotification(onWindowMsgNotification cb);
        void Remove_CB_onWindowMsgNotification(onWindowMsgNotification cb);
    }

    public interface ICustomizedUIMgrDotNetWrap
    {
        SDKError HasLicense();
        ICustomizedVideoContainerDotNetWrap CreateVideoContainer(IntPtr hParentWnd, RECT rc);
        SDKError DestroyVideoContainer(ICustomizedVideoContainerDotNetWrap container);
        SDKError DestroyAllVideoContainer();
        void Add_CB_onVideoContainerDestroyed(onVideoContainerDestroyed cb);
        void Remove_CB_onVideoContainerDestroyed(onVideoContainerDestroyed cb);
    }
}
