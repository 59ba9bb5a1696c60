/*
 * Lets the user choose destination devices from a grouped, searchable list and hands the chosen
 * list to OnOkButtonClicked subscribers, together with the pending Callback. OnDevicesLoaded drops
 * child and hidden devices into _loadedDevices. SetAvailableDevices then applies the role and
 * email filters into _availableDevices. AvailableDevices is the default view over that collection;
 * it groups by facility and is filtered by the search box through Searcher. Add and remove actions
 * move devices between that view and _pickedDevices and keep both grids' selections in step. OK
 * and Cancel hide the window rather than close it, so the instance and its picked list survive for
 * the next use.
 */
using Telranor.eNet.Messenger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Telranor.eNet.Messenger
{

    public partial class DestinationWindow : Window
    {
        /// <summary>
        /// The handler receives a new list copied from PickedDevices, plus the callback that was
        /// set when the pick began.
        /// </summary>
        public delegate void OnOkButtonClickedHandler(List<Device> pickedDevices, IDestinationCallback callback);

        /// <summary>
        /// Set by the caller before showing the window. It is passed to OnOkButtonClicked and then
        /// cleared, and on close its Window is reactivated if that window is still open.
        /// </summary>
        public IDestinationCallback Callback = null;

        /// <summary>
        /// Starts true and only becomes false in Window_Loaded. Window_Closed sets it back, but
        /// hiding through OK or Cancel leaves it false.
        /// </summary>
        private bool _isClosed = true;
        public bool IsClosed => _isClosed;

        /// <summary>
        /// SetRoleFilter compares against these two values to skip a needless rebuild.
        /// </summary>
        private string _roleFilter;
        private bool _showEmailDevices;

        /// <summary>
        /// The filtered subset of _loadedDevices that the grid shows through AvailableDevices;
        /// SetAvailableDevices rebuilds it on every call.
        /// </summary>
        private readonly ObservableCollection<Device> _availableDevices = new ObservableCollection<Device>();
        private readonly ObservableCollection<Device> _pickedDevices = new ObservableCollection<Device>();
        /// <summary>
        /// Kept so that a change of role or email filter can rebuild the available list without
        /// reloading devices.
        /// </summary>
        private readonly List<Device> _loadedDevices = new List<Device>();

        /// <summary>
        /// Created lazily on the first keystroke and used only to debounce the search filter.
        /// </summary>
        private DispatcherTimer _searchDelayTimer;
        private Searcher _searcher = new Searcher();

        public event OnOkButtonClickedHandler OnOkButtonClicked;

        /// <summary>
        /// Grouping, sorting and the filter set on this view apply to what the available grid
        /// displays.
        /// </summary>
        public ICollectionView AvailableDevices { get; set; }
        public ObservableCollection<Device> PickedDevices => _pickedDevices;


        public DestinationWindow(string roleFilter = null, bool showEmailDevices = false)
        {
            _roleFilter = roleFilter;
            _showEmailDevices = showEmailDevices;

            InitializeComponent();
            DataContext = this;
            Icon = Globals.Settings.GetIcon();

            AvailableDevices = CollectionViewSource.GetDefaultView(_availableDevices);

            // Stays visible until OnDevicesLoaded hides it.
            _spinner.Visibility = Visibility.Visible;

            Activated += DestinationWindow_Activated;

            Closing += (sender, args) =>
            {
                Keyboard.ClearFocus();
                Owner = null;
            };

            // The owner is assigned before the window is shown, so CenterOwner can position it.
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void DestinationWindow_Activated(object sender, EventArgs e)
        {
            // About 100 ms after each activation, the work moves back to the UI thread through the
            // dispatcher to focus the search box and select its text, so typing replaces the
            // previous search.
            Task.Delay(100).ContinueWith(_ =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _searchTextBox.Focus();
                    _searchTextBox.SelectAll();
                });
            });
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _isClosed = false;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Returns focus to the callback's window when that window is still open.
            if (Callback?.Window != null && !Callback.IsClosed)
            {
                Callback.Window.Activate();
            }

            _isClosed = true;
        }

        /// <summary>
        /// Replaces the picked list with the given devices as they are, with no lookup and no
        /// duplicate check.
        /// </summary>
        public void SetPickedDevices(List<Device> devices)
        {
            _pickedDevices.Clear();

            foreach (var device in devices)
            {
                _pickedDevices.Add(device);
            }
        }

        /// <summary>
        /// Resolves each alias against the currently available, filtered devices; the first match
        /// wins and unknown aliases are dropped. Before OnDevicesLoaded, _availableDevices is
        /// empty, so the picked list ends up empty.
        /// </summary>
        public void SetPickedDevices(List<string> deviceAliases)
        {
            _pickedDevices.Clear();

            foreach (string deviceAlias in deviceAliases)
            {
                var device = _availableDevices.FirstOrDefault(d => d.Alias == deviceAlias);
                if (device != null)
                {
                    _pickedDevices.Add(device);
                }
            }
        }

        public void SetRoleFilter(string roleFilter, bool showEmailDevices)
        {
            // Rebuilds only when either value changes; the picked list is never touched.
            if ((_roleFilter == roleFilter) && (_showEmailDevices == showEmailDevices))
            {
                return;
            }

            _roleFilter = roleFilter;
            _showEmailDevices = showEmailDevices;
            SetAvailableDevices();
        }

        /// <summary>
        /// Replaces the loaded set, rebuilds the available list from it, hides the spinner, then
        /// applies grouping and sorting to the view.
        /// </summary>
        public void OnDevicesLoaded(ICollection<Device> devices)
        {
            _loadedDevices.Clear();

            // Don't show child devices or hidden destinations in list
            foreach (var device in devices.Where(d => (d.LoginType != LoginType.Child) && d.IsVisibleDestination))
            {
                _loadedDevices.Add(device);
            }

            SetAvailableDevices();

            _spinner.Visibility = Visibility.Collapsed;
            GroupAvailableDevices();
        }

        /// <summary>
        /// With a null or empty role every loaded device qualifies; otherwise a device needs a
        /// CaseRole whose name matches, ignoring case, so role "nurse" matches "Nurse". Email-type
        /// devices are kept only when _showEmailDevices is set.
        /// </summary>
        private void SetAvailableDevices()
        {
            _availableDevices.Clear();

            if (string.IsNullOrEmpty(_roleFilter))
            {
                foreach (var device in _loadedDevices)
                {
                    if (_showEmailDevices || (device.Type != Device.Types.Email))
                    {
                        _availableDevices.Add(device);
                    }
                }
            }
            else
            {
                foreach (var device in _loadedDevices)
                {
                    // Filter by role
                    if (device.CaseRoles.Any(cr => string.Compare(cr.Name, _roleFilter, StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        if (_showEmailDevices || (device.Type != Device.Types.Email))
                        {
                            _availableDevices.Add(device);
                        }
                    }
                }
            }
        }

        private void GroupAvailableDevices()
        {
            // Groups by Facility and sorts by the facility's SortName and then by Alias, so groups
            // are ordered and devices within a group are alphabetical. Clearing first keeps
            // repeated calls from stacking descriptions.
            if ((AvailableDevices != null) && AvailableDevices.CanGroup)
            {
                AvailableDevices.GroupDescriptions.Clear();
                AvailableDevices.GroupDescriptions.Add(new PropertyGroupDescription("Facility"));
            }

            if ((AvailableDevices != null) && AvailableDevices.CanSort)
            {
                AvailableDevices.SortDescriptions.Clear();
                AvailableDevices.SortDescriptions.Add(new SortDescription("Facility.SortName", ListSortDirection.Ascending));
                AvailableDevices.SortDescriptions.Add(new SortDescription("Alias", ListSortDirection.Ascending));
            }
        }

        private void _clearSearchImage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Setting Text raises TextChanged, which restarts the delay timer and hides the clear
            // image.
            _searchTextBox.Text = "";
            _searchTextBox.Focus();
        }

        private void _searchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every keystroke restarts the half-second timer, so the filter runs only once typing
            // pauses.
            SetSearchFilterAfterDelay();

            if (string.IsNullOrEmpty(_searchTextBox.Text))
            {
                ShowClearSearchImage(false);
            }
            else
            {
                ShowClearSearchImage(true);
            }
        }

        private void _searchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return applies the current text at once instead of waiting for the timer.
                SetSearchFilter(_searchTextBox.Text);
            }
            else if (e.Key == Key.Escape)
            {
                // Clearing the text goes through TextChanged, which resets the filter after the
                // delay.
                _searchTextBox.Text = "";
            }
        }

        private void ShowClearSearchImage(bool show)
        {
            // Only switches between Visible and Hidden; a Collapsed image is left as it is.
            if (show && (_clearSearchImage.Visibility == Visibility.Hidden))
            {
                _clearSearchImage.Visibility = Visibility.Visible;
            }
            else if (!show && (_clearSearchImage.Visibility == Visibility.Visible))
            {
                _clearSearchImage.Visibility = Visibility.Hidden;
            }
        }

        private void SetSearchFilterAfterDelay()
        {
            if (_searchDelayTimer == null)
            {
                _searchDelayTimer = new DispatcherTimer();
                _searchDelayTimer.Interval = TimeSpan.FromSeconds(0.5);
                _searchDelayTimer.Tick += _searchDelayTimer_Tick;
            }

            // Stop followed by Start restarts the interval from now.
            _searchDelayTimer.Stop();
            _searchDelayTimer.Start();
        }

        private void _searchDelayTimer_Tick(object sender, EventArgs e)
        {
            // Stopped so that each pause in typing produces a single tick.
            _searchDelayTimer.Stop();

            SetSearchFilter(_searchTextBox.Text);
        }

        private void SetSearchFilter(string searchString)
        {
            // The predicate is installed on the first search, so until then every available device
            // is shown.
            if (AvailableDevices.Filter == null)
            {
                AvailableDevices.Filter = new Predicate<object>(ViewFilter);
            }

            // ViewFilter reads the string from Searcher, and Refresh re-runs the predicate over
            // every item.
            _searcher.SetSearchString(searchString);
            AvailableDevices.Refresh();
        }

        /// <summary>
        /// Hides anything that is not a Device. When Searcher reports SearchDeviceTypeOnly, only
        /// the type keyword text is matched; otherwise a match on either alias or facility name
        /// keeps the device.
        /// </summary>
        private bool ViewFilter(object item)
        {
            Device device = item as Device;
            if (device == null)
            {
                return false;
            }

            if (_searcher.SearchDeviceTypeOnly)
            {
                return _searcher.Matches(device.GetDeviceTypeSearchString());
            }

            if (_searcher.Matches(device.Alias) || _searcher.Matches(device.Facility.Name))
            {
                return true;
            }

            return false;
        }

        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            if (OnOkButtonClicked != null)
            {
                List<Device> devices = new List<Device>();

                foreach (Device device in PickedDevices)
                {
                    devices.Add(device);
                }

                OnOkButtonClicked(devices, Callback);
                // Cleared so that a later OK does not reuse the old callback unless the caller
                // sets it again.
                Callback = null;
            }

            // Hide keeps the instance and its picks for reuse, and IsClosed stays false.
            Hide();
            Owner?.Activate();
        }

        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            Owner?.Activate();
        }

        private void _addButton_Click(object sender, RoutedEventArgs e)
        {
            AddSelectedDevices();
        }

        private void _availableDestinationsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Device doubleClickedDevice = GetDoubleClickedDevice(e.OriginalSource as DependencyObject);
            if (doubleClickedDevice != null)
            {
                // Clears the picked grid's selection so that only the newly added device ends up
                // selected there.
                _pickedDestinationsDataGrid.SelectedItems.Clear();
                AddDevice(doubleClickedDevice);
                _availableDestinationsDataGrid.SelectedItems.Clear();
            }
        }

        /// <summary>
        /// Adds each selected available device, clears that selection, then unchecks facility
        /// checkboxes, because those checkboxes only drive selection in OnFacilityChecked.
        /// </summary>
        private void AddSelectedDevices()
        {
            _pickedDestinationsDataGrid.SelectedItems.Clear();

            foreach (Device device in _availableDestinationsDataGrid.SelectedItems)
            {
                AddDevice(device);
            }

            _availableDestinationsDataGrid.SelectedItems.Clear();

            // Uncheck all Facility CheckBoxes
            foreach (var device in _availableDevices)
            {
                if (device.Facility.IsChecked)
                {
                    device.Facility.IsChecked = false;
                }
            }
        }

        private void _facilityCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            OnFacilityChecked(sender as CheckBox, isChecked: true);
        }

        private void _facilityCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            OnFacilityChecked(sender as CheckBox, isChecked: false);
        }

        private void OnFacilityChecked(CheckBox checkBox, bool isChecked)
        {
            // The checkbox Tag carries the Facility; checking selects each of that facility's
            // devices in the available grid, and unchecking deselects them.
            Facility facility = checkBox.Tag as Facility;
            if (facility == null)
            {
                return;
            }

            facility.IsChecked = isChecked;

            foreach (var device in facility.Devices)
            {
                if (isChecked)
                {
                    _availableDestinationsDataGrid.SelectedItems.Add(device);
                }
                else
                {
                    _availableDestinationsDataGrid.SelectedItems.Remove(device);
                }
            }
        }

        /// <summary>
        /// For example, a custom device with Id 7 is swapped for the non-custom available device
        /// with Id 7, or kept as it is if none exists. An Id already in the picked list is not
        /// added again, but the existing entry is still selected.
        /// </summary>
        private void AddDevice(Device device)
        {
            // Custom entries are replaced by the non-custom device with the same Id from the
            // available list, when there is one.
            if (device.IsCustom)
            {
                // Get real device
                device = GetRealDevice(device) ?? device;
            }

            // Add device to Picked Destinations
            var pickedDevice = PickedDevices.FirstOrDefault(d => d.Id == device.Id);
            if (pickedDevice == null)
            {
                PickedDevices.Add(device);
                pickedDevice = device;
            }

            // Select device in Destinations Picked
            _pickedDestinationsDataGrid.SelectedItems.Add(pickedDevice);
        }

        /// <summary>
        /// Searches only the currently available devices, so a device removed by a filter is not
        /// found.
        /// </summary>
        private Device GetRealDevice(Device customDevice)
        {
            foreach (var device in _availableDevices)
            {
                if ((device.Id == customDevice.Id) && !device.IsCustom)
                {
                    return device;
                }
            }

            return null;
        }

        private void _removeButton_Click(object sender, RoutedEventArgs e)
        {
            RemoveSelectedDevices();
        }

        private void _pickedDestinationsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Device doubleClickedDevice = GetDoubleClickedDevice(e.OriginalSource as DependencyObject);
            if (doubleClickedDevice != null)
            {
                RemoveDevice(doubleClickedDevice);
            }
        }

        private void RemoveSelectedDevices()
        {
            // ToList takes a snapshot because removing from PickedDevices changes the grid's
            // SelectedItems during the loop.
            foreach (Device device in _pickedDestinationsDataGrid.SelectedItems.OfType<Device>().ToList())
            {
                RemoveDevice(device);
            }
        }

        private void RemoveDevice(Device device)
        {
            // Device does not override Equals, so this removes that exact instance.
            PickedDevices.Remove(device);
        }

        private Device GetDoubleClickedDevice(DependencyObject source)
        {
            // Walks up the visual tree from the clicked element until it reaches a row, a column
            // header or the grid itself. Only a row yields a device, so double-clicking a header
            // does nothing.
            while ((source != null) && !(source is DataGridRow) && !(source is DataGridColumnHeader) && !(source is DataGrid))
            {
                source = VisualTreeHelper.GetParent(source);
            }

            if ((source != null) && (source is DataGridRow))
            {
                DataGridRow row = source as DataGridRow;
                if (row.Item is Device)
                {
                    return row.Item as Device;
                }
            }

            return null;
        }

        private void _expandAllButton_Click(object sender, RoutedEventArgs e)
        {
            ExpandAllFacilities(true);
        }

        private void _collapseAllButton_Click(object sender, RoutedEventArgs e)
        {
            ExpandAllFacilities(false);
        }

        private void ExpandAllFacilities(bool expand)
        {
            foreach (Device device in _availableDevices)
            {
                // A facility shared by several devices simply receives the same value more than
                // once.
                device.Facility.IsExpanded = expand;
            }
        }

        private void _selectAllButton_Click(object sender, RoutedEventArgs e)
        {
            SelectAllDevices(true);
        }

        private void _deselectAllButton_Click(object sender, RoutedEventArgs e)
        {
            SelectAllDevices(false);
        }

        /// <summary>
        /// Always clears both grid selections first; with select true it then selects every
        /// available and every picked device, and with false the selections stay empty.
        /// </summary>
        private void SelectAllDevices(bool select)
        {
            _availableDestinationsDataGrid.SelectedItems.Clear();
            _pickedDestinationsDataGrid.SelectedItems.Clear();

            if (select)
            {
                foreach (Device device in _availableDevices)
                {
                    _availableDestinationsDataGrid.SelectedItems.Add(device);
                }

                foreach (Device device in _pickedDevices)
                {
                    _pickedDestinationsDataGrid.SelectedItems.Add(device);
                }
            }
        }
    }
}
