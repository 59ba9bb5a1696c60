/*
 * Contract for the call-control layer a UI drives: dialing, answering, holding and hanging up
 * calls, audio and camera device control, instant messages and full-screen video. Incoming events
 * and state changes come back through the settable Action properties and the OnNewCallHistoryItem
 * event, not through return values. GetVideoService exposes the underlying IZoomVideoService,
 * whose completion callbacks carry the results of its asynchronous audio and device calls.
 */
using Telranor.eNet.midaTra.History;
using Telranor.eNet.midaTra.Zoom;
using System.Collections.Generic;

namespace Telranor.eNet.midaTra
{
    public interface IVideoContainerService
    {
        event OnNewCallHistoryItemHandler OnNewCallHistoryItem;

        System.Action OnAnsweredCall { get; set; }
        System.Action OnHangupCall { get; set; }
        System.Action OnReleasedDevices { get; set; }

        void AddStatus(Status.Ids statusId);
        void Uninitialize(bool isClosing = false);
        void Dial(List<Contact> contacts);
        void Hold(bool hold);
        void HangUp();
        void HangUp(bool isHangUpBlinking);
        void HangUpAndAnswer(Contact contact);
        void HangUpAndJoin(Contact contact);
        void AskToJoin(Contact contact);
        void SetAudioMode(AudioSettings.Mode mode);
        void SetSpeakerVolume(int volume);
        /// <summary>
        /// Returns void, so the volume has to reach the caller another way, such as a completion
        /// callback; GetMicLevel works the same.
        /// </summary>
        void GetSpeakerVolume();
        void MuteSpeaker(bool mute);
        bool IsSpeakerMuted();
        void SetMicLevel(int level);
        void GetMicLevel();
        void MuteMic(bool mute);
        bool IsMicMuted();
        void SwitchLocalCamera();
        void ReleaseDevices();
        void AcquireDevices();

        void ApplySettingsWithoutRestart(ChangedSettings changedSettings);
        void UsbDevicesChanged();

        void ExitFullScreenLayout();

        void ExecuteCameraImCommand(ImCommand command);
        void SendIm(ImCommand command);
        void SendIm(string message);

        void Answer(Contact contact);
        void RejectOrHangUpCall(bool isIncoming);
        void FullScreenVideo(VideoControl videoControl);
        void ExitFullScreenVideo(VideoControl videoControl);

        Zoom.IZoomVideoService GetVideoService();

        /// <summary>
        /// Lifecycle notifications for incoming calls, server connection and meetings, which a
        /// caller receives by setting these properties.
        /// </summary>
        System.Action<int> OnIncomingZoomCall { get; set; }
        System.Action<int> OnIncomingZoomCallWhileInCall { get; set; }
        System.Action<int, string> OnIncomingJoinVideoCall { get; set; }
        System.Action OnInitializingZoomServerConnection { get; set; }
        System.Action OnConnectedToZoomServer { get; set; }
        System.Action OnErrorConnectingToZoomServer { get; set; }
        System.Action OnZoomVideoMeetingStarted { get; set; }
		System.Action OnZoomVideoMeetingEnded { get; set; }
    }
}
