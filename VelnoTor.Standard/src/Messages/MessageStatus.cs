using System;
using System.Collections.Generic;
using VelnoTor.Shared;

namespace VelnoTor.Messages
{
    /// <summary>
    /// The flags of one message: Body for the text row, one entry per attachment row.
    /// </summary>
    public class MessageStatus
    {
        public int Id { get; set; }
        public string RequestId { get; set; }
        public MessageStatusInfo Body { get; set; }
        public List<MessageStatusInfo> Attachments { get; set; }
        public Error Error { get; set; }
    }

    public class MessageStatusInfo
    {
        public int RowId { get; set; }
        public DateTime? CreatedTime { get; set; }
        public bool IsReceived { get; set; }
        public DateTime? ReceivedTime { get; set; }
        public bool IsOpened { get; set; }
        public DateTime? OpenedTime { get; set; }
        public bool IsReviewed { get; set; }
        public DateTime? ReviewedTime { get; set; }
    }
}
