/*
 * Start-tracking request carrying a list of receiving device ids and a single destination device
 * id.
 */
using System.Collections.Generic;

namespace PubNubSdk.Messages
{
    public class StartSendingTrackingUpdatesMessage : Message
    {
        public StartSendingTrackingUpdatesMessage()
        {
            Type = MessageType.StartSendingTrackingUpdates;
        }

        public List<int> ReceivingDeviceIds { get; set; }
        public int DestinationDeviceId { get; set; }
    }
}
