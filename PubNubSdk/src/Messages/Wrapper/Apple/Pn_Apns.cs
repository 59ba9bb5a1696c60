/*
 * Builds the APNS part of a push: Aps picks content-available, priority, push type and expiration
 * from whether the message is VoIP or has no notification text, and adds the topic only for the
 * new key set. Constants maps the VoIP flag to one of two topic strings, used both here and by
 * Pn_push.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PubNubSdk.Messages.Wrapper.Apple
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore, NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Aps
    {
        [JsonProperty(PropertyName = "content-available")]
        public int ContentAvailable { get; set; }

        [JsonProperty(PropertyName = "apns-priority")]
        public int? Priority { get; set; }

        [JsonProperty(PropertyName = "apns-expiration")]
        public int? Expiration { get; set; }

        /// <summary>
        /// The 'apns-push-type' APNS HTTP header field.
        /// This field is mandatory on iOS13 and watchOS6 and needs to be one of:
        /// alert, background, voip, complication, fileprovider, mdm
        /// https://developer.apple.com/documentation/usernotifications/sending_notification_requests_to_apns
        /// </summary>
        [JsonProperty(PropertyName = "apns-push-type")]
        public string PushType { get; set; }

        public string Alert { get; set; }
        public string Sound { get; set; }

        /// <summary>
        /// The 'apns-topic' APNS HTTP header field.
        /// https://developer.apple.com/documentation/usernotifications/sending_notification_requests_to_apns
        /// </summary>
        [JsonProperty(PropertyName = "apns-topic")]
        public string Topic { get; set; }

        public Message Data { get; set; }

        public Aps(Message message, bool isNewKeySet)
        {
            // A message with null or empty NotificationText is treated as a silent, background
            // push.
            var isSilent = string.IsNullOrEmpty(message.NotificationText);

            if (message.IsVoipMessage)
            {
                // VoIP pushes use priority 10 and expiration 0, whether or not there is text.
                ContentAvailable = 0;
                Priority = 10;
                PushType = "voip";
                Expiration = 0;
            }
            else
            {
                // Example: text "Hi" gives content-available 0, no priority (null is dropped) and
                // push type alert; empty text gives 1, 5 and background.
                ContentAvailable = isSilent ? 1 : 0;
                Priority = isSilent ? 5 : default(int?);
                PushType = isSilent ? "background" : "alert";
            }

            if (isNewKeySet)
            {
                Topic = Constants.GetTopic(message.IsVoipMessage);
            }
            
            Alert = isSilent ? default : message.NotificationText;
            // Sound gets a .caf suffix, so "bell" becomes "bell.caf"; a silent push or a null
            // Sound leaves it null.
            Sound = isSilent || message.Sound == default ? default : message.Sound + ".caf";
            Data = message;
        }
    }

    public static class Constants
    {
        public static string VOIP_TOPIC = "TEAMID0000.com.example.Messenger.voip";
        public static string NON_VOIP_TOPIC = "TEAMID0000.com.example.Messenger";

        /// <summary>
        /// True selects the VoIP topic, false the regular one.
        /// </summary>
        public static string GetTopic(bool isVoipMessage)
        {
            return isVoipMessage ? VOIP_TOPIC : NON_VOIP_TOPIC;
        }
    }
}
