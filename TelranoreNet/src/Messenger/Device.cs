/*
 * Holds one destination's identity, facility, type, location and role data, plus a selection flag
 * that raises PropertyChanged. Alias falls back to Name, and SortName falls back to Alias.
 * GetDeviceTypeSearchString supplies keyword text that the destination search matches when
 * searching by type. Device.Null is a shared instance whose Id is INVALID_DEVICE_ID.
 */
using Telranor.eNet.Messenger.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telranor.eNet.Messenger
{
    public class Device : INotifyPropertyChanged
    {
        /// <summary>
        /// Id value that marks a device as not real; Device.Null carries it.
        /// </summary>
        public const int INVALID_DEVICE_ID = 0;

        public const string SUPPORT_DEVICE_NAME = "Support";
        /// <summary>
        /// Fixed Id for the support entry, distinct from INVALID_DEVICE_ID.
        /// </summary>
        public const int SUPPORT_DEVICE_ID = -1;
        public const string SUPPORT_DEVICE_SIP_ADDRESS = "helpdesk@sip.example";

        public const string THIS_DEVICE_SUFIX = " (This Device)";

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public enum Types
        {
            Undefined = 0,
            EnetMessenger = 1,
            EnetMessenger_Ios = 2,
            EnetMessenger_Android = 3,
            Sms = 4,
            Support = 5,
            Empty = 6,
            Email = 7
        }

        bool _isDeviceSelected;

        // **** Available Devices === Device

        public int Id { get; set; }

        public string Name { get; set; }

        public Facility Facility { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        /// <summary>
        /// Any device with a latitude counts, whether or not Longitude is set.
        /// </summary>
        public bool IsHospital => Latitude.HasValue;

        public Types Type { get; set; }

        public bool IsCustom { get; set; }

        /// <summary>
        /// The only property that raises change notification; bindings on the other properties are
        /// not notified when they change.
        /// </summary>
        public bool IsDeviceSelected
        {
            get => _isDeviceSelected;
            set
            {
                _isDeviceSelected = value;
                NotifyPropertyChanged("IsDeviceSelected");
            }
        }

        public bool ShowSelectionCheckbox { get; set; }

        public int OrganizationId { get; set; }

        public string OrganizationName { get; set; }

        public string SipAddress { get; set; }

        // **** Picked Devices === DestinationDevice

        public string Alias
        {
            get
            {
                // For example, with Name "Pager A" and alias "Ward", an Sms device returns "Pager
                // A" and other types return "Ward"; a null or empty alias also gives "Pager A".
                if (Type == Types.Sms)
                {
                    // For SMS devices, use device name since may not be labeled
                    return Name;
                }
                else if (string.IsNullOrEmpty(_alias))
                {
                    return Name;
                }
                else
                {
                    return _alias;
                }
            }
            set
            {
                _alias = value;
            }
        }
        public string _alias;

        public string SortName
        {
            // Only null falls back to Alias, so an empty string set explicitly is kept as the sort
            // name.
            get => _sortName ?? Alias;
            set => _sortName = value;
        }
        private string _sortName;

        public LoginType LoginType { get; set; }

        public bool IsVisibleDestination { get; set; }

        public int? ArrivedRadiusInFeet { get; set; } = 500;
        public bool IsSipEnabled { get; set; } = true;
        public List<CaseRole> CaseRoles { get; set; } = new List<CaseRole>();
        public bool CaseRolesLoaded { get; set; }
        public List<Child> Children { get; set; } = new List<Child>();

        /// <summary>
        /// One shared instance; code can test for it through its Id.
        /// </summary>
        public static readonly Device Null = new NullDevice();

        public Device()
        {
            // Gives every new device a non-null Facility, so Facility.Name can be read without a
            // null check.
            Facility = new Facility();
        }

        /// <summary>
        /// Copies only Id, Name, Facility, Type and Alias, so the Facility reference is shared with
        /// the source. Alias is read through its getter, so an unset or Sms alias is copied as the
        /// source's Name.
        /// </summary>
        public Device(Device device)
        {
            Id = device.Id;
            Name = device.Name;
            Facility = device.Facility;
            Type = device.Type;
            Alias = device.Alias;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Undefined, Support and Empty types fall to the default keyword.
        /// </summary>
        public string GetDeviceTypeSearchString()
        {
            switch (Type)
            {
                case Types.EnetMessenger:
                    return "ENM desktop pc";
                case Types.EnetMessenger_Ios:
                    return "EMI ios apple";
                case Types.EnetMessenger_Android:
                    return "EMA android";
                case Types.Sms:
                    return "SMS";
                case Types.Email:
                    return "EML email";
                default:
                    return "UNKNOWN";
            }
        }

        public bool IsMobile()
        {
            // Only the iOS and Android messenger types count as mobile; Sms does not.
            return Type == Types.EnetMessenger_Android || Type == Types.EnetMessenger_Ios;
        }

        private sealed class NullDevice : Device
        {
            public NullDevice()
            {
                this.Id = Device.INVALID_DEVICE_ID;
            }
        }
    }
}
