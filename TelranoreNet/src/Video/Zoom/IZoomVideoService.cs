/*
 * Defines the Zoom meeting service together with its status enums. Most operations are void
 * methods named Async, and a void method can't be awaited. Any result or failure from those calls
 * must therefore reach callers some other way. The interface supplies Action properties named to
 * match, such as SetMicLevelAsync and SetMicLevelCompleted. A few queries, such as mute state,
 * meeting state and call direction, return their values directly.
 */
using Telranor.eNet.Alert;
using Telranor.eNet.Authorization;
using Telranor.eNet.Video.Contacts;
using Telranor.eNet.Video.History;
using Telranor.eNet.Video.Settings;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using Telranor.eNet.Workflow.Service.Dtos;
using Telranor.eNet.Video.Controls;
using DALVOBEX;
using VelnoTor.Config;

namespace Telranor.eNet.Video.Zoom
{
    public interface IZoomVideoService
    {
        void JoinZoomMeetingAsync(Contact contact);
        /// <summary>
        /// Unlike the void Async methods, this returns Task&lt;bool&gt;, so callers can await it
        /// and read a direct outcome.
        /// </summary>
        Task<bool> StartZoomMeeting(List<ZoomParticipant> callees,
            bool isAudioOnlyCall,
            string caseClientId);

        /// <summary>
        /// This can be awaited like StartZoomMeeting, and all six parameters are required because
        /// none has a default.
        /// </summary>
        Task<bool> StartMeetingAsHost(string meetingNumber, string zak, string userName,
            int deviceId, string caseClientId, string passcode);

        void LeaveZoomMeetingAsync();
        void AskToJoinZoomMeetingAsync(Contact contact);
        void RejectZoomMeetingAsync();
        void HangupAndJoinZoomMeetingAsync(Contact contact);
        bool BusyZoomMeeting(string meetingNumber, int fromDeviceId);
        void AddToZoomMeetingAsync(List<ZoomParticipant> callees);
        void ReleaseZoomDevicesAsync();
        void AcquireZoomDevicesAsync();
        CallDirection GetCallDirection();
        void SetAudioModeAsync(AudioSettings.Mode mode);
        void SwitchLocalCameraAsync();
        void GetSpeakerVolumeAsync();
        void GetMicLevelAsync();
        void SetSpeakerVolumeAsync(int volume);
        void SetMicLevelAsync(int level);
        void MuteSpeakerAsync(bool mute);
        void MuteMicAsync(bool mute);
        void MuteLocalVideoAsync(bool mute);
        void UpdateSpaceKeyStatusAsync(bool down);
        /// <summary>
        /// InitializeZoomSettings is overloaded with and without a ChangedSettings argument.
        /// </summary>
        bool InitializeZoomSettings(Settings.ChangedSettings changedSettings);
        bool InitializeZoomSettings();
        /// <summary>
        /// Takes the same optional isClosing flag as IVideoService.Uninitialize, defaulting to
        /// false.
        /// </summary>
        void UniInitialize(bool isClosing = false);
        bool IsSpeakerMuted();
        bool IsMicMuted();
        bool IsInMeeting();
        bool IsMeetingConnecting();
        bool IsInConference();
        bool IsCloudRecordingEnabledForCurrentMeeting();
        bool IsHangingUpAndAnswering();
        bool IsAlreadyInCall(List<Contact> contacts);

        /// <summary>
        /// Each callback slot holds one delegate, so assigning with = replaces any earlier handler
        /// unless callers combine delegates themselves.
        /// </summary>
        Action<ZoomVideoCallStatus, Meeting> CallStatusChanged { get; set; }
        Action<ZoomVideoStatus> StatusChanged { get; set; }
        Action<LoadDevicesCompletedArgs> LoadDevicesCompleted { get; set; }
        Action<AudioSettings.Mode> SetAudioModeCompleted { get; set; }
        Action<int> GetSpeakerVolumeCompleted { get; set; }
        Action<int> GetMicLevelCompleted { get; set; }
        Action<int> SetSpeakerVolumeCompleted { get; set; }
        Action<int> SetMicLevelCompleted { get; set; }
        Action<bool> MuteSpeakerCompleted { get; set; }
        Action<bool> MuteMicCompleted { get; set; }
        Action ReleasedDevices { get; set; }
        Action<VideoRecordingType> RecordingVideo { get; set; }
        Action<ZoomUser, Meeting, bool> UserJoined { get; set; }
        Action<ZoomUser, Meeting> UserLeft { get; set; }
        Action MeetingEnded { get; set; }
        Action<ICustomizedVideoContainerDotNet> VideoContainerDestroyed { get; set; }
        Action<VideoStatus> LocalUserVideoStatusChanged { get; set; }
        Action SwitchLocalCameraCompleted { get; set; }
        Action<bool> SpeakerDeviceExist { get; set; }
        Action<bool> MicrophoneDeviceExist { get; set; }
        Action IdleCallTimerExpired { get; set; }
        Action<bool> MuteLocalVideoCompleted { get; set; }
    }

    /// <summary>
    /// Error is 0, so a field of this type that was never assigned reads as Error rather than a
    /// neutral value.
    /// </summary>
    public enum LeaveZoomMeetingStatus
    {
        Error,
        Left,
        End,
    }

    /// <summary>
    /// Unknown is 0, which is also the default value of an unassigned field of this type.
    /// </summary>
    public enum ZoomMeetingStatus
    {
        Unknown,
        Idle,
        InMeeting,
        Ended,
        Failed
    }

    /// <summary>
    /// Success states come first, and the error states begin at ErrorInitialize, which is 4.
    /// </summary>
    public enum ZoomStatus
    {
        Unknown,
        Initialized,
        Authenticated,
        LoggedIn,
        ErrorInitialize,
        ErrorUnInitialize,
        ErrorAuthenticating,
        ErrorJoiningMeeting,
        ErrorStartingMeeting,
        ErrorLeaveMeeting,
        ErrorEndMeeting
    }

    /// <summary>
    /// Covers call progress, incoming requests and failures. Unknown is 0 and Error is the last
    /// member, 17.
    /// </summary>
    public enum ZoomVideoCallStatus
    {
        Unknown,
        VideoCallConnecting,
        VideoCallStarted,
        VideoCallEnded,
        VideoCallEndedRemotely,
        VideoCallEndedLocally,
        OutgoingVideoCallAnswered,
        IncomingVideoCallAnswered,
        CannotCreateZoomMeeting,
        CannotStartZoomMeeting,
        ZoomMeetingStarted,
        IncomingVideoCallRequest,
        IncomingVideoCallRequestWhileInCall,
        VideoCallRejectRequest,
        VideoCallBusyRequest,
        JoinVideoCallRequest,
        CannotEndLastZoomMeeting,
        Error
    }

    /// <summary>
    /// The connection states take values 0 to 5, and the error values run from 6 to 11.
    /// </summary>
    public enum ZoomVideoStatus
    {
        Unknown,
        Initialized,
        Ready,
        Connecting,
        Connected,
        Disconnected,

        // Errors
        CannotInitializeIxvoFen,
        CannotAuthenticateWithMidatraService,
        CannotObtainSdkCredentials,
        CannotAuthorizeIxvoFen,
        CannotObtainZoomAccessTokens,
        DisconnectedFromPubNubService
    }
}
