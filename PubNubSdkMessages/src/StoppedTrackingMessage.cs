/*
 * Defines a message, tagged with the stopped-tracking type, that reports which trip stopped and,
 * optionally, why.
 */
using System;

namespace PubNubSdk.Messages
{
    public class StoppedTrackingMessage : Message
    {
        public StoppedTrackingMessage()
        {
            Type = MessageType.StoppedTracking;
        }
        public string TripGuid { get; set; }
        public StoppedTrackingReason? Reason { get; set; }
    }
}
