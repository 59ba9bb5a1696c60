/*
 * Base payload for every message, serialized with camelCase names and null values omitted;
 * subclasses set Type in their constructors, and MessageType lists the kinds.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace PubNubSdk.Messages
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore, NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Message
    {
        /// <summary>
        /// Written as the member name, such as "CaseChanged", rather than as its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public MessageType Type { get; set; }
        public string MessageId { get; set; }
        public int FromDeviceId { get; set; }
        public string NotificationText { get; set; }
        public string Sound { get; set; }

        /// <summary>
        /// Left out of the JSON; the push wrappers read it to choose VoIP delivery.
        /// </summary>
        [JsonIgnore]
        public bool IsVoipMessage { get; set; }

        public override string ToString()
        {
            return $"PubNub {Type} message #{MessageId} from device #{FromDeviceId}";
        }
    }

    public enum MessageType
    {
        Undefined,
        ZoomVideoCall,
        /// <summary>
        /// The explicit 3 leaves value 2 unused, and later members count on from it, so
        /// GetDashboard is 4 and SetDashboard is 5.
        /// </summary>
        CaseChanged = 3,
        GetDashboard,
        SetDashboard,
        StartZoomVideoCall,
        RejectZoomVideoCall,
        ZoomVideoCallBusy,
        UploadLogs,
        HandleAlert,
        JoinZoomVideoCall,
        MovePtzCamera,
        MovePtzCameraTo,
        SetPtzPreset,
        GoToPtzPreset,
        UpdateCachedData,
        StartSendingTrackingUpdates,
        TrackingUpdate,
        StopSendingTrackingUpdates,
        StoppedSendingTrackingUpdates,
        CheckForUpdate,
        RestartApp,
        ReloginUser,
        GoToPercentage,
        LogoutUser,
        DeviceStatusChanged
    }
}
