/*
 * Message object holding an integer ID, a type string and a string-to-string field map, built by
 * copying the caller's dictionary.
 */
using System.Collections.Generic;

namespace Telranor.eNet.SignalRLocationTracking
{
    public class SignalrMessage : ISignalrMessage
    {
        public int MessageId { get; set; }
        public string MessageType { get; set; }
        private Dictionary<string, string> _fields;
        public Dictionary<string, string> Fields
        {
            get
            {
                // Reading Fields never yields null: if null was assigned through the setter, the
                // next read stores and returns a new empty map.
                if (_fields == null)
                {
                    _fields = new Dictionary<string, string>();

                }
                return _fields;
            }
            set { _fields = value; }
        }

        /// <summary>
        /// The given dictionary is copied, so later edits to the caller's map do not reach Fields;
        /// a null map throws ArgumentNullException.
        /// </summary>
        public SignalrMessage(int _messageId, string _messageType, Dictionary<string, string> _data) { MessageId = _messageId; MessageType = _messageType; _fields = new Dictionary<string, string>(_data); }

    }

}
