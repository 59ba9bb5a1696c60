using System;
using Telranor.eNet.Messenger;
using Telranor.eNet.Workflow.Database.Entities;

namespace Telranor.eNet.Workflow.Controls.Chat
{
    /// <summary>
    /// One message of a case chat, as ChatEvent.ApplyTo builds it.
    /// </summary>
    public class ChatMessage
    {
        public ChatEvent ChatEvent { get; set; }
        public int ChatEventId { get; set; }
        public string Text { get; set; }
        public Device Sender { get; set; }
        public Device ChildSender { get; set; }
        public Device Recipient { get; set; }
        public bool IsIncoming { get; set; }
        public DateTime TimeSent { get; set; }
        public bool IsPrivate { get; set; }
        public bool IsRead { get; set; }

        /// <summary>
        /// The line the chat window shows: local time, sender (and child sender) and text.
        /// </summary>
        public override string ToString()
        {
            var sender = Sender?.Alias ?? "";
            if (ChildSender != null)
            {
                sender += " / " + ChildSender.Alias;
            }
            return $"{TimeSent.ToLocalTime():t} {sender}: {Text}";
        }
    }
}
