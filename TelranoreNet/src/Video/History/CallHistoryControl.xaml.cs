/*
 * Shows the logged-in non-parent account's call history in a data grid and lets the user play,
 * export, delete or call back its entries. Call records are stored in a CallHistoryXmlFile
 * repository and mirrored into a CallHistoryViewModel that is the control's DataContext, so every
 * add or delete updates both. AuthService login and logout events fill and clear the view model.
 * The constructor trims the stored history down to a fixed size. Playback and export use the
 * recording paths on CallHistoryItemViewModel rows, and call-back passes the stored device ids to
 * the IVideoService.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;
using Telranor.eNet.Video.Services;
using Telranor.eNet.Video.Settings;
using Telranor.eNet.Windows;

namespace Telranor.eNet.Video.History
{
    public partial class CallHistoryControl : UserControl
    {
        readonly AuthService _authService;
        readonly IVideoService _videoService;
        readonly CallHistoryViewModel _callHistoryViewModel;
        readonly ICallHistoryRepository _callHistoryRepository;
        /// <summary>
        /// Upper bound on stored calls. It is applied once, at construction, to all stored calls
        /// rather than per account.
        /// </summary>
        const int MAX_NUMBER_OF_ITEMS_TO_KEEP = 50;
        /// <summary>
        /// Kept so that another delete click brings the open prompt to the front instead of opening
        /// a second one. It is replaced only after the previous prompt has closed.
        /// </summary>
        PromptWindow _deleteCallPrompt = null;
        PromptWindow _selectItemToCallBackPrompt = null;

        public CallHistoryControl(AuthService authService, IVideoService videoService)
        {
            InitializeComponent();

            _authService = authService;
            _videoService = videoService;
            // The grid is filled only by these handlers, never by the constructor itself.
            _authService.AccountLoggedIn += OnAccountLoggedIn;
            _authService.AccountLoggedOut += OnAccountLoggedOut;

            _callHistoryViewModel = new CallHistoryViewModel();
            DataContext = _callHistoryViewModel;

            _callHistoryRepository = new CallHistoryXmlFile();

            // Runs before any login, so trimming sees every stored call unfiltered.
            RemoveExtraCallItems(MAX_NUMBER_OF_ITEMS_TO_KEEP);
        }

        void OnAccountLoggedIn(Account account)
        {
            // Parent-type logins leave the displayed list as it is.
            if (account.Device.LoginType == LoginType.Parent)
                return;

            // The filter name comes from the auth service's current account, not from the event's
            // account argument.
            LoadCalls(_authService.LoggedInStandardOrParentAccount.Device.Name);
        }

        void OnAccountLoggedOut(Account account)
        {
            if (account.Device.LoginType == LoginType.Parent)
                return;

            // Clears only the displayed list; stored records and recordings stay on disk.
            _callHistoryViewModel.DeleteAllCalls();
        }

        void LoadCalls(string loggedInUserSipAddressOrDeviceName)
        {
            // Clearing first keeps one account's calls from piling onto another's after a second
            // login.
            _callHistoryViewModel.DeleteAllCalls();
            foreach (CallHistoryItem item in _callHistoryRepository.GetCalls(loggedInUserSipAddressOrDeviceName))
            {
                _callHistoryViewModel.AddCall(item);
            }
        }

        /// <summary>
        /// Deletes the earliest stored calls so that at most maxNumberOfItemsToKeep remain.
        /// GetCalls returns calls in file order, and the repository appends new calls at the end,
        /// so low indexes are the oldest additions. With 60 calls and a limit of 50, the loop
        /// starts at index 9 and collects indexes 9 down to 0, which is ten calls. With 50 or fewer
        /// calls it starts below zero and collects none. Each DeleteCall also deletes that call's
        /// recording files and rewrites the file.
        /// </summary>
        void RemoveExtraCallItems(int maxNumberOfItemsToKeep)
        {
            List<CallHistoryItem> calls = _callHistoryRepository.GetCalls();
            List<CallHistoryItem> extraCallsToRemove = new List<CallHistoryItem>();

            for (int i = calls.Count - 1 - maxNumberOfItemsToKeep; i >= 0; i--)
            {
                extraCallsToRemove.Add(calls[i]);
            }

            foreach (CallHistoryItem extraCall in extraCallsToRemove)
            {
                _callHistoryRepository.DeleteCall(extraCall);
                calls.Remove(extraCall);
            }
        }

        /// <summary>
        /// Persists the call first (the repository saves the file at once), then appends it to the
        /// displayed list.
        /// </summary>
        public void AddCallHistoryItem(CallHistoryItem call)
        {
            _callHistoryRepository.AddCall(call);
            _callHistoryViewModel.AddCall(call);
        }

        void _deleteItemButton_Click(object sender, RoutedEventArgs e)
        {
            ShowDeleteCallPrompt();
        }

        bool ShowDeleteCallPrompt()
        {
            // A prompt that is still open is only activated, so repeated clicks never stack
            // windows.
            if ((_deleteCallPrompt == null) || _deleteCallPrompt.IsClosed)
            {
                int count = _callDataGrid.SelectedItems.Count;
                _deleteCallPrompt = new PromptWindow();
                _deleteCallPrompt.Owner = Window.GetWindow(this);
                _deleteCallPrompt.Title = "Delete Call";
                // With a selection, the prompt asks Yes/No and wires the Yes handler. For example,
                // three selected rows give the title "Delete Calls" and text ending in "calls?".
                // With no selection it is just an OK notice.
                if (count > 0)
                {
                    _deleteCallPrompt.Image = @"/Resources/Buttons/HighResImages/delete_gray_64x64.png";
                    _deleteCallPrompt.Title += count > 1 ? "s" : "";
                    _deleteCallPrompt.Text = "Are you sure you want to delete selected call";
                    _deleteCallPrompt.Text += count > 1 ? "s?" : "?";
                    _deleteCallPrompt.ShowYesButton = true;
                    _deleteCallPrompt.ShowNoButton = true;
                    _deleteCallPrompt.YesButtonClicked += new EventHandler(_deleteCallPrompt_YesButtonClicked);
                }
                else
                {
                    _deleteCallPrompt.Text = "No call selected.";
                    _deleteCallPrompt.ShowOkButton = true;
                }
                // Show is modeless, so the grid stays usable and its selection can change before
                // Yes is clicked.
                _deleteCallPrompt.Show();
            }
            else
            {
                _deleteCallPrompt.Activate();
            }
            return true;
        }

        /// <summary>
        /// Deletes whatever is selected when Yes is clicked, not what was selected when the prompt
        /// opened.
        /// </summary>
        void _deleteCallPrompt_YesButtonClicked(object sender, EventArgs e)
        {
            // Remove all selected calls
            List<CallHistoryItemViewModel> selectedCalls = new List<CallHistoryItemViewModel>();
            // The selection is copied first so the delete loop does not enumerate SelectedItems
            // while the deletions change it.
            foreach (CallHistoryItemViewModel call in _callDataGrid.SelectedItems)
            {
                selectedCalls.Add(call);
            }
            foreach (CallHistoryItemViewModel call in selectedCalls)
            {
                // The repository deletes the call's recording files and rewrites the file before
                // the row leaves the grid.
                _callHistoryRepository.DeleteCall(call.CallHistoryItem);
                _callHistoryViewModel.DeleteCall(call);
            }
        }

        void _callDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            string columnName;
            // The header text of the double-clicked column decides which recording plays.
            CallHistoryItemViewModel call = GetDoubleClickedCall((DependencyObject)e.OriginalSource, out columnName);
            if (call != null)
            {
                VideoRecordingType recordingType = ColumnNameToRecordingType(columnName);
                // A double-click outside the three video columns plays the default recording.
                if (recordingType == VideoRecordingType.None)
                {
                    PlayDefaultVideo(call);
                }
                else
                {
                    PlayVideoClip(call, recordingType);
                }
            }
        }

        void _playVideoButton_Click(object sender, RoutedEventArgs e)
        {
            CallHistoryItemViewModel call = _callDataGrid.SelectedItem as CallHistoryItemViewModel;
            PlayDefaultVideo(call);
        }

        /// <summary>
        /// Preference order is remote, then combined (Cloud), then local. A null call, or one with
        /// no recording, does nothing.
        /// </summary>
        void PlayDefaultVideo(CallHistoryItemViewModel call)
        {
            if (call != null)
            {
                if (call.HasRemoteVideo)
                {
                    PlayVideoClip(call, VideoRecordingType.Remote);
                    return;
                }
                else if (call.HasCombinedVideo)
                {
                    PlayVideoClip(call, VideoRecordingType.Cloud);
                    return;
                }
                else if (call.HasLocalVideo)
                {
                    PlayVideoClip(call, VideoRecordingType.Local);
                    return;
                }
            }
        }

        /// <summary>
        /// Opens the recording file with Process.Start. Only the requested kind plays:
        /// double-clicking the local column of a call that has no local recording opens nothing and
        /// does not fall back to another kind.
        /// </summary>
        void PlayVideoClip(CallHistoryItemViewModel call, VideoRecordingType recordingType)
        {
            if ((recordingType == VideoRecordingType.Local) && call.HasLocalVideo)
            {
                System.Diagnostics.Process.Start(call.LocalVideoFile);
                return;
            }
            else if ((recordingType == VideoRecordingType.Remote) && call.HasRemoteVideo)
            {
                System.Diagnostics.Process.Start(call.RemoteVideoFile);
                return;
            }
            else if ((recordingType == VideoRecordingType.Cloud) && call.HasCombinedVideo)
            {
                System.Diagnostics.Process.Start(call.CombinedVideoFile);
                return;
            }
        }

        /// <summary>
        /// Compares against the current Header text of the three video columns, so the mapping
        /// follows any header rename; every other column gives None.
        /// </summary>
        VideoRecordingType ColumnNameToRecordingType(string columnName)
        {
            if (columnName == _localVideoColumn.Header.ToString())
                return VideoRecordingType.Local;
            else if (columnName == _remoteVideoColumn.Header.ToString())
                return VideoRecordingType.Remote;
            else if (columnName == _combinedVideoColumn.Header.ToString())
                return VideoRecordingType.Cloud;

            return VideoRecordingType.None;
        }

        /// <summary>
        /// Climbs the visual tree from the clicked element until it reaches a row, a column header
        /// or the grid itself, remembering the header of the cell it passes on the way. Only a row
        /// yields a call, so double-clicks on headers or empty grid space return null. columnName
        /// stays empty when no cell was passed.
        /// </summary>
        CallHistoryItemViewModel GetDoubleClickedCall(DependencyObject source, out string columnName)
        {
            columnName = "";
            while (source != null &&
                !(source is DataGridRow) &&
                !(source is DataGridColumnHeader) &&
                !(source is DataGrid))
            {
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);
                if (source is DataGridCell)
                {
                    DataGridCell cell = source as DataGridCell;
                    columnName = cell.Column.Header.ToString();
                }
            }
            if (source != null && source is DataGridRow)
            {
                DataGridRow row = source as DataGridRow;
                if (row.Item is CallHistoryItemViewModel)
                    return row.Item as CallHistoryItemViewModel;
            }

            return null;
        }

        /// <summary>
        /// Runs before the grid's own sort. For an unsorted non-text column it marks the column
        /// Ascending, and the default sort reverses a column already marked Ascending. As a result,
        /// the first header click on such a column sorts it descending, while text columns still
        /// start ascending.
        /// </summary>
        void _callDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            if (!e.Column.SortDirection.HasValue)
            {
                if (!(e.Column is DataGridTextColumn))
                {
                    e.Column.SortDirection = System.ComponentModel.ListSortDirection.Ascending;
                }
            }
        }

        void _callDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Copies every recording of every selected call into one chosen folder, keeping each
        /// file's name and overwriting any file of that name already there.
        /// </summary>
        void _exportVideoButton_Click(object sender, RoutedEventArgs e)
        {
            if (_callDataGrid.SelectedItems.Count > 0)
            {
                using (System.Windows.Forms.FolderBrowserDialog folderBrowser = new System.Windows.Forms.FolderBrowserDialog())
                {
                    folderBrowser.Description = "Select destination directory:";
                    folderBrowser.ShowNewFolderButton = true;
                    folderBrowser.RootFolder = Environment.SpecialFolder.MyComputer;

                    // Cancelling the dialog copies nothing.
                    if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        foreach (CallHistoryItemViewModel item in _callDataGrid.SelectedItems)
                        {
                            // Copy all recordings
                            if (item.HasLocalVideo)
                            {
                                SaveCopy(item.LocalVideoFile, System.IO.Path.Combine(folderBrowser.SelectedPath, System.IO.Path.GetFileName(item.LocalVideoFile)));
                            }
                            if (item.HasRemoteVideo)
                            {
                                SaveCopy(item.RemoteVideoFile, System.IO.Path.Combine(folderBrowser.SelectedPath, System.IO.Path.GetFileName(item.RemoteVideoFile)));
                            }
                            if (item.HasCombinedVideo)
                            {
                                SaveCopy(item.CombinedVideoFile, System.IO.Path.Combine(folderBrowser.SelectedPath, System.IO.Path.GetFileName(item.CombinedVideoFile)));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any error from a single copy is swallowed, so a missing or locked file neither stops the
        /// export nor gets reported.
        /// </summary>
        void SaveCopy(string source, string target)
        {
            try
            {
                System.IO.File.Copy(source, target, true);
            }
            catch { }
        }

        void _videoCallButton_Click(object sender, RoutedEventArgs e)
        {
            CallSelectedDevice(false);
        }

        void _audioCallButton_Click(object sender, RoutedEventArgs e)
        {
            CallSelectedDevice(true);
        }

        /// <summary>
        /// Uses only the first entry of SelectedItems and passes all of its call-back device ids in
        /// one Dial call. An entry with no ids does nothing.
        /// </summary>
        void CallSelectedDevice(bool isAudioCall)
        {
            CallHistoryItem selectedItem = GetSelectedItem();
            if (selectedItem == null)
                return;

            if (selectedItem.CallBackDeviceIds.Count > 0)
            {
                _videoService.Dial(selectedItem.CallBackDeviceIds, isAudioCall, null);
            }

        }

        CallHistoryItem GetSelectedItem()
        {
            if (_callDataGrid.SelectedItems.Count == 0)
            {
                ShowSelectItemToCallBackPrompt();
                return null;
            }

            // SelectedItems[0] is the first entry of the selection collection, not necessarily the
            // topmost row. An entry that is not a CallHistoryItemViewModel gives null.
            return (_callDataGrid.SelectedItems[0] as CallHistoryItemViewModel)?.CallHistoryItem;
        }

        /// <summary>
        /// Raise a prompt informing the user to select an item to be called back.
        /// </summary>
        void ShowSelectItemToCallBackPrompt()
        {
            // Same reuse rule as the delete prompt: a prompt that is still open is only activated.
            if ((_selectItemToCallBackPrompt == null) || _selectItemToCallBackPrompt.IsClosed)
            {
                _selectItemToCallBackPrompt = new PromptWindow();
                _selectItemToCallBackPrompt.Owner = Window.GetWindow(this);
                _selectItemToCallBackPrompt.Title = "Call Back";
                _selectItemToCallBackPrompt.Image = @"/Resources/Buttons/HighResImages/call_gray_64x64.png";
                _selectItemToCallBackPrompt.Text = "Select an item to call";
                _selectItemToCallBackPrompt.ShowOkButton = true;
                _selectItemToCallBackPrompt.Show();
            }
            else
            {
                _selectItemToCallBackPrompt.Activate();
            }
        }
    }
}
