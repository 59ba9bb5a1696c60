/*
 * Zoom call message whose constructor sets its type to RejectZoomVideoCall.
 */
namespace PubNubSdk.Messages
{
    public class RejectZoomVideoCallMessage : ZoomMessage
    {
        public RejectZoomVideoCallMessage()
        {
            Type = MessageType.RejectZoomVideoCall;
        }
    }
}
