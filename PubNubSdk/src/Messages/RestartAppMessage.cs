/*
 * Payload-free message whose constructor sets its type to RestartApp.
 */
namespace PubNubSdk.Messages
{
    public class RestartAppMessage : Message
    {
        public RestartAppMessage()
        {
            Type = MessageType.RestartApp;
        }
    }
}
