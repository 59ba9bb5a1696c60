/*
 * Message with a preset index and an optional speed; ToString shows only the index, so the speed
 * never appears in logs.
 */
namespace PubNubSdk.Messages
{
    public class GoToPtzPresetMessage : Message
    {
        public GoToPtzPresetMessage()
        {
            Type = MessageType.GoToPtzPreset;
        }

        public int Index { get; set; }
        public float? Speed { get; set; }

        public override string ToString()
        {
            return $"GoToPtzPreset: {Index}";
        }
    }
}
