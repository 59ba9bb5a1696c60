/*
 * Models one part of a message, either text or a file, with four delivery-status flags. Each
 * flag's PropertyChanged is relayed as a PropertyChanged event on the part, named after that flag,
 * so listeners need only subscribe to the part. Subclasses fix Type in their constructors; a plain
 * MessagePart keeps the default Undefined.
 */
using System;
using System.ComponentModel;

namespace Telranor.eNet.Messenger
{
    public class MessagePart : INotifyPropertyChanged
    {
        public enum Types
        {
            Undefined,
            Text,
            File 
        }

        public int Id { get; set; }          // Part Id
        public int MessageId { get; set; }   // id of the Parent Message
        public int TransactionId { get; set; }
        public int Number { get; set; }     // order of the part in a message
        public Types Type { get; protected set; }
        public Flag Sent { get; set; }
        public Flag Received { get; set; }
        public Flag Opened { get; set; }
        public Flag Acknowledged { get; set; }
        public bool IsMrxMessage { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public MessagePart()
        {
            // Ids start at -1 until the caller assigns them.
            Id = -1;
            MessageId = -1;
            TransactionId = -1;
            // Each flag is built with its own type and subscribed to here; a flag assigned later
            // through its public setter is not subscribed, so its changes are not relayed by this
            // part.
            Sent = new Flag(Flag.Types.Sent);
            Sent.PropertyChanged += Sent_PropertyChanged;
            Received = new Flag(Flag.Types.Received);
            Received.PropertyChanged += Received_PropertyChanged;
            Opened = new Flag(Flag.Types.Opened);
            Opened.PropertyChanged += Opened_PropertyChanged;
            Acknowledged = new Flag(Flag.Types.Acknowledged);
            Acknowledged.PropertyChanged += Acknowledged_PropertyChanged;
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            // With no listeners attached the event is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Sent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("Sent");
        }

        private void Received_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("Received");
        }

        private void Opened_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("Opened");
        }

        private void Acknowledged_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("Acknowledged");
        }

        public bool IsStatusComplete()
        {
            // Status is complete when every one of the four flags is either Set or NotApplicable.
            // For example, Sent Set, Received Set, Opened NotApplicable and Acknowledged Set gives
            // true, while any other state on any one flag gives false.
            if ((Sent.State == Flag.States.Set || Sent.State == Flag.States.NotApplicable) &&
                (Received.State == Flag.States.Set || Received.State == Flag.States.NotApplicable) &&
                (Opened.State == Flag.States.Set || Opened.State == Flag.States.NotApplicable) &&
                (Acknowledged.State == Flag.States.Set || Acknowledged.State == Flag.States.NotApplicable))
            {
                return true;
            }
            return false;
        }

        public Flag GetFlag(Flag.Types flagType)
        {
            switch (flagType)
            {
                case Flag.Types.Sent:
                    return Sent;
                case Flag.Types.Received:
                    return Received;
                case Flag.Types.Opened:
                    return Opened;
                case Flag.Types.Acknowledged:
                    return Acknowledged;
                // Any flag type outside these four yields null, so callers must check the result.
                default:
                    return null;
            }
        }
    }

    public class TextMessagePart : MessagePart
    {
        public string Text { get; set; }

        public TextMessagePart()
        {
            // Type has a protected setter, so only subclasses can fix it.
            Type = Types.Text;
        }
    }

    public class FileMessagePart : MessagePart
    {
        public Attachment Attachment { get; set; }

        public FileMessagePart()
        {
            Type = Types.File;
            // Attachment starts as a new instance rather than null.
            Attachment = new Attachment("", false);
        }
    }
}
