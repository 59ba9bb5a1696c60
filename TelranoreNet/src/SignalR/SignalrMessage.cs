/*
 * Holds a SignalR message as a dictionary of text fields keyed by field names from SignalrParser.
 * MessageId, MessageType and EventType are typed views over those entries: reads parse the stored
 * text, and writes format it and store it through AddField. The AddField overloads turn numbers
 * into text and then share one insert-or-replace path. ToString hands the whole dictionary to
 * Conversion.FieldsToString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Telranor.Utilities;

namespace Telranor.eNet.SignalR
{
    public class SignalrMessage : ISignalrMessage
    {
        public int MessageId
        {
            get
            {
                return GetMessageId();
            }
            set
            {
                SetMessageId(value);
            }
        }

        public MessageType MessageType
        {
            get
            {
                return GetMessageType();
            }
            set
            {
                SetMessageType(value);
            }
        }

        public EventType EventType
        {
            get
            {
                return GetEventType();
            }
            set
            {
                SetEventType(value);
            }
        }

        /// <summary>
        /// Every value is stored as text under its field's name, so replacing this dictionary also
        /// changes what the typed properties return.
        /// </summary>
        public Dictionary<string, string> Fields { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Returns -1 when the MessageId entry is missing, null or not an integer. For example,
        /// "42" gives 42 and "abc" gives -1.
        /// </summary>
        private int GetMessageId()
        {
            try
            {
                return int.Parse(Fields[SignalrParser.FieldTypeToName(FieldType.MessageId)]);
            }
            catch (FormatException)
            {
            }
            catch (ArgumentNullException)
            {
            }
            catch (KeyNotFoundException)
            {
            }

            return -1;
        }

        private void SetMessageId(int id)
        {
            AddField(FieldType.MessageId, id);
        }

        /// <summary>
        /// A missing entry gives Undefined. A name the parser doesn't know gives whatever
        /// MessageNameToType returns, which is the enum's zero value.
        /// </summary>
        private MessageType GetMessageType()
        {
            var key = SignalrParser.FieldTypeToName(FieldType.MessageType);
            if (Fields.ContainsKey(key))
            {
                var value = Fields[key];
                return SignalrParser.MessageNameToType(value);
            }

            return MessageType.Undefined;
        }

        private void SetMessageType(MessageType type)
        {
            var value = SignalrParser.MessageTypeToName(type);
            AddField(FieldType.MessageType, value);
        }
        
        /// <summary>
        /// Uses the same lookup rules as GetMessageType, applied to the EventType field.
        /// </summary>
        private EventType GetEventType()
        {
            var key = SignalrParser.FieldTypeToName(FieldType.EventType);
            if (Fields.ContainsKey(key))
            {
                var value = Fields[key];
                return SignalrParser.EventNameToType(value);
            }

            return EventType.Undefined;
        }

        private void SetEventType(EventType type)
        {
            var value = SignalrParser.EventTypeToName(type);
            AddField(FieldType.EventType, value);
        }

        public void AddField(FieldType fieldType, int fieldValue)
        {
            AddField(fieldType, fieldValue.ToString());
        }

        /// <summary>
        /// The invariant culture formats the number, so the decimal separator is always a point
        /// (52.5 becomes "52.5").
        /// </summary>
        public void AddField(FieldType fieldType, double fieldValue)
        {
            AddField(fieldType, fieldValue.ToString(CultureInfo.InvariantCulture));
        }
        
        /// <summary>
        /// Replaces an existing entry instead of throwing as Dictionary.Add would. Setting the same
        /// field twice therefore keeps the last value.
        /// </summary>
        public void AddField(FieldType fieldType, string fieldValue)
        {
            var key = SignalrParser.FieldTypeToName(fieldType);
            if (Fields.ContainsKey(key))
            {
                Fields[key] = fieldValue;
            }
            else
            {
                Fields.Add(key, fieldValue);
            }
        }

        public override string ToString()
        {
            return Conversion.FieldsToString(Fields);
        }
    }
}
