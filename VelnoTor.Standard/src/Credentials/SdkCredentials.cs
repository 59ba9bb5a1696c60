/*
 * Groups the keys for PubNub, Mapbox and Zoom so that one reply object delivers all of them.
 */
namespace VelnoTor.Credentials
{
    /// <summary>
    /// Keys of the outside services the program uses, handed out by settings/v2/sdk-credentials.
    /// </summary>
    public class SdkCredentials
    {
        public PubNubCredentials PubNub { get; set; }
        public MapBoxCredentials MapBox { get; set; }
        public ZoomCredentials Zoom { get; set; }
    }

    public class PubNubCredentials
    {
        public string SdkPublishKey { get; set; }
        public string SdkSubscribeKey { get; set; }
        public string SdkSecret { get; set; }
        /// <summary>
        /// Nullable, so a reply without this flag can be told apart from an explicit false.
        /// </summary>
        public bool? IsNewKeySet { get; set; }
        public bool IsV1Fcm { get; set; }
    }

    public class MapBoxCredentials
    {
        public string AccessToken { get; set; }
    }

    public class ZoomCredentials
    {
        public string SdkKey { get; set; }
        public string SdkSecret { get; set; }
    }
}
