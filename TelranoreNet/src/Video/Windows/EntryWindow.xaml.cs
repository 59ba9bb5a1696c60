/*
 * Collects a destination string typed for an SMS invite, an email invite or a SIP address. The
 * entry type fixed at construction chooses the title, the prompt, which callback OK fires and
 * whether typed input is filtered to phone characters. IsClosed tracks the window's life: true
 * before load, false after Loaded, true again after Closed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace Telranor.eNet.Video.Windows
{
    public partial class EntryWindow
    {
        /// <summary>
        /// Only the callback matching the entry type is invoked, and only when it is non-null.
        /// </summary>
        public Action<string> EnteredPhoneNumber;
        public Action<string> EnteredEmailAddress;
        public Action<string> EnteredSipAddress;

        private readonly EntryType _entryType;

        public string Image { get; set; }

        public string Text { get; set; }

        public bool ShowOkButton { get; set; }

        public bool ShowCancelButton { get; set; }

        public EntryType EntryType => _entryType;

        public bool IsPhoneEntry => _entryType == EntryType.PhoneNumber;

        /// <summary>
        /// Starts true so a window that was built but never loaded reads as closed.
        /// </summary>
        public bool IsClosed { get; set; } = true;

        /// <summary>
        /// Matches one or more characters other than digits, '.', ';', ',' and '-'.
        /// </summary>
        private static readonly Regex _phoneNumberRegex = new Regex("[^0-9.;,-]+");

        public EntryWindow(EntryType entryType)
        {
            _entryType = entryType;

            InitializeComponent();

            DataContext = this;

            Icon = Globals.Settings.GetIcon();
            Title = GetTitle();
            Text = GetText();
            Image = "/Resources/Buttons/HighResImages/conf_gray_64x64.png";

            ShowOkButton = true;
            ShowCancelButton = true;

            Loaded += OnLoaded;
            Closed += OnClosed;
        }

        private string GetTitle()
        {
            // An entry type outside the three cases gets the generic "Destination" title.
            switch (_entryType)
            {
                case EntryType.PhoneNumber:
                    return "SMS Invite";
                case EntryType.EmailAddress:
                    return "Email Invite";
                case EntryType.SipAddress:
                    return "SIP Address";
            }

            return "Destination";
        }

        /// <summary>
        /// Same fallback pattern as GetTitle, giving a generic prompt for an unlisted entry type.
        /// </summary>
        private string GetText()
        {
            switch (_entryType)
            {
                case EntryType.PhoneNumber:
                    return "Enter destination phone #'s:";
                case EntryType.EmailAddress:
                    return "Enter destination email addresses:";
                case EntryType.SipAddress:
                    return "Enter destination SIP address:";
            }

            return "Enter destination:";
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            IsClosed = false;
            // Focus is set on load so the user can type at once.
            _entryTextBox.Focus();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            IsClosed = true;
        }

        /// <summary>
        /// Passes the raw text box content unchanged; an unlisted entry type fires no callback, and
        /// the window closes in every case.
        /// </summary>
        private void _okButton_OnClick(object sender, RoutedEventArgs e)
        {
            switch (_entryType)
            {
                case (EntryType.PhoneNumber):
                {
                    EnteredPhoneNumber?.Invoke(_entryTextBox.Text);
                    break;
                }
                case (EntryType.EmailAddress):
                {
                    EnteredEmailAddress?.Invoke(_entryTextBox.Text);
                    break;
                }
                case (EntryType.SipAddress):
                {
                    EnteredSipAddress?.Invoke(_entryTextBox.Text);
                    break;
                }
            }

            Close();
        }

        private void _cancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Lets the borderless window be dragged by its title area.
        /// </summary>
        private void _titleDockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Only phone entries are filtered; email and SIP text passes through as typed.
        /// </summary>
        private void _entryTextBox_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (_entryType == EntryType.PhoneNumber)
            {
                // Marking the event handled discards the rejected text before it reaches the box.
                e.Handled = !IsTextAllowed(e.Text);
            }
        }

        /// <summary>
        /// For example "555-1234" is allowed, while "5a" is rejected because the regex matches the
        /// "a".
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            return !_phoneNumberRegex.IsMatch(text);
        }
    }
}
