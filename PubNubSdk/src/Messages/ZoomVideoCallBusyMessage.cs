/*
 * Zoom call message whose constructor sets its type to ZoomVideoCallBusy.
 */
namespace PubNubSdk.Messages
{
    public class ZoomVideoCallBusyMessage : ZoomMessage
    {
        public ZoomVideoCallBusyMessage()
        {
            Type = MessageType.ZoomVideoCallBusy;
        }
    }
}
