/*
 * Event arguments for messenger transactions, each carrying a transaction id and part number;
 * subclasses add a send time and type, one updated flag, or a list of flags.
 */
using System;
using System.Collections.Generic;

namespace Telranor.eNet.Messenger
{
    public class TransactionEventArgs : EventArgs
    {
        public int TransactionId { get; set; }
        public int PartNumber { get; set; }     
    }

    public class SentMessageEventArgs : TransactionEventArgs
    {
        public DateTime SentTime { get; set; }
        public TransactionTypes TransactionType { get; set; }
    }

    public class UpdatedFlagEventArgs : TransactionEventArgs
    {        
        public Flag Flag { get; set; }
    }

    public class MessageStatusArgs : TransactionEventArgs
    {
        public List<Flag> Flags { get { return _flags; } }
        /// <summary>
        /// Starts empty, and Flags returns this same list instance.
        /// </summary>
        public List<Flag> _flags = new List<Flag>();
    }
}
