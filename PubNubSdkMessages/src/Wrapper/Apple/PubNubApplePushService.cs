/*
 * Wraps an Apple payload so that it serializes under the camel-cased key aps; a null payload is
 * omitted.
 */
using Newtonsoft.Json;

namespace PubNubSdk.Messages.Wrapper.Apple
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class PubNubApplePushService
    {
        public ApplePushService Aps { get; set; }
    }
}
