/*
 * ZoomMessage subtype that fixes its type to JoinZoomVideoCall and adds a meeting password.
 */
namespace PubNubSdk.Messages
{
    public class JoinZoomVideoCallMessage : ZoomMessage
    {
        public JoinZoomVideoCallMessage()
        {
            Type = MessageType.JoinZoomVideoCall;
        }

        public string MeetingPassword { get; set; }
    }
}
