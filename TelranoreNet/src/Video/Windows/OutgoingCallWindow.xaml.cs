/*
 * Shown while an outgoing call is being placed. It displays who is being called and offers a
 * hang-up button and an optional dismiss button. Assigning Contacts rebuilds ContactsText, which
 * raises PropertyChanged for bindings. Both buttons make one IVideoService call and then close the
 * window.
 */
using Telranor.eNet.Video.Contacts;
using Telranor.eNet.Video.Services;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Telranor.eNet.Video.Windows
{
    public partial class OutgoingCallWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        IVideoService _videoService;

        List<Contact> _contacts = new List<Contact>();
        string _contactsText = "";

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public List<Contact> Contacts
        {
            get
            {
                return _contacts;
            }

            // Only assigning a new list refreshes the text; changes made to the list in place are
            // not reflected, and assigning null keeps the previous ContactsText.
            set
            {
                _contacts = value;
                SetContactsText(_contacts);
            }
        }

        /// <summary>
        /// Each contact is shown by phone number, else email, else display name, else name, one per
        /// line. For a phone-only contact followed by an email-only contact the text is
        /// "phone\nemail", a single contact gives its string alone, and an empty list gives "".
        /// </summary>
        private void SetContactsText(List<Contact> contacts)
        {
            if (contacts == null)
            {
                return;
            }

            List<string> contactList = new List<string>();
            foreach (var c in contacts)
            {
                if (c.PhoneNumber != null)
                {
                    contactList.Add(c.PhoneNumber);
                }
                else if (c.EmailAddress != null)
                {
                    contactList.Add(c.EmailAddress);
                }
                else
                {
                    // When both DisplayName and Name are null, a null is added, which string.Join
                    // renders as empty.
                    contactList.Add(c.DisplayName ?? c.Name);
                }
            }

            if (contactList.Count() == 1)
            {
                ContactsText = contactList.FirstOrDefault();
            }
            else
            {
                ContactsText = string.Join("\n", contactList);
            }
        }

        public string ContactsText
        {
            get
            {
                return _contactsText;
            }

            set
            {
                _contactsText = value;
                NotifyPropertyChanged("ContactsText");
            }
        }

        public void ShowDismissButton(bool show)
        {
            _dismissButton.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public OutgoingCallWindow(IVideoService videoService)
        {
            _videoService = videoService;
            InitializeComponent();
            DataContext = this;
            // Owner is not set here, so the caller must assign it before the window closes.
            Closing += (object sender, System.ComponentModel.CancelEventArgs args) => { Owner.Focus(); };
        }

        private void _hangUpButton_Click(object sender, RoutedEventArgs e)
        {
            // With UseCustomizedZoom set, the call ends through RejectOrHangUpCall as an outgoing
            // call; otherwise through HangUp.
            if (Globals.Settings.Video.UseCustomizedZoom)
            {
                _videoService?.RejectOrHangUpCall(isIncoming: false);
            }
            else
            {
                _videoService.HangUp();
            }

            Close();
        }

        private void _dismissButton_Click(object sender, RoutedEventArgs e)
        {
            // Reachable only after ShowDismissButton(true), since the visibility of the dismiss
            // button is set only there.
            _videoService.Dismiss();

            Close();
        }
	}
}
