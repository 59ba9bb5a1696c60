/*
 * Defines the message contract for the SignalR tracking channel: a message carries a numeric id, a
 * MessageType, an EventType and a string-to-string field map, which AddField extends with a
 * FieldType and a value.
 */
using System.Collections.Generic;

namespace Telranor.eNet.SignalR
{
    public enum EventType
    {
        Undefined,
        StartTracking,
        Update,
        Arrived,
        StopTracking
    }

    public enum FieldType
    {
        Undefined,
        MessageId,
        MessageType,
        TripId,
        SendingDeviceId,
        ReceivingDeviceIds,
        TripDestinationDeviceId,
        Latitude,
        Longitude,
        EtaInSeconds,
        EventType,
        IsCaseTrip,
        IsUsingSnappedCoordinates
    }

    public interface ISignalrMessage
    {
        Dictionary<string, string> Fields { get; set; }
        int MessageId { get; set; }
        MessageType MessageType { get; set; }
        EventType EventType { get; set; }
        void AddField(FieldType fieldType, string fieldValue);
    }

    /// <summary>
    /// Arrived and StopTracking appear in both MessageType and EventType, with the same numeric
    /// values, 3 and 4, in each.
    /// </summary>
    public enum MessageType
    {
        Undefined,
        Register,
        TripEvent,
        Arrived,
        StopTracking,
        Divert
    }
}
