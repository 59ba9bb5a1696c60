using System;
using Newtonsoft.Json;

namespace PubNubSdk.Messages.Wrapper.Google
{
    /// <summary>
    /// Writes a message as a JSON string that holds the message's own JSON. Payloads are only
    /// written, never read back, so reading is not supported.
    /// </summary>
    public class MessageStringJsonConverter : JsonConverter
    {
        public override bool CanRead => false;

        public override bool CanConvert(Type objectType)
        {
            return typeof(Message).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(JsonConvert.SerializeObject(value));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
