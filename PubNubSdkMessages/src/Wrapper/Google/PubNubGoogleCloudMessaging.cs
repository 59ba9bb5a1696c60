/*
 * Holds the Google push wrapper: the message under data, plus priority "high" and ttl "0" sent as
 * strings unless changed, with null fields left out.
 */
using Newtonsoft.Json;

namespace PubNubSdk.Messages.Wrapper.Google
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class PubNubGoogleCloudMessaging
    {
        public Message Data { get; set; }
        public string Priority { get; set; } = "high";
        public string Ttl { get; set; } = "0";
    }
}
