/*
 * Alert message with a string action, alert type and item id; the constructor fixes the type, and
 * ToString joins the three fields with hyphens for logging.
 */
namespace PubNubSdk.Messages
{
    public class HandleAlertMessage : Message
    {
        public HandleAlertMessage()
        {
            Type = MessageType.HandleAlert;
        }

        public string Action { get; set; }
        public string AlertType { get; set; }
        public string ItemId { get; set; }

        public override string ToString()
        {
            return "HandleAlertMessage: " + Action + "-" + AlertType + "-" + ItemId;
        }
    }
}
