/*
 * Update-check message: its constructor fixes the type, and it carries the update file URL and a
 * force flag.
 */
namespace PubNubSdk.Messages
{
    public class CheckForUpdateMessage : Message
    {
        public CheckForUpdateMessage()
        {
            Type = MessageType.CheckForUpdate;
        }

        public string UpdateFileUrl { get; set; } 
        public bool ForceUpdate { get; set; }
    }
}
