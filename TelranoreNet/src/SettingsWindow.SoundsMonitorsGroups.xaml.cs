/*
 * Settings window logic for the sound, folder monitor, messenger video, translation directory and
 * device group pages. Spinner handlers pass size changes straight to callbacks on the general
 * settings. Alarm rows share one browse, play and stop path built on a single `_soundPlayer`.
 * Folder monitors live in `_folderMonitors`, which is filled from local settings or from the
 * server's effective list depending on `IsFolderMonitorServerManaged`; that flag also blocks
 * adding and deleting. Groups are custom facilities in `_groups` whose devices are mirrored in the
 * flat `_groupDevices` list, and every group change must keep the two lists in step and set
 * `_groupsAreDirty`.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telranor.eNet.Messenger;
using Telranor.Utilities;
using Microsoft.Win32;

namespace Telranor.eNet
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        #region SPINNER EVENT HANDLERS

        private void _homeScreenButtonHeightSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            // The spinner value is nullable, so a cleared spinner sends nothing. The
            // null-conditional invoke also does nothing when no callback is attached.
            if (_homeScreenButtonHeightSpinner.Value != null)
            {
                // Notify spinner value has been changed
                var value = _homeScreenButtonHeightSpinner.Value.Value;
                // Every spinner change is forwarded straight away, so listeners see the new size
                // while the user is still adjusting it.
                Globals.Settings.General.HomeScreenButtonHeightChanged?.Invoke(value);
            }
        }

        private void _homeScreenFontSizeSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            if (_homeScreenFontSizeSpinner.Value != null)
            {
                // Notify spinner value has been changed
                var value = _homeScreenFontSizeSpinner.Value.Value;
                Globals.Settings.General.HomeScreenFontSizeChanged?.Invoke(value);
            }
        }

        private void _tabButtonSizeSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            if (_tabButtonSizeSpinner.Value != null)
            {
                // Notify spinner value has been changed
                var value = _tabButtonSizeSpinner.Value.Value;
                Globals.Settings.General.TabButtonSizeChanged?.Invoke(value);
            }
        }

        private void _tabButtonFontSizeSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            if (_tabButtonFontSizeSpinner.Value != null)
            {
                // Notify spinner value has been changed
                var value = _tabButtonFontSizeSpinner.Value.Value;
                Globals.Settings.General.TabButtonFontSizeChanged?.Invoke(value);
            }
        }

        private void _tabButtonImageSizeSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            if (_tabButtonImageSizeSpinner.Value != null)
            {
                // Notify spinner value has been changed
                var value = _tabButtonImageSizeSpinner.Value.Value;
                Globals.Settings.General.TabButtonImageSizeChanged?.Invoke(value);
            }
        }
        #endregion // SPINNER EVENT HANDLERS


        #region AUDIO PLAYER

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

        private void BrowseForFile(TextBox pathTextBox)
        {
            // Runs a modal open dialog limited to .wav files and writes the chosen path into the
            // given text box. If the dialog is cancelled, the box keeps its old text.
            OpenFileDialog openFileDlg = new OpenFileDialog();

            openFileDlg.DefaultExt = ".wav"; // Default file extension
            openFileDlg.Filter = "Wave Files (.wav)|*.wav"; // Filter files by extension

            // Show open file dialog box
            if ((bool)openFileDlg.ShowDialog(this))
            {
                pathTextBox.Text = openFileDlg.FileName;
            }
        }

        /// <summary>
        /// Plays the file at the path on the shared `_soundPlayer`. Because there is one player,
        /// starting a new sound replaces any sound that is playing.
        /// </summary>
        private void PlayAudio(string path)
        {
            // An empty path box is ignored, so a play button on an unset row does nothing and
            // shows no error.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            try
            {
                // Setting SoundLocation and then calling Play loads the file at that point, so a
                // missing or invalid wave file fails inside this try block and is shown in the
                // message box.
                _soundPlayer.SoundLocation = path;
                _soundPlayer.Play();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error playing sound:\n" + ex.Message, "Error", MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Every stop button ends up here, so any stop button halts whichever sound is playing, not
        /// just the sound for its own row.
        /// </summary>
        private void StopPlayingAudio()
        {
            _soundPlayer.Stop();
        }

        #endregion // AUDIO PLAYER


        #region FOLDER MONITOR PUBLIC PROPERTIES

        public ObservableCollection<FolderMonitor> FolderMonitors
        {
            get { return _folderMonitors; }
        }

        /// <summary>
        /// Changing the flag raises change notifications for both properties, because
        /// `IsFolderMonitorLocalEditable` has no setter and is derived from the same field.
        /// </summary>
        public bool IsFolderMonitorServerManaged
        {
            get { return _isFolderMonitorServerManaged; }
            set
            {
                _isFolderMonitorServerManaged = value;
                OnPropertyChanged("IsFolderMonitorServerManaged");
                OnPropertyChanged("IsFolderMonitorLocalEditable");
            }
        }

        public bool IsFolderMonitorLocalEditable
        {
            get { return !_isFolderMonitorServerManaged; }
        }

        #endregion // FOLDER MONITOR PUBLIC PROPERTIES

        #region FOLDER MONITORS EVENT HANDLERS

        /// <summary>
        /// Serializes the monitor list once and tries two independent outputs: the clipboard and a
        /// file chosen by the user. Failures are logged rather than thrown. The final message
        /// reports which outputs succeeded.
        /// </summary>
        private void _exportFolderMonitorsButton_Click(object sender, RoutedEventArgs e)
        {
            // Serialize folder monitor configuration
            string configJson = Messenger.FolderMonitorConfig.Serialize(_folderMonitors);
            bool copiedToClipboard = false;

            // Copy folder monitor configuration to clipboard
            try
            {
                Clipboard.SetText(configJson);
                copiedToClipboard = true;
            }
            catch (Exception ex)
            {
                _logger.Warn(ex, "Could not copy folder monitor config to clipboard.");
            }

            // Save folder monitor configuration to file
            bool saveToFile = false;
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                FileName = "folder-monitor-config.json",
                DefaultExt = ".json",
                Filter = "JSON files (*.json)|*.json|All files (*.*)|*.*"
            };

            // A cancelled save dialog leaves `saveToFile` false, just like a failed write.
            var result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                try
                {
                    File.WriteAllText(saveFileDialog.FileName, configJson);
                    saveToFile = true;
                }
                catch (Exception ex)
                {
                    _logger.Warn(ex, "Could not save folder monitor config to file.");
                }
            }

            // Notify user of success or error
            string resultMsg;
            // Picks one of four messages from the two flags. For example, if the clipboard fails
            // but the file is written, the message is "saved to file" with the Information icon;
            // if neither works, the message asks the user to retry and uses the Warning icon.
            if (copiedToClipboard && saveToFile)
                resultMsg = "Folder Monitor configuration copied to the clipboard and saved to file.";
            else if (copiedToClipboard)
                resultMsg = "Folder Monitor configuration copied to the clipboard.";
            else if (saveToFile)
                resultMsg = "Folder Monitor configuration saved to file.";
            else
                resultMsg = "Folder Monitor configuration could not be exported. Please try again.";

            System.Windows.MessageBox.Show(resultMsg, "Export Folder Monitor", System.Windows.MessageBoxButton.OK,
                copiedToClipboard || saveToFile ? System.Windows.MessageBoxImage.Information : System.Windows.MessageBoxImage.Warning);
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

        #endregion // FOLDER MONITORS EVENT HANDLERS


        #region FOLDER MONITORS PUBLIC METHODS

        /// <summary>
        /// Reloads the folder monitor settings and rebuilds the displayed list from scratch, so any
        /// earlier contents of `_folderMonitors` are dropped. Check `IsFolderMonitorServerManaged`
        /// before calling, because it decides which source is shown.
        /// </summary>
        public void LoadFolderMonitors()
        {
            Globals.FolderMonitorSettings.Load();
            _folderMonitors.Clear();

            if (IsFolderMonitorServerManaged)
            {
                // Show the effective monitors returned by the server so users see exactly what is being
                // enforced fleet-wide. Clone so the local in-memory list isn't mutated and IsDirty stays clean.
                var effective = _serverSettingsService.GetEffectiveFolderMonitors() ?? new List<FolderMonitor>();
                foreach (var monitor in effective)
                {
                    _folderMonitors.Add(CloneForDisplay(monitor));
                }
            }
            else
            {
                // In local mode the settings' own monitor objects are added, not copies, so later
                // edits through the editor act on those same objects. `IsDirty` is cleared so a
                // freshly loaded monitor starts unmodified.
                foreach (FolderMonitor folderMonitor in Globals.FolderMonitorSettings.FolderMonitors)
                {
                    folderMonitor.IsDirty = false;
                    _folderMonitors.Add(folderMonitor);
                }
            }
        }

        /// <summary>
        /// Builds a new monitor with the listed fields taken from the source and `IsDirty` set to
        /// false. Only the fields named here are carried over.
        /// </summary>
        private static FolderMonitor CloneForDisplay(FolderMonitor source)
        {
            return new FolderMonitor
            {
                Enabled = source.Enabled,
                Title = source.Title,
                Path = source.Path,
                IgnoredExtensions = source.IgnoredExtensions,
                QuickMessageTitle = source.QuickMessageTitle,
                CaseTemplateGuid = source.CaseTemplateGuid,
                RoutingMode = source.RoutingMode,
                StartArguments = source.StartArguments,
                IsDirty = false,
            };
        }

        #endregion // FOLDER MONITORS PUBLIC METHODS


        #region FOLDER MONITORS PRIVATE METHODS


        /// <summary>
        /// Opens the editor on a new, empty monitor and adds it to the list only when the editor
        /// returns true. A cancelled editor leaves nothing behind. In server-managed mode the
        /// method returns silently.
        /// </summary>
        private void AddFolderMonitor()
        {
            if (IsFolderMonitorServerManaged)
                return;

            var folderMonitor = new FolderMonitor();
            var isFolderMonitorSaved = ShowFolderMonitorEditor(folderMonitor);
            if (isFolderMonitorSaved)
            {
                _folderMonitors.Add(folderMonitor);
            }
        }

        /// <summary>
        /// Editing is allowed in both modes because `ShowFolderMonitorEditor` opens the editor
        /// read-only when server-managed. The editor's result is not used here, and the monitor
        /// stays in the list either way.
        /// </summary>
        private void EditFolderMonitor()
        {
            var folderMonitor = (FolderMonitor)_folderMonitorListView.SelectedItem;
            if (folderMonitor == null)
            {
                MessageBox.Show("Select Folder Monitor to be edited.", "Edit Folder Monitor", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            ShowFolderMonitorEditor(folderMonitor);
        }

        /// <summary>
        /// Uses the DataContext of the clicked element to find the row's monitor. Clicks whose
        /// element has no FolderMonitor context, such as empty space, open nothing.
        /// </summary>
        private void _folderMonitorListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var originalSource = (FrameworkElement)e.OriginalSource;
            var folderMonitor = originalSource.DataContext as FolderMonitor;
            if (folderMonitor != null)
            {
                ShowFolderMonitorEditor(folderMonitor);
            }
        }

        /// <summary>
        /// Creates a new editor window on every call and shows it modally, owned by this window. It
        /// returns true only when DialogResult is true; a false or null result (for example, a
        /// window closed without a result) gives false.
        /// </summary>
        private bool ShowFolderMonitorEditor(FolderMonitor folderMonitor)
        {
            _folderMonitorEditorWindow = new FolderMonitorEditorWindow();
            _folderMonitorEditorWindow.FolderMonitor = folderMonitor;
            _folderMonitorEditorWindow.ReadOnly = IsFolderMonitorServerManaged;
            _folderMonitorEditorWindow.Owner = this;
            _folderMonitorEditorWindow.ShowDialog();

            if (_folderMonitorEditorWindow.DialogResult.HasValue)
            {
                if (_folderMonitorEditorWindow.DialogResult.Value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes every selected monitor after a single confirmation. In server-managed mode the
        /// method returns silently.
        /// </summary>
        private void DeleteFolderMonitor()
        {
            if (IsFolderMonitorServerManaged)
                return;

            // The selection is copied first because removing items from `_folderMonitors` changes
            // SelectedItems while it is being enumerated.
            var selectedItems = new List<FolderMonitor>();
            foreach (var item in _folderMonitorListView.SelectedItems)
            {
                selectedItems.Add((FolderMonitor)item);
            }
            if (selectedItems.Count == 0)
            {
                MessageBox.Show("Select Folder Monitor to be deleted.", "Delete Folder Monitor", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }
            // Only an explicit No cancels the delete; any other result goes on to remove the
            // monitors.
            if ((MessageBox.Show("Are you sure you want to delete Folder Monitor?", "Delete Folder Monitor",
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No))
            {
                return;
            }

            foreach (var folderMonitor in selectedItems)
            {
                _folderMonitors.Remove(folderMonitor);
            }

        }

        #endregion // FOLDER MONITORS PRIVATE METHODS


        #region FOLDER MONITORS LISTVIEW SORTING

        /// <summary>
        /// Sorts the monitor list by the clicked column. The sort property path comes from the
        /// header's Tag. Clicking the same header again while Ascending switches to Descending. Any
        /// other click, including the first one or a click on a new column, sorts Ascending.
        /// </summary>
        void OnFolderMonitorColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader senderColumnHeader = sender as GridViewColumnHeader;

            // Determine direction to sort
            if (_currentFolderMonitorSortedColumn != null)
            {
                // Clear the previous sort
                _folderMonitorListView.Items.SortDescriptions.Clear();

                if (_currentFolderMonitorSortedColumn == senderColumnHeader &&
                    _currentFolderMonitorSortDirection == ListSortDirection.Ascending)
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

            // Sort the list in ascending or descending order
            _currentFolderMonitorSortedColumn = senderColumnHeader;
            // Tag must hold a property name of FolderMonitor; a header without a Tag would throw
            // when ToString is called.
            _folderMonitorListView.Items.SortDescriptions.Add(new SortDescription(_currentFolderMonitorSortedColumn.Tag.ToString(),
                _currentFolderMonitorSortDirection));

            // Build list to recreate the observable collection (to clear the back color of selected items)
            List<FolderMonitor> tempList = new List<FolderMonitor>();
            // Items enumerates in the new sort order, so refilling `_folderMonitors` from it also
            // stores the monitors in that order.
            foreach (var item in _folderMonitorListView.Items)
            {
                tempList.Add((FolderMonitor)item);
            }

            _folderMonitors.Clear();
            foreach (var credentials in tempList)
            {
                _folderMonitors.Add(credentials);
            }
        }

        #endregion // FOLDER MONITORS LISTVIEW SORTING

        #region MESSENGER

        /// <summary>
        /// Copies the address for the chosen preset name into the address box. When the name is not
        /// a key, TryGetValue sets the out value to its default, and the box is given that default.
        /// </summary>
        private void _messengerServerAddressPresetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string serverAddress = "";
            Globals.Settings.Messenger.ServerAddressPresets.TryGetValue((string)_messengerServerAddressPresetComboBox.SelectedItem, out serverAddress);
            _messengerServerAddressTextBox.Text = serverAddress;
        }


        private void _messengerVideoDeviceComboBox_SelectionChanged(
            object sender,
            System.Windows.Controls.SelectionChangedEventArgs e)
        {
            PopulateVideoDeviceResolutions(_messengerVideoDeviceComboBox.SelectedValue as string);
        }

        /// <summary>
        /// Copies the chosen capability's width, height and bit count into the text boxes. The
        /// frame rate is only ever lowered. For example, a typed 30 with an item rate of 15 becomes
        /// 15, while a typed 10 stays 10.
        /// </summary>
        private void _messengerVideoResolutionCombobox_SelectionChanged(
            object sender,
            System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var item = _messengerVideoResolutionCombobox.SelectedItem as VideoCapability;
            if (item == null) return;

            _messengerVideoWidthTextBox.Text = item.Width.ToString();
            _messengerVideoHeightTextBox.Text = item.Height.ToString();
            _messengerVideoBitCountTextBox.Text = item.BitCount.ToString();

            if (Conversion.StringToInt(_messengerVideoFramerateTextBox.Text, 0) > item.FrameRate)
            {
                _messengerVideoFramerateTextBox.Text = item.FrameRate.ToString();
            }
        }

        /// <summary>
        /// Fills the resolution list with the device's capabilities ordered by width, then selects
        /// the one closest to the current settings. An empty device name leaves the list empty.
        /// </summary>
        private void PopulateVideoDeviceResolutions(string deviceName)
        {
            _messengerVideoResolutionCombobox.Items.Clear();

            if (string.IsNullOrEmpty(deviceName))
                return;

            var caps = WebcamSdk.GetVideoDeviceCapabilities(deviceName);
            foreach (var item in caps.OrderBy(i => i.Width))
                _messengerVideoResolutionCombobox.Items.Add(item);

            // Select the best match for what's configured
            var configured = new VideoCapability
            {
                Width = Conversion.StringToInt(_messengerVideoWidthTextBox.Text, 0),
                Height = Conversion.StringToInt(_messengerVideoHeightTextBox.Text, 0),
                BitCount = Conversion.StringToInt(_messengerVideoBitCountTextBox.Text, 0),
                FrameRate = Conversion.StringToInt(_messengerVideoFramerateTextBox.Text, 0)
            };

            var bestMatch = VideoCapability.GetBestMatch(caps, configured);
            _messengerVideoResolutionCombobox.SelectedItem = bestMatch;
        }

        #endregion // MESSENGER


        #region TRANSLATION

        private void _tlmDestinationDirectoryBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            BrowseForDirectory(_tlmDestinationDirectoryTextBox, "Destination Directory");
        }

        /// <summary>
        /// Opens a WinForms folder dialog, rooted at My Computer and allowing new folders. The
        /// chosen path is written only when the user clicks OK, and the dialog is disposed by the
        /// using block.
        /// </summary>
        private void BrowseForDirectory(TextBox directoryTextBox, string description)
        {
            using (var folderDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderDialog.Description = description;
                folderDialog.ShowNewFolderButton = true;
                folderDialog.RootFolder = Environment.SpecialFolder.MyComputer;

                if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    directoryTextBox.Text = folderDialog.SelectedPath;
                }
            }
        }

        #endregion // TRANSLATION


        #region GROUPS

        public ICollectionView AvailableDevices { get; set; }
        public ICollectionView GroupDevices { get; set; }


        /// <summary>
        /// Shows the loading spinner until `OnDevicesLoaded` hides it, creates the placeholder
        /// device, and wraps both device lists in their default collection views. Because default
        /// views are used, the grouping and sorting set here apply to any control bound to those
        /// collections.
        /// </summary>
        private void InitializeGroups()
        {
            _spinner.Visibility = Visibility.Visible;

            _groups = new List<Facility>();
            _emptyDevice = CreateEmptyDevice();

            AvailableDevices = CollectionViewSource.GetDefaultView(_availableDevices);
            GroupDevices = CollectionViewSource.GetDefaultView(_groupDevices);

            ConfigureView(AvailableDevices);
            ConfigureView(GroupDevices);
        }

        /// <summary>
        /// The placeholder is one shared instance. Its Id is what `RemoveEmptyDeviceIfNecessary`
        /// looks for in each group.
        /// </summary>
        private Device CreateEmptyDevice()
        {
            return new Device
            {
                Name = "[Empty]",
                Alias = "[Empty]",
                Type = Device.Types.Empty
            };
        }

        /// <summary>
        /// Replaces the available list with devices that are visible destinations and not custom,
        /// so devices already copied into groups (which are marked IsCustom) are left out. A null
        /// argument returns early and leaves the spinner showing.
        /// </summary>
        public void OnDevicesLoaded(ICollection<Device> devices)
        {
            if (devices == null) return;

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
        /// Groups rows by Facility and sorts them by facility SortName, then Alias. The existing
        /// descriptions are cleared first so repeated calls do not stack duplicates.
        /// </summary>
        private void ConfigureView(ICollectionView view)
        {
            if (view != null && view.CanGroup == true)
            {
                view.GroupDescriptions.Clear();
                view.GroupDescriptions.Add(new PropertyGroupDescription("Facility"));
            }
            if (view != null && AvailableDevices.CanSort == true)
            {
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(new SortDescription("Facility.SortName", ListSortDirection.Ascending));
                view.SortDescriptions.Add(new SortDescription("Alias", ListSortDirection.Ascending));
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
            // Clearing the group grid's selection first means that after the add, only the newly
            // added devices are selected, because `AddDeviceToGroup` selects each real device it
            // adds.
            _groupsDataGrid.SelectedItems.Clear();
            AddSelectedDevicesToSelectedGroups();
        }

        /// <summary>
        /// Clears the grid selection and also unchecks the facility of every available device, so
        /// the next add starts with nothing picked.
        /// </summary>
        private void UnselectAvailableDevices()
        {
            _availableDevicesDataGrid.SelectedItems.Clear();
            foreach (var availableDevice in _availableDevices)
            {
                if (availableDevice.Facility.IsChecked)
                {
                    availableDevice.Facility.IsChecked = false;
                }
            }
        }

        private void _removeDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            RemoveSelectedDevicesFromGroup();
        }

        /// <summary>
        /// Adds every selected available device to every checked group. It needs at least one of
        /// each and returns false with a warning otherwise. For example, 2 devices and 3 groups
        /// make up to 6 copies, and a device already in a group is skipped.
        /// </summary>
        private bool AddSelectedDevicesToSelectedGroups()
        {
            List<Facility> selectedGroups = GetSelectedGroups();
            if (selectedGroups.Count == 0)
            {
                MessageBox.Show("Select a group to add a device to.", "Add", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }
            if (_availableDevicesDataGrid.SelectedItems.Count == 0)
            {
                MessageBox.Show("Select a device to add to a group.", "Add", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }

            foreach (Device device in _availableDevicesDataGrid.SelectedItems)
            {
                foreach (Messenger.Facility group in selectedGroups)
                {
                    AddDeviceToGroup(device, group);
                }
            }

            UnselectAvailableDevices();

            return true;
        }

        /// <summary>
        /// Group selection comes from each facility's IsChecked flag, not from the grid's row
        /// selection.
        /// </summary>
        private List<Facility> GetSelectedGroups()
        {
            var selected = new List<Facility>();
            foreach (var availableGroup in _groups)
            {
                if (availableGroup.IsChecked)
                {
                    selected.Add(availableGroup);
                }
            }
            return selected;
        }

        /// <summary>
        /// A device is added at most once per group, matched by Id. The group gets a copy marked
        /// custom and tied to the group, so the same device in two groups becomes two separate
        /// objects. The copy goes into both the group's own list and the flat `_groupDevices` list.
        /// </summary>
        private void AddDeviceToGroup(Device device, Facility group)
        {
            if (IsDeviceInsideGroup(device.Id, group)) return;

            var groupDevice = new Device(device);
            groupDevice.IsCustom = true;
            groupDevice.Facility = group;
            group.Devices.Add(groupDevice);
            _groupDevices.Add(groupDevice);

            // The placeholder is never selected, so a remove action can only target real devices
            // unless the user selects the placeholder directly.
            if (groupDevice.Type != Device.Types.Empty)
            {
                _groupsDataGrid.SelectedItems.Add(groupDevice);
            }

            // When the placeholder itself is added to an empty group the count is 1, so it stays;
            // a real device makes the count 2 and removes it.
            RemoveEmptyDeviceIfNecessary(group);
            _groupsAreDirty = true;
        }

        /// <summary>
        /// More than one device is required so that the placeholder is only removed once a real
        /// device is also present.
        /// </summary>
        private void RemoveEmptyDeviceIfNecessary(Facility group)
        {
            if (group.Devices.Count > 1 && IsDeviceInsideGroup(_emptyDevice.Id, group))
            {
                RemoveDeviceFromGroup(_emptyDevice.Id, group);
            }
        }

        /// <summary>
        /// A group with no devices would have no rows in the grouped view and so no header. This
        /// placeholder keeps the group visible.
        /// </summary>
        private void AddEmptyDeviceIfNecessary(Facility group)
        {
            if (group.Devices.Count == 0)
            {
                AddDeviceToGroup(_emptyDevice, group);
            }
        }

        private bool IsDeviceInsideGroup(int deviceId, Facility group)
        {
            foreach (Device device in group.Devices)
            {
                if (device.Id == deviceId)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Removes each selected device from its own group, then puts the placeholder back into any
        /// group left empty. If the placeholder itself is selected and removed from an otherwise
        /// empty group, it is added straight back.
        /// </summary>
        private void RemoveSelectedDevicesFromGroup()
        {
            if (_groupsDataGrid.SelectedItems.Count == 0)
            {
                MessageBox.Show("Select device(s) to be removed.", "Remove", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            var deviceListBuffer = new List<Device>();

            // When iterating through the selected items, delete from the underlying data structure,
            // the side effect of which deselects the deleted item from the SelectedItems collection.
            // Instead, build a temp buffer list, clear the selected items, then remove the device from the buffer list.
            foreach (Device device in _groupsDataGrid.SelectedItems)
            {
                deviceListBuffer.Add(device);
            }

            foreach (Device device in deviceListBuffer)
            {
                RemoveDeviceFromGroup(device.Id, device.Facility);
                AddEmptyDeviceIfNecessary(device.Facility);
            }

            _availableDevicesDataGrid.SelectedItems.Clear();
        }

        /// <summary>
        /// Finds the first device with the given Id and removes it from both the group's list and
        /// the flat `_groupDevices` list, which must stay in sync. The dirty flag is set only when
        /// a match is found.
        /// </summary>
        private void RemoveDeviceFromGroup(int deviceId, Facility group)
        {
            Device device = null;
            foreach (Device groupDevice in group.Devices)
            {
                if (groupDevice.Id == deviceId)
                {
                    device = groupDevice;
                    _groupsAreDirty = true;
                    break;
                }
            }

            group.Devices.Remove(device);
            _groupDevices.Remove(device);
        }

        /// <summary>
        /// Creates a custom facility with a generated Id and keeps it only if the editor saves. It
        /// then adds the placeholder so the group appears, and checks it alone so the next add
        /// targets it.
        /// </summary>
        private void AddGroup()
        {
            var groupFacility = new Messenger.Facility();
            groupFacility.IsCustom = true;
            groupFacility.Id = GenerateGroupId();

            var isGroupSaved = ShowGroupEditor(groupFacility);

            if (isGroupSaved)
            {
                _groups.Add(groupFacility);
                AddDeviceToGroup(_emptyDevice, groupFacility);
                groupFacility.IsChecked = true;
                UncheckOtherGroups(groupFacility);
            }
        }

        /// <summary>
        /// Returns one below the lowest group Id, starting from -100, so generated Ids are always
        /// -101 or lower. For example, no groups gives -101; groups with Ids -101 and -105 give
        /// -106. Positive Ids never affect the result.
        /// </summary>
        private int GenerateGroupId()
        {
            var minGroupId = -100;

            foreach (var availableGroup in _groups)
            {
                if (availableGroup.Id < minGroupId)
                {
                    minGroupId = availableGroup.Id;
                }
            }

            return minGroupId - 1;
        }

        /// <summary>
        /// When several groups are checked, only the first one in `_groups` order is opened in the
        /// editor.
        /// </summary>
        private void EditSelectedGroup()
        {
            List<Facility> selectedGroups = GetSelectedGroups();
            if (selectedGroups.Count == 0)
            {
                MessageBox.Show("Select group to be edited.", "Edit", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            ShowGroupEditor(selectedGroups[0]);
        }

        private void DeleteSelectedGroups()
        {
            var selectedGroups = GetSelectedGroups();
            if (selectedGroups.Count == 0)
            {
                MessageBox.Show("Select a group to delete.", "Delete", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            // Any answer other than Yes cancels the delete.
            if (MessageBox.Show("Delete selected group(s)?", "Delete", MessageBoxButton.YesNo,
                    MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            foreach (var group in selectedGroups)
            {
                DeleteGroup(group);
            }
        }

        /// <summary>
        /// Removes every device in the group, including the placeholder, from both lists, then
        /// removes the group itself. The dirty flag is set even when the group had no devices.
        /// </summary>
        private void DeleteGroup(Messenger.Facility group)
        {
            // When iterating through the group devices, remove from the underlying group list which removes the item
            // from the group's devices collection. The side effect is that the device item is removed from the
            // iteration and a runtime error occurs. Instead, build a device list buffer to iterate through and remove
            // the devices from the underlying group devices collection in the buffer loop.
            var deviceListBuffer = new List<Device>();
            foreach (Device device in group.Devices)
            {
                deviceListBuffer.Add(device);
            }

            foreach (var device in deviceListBuffer)
            {
                RemoveDeviceFromGroup(device.Id, device.Facility);
            }

            _groups.Remove(group);
            _groupsAreDirty = true;
        }

        /// <summary>
        /// Shows a new modal group editor and returns true only for a true DialogResult. A save
        /// marks the groups dirty, which covers edits to existing groups as well as new ones.
        /// </summary>
        private bool ShowGroupEditor(Facility groupFacility)
        {
            _groupEditorWindow = new GroupEditorWindow();
            _groupEditorWindow.Group = groupFacility;
            _groupEditorWindow.Owner = this;
            _groupEditorWindow.ShowDialog();

            if (_groupEditorWindow.DialogResult.HasValue)
            {
                if (_groupEditorWindow.DialogResult.Value)
                {
                    _groupsAreDirty = true;
                    return true;
                }
            }

            return false;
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
        /// The checkbox's Tag must hold the facility; other checkboxes are ignored. Checking
        /// without Ctrl held makes this group the only checked one, while Ctrl keeps earlier checks
        /// for multi-group adds. Unchecking never changes other groups.
        /// </summary>
        private void OnGroupChecked(CheckBox checkBox, bool isChecked)
        {
            var group = checkBox.Tag as Messenger.Facility;
            if (group == null) return;

            group.IsChecked = isChecked;

            if (isChecked &&
                !Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Uncheck other groups if LeftCtrl or RightCtrl IS NOT pressed
                UncheckOtherGroups(group);
            }
        }

        private void UncheckOtherGroups(Messenger.Facility groupToKeepChecked)
        {
            foreach (var availableGroup in _groups)
            {
                if (availableGroup != groupToKeepChecked)
                {
                    availableGroup.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// The double-clicked device only decides whether anything happens. The add then uses the
        /// whole current selection of available devices and all checked groups.
        /// </summary>
        private void _availableDestinationsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var device = GetDoubleClickedDevice((DependencyObject)e.OriginalSource);
            if (device != null)
            {
                AddSelectedDevicesToSelectedGroups();
            }
        }

        #endregion // GROUPS
    }
}
