/*
 * Wraps Aps into the pn_apns object; with the new key set it also adds one pn_push entry whose
 * push type matches Aps and which names a single topic and environment. CamelCase naming turns
 * Pn_push and Push_type into pn_push and push_type in the JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PubNubSdk.Messages.Wrapper.Apple
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore, NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Pn_apns
    {
        public Aps Aps { get; set; }
        public List<Pn_push> Pn_push { get; set; }

        public Pn_apns(Message message, bool isNewKeySet, bool isProductionEnvironment)
        {
            Aps = new Aps(message, isNewKeySet);

            // Without the new key set, Pn_push stays null and is omitted from the JSON.
            if (isNewKeySet)
            {
                Pn_push = new List<Pn_push>
                {
                    new Pn_push(Aps.PushType, message.IsVoipMessage, isProductionEnvironment)
                };
            }
        }
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore, NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Pn_push
    {
        public string Push_type { get; set; }
        public string Version { get; set; }
        public List<Target> Targets { get; set; }

        public Pn_push(string pushType, bool isVoipMessage, bool isProductionEnvironment)
        {
            Push_type = pushType;
            // The constructor always sets version v2 and exactly one target.
            Version = "v2";
            Targets = new List<Target>
            {
                new Target
                {
                    // Production when isProductionEnvironment is true, otherwise development; the
                    // topic follows the same VoIP rule as Aps.
                    Environment = isProductionEnvironment ? "production" : "development",
                    Topic = Constants.GetTopic(isVoipMessage)
                }
            };
        }
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore, NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Target
    {
        public string Environment { get; set; }
        public string Topic { get; set; }
    }
}
