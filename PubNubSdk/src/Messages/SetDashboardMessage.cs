/*
 * SetDashboard message carrying its dashboard content as a raw JSON string.
 */
namespace PubNubSdk.Messages
{
    public class SetDashboardMessage : Message
    {
        public SetDashboardMessage()
        {
            Type = MessageType.SetDashboard;
        }
        
        public string Json { get; set; }
    }
}
