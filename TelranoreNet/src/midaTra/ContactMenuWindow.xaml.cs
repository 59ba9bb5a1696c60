/*
 * Popup window that lists call or conference destinations and reports the user's choice through a
 * callback. LoadDevices fills _devices with SMS, email and SIP entry items (Call mode only, each
 * gated by a setting), then configured SIP contacts, then the passed devices. The default view
 * groups them by facility, sorts them and filters them by search text after a half-second pause.
 * In Call mode a click, or Enter with one row left, adds one Contact, invokes the callback and
 * fades the window out. In Conference mode clicks toggle checkboxes, and the start button sends
 * every selected item. Collapsed facility groups are saved to Settings on closing and read back as
 * items are added.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;
using Telranor.eNet.Properties;
using Telranor.eNet.Windows;
using NLog;

namespace Telranor.eNet.midaTra {
    public partial class ContactMenuWindow : PopupBaseWindow {
        /// <summary>
        /// Default view over _devices that carries the grouping, sorting and search filter.
        /// GetDefaultView returns the view shared by that collection, so every binding to _devices
        /// sees these settings.
        /// </summary>
        public ICollectionView Devices { get; set; }
        /// <summary>
        /// Call mode adds the SMS, email and SIP entry items and closes after one pick; Conference
        /// mode shows selection checkboxes and waits for the start button.
        /// </summary>
        public ContactMenuType Type { get; }

        private readonly AuthService _authService;
        private readonly Action<List<Contact>> _callback;
        /// <summary>
        /// Collects every picked contact and is never cleared, so each callback invocation receives
        /// the same list instance with all contacts so far.
        /// </summary>
        private readonly List<Contact> _contacts = new List<Contact>();
        private EntryWindow _entryWindow;
        /// <summary>
        /// Negative sentinel ids mark the synthetic items so they cannot collide with real device
        /// ids. Every configured SIP contact and every typed SIP address shares SipContactId, so
        /// that id does not identify a single item.
        /// </summary>
        private const int SipContactId = -1002;
        private const int SmsDestinationId = -1000;
        private const string SmsDestinationName = "SMS Destination";
        private const int EmailDestinationId = -1001;
        private const string EmailDestinationName = "Email Destination";
        private const int SipDestinationId = -1003;
        private const string SipDestinationName = "SIP Destination";
        private readonly ObservableCollection<Messenger.Device> _devices = new ObservableCollection<Messenger.Device>();
        /// <summary>
        /// One Facility instance shared by all synthetic items, so they group together. Its Id
        /// equals SmsDestinationId (-1000), so the collapsed state of this group is saved under
        /// that number.
        /// </summary>
        private readonly Facility _miscFacility = new Facility { Id = SmsDestinationId, Name = "Misc" };
        /// <summary>
        /// Created lazily on the first text change, then reused for every later keystroke.
        /// </summary>
        private DispatcherTimer _searchDelayTimer;
        private readonly Searcher _searcher = new Searcher();

        /// <summary>
        /// Applied twice (top and bottom) when the maximum height is computed.
        /// </summary>
        private readonly int WINDOW_VERTICAL_BORDER_WIDTH = (int) SystemParameters.ResizeFrameVerticalBorderWidth;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public ContactMenuWindow(AuthService authService, Action<List<Contact>> callback, ICollection<Messenger.Device> devices, ContactMenuType type = ContactMenuType.Call) {
            FadeoutTimeoutInSeconds = 300;
            _authService = authService;
            // Type must be set before LoadDevices, because LoadDevices and AddMenuItem read it to
            // choose the synthetic items and the checkbox mode.
            Type = type;
            // InitializeComponent runs before LoadDevices so that _startConferenceButton exists
            // when selection handlers are hooked.
            InitializeComponent();
            DataContext = this;
            LoadDevices(devices);
            // ConfigureView tests Devices itself, so Devices has to be assigned before that call.
            Devices = CollectionViewSource.GetDefaultView(_devices);
            ConfigureView(Devices);
            _callback = callback;
        }

        /// <summary>
        /// Rebuilds the list from scratch. A null argument leaves it empty, with no synthetic items
        /// and no SIP contacts either. The order in which items are added does not decide the
        /// display order, because the view re-sorts them.
        /// </summary>
        public void LoadDevices(ICollection<Messenger.Device> devices) {
            _devices.Clear();
            if (devices == null) return;

            if (Type == ContactMenuType.Call) {
                if (Globals.Settings.Video.EnableSmsDestinations) {
                    AddSmsDestinationMenuItem();
                }

                if (Globals.Settings.Video.EnableEmailDestinations) {
                    AddEmailDestinationMenuItem();
                }

                if (Globals.Settings.Video.EnableSipDestinations) {
                    AddSipDestinationMenuItem();
                }
            }

            foreach (var sipContact in Globals.SipSettings.SipContacts) {
                AddSipContactMenuItem(sipContact);
            }

            // Drops hidden destinations and the logged-in account's own device. If that account
            // has no device, ?. yields null, which is unequal to every Id, so no device is
            // excluded on that ground.
            foreach (var device in devices.Where(d => d.IsVisibleDestination && d.Id != _authService.LoggedInStandardOrParentAccount.Device?.Id)) {
                AddMenuItem(device);
            }
        }

        /// <summary>
        /// Sets checkbox mode and, in Conference mode, hooks selection changes. It then keeps only
        /// SIP-enabled, non-custom devices and restores their group's expanded state.
        /// </summary>
        private void AddMenuItem(Messenger.Device device) {
            device.ShowSelectionCheckbox = Type == ContactMenuType.Conference;
            if (device.ShowSelectionCheckbox) {
                device.PropertyChanged += OnItemPropertyChanged;
            }

            if (!device.IsSipEnabled || device.IsCustom) return;

            // A facility is expanded unless its id is in the saved collapsed list. Devices sharing
            // one Facility object simply set the same value repeatedly.
            device.Facility.IsExpandedVideoContact = !IsCollapsedFacilityId(device.Facility.Id);

            _devices.Add(device);
        }

        /// <summary>
        /// Wraps a configured SIP contact as a Misc item. Its name is the part of the address
        /// before '@', for example "user@host" becomes "user", and its alias is the configured
        /// display name.
        /// </summary>
        private void AddSipContactMenuItem(SipContact sipContact) {
            var device = new Messenger.Device {
                Id = SipContactId,
                Name = SipAddressToName(sipContact.SipAddress),
                SipAddress = sipContact.SipAddress,
                Alias = sipContact.DisplayName,
                Facility = _miscFacility,
            };

            AddMenuItem(device);
        }

        /// <summary>
        /// The SortName values order the Misc group as email ("aaa0"), then SIP ("aaa1"), then SMS
        /// ("aaa2"), because the view sorts ascending by SortName within a facility.
        /// </summary>
        private void AddSmsDestinationMenuItem() {
            var device = new Messenger.Device {
                Id = SmsDestinationId,
                Name = SmsDestinationName,
                Type = Messenger.Device.Types.Sms,
                Alias = SmsDestinationName,
                Facility = _miscFacility,
                SortName = "aaa2"
            };

            AddMenuItem(device);
        }

        private void AddEmailDestinationMenuItem() {
            var device = new Messenger.Device {
                Id = EmailDestinationId,
                Name = EmailDestinationName,
                Type = Messenger.Device.Types.Email,
                Alias = EmailDestinationName,
                Facility = _miscFacility,
                SortName = "aaa0"
            };

            AddMenuItem(device);
        }

        private void AddSipDestinationMenuItem() {
            var device = new Messenger.Device {
                Id = SipDestinationId,
                Name = SipDestinationName,
                Alias = SipDestinationName,
                Facility = _miscFacility,
                SortName = "aaa1"
            };

            AddMenuItem(device);
        }

        /// <summary>
        /// Shows the start button while at least one item is selected. Each toggle rescans the
        /// whole list, so unselecting the last checked item hides the button again.
        /// </summary>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "IsDeviceSelected" && sender is Messenger.Device && Type == ContactMenuType.Conference) {
                _startConferenceButton.Visibility = _devices.Any(d => d.IsDeviceSelected) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Groups by the Facility object itself. Sorting uses Facility.SortName first, so whole
        /// groups are ordered by it, and each item's SortName orders rows within a group. The
        /// grouping branch tests Devices while sorting is applied to view; the constructor passes
        /// Devices, so both refer to the same view.
        /// </summary>
        private void ConfigureView(ICollectionView view) {
            if (Devices?.CanGroup == true) {
                Devices.GroupDescriptions.Clear();
                Devices.GroupDescriptions.Add(new PropertyGroupDescription("Facility"));
            }

            if (Devices?.CanSort != true) return;

            view?.SortDescriptions.Clear();
            view?.SortDescriptions.Add(new SortDescription("Facility.SortName", ListSortDirection.Ascending));
            view?.SortDescriptions.Add(new SortDescription("SortName", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Sizing runs on load, when the popup's position and the main window's actual size are
        /// both available.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            CalculateMaximumRowsAndColumns();
            _searchTextBox.Focus();
        }

        /// <summary>
        /// Saving is skipped when the list is empty, so a window opened with no items does not wipe
        /// the stored collapsed ids.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e) {
            if (_devices?.Count > 0) {
                SaveCollapsedFacilityIds();
            }
        }

        /// <summary>
        /// Limits the popup's height so it ends at the main window's bottom edge. Example: main
        /// window Top 100, ActualHeight 800, popup TopLeft.Y 250 and border 4 give offset 150 and
        /// MaxHeight 800 - 150 - 8 = 642.
        /// </summary>
        private void CalculateMaximumRowsAndColumns() {
            double midaTraWindowLeft, midaTraWindowTop;
            // For a maximized window, WPF's Left and Top report the restore position, so the real
            // position is read from Window's private _actualLeft and _actualTop fields via
            // reflection.
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized) {
                var actualLeft = typeof(Window).GetField("_actualLeft", BindingFlags.NonPublic | BindingFlags.Instance);
                var actualTop = typeof(Window).GetField("_actualTop", BindingFlags.NonPublic | BindingFlags.Instance);
                midaTraWindowLeft = (double) actualLeft.GetValue(Application.Current.MainWindow);
                midaTraWindowTop = (double) actualTop.GetValue(Application.Current.MainWindow);
            }
            else {
                midaTraWindowLeft = Application.Current.MainWindow.Left;
                midaTraWindowTop = Application.Current.MainWindow.Top;
            }

            var midaTraWindowRect = new Rect(midaTraWindowLeft, midaTraWindowTop, Application.Current.MainWindow.ActualWidth, Application.Current.MainWindow.ActualHeight);

            var buttonOffset = TopLeft.Y - midaTraWindowRect.Top;
            window.MaxHeight = midaTraWindowRect.Height - buttonOffset - WINDOW_VERTICAL_BORDER_WIDTH * 2;
        }

        /// <summary>
        /// Clicks on headers or on empty grid area resolve to null and are ignored.
        /// </summary>
        private void _availableDestinationsDataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            var device = GetSelectedDevice((DependencyObject) e.OriginalSource);
            if (device == null) return;
            PickDevice(device);
        }

        /// <summary>
        /// An unselected SMS, email or SIP entry item opens the matching EntryWindow instead of
        /// adding a contact. The typed value comes back through the Entered* handlers, which call
        /// AddContact. A selected item falls through to AddContact, where Conference mode toggles
        /// it off.
        /// </summary>
        private void PickDevice(Messenger.Device device) {
            if (device.Id == SmsDestinationId && !device.IsDeviceSelected) {
                ShowEntryWindow(EntryType.PhoneNumber);
                return;
            }

            if (device.Id == EmailDestinationId && !device.IsDeviceSelected) {
                ShowEntryWindow(EntryType.EmailAddress);
                return;
            }

            if (device.Id == SipDestinationId && !device.IsDeviceSelected) {
                ShowEntryWindow(EntryType.SipAddress);
                return;
            }

            AddContact(device);
        }

        /// <summary>
        /// In Conference mode this only toggles selection, and contacts are built later by the
        /// start button. In Call mode it appends one Contact, hands the whole list to the callback
        /// and fades out. The phone and email arguments are passed only by the entry-window
        /// handlers.
        /// </summary>
        private void AddContact(Messenger.Device device, string phoneNumber = null, string emailAddress = null) {
            if (Type == ContactMenuType.Conference) {
                device.IsDeviceSelected = !device.IsDeviceSelected;
                return;
            }

            // Unhooking the click and Enter handlers stops a second click or Enter from adding
            // another contact while the window fades out.
            _availableDevicesDataGrid.MouseLeftButtonUp -= _availableDestinationsDataGrid_MouseLeftButtonUp;
            _searchTextBox.KeyDown -= _searchTextBox_KeyDown;
            var contact = new Contact {
                Name = device.Name,
                SipAddress = GetSipAddress(device),
                DeviceId = device.Id,
                PhoneNumber = phoneNumber,
                EmailAddress = emailAddress
            };
            // Appending before the callback means the callback receives this contact together with
            // any earlier ones.
            _contacts.Add(contact);
            _callback?.Invoke(_contacts);

            FadeOutWindow();
        }

        /// <summary>
        /// Only items with SipContactId pass their SIP address into the Contact; every other device
        /// yields null, even if its SipAddress is set.
        /// </summary>
        private string GetSipAddress(Messenger.Device device) {
            return device.Id == SipContactId ? device.SipAddress : null;
        }

        /// <summary>
        /// Activating another window deactivates this one, so fading on deactivation is turned off
        /// while the entry window is shown and activated, and turned back on afterwards.
        /// </summary>
        private void ShowEntryWindow(EntryType entryType) {
            FadeOutOnDeactivation = false;
            // A new entry window is built when none exists or the last one has closed. IsClosed is
            // true until the window loads. Handlers are unhooked from the old window first, so it
            // releases no duplicate calls.
            if (_entryWindow == null || _entryWindow.IsClosed) {
                if (_entryWindow != null) {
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
            else if (_entryWindow.EntryType != entryType) {
                _entryWindow.Close();
                ShowEntryWindow(entryType);
            }
            _entryWindow.Activate();
            FadeOutOnDeactivation = true;
        }

        /// <summary>
        /// The entered number is attached to the SMS item taken from the list, so the Contact
        /// carries that item's name and id plus the number.
        /// </summary>
        private void EnteredPhoneNumber(string phoneNumber) {
            _logger.Debug("User entered phone #: " + phoneNumber);
            AddContact(_devices.FirstOrDefault(d => d.Id == SmsDestinationId), phoneNumber);
        }

        private void EnteredEmailAddress(string emailAddress) {
            _logger.Debug("User entered email address: " + emailAddress);
            AddContact(_devices.FirstOrDefault(d => d.Id == EmailDestinationId), null, emailAddress);
        }

        /// <summary>
        /// Builds a new item, not in the list, with SipContactId, so GetSipAddress copies the typed
        /// address into the Contact. Name and alias are both the part before '@'.
        /// </summary>
        private void EnteredSipAddress(string sipAddress) {
            _logger.Debug("User entered SIP address: " + sipAddress);
            var device = new Messenger.Device {
                Id = SipContactId,
                Name = SipAddressToName(sipAddress),
                SipAddress = sipAddress,
                Alias = SipAddressToName(sipAddress),
                Facility = _miscFacility,
            };
            AddContact(device);
        }

        private string SipAddressToName(string sipAddress) {
            if (sipAddress != null) {
                var indexOfAtChar = sipAddress.IndexOf('@');
                if (indexOfAtChar > 0) {
                    return sipAddress.Substring(0, indexOfAtChar);
                }
            }
            return sipAddress;
        }

        /// <summary>
        /// Builds one Contact for each selected item, in the underlying list's order rather than
        /// the view's sorted order. It clears each selection, which hides the start button through
        /// OnItemPropertyChanged, then sends the accumulated list.
        /// </summary>
        private void _startConferenceButton_Click(object sender, RoutedEventArgs e) {
            var selectedDevices = _devices?.Where(d => d.IsDeviceSelected).ToList();
            if (selectedDevices is null) {
                return;
            }
            foreach (var device in selectedDevices)
            {
                var contact = new Contact {
                    Name = device.Name,
                    SipAddress = GetSipAddress(device),
                    DeviceId = device.Id
                };
                _contacts.Add(contact);
                device.IsDeviceSelected = false;
            }

            _callback?.Invoke(_contacts);

            FadeOutWindow();
        }

        /// <summary>
        /// Climbs the visual tree from the clicked element until it reaches a row, a column header
        /// or the grid itself. Only a row whose item is a Device yields a result; the other two
        /// stops return null.
        /// </summary>
        private Messenger.Device GetSelectedDevice(DependencyObject source) {
            while (source != null && source is DataGridRow == false && source is System.Windows.Controls.Primitives.DataGridColumnHeader == false && source is DataGrid == false) {
                source = VisualTreeHelper.GetParent(source);
            }
            if (source != null && source is DataGridRow) {
                var dataGridRow = source as DataGridRow;
                if (dataGridRow.Item is Messenger.Device) {
                    return dataGridRow.Item as Messenger.Device;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the stored list with the distinct ids of facilities collapsed now. A facility
        /// id stored earlier but absent from this window's items is dropped from the saved list.
        /// </summary>
        private void SaveCollapsedFacilityIds() {
            Settings.Default.CollapsedVideoDestinationFacilityIds = new System.Collections.Specialized.StringCollection();
            foreach (var facilityId in _devices.Where(d => !d.Facility.IsExpandedVideoContact).Select(d => d.Facility.Id).Distinct()) {
                Settings.Default.CollapsedVideoDestinationFacilityIds.Add(facilityId.ToString());
            }
            Settings.Default.Save();
        }

        private bool IsCollapsedFacilityId(int facilityId) {
            // A missing stored collection counts as nothing collapsed, so every group starts
            // expanded.
            return Settings.Default.CollapsedVideoDestinationFacilityIds?.Contains(facilityId.ToString()) == true;
        }

        private void _clearSearchImage_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            // Clearing the text raises TextChanged, which restarts the search delay and hides the
            // clear image.
            _searchTextBox.Text = "";
            _searchTextBox.Focus();
        }

        /// <summary>
        /// Every text change restarts the delay and shows the clear image only while there is text.
        /// </summary>
        private void _searchTextBox_TextChanged(object sender, TextChangedEventArgs e) {
            SetSearchFilterAfterDelay();

            if (string.IsNullOrEmpty(_searchTextBox.Text)) {
                ShowClearSearchImage(false);
            }
            else {
                ShowClearSearchImage(true);
            }
        }

        /// <summary>
        /// Enter applies the filter at once, bypassing the delay, then picks the single remaining
        /// row if exactly one is left. Escape clears the text, and the empty filter is reapplied
        /// after the delay. In Call mode AddContact unhooks this handler after a pick.
        /// </summary>
        private void _searchTextBox_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                SetSearchFilter(_searchTextBox.Text);
                SelectOnlyAvailableDevice();
            }
            else if (e.Key == Key.Escape) {
                _searchTextBox.Text = "";
            }
        }

        /// <summary>
        /// Switches only between Visible and Hidden; an image in the Collapsed state is never
        /// changed here.
        /// </summary>
        private void ShowClearSearchImage(bool show) {
            if (show && _clearSearchImage.Visibility == Visibility.Hidden) {
                _clearSearchImage.Visibility = Visibility.Visible;
            }
            else if (!show && _clearSearchImage.Visibility == Visibility.Visible) {
                _clearSearchImage.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Debounce: typing "ab" quickly restarts the 0.5 s timer on each key, so the filter is
        /// applied once, half a second after the last key.
        /// </summary>
        private void SetSearchFilterAfterDelay() {
            if (_searchDelayTimer is null) {
                _searchDelayTimer = new DispatcherTimer();
                _searchDelayTimer.Interval = TimeSpan.FromSeconds(0.5);
                _searchDelayTimer.Tick += _searchDelayTimer_Tick;
            }
            _searchDelayTimer.Stop();
            _searchDelayTimer.Start();
        }

        private void _searchDelayTimer_Tick(object sender, EventArgs e) {
            // Stopping the timer makes it fire once per pause; the text is read at tick time, so
            // it is the latest value.
            _searchDelayTimer.Stop();
            SetSearchFilter(_searchTextBox.Text);
        }

        /// <summary>
        /// The filter predicate is installed lazily on the first search, so the view shows every
        /// item until then. Refresh makes the view re-run ViewFilter on each item.
        /// </summary>
        private void SetSearchFilter(string searchString) {
            if (Devices.Filter is null) {
                Devices.Filter = new Predicate<object>(ViewFilter);
            }
            _searcher.SetSearchString(searchString);
            Devices.Refresh();
        }

        /// <summary>
        /// In device-type-only mode the searcher is matched against the device's type search string
        /// only; otherwise an item passes when its alias or its facility name matches.
        /// </summary>
        private bool ViewFilter(object item) {
            var device = item as Messenger.Device;
            if (device is null) {
                return false;
            }

            if (_searcher.SearchDeviceTypeOnly) {
                return _searcher.Matches(device.GetDeviceTypeSearchString());
            }
            else {
                if (_searcher.Matches(device.Alias) || _searcher.Matches(device.Facility.Name)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Enter with exactly one row left picks it the same way a click does.
        /// </summary>
        private void SelectOnlyAvailableDevice() {
            // Enumerating the view yields only the items that pass the current filter, so the
            // count reflects the search result.
            if (Devices is null) {
                return;
            }
            var filteredDevices = Devices.Cast<Messenger.Device>().ToList();            
            if (filteredDevices.Count != 1) {
                return;
            }
            PickDevice(filteredDevices.First());
        }

    }
}
