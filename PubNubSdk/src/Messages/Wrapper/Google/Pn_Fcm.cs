/*
 * FCM payload: an android object holding the message, high priority and a "0s" time-to-live; Data
 * goes through MessageStringJsonConverter rather than the default object serialization.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PubNubSdk.Messages.Wrapper.Google
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore, NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Pn_fcm
    {
        public AndroidConfig Android { get; set; }
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore, NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class AndroidConfig
    {
        [JsonConverter(typeof(MessageStringJsonConverter))]
        public Message Data { get; set; }

        public string Priority { get; set; } = "high";

        public string Ttl { get; set; } = "0s";
    }
}
