/*
 * Code-behind for the settings window that manages three editable lists (user accounts, quick
 * messages and quick texts) and forwards dashboard font and colour choices. All three lists follow
 * one pattern: button and menu handlers call Add, Edit, Delete or Move methods; these act on the
 * backing ObservableCollection fields, while selection is read from the matching list view. A new
 * item is added only when its modal editor closes with a true DialogResult. Column-header clicks
 * sort the view and then copy that order back into the collection, and moves clear any sort first,
 * so view indexes and collection indexes stay the same. User-list changes set _usersAreDirty, and
 * the dashboard handlers pass control values to the change callbacks on
 * Globals.Settings.Dashboard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using Telranor.eNet.Messenger;

namespace Telranor.eNet
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        #region Methods

        #region User

        /// <summary>
        /// Moves the selected account one place down through MoveUserDown; no index is passed in,
        /// since the move reads the list view's current SelectedIndex.
        /// </summary>
        private void _moveDownUserButton_Click(object sender, RoutedEventArgs e)
        {
            MoveUserDown();
        }

        /// <summary>
        /// Creates a blank User and opens the editor on it; the object joins _users only if the
        /// editor returns true, so cancelling discards it. ShowUserEditor also sets the dirty flag
        /// on confirmation.
        /// </summary>
        private void AddUser()
        {
            var user = new User();
            if (ShowUserEditor(user))
            {
                _users.Add(user);
            }
        }

        /// <summary>
        /// Uses SelectedItem, which is the first selected account when several are selected. The
        /// editor's result is not checked because the object is already in _users either way;
        /// ShowUserEditor marks the list dirty on confirmation.
        /// </summary>
        private void EditUser()
        {
            var user = (User)_userListView.SelectedItem;
            if (user == null)
            {
                MessageBox.Show("Select account to be edited.", "Edit Account", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            ShowUserEditor(user);
        }

        /// <summary>
        /// Takes the DataContext of the element actually clicked; a double-click outside a row
        /// gives a DataContext that is not a User, so the cast yields null and no editor opens.
        /// </summary>
        private void _userListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var user = ((FrameworkElement)e.OriginalSource).DataContext as User;
            if (user != null)
            {
                ShowUserEditor(user);
            }
        }

        /// <summary>
        /// Builds a new editor window on every call and keeps it in _userEditorWindow; setting
        /// Owner ties the dialog to this window, and ShowDialog blocks until it closes. This method
        /// is the single place where both adding and editing mark the user list dirty.
        /// </summary>
        private bool ShowUserEditor(User user)
        {
            _userEditorWindow = new UserEditorWindow();
            _userEditorWindow.User = user;
            _userEditorWindow.Owner = this;
            _userEditorWindow.ShowDialog();

            // DialogResult is a nullable bool; null (closed without a result) and false both end
            // in a false return, and only true marks the list dirty.
            if (_userEditorWindow.DialogResult != null)
            {
                if (_userEditorWindow.DialogResult.Value == true)
                {
                    _usersAreDirty = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies SelectedItems into a separate list before removing anything, because removing
        /// from _users changes the selection while it would still be enumerated. The whole
        /// selection is deleted after a single confirmation.
        /// </summary>
        private void DeleteUser()
        {
            var users = new List<User>();
            foreach (User user in _userListView.SelectedItems)
            {
                users.Add(user);
            }
            if (users.Count == 0)
            {
                MessageBox.Show("Select account(s) to be deleted.", "Delete Account(s)", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // Only an explicit No cancels; a Yes answer goes on to remove every collected account.
            if (MessageBox.Show("Are you sure you want to delete account(s)?", "Delete Account", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            foreach (var user in users)
            {
                _users.Remove(user);
            }
            // Set only after a confirmed delete, so the empty-selection and No paths leave the
            // flag unchanged.
            _usersAreDirty = true;
        }

        /// <summary>
        /// Target is the selected index minus one; with nothing selected SelectedIndex is -1, so
        /// MoveUser receives -1 and shows its warning.
        /// </summary>
        private void MoveUserUp()
        {
            MoveUser(_userListView.SelectedIndex, _userListView.SelectedIndex - 1);
        }

        /// <summary>
        /// Target is the selected index plus one; the bounds check in MoveUser ignores a move past
        /// the last row.
        /// </summary>
        private void MoveUserDown()
        {
            MoveUser(_userListView.SelectedIndex, _userListView.SelectedIndex + 1);
        }

        /// <summary>
        /// A negative source means no selection and shows a warning. An out-of-range target is
        /// ignored without a message; for example, with three accounts and index 2 selected, moving
        /// down gives target 3, which is not less than Count 3, so nothing happens. The source
        /// index comes from the view, and it matches the collection index because the header-sort
        /// handler rewrites _users in displayed order.
        /// </summary>
        private void MoveUser(int sourceIndex, int targetIndex)
        {
            if (sourceIndex < 0)
            {
                MessageBox.Show("Select acount to move.", "Move Account", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (targetIndex < 0 || targetIndex >= _users.Count)
            {
                return;
            }
            // The sort is cleared before the move; if an active SortDescription stayed, the view
            // would re-sort and put the moved account back in its sorted place.
            _userListView.Items.SortDescriptions.Clear();
            _users.Move(sourceIndex, targetIndex);
        }

        /// <summary>
        /// Chooses the sort direction. The first header click ever gives ascending. Clicking the
        /// same column while it is ascending gives descending, and any other case gives ascending.
        /// For example: Name, Name, Name gives ascending, descending, ascending; clicking another
        /// column then starts again at ascending. The sorted property name comes from the header's
        /// Tag.
        /// </summary>
        private void OnUserColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            var header = sender as GridViewColumnHeader;
            if (_currentUserSortedColumn != null)
            {
                // Removes the previous sort so the view holds at most one SortDescription at a
                // time.
                _userListView.Items.SortDescriptions.Clear();
                if (_currentUserSortedColumn == header && _currentUserSortDirection == ListSortDirection.Ascending)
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
            _currentUserSortedColumn = header;
            _userListView.Items.SortDescriptions.Add(new SortDescription(_currentUserSortedColumn.Tag.ToString(), _currentUserSortDirection));
            // The view's items are copied out first because the view is built over _users, so
            // clearing _users would also empty it. Refilling _users in this order makes the
            // collection's order match what is shown.
            var users = new List<User>();
            foreach (User user in _userListView.Items)
            {
                users.Add(user);
            }
            _users.Clear();
            foreach (User user in users)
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
        /// Both branches set both buttons and the binding, so either call leaves a consistent
        /// state. The visible button always offers the opposite action, and the password column
        /// switches between each user's Password and StarPassword properties.
        /// </summary>
        private void ShowPasswords(bool show)
        {
            if (show)
            {
                _showPasswordsButton.Visibility = Visibility.Collapsed;
                _hidePasswordsButton.Visibility = Visibility.Visible;
                _userPasswordColumn.DisplayMemberBinding = new System.Windows.Data.Binding("Password");
            }
            else
            {
                _hidePasswordsButton.Visibility = Visibility.Collapsed;
                _showPasswordsButton.Visibility = Visibility.Visible;
                _userPasswordColumn.DisplayMemberBinding = new System.Windows.Data.Binding("StarPassword");
            }
        }

        /// <summary>
        /// This handler and the three below only mark the user list dirty; they do not read the
        /// checkbox state.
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

        #endregion User

        #region QuickMessages

        /// <summary>
        /// Returns the backing collection itself, so bindings receive its add, remove, move and
        /// clear notifications.
        /// </summary>
        public ObservableCollection<QuickMessage> QuickMessages
        {
            get { return _quickMessages; }
        }

        /// <summary>
        /// Each action has a button handler and a context-menu handler, and both call the same
        /// method, so the two entry points behave the same.
        /// </summary>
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
        /// The new QuickMessage is created with a null constructor argument and added only if the
        /// editor returns true. Unlike the user list, no dirty flag is set here.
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
        /// Edits only the first selected message, through SelectedItem; the editor's result is not
        /// needed because the object stays in the collection either way.
        /// </summary>
        private void EditQuickMessage()
        {
            var quickMessage = (QuickMessage)_quickMessageListView.SelectedItem;
            if (quickMessage == null)
            {
                MessageBox.Show("Select Quick Message to be edited.", "Edit Quick Message", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            ShowQuickMessageEditor(quickMessage);
        }

        /// <summary>
        /// Opens the editor only when the double-clicked element's DataContext is a QuickMessage;
        /// clicks outside a row do nothing.
        /// </summary>
        private void _quickMessageListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var quickMessage = ((FrameworkElement)e.OriginalSource).DataContext as QuickMessage;
            if (quickMessage != null)
            {
                ShowQuickMessageEditor(quickMessage);
            }
        }

        /// <summary>
        /// Unlike the other editors, this one also receives _availableDevices as LoadedDevices
        /// before the message is assigned. It returns true only when DialogResult is true; null and
        /// false return false.
        /// </summary>
        private bool ShowQuickMessageEditor(QuickMessage quickMessage)
        {
            _quickMessageEditorWindow = new QuickMessageEditorWindow();
            _quickMessageEditorWindow.LoadedDevices = _availableDevices;
            _quickMessageEditorWindow.QuickMessage = quickMessage;
            _quickMessageEditorWindow.Owner = this;
            _quickMessageEditorWindow.ShowDialog();

            if (_quickMessageEditorWindow.DialogResult != null)
            {
                if (_quickMessageEditorWindow.DialogResult.Value == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Snapshots the selection before removal, for the same reason as DeleteUser, and asks one
        /// confirmation for the whole selection.
        /// </summary>
        private void DeleteQuickMessage()
        {
            var quickMessages = new List<QuickMessage>();
            foreach (QuickMessage quickMessage in _quickMessageListView.SelectedItems)
            {
                quickMessages.Add(quickMessage);
            }
            if (quickMessages.Count == 0)
            {
                MessageBox.Show("Select Quick Message to be deleted.", "Delete Quick Message", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (MessageBox.Show("Are you sure you want to delete Quick Message?", "Delete Quick Message", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            foreach (var quickMessage in quickMessages)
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
        /// Same rules as MoveUser: a negative source warns, an out-of-range target is ignored, and
        /// the sort is cleared so the moved item keeps its new place.
        /// </summary>
        private void MoveQuickMessage(int sourceIndex, int targetIndex)
        {
            if (sourceIndex < 0)
            {
                MessageBox.Show("Select Quick Message to move.", "Move Quick Message", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (targetIndex < 0 || targetIndex >= _quickMessages.Count)
            {
                return;
            }
            _quickMessageListView.Items.SortDescriptions.Clear();
            _quickMessages.Move(sourceIndex, targetIndex);
        }

        /// <summary>
        /// Same toggle as the user list: first click or a new column gives ascending, and a
        /// repeated click on an ascending column gives descending. The sorted view order is then
        /// copied back into _quickMessages.
        /// </summary>
        private void OnQuickMessageColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            var header = sender as GridViewColumnHeader;
            if (_currentQuickMessageSortedColumn != null)
            {
                _quickMessageListView.Items.SortDescriptions.Clear();
                if (_currentQuickMessageSortedColumn == header && _currentQuickMessageSortDirection == ListSortDirection.Ascending)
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
            _currentQuickMessageSortedColumn = header;
            _quickMessageListView.Items.SortDescriptions.Add(new SortDescription(_currentQuickMessageSortedColumn.Tag.ToString(), _currentQuickMessageSortDirection));
            // The items are copied out before the Clear, because the view reads from
            // _quickMessages and would otherwise be emptied.
            var quickMessages = new List<QuickMessage>();
            foreach (QuickMessage quickMessage in _quickMessageListView.Items)
            {
                quickMessages.Add(quickMessage);
            }
            _quickMessages.Clear();
            foreach (QuickMessage quickMessage in quickMessages)
            {
                _quickMessages.Add(quickMessage);
            }
        }

        #endregion QuickMessages

        #region QuickTexts

        /// <summary>
        /// Exposes the backing collection directly, so bound views track its changes.
        /// </summary>
        public ObservableCollection<QuickText> QuickTexts
        {
            get { return _quickTexts; }
        }

        /// <summary>
        /// As with quick messages, each button handler and its menu counterpart call one shared
        /// method.
        /// </summary>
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
        /// The new QuickText reaches the collection only after the editor confirms; a cancelled
        /// editor leaves the list unchanged.
        /// </summary>
        private void AddQuickText()
        {
            var quickText = new QuickText();
            if (ShowQuickTextEditor(quickText))
            {
                _quickTexts.Add(quickText);
            }
        }

        /// <summary>
        /// Works on SelectedItem, the first selected quick text, and warns when nothing is
        /// selected.
        /// </summary>
        private void EditQuickText()
        {
            var quickText = (QuickText)_quickTextListView.SelectedItem;
            if (quickText == null)
            {
                MessageBox.Show("Select Quick Text to be edited.", "Edit Quick Text", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            ShowQuickTextEditor(quickText);
        }

        /// <summary>
        /// Opens the editor only when the clicked element's DataContext is a QuickText.
        /// </summary>
        private void _quickTextListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var quickText = ((FrameworkElement)e.OriginalSource).DataContext as QuickText;
            if (quickText != null)
            {
                ShowQuickTextEditor(quickText);
            }
        }

        /// <summary>
        /// Returns true only for a DialogResult of true; no other state is changed here.
        /// </summary>
        private bool ShowQuickTextEditor(QuickText quickText)
        {
            _quickTextEditorWindow = new QuickTextEditorWindow();
            _quickTextEditorWindow.QuickText = quickText;
            _quickTextEditorWindow.Owner = this;
            _quickTextEditorWindow.ShowDialog();

            if (_quickTextEditorWindow.DialogResult != null)
            {
                if (_quickTextEditorWindow.DialogResult.Value == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Selected texts are gathered before removal so the selection does not change while it is
        /// enumerated; a No answer leaves all of them in place.
        /// </summary>
        private void DeleteQuickText()
        {
            var quickTexts = new List<QuickText>();
            foreach (QuickText quickText in _quickTextListView.SelectedItems)
            {
                quickTexts.Add(quickText);
            }
            if (quickTexts.Count == 0)
            {
                MessageBox.Show("Select Quick Text to be deleted.", "Delete Quick Text", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (MessageBox.Show("Are you sure you want to delete Quick Text?", "Delete Quick Text", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            foreach (var quickText in quickTexts)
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
        /// Same bounds rules as the other move methods; for example, moving up from index 0 gives
        /// target -1 and is ignored.
        /// </summary>
        private void MoveQuickText(int sourceIndex, int targetIndex)
        {
            if (sourceIndex < 0)
            {
                MessageBox.Show("Select Quick Text to move.", "Move Quick Text", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (targetIndex < 0 || targetIndex >= _quickTexts.Count)
            {
                return;
            }
            _quickTextListView.Items.SortDescriptions.Clear();
            _quickTexts.Move(sourceIndex, targetIndex);
        }

        /// <summary>
        /// Same sort toggle, with the sort property taken from the header's Tag; _quickTexts is
        /// then rebuilt in the view's sorted order so later index-based moves match the display.
        /// </summary>
        private void OnQuickTextColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            var header = sender as GridViewColumnHeader;
            if (_currentQuickTextSortedColumn != null)
            {
                _quickTextListView.Items.SortDescriptions.Clear();
                if (_currentQuickTextSortedColumn == header && _currentQuickTextSortDirection == ListSortDirection.Ascending)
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
            _currentQuickTextSortedColumn = header;
            _quickTextListView.Items.SortDescriptions.Add(new SortDescription(_currentQuickTextSortedColumn.Tag.ToString(), _currentQuickTextSortDirection));
            var quickTexts = new List<QuickText>();
            foreach (QuickText quickText in _quickTextListView.Items)
            {
                quickTexts.Add(quickText);
            }
            _quickTexts.Clear();
            foreach (QuickText quickText in quickTexts)
            {
                _quickTexts.Add(quickText);
            }
        }

        #endregion QuickTexts

        #region Dashboard

        #region Export, Import

        /// <summary>
        /// Passes the export path text box and a dialog title to BrowseForDirectory.
        /// </summary>
        private void _dashboardExportPathBrowseButton_OnClick(object sender, RoutedEventArgs e)
        {
            BrowseForDirectory(_dashboardExportPathTextBox, "Export Directory");
        }

        /// <summary>
        /// Same as the export browse, for the import path text box.
        /// </summary>
        private void _dashboardImportPathBrowseButton_OnClick(object sender, RoutedEventArgs e)
        {
            BrowseForDirectory(_dashboardImportPathTextBox, "Import Directory");
        }

        #endregion Export, Import

        #region Fonts

        /// <summary>
        /// Rebuilds FontNames from every system font family. During the loop it records the
        /// families whose Source equals the saved content and header font names; if several match,
        /// the last one wins. When none matches, the combo box selection is set to null. Changing
        /// SelectedItem raises SelectionChanged, so the two assignments at the end can fire the
        /// font-name callbacks.
        /// </summary>
        private void InitializeFonts()
        {
            FontNames.Clear();
            System.Windows.Media.FontFamily settingsContentFontFamily = null;
            System.Windows.Media.FontFamily settingsHeaderFontFamily = null;
            foreach (var fontFamily in Fonts.SystemFontFamilies)
            {
                if (fontFamily.Source == Globals.Settings.Dashboard.ContentFontName)
                {
                    settingsContentFontFamily = fontFamily;
                }

                if (fontFamily.Source == Globals.Settings.Dashboard.HeaderFontName)
                {
                    settingsHeaderFontFamily = fontFamily;
                }

                FontNames.Add(fontFamily);
            }

            _dashboardContentFontComboBox.SelectedItem = settingsContentFontFamily;
            _dashboardHeaderFontComboBox.SelectedItem = settingsHeaderFontFamily;
        }

        /// <summary>
        /// Sends the selected family's Source, or null when nothing is selected; the callback runs
        /// only if one is assigned.
        /// </summary>
        private void _dashboardHeaderFontComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Globals.Settings.Dashboard.HeaderFontNameChanged?.Invoke((_dashboardHeaderFontComboBox.SelectedItem as System.Windows.Media.FontFamily)?.Source);
        }

        /// <summary>
        /// The spinner value is nullable, so an empty spinner sends nothing instead of zero.
        /// </summary>
        private void _dashboardHeaderFontSizeSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_dashboardHeaderFontSizeSpinner.Value.HasValue)
            {
                Globals.Settings.Dashboard.HeaderFontSizeChanged?.Invoke(_dashboardHeaderFontSizeSpinner.Value.Value);
            }
        }

        /// <summary>
        /// IsChecked is a nullable bool; comparing with true turns both unchecked and indeterminate
        /// into false.
        /// </summary>
        private void _dashboardHeaderBoldCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            Globals.Settings.Dashboard.IsHeaderFontBoldChanged?.Invoke(_dashboardHeaderBoldCheckBox.IsChecked == true);
        }

        /// <summary>
        /// The raw text is forwarded on every change, including partial entries while typing;
        /// nothing here parses it as a colour.
        /// </summary>
        private void _dashboardHeaderFontColorTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Globals.Settings.Dashboard.HeaderFontColorChanged?.Invoke(_dashboardHeaderFontColorTextBox.Text);
        }

        #endregion Fonts

        #region Content

        /// <summary>
        /// Sends the content font's Source, or null when there is no selection.
        /// </summary>
        private void _dashboardFontComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Globals.Settings.Dashboard.ContentFontNameChanged?.Invoke((_dashboardContentFontComboBox.SelectedItem as System.Windows.Media.FontFamily)?.Source);
        }

        /// <summary>
        /// Skips the callback while the content size spinner is empty.
        /// </summary>
        private void _dashboardFontSizeSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_dashboardContentFontSizeSpinner.Value.HasValue)
            {
                Globals.Settings.Dashboard.ContentFontSizeChanged?.Invoke(_dashboardContentFontSizeSpinner.Value.Value);
            }
        }

        /// <summary>
        /// Sends true only when the content bold checkbox is definitely checked.
        /// </summary>
        private void _dashboardBoldCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            Globals.Settings.Dashboard.IsFontBoldChanged?.Invoke(_dashboardContentBoldCheckBox.IsChecked == true);
        }

        /// <summary>
        /// While the priority sets the content colour, the manual colour box is disabled; the
        /// callback receives true.
        /// </summary>
        private void _priorityDeterminesContentFontColorCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            _dashboardContentFontColorTextBox.IsEnabled = false;
            Globals.Settings.Dashboard.IsContentFontColorDeterminedByPriorityChanged?.Invoke(true);
        }

        /// <summary>
        /// Re-enables the manual colour box and reports false, undoing the checked handler.
        /// </summary>
        private void _priorityDeterminesContentFontColorCheckBox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            _dashboardContentFontColorTextBox.IsEnabled = true;
            Globals.Settings.Dashboard.IsContentFontColorDeterminedByPriorityChanged?.Invoke(false);
        }

        /// <summary>
        /// Forwards the content colour text unparsed on each edit.
        /// </summary>
        private void _dashboardFontColorTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Globals.Settings.Dashboard.ContentFontColorChanged?.Invoke(_dashboardContentFontColorTextBox.Text);
        }

        /// <summary>
        /// Passes the video recording folder text box and a dialog title to BrowseForDirectory.
        /// </summary>
        private void _videoDirectoryBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            BrowseForDirectory(_recordVideoFolderTextBox, "Video Recording Directory");
        }

        /// <summary>
        /// Forwards the background colour text as typed.
        /// </summary>
        private void _dashboardContentBackgroundColorTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Globals.Settings.Dashboard.ContentBackgroundColorChanged?.Invoke(_dashboardContentBackgroundColorTextBox.Text);
        }

        /// <summary>
        /// Forwards the highlight colour text as typed.
        /// </summary>
        private void _dashboardHighlightColorTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Globals.Settings.Dashboard.HighlightColorChanged?.Invoke(_dashboardHighlightColorTextBox.Text);
        }

        /// <summary>
        /// Forwards the highlight opacity spinner's value, and sends nothing when the spinner is
        /// empty.
        /// </summary>
        private void _dashboardHighlightOpacityPercentageSizeSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_dashboardHighlightOpacityPercentageSpinner.Value.HasValue)
            {
                Globals.Settings.Dashboard.HighlightOpacityPercentageChanged?.Invoke(_dashboardHighlightOpacityPercentageSpinner.Value.Value);
            }
        }

        #endregion Content

        #endregion Dashboard

        #endregion Methods
    }
}
