/*
 * Carries one message's routing and status details as plain settable properties; the constructor
 * sets both ids to -1 and gives sender, recipient and error fresh objects, so those references are
 * non-null on a new header.
 */
using System;

namespace Telranor.eNet.Messenger
{
    public class MessageHeader
    {
        public MessageHeader()
        {
            Id = -1;
            TransactionId = -1;
            Sender = new Device();
            Recipient = new Device();
            Error = new MessageError();
        }

        public int Id { get; set; }

        public int TransactionId { get; set; }

        public Directions Direction { get; set; }

        public Priorities Priority { get; set; }

        public bool IsRequestingAcknowledge { get; set; }

        public Device Sender { get; set; }

        public Device Recipient { get; set; }

        public string Subject { get; set; }

        public int ExpectedPartCount { get; set; }

        /// <summary>
        /// The constructor does not set this, so it and ArrivedTime hold DateTime.MinValue until
        /// assigned; Subject and GroupId start null.
        /// </summary>
        public DateTime CreatedTime { get; set; }

        public int FailedSendCount { get; set; }

        public MessageError Error { get; set; }
        
        public bool IsTracking { get; set; }

        public string GroupId { get; set; }

        public bool SuppressAlert { get; set; }

        public DateTime ArrivedTime { get; set; }
    }
}
