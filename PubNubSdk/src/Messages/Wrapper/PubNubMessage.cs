/*
 * Builds the top-level push envelope for one message and device type, filling only the sections
 * that device type needs. Unset sections stay null and are dropped from the JSON, so the keys that
 * appear are some of pn_apns, data, pn_gcm and pn_fcm.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using PubNubSdk.Messages.Wrapper.Apple;
using PubNubSdk.Messages.Wrapper.Google;

namespace PubNubSdk.Messages.Wrapper
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore, NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class PubNubMessage
    {
        public Pn_apns Pn_apns { get; set; }
        public Message Data { get; set; }
        public Pn_gcm Pn_gcm { get; set; }
        public Pn_fcm Pn_fcm { get; set; }

        public PubNubMessage(Message message, DeviceType deviceType, bool isNewKeySet, bool isProductionEnvironment, bool isV1Fcm)
        {
            if (deviceType.IsIosOrUndefined())
            {
                // With the old key set, a non-VoIP iOS message gets no pn_apns, only data.
                if (message.IsVoipMessage || isNewKeySet)
                {
                    // APNS can only send Alert or Background (Silent) notifications, not both. So we have to split the messages.
                    Pn_apns = new Pn_apns(message, isNewKeySet, isProductionEnvironment);
                }

                // The iOS and Windows branches both assign the same message to Data, so a type
                // passing both checks still yields a single data key.
                Data = message;
            }

            if (deviceType.IsWindowsOrUndefined())
            {
                // See https://docs.microsoft.com/en-us/dotnet/api/microsoft.azure.notificationhubs.dictionary-2
                // Max 16 entries
                // Max 1 KB total payload, including overhead for dictionary keys and characters in values.
                Data = message;
            }

            if (deviceType.IsAndroidOrUndefined())
            {
                // isV1Fcm picks exactly one Android section: pn_fcm with its converter-written
                // data, otherwise pn_gcm.
                if (isV1Fcm)
                {
                    Pn_fcm = new Pn_fcm
                    {
                        Android = new AndroidConfig
                        {
                            Data = message
                        }
                    };
                }
                else
                {
                    Pn_gcm = new Pn_gcm
                    {
                        Data = message
                    };
                }
            }
        }
    }
}
