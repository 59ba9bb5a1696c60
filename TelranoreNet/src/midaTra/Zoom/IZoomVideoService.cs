/*
 * Contract for a meeting service whose operations mostly run asynchronously. Methods ending in
 * Async return void, and their outcomes arrive through the settable Action properties; for
 * example, GetSpeakerVolumeAsync reports its result through GetSpeakerVolumeCompleted.
 * StartZoomMeeting is the only method that returns a Task, which yields a bool. Synchronous
 * queries such as IsInMeeting and IsMicMuted return the current state directly. Set the needed
 * callbacks before issuing the matching Async call, so that the result has a listener when it
 * arrives.
 */
using System.Collections.Generic;
using System.Windows;

namespace Telranor.eNet.midaTra.Zoom
{
    public interface IZoomVideoService
    {
        /// <summary>
        /// Call-level changes arrive here together with meeting details; connection-level state
        /// uses StatusChanged with ZoomVideoStatus instead.
        /// </summary>
        System.Action<ZoomVideoCallStatus, ZoomMeetingInfo> CallStatusChanged { get; set; }
        System.Action<ZoomVideoStatus> StatusChanged { get; set; }

        System.Action<LoadDevicesCompletedArgs> LoadDevicesCompleted { get; set; }
        System.Action<AudioSettings.Mode> SetAudioModeCompleted { get; set; }
        System.Action<int> GetSpeakerVolumeCompleted { get; set; }
        System.Action<int> GetMicLevelCompleted { get; set; }
        System.Action<int> SetSpeakerVolumeCompleted { get; set; }
        System.Action<int> SetMicLevelCompleted { get; set; }
        System.Action<bool> MuteSpeakerCompleted { get; set; }
        System.Action<bool> MuteMicCompleted { get; set; }
        System.Action ReleasedDevices { get; set; }
        System.Action<VideoRecordingType> RecordingVideo { get; set; }

        System.Action<ZoomUser> UserJoined { get; set; }
        System.Action<ZoomUser> UserLeft { get; set; }
        System.Action MeetingEnded { get; set; }
        System.Action<DALVOBEX.ICustomizedVideoContainerDotNet> VideoContainerDestroyed { get; set; }
        System.Action<DALVOBEX.VideoStatus> LocalUserVideoStatusChanged { get; set; }
        System.Action SwitchLocalCameraCompleted { get; set; }

        System.Action<bool> SpeakerDeviceExist { get; set; }
        System.Action<bool> MicrophoneDeviceExist { get; set; }

        /// <summary>
        /// The join, ask-to-join and hang-up-and-join calls take the Contact to act on, while start
        /// and add take lists of ZoomParticipant.
        /// </summary>
        void JoinZoomMeetingAsync(Contact contact);
        System.Threading.Tasks.Task<bool> StartZoomMeeting(List<ZoomParticipant> callees);
        void LeaveZoomMeetingAsync();
        void AskToJoinZoomMeetingAsync(Contact contact);
        void RejectZoomMeetingAsync();
        void HangupAndJoinZoomMeetingAsync(Contact contact);
        bool BusyZoomMeeting(string meetingNumber, int fromDeviceId);

        void AddToZoomMeetingAsync(List<ZoomParticipant> callees);

        void ReleaseZoomDevicesAsync();
        void AcquireZoomDevicesAsync();

        History.CallDirection GetCallDirection();

        /// <summary>
        /// The Async getters return nothing; read their values from the matching Completed
        /// callbacks, while IsSpeakerMuted and IsMicMuted answer immediately.
        /// </summary>
        void SetAudioModeAsync(AudioSettings.Mode mode);
        void SwitchLocalCameraAsync();
        void GetSpeakerVolumeAsync();
        void GetMicLevelAsync();
        void SetSpeakerVolumeAsync(int volume);
        void SetMicLevelAsync(int level);
        void MuteSpeakerAsync(bool mute);
        bool IsSpeakerMuted();
        void MuteMicAsync(bool mute);
        bool IsMicMuted();

        void MuteLocalVideoAsync(bool mute);

        bool IsInMeeting();
        bool IsMeetingConnecting();
        bool IsInConference();
        bool IsCloudRecordingEnabledForCurrentMeeting();
        bool IsHangingUpAndAnswering();
        bool IsAlreadyInCall(List<Contact> contacts);
        void UpdateSpaceKeyStatusAsync(bool down);


        bool InitializeZoomSettings(ChangedSettings changedSettings);
        bool InitializeZoomSettings();
        void UniInitialize(bool isClosing = false);
    }
}
