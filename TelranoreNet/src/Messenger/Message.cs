/*
 * Models one message as a header plus a list of parts and rolls the parts' status up into
 * message-level values the UI binds to. Most properties forward to the header. AddPart subscribes
 * to each part's PropertyChanged. Once the part count reaches the header's expected count, and
 * again whenever a part raises PropertyChanged, each message flag is recomputed from the matching
 * part flags, along with IsStatusComplete. Derived values raise PropertyChanged only when they
 * actually change.
 */
using Telranor.eNet.Common;
using Telranor.eNet.Messenger.Devices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;


namespace Telranor.eNet.Messenger
{
    public class Message : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Public Members

        /// <summary>
        /// Must be non-null, because almost every property below reads through it.
        /// </summary>
        public MessageHeader Header { get; set; }


        private List<MessagePart> _parts { get; set;}
        /// <summary>
        /// Returns a new read-only wrapper on each call; parts are added only through AddPart.
        /// </summary>
        public ReadOnlyCollection<MessagePart> Parts { get { return _parts.AsReadOnly(); } }

        public int Id                   { get { return Header.Id; } set { Header.Id = value; } }
        public int TransactionId        { get { return Header.TransactionId; } set { Header.TransactionId = value; } }
        public int ExpectedPartCount    { get { return Header.ExpectedPartCount; } }
        public Directions Direction     { get { return Header.Direction; } set { Header.Direction = value; } }
        public bool IsIncoming          { get { return (Header.Direction == Directions.Incoming); } }
        public bool IsOutgoing          { get { return (Header.Direction == Directions.Outgoing); } }
        public Priorities Priority      { get { return Header.Priority; } }
        public bool IsHighPriority      { get { return (Header.Priority == Priorities.High); } }
        public bool IsMediumPriority    { get { return (Header.Priority == Priorities.Medium); } }
        public bool IsLowPriority       { get { return (Header.Priority == Priorities.Low); } }
        public bool IsRequestingAcknowledge { get { return Header.IsRequestingAcknowledge; } }
        public string Subject           { get { return Header.Subject; } set { Header.Subject = value; } }
        public Device Sender            { get { return Header.Sender; } set { Header.Sender = value; } }
        public Device Recipient         { get { return Header.Recipient; } }
        public string ToFrom            { get { return GetToFrom(); } }
        public DateTime CreatedTime     { get { return Header.CreatedTime; } set { Header.CreatedTime = value; } }
        public int FailedSendCount      { get { return Header.FailedSendCount; } set { Header.FailedSendCount = value; } }
        public MessageError Error       { get { return Header.Error; } }

        public bool IsTracking          { get { return Header.IsTracking; } }
        public DateTime ArrivedTime     { get { return Header.ArrivedTime; } set { Header.ArrivedTime = value; } }
        public string GroupId           { get { return Header.GroupId; } }
        public bool SuppressAlert       { get { return Header.SuppressAlert; } }
        /// <summary>
        /// True only for tracked messages whose arrival time has moved off DateTime.MinValue.
        /// </summary>
        public bool HasArrived          { get { return IsTracking && ArrivedTime != DateTime.MinValue; } }

        /// <summary>
        /// Returns the text of the first text part, or "" when there is none.
        /// </summary>
        public string Text              { get { return GetText(); } }
        public bool HasAttachments      { get; set; }
        /// <summary>
        /// Rebuilt on each read, with one entry per file part in part order.
        /// </summary>
        public List<Attachment> Attachments { get { return GetAttachments(); } }
        public bool IsStatusComplete    { get; set; }


        public Flag Sent                { get; set; }
        /// <summary>
        /// Falls back to CreatedTime until Sent is Set, so unsent messages still sort by creation.
        /// </summary>
        public DateTime SortedSent      { get { return Sent.State == Flag.States.Set ? Sent.Time : CreatedTime; } }
        public Flag Received            { get; set; }
        public Flag Opened              { get; set; }
        public Flag Acknowledged        { get; set; }
        /// <summary>
        /// Set gives the acknowledgment time, NotApplicable gives DateTime.MinValue and any other
        /// state gives DateTime.MaxValue. In ascending order, not-applicable messages therefore
        /// come first and unacknowledged ones last.
        /// </summary>
        public DateTime SortedAcknowledged
        {
            get
            {
                if (Acknowledged.State == Flag.States.Set)
                    return Acknowledged.Time;
                if (Acknowledged.State == Flag.States.NotApplicable)
                    return DateTime.MinValue;
                return DateTime.MaxValue;
            }
        }

        public bool IsDeleted           { get; set; }
        public bool IsSent              { get; set; }

        /// <summary>
        /// True when any file part reports IsMrxMessage; the cast relies on File-typed parts being
        /// FileMessagePart instances.
        /// </summary>
        public bool IsMrxMessage()
        {
            foreach (MessagePart part in Parts)
            {
                if (part.Type == MessagePart.Types.File)
                {
                    FileMessagePart filePart = (FileMessagePart)part;
                    if (filePart.IsMrxMessage)
                        return true;
                }
            }
            return false;

        }

        private void SetSentFlag()
        {
        }

        #endregion Public Functions


        #region Constructor

        public Message(MessageHeader header)
        {
            Header = header;
            _parts = new List<MessagePart>();
            HasAttachments = false;
            IsStatusComplete = false;
            // Flags start Cleared with time DateTime.MinValue until parts supply values.
            Sent = new Flag(Flag.Types.Sent);
            Received = new Flag(Flag.Types.Received);
            Opened = new Flag(Flag.Types.Opened);
            Acknowledged = new Flag(Flag.Types.Acknowledged);
        }

        public Message() : this(new MessageHeader())
        {
        }
        #endregion Constructor


        #region Public Methods

        /// <summary>
        /// Flags are first combined when the part count equals ExpectedPartCount. With fewer parts
        /// they keep their initial values unless a part raises PropertyChanged. Attachments are
        /// rechecked on every add.
        /// </summary>
        public void AddPart(MessagePart part)
        {
            // The subscription keeps the message's flags and completeness in step with later
            // changes to the part.
            part.PropertyChanged += part_PropertyChanged;
            _parts.Add(part);

            if (_parts.Count == ExpectedPartCount)
            {
                UpdateMessageFlagBasedOnPartFlags(Flag.Types.Sent);
                UpdateMessageFlagBasedOnPartFlags(Flag.Types.Received);
                UpdateMessageFlagBasedOnPartFlags(Flag.Types.Opened);
                UpdateMessageFlagBasedOnPartFlags(Flag.Types.Acknowledged);
                UpdateIsStatusCompleteBasedOnParts();
            }
            UpdateHasAttachmentsBasedOnParts();

        }


        #endregion Public
        #region Private Methods

        private void part_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The changed property's name is read as a flag name, so when a part raises a change
            // for "Opened", the message's Opened flag is recomputed.
            UpdateMessageFlagBasedOnPartFlags(e.PropertyName);
            UpdateIsStatusCompleteBasedOnParts();
        }

        /// <summary>
        /// Uses Sender for incoming messages and Recipient otherwise. The result is "Alias
        /// (Facility)", such as "Nurse 2 (East)", or just the alias when there is no facility name.
        /// </summary>
        private string GetToFrom()
        {
            string name = "";
            string facility = "";
            Device endpoint;
            if (Direction == Directions.Incoming)
                endpoint = Sender;
            else
                endpoint = Recipient;

            if (endpoint != null)
            {
                name = endpoint.Alias;
                if (endpoint.Facility != null)
                    facility = endpoint.Facility.Name;
            }

            if (string.IsNullOrEmpty(facility))
                return name;
            else
                return name + " (" + facility + ")";
        }

        private string GetText()
        {
            foreach (MessagePart part in Parts)
            {
                if (part.Type == MessagePart.Types.Text)
                {
                    return ((TextMessagePart)part).Text;
                }
            }
            
            return "";
        }

        /// <summary>
        /// Returns a list of all attachments across all parts of this message
        /// </summary>
        /// <returns></returns>
        private List<Attachment> GetAttachments()
        {
            List<Attachment> attachments = new List<Attachment>();
            foreach (MessagePart part in Parts)
            {
                if (part.Type == MessagePart.Types.File)
                {
                    attachments.Add(((FileMessagePart)part).Attachment);
                }
            }
            return attachments;
        }

        private void UpdateHasAttachmentsBasedOnParts()
        {
            bool has = CalculateHasAttachmentsBasedOnParts();

            // Notifies only when the value actually flips.
            if (HasAttachments != has)
            {
                HasAttachments = has;
                NotifyPropertyChanged("HasAttachments");
            }
        }

        private bool CalculateHasAttachmentsBasedOnParts()
        {
            foreach (MessagePart part in Parts)
            {
                if (part.Type == MessagePart.Types.File)
                    return true;
            }
            return false;
        }

        private void UpdateIsStatusCompleteBasedOnParts()
        {
            bool calc = CalculateIsStatusCompleteBasedOnParts();

            // Notifies only when the value actually flips.
            if (IsStatusComplete != calc)
            {
                IsStatusComplete = calc;
                NotifyPropertyChanged("IsStatusComplete");
            }
        }

        private bool CalculateIsStatusCompleteBasedOnParts()
        {
            // With fewer parts than expected the status cannot be complete yet.
            if (_parts.Count < ExpectedPartCount)
                return false;

            foreach (MessagePart part in Parts)
            {
                if (!part.IsStatusComplete())
                    return false;
            }

            return true;
        }

        private void UpdateMessageFlagBasedOnPartFlags(Flag.Types flagType)
        {
            // The type is turned into a name because that same name is what NotifyPropertyChanged
            // needs.
            UpdateMessageFlagBasedOnPartFlags(Flag.TypeToName(flagType));
        }
        private void UpdateMessageFlagBasedOnPartFlags(string flagName)
        {
            Flag.Types flagType = Flag.NameToType(flagName);

            //Calculate the current flag state and time based on each part's corresponding flag.
            Flag calculatedMessageFlag = CalculateMessageFlagFromPartFlags(flagType);
            //Get our current flag state and time
            Flag messageFlag = GetMessageFlag(flagType);

            //If there is a state or time change, apply that change and notify the ui that it should update.
            if (messageFlag.Time != calculatedMessageFlag.Time
                || messageFlag.State != calculatedMessageFlag.State)
            {
                messageFlag.Time = calculatedMessageFlag.Time;
                messageFlag.State = calculatedMessageFlag.State;
                // The flag name equals the Message property that holds the flag, so bindings to,
                // for example, Sent refresh.
                NotifyPropertyChanged(flagName);
            }
        }

        private Flag GetMessageFlag(Flag.Types flagType)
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
            }
            // Undefined and unmapped types have no message flag.
            return null;
        }

        private Flag CalculateMessageFlagFromPartFlags(Flag.Types flagType)
        {
            List<Flag> partFlags = GetPartFlags(flagType);
            Flag.States state = CalculateMessageFlagStateFromPartFlagStates(partFlags);
            DateTime time = CalculateMessageFlagTimeFromPartFlagTimes(partFlags);

            return new Flag(flagType, state, time);
        }

        private List<Flag> GetPartFlags(Flag.Types flagType)
        {
            List<Flag> partFlags = new List<Flag>();
            foreach (MessagePart part in Parts)
            {
                switch (flagType)
                {
                    case Flag.Types.Received:
                        partFlags.Add(part.Received);
                        break;
                    case Flag.Types.Sent:
                        partFlags.Add(part.Sent);
                        break;
                    case Flag.Types.Opened:
                        partFlags.Add(part.Opened);
                        break;
                    case Flag.Types.Acknowledged:
                        partFlags.Add(part.Acknowledged);
                        break;
                }
            }
            return partFlags;
        }

        /// <summary>
        /// Precedence from first to last is Undefined, ClearPending, SetPending, Cleared,
        /// NotApplicable, Set, and the first state any part has decides. Example: Set, Set, Cleared
        /// gives Cleared; Set and NotApplicable gives NotApplicable; all Set gives Set; no parts
        /// gives Undefined.
        /// </summary>
        private Flag.States CalculateMessageFlagStateFromPartFlagStates(List<Flag> partFlags)
        {
            if (partFlags.Any(flag => flag.State == Flag.States.Undefined))
                return Flag.States.Undefined;
            if (partFlags.Any(flag => flag.State == Flag.States.ClearPending))
                return Flag.States.ClearPending;
            if (partFlags.Any(flag => flag.State == Flag.States.SetPending))
                return Flag.States.SetPending;
            if (partFlags.Any(flag => flag.State == Flag.States.Cleared))
                return Flag.States.Cleared;
            if (partFlags.Any(flag => flag.State == Flag.States.NotApplicable))
                return Flag.States.NotApplicable;
            if (partFlags.Any(flag => flag.State == Flag.States.Set))
                return Flag.States.Set;

            return Flag.States.Undefined;
        }

        private DateTime CalculateMessageFlagTimeFromPartFlagTimes(List<Flag> partFlags)
        {
            // If any part has no time, the message time stays unset; otherwise the latest part
            // time wins, so 10:00 and 10:05 give 10:05.
            if (partFlags.Count == 0 || partFlags.Any(flag => flag.Time == DateTime.MinValue))
            {
                return DateTime.MinValue;
            }
            return partFlags.Max(flag => flag.Time);
        }

        #endregion Private Methods

        /// <summary>
        /// Changes the type on the header's existing error object and notifies Error only on a real
        /// change.
        /// </summary>
        public void SetErrorType(MessageError.Types errorType)
        {
            if (Header.Error.Type != errorType)
            {
                Header.Error.Type = errorType;
                NotifyPropertyChanged("Error");
            }


        }

        public void UpdateArrivedTime(DateTime arrivedTime)
        {
            if (ArrivedTime != arrivedTime)
            {
                ArrivedTime = arrivedTime;
                NotifyPropertyChanged("ArrivedTime");
                // HasArrived is derived from ArrivedTime, so bindings to both are told.
                NotifyPropertyChanged("HasArrived");
            }
        }
    }

}
