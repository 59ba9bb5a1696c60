/*
 * Start-call Zoom message with a meeting password; its constructor sets IsVoipMessage, so the push
 * wrappers send it as VoIP.
 */
namespace PubNubSdk.Messages
{
    public class StartZoomVideoCallMessage : ZoomMessage
    {
        public StartZoomVideoCallMessage()
        {
            Type = MessageType.StartZoomVideoCall;
            IsVoipMessage = true;
        }

        public string MeetingPassword { get; set; }
    }
}
