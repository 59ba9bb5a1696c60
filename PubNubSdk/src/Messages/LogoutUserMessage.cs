/*
 * A message that adds no members of its own and takes the LogoutUser type when constructed.
 */
namespace PubNubSdk.Messages
{
    public class LogoutUserMessage : Message
    {
        public LogoutUserMessage()
        {
            Type = MessageType.LogoutUser;
        }
    }
}
