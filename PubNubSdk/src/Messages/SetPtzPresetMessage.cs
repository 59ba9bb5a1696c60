/*
 * SetPtzPreset message naming the preset slot by integer Index; ToString shows only that index.
 */
namespace PubNubSdk.Messages
{
    public class SetPtzPresetMessage : Message
    {
        public SetPtzPresetMessage()
        {
            Type = MessageType.SetPtzPreset;
        }

        public int Index { get; set; }

        public override string ToString()
        {
            return $"SetPtzPreset: {Index}";
        }
    }
}
