/*
 * Backs the user, quick message, quick text, device group and dashboard pages of the settings
 * window. Each user-facing action, whether from a button or a menu item, goes to one shared
 * method. That method opens a modal editor or changes one of the observable collections bound to
 * the list views. The list views and their collections are kept in the same order, so that the
 * selected index in a view can be used directly as an index into its collection when moving items.
 * Dashboard controls push each change at once through optional callbacks on
 * Globals.Settings.Dashboard, and user edits set _usersAreDirty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Telranor.eNet.Messenger;
using Telranor.eNet.Windows;

namespace Telranor.eNet
{
    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        #region Methods

        /// <summary>
        /// Double-clicking a device row in the groups grid takes that device out of its group.
        /// Clicks on a column header or on empty grid space find no row and do nothing.
        /// </summary>
        private void _groupsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Device device = GetDoubleClickedDevice((DependencyObject)e.OriginalSource);
            if (device is not null)
            {
                // The device is removed first, then its facility is passed to
                // AddEmptyDeviceIfNecessary. The second call therefore sees the group as it is
                // after the removal.
                RemoveDeviceFromGroup(device.Id, device.Facility);
                AddEmptyDeviceIfNecessary(device.Facility);
            }
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element, such as a TextBlock inside a cell,
        /// until it reaches a DataGridRow. The walk also stops at a column header, at the DataGrid
        /// itself, or at the tree root. Only a row whose bound item is a Device produces a result;
        /// every other stop returns null.
        /// </summary>
        private Device GetDoubleClickedDevice(DependencyObject source)
        {
            while (source is not null &&
                   source is not DataGridRow &&
                   source is not System.Windows.Controls.Primitives.DataGridColumnHeader &&
                   source is not DataGrid)
            {
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);
            }

            // Stopping at a header or at the grid makes the pattern match fail, so header
            // double-clicks never count as device clicks.
            if (source is not null && source is DataGridRow datagridRow)
            {
                if (datagridRow.Item is Device device)
                {
                    return device;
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
        /// Mirrors a facility checkbox onto the available-devices grid selection. The checkbox Tag
        /// carries the Facility; a Tag of any other type makes this a no-op.
        /// </summary>
        private void OnFacilityChecked(CheckBox checkBox, bool isChecked)
        {
            if (checkBox.Tag is not Facility facility)
                return;

            facility.IsChecked = isChecked;

            // When checking, only devices with IsVisibleDestination are selected, and the rest are
            // deselected. When unchecking, every device of the facility is deselected, whether it
            // is visible or not.
            foreach (Device device in facility.Devices)
            {
                if (device.IsVisibleDestination &&
                    isChecked)
                {
                    _availableDevicesDataGrid.SelectedItems.Add(device);
                }
                else
                {
                    _availableDevicesDataGrid.SelectedItems.Remove(device);
                }
            }
        }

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

        private void _moveDownUserButton_Click(object sender, RoutedEventArgs e)
        {
            MoveUserDown();
        }

        /// <summary>
        /// The new user is only added to _users when the editor is accepted. Cancelling discards
        /// the object and leaves the list unchanged.
        /// </summary>
        private void AddUser()
        {
            User user = new User();
            if (ShowUserEditor(user))
            {
                _users.Add(user);
            }
        }

        /// <summary>
        /// Edits the selected user in place. The object is handed to the editor and never re-added,
        /// so the list keeps the same instance. The editor's result is ignored here, because
        /// ShowUserEditor already records acceptance in _usersAreDirty.
        /// </summary>
        private void EditUser()
        {
            User user = (User)_userListView.SelectedItem;
            if (user is null)
            {
                MessageBox.Show("Select account to be edited.", "Edit Account", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ShowUserEditor(user);
        }

        private void _userListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // DataContext of the clicked element is the row's User. Clicks on empty space or
            // headers have no User context and are ignored.
            if ((e.OriginalSource as FrameworkElement).DataContext is User user)
            {
                ShowUserEditor(user);
            }
        }

        /// <summary>
        /// Opens a fresh modal UserEditorWindow on each call and keeps it in _userEditorWindow.
        /// Setting Owner keeps the dialog centred over and in front of this window. ShowDialog
        /// blocks until the editor closes. DialogResult is a nullable bool, so only an explicit
        /// true counts as accepted. Closing the window without a result counts as cancel.
        /// </summary>
        private bool ShowUserEditor(User user)
        {
            _userEditorWindow = new UserEditorWindow();
            _userEditorWindow.User = user;
            _userEditorWindow.Owner = this;

            _userEditorWindow.ShowDialog();

            if (_userEditorWindow.DialogResult.HasValue &&
                _userEditorWindow.DialogResult.Value == true)
            {
                // Only accepted edits mark the user list dirty. The quick message and quick text
                // editors below set no such flag.
                _usersAreDirty = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the selection into a separate list before removing anything. Removing from _users
        /// changes SelectedItems, and enumerating SelectedItems while it changes would fail.
        /// </summary>
        private void DeleteUser()
        {
            List<User> users = new List<User>();
            foreach (User user in _userListView.SelectedItems)
            {
                users.Add(user);
            }

            if (users.Count == 0)
            {
                MessageBox.Show("Select account(s) to be deleted.", "Delete Account(s)", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // A YesNo box returns only Yes or No, so every answer other than No goes on to delete.
            if (MessageBox.Show("Are you sure you want to delete account(s)?", "Delete Account", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            foreach (User user in users)
            {
                _users.Remove(user);
            }

            // The flag is set once after all removals, and only when at least one user was
            // selected and confirmed.
            _usersAreDirty = true;
        }

        private void MoveUserUp()
        {
            // SelectedIndex is -1 when nothing is selected. MoveUser treats a negative source
            // index as having no selection.
            MoveUser(_userListView.SelectedIndex, _userListView.SelectedIndex - 1);
        }

        private void MoveUserDown()
        {
            MoveUser(_userListView.SelectedIndex, _userListView.SelectedIndex + 1);
        }

        /// <summary>
        /// Moves one user by one place. Example: with 3 users and index 2 selected, moving down
        /// gives target 3, which is not below Count 3, so nothing happens. Moving up from index 0
        /// gives target -1, which is also ignored without a message.
        /// </summary>
        private void MoveUser(int sourceIndex, int targetIndex)
        {
            if (sourceIndex < 0)
            {
                MessageBox.Show("Select acount to move.", "Move Account", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (targetIndex < 0 ||
                targetIndex >= _users.Count)
            {
                return;
            }

            // Any active sort is cleared first. Otherwise the view would re-sort at once and hide
            // the move. With the sort gone, the view shows _users in stored order, and the stored
            // order already matches the last sort because the header click rebuilds the
            // collection.
            _userListView.Items.SortDescriptions.Clear();

            // ObservableCollection.Move raises a single Move notification, so the list view keeps
            // the item rather than removing and re-adding it.
            _users.Move(sourceIndex, targetIndex);
        }

        /// <summary>
        /// Sorts the user list by the clicked column; the header Tag holds the property name to
        /// sort on. The first click on any column sorts ascending. A second click on the same
        /// column flips ascending to descending, and a third flips back to ascending. Clicking a
        /// different column always starts ascending.
        /// </summary>
        private void OnUserColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader columnHeader = sender as GridViewColumnHeader;

            if (_currentUserSortedColumn is not null)
            {
                _userListView.Items.SortDescriptions.Clear();

                if (_currentUserSortedColumn == columnHeader &&
                    _currentUserSortDirection == ListSortDirection.Ascending)
                {
                    _currentUserSortDirection = ListSortDirection.Descending;
                }
                else
                {
                    _currentUserSortDirection = ListSortDirection.Ascending;
                }
            }
            else
            {
                _currentUserSortDirection = ListSortDirection.Ascending;
            }

            _currentUserSortedColumn = columnHeader;

            // If the header has no Tag, Tag.ToString() throws, so every sortable header needs a
            // Tag set.
            _userListView.Items.SortDescriptions.Add(new SortDescription(_currentUserSortedColumn.Tag.ToString(), _currentUserSortDirection));

            // Copies the sorted view order back into _users, so the collection itself is now in
            // sorted order. This keeps view indices equal to collection indices, which MoveUser
            // depends on. The same collection instance is cleared and refilled rather than
            // replaced, so the Users binding stays attached.
            List<User> items = new List<User>();
            foreach (User user in _userListView.Items)
            {
                items.Add(user);
            }

            _users.Clear();
            foreach (User user in items)
            {
                _users.Add(user);
            }
        }

        private void _hidePasswordsButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPasswords(false);
        }

        private void _showPasswordsButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPasswords(true);
        }

        /// <summary>
        /// Only one of the two toggle buttons is visible at a time. Hidden rather than Collapsed
        /// keeps each button's layout space, so the other button does not shift position. The
        /// password column is switched by rebinding it to Password for clear text or to
        /// StarPassword for the masked form.
        /// </summary>
        private void ShowPasswords(bool show)
        {
            if (show)
            {
                _showPasswordsButton.Visibility = Visibility.Hidden;
                _hidePasswordsButton.Visibility = Visibility.Visible;
                _userPasswordColumn.DisplayMemberBinding = new System.Windows.Data.Binding("Password");
            }
            else
            {
                _hidePasswordsButton.Visibility = Visibility.Hidden;
                _showPasswordsButton.Visibility = Visibility.Visible;
                _userPasswordColumn.DisplayMemberBinding = new System.Windows.Data.Binding("StarPassword");
            }
        }

        /// <summary>
        /// Per-row checkboxes change the bound User directly, so the only work needed here is
        /// marking the user list as changed for saving.
        /// </summary>
        private void _userEnabledCheckBox_Click(object sender, RoutedEventArgs e)
        {
            _usersAreDirty = true;
        }

        private void _rememberUserPasswordCheckBox_Click(object sender, RoutedEventArgs e)
        {
            _usersAreDirty = true;
        }

        private void _isParentCheckBox_Click(object sender, RoutedEventArgs e)
        {
            _usersAreDirty = true;
        }

        private void _isSsoCheckBox_Click(object sender, RoutedEventArgs e)
        {
            _usersAreDirty = true;
        }

        private void _addQuickMessageButton_Click(object sender, RoutedEventArgs e)
        {
            AddQuickMessage();
        }

        private void _addQuickMessageMenuItem_Click(object sender, RoutedEventArgs e)
        {
            AddQuickMessage();
        }

        private void _editQuickMessageButton_Click(object sender, RoutedEventArgs e)
        {
            EditQuickMessage();
        }

        private void _editQuickMessageMenuItem_Click(object sender, RoutedEventArgs e)
        {
            EditQuickMessage();
        }

        private void _deleteQuickMessageButton_Click(object sender, RoutedEventArgs e)
        {
            DeleteQuickMessage();
        }

        private void _deleteQuickMessageMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DeleteQuickMessage();
        }

        private void _moveQuickMessageUpMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MoveQuickMessageUp();
        }

        private void _moveUpQuickMessageButton_Click(object sender, RoutedEventArgs e)
        {
            MoveQuickMessageUp();
        }

        private void _moveQuickMessageDownMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MoveQuickMessageDown();
        }

        private void _moveDownQuickMessageButton_Click(object sender, RoutedEventArgs e)
        {
            MoveQuickMessageDown();
        }

        /// <summary>
        /// A new QuickMessage, constructed with null, is only added to _quickMessages when its
        /// editor is accepted.
        /// </summary>
        private void AddQuickMessage()
        {
            var quickMessage = new QuickMessage(null);
            if (ShowQuickMessageEditor(quickMessage))
            {
                _quickMessages.Add(quickMessage);
            }
        }

        /// <summary>
        /// Edits the selected quick message in place; the editor result is ignored and no dirty
        /// flag is set.
        /// </summary>
        private void EditQuickMessage()
        {
            QuickMessage quickMessage = (QuickMessage)_quickMessageListView.SelectedItem;
            if (quickMessage is null)
            {
                MessageBox.Show("Select Quick Message to be edited.", "Edit Quick Message", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ShowQuickMessageEditor(quickMessage);
        }

        private void _quickMessageListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The element's DataContext is the row's QuickMessage. Any other context, such as a
            // header or empty space, is skipped.
            QuickMessage quickMessage = (e.OriginalSource as FrameworkElement).DataContext as QuickMessage;
            if (quickMessage != null)
            {
                ShowQuickMessageEditor(quickMessage);
            }
        }

        /// <summary>
        /// Works like ShowUserEditor, but also hands the editor _availableDevices through
        /// LoadedDevices. It reports acceptance only through its return value and marks nothing as
        /// dirty.
        /// </summary>
        private bool ShowQuickMessageEditor(QuickMessage quickMessage)
        {
            _quickMessageEditorWindow = new QuickMessageEditorWindow();
            _quickMessageEditorWindow.LoadedDevices = _availableDevices;
            _quickMessageEditorWindow.QuickMessage = quickMessage;
            _quickMessageEditorWindow.Owner = this;

            _quickMessageEditorWindow.ShowDialog();

            if (_quickMessageEditorWindow.DialogResult.HasValue &&
                _quickMessageEditorWindow.DialogResult.Value == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Snapshots the selection before removing items, for the same reason as DeleteUser:
        /// removing items changes SelectedItems during enumeration.
        /// </summary>
        private void DeleteQuickMessage()
        {
            List<QuickMessage> quickMessages = new List<QuickMessage>();
            foreach (QuickMessage quickMessage in _quickMessageListView.SelectedItems)
            {
                quickMessages.Add(quickMessage);
            }

            if (quickMessages.Count == 0)
            {
                MessageBox.Show("Select Quick Message to be deleted.", "Delete Quick Message", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (MessageBox.Show("Are you sure you want to delete Quick Message?", "Delete Quick Message", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            foreach (QuickMessage quickMessage in quickMessages)
            {
                _quickMessages.Remove(quickMessage);
            }
        }

        private void MoveQuickMessageUp()
        {
            MoveQuickMessage(_quickMessageListView.SelectedIndex, _quickMessageListView.SelectedIndex - 1);
        }

        private void MoveQuickMessageDown()
        {
            MoveQuickMessage(_quickMessageListView.SelectedIndex, _quickMessageListView.SelectedIndex + 1);
        }

        /// <summary>
        /// Same rules as MoveUser. A negative source index means nothing is selected and shows a
        /// warning. An out-of-range target at either end is silently ignored. The sort is cleared
        /// so the move is visible in the list.
        /// </summary>
        private void MoveQuickMessage(int sourceIndex, int targetIndex)
        {
            if (sourceIndex < 0)
            {
                MessageBox.Show("Select Quick Message to move.", "Move Quick Message", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (targetIndex < 0 ||
                targetIndex >= _quickMessages.Count)
            {
                return;
            }

            _quickMessageListView.Items.SortDescriptions.Clear();

            _quickMessages.Move(sourceIndex, targetIndex);
        }

        /// <summary>
        /// Same toggle rules as OnUserColumnHeaderClick: ascending first, then flipping on repeated
        /// clicks of one column. The header Tag names the sort property. The sorted view is copied
        /// back into _quickMessages so the list indices used by MoveQuickMessage match the stored
        /// order.
        /// </summary>
        private void OnQuickMessageColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader columnHeader = sender as GridViewColumnHeader;

            if (_currentQuickMessageSortedColumn is not null)
            {
                _quickMessageListView.Items.SortDescriptions.Clear();

                if (_currentQuickMessageSortedColumn == columnHeader &&
                    _currentQuickMessageSortDirection == ListSortDirection.Ascending)
                {
                    _currentQuickMessageSortDirection = ListSortDirection.Descending;
                }
                else
                {
                    _currentQuickMessageSortDirection = ListSortDirection.Ascending;
                }
            }
            else
            {
                _currentQuickMessageSortDirection = ListSortDirection.Ascending;
            }

            _currentQuickMessageSortedColumn = columnHeader;

            _quickMessageListView.Items.SortDescriptions.Add(new SortDescription(_currentQuickMessageSortedColumn.Tag.ToString(), _currentQuickMessageSortDirection));

            List<QuickMessage> items = new List<QuickMessage>();
            foreach (QuickMessage quickMessage in _quickMessageListView.Items)
            {
                items.Add(quickMessage);
            }

            _quickMessages.Clear();
            foreach (QuickMessage quickMessage in items)
            {
                _quickMessages.Add(quickMessage);
            }
        }

        private void _addQuickTextButton_Click(object sender, RoutedEventArgs e)
        {
            AddQuickText();
        }

        private void _addQuickTextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            AddQuickText();
        }

        private void _editQuickTextButton_Click(object sender, RoutedEventArgs e)
        {
            EditQuickText();
        }

        private void _editQuickTextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            EditQuickText();
        }

        private void _deleteQuickTextButton_Click(object sender, RoutedEventArgs e)
        {
            DeleteQuickText();
        }

        private void _deleteQuickTextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DeleteQuickText();
        }

        private void _moveQuickTextUpMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MoveQuickTextUp();
        }

        private void _moveUpQuickTextButton_Click(object sender, RoutedEventArgs e)
        {
            MoveQuickTextUp();
        }

        private void _moveQuickTextDownMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MoveQuickTextDown();
        }

        private void _moveDownQuickTextButton_Click(object sender, RoutedEventArgs e)
        {
            MoveQuickTextDown();
        }

        /// <summary>
        /// A new QuickText is only added to _quickTexts when its editor is accepted.
        /// </summary>
        private void AddQuickText()
        {
            QuickText quickText = new QuickText();
            if (ShowQuickTextEditor(quickText))
            {
                _quickTexts.Add(quickText);
            }
        }

        /// <summary>
        /// Edits the selected quick text in place; the editor result is ignored and no dirty flag
        /// is set.
        /// </summary>
        private void EditQuickText()
        {
            QuickText quickText = (QuickText)_quickTextListView.SelectedItem;
            if (quickText is null)
            {
                MessageBox.Show("Select Quick Text to be edited.", "Edit Quick Text", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ShowQuickTextEditor(quickText);
        }

        private void _quickTextListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The element's DataContext is the row's QuickText; any other context is skipped.
            QuickText quickText = (e.OriginalSource as FrameworkElement).DataContext as QuickText;
            if (quickText != null)
            {
                ShowQuickTextEditor(quickText);
            }
        }

        /// <summary>
        /// Opens a fresh modal QuickTextEditorWindow owned by this window. It returns true only
        /// when DialogResult is explicitly true.
        /// </summary>
        private bool ShowQuickTextEditor(QuickText quickText)
        {
            _quickTextEditorWindow = new QuickTextEditorWindow();
            _quickTextEditorWindow.QuickText = quickText;
            _quickTextEditorWindow.Owner = this;

            _quickTextEditorWindow.ShowDialog();

            if (_quickTextEditorWindow.DialogResult.HasValue &&
                _quickTextEditorWindow.DialogResult.Value == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Snapshots the selection before removing items, because removals change SelectedItems.
        /// </summary>
        private void DeleteQuickText()
        {
            List<QuickText> quickTexts = new List<QuickText>();
            foreach (QuickText quickText in _quickTextListView.SelectedItems)
            {
                quickTexts.Add(quickText);
            }

            if (quickTexts.Count == 0)
            {
                MessageBox.Show("Select Quick Text to be deleted.", "Delete Quick Text", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (MessageBox.Show("Are you sure you want to delete Quick Text?", "Delete Quick Text", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            foreach (QuickText quickText in quickTexts)
            {
                _quickTexts.Remove(quickText);
            }
        }

        private void MoveQuickTextUp()
        {
            MoveQuickText(_quickTextListView.SelectedIndex, _quickTextListView.SelectedIndex - 1);
        }

        private void MoveQuickTextDown()
        {
            MoveQuickText(_quickTextListView.SelectedIndex, _quickTextListView.SelectedIndex + 1);
        }

        /// <summary>
        /// Same rules as MoveUser: a warning when nothing is selected, silent return at either end,
        /// and the sort cleared so the move is visible.
        /// </summary>
        private void MoveQuickText(int sourceIndex, int targetIndex)
        {
            if (sourceIndex < 0)
            {
                MessageBox.Show("Select Quick Text to move.", "Move Quick Text", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (targetIndex < 0 ||
                targetIndex >= _quickTexts.Count)
            {
                return;
            }

            _quickTextListView.Items.SortDescriptions.Clear();

            _quickTexts.Move(sourceIndex, targetIndex);
        }

        /// <summary>
        /// Same toggle rules as OnUserColumnHeaderClick. The sorted view is copied back into
        /// _quickTexts so view and collection indices match for MoveQuickText.
        /// </summary>
        private void OnQuickTextColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader columnHeader = sender as GridViewColumnHeader;

            if (_currentQuickTextSortedColumn is not null)
            {
                _quickTextListView.Items.SortDescriptions.Clear();

                if (_currentQuickTextSortedColumn == columnHeader &&
                    _currentQuickTextSortDirection == ListSortDirection.Ascending)
                {
                    _currentQuickTextSortDirection = ListSortDirection.Descending;
                }
                else
                {
                    _currentQuickTextSortDirection = ListSortDirection.Ascending;
                }
            }
            else
            {
                _currentQuickTextSortDirection = ListSortDirection.Ascending;
            }

            _currentQuickTextSortedColumn = columnHeader;

            _quickTextListView.Items.SortDescriptions.Add(new SortDescription(_currentQuickTextSortedColumn.Tag.ToString(), _currentQuickTextSortDirection));

            List<QuickText> items = new List<QuickText>();
            foreach (QuickText quickText in _quickTextListView.Items)
            {
                items.Add(quickText);
            }

            _quickTexts.Clear();
            foreach (QuickText quickText in items)
            {
                _quickTexts.Add(quickText);
            }
        }

        /// <summary>
        /// Each browse button passes its target text box and a dialog title to BrowseForDirectory.
        /// </summary>
        private void _videoDirectoryBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            BrowseForDirectory(_recordVideoFolderTextBox, "Video Recording Directory");
        }

        private void _dashboardExportPathBrowseButton_OnClick(object sender, RoutedEventArgs e)
        {
            BrowseForDirectory(_dashboardExportPathTextBox, "Export Directory");
        }

        private void _dashboardImportPathBrowseButton_OnClick(object sender, RoutedEventArgs e)
        {
            BrowseForDirectory(_dashboardImportPathTextBox, "Import Directory");
        }

        /// <summary>
        /// Rebuilds FontNames from the installed system font families. While filling the list, it
        /// remembers the family whose Source exactly matches the saved content font name and the
        /// one matching the saved header font name.
        /// </summary>
        private void InitializeFonts()
        {
            // Clearing first keeps repeated calls from adding every font a second time.
            FontNames.Clear();

            FontFamily startingContentFontFamily = null;
            FontFamily startingHeaderFontFamily = null;

            foreach (FontFamily ff in Fonts.SystemFontFamilies)
            {
                if (ff.Source == Globals.Settings.Dashboard.ContentFontName)
                {
                    startingContentFontFamily = ff;
                }

                if (ff.Source == Globals.Settings.Dashboard.HeaderFontName)
                {
                    startingHeaderFontFamily = ff;
                }

                FontNames.Add(ff);
            }

            // The selections are set only after FontNames is filled, so the matching items already
            // exist in the combo boxes. If no installed family matches a saved name, the selection
            // is set to null and that combo box shows nothing.
            _dashboardContentFontComboBox.SelectedItem = startingContentFontFamily;
            _dashboardHeaderFontComboBox.SelectedItem = startingHeaderFontFamily;
        }

        /// <summary>
        /// Passes the selected family's Source name to the optional callback, or null when nothing
        /// is selected. The ?. operators mean no subscriber and no selection both end quietly
        /// instead of throwing.
        /// </summary>
        private void _dashboardHeaderFontComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Globals.Settings.Dashboard.HeaderFontNameChanged?
                .Invoke((_dashboardHeaderFontComboBox.SelectedItem as FontFamily)?.Source);
        }

        /// <summary>
        /// A cleared spinner has no Value, and the callback is skipped rather than given a default
        /// size.
        /// </summary>
        private void _dashboardHeaderFontSizeSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_dashboardHeaderFontSizeSpinner.Value.HasValue)
            {
                Globals.Settings.Dashboard.HeaderFontSizeChanged?.Invoke(_dashboardHeaderFontSizeSpinner.Value.Value);
            }
        }

        private void _dashboardHeaderBoldCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; comparing it with true turns the indeterminate state
            // into false.
            Globals.Settings.Dashboard.IsHeaderFontBoldChanged?.Invoke(_dashboardHeaderBoldCheckBox.IsChecked == true);
        }

        /// <summary>
        /// The raw text is passed on every change, including partial input typed one character at a
        /// time; this handler does no parsing or validation.
        /// </summary>
        private void _dashboardHeaderFontColorTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Globals.Settings.Dashboard.HeaderFontColorChanged?.Invoke(_dashboardHeaderFontColorTextBox.Text);
        }

        private void _dashboardFontComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Globals.Settings.Dashboard.ContentFontNameChanged?
                .Invoke((_dashboardContentFontComboBox.SelectedItem as FontFamily)?.Source);
        }

        private void _dashboardFontSizeSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_dashboardContentFontSizeSpinner.Value.HasValue)
            {
                Globals.Settings.Dashboard.ContentFontSizeChanged?.Invoke(_dashboardContentFontSizeSpinner.Value.Value);
            }
        }

        private void _dashboardBoldCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            Globals.Settings.Dashboard.IsFontBoldChanged?.Invoke(_dashboardContentBoldCheckBox.IsChecked == true);
        }

        /// <summary>
        /// When priority sets the content font colour, the manual colour box is disabled. The box
        /// is enabled again on uncheck, and each state is passed to the callback.
        /// </summary>
        private void _priorityDeterminesContentFontColorCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            _dashboardContentFontColorTextBox.IsEnabled = false;
            Globals.Settings.Dashboard.IsContentFontColorDeterminedByPriorityChanged?.Invoke(true);
        }

        private void _priorityDeterminesContentFontColorCheckBox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            _dashboardContentFontColorTextBox.IsEnabled = true;
            Globals.Settings.Dashboard.IsContentFontColorDeterminedByPriorityChanged?.Invoke(false);
        }

        private void _dashboardFontColorTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Sends the content colour text as typed, with no validation here, like the header
            // colour handler.
            Globals.Settings.Dashboard.ContentFontColorChanged?.Invoke(_dashboardContentFontColorTextBox.Text);
        }

        private void _dashboardContentBackgroundColorTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Globals.Settings.Dashboard.ContentBackgroundColorChanged?.Invoke(_dashboardContentBackgroundColorTextBox.Text);
        }

        private void _dashboardHighlightColorTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Globals.Settings.Dashboard.HighlightColorChanged?.Invoke(_dashboardHighlightColorTextBox.Text);
        }

        /// <summary>
        /// Like the font size spinners, this forwards the opacity percentage only while the spinner
        /// holds a value.
        /// </summary>
        private void _dashboardHighlightOpacityPercentageSizeSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_dashboardHighlightOpacityPercentageSpinner.Value.HasValue)
            {
                Globals.Settings.Dashboard.HighlightOpacityPercentageChanged?.Invoke(_dashboardHighlightOpacityPercentageSpinner.Value.Value);
            }
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// These expose the same collection instances that the methods above change. Sorting clears
        /// and refills the collections rather than replacing them, so bindings to these properties
        /// stay valid.
        /// </summary>
        public ObservableCollection<User> Users { get { return _users; } }

        public ObservableCollection<QuickMessage> QuickMessages { get { return _quickMessages; } }

        public ObservableCollection<QuickText> QuickTexts { get { return _quickTexts; } }

        #endregion Properties
    }
}
