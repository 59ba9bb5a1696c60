/*
 * Handles the interactive parts of a settings window. Size spinners forward their values to
 * callbacks on Globals.Settings.General, and the alarm and ring-tone rows browse for, play and
 * stop wave files through one shared _soundPlayer. The folder-monitor list can be added to,
 * edited, deleted from and sorted, with each edit done in a modal editor. Messenger server presets
 * fill the server address, and the chosen video device fills a resolution list. The device-group
 * editor copies available devices into custom Facility groups, keeps an "[Empty]" placeholder in
 * any group with no devices, and sets _groupsAreDirty on every change; InitializeGroups must run
 * first because it creates _groups, _emptyDevice and the views.
 */
using NLog;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Telranor.Win;
using Telranor.eNet.Messenger;
using Telranor.eNet.VoIP;
using Telranor.Utilities;
using Telranor.eNet;
using Microsoft.Win32;
using System.Media;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Windows.Forms;
using System.Windows.Media;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using Application = System.Windows.Application;
using TextBox = System.Windows.Controls.TextBox;
using CheckBox = System.Windows.Controls.CheckBox;
using DataGrid = System.Windows.Controls.DataGrid;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using Telranor.eNet.Spark;
using Telranor.eNet.ADS;

namespace Telranor.eNet
{
    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        private void _homeScreenButtonHeightSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A cleared spinner has a null Value, so nothing is forwarded; if no handler is
            // attached to the callback, the null-conditional invoke does nothing.
            if (_homeScreenButtonHeightSpinner.Value.HasValue)
            {
                // Subscribers get the new height at once, while the spinner changes and not only
                // on save.
                Globals.Settings.General.HomeScreenButtonHeightChanged?.Invoke(_homeScreenButtonHeightSpinner.Value.Value);
            }
        }

        /// <summary>
        /// The font-size, tab-size and tab-image spinners below follow the same rule: forward only
        /// a non-null value, to whichever callback is attached.
        /// </summary>
        private void _homeScreenFontSizeSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_homeScreenFontSizeSpinner.Value.HasValue)
            {
                Globals.Settings.General.HomeScreenFontSizeChanged?.Invoke(_homeScreenFontSizeSpinner.Value.Value);
            }
        }

        private void _tabButtonSizeSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_tabButtonSizeSpinner.Value.HasValue)
            {
                Globals.Settings.General.TabButtonSizeChanged?.Invoke(_tabButtonSizeSpinner.Value.Value);
            }
        }

        private void _tabButtonFontSizeSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_tabButtonFontSizeSpinner.Value.HasValue)
            {
                Globals.Settings.General.TabButtonFontSizeChanged?.Invoke(_tabButtonFontSizeSpinner.Value.Value);
            }
        }

        private void _tabButtonImageSizeSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_tabButtonImageSizeSpinner.Value.HasValue)
            {
                Globals.Settings.General.TabButtonImageSizeChanged?.Invoke(_tabButtonImageSizeSpinner.Value.Value);
            }
        }

        /// <summary>
        /// Each alarm row's Browse button writes the chosen file into that row's own text box. The
        /// Play button reads that text box and the Stop button shares one helper, so the text box
        /// is the single source of the path.
        /// </summary>
        private void _lowPriorityAlarmBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            BrowseForFile(_lowPriorityAlarmAudioPathTextBox);
        }

        private void _mediumPriorityAlarmBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            BrowseForFile(_mediumPriorityAlarmAudioPathTextBox);
        }

        private void _highPriorityAlarmBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            BrowseForFile(_highPriorityAlarmAudioPathTextBox);
        }

        private void _ambulanceArrivedAlarmBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            BrowseForFile(_ambulanceArrivedAlarmAudioPathTextBox);
        }

        private void _incomingCaseAlarmBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            BrowseForFile(_incomingCaseAlarmAudioPathTextBox);
        }

        private void _caseNotificationAlarmBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            BrowseForFile(_caseNotificationAlarmAudioPathTextBox);
        }

        private void _lowPriorityAlarmPlayButton_Click(object sender, RoutedEventArgs e)
        {
            // Play reads the text box at click time, so a path typed by hand and never browsed is
            // played as it stands.
            PlayAudio(_lowPriorityAlarmAudioPathTextBox.Text);
        }

        private void _mediumPriorityAlarmPlayButton_Click(object sender, RoutedEventArgs e)
        {
            PlayAudio(_mediumPriorityAlarmAudioPathTextBox.Text);
        }

        private void _highPriorityAlarmPlayButton_Click(object sender, RoutedEventArgs e)
        {
            PlayAudio(_highPriorityAlarmAudioPathTextBox.Text);
        }

        private void _ambulanceArrivedAlarmPlayButton_Click(object sender, RoutedEventArgs e)
        {
            PlayAudio(_ambulanceArrivedAlarmAudioPathTextBox.Text);
        }

        private void _incomingCaseAlarmPlayButton_Click(object sender, RoutedEventArgs e)
        {
            PlayAudio(_incomingCaseAlarmAudioPathTextBox.Text);
        }

        private void _caseNotificationAlarmPlayButton_Click(object sender, RoutedEventArgs e)
        {
            PlayAudio(_caseNotificationAlarmAudioPathTextBox.Text);
        }

        /// <summary>
        /// Every Stop button calls the same helper on the one shared player, so any Stop button
        /// stops whatever sound is playing, whichever row started it.
        /// </summary>
        private void _lowPriorityAlarmStopButton_Click(object sender, RoutedEventArgs e)
        {
            StopPlayingAudio();
        }

        private void _mediumPriorityAlarmStopButton_Click(object sender, RoutedEventArgs e)
        {
            StopPlayingAudio();
        }

        private void _highPriorityAlarmStopButton_Click(object sender, RoutedEventArgs e)
        {
            StopPlayingAudio();
        }

        private void _ambulanceArrivedAlarmStopButton_Click(object sender, RoutedEventArgs e)
        {
            StopPlayingAudio();
        }

        private void _incomingCaseAlarmStopButton_Click(object sender, RoutedEventArgs e)
        {
            StopPlayingAudio();
        }

        private void _caseNotificationAlarmStopButton_Click(object sender, RoutedEventArgs e)
        {
            StopPlayingAudio();
        }

        private void _unacknowledgedAlarmAudioPlayButton_Click(object sender, RoutedEventArgs e)
        {
            PlayAudio(_unacknowledgedAlarmAudioPathTextBox.Text);
        }

        private void _unacknowledgedAlarmAudioStopButton_Click(object sender, RoutedEventArgs e)
        {
            StopPlayingAudio();
        }

        private void _unacknowledgedAlarmAudioBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            BrowseForFile(_unacknowledgedAlarmAudioPathTextBox);
        }

        private void _ringTonePathBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            BrowseForFile(_ringTonePathTextBox);
        }

        private void _ringTonePlayButton_Click(object sender, RoutedEventArgs e)
        {
            PlayAudio(_ringTonePathTextBox.Text);
        }

        private void _ringToneStopButton_Click(object sender, RoutedEventArgs e)
        {
            StopPlayingAudio();
        }

        /// <summary>
        /// Opens a file dialog limited to .wav files and copies the chosen full path into the given
        /// text box. If the dialog returns false, the text box keeps its old value.
        /// </summary>
        private void BrowseForFile(TextBox pathTextBox)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = ".wav";
            dialog.Filter = "Wave Files (.wav)|*.wav";

            // ShowDialog is owned by this window, so the dialog stays modal to the settings window
            // and on top of it.
            if ((bool)dialog.ShowDialog(this))
            {
                pathTextBox.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Loads the file at path into the shared player and starts it. An empty or null path
        /// returns without a message, and any exception is shown to the user instead of being
        /// thrown from the click handler.
        /// </summary>
        private void PlayAudio(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            try
            {
                // Because SoundLocation is replaced on the shared player, a new Play takes over
                // from the sound set before it.
                _soundPlayer.SoundLocation = path;
                _soundPlayer.Play();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error playing sound:\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void StopPlayingAudio()
        {
            _soundPlayer.Stop();
        }

        /// <summary>
        /// Exposes the live collection for data binding, so every Add, Remove or Clear below shows
        /// up in the list view.
        /// </summary>
        public ObservableCollection<FolderMonitor> FolderMonitors
        {
            get { return _folderMonitors; }
        }

        private void _addFolderMonitorButton_Click(object sender, RoutedEventArgs e)
        {
            AddFolderMonitor();
        }

        private void _addFolderMonitorMenuItem_Click(object sender, RoutedEventArgs e)
        {
            AddFolderMonitor();
        }

        private void _editFolderMonitorButton_Click(object sender, RoutedEventArgs e)
        {
            EditFolderMonitor();
        }

        private void _editFolderMonitorMenuItem_Click(object sender, RoutedEventArgs e)
        {
            EditFolderMonitor();
        }

        private void _deleteFolderMonitorButton_Click(object sender, RoutedEventArgs e)
        {
            DeleteFolderMonitor();
        }

        private void _deleteFolderMonitorMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DeleteFolderMonitor();
        }

        /// <summary>
        /// The new monitor joins the list only if the editor closes with OK; on cancel the object
        /// is dropped and the list is unchanged.
        /// </summary>
        private void AddFolderMonitor()
        {
            FolderMonitor folderMonitor = new FolderMonitor();

            if (ShowFolderMonitorEditor(folderMonitor))
            {
                _folderMonitors.Add(folderMonitor);
            }
        }

        /// <summary>
        /// Uses the single SelectedItem, so with several rows selected only one of them is edited.
        /// The editor's result is ignored because the object is already in the list.
        /// </summary>
        private void EditFolderMonitor()
        {
            FolderMonitor folderMonitor = (FolderMonitor)_folderMonitorListView.SelectedItem;
            if (folderMonitor == null)
            {
                MessageBox.Show("Select Folder Monitor to be edited.", "Edit Folder Monitor", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ShowFolderMonitorEditor(folderMonitor);
        }

        private void _folderMonitorListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Takes the monitor from the DataContext of the clicked element. Double-clicks on
            // empty space or on headers carry no FolderMonitor and are ignored.
            FolderMonitor folderMonitor = ((FrameworkElement)e.OriginalSource).DataContext as FolderMonitor;

            if (folderMonitor != null)
            {
                ShowFolderMonitorEditor(folderMonitor);
            }
        }

        /// <summary>
        /// Shows the editor modally on the given monitor and returns true only when DialogResult is
        /// true. A DialogResult of null, as when the window is closed without a result, counts as
        /// false. The window is kept in _folderMonitorEditorWindow.
        /// </summary>
        private bool ShowFolderMonitorEditor(FolderMonitor folderMonitor)
        {
            _folderMonitorEditorWindow = new FolderMonitorEditorWindow();
            _folderMonitorEditorWindow.FolderMonitor = folderMonitor;
            _folderMonitorEditorWindow.Owner = this;
            _folderMonitorEditorWindow.ShowDialog();

            if (_folderMonitorEditorWindow.DialogResult.HasValue && _folderMonitorEditorWindow.DialogResult.Value)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void DeleteFolderMonitor()
        {
            // The selection is copied first because removing items from _folderMonitors changes
            // SelectedItems, and the foreach over SelectedItems would fail if it changed during
            // the loop.
            List<FolderMonitor> foldersToDelete = new List<FolderMonitor>();
            foreach (FolderMonitor selectedItem in _folderMonitorListView.SelectedItems)
            {
                foldersToDelete.Add(selectedItem);
            }

            if (foldersToDelete.Count == 0)
            {
                MessageBox.Show("Select Folder Monitor to be deleted.", "Delete Folder Monitor", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The dialog offers only Yes or No, so anything other than No goes on to delete every
            // selected monitor.
            if (MessageBox.Show("Are you sure you want to delete Folder Monitor?", "Delete Folder Monitor", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            foreach (FolderMonitor folderMonitor in foldersToDelete)
            {
                _folderMonitors.Remove(folderMonitor);
            }
        }

        /// <summary>
        /// Toggles or starts sorting on the clicked column. The column header's Tag must hold the
        /// property name to sort by. Example: a first click on any column sorts ascending; a second
        /// click on the same column sorts descending; a third sorts ascending again; clicking
        /// another column always starts ascending.
        /// </summary>
        private void OnFolderMonitorColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader clickedColumn = sender as GridViewColumnHeader;
            if (_currentFolderMonitorSortedColumn != null)
            {
                _folderMonitorListView.Items.SortDescriptions.Clear();
                // Descending is chosen only when the same header is clicked while the order is
                // ascending. A descending column clicked again goes back to ascending.
                if (_currentFolderMonitorSortedColumn == clickedColumn && _currentFolderMonitorSortDirection == ListSortDirection.Ascending)
                {
                    _currentFolderMonitorSortDirection = ListSortDirection.Descending;
                }
                else
                {
                    _currentFolderMonitorSortDirection = ListSortDirection.Ascending;
                }
            }
            else
            {
                _currentFolderMonitorSortDirection = ListSortDirection.Ascending;
            }
            _currentFolderMonitorSortedColumn = clickedColumn;
            _folderMonitorListView.Items.SortDescriptions.Add(new SortDescription(_currentFolderMonitorSortedColumn.Tag.ToString(), _currentFolderMonitorSortDirection));

            // Copies the view's sorted order back into _folderMonitors, so the collection itself
            // holds that order and not only the view. The snapshot must be taken before Clear,
            // because clearing the source also empties the view.
            List<FolderMonitor> foldersMonitors = new List<FolderMonitor>();
            foreach (FolderMonitor item in _folderMonitorListView.Items)
            {
                foldersMonitors.Add(item);
            }
            _folderMonitors.Clear();
            foreach (FolderMonitor item in foldersMonitors)
            {
                _folderMonitors.Add(item);
            }
        }

        private void _messengerServerAddressPresetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            String address = "";
            // When the preset name is not found, TryGetValue sets address to null, which leaves
            // the server address text box empty.
            Globals.Settings.Messenger.ServerAddressPresets.TryGetValue((string)_messengerServerAddressPresetComboBox.SelectedItem, out address);
            _messengerServerAddressTextBox.Text = address;
        }

        private void _messengerVideoDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Choosing a device rebuilds the resolution list, and that rebuild also selects the
            // closest match to the current width, height, bit count and frame rate.
            PopulateVideoDeviceResolutions(_messengerVideoDeviceComboBox.SelectedValue as string);
        }

        private void _messengerVideoResolutionCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VideoCapability capability = _messengerVideoResolutionCombobox.SelectedItem as VideoCapability;
            if (capability == null)
            {
                return;
            }

            // Width, height and bit count are always taken from the capability. The frame rate is
            // only capped: a typed 30 with a capability of 15 becomes 15, while a typed 10 stays
            // 10.
            _messengerVideoWidthTextBox.Text = capability.Width.ToString();
            _messengerVideoHeightTextBox.Text = capability.Height.ToString();
            _messengerVideoBitCountTextBox.Text = capability.BitCount.ToString();
            if (Conversion.StringToInt(_messengerVideoFramerateTextBox.Text, 0) > capability.FrameRate)
            {
                _messengerVideoFramerateTextBox.Text = capability.FrameRate.ToString();
            }
        }

        /// <summary>
        /// Refills the resolution combo box with the device's capabilities, sorted by width. It
        /// then selects the best match for the values currently in the video text boxes.
        /// </summary>
        private void PopulateVideoDeviceResolutions(string deviceName)
        {
            // The list is cleared before the name check, so an empty or null device name leaves
            // the list empty.
            _messengerVideoResolutionCombobox.Items.Clear();
            if (String.IsNullOrEmpty(deviceName))
            {
                return;
            }

            List<VideoCapability> capabilities = WebcamSdk.GetVideoDeviceCapabilities(deviceName);

            foreach (VideoCapability capability in capabilities.OrderBy(i => i.Width))
            {
                _messengerVideoResolutionCombobox.Items.Add(capability);
            }

            // The desired settings come from the text boxes as integers, so values typed by hand
            // guide the choice of match.
            VideoCapability desiredSettings = new VideoCapability()
            {
                Width = Conversion.StringToInt(_messengerVideoWidthTextBox.Text, 0),
                Height = Conversion.StringToInt(_messengerVideoHeightTextBox.Text, 0),
                BitCount = Conversion.StringToInt(_messengerVideoBitCountTextBox.Text, 0),
                FrameRate = Conversion.StringToInt(_messengerVideoFramerateTextBox.Text, 0)
            };

            VideoCapability bestMatch = VideoCapability.GetBestMatch(capabilities, desiredSettings);

            // If bestMatch is one of the items just added, setting SelectedItem raises
            // SelectionChanged. The resolution handler then copies that capability into the text
            // boxes, which may overwrite what was typed.
            _messengerVideoResolutionCombobox.SelectedItem = bestMatch;
        }

        private void _tlmDestinationDirectoryBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            BrowseForDirectory(_tlmDestinationDirectoryTextBox, "Destination Directory");
        }

        /// <summary>
        /// Shows a Windows Forms folder browser rooted at My Computer. The using block disposes it
        /// afterwards. Only an OK result writes the selected path into the text box; Cancel leaves
        /// it as it was.
        /// </summary>
        private void BrowseForDirectory(TextBox directoryTextBox, string description)
        {
            using (FolderBrowserDialog folderBrowser = new FolderBrowserDialog())
            {
                folderBrowser.Description = description;
                folderBrowser.ShowNewFolderButton = true;
                folderBrowser.RootFolder = Environment.SpecialFolder.MyComputer;
                var result = folderBrowser.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    directoryTextBox.Text = folderBrowser.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Default collection views over _availableDevices and _groupDevices, assigned by
        /// InitializeGroups and configured there for grouping and sorting.
        /// </summary>
        public ICollectionView AvailableDevices { get; set; }

        public ICollectionView GroupDevices { get; set; }

        /// <summary>
        /// Must run before devices load or any group action. It shows the loading spinner, creates
        /// an empty _groups list and the placeholder device, and builds both views.
        /// </summary>
        private void InitializeGroups()
        {
            _spinner.Visibility = Visibility.Visible;
            _groups = new List<Facility>();
            _emptyDevice = CreateEmptyDevice();

            AvailableDevices = CollectionViewSource.GetDefaultView(_availableDevices);
            GroupDevices = CollectionViewSource.GetDefaultView(_groupDevices);

            // AvailableDevices is assigned before either ConfigureView call because ConfigureView
            // reads AvailableDevices.CanSort.
            ConfigureView(AvailableDevices);
            ConfigureView(GroupDevices);
        }

        /// <summary>
        /// Builds the "[Empty]" placeholder. Its Type of Empty stops copies of it from being
        /// selected in the group grid, and it is matched by Id when added or removed.
        /// </summary>
        private Device CreateEmptyDevice()
        {
            return new Device()
            {
                Name = "[Empty]",
                Alias = "[Empty]",
                Type = Device.Types.Empty
            };
        }

        /// <summary>
        /// Replaces the available-device list with the devices that are visible destinations and
        /// not custom, so group copies, which are marked custom, never come back as available. A
        /// null collection returns early and leaves the spinner showing.
        /// </summary>
        public void OnDevicesLoaded(ICollection<Device> devices)
        {
            if (devices == null)
            {
                return;
            }

            _spinner.Visibility = Visibility.Collapsed;
            _availableDevices.Clear();
            foreach (Device device in devices)
            {
                if (device.IsVisibleDestination && !device.IsCustom)
                {
                    _availableDevices.Add(device);
                }
            }
        }

        /// <summary>
        /// Groups rows by their Facility property and sorts them by facility SortName, then by
        /// Alias. The existing descriptions are cleared first, so repeated calls do not stack them.
        /// </summary>
        private void ConfigureView(ICollectionView view)
        {
            if (view != null && view.CanGroup)
            {
                view.GroupDescriptions.Clear();
                view.GroupDescriptions.Add(new PropertyGroupDescription("Facility"));
            }

            if (view != null && AvailableDevices.CanSort)
            {
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(new System.ComponentModel.SortDescription("Facility.SortName", ListSortDirection.Ascending));
                view.SortDescriptions.Add(new System.ComponentModel.SortDescription("Alias", ListSortDirection.Ascending));
            }
        }

        private void _newGroupButton_Click(object sender, RoutedEventArgs e)
        {
            AddGroup();
        }

        private void _editGroupButton_Click(object sender, RoutedEventArgs e)
        {
            EditSelectedGroup();
        }

        private void _deleteGroupButton_Click(object sender, RoutedEventArgs e)
        {
            DeleteSelectedGroups();
        }

        private void _addDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the group grid's selection first means that after the add only the newly
            // added copies are selected, because AddDeviceToGroup selects each non-placeholder
            // copy.
            _groupsDataGrid.SelectedItems.Clear();
            AddSelectedDevicesToSelectedGroups();
        }

        /// <summary>
        /// Clears the device selection in the available grid and unchecks the facility of each
        /// available device.
        /// </summary>
        private void UnselectAvailableDevices()
        {
            _availableDevicesDataGrid.SelectedItems.Clear();
            foreach (Device device in _availableDevices)
            {
                if (device.Facility.IsChecked)
                {
                    device.Facility.IsChecked = false;
                }
            }
        }

        private void _removeDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            RemoveSelectedDevicesFromGroup();
        }

        /// <summary>
        /// Adds every selected available device to every checked group. Example: 2 devices and 3
        /// checked groups give up to 6 copies, fewer where a group already holds a device with the
        /// same Id. It returns false with a warning if there is no checked group or no selected
        /// device; groups are checked first.
        /// </summary>
        private bool AddSelectedDevicesToSelectedGroups()
        {
            List<Facility> selectedGroups = GetSelectedGroups();
            if (selectedGroups.Count == 0)
            {
                MessageBox.Show("Select a group to add a device to.", "Add", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (_availableDevicesDataGrid.SelectedItems.Count == 0)
            {
                MessageBox.Show("Select a device to add to a group.", "Add", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            foreach (Device item in _availableDevicesDataGrid.SelectedItems)
            {
                foreach (Facility selectedGroup in selectedGroups)
                {
                    AddDeviceToGroup(item, selectedGroup);
                }
            }

            UnselectAvailableDevices();
            return true;
        }

        /// <summary>
        /// "Selected" here means IsChecked on the group, set by the group checkboxes, not selection
        /// in a grid.
        /// </summary>
        private List<Facility> GetSelectedGroups()
        {
            var selectedGroups = new List<Facility>();

            foreach (Facility group in _groups)
            {
                if (group.IsChecked)
                {
                    selectedGroups.Add(group);
                }
            }
            return selectedGroups;
        }

        /// <summary>
        /// Adds a copy of device to group, marked custom and pointing at that group. Any device
        /// whose Id is already in the group is skipped, so duplicates never occur. Example: a group
        /// holding only [Empty] gets device 5, so Devices briefly holds [Empty, 5], and then the
        /// placeholder is removed, leaving [5].
        /// </summary>
        private void AddDeviceToGroup(Device device, Facility group)
        {
            if (IsDeviceInsideGroup(device.Id, group))
            {
                return;
            }

            Device customDevice = new Device(device);
            customDevice.IsCustom = true;
            customDevice.Facility = group;
            group.Devices.Add(customDevice);
            // The copy must also go into _groupDevices, because the group grid's grouped view
            // shows only what is in that collection.
            _groupDevices.Add(customDevice);
            if (customDevice.Type != Device.Types.Empty)
            {
                _groupsDataGrid.SelectedItems.Add(customDevice);
            }

            RemoveEmptyDeviceIfNecessary(group);
            _groupsAreDirty = true;
        }

        /// <summary>
        /// The Count &gt; 1 test keeps the placeholder when it is the group's only member,
        /// including right after AddDeviceToGroup has added the placeholder itself.
        /// </summary>
        private void RemoveEmptyDeviceIfNecessary(Facility group)
        {
            if (group.Devices.Count > 1 && IsDeviceInsideGroup(_emptyDevice.Id, group))
            {
                RemoveDeviceFromGroup(_emptyDevice.Id, group);
            }
        }

        /// <summary>
        /// Puts the placeholder back only when the group has become completely empty, so the group
        /// still shows as a node in the grouped grid.
        /// </summary>
        private void AddEmptyDeviceIfNecessary(Facility group)
        {
            if (group.Devices.Count == 0)
            {
                AddDeviceToGroup(_emptyDevice, group);
            }
        }

        /// <summary>
        /// Matches by Id only, so the placeholder copy in a group is found through _emptyDevice.Id.
        /// </summary>
        private bool IsDeviceInsideGroup(int deviceId, Facility group)
        {
            foreach (Device deviceInGroup in group.Devices)
            {
                if (deviceInGroup.Id == deviceId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes each selected device from its own group and then refills any group left empty.
        /// The selection is copied first because removing from _groupDevices changes the grid's
        /// SelectedItems. A selected placeholder is removed and then added straight back.
        /// </summary>
        private void RemoveSelectedDevicesFromGroup()
        {
            if (_groupsDataGrid.SelectedItems.Count == 0)
            {
                MessageBox.Show("Select device(s) to be removed.", "Remove", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var devices = new List<Device>();

            foreach (Device selectedItem in _groupsDataGrid.SelectedItems)
            {
                devices.Add(selectedItem);
            }

            foreach (Device device in devices)
            {
                RemoveDeviceFromGroup(device.Id, device.Facility);
                AddEmptyDeviceIfNecessary(device.Facility);
            }

            _availableDevicesDataGrid.SelectedItems.Clear();
        }

        /// <summary>
        /// Removes the first device in the group with a matching Id from both the group and
        /// _groupDevices. _groupsAreDirty is set only when a match is found.
        /// </summary>
        private void RemoveDeviceFromGroup(int deviceId, Facility group)
        {
            Device deviceToDelete = null;
            foreach (Device device in group.Devices)
            {
                if (device.Id == deviceId)
                {
                    deviceToDelete = device;
                    _groupsAreDirty = true;
                    break;
                }
            }
            group.Devices.Remove(deviceToDelete);
            _groupDevices.Remove(deviceToDelete);
        }

        /// <summary>
        /// Creates a custom group with a fresh negative Id. It is kept only if the editor confirms;
        /// on confirm it is checked alone, so the next Add targets only the new group.
        /// </summary>
        private void AddGroup()
        {
            Facility group = new Facility();
            group.IsCustom = true;
            group.Id = GenerateGroupId();
            if (ShowGroupEditor(group))
            {
                _groups.Add(group);

                // trigger creation of facility node
                AddDeviceToGroup(_emptyDevice, group);

                // check new group
                group.IsChecked = true;
                UncheckOtherGroups(group);
            }
        }

        /// <summary>
        /// Returns one less than the lowest group Id, where the lowest starts at -100. Example: no
        /// groups gives -101; groups with Ids -101 and -103 give -104. The result is always -101 or
        /// lower and never equal to an existing group Id.
        /// </summary>
        private int GenerateGroupId()
        {
            int minId = -100;
            foreach (Facility group in _groups)
            {
                if (group.Id < minId)
                {
                    minId = group.Id;
                }
            }
            return minId - 1;
        }

        private void EditSelectedGroup()
        {
            List<Facility> selectedGroups = GetSelectedGroups();

            if (selectedGroups.Count == 0)
            {
                MessageBox.Show("Select group to be edited.", "Edit", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // only edit first selected group
            ShowGroupEditor(selectedGroups[0]);
        }

        private void DeleteSelectedGroups()
        {
            List<Facility> selectedGroups = GetSelectedGroups();

            if (selectedGroups.Count == 0)
            {
                MessageBox.Show("Select a group to delete.", "Delete", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Any answer other than Yes cancels, and no groups are deleted.
            if (MessageBox.Show("Delete selected group(s)?", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            foreach (Facility group in selectedGroups)
            {
                DeleteGroup(group);
            }
        }

        /// <summary>
        /// Removes every device of the group from both collections, then drops the group. The
        /// device list is copied because RemoveDeviceFromGroup changes group.Devices. No
        /// placeholder is added because the group itself goes away. Dirty is set even for a group
        /// with no devices.
        /// </summary>
        private void DeleteGroup(Facility group)
        {
            List<Device> devices = new List<Device>();
            foreach (Device device in group.Devices)
            {
                devices.Add(device);
            }

            foreach (Device device in devices)
            {
                RemoveDeviceFromGroup(device.Id, device.Facility);
            }

            _groups.Remove(group);
            _groupsAreDirty = true;
        }

        /// <summary>
        /// Shows the group editor modally. It returns true, and marks groups dirty, only when
        /// DialogResult is true.
        /// </summary>
        private bool ShowGroupEditor(Facility groupFacility)
        {
            _groupEditorWindow = new GroupEditorWindow();
            _groupEditorWindow.Group = groupFacility;
            _groupEditorWindow.Owner = this;
            _groupEditorWindow.ShowDialog();

            if (_groupEditorWindow.DialogResult.HasValue && _groupEditorWindow.DialogResult.Value)
            {
                _groupsAreDirty = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        private void _groupCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            OnGroupChecked(sender as CheckBox, true);
        }

        private void _groupCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            OnGroupChecked(sender as CheckBox, false);
        }

        /// <summary>
        /// The checkbox's Tag must carry its Facility, or nothing happens. Checking without Ctrl
        /// held unchecks every other group, so only one group is checked at a time; with Ctrl held,
        /// several groups can stay checked. Unchecking never affects the other groups.
        /// </summary>
        private void OnGroupChecked(CheckBox checkBox, bool isChecked)
        {
            Facility group = checkBox.Tag as Facility;
            if (group == null)
            {
                return;
            }
            group.IsChecked = isChecked;

            if (isChecked && !Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                UncheckOtherGroups(group);
            }
        }

        private void UncheckOtherGroups(Facility groupToKeepChecked)
        {
            foreach (Facility group in _groups)
            {
                if (group != groupToKeepChecked)
                {
                    group.IsChecked = false;
                }
            }
        }

        private void _availableDestinationsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The clicked device only decides whether the double-click was on a row. The action
            // then uses the whole grid selection and the checked groups, and warns if either is
            // missing.
            Device doubleClickedDevice = GetDoubleClickedDevice(e.OriginalSource as DependencyObject);
            if (doubleClickedDevice != null)
            {
                AddSelectedDevicesToSelectedGroups();
            }
        }

        private void _groupsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Device doubleClickedDevice = GetDoubleClickedDevice(e.OriginalSource as DependencyObject);
            if (doubleClickedDevice != null)
            {
                // Removes only the double-clicked device, not the whole selection, then refills
                // its group with the placeholder if it is now empty.
                RemoveDeviceFromGroup(doubleClickedDevice.Id, doubleClickedDevice.Facility);
                AddEmptyDeviceIfNecessary(doubleClickedDevice.Facility);
            }
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element until it reaches a row, a column
        /// header or the grid itself. Only a row whose item is a Device gives a result, so
        /// double-clicks on headers or on empty grid space return null.
        /// </summary>
        private Device GetDoubleClickedDevice(DependencyObject source)
        {
            while (source != null && !(source is DataGridRow) && !(source is DataGridColumnHeader) && !(source is DataGrid))
            {
                source = VisualTreeHelper.GetParent(source);
            }

            if (source != null && source is DataGridRow)
            {
                DataGridRow row = source as DataGridRow;
                if (row.Item is Device)
                {
                    return row.Item as Device;
                }
            }

            return null;
        }

        private void _facilityCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            OnFacilityChecked(sender as CheckBox, true);
        }

        private void _facilityCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            OnFacilityChecked(sender as CheckBox, false);
        }

        /// <summary>
        /// Handles a facility header checkbox in the available grid: checking it adds each of the
        /// facility's visible devices to the grid selection, and unchecking removes them. Example:
        /// checking a facility with 3 visible devices selects those 3.
        /// </summary>
        private void OnFacilityChecked(CheckBox checkBox, bool isChecked)
        {
            Facility group = checkBox.Tag as Facility;
            if (group == null)
            {
                return;
            }
            group.IsChecked = isChecked;

            foreach (Device device in group.Devices)
            {
                // The else branch also runs for devices that are not visible destinations when the
                // box is checked, so those are removed from the selection rather than added.
                if (device.IsVisibleDestination && isChecked)
                {
                    _availableDevicesDataGrid.SelectedItems.Add(device);
                }
                else
                {
                    _availableDevicesDataGrid.SelectedItems.Remove(device);
                }
            }
        }

        /// <summary>
        /// Exposes the live user collection for binding in the users list.
        /// </summary>
        public ObservableCollection<User> Users
        {
            get { return _users; }
        }

        /// <summary>
        /// Each button and its matching context-menu item call the same helper, so both ways of
        /// starting an action behave the same.
        /// </summary>
        private void _addUserButton_Click(object sender, RoutedEventArgs e)
        {
            AddUser();
        }

        private void _addUserMenuItem_Click(object sender, RoutedEventArgs e)
        {
            AddUser();
        }

        private void _editUserButton_Click(object sender, RoutedEventArgs e)
        {
            EditUser();
        }

        private void _editUserMenuItem_Click(object sender, RoutedEventArgs e)
        {
            EditUser();
        }

        private void _deleteUserButton_Click(object sender, RoutedEventArgs e)
        {
            DeleteUser();
        }

        private void _deleteUserMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DeleteUser();
        }

        private void _moveUserUpMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MoveUserUp();
        }

        private void _moveUpUserButton_Click(object sender, RoutedEventArgs e)
        {
            MoveUserUp();
        }

        private void _moveUserDownMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MoveUserDown();
        }
    }
}
