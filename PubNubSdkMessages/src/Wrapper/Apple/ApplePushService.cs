/*
 * Builds the Apple push payload for a message as either a silent background push or a visible
 * alert, chosen only by whether NotificationText is null or empty; null fields are left out of the
 * JSON.
 */
using Newtonsoft.Json;

namespace PubNubSdk.Messages.Wrapper.Apple
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class ApplePushService
    {
        [JsonProperty(PropertyName = "content-available")]
        public int ContentAvailable { get; set; }
        [JsonProperty(PropertyName = "apns-priority")]
        public int? Priority { get; set; }
        [JsonProperty(PropertyName = "apns-push-type")]
        public string PushType { get; set; }
        public string Alert { get; set; }
        public string Sound { get; set; }
        public Message Data { get; set; }

        public ApplePushService(Message message)
        {
            bool no_notification = string.IsNullOrEmpty(message.NotificationText);
            ContentAvailable = no_notification ? 1 : 0;
            Alert = no_notification ? null : message.NotificationText;
            // Example: text "Hi" with Sound "ping" gives "ping.caf"; a null Sound leaves the sound
            // key out.
            Sound = no_notification || message.Sound == null ? null : message.Sound + ".caf";
            Priority = no_notification ? 5 : (int?)null;
            PushType = no_notification ? "background" : "alert";
            Data = message;
        }
    }
}
