/*
 * GCM payload holding the message as a plain data object, with high priority and a unitless "0"
 * time-to-live.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PubNubSdk.Messages.Wrapper.Google
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore, NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Pn_gcm
    {
        public Message Data { get; set; }

        public string Priority { get; set; } = "high";

        public string Ttl { get; set; } = "0";
    }
}
