/*
 * Keys, origin and key-set flags from the credential service: Connect uses the keys and origin,
 * and SendMessage uses the flags.
 */
namespace PubNubSdk
{
    public class SdkCredentials
    {
        public string SdkPublishKey { get; set; }
        public string SdkSubscribeKey { get; set; }
        public string SdkSecret { get; set; }
        public bool? IsNewKeySet { get; set; }
        public bool IsV1Fcm { get; set; }
        public string OriginName { get; set; }
    }
}
