/*
 * Keeps the details of an incoming call and refreshes them from each received Zoom message through
 * Update. Each update overwrites the meeting id, caller, notification text and audio flag, so a
 * null message clears them.
 */
using VelnoTor.Zoom;
using PubNubSdk.Messages;

namespace Telranor.eNet.Video.Zoom
{
    public class IncomingCall
    {
        public ZoomParticipant Caller { get; private set; } = new ZoomParticipant();
        public string MeetingId { get; private set; }
        public string NotificationText { get; private set; }
        public string MeetingPassword { get; private set; }
        public bool IsAudioCall { get; private set; }

        /// <summary>
        /// The password is set only for start or join video-call messages. Any other message leaves
        /// the previous password in place.
        /// </summary>
        public bool Update(ZoomMessage message)
        {
            MeetingId = message?.MeetingId;
            // The caller is rebuilt from scratch each time, holding only the sender's device id,
            // so any name or user id set earlier is dropped.
            Caller = new ZoomParticipant { DeviceId = message?.FromDeviceId };
            NotificationText = message?.NotificationText;
            // A null message or a null flag gives false.
            IsAudioCall = message?.IsAudioCall ?? false;

            var viMessage = message as StartZoomVideoCallMessage;
            if (viMessage != null)
            {
                MeetingPassword = viMessage?.MeetingPassword;
            }

            var rviMessage = message as JoinZoomVideoCallMessage;
            if (rviMessage != null)
            {
                MeetingPassword = rviMessage?.MeetingPassword;
            }

            // The result is true in every case.
            return true;
        }
        public IncomingCall()
        {
           
        }
    }
}
