/*
 * Message with three integer values; the constructor fixes the type, and ToString lists X, Y and Z
 * for logging.
 */
namespace PubNubSdk.Messages
{
    public class GoToPercentageMessage : Message
    {
        public GoToPercentageMessage()
        {
            Type = MessageType.GoToPercentage;
        }

        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }

        public override string ToString()
        {
            return $"GoToPercentage: {X}, {Y}, {Z}";
        }
    }
}
