/*
 * Holds one user-editable quick message template (title, destination and attachment strings,
 * subject, body, priority and send flags) plus its Row and Column in the menu grid. Most setters
 * raise PropertyChanged so WPF bindings refresh. Priority is stored as an enum but also exposed as
 * text through PriorityString, which converts both ways via a static table shared by all instances
 * and built once in the static constructor; PriorityStrings supplies that table's names for a
 * picker.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Telranor.eNet.Messenger
{
    public class QuickMessage : INotifyPropertyChanged
    {
        static Dictionary<Priorities, string> _priorityToStringDictionary;
        static List<string> _priorityStrings;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when someone has subscribed.
        /// </summary>
        void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool Enabled 
        {
            get { return _enabled; }
            set { _enabled = value; NotifyPropertyChanged("Enabled"); }
        }
        bool _enabled = true;

        public string Title
        {
            get { return _title; }
            set { _title = value; NotifyPropertyChanged("Title"); }
        }
        string _title = "";

        public string DestinationsString
        {
            get { return _destinationsString; }
            set { _destinationsString = value; NotifyPropertyChanged("DestinationsString"); }
        }
        string _destinationsString = "";

        public string Subject
        {
            get { return _subject; }
            set { _subject = value; NotifyPropertyChanged("Subject"); }
        }
        string _subject = "";

        public string AttachmentsString
        {
            get { return _attachmentsString; }
            set { _attachmentsString = value; NotifyPropertyChanged("AttachmentsString"); }
        }
        string _attachmentsString = "";

        /// <summary>
        /// Auto-property, so changes to it raise no PropertyChanged.
        /// </summary>
        public bool DeleteAttachmentsAfterSending { get; set; }

        public string Body
        {
            get { return _body; }
            set { _body = value; NotifyPropertyChanged("Body"); }
        }
        string _body = "";

        public Priorities Priority
        {
            get { return _priority; }
            // Raises the notification for PriorityString, the text form that bindings use in place
            // of the enum.
            set { _priority = value; NotifyPropertyChanged("PriorityString"); }
        }
        Priorities _priority = Priorities.Medium;

        public string PriorityString
        {
            get { return PriorityToString(Priority); }
            // Text assigned here is matched ignoring case; unknown text turns into Medium.
            set { Priority = StringToPriority(value); }
        }

        /// <summary>
        /// The same static list for every instance, with one name per mapped priority.
        /// </summary>
        public List<string> PriorityStrings
        {
            get { return _priorityStrings; }
        }

        /// <summary>
        /// Maps Low, Medium and High to their display names and collects those names for
        /// PriorityStrings.
        /// </summary>
        static QuickMessage()
        {
            _priorityToStringDictionary = new Dictionary<Priorities, string>() { { Priorities.Low, "Low" }, { Priorities.Medium, "Medium" }, { Priorities.High, "High" } };

            _priorityStrings = new List<string>();
            foreach (var priorityToString in _priorityToStringDictionary)
            {
                _priorityStrings.Add(priorityToString.Value);
            }
        }

        public bool EnableTracking
        {
            get { return _enableTracking; }
            set { _enableTracking = value; NotifyPropertyChanged("EnableTracking"); }
        }
        bool _enableTracking;

        public bool RequestAcknowledge
        {
            get { return _requestAcknowledge; }
            set { _requestAcknowledge = value; NotifyPropertyChanged("RequestAcknowledge"); }
        }
        bool _requestAcknowledge;

        public bool AutoSend
        {
            get { return _autoSend; }
            set { _autoSend = value; NotifyPropertyChanged("AutoSend"); }
        }
        bool _autoSend;

        public bool IsHidden
        {
            get { return _isHidden; }
            set { _isHidden = value; NotifyPropertyChanged("IsHidden"); }
        }
        bool _isHidden;

        /// <summary>
        /// Auto-property without change notification; null leaves the choice to the global setting.
        /// </summary>
        public bool? MaximizeWhenAutoSending { get; set; }

        public int Row
        {
            get { return _row; }
            set { _row = value; NotifyPropertyChanged("Row"); }
        }
        int _row;

        public int Column
        {
            get { return _column; }
            set { _column = value; NotifyPropertyChanged("Column"); }
        }
        int _column;

        /// <summary>
        /// With null, the new instance keeps field defaults: enabled, empty strings, Medium
        /// priority, flags off. Otherwise every property is copied from the given one; the setters
        /// fire PropertyChanged, which has no subscribers yet at this point.
        /// </summary>
        public QuickMessage(QuickMessage quickMessageToCopy = null)
        {
            if (quickMessageToCopy == null)
            {
                return;
            }

            AttachmentsString = quickMessageToCopy.AttachmentsString;
            AutoSend = quickMessageToCopy.AutoSend;
            Body = quickMessageToCopy.Body;
            Column = quickMessageToCopy.Column;
            DeleteAttachmentsAfterSending = quickMessageToCopy.DeleteAttachmentsAfterSending;
            DestinationsString = quickMessageToCopy.DestinationsString;
            Enabled = quickMessageToCopy.Enabled;
            IsHidden = quickMessageToCopy.IsHidden;
            MaximizeWhenAutoSending = quickMessageToCopy.MaximizeWhenAutoSending;
            Priority = quickMessageToCopy.Priority;
            PriorityString = quickMessageToCopy.PriorityString;
            EnableTracking = quickMessageToCopy.EnableTracking;
            RequestAcknowledge = quickMessageToCopy.RequestAcknowledge;
            Row = quickMessageToCopy.Row;
            Subject = quickMessageToCopy.Subject;
            Title = quickMessageToCopy.Title;
        }

        /// <summary>
        /// Returns the display name; a value missing from the table is shown as Medium.
        /// </summary>
        string PriorityToString(Priorities priority)
        {
            if (!_priorityToStringDictionary.ContainsKey(priority))
            {
                priority = Priorities.Medium;
            }

            return _priorityToStringDictionary[priority];
        }

        /// <summary>
        /// Finds the table entry whose name equals the text ignoring case, e.g. "high" gives High.
        /// Null is treated as empty; when nothing matches, FirstOrDefault yields a default pair
        /// whose Value is null, and Medium is returned.
        /// </summary>
        Priorities StringToPriority(string stringValue)
        {
            if (stringValue == null)
            {
                stringValue = "";
            }

            var pair = _priorityToStringDictionary.FirstOrDefault(x => x.Value.ToUpper() == stringValue.ToUpper());
            if (pair.Value == null)
            {
                return Priorities.Medium;
            }

            return pair.Key;
        }
    }
}
