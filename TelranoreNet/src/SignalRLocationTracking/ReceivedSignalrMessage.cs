/*
 * Wraps a server-pushed dictionary as an ISignalrMessage, copying it and lifting its MessageId and
 * MessageType entries into properties.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telranor.eNet.SignalRLocationTracking
{
    public class ReceivedSignalrMessage : ISignalrMessage
    {
        private Dictionary<string, string> _fields;

        public int MessageId { get; set; }

        public string MessageType { get; set; }

        /// <summary>
        /// Never returns null: if the backing field is null, it is replaced with an empty
        /// dictionary on read.
        /// </summary>
        public Dictionary<string, string> Fields
        {
            get
            {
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
        /// A null dictionary fails in the copy constructor. A non-numeric MessageId makes
        /// Convert.ToInt32 throw FormatException, while a missing one leaves MessageId at 0.
        /// </summary>
        public ReceivedSignalrMessage(Dictionary<string, string> _data)
        {
            this._fields = new Dictionary<string, string>(_data);

            string value;

            if (_data.TryGetValue("MessageId", out value))
            {
                this.MessageId = Convert.ToInt32(value);
            }

            if (_data.TryGetValue("MessageType", out value))
            {
                this.MessageType = value;
            }
        }
    }
}
