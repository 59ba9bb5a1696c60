/*
 * Reports that tracking stopped for the trip named by TripGuid, with an optional reason that may
 * be null.
 */
namespace PubNubSdk.Messages
{
    public class StoppedSendingTrackingUpdatesMessage : Message
    {
        public StoppedSendingTrackingUpdatesMessage()
        {
            Type = MessageType.StoppedSendingTrackingUpdates;
        }

        public string TripGuid { get; set; }

        public StoppedSendingTrackingUpdatesReason? Reason { get; set; }
    }
}
