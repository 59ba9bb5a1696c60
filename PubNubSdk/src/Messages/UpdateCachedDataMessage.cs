/*
 * Tells a device which cached data to refresh: config (optionally forced), devices, PubNub
 * credentials and settings, each a separate flag.
 */
namespace PubNubSdk.Messages
{
    public class UpdateCachedDataMessage : Message
    {
        public UpdateCachedDataMessage()
        {
            Type = MessageType.UpdateCachedData;
        }

        public bool UpdateConfig { get; set; }
        public bool ForceUpdateConfig { get; set; }
        public bool UpdateDevices { get; set; }
        public bool UpdatePubNubCredentials { get; set; }
        public bool UpdateSettings { get; set; }
    }
}
