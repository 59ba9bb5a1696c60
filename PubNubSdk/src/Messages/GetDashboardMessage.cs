/*
 * Message with no payload whose constructor only sets its type.
 */
namespace PubNubSdk.Messages
{
    public class GetDashboardMessage : Message
    {
        public GetDashboardMessage()
        {
            Type = MessageType.GetDashboard;
        }
    }
}
