/*
 * Payload-free message whose constructor sets its type to ReloginUser.
 */
namespace PubNubSdk.Messages
{
    public class ReloginUserMessage : Message
    {
        public ReloginUserMessage()
        {
            Type = MessageType.ReloginUser;
        }
    }
}
