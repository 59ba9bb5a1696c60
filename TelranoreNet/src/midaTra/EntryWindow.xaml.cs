/*
 * Small dialog that takes one text entry: a phone number, an email address or a SIP address,
 * depending on the EntryType fixed at construction. The type picks the title and the prompt text.
 * OK raises the one callback matching the type with the raw text and then closes; Cancel only
 * closes. IsClosed is false from load until close, so an owner can tell whether the instance can
 * still be reused. In phone mode, typed characters other than digits, '.' and '-' are rejected.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace Telranor.eNet.midaTra {
    public partial class EntryWindow : System.Windows.Window {
        /// <summary>
        /// Public delegate fields, so owners attach handlers with += and detach with -=. Unassigned
        /// ones are skipped when OK is pressed.
        /// </summary>
        public Action<string> EnteredPhoneNumber;
        public Action<string> EnteredEmailAddress;
        public Action<string> EnteredSipAddress;

        private readonly EntryType _entryType;
        /// <summary>
        /// Matches any run of characters other than digits, '.' and '-'.
        /// </summary>
        private static readonly Regex _phoneNumberRegex = new Regex(@"[^0-9.-]+");
        /// <summary>
        /// Starts true and stays true until the window has loaded.
        /// </summary>
        public bool IsClosed { get; set; } = true;
        public string Image { get; set; }
        public string Text { get; set; }
        public bool ShowOkButton { get; set; }
        public bool ShowCancelButton { get; set; }
        public EntryType EntryType => _entryType;
        public bool IsPhoneEntry => _entryType == EntryType.PhoneNumber;

        public EntryWindow(EntryType entryType) {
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

        private string GetTitle() {
            switch (_entryType) {
                case EntryType.PhoneNumber:
                    return "SMS Invite";

                case EntryType.EmailAddress:
                    return "Email Invite";

                case EntryType.SipAddress:
                    return "SIP Address";

                default:
                    return "Destination";
            }
        }

        private string GetText() {
            switch (_entryType) {
                case EntryType.PhoneNumber:
                    return "Enter destination phone #:";

                case EntryType.EmailAddress:
                    return "Enter destination email address:";

                case EntryType.SipAddress:
                    return "Enter destination SIP address:";

                default:
                    return "Enter destination:";
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            IsClosed = false;
            _entryTextBox.Focus();
        }

        private void OnClosed(object sender, EventArgs e) {
            IsClosed = true;
        }

        /// <summary>
        /// For an EntryType with no case here, no callback fires and the window just closes.
        /// </summary>
        private void _okButton_OnClick(object sender, RoutedEventArgs e) {
            switch (_entryType) {
                case EntryType.PhoneNumber:
                    EnteredPhoneNumber?.Invoke(_entryTextBox.Text);
                    break;

                case EntryType.EmailAddress:
                    EnteredEmailAddress?.Invoke(_entryTextBox.Text);
                    break;

                case EntryType.SipAddress:
                    EnteredSipAddress?.Invoke(_entryTextBox.Text);
                    break;
            }
            Close();
        }

        private void _cancelButton_OnClick(object sender, RoutedEventArgs e) {
            Close();
        }

        private void _titleDockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            DragMove();
        }

        /// <summary>
        /// Only in phone mode is typed text filtered; input that IsTextAllowed rejects is marked
        /// handled and never reaches the box.
        /// </summary>
        private void _entryTextBox_OnPreviewTextInput(object sender, TextCompositionEventArgs e) {
            if (_entryType == EntryType.PhoneNumber) {
                e.Handled = !IsTextAllowed(e.Text);
            }
        }

        /// <summary>
        /// Examples: "5" and "-" are allowed; "+" or "5a" contain a disallowed run and are
        /// rejected. An empty string has nothing to match and is allowed.
        /// </summary>
        private static bool IsTextAllowed(string text) {
            return !_phoneNumberRegex.IsMatch(text);
        }
    }
}
