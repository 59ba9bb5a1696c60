/*
 * Builds outgoing SignalR messages for one sending device and numbers them from a counter kept per
 * factory. CreateMessage sets the id and message type. The public creators then add fields: a
 * register message adds only the sender id. Arrived and StopTracking messages both go through
 * CreateTripEventMessage, which writes the full set of trip fields. In those, absent values become
 * empty strings.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Telranor.eNet.SignalR
{
    public class SignalrMessageFactory
    {
        public int SendingDeviceId { get; }
        
        /// <summary>
        /// The first message gets 1 and each later message gets the next number. Each factory
        /// instance has its own counter.
        /// </summary>
        private int _nextMessageId = 1;
        
        public SignalrMessageFactory(int sendingDeviceId)
        {
            SendingDeviceId = sendingDeviceId;
        }

        public ISignalrMessage CreateRegisterMessage()
        {
            var message = CreateMessage(MessageType.Register);
            message.AddField(FieldType.SendingDeviceId, SendingDeviceId);
            return message;
        }

        public ISignalrMessage CreateArrivedMessage(int? linkedMessageOrCaseId, List<int> receivingDeviceIds, int? tripDestinationDeviceId, double? latitude, double? longitude, int? etaInSeconds, bool isCaseTrip)
        {
            return CreateTripEventMessage(EventType.Arrived, linkedMessageOrCaseId, receivingDeviceIds, tripDestinationDeviceId, latitude, longitude, etaInSeconds, isCaseTrip); 
        }
        
        public ISignalrMessage CreateStopTrackingMessage(int? linkedMessageOrCaseId, List<int> receivingDeviceIds, int? tripDestinationDeviceId, double? latitude, double? longitude, int? etaInSeconds, bool isCaseTrip)
        {
            return CreateTripEventMessage(EventType.StopTracking, linkedMessageOrCaseId, receivingDeviceIds, tripDestinationDeviceId, latitude, longitude, etaInSeconds, isCaseTrip);
        }

        /// <summary>
        /// Every trip event carries all eleven fields, from MessageId through IsCaseTrip, so a
        /// receiver always finds each key even when a value is absent.
        /// </summary>
        private ISignalrMessage CreateTripEventMessage(EventType eventType, int? linkedMessageOrCaseId, List<int> receivingDeviceIds, int? tripDestinationDeviceId, double? latitude, double? longitude, int? etaInSeconds, bool isCaseTrip)
        {
            var message = CreateMessage(MessageType.TripEvent);
            // Stored as its name, which SignalrMessage.EventType reads back through
            // EventNameToType.
            message.AddField(FieldType.EventType, SignalrParser.EventTypeToName(eventType));
            // A null nullable int formats as "", so a null trip id is stored as TripId = "" rather
            // than omitted. The same applies to the destination id and the ETA.
            message.AddField(FieldType.TripId, linkedMessageOrCaseId.ToString());
            message.AddField(FieldType.SendingDeviceId, SendingDeviceId);
            message.AddField(FieldType.ReceivingDeviceIds, IntegerListToString(receivingDeviceIds));
            message.AddField(FieldType.TripDestinationDeviceId, tripDestinationDeviceId.ToString());
            // Coordinates are formatted with the invariant culture, as in
            // SignalrMessage.AddField(double).
            message.AddField(FieldType.Latitude, latitude?.ToString(CultureInfo.InvariantCulture) ?? "");
            message.AddField(FieldType.Longitude, longitude?.ToString(CultureInfo.InvariantCulture) ?? "");
            message.AddField(FieldType.EtaInSeconds, etaInSeconds.ToString());
            // bool.ToString writes "True" or "False".
            message.AddField(FieldType.IsCaseTrip, isCaseTrip.ToString());
            return message;
        }
        
        /// <summary>
        /// Post-increment: the message takes the current counter value, and then the counter
        /// advances.
        /// </summary>
        private SignalrMessage CreateMessage(MessageType messageType)
        {
            return new SignalrMessage
            {
                MessageId = _nextMessageId++, 
                MessageType = messageType
            };
        }

        /// <summary>
        /// [3, 7, 12] becomes "3,7,12": each number is followed by a comma, and the final comma is
        /// trimmed. Both a null list and an empty list give "".
        /// </summary>
        private static string IntegerListToString(List<int> integers)
        {
            var commaSeparatedString = "";
            if (integers != null)
            {
                foreach(var integer in integers)
                {
                    commaSeparatedString += $"{integer},";
                }
            }
            
            return commaSeparatedString.TrimEnd(',');
        }
    }
}
