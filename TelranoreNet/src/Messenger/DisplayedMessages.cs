/*
 * Keeps the list of messages shown to the user and merges arriving data into it. AddMessage stores
 * a message with a new Id whole. For an Id already present it copies only the unseen parts onto
 * the stored message, matching them by message Id and part number. Flag updates arrive keyed by
 * transaction Id and part number and are applied to the matching part of the first incoming and
 * the first outgoing message with that transaction Id. Every lookup is a linear scan over Messages
 * that returns the first match.
 */
using System.Collections.Generic;

namespace Telranor.eNet.Messenger
{
    public class DisplayedMessages
    {
        private MessageCollection _messages = new MessageCollection();

        public MessageCollection Messages { get { return _messages; } }


        /// <summary>
        /// When the Id is already present, the message object passed in is not stored; only its new
        /// parts reach the stored message.
        /// </summary>
        public void AddMessage(Message message)
        {
             if (IsMessageAlreadyAdded(message))
            {
                AddMessageParts(message);
            }
            else
            {
                AddEntireMessage(message);
            }
        }

        /// <summary>
        /// Returns true if a message with the same message id has already been added
        /// </summary>
        /// <param name="message">message to be added that will be compared to already added messages</param>
        /// <returns></returns>
        private bool IsMessageAlreadyAdded(Message message)
        {
            if (GetMessageByMessageId(message.Id) != null)
            {
                return true;
            }
            return false;
        }

        private void AddMessageParts(Message message)
        {
            // Tracks whether the stored message changed, so the refresh below runs only when
            // something was added.
            bool anyPartsAdded = false;
            foreach (MessagePart part in message.Parts)
            {
                if (!IsMessagePartAlreadyAdded(part))
                {
                    // AddMessagePart finds its target through the part's own MessageId, not
                    // through the message argument.
                    AddMessagePart(part);
                    anyPartsAdded = true;
                }
            }

            if (anyPartsAdded)
            {
                Message displayedMessage = GetMessageByMessageId(message.Id);
                if (displayedMessage != null)
                {
                    // Moving the item to its own index leaves the order unchanged but still
                    // signals a change to views bound to the collection.
                    int displayedMessageIndex = Messages.IndexOf(displayedMessage);
                    if (displayedMessageIndex != -1)
                        // ugly hack to get message to update ui
                        Messages.Move(displayedMessageIndex, displayedMessageIndex);
                }
            }
        }

        /// <summary>
        /// Messages can contain multiple message parts, where each part is a separate
        /// message that is handled independently until they arrive at the destination,
        /// at which time the parts are all compiled into a single message.  Here the
        /// entire message is added to the displayed messages.
        /// </summary>
        /// <param name="message"></param>
        private void AddEntireMessage(Message message)
        {
            // The message is stored with whatever parts it already carries; later arrivals with
            // the same Id go through AddMessageParts.
            Messages.Add(message);
        }

        private bool IsMessagePartAlreadyAdded(MessagePart messagePart)
        {
            // A part counts as added when the displayed message with its MessageId already has a
            // part with the same Number.
            if (GetMessagePart(messagePart.MessageId, messagePart.Number) == null)
                return false;
            return true;
        }

        /// <summary>
        /// Adds a message part to the message which it belongs
        /// </summary>
        /// <param name="part"></param>
        /// <returns></returns>
        public bool AddMessagePart(MessagePart part)
        {
            // Parts whose message is not displayed are dropped.
            Message message = GetMessageByMessageId(part.MessageId);
            if (message == null)
                return false;

            message.AddPart(part);

            return false;
        }



        /// <summary>
        /// Removes the message through the collection's Remove and reports whether it was found.
        /// </summary>
        public bool DeleteMessage(Message message)
        {
            return Messages.Remove(message);
        }

        public MessagePart GetMessagePart(int messageId, int partNumber)
        {
            Message message = GetMessageByMessageId(messageId);
            if (message == null)
                return null;


            foreach (MessagePart part in message.Parts)
            {
                if (part.Number == partNumber)
                    return part;
            }

            return null;
        }

        /// <summary>
        /// Sets the transaction Id on the message and on each of its parts; returns false when no
        /// displayed message has the Id.
        /// </summary>
        public bool UpdateMessageTransactionId(int messageId, int transactionId)
        {
            Message messageToUpdate = GetMessageByMessageId(messageId);
            if (messageToUpdate == null)
                return false;

            messageToUpdate.TransactionId = transactionId;

            foreach (MessagePart part in messageToUpdate.Parts)
            {
                part.TransactionId = transactionId;
            }

            return true;

        }

        public void Clear()
        {
            Messages.Clear();
        }

        public Message GetMessageByMessageId(int messageId)
        {
            foreach (Message message in _messages)
            {
                if (message.Id == messageId)
                    return message;
            }
            return null;
        }


        /// <summary>
        /// Despite its name this applies the changes. For each matching part, and each incoming
        /// flag whose type the part carries, a differing state or time is copied over, and the
        /// method returns true only if something changed. Example: the part's Received flag is
        /// Cleared and the incoming Received flag is Set, so state and time are copied and the
        /// result is true.
        /// </summary>
        public bool FlagsNeedToBeUpdated(int transactionId, int partNumber, List<Flag> newFlags)
        {
            List<MessagePart> messageParts = new List<MessagePart>();
            GetMessagePartsByTransactionId(ref messageParts, transactionId, partNumber, Directions.Incoming);
            GetMessagePartsByTransactionId(ref messageParts, transactionId, partNumber, Directions.Outgoing);

            if (messageParts.Count == 0)
            {
                return false;
            }

            bool updated = false;
            foreach (MessagePart part in messageParts)
            {
                foreach (Flag flag in newFlags)
                {
                    Flag partFlag = part.GetFlag(flag.Type);
                    // Flag types the part does not carry, where GetFlag returns null, are skipped.
                    if (partFlag != null && !partFlag.IsTheSameAs(flag))
                    {
                        partFlag.State = flag.State;
                        partFlag.Time = flag.Time;
                        updated = true;
                    }
                }
            }
            return updated;
        }

        /// <summary>
        /// Matches parts the same way as FlagsNeedToBeUpdated but copies every flag without
        /// comparing; it returns true as soon as any part matched, even if that part carried none
        /// of the flag types.
        /// </summary>
        public bool UpdateMessagePartFlags(int transactionId, int partNumber, List<Flag> flags)
        {
            List<MessagePart> parts = new List<MessagePart>();
            GetMessagePartsByTransactionId(ref parts, transactionId, partNumber, Directions.Incoming);
            GetMessagePartsByTransactionId(ref parts, transactionId, partNumber, Directions.Outgoing);
            if (parts.Count == 0)
                return false;

            foreach (MessagePart part in parts)
            {
                foreach (Flag flag in flags)
                {
                    UpdateMessagePartFlag(part, flag);
                }
            }
            return true;
        }


        /// <summary>
        /// Copies state and time onto the part's flag of the same type and reports whether the part
        /// had such a flag.
        /// </summary>
        private bool UpdateMessagePartFlag(MessagePart part, Flag newFlag)
        {
            Flag existingFlag = part.GetFlag(newFlag.Type);
            if (existingFlag != null)
            {
                existingFlag.State = newFlag.State;
                existingFlag.Time = newFlag.Time;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Appends to the caller's list rather than replacing it, so consecutive calls for both
        /// directions accumulate their parts.
        /// </summary>
        private void GetMessagePartsByTransactionId(ref List<MessagePart> parts, int transactionId, int partNumber, Directions direction)
        {
            Message message = GetMessageByTransactionId(transactionId, direction);
            if (message != null)
            {
                foreach (MessagePart part in message.Parts)
                {
                    if (part.Number == partNumber)
                        parts.Add(part);
                }
            }
        }

        /// <summary>
        /// Returns the first message matching both the transaction Id and the direction; an
        /// incoming and an outgoing message can share a transaction Id.
        /// </summary>
        public Message GetMessageByTransactionId(int transactionId, Directions direction)
        {
            foreach (Message message in _messages)
            {
                if (message.TransactionId == transactionId && message.Direction == direction)
                {
                    return message;
                }
            }
            return null;
        }


    }
}
