/*
 * Holds an outgoing message's id, type and string fields. The constructor copies the caller's data
 * and adds the id and type as field entries when the data lacks them. Fields is created on first
 * read whenever no dictionary is set.
 */
using System.Collections.Generic;

namespace Telranor.eNet.SignalRLocationTracking
{
    public class SendSignalrMessage : ISignalrMessage
    {
        private Dictionary<string, string> _fields;

        public int MessageId { get; set; }

        public string MessageType { get; set; }

        public Dictionary<string, string> Fields
        {
            get
            {
                // A null assigned through the setter is swapped for a new empty dictionary on the
                // next read, so readers never get null.
                if (this._fields == null)
                {
                    this._fields = new Dictionary<string, string>();
                }

                return this._fields;
            }

            set
            {
                this._fields = value;
            }
        }

        /// <summary>
        /// Missing "MessageId" and "MessageType" keys are added to Fields, a copy of the passed-in
        /// dictionary, which stays as it was.
        /// </summary>
        public SendSignalrMessage(int _messageId, string _messageType, Dictionary<string, string> _data)
        {
            this.MessageId = _messageId;

            this.MessageType = _messageType;
            
            // A null _data throws ArgumentNullException here.
            this._fields = new Dictionary<string, string>(_data);

            // A key already in the data wins, so with id 5 and a supplied "MessageId" of "7" the
            // field keeps "7" while the property is 5.
            if (!_data.ContainsKey("MessageId"))
            {
                this._fields.Add("MessageId", _messageId.ToString());
            }

            if (!_data.ContainsKey("MessageType"))
            {
                this._fields.Add("MessageType", _messageType);
            }
        }
    }
}
