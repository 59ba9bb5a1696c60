/*
 * One tracking update for a trip: position, ETA, priority and linked case or message, mostly
 * nullable so unknown fields can stay unset.
 */
namespace PubNubSdk.Messages
{
    public class TrackingUpdateMessage : Message
    {
        public TrackingUpdateMessage()
        {
            Type = MessageType.TrackingUpdate;
        }

        public string TripGuid { get; set; }
        public int? LinkedCaseId { get; set; }
        public int? LinkedMessageId { get; set; }
        public int? Priority { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        /// <summary>
        /// Timestamp and DestinationDeviceId are not nullable, so they default to 0 when not set.
        /// </summary>
        public long Timestamp { get; set; }
        public int? EtaInSeconds { get; set; }
        public bool? IsUsingSnappedCoordinates { get; set; }
        public int DestinationDeviceId { get; set; }
        public bool? IsArrived { get; set; }
    }
}
