/*
 * Shows a popup menu of call destinations, grouped by facility, where the user picks one contact
 * or, in conference mode, ticks several and starts a video or audio conference. LoadDevices fills
 * an observable list with entry rows for typing a destination, stored SIP contacts and the given
 * devices. The constructor wraps that list in a grouped, sorted view, which the search box filters
 * after a half-second pause. A click, or Enter with one row left, goes through PickDevice: entry
 * rows open an EntryWindow whose typed values become contacts, and other rows become contacts
 * directly. The result goes to ContactsSelected, and collapsed groups are saved on closing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;
using Telranor.eNet.Video.Settings;
using Telranor.eNet.Video.Windows;
using NLog;
using Telranor.Utilities;
using Device = Telranor.eNet.Messenger.Device;

namespace Telranor.eNet.Video.Contacts
{
    /// <summary>
    /// The user would have selected conference attendees in this menu
    /// </summary>
    public partial class ContactMenuWindow
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly AuthService _authService;
        /// <summary>
        /// Backs the Devices view and holds every listed row, including entry rows and SIP
        /// contacts; each LoadDevices call clears it.
        /// </summary>
        private readonly ObservableCollection<Device> _devices = new ObservableCollection<Device>();
        private readonly ServerSettingsService _serverSettingsService;
        /// <summary>
        /// Subtracted twice, once for the top frame and once for the bottom, when
        /// CalculateMaximumRowsAndColumns limits the window height.
        /// </summary>
        private readonly int _windowVerticalBorderWidth = (int)SystemParameters.ResizeFrameVerticalBorderWidth;
        /// <summary>
        /// Collects the contacts to hand over. Conference mode keeps typed values here between
        /// clicks, and this same list instance is passed to ContactsSelected.
        /// </summary>
        private readonly List<Contact> _contacts = new List<Contact>();
        /// <summary>
        /// Puts every synthetic row, meaning the entry rows and SIP contacts, under one shared
        /// facility, so they share one expanded state.
        /// </summary>
        private readonly Facility _miscFacility = new Facility() { Id = -1000, Name = "Misc" };
        private readonly Searcher _searcher = new Searcher();

        /// <summary>
        /// Invoked with the chosen contacts and whether the call is audio only
        /// </summary>
        public Action<List<Contact>, bool> ContactsSelected;

        /// <summary>
        /// Kept so that a later click on an entry row of the same type reuses the open window
        /// instead of opening another.
        /// </summary>
        private EntryWindow _entryWindow;

        /// <summary>
        /// Delay grid filtering until user stops typing
        /// </summary>
        private DispatcherTimer _searchDelayTimer;

        /// <summary>
        /// The filtered, grouped and sorted view over _devices that the grid shows; the constructor
        /// assigns it after the list is loaded.
        /// </summary>
        public ICollectionView Devices { get; set; }

        public ContactMenuMode Mode { get; }

        /// <summary>
        /// Constructor for ContactMenuWindow
        /// </summary>
        public ContactMenuWindow(
            AuthService authService,
            ICollection<Device> devices,
            ContactMenuMode mode,
            List<int> selectedDeviceIds,
            ServerSettingsService serverSettingsService)
        {
            FadeoutTimeoutInSeconds = 300;
            _authService = authService;
            _serverSettingsService = serverSettingsService;

            // Mode has to be set before LoadDevices, which reads it to decide on entry rows and
            // checkboxes.
            Mode = mode;

            InitializeComponent();
            // Lets bindings in the window resolve Devices and Mode against this instance.
            DataContext = this;

            LoadDevices(devices, selectedDeviceIds);

            // ConfigureView checks the Devices property, so Devices has to be assigned before that
            // call.
            Devices = CollectionViewSource.GetDefaultView(_devices);
            ConfigureView(Devices);
        }

        /// <summary>
        /// LoadDevices is used to replace the full list of devices with a new list.
        /// </summary>
        /// <param name="devices">Devices available for selection. If null, the list will be cleared.</param>
        /// <param name="selectedDeviceIds">Device ids that will be selected when the menu is opened.</param>
        public void LoadDevices(ICollection<Device> devices, List<int> selectedDeviceIds)
        {
            // The list is cleared before the null check, so passing null leaves the menu empty,
            // without even the stored SIP contacts.
            _devices.Clear();

            if (devices == null)
            {
                return;
            }

            // Entry rows for typing a destination are offered only in conference and single-audio
            // modes, and each one also depends on its own server setting.
            if (Mode == ContactMenuMode.ConferenceCall
                || Mode == ContactMenuMode.SingleAudioCall)
            {
                if (_serverSettingsService.EnableSmsDestinations)
                {
                    AddSmsDestinationMenuItem();
                }

                if (_serverSettingsService.EnableEmailDestinations)
                {
                    AddEmailDestinationMenuItem();
                }

                if (_serverSettingsService.EnableSipDestinations)
                {
                    AddSipDestinationMenuItem();
                }
            }

            foreach (SipContact sipContact in Globals.SipSettings.SipContacts)
            {
                AddSipContactMenuItem(sipContact);
            }

            // The logged-in account's own device is left out. If that account has no device, the
            // compared id is null and no device is excluded.
            IEnumerable<Device> standardDevices = devices.Where(
                d => d.Id != _authService.LoggedInStandardOrParentAccount.Device?.Id);
            foreach (Device device in standardDevices)
            {
                AddMenuItem(device);
            }

            // Preselection runs after every row is added, so in conference mode each change
            // reaches OnItemPropertyChanged and can show the start buttons. Only ids of the passed
            // devices are checked, so entry rows and SIP contacts are never preselected.
            if (selectedDeviceIds != null)
            {
                IEnumerable<Device> selectedDevices = devices.Where(d => selectedDeviceIds.Contains(d.Id));
                foreach (Device device in selectedDevices)
                {
                    device.IsDeviceSelected = true;
                }
            }
        }

        private void AddMenuItem(Device device)
        {
            // The checkbox flag and selection handler are set before the filter below, so in
            // conference mode a device that gets no row still has its handler attached.
            device.ShowSelectionCheckbox = Mode == ContactMenuMode.ConferenceCall;
            if (device.ShowSelectionCheckbox)
            {
                device.PropertyChanged += OnItemPropertyChanged;
            }

            // Devices without SIP, and custom devices, get no row.
            if (!device.IsSipEnabled || device.IsCustom)
            {
                return;
            }

            // A facility that was saved as collapsed when the window last closed starts collapsed
            // again.
            device.Facility.IsExpandedVideoContact = !IsCollapsedFacilityId(device.Facility.Id);

            _devices.Add(device);
        }

        private void AddSipContactMenuItem(SipContact sipContact)
        {
            // Every stored SIP contact shares Contact.SIP_CONTACT_ID, and its row name is the part
            // of the address before '@'.
            AddMenuItem(new Device
            {
                Id = Contact.SIP_CONTACT_ID,
                Name = SipAddressToName(sipContact.SipAddress),
                SipAddress = sipContact.SipAddress,
                Alias = sipContact.DisplayName,
                Facility = _miscFacility
            });
        }

        private void AddSmsDestinationMenuItem()
        {
            // Id -1000 marks the SMS entry row that PickDevice and EnteredPhoneNumber look for.
            // The SortName values aaa0, aaa1 and aaa2 put the email, SIP and SMS entry rows in
            // that order.
            AddMenuItem(new Device
            {
                Id = -1000,
                Name = "SMS Destination",
                Type = Device.Types.Sms,
                Alias = "SMS Destination",
                Facility = _miscFacility,
                SortName = "aaa2"
            });
        }

        private void AddEmailDestinationMenuItem()
        {
            // Id -1001 marks the email entry row, which PickDevice and EnteredEmailAddress match.
            AddMenuItem(new Device
            {
                Id = -1001,
                Name = "Email Destination",
                Type = Device.Types.Email,
                Alias = "Email Destination",
                Facility = _miscFacility,
                SortName = "aaa0"
            });
        }

        private void AddSipDestinationMenuItem()
        {
            // Id -1003 marks the SIP entry row; an address typed for it becomes a separate row
            // with Contact.SIP_CONTACT_ID instead.
            AddMenuItem(new Device
            {
                Id = -1003,
                Name = "SIP Destination",
                Alias = "SIP Destination",
                Facility = _miscFacility,
                SortName = "aaa1"
            });
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only selection changes in conference mode matter here.
            if (e.PropertyName == nameof(Device.IsDeviceSelected) && sender is Device
                                                                  && Mode == ContactMenuMode.ConferenceCall)
            {
                // Both start buttons show while at least one listed row is ticked, so unticking
                // the last ticked row hides them again.
                Visibility visibility = _devices.Any(d => d.IsDeviceSelected)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                _startVideoConferenceButton.Visibility = visibility;
                _startAudioConferenceButton.Visibility = visibility;
            }
        }

        private void ConfigureView(ICollectionView view)
        {
            // Rows group by their Facility object, so devices that share one facility instance
            // fall into a single group.
            if (Devices?.CanGroup == true)
            {
                Devices.GroupDescriptions.Clear();
                Devices.GroupDescriptions.Add(new PropertyGroupDescription(nameof(Device.Facility)));
            }

            if (Devices?.CanSort == true)
            {
                view?.SortDescriptions.Clear();
                // Groups are ordered by the facility's SortName, and rows within a group by their
                // own SortName.
                view?.SortDescriptions.Add(new SortDescription($"{nameof(Device.Facility)}.{nameof(Device.SortName)}",
                    ListSortDirection.Ascending));
                view?.SortDescriptions.Add(new SortDescription(nameof(Device.SortName), ListSortDirection.Ascending));
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The height limit is computed once the window has loaded, and focus goes to the
            // search box so the user can type at once.
            CalculateMaximumRowsAndColumns();
            _searchTextBox.Focus();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Saving replaces the stored collection, so it is skipped for an empty list to keep
            // the state saved earlier.
            if (_devices?.Count > 0)
            {
                SaveCollapsedFacilityIds();
            }
        }

        /// <summary>
        /// Limit the window height so it fits below its position within the application window
        /// </summary>
        private void CalculateMaximumRowsAndColumns()
        {
            #region Determine Application Window Top/Left As Reported In WindowStateChanged Event

            double windowLeft, windowTop;
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                // When a window is maximized, Left does not = 0. This method uses reflection to read
                // the values.
                windowLeft = (double)typeof(Window)
                    .GetField("_actualLeft", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(Application.Current.MainWindow);
                windowTop = (double)typeof(Window)
                    .GetField("_actualTop", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(Application.Current.MainWindow);
            }
            else
            {
                windowLeft = Application.Current.MainWindow.Left;
                windowTop = Application.Current.MainWindow.Top;
            }

            Rect appWindow = new Rect(
                windowLeft,
                windowTop,
                Application.Current.MainWindow.ActualWidth,
                Application.Current.MainWindow.ActualHeight);
            #endregion

            double menuTopInRoot = Position.Y - appWindow.Top; // Relative top of the popup menu (Y)

            // For example, a main window with top 100 and height 900, a menu at Y 300 and a border
            // of 4 give 900 − 200 − 8 = 692 as MaxHeight.
            window.MaxHeight = appWindow.Height - menuTopInRoot - _windowVerticalBorderWidth * 2;
        }

        private void _availableDestinationsDataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks on a column header or on empty grid space give null and are ignored.
            Device device = GetSelectedDevice(e.OriginalSource as DependencyObject);

            if (device == null)
            {
                return;
            }

            PickDevice(device);
        }

        private void PickDevice(Device device)
        {
            // An unticked entry row opens the matching EntryWindow instead of being added. A
            // ticked one falls through to AddContact, which in conference mode unticks it and
            // drops its typed values.
            if (device.Id == -1000 && !device.IsDeviceSelected)
            {
                ShowEntryWindow(EntryType.PhoneNumber);
                return;
            }

            if (device.Id == -1001 && !device.IsDeviceSelected)
            {
                ShowEntryWindow(EntryType.EmailAddress);
                return;
            }

            if (device.Id == -1003 && !device.IsDeviceSelected)
            {
                ShowEntryWindow(EntryType.SipAddress);
                return;
            }

            AddContact(device);
        }

        /// <summary>
        /// In conference mode the selection is toggled, and typed phone numbers and email addresses
        /// wait in _contacts (replacing those typed before for the entry) until the conference
        /// starts. A typed SIP address is listed as a row of its own.
        /// </summary>
        private void AddContact(Device device, List<string> phoneNumbers = null, List<string> emailAddresses = null)
        {
            if (Mode == ContactMenuMode.ConferenceCall)
            {
                // Each typed SIP row is a new Device object, so it is added to the list here.
                // AddMenuItem runs before the toggle below so that its selection handler sees the
                // change.
                if (!_devices.Contains(device))
                {
                    AddMenuItem(device);
                }

                _contacts.RemoveAll(c => c.DeviceId == device.Id);
                // A null list adds nothing.
                _contacts.AddRange(phoneNumbers?.Select(p => Contact.From(device, p)) ?? new List<Contact>());
                _contacts.AddRange(emailAddresses?.Select(a => Contact.From(device, emailAddress: a)) ?? new List<Contact>());
                device.IsDeviceSelected = !device.IsDeviceSelected;
                return;
            }

            // Detaching the click and Enter handlers keeps further clicks or Enter presses from
            // adding more contacts while the window fades out.
            _availableDevicesDataGrid.MouseLeftButtonUp -= _availableDestinationsDataGrid_MouseLeftButtonUp;
            _searchTextBox.KeyDown -= _searchTextBox_KeyDown;

            // One contact is added per typed number or address; the device alone becomes a contact
            // only when neither list was passed.
            if (phoneNumbers != null)
            {
                foreach (string phoneNumber in phoneNumbers)
                {
                    _contacts.Add(Contact.From(device, phoneNumber));
                }
            }

            if (emailAddresses != null)
            {
                foreach (string emailAddress in emailAddresses)
                {
                    _contacts.Add(Contact.From(device, emailAddress: emailAddress));
                }
            }
            else if (phoneNumbers == null)
            {
                _contacts.Add(Contact.From(device));
            }

            // The audio-only flag is true only in single-audio mode.
            ContactsSelected?.Invoke(_contacts, Mode == ContactMenuMode.SingleAudioCall);

            FadeOutWindow();
        }

        private void ShowEntryWindow(EntryType entryType)
        {
            // Fading on deactivation is held off while the entry window opens and takes focus,
            // then turned back on.
            FadeOutOnDeactivation = false;

            if (_entryWindow == null || _entryWindow.IsClosed)
            {
                // Handlers are detached from the closed window before it is replaced, so its
                // events no longer reach this menu.
                if (_entryWindow != null)
                {
                    _entryWindow.EnteredPhoneNumber -= EnteredPhoneNumber;
                    _entryWindow.EnteredEmailAddress -= EnteredEmailAddress;
                    _entryWindow.EnteredSipAddress -= EnteredSipAddress;
                }

                _entryWindow = new EntryWindow(entryType) { Owner = this };
                _entryWindow.EnteredPhoneNumber += EnteredPhoneNumber;
                _entryWindow.EnteredEmailAddress += EnteredEmailAddress;
                _entryWindow.EnteredSipAddress += EnteredSipAddress;
                _entryWindow.Show();
            }
            else if (_entryWindow.EntryType != entryType)
            {
                // An open window for another entry type is closed, and the method calls itself to
                // open one of the requested type.
                _entryWindow.Close();
                ShowEntryWindow(entryType);
            }

            _entryWindow.Activate();
            FadeOutOnDeactivation = true;
        }

        private void EnteredPhoneNumber(string phoneNumbers)
        {
            _logger.Debug("User entered phone #'s: " + phoneNumbers);
            // The typed numbers are attached to the SMS entry row taken from the list, not to a
            // new device.
            AddContact(_devices.FirstOrDefault(d => d.Id == -1000),
                StringToList(phoneNumbers));
        }

        private void EnteredEmailAddress(string emailAddress)
        {
            _logger.Debug("User entered email addresses: " + emailAddress);
            AddContact(_devices.FirstOrDefault(d => d.Id == -1001),
                emailAddresses: StringToList(emailAddress));
        }

        private List<string> StringToList(string text)
        {
            // Splits the text on commas, semicolons and spaces; an empty result becomes null, so
            // AddContact treats it as if nothing was typed.
            List<string> result = Conversion.StringToList(text, new[] { ",", ";", " " }, true);
            return result.Count == 0 ? null : result;
        }

        private void EnteredSipAddress(string sipAddress)
        {
            _logger.Debug("User entered SIP address: " + sipAddress);
            // Each typed address becomes a new row that shares Contact.SIP_CONTACT_ID, which makes
            // Contact.From copy its SipAddress.
            Device sipDevice = new Device
            {
                Id = Contact.SIP_CONTACT_ID,
                Name = SipAddressToName(sipAddress),
                SipAddress = sipAddress,
                Alias = SipAddressToName(sipAddress),
                Facility = _miscFacility
            };

            AddContact(sipDevice);
        }

        private string SipAddressToName(string sipAddress)
        {
            if (sipAddress != null)
            {
                // For example, desk@host gives desk. Text with no '@', or with '@' at index 0, is
                // returned unchanged, and null stays null.
                int startIndex = sipAddress.IndexOf('@');
                if (startIndex > 0)
                {
                    return sipAddress.Substring(0, startIndex);
                }
            }

            return sipAddress;
        }

        private void _startVideoConferenceButton_Click(object sender, RoutedEventArgs e)
        {
            StartConference(false);
        }

        private void _startAudioConferenceButton_Click(object sender, RoutedEventArgs e)
        {
            StartConference(true);
        }

        private void StartConference(bool isAudioOnly)
        {
            IEnumerable<Device> selectedDevices = _devices?.Where(d => d.IsDeviceSelected);
            if (selectedDevices == null)
            {
                return;
            }

            // Typed values of an entry that is no longer selected are dropped; a selected entry
            // with typed values is called at those values alone.
            _contacts.RemoveAll(c => !selectedDevices.Any(d => d.Id == c.DeviceId));
            // Ids of entries that still carry typed values, so the loop below does not add those
            // rows a second time.
            List<int> typedEntryIds = _contacts.Select(c => c.DeviceId).ToList();

            // For example, an SMS entry ticked with two typed numbers plus a ticked device 42
            // gives two SMS contacts and one contact for device 42, three in all.
            foreach (Device device in selectedDevices)
            {
                if (!typedEntryIds.Contains(device.Id))
                {
                    _contacts.Add(Contact.From(device));
                }
                // Unticking each row fires OnItemPropertyChanged, which hides the start buttons
                // once no row is left ticked.
                device.IsDeviceSelected = false;
            }

            ContactsSelected?.Invoke(_contacts, isAudioOnly);
            FadeOutWindow();
        }

        private Device GetSelectedDevice(DependencyObject source)
        {
            // Walks up the visual tree from the clicked element to the nearest row, column header
            // or grid.
            while (source != null && !(source is DataGridRow || source is DataGridColumnHeader || source is DataGrid))
            {
                source = VisualTreeHelper.GetParent(source);
            }

            if (source != null) // clicked on a row
            {
                // Only a row whose item is a Device gives a result; a header or the grid itself
                // gives null.
                if (source is DataGridRow row)
                {
                    if (row.Item is Device)
                    {
                        return row.Item as Device;
                    }
                }
            }

            return null;
        }

        private void SaveCollapsedFacilityIds()
        {
            Properties.Settings.Default.CollapsedVideoDestinationFacilityIds = new System.Collections.Specialized.StringCollection();
            // Each collapsed facility is stored once, as its id in string form.
            foreach (int facilityId in _devices.Where(d => !d.Facility.IsExpandedVideoContact).Select(d => d.Facility.Id)
                .Distinct())
            {
                Properties.Settings.Default.CollapsedVideoDestinationFacilityIds.Add(facilityId.ToString());
            }

            Properties.Settings.Default.Save();
        }

        private bool IsCollapsedFacilityId(int facilityId)
        {
            // A missing stored collection counts as every facility being expanded.
            return Properties.Settings.Default.CollapsedVideoDestinationFacilityIds?.Contains(facilityId.ToString()) == true;
        }

        private void _clearSearchImage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _searchTextBox.Text = "";
            _searchTextBox.Focus();
        }

        private void _searchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetSearchFilterAfterDelay();

            if (string.IsNullOrEmpty(_searchTextBox.Text))
            {
                ShowClearSearchImage(false);
                return;
            }

            ShowClearSearchImage(true);
        }

        private void _searchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter applies the filter at once, without waiting for the timer, and picks the only
            // visible row if exactly one is left.
            if (e.Key == Key.Return)
            {
                SetSearchFilter(_searchTextBox.Text);

                SelectOnlyAvailableDevice();
            }
            else if (e.Key == Key.Escape)
            {
                // Clearing the text raises TextChanged, which restarts the delayed filter and
                // hides the clear image.
                _searchTextBox.Text = "";
            }
        }

        private void ShowClearSearchImage(bool show)
        {
            // Only Hidden and Visible are switched; an image in any other state is left as it is.
            if (show && _clearSearchImage.Visibility == Visibility.Hidden)
            {
                _clearSearchImage.Visibility = Visibility.Visible;
            }
            else if (!show && _clearSearchImage.Visibility == Visibility.Visible)
            {
                _clearSearchImage.Visibility = Visibility.Hidden;
            }
        }

        private void SetSearchFilterAfterDelay()
        {
            // The timer is created on first use and reused after that.
            if (_searchDelayTimer == null)
            {
                _searchDelayTimer = new DispatcherTimer();
                _searchDelayTimer.Interval = TimeSpan.FromSeconds(0.5);
                _searchDelayTimer.Tick += _searchDelayTimer_Tick;
            }

            // Stopping before starting restarts the half-second wait, so the filter applies 0.5 s
            // after the last keystroke.
            _searchDelayTimer.Stop();
            _searchDelayTimer.Start();
        }

        private void _searchDelayTimer_Tick(object sender, EventArgs e)
        {
            // Stopped here so the timer fires once per pause in typing.
            _searchDelayTimer.Stop();
            SetSearchFilter(_searchTextBox.Text);
        }

        private void SetSearchFilter(string searchString)
        {
            // The filter is attached on the first search.
            if (Devices.Filter == null)
            {
                Devices.Filter = ViewFilter;
            }

            _searcher.SetSearchString(searchString);
            Devices.Refresh();
        }

        private bool ViewFilter(object item)
        {
            if (!(item is Device device))
            {
                return false;
            }

            // In type-only mode only the device type is compared; otherwise the alias or the
            // facility name has to match.
            if (_searcher.SearchDeviceTypeOnly)
            {
                return _searcher.Matches(device.GetDeviceTypeSearchString());
            }

            if (_searcher.Matches(device.Alias) || _searcher.Matches(device.Facility.Name))
            {
                // Name match
                return true;
            }

            return false;
        }

        private void SelectOnlyAvailableDevice()
        {
            if (Devices == null)
            {
                return;
            }

            // The view yields only rows that pass the filter, so this counts the visible rows.
            List<Device> devices = Devices.Cast<Device>().ToList();
            if (devices.Count != 1)
            {
                return;
            }

            // The single match is picked the same way a click picks it.
            PickDevice(devices.First());
        }
    }

    /// <summary>
    /// Contact is a single contact for video conferencing.
    /// </summary>
    public class Contact : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by every SIP contact row, stored or typed; only contacts with this id carry a SIP
        /// address.
        /// </summary>
        public const int SIP_CONTACT_ID = -1002;
        private string _name;
        private string _displayName;
        private string _sipAddress;
        private string _phoneNumber;
        private string _emailAddress;

        /// <summary>
        /// Id of the menu row this contact came from; AddContact and StartConference use it to
        /// match typed values to rows.
        /// </summary>
        public int DeviceId { get; set; }

        /// <summary>
        /// Name of the contact.
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                // Each setter raises PropertyChanged even when the value does not change.
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// DisplayName will override name, if not blank.
        /// </summary>
        public string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        /// <summary>
        /// SipAddress is the SIP address that will be called/paged.
        /// </summary>
        public string SipAddress
        {
            get => _sipAddress;
            set
            {
                _sipAddress = value;
                OnPropertyChanged(nameof(SipAddress));
            }
        }

        /// <summary>
        /// PhoneNumber is reserved for contacting a phone.
        /// </summary>
        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                _phoneNumber = value;
                OnPropertyChanged(nameof(PhoneNumber));
            }
        }

        /// <summary>
        /// EmailAddress is reserved for contacting via email.
        /// </summary>
        public string EmailAddress
        {
            get => _emailAddress;
            set
            {
                _emailAddress = value;
                OnPropertyChanged(nameof(EmailAddress));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// From generates a Contact from the given device, phoneNumber, and/or emailAddress.
        /// </summary>
        /// <param name="device">Device to generate for.</param>
        /// <param name="phoneNumber">PhoneNumber to generate for.</param>
        /// <param name="emailAddress">EmailAddress to generate for.</param>
        /// <returns>Contact with the settings of the device and the given phone number or email address.</returns>
        public static Contact From(Device device, string phoneNumber = null, string emailAddress = null)
        {
            // A null device gives a null contact.
            if (device == null)
            {
                return null;
            }

            return new Contact
            {
                Name = device.Name,
                SipAddress = GetSipAddress(device),
                DeviceId = device.Id,
                PhoneNumber = phoneNumber,
                EmailAddress = emailAddress,
                DisplayName = device.Alias
            };
        }

        private static string GetSipAddress(Device device)
        {
            // Any other device gets a null SipAddress, even if its Device has one.
            return device.Id != SIP_CONTACT_ID ? null : device.SipAddress;
        }
    }
}
