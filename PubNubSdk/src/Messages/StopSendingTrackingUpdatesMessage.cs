/*
 * Stop-tracking request carrying a list of receiving device ids and the trip's TripGuid.
 */
using System.Collections.Generic;

namespace PubNubSdk.Messages
{
    public class StopSendingTrackingUpdatesMessage : Message
    {
        public StopSendingTrackingUpdatesMessage()
        {
            Type = MessageType.StopSendingTrackingUpdates;
        }

        public List<int> ReceivingDeviceIds { get; set; }
        public string TripGuid { get; set; }
    }
}
