/*
 * Translates between the MessageType, FieldType and EventType enums and the text names used as
 * message field keys and values. It also dispatches incoming trip event messages to two callbacks.
 * Parse only acts on TripEvent messages. Update, StartTracking and Arrived events hand the whole
 * message to ReceivedTripUpdateMessage. StopTracking events have their TripId parsed and passed to
 * ReceivedStopTrackingMessage. The static helpers are shared with SignalrMessage and
 * SignalrMessageFactory, which use them to name fields when writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telranor.eNet.SignalR
{
    public class SignalrParser
    {
        /// <summary>
        /// Receives the whole message for Update, StartTracking and Arrived events.
        /// </summary>
        public Action<ISignalrMessage> ReceivedTripUpdateMessage;
        /// <summary>
        /// Receives only the integer TripId of a StopTracking event.
        /// </summary>
        public Action<int> ReceivedStopTrackingMessage;

        /// <summary>
        /// Each enum value maps to a name that matches its identifier. These names go into message
        /// fields, and the reverse lookups search them.
        /// </summary>
        private static readonly Dictionary<MessageType, string> _messageTypeToNameDictionary = new Dictionary<MessageType, string>()
        {
            {MessageType.Undefined, "Undefined"},
            {MessageType.Register, "Register"},
            {MessageType.TripEvent, "TripEvent"},
            {MessageType.Arrived, "Arrived"},
            {MessageType.StopTracking, "StopTracking"},
            {MessageType.Divert, "Divert"},
        };

        private static readonly Dictionary<FieldType, string> _fieldTypeToNameDictionary = new Dictionary<FieldType, string>()
        {
            {FieldType.Undefined, "Undefined"},
            {FieldType.MessageId, "MessageId"},
            {FieldType.MessageType, "MessageType"},
            {FieldType.TripId, "TripId"},
            {FieldType.SendingDeviceId, "SendingDeviceId"},
            {FieldType.ReceivingDeviceIds, "ReceivingDeviceIds"},
            {FieldType.TripDestinationDeviceId, "TripDestinationDeviceId"},
            {FieldType.Latitude, "Latitude"},
            {FieldType.Longitude, "Longitude"},
            {FieldType.EtaInSeconds, "EtaInSeconds"},
            {FieldType.EventType, "EventType"},
            {FieldType.IsCaseTrip, "IsCaseTrip"},
            {FieldType.IsUsingSnappedCoordinates, "IsUsingSnappedCoordinates"}
        };

        private static readonly Dictionary<EventType, string> _eventTypeToNameDictionary = new Dictionary<EventType, string>()
        {
            {EventType.Undefined, "Undefined"},
            {EventType.StartTracking, "StartTracking"},
            {EventType.Update, "Update"},
            {EventType.Arrived, "Arrived"},
            {EventType.StopTracking, "StopTracking"},
        };

        /// <summary>
        /// A null message, a non-TripEvent message, or an event type outside the four cases
        /// produces no callback.
        /// </summary>
        public void Parse(ISignalrMessage message)
        {
            if (message?.MessageType == MessageType.TripEvent)
            {
                var eventType = EventNameToType(message?.Fields[FieldTypeToName(FieldType.EventType)]);
                switch (eventType)
                {
                    case SignalR.EventType.Update:
                    case SignalR.EventType.StartTracking:
                    case SignalR.EventType.Arrived:
                        ReceivedTripUpdateMessage?.Invoke(message);
                        break;
                    case SignalR.EventType.StopTracking:
                        ParseStopTrackingMessage(message);
                        break;
                }
            }
        }

        /// <summary>
        /// A TripId that is missing, null or not an integer drops the message without a callback.
        /// One such value is the "" the factory writes for a null trip id.
        /// </summary>
        private void ParseStopTrackingMessage(ISignalrMessage message)
        {
            try
            {
                var tripId = int.Parse(message.Fields[FieldTypeToName(FieldType.TripId)]);
                ReceivedStopTrackingMessage?.Invoke(tripId);
            }
            catch (FormatException)
            {
            }
            catch (KeyNotFoundException)
            {
            }
            catch (ArgumentNullException)
            {
            }
        }

        #region Utility Methods

        /// <summary>
        /// An enum value with no entry in the map falls back to Undefined, so the result is the
        /// string "Undefined".
        /// </summary>
        public static string MessageTypeToName(MessageType messageType)
        {
            if (!_messageTypeToNameDictionary.ContainsKey(messageType))
            {
                messageType = MessageType.Undefined;
            }

            return _messageTypeToNameDictionary[messageType];
        }

        /// <summary>
        /// Searches the names in order using case-sensitive comparison. With no match,
        /// FirstOrDefault returns a default pair, so the result is the enum's zero value.
        /// </summary>
        public static MessageType MessageNameToType(string name)
        {
            return _messageTypeToNameDictionary.FirstOrDefault(p => p.Value == name).Key;
        }

        /// <summary>
        /// Same fallback to Undefined as MessageTypeToName.
        /// </summary>
        public static string FieldTypeToName(FieldType fieldType)
        {
            if (!_fieldTypeToNameDictionary.ContainsKey(fieldType))
            {
                fieldType = FieldType.Undefined;
            }

            return _fieldTypeToNameDictionary[fieldType];
        }
        
        /// <summary>
        /// Same search and zero-value result as MessageNameToType.
        /// </summary>
        public static FieldType FieldNameToType(string name)
        {
            return _fieldTypeToNameDictionary.FirstOrDefault(p => p.Value == name).Key;
        }
        
        /// <summary>
        /// Same fallback to Undefined as MessageTypeToName.
        /// </summary>
        public static string EventTypeToName(EventType eventType)
        {
            if (!_eventTypeToNameDictionary.ContainsKey(eventType))
            {
                eventType = EventType.Undefined;
            }

            return _eventTypeToNameDictionary[eventType];
        }
        
        /// <summary>
        /// Same search and zero-value result as MessageNameToType.
        /// </summary>
        public static EventType EventNameToType(string name)
        {
            return _eventTypeToNameDictionary.FirstOrDefault(p => p.Value == name).Key;
        }

        #endregion
    }
}
