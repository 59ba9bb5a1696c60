/*
 * Provides helpers for PubNubService: pulling a typed payload out of a received message, testing a
 * device type against one platform, and naming a channel type. Undefined counts as a match for
 * every platform.
 */
using Newtonsoft.Json.Linq;

namespace PubNubSdk
{
    public static class Extensions
    {
        /// <summary>
        /// The payload is read from the "data" property. If it is missing or not an object, the
        /// cast gives null and ToObject throws NullReferenceException, which MessageCallback
        /// catches and logs.
        /// </summary>
        public static T ExtractMessage<T>(this JObject pubNubMessage)
        {
            return (pubNubMessage["data"] as JObject).ToObject<T>();
        }


        public static bool IsWindowsOrUndefined(this DeviceType deviceType) => deviceType == DeviceType.Windows || deviceType == DeviceType.Undefined;
        public static bool IsAndroidOrUndefined(this DeviceType deviceType) => deviceType == DeviceType.Android || deviceType == DeviceType.Undefined;
        public static bool IsIosOrUndefined(this DeviceType deviceType) => deviceType == DeviceType.iOS || deviceType == DeviceType.Undefined;

        /// <summary>
        /// Gives the lowercase segment used in channel names; for example, Facility with server
        /// "staging" and id 7 becomes "staging.facility.7". Unlisted values map to "undefined".
        /// </summary>
        public static string Name(this ChannelType channelType)
        {
            switch (channelType)
            {
                case ChannelType.Device:
                {
                    return "device";
                }
                case ChannelType.Facility:
                {
                    return "facility";
                }
                case ChannelType.Organization:
                {
                    return "organization";
                }
                case ChannelType.Broadcast:
                {
                    return "broadcast";
                }
                case ChannelType.Voip:
                {
                    return "voip";
                }
                default:
                {
                    return "undefined";
                }
            }
        }

    }
}
