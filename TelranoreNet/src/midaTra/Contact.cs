/*
 * Holds one contact's name, display name, SIP address, phone number, email address and a row and
 * column. Every property setter stores its value and then raises PropertyChanged with that
 * property's name, so listeners such as data bindings see each change. GetDisplayName picks the
 * label to show.
 */
using System.ComponentModel;

namespace Telranor.eNet.midaTra
{
    public class Contact : INotifyPropertyChanged
    {

        private string _name;
        private string _displayName;
        private string _sipAddress;
        private string _phoneNumber;
        private string _emailAddress;
        private int _row;
        private int _column;

        /// <summary>
        /// A public field rather than a property, so assigning it raises no PropertyChanged.
        /// </summary>
        public int DeviceId;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get
            {
                return _name;
            }

            // The event fires on every set, even when the new value equals the old one.
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }

            set
            {
                _displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        public string SipAddress
        {
            get
            {
                return _sipAddress;
            }

            set
            {
                _sipAddress = value;
                OnPropertyChanged("SipAddress");
            }
        }

        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }

            set
            {
                _phoneNumber = value;
                OnPropertyChanged("PhoneNumber");
            }
        }

        public string EmailAddress
        {
            get
            {
                return _emailAddress;
            }

            set
            {
                _emailAddress = value;
                OnPropertyChanged("EmailAddress");
            }
        }

        public int Row
        {
            get
            {
                return _row;
            }

            set
            {
                _row = value;
                OnPropertyChanged("Row");
            }
        }

        public int Column
        {
            get
            {
                return _column;
            }

            set
            {
                _column = value;
                OnPropertyChanged("Column");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            //see if somebody registered to the event, if so, fire it
            //the sender is this contact and can be read, though we don't use it
            //the e has the property name
            PropertyChangedEventHandler handler = PropertyChanged;
            // The event is read into a local first, so a handler removed on another thread between
            // the null check and the call cannot leave a null to invoke.
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }


        public string GetDisplayName()
        {
            // Falls back to the SIP address when Name is null or empty: Name null and SipAddress
            // "sip1" returns "sip1". If both are unset, the result is the SIP address as it
            // stands, possibly null. The DisplayName property plays no part here.
            if (!string.IsNullOrEmpty(Name)) return Name;
            else return SipAddress;
        }


        /// <summary>
        /// All string fields start as null, and Row, Column and DeviceId start at 0.
        /// </summary>
        public Contact() : base()
        {
        }
    }
}
