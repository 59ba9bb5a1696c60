/*
 * Shows the contacts being called and a hang-up button. Setting Contacts rebuilds ContactsText,
 * which raises PropertyChanged so the bound text updates. Owner is not set here, so the caller
 * must set it before the window closes, because the Closing handler calls Owner.Focus.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Telranor.eNet.midaTra
{
    /// <summary>
    /// Interaction logic for OutgoingCallWindow.xaml
    /// </summary>
    public partial class OutgoingCallWindow: Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public List<Contact> Contacts
        {
            get { return _contacts; }
            set
            {
                // The field is stored before the text is rebuilt; setting null stores null but
                // keeps the old text.
                _contacts = value;
                SetContactsText(_contacts);
            }
        }

        /// <summary>
        /// Each contact gives its phone number if set, else its email, else its name. For example,
        /// one contact with only a phone and one with only an email give "phone\nemail"; an empty
        /// list gives "".
        /// </summary>
        private void SetContactsText(List<Contact> contacts)
        {
            if(contacts == null)
            {
                return;
            }

            var list = new List<string>();
            foreach(Contact contact in contacts)
            {
                if(contact.PhoneNumber != null)
                {
                    list.Add(contact.PhoneNumber);
                }
                else if(contact.EmailAddress != null)
                {
                    list.Add(contact.EmailAddress);
                }
                else
                {
                    list.Add(contact.Name);
                }
            }

            if(list.Count == 1)
            {
                ContactsText = list.FirstOrDefault();
            }
            else
            {
                ContactsText = string.Join("\n", list);
            }
        }

        public string ContactsText
        {
            get { return _contactsText; }
            set
            {
                _contactsText = value;
                NotifyPropertyChanged("ContactsText");
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private List<Contact> _contacts = new List<Contact>();
        private string _contactsText = "";
        private IVideoContainerService _videoContainerService;

        public OutgoingCallWindow(IVideoContainerService videoContainerService)
        {
            _videoContainerService = videoContainerService;
            InitializeComponent();
            DataContext = this;

            Closing += (sender, args) =>
            {
                // restore owner focus when user closes
                // this Window via the little x button
                Owner.Focus();
            };
        }

        /// <summary>
        /// Unlike IncomingCallWindow, there is no login check, and the customized-zoom path passes
        /// completelyAbort false.
        /// </summary>
        private void _hangUpButton_Click(object sender, RoutedEventArgs e)
        {
            if(Globals.Settings.Video.UseCustomizedZoom)
            {
                _videoContainerService?.RejectOrHangUpCall(completelyAbort: false);
            }
            else
            {
                _videoContainerService.HangUp();
            }
           
            Close();
        }
    }
}
