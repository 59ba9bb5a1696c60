using System.Collections.Generic;

namespace eNetCommLib.SignalR
{
    /// <summary>
    /// Interface which defines the interface of a message within the system and is not tied to anything directly.
    /// </summary>
    public interface ISignalrMessage
    {
        /// <summary>
        /// Gets or sets the numeric identifier of the message sent to signalr.
        /// </summary>
        int MessageId { get; set; }
        /// <summary>
        /// Gets or sets the type of message sent to signalr.
        /// This acts as more of an identifier as to what the event is for and
        /// can be used in case statements in resulting code.
        /// </summary>
        string MessageType { get; set; }
        /// <summary>
        /// Gets the list of fields within this message sent to signalr.
        /// This is a dictionary acting as a key value pair
        /// where key is the variable name for the field and value
        /// is the value of the field.
        /// </summary>
        Dictionary<string, string> Fields { get; set; }
    }
}
