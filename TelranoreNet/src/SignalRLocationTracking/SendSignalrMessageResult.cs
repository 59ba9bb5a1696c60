/*
 * Holds the outcome of a sent message as an ISignalrMessage: a copy of the server's dictionary,
 * its MessageId and MessageType, and a result type.
 */
using System;
using System.Collections.Generic;


namespace Telranor.eNet.SignalRLocationTracking
{
    public class SendSignalrMessageResult : ISignalrMessage
    {
        private Dictionary<string, string> _fields;

        public int MessageId { get; set; }

        public string MessageType { get; set; }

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
        /// A public field that SignalRLocationTracking casts to int when forwarding the result.
        /// </summary>
        public SendSignalrMessageResultType resultType;
        
        /// <summary>
        /// Parses the same way as ReceivedSignalrMessage. It copies the dictionary, reads
        /// "MessageId" through Convert.ToInt32 (non-numeric text throws FormatException, an absent
        /// key leaves 0) and takes "MessageType" as it is.
        /// </summary>
        public SendSignalrMessageResult(SendSignalrMessageResultType _resultType, Dictionary<string, string> _data)
        {
            this._fields = new Dictionary<string, string>(_data);

            this.resultType = _resultType;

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
