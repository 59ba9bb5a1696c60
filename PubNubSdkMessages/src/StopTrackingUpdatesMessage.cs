/*
 * Defines a message, tagged with the stop-tracking type, that lists the update device ids to stop
 * and names the trip by its guid.
 */
using System.Collections.Generic;

namespace PubNubSdk.Messages
{
    public class StopTrackingUpdatesMessage : Message
    {
        public StopTrackingUpdatesMessage()
        {
            Type = MessageType.StopTrackingUpdates;
        }
        public List<int> UpdateDeviceIds { get; set; }
        public string TripGuid { get; set; }
    }
}
