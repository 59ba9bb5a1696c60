using System;
using System.Collections.Generic;
using VelnoTor.Shared;

namespace VelnoTor.Messages
{
    /// <summary>
    /// A message as sent to and returned by the service. The body is row RowId, and each
    /// attachment has a row of its own. LocalRefNum carries the sender's own message number back
    /// in the reply.
    /// </summary>
    public class MessageInfo
    {
        public int Id { get; set; }
        public string RequestId { get; set; }
        public string ReceivingGroupId { get; set; }
        public MessageUser From { get; set; }
        public List<MessageUser> To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public int Priority { get; set; }
        public bool RequiresAcknowledge { get; set; }
        public bool SuppressAlert { get; set; }
        public DateTime Date { get; set; }
        public int RowId { get; set; }
        public int RowCount { get; set; }
        public bool IsReceived { get; set; }
        public bool IsOpened { get; set; }
        public bool IsReviewed { get; set; }
        public List<MessageAttachment> Attachments { get; set; }
        public Error Error { get; set; }
    }

    public class MessageUser
    {
        public int? DeviceId { get; set; }
        public string DisplayName { get; set; }
        public int? LocalRefNum { get; set; }
    }

    public class MessageAttachment
    {
        public long? FileId { get; set; }
        public string FileName { get; set; }
        public int RowId { get; set; }
        public bool IsReceived { get; set; }
        public bool IsOpened { get; set; }
        public bool IsReviewed { get; set; }
    }

    /// <summary>
    /// The bytes of one attachment row, uploaded for every file id the service gave that row.
    /// </summary>
    public class FileAttachment
    {
        public List<long> FileIds { get; set; }
        public byte[] BinaryData { get; set; }
    }

    public class DownloadAttachmentRequest
    {
        public int Id { get; set; }
        public MessageAttachment Attachment { get; set; }
    }

    public class UnopenedMessagesRequest
    {
        public DateTime? StartDate { get; set; }
    }

    public class StopUnopenedMessageRemindersRequest
    {
        public string MessageGroupId { get; set; }
        public List<int> LinkedAlertDeviceIds { get; set; }
    }

    public class StopUnopenedMessageReminderResponse
    {
        public bool Success { get; set; }
    }
}
