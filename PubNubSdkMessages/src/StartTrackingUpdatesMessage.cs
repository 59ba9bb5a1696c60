/*
 * Defines a message, tagged with the start-tracking type, that carries a list of update device ids
 * and one destination device id.
 */
using System;
using System.Collections.Generic;

namespace PubNubSdk.Messages
{
    public class StartTrackingUpdatesMessage : Message
    {
        public StartTrackingUpdatesMessage()
        {
            Type = MessageType.StartTrackingUpdates;
        }
        public List<int> UpdateDeviceIds { get; set; }
        public int DestinationDeviceId { get; set; }
    }
}
