/*
 * Shows the call history table for the logged-in non-parent account and keeps it in step with an
 * XML-backed repository. The constructor trims the stored history to the newest 50 entries. Logins
 * reload the table and logouts clear it. Added and deleted calls go to both the repository and the
 * view model. Double-clicking a row, or pressing the play button, opens that call's recorded
 * video. A double-click on a video column picks that recording type. Export copies every existing
 * recording of the selected calls into a chosen folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.ComponentModel;

using Telranor.eNet.Authorization;
using Telranor.Utilities;

namespace Telranor.eNet.midaTra.History
{
    public partial class CallHistoryControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Supplies login and logout events and the account whose calls are shown.
        /// </summary>
        private readonly Telranor.eNet.Authorization.AuthService _authService;

        private CallHistoryViewModel _callHistoryViewModel;
        private ICallHistoryRepository _callHistoryRepository;
        
        /// <summary>
        /// Upper bound on stored calls, applied once when the control is built.
        /// </summary>
        const int MAX_NUMBER_OF_ITEMS_TO_KEEP = 50;

        /// <summary>
        /// Kept so a second delete click brings the open prompt to the front instead of opening
        /// another one.
        /// </summary>
        private Telranor.eNet.Windows.PromptWindow _deleteCallPrompt;
                
        public CallHistoryControl(Telranor.eNet.Authorization.AuthService authService)
        {
            InitializeComponent();

            _authService = authService;
            _authService.AccountLoggedIn += OnAccountLoggedIn;
            _authService.AccountLoggedOut += OnAccountLoggedOut;

            _callHistoryViewModel = new CallHistoryViewModel();
            DataContext = _callHistoryViewModel;

            _callHistoryRepository = new CallHistoryXmlFile();

            RemoveExtraCallItems(MAX_NUMBER_OF_ITEMS_TO_KEEP);
        }

        void OnAccountLoggedIn(Account account)
        {
            // Parent logins are skipped, so they neither reload nor clear the table.
            if(account.Device.LoginType == Telranor.eNet.Messenger.LoginType.Parent)
            {
                return;
            }

            // The device name is read from the service's LoggedInStandardOrParentAccount, not from
            // the account passed to this handler.
            LoadCalls(_authService.LoggedInStandardOrParentAccount.Device.Name);
        }

        void OnAccountLoggedOut(Account account)
        {
            if(account.Device.LoginType == Telranor.eNet.Messenger.LoginType.Parent)
            {
                return;
            }

            _callHistoryViewModel.DeleteAllCalls();
        }

        void LoadCalls(string loggedInUserSipAddressOrDeviceName)
        {
            // Clearing first means repeated logins never show the same call twice.
            _callHistoryViewModel.DeleteAllCalls();
            foreach(CallHistoryItem item in _callHistoryRepository.GetCalls(loggedInUserSipAddressOrDeviceName))
            {
                _callHistoryViewModel.AddCall(item);
            }
        }

        void RemoveExtraCallItems(int maxNumberOfItemsToKeep)
        {
            var callHistoryItems = _callHistoryRepository.GetCalls("");
            var itemsToRemove = new List<CallHistoryItem>();
            // Removes from index 0 up to Count - 1 - max. Example: 60 calls and max 50 give
            // indices 9 down to 0, so 10 calls are removed and the last 50 in list order remain.
            // With 50 or fewer calls the start index is negative and nothing is removed.
            for(int i = callHistoryItems.Count - 1 - maxNumberOfItemsToKeep; i >= 0; --i)
            {
                itemsToRemove.Add(callHistoryItems[i]);
            }
            foreach(var item in itemsToRemove)
            {
                _callHistoryRepository.DeleteCall(item);
                callHistoryItems.Remove(item);
            }
        }

        public void AddCallHistoryItem(CallHistoryItem call)
        {
            // Saved to the repository first, then shown in the table, so the table only shows
            // calls that were passed to the repository.
            _callHistoryRepository.AddCall(call);
            _callHistoryViewModel.AddCall(call);
        }

        private void _deleteItemButton_Click(object sender, RoutedEventArgs e)
        {
            ShowDeleteCallPrompt();
        }

        private bool ShowDeleteCallPrompt()
        {
            if(_deleteCallPrompt == null || _deleteCallPrompt.IsClosed)
            {
                // The count is taken when the prompt opens; changing the selection later does not
                // change the prompt's text.
                int numberOfSelectedCalls = _callDataGrid.SelectedItems.Count;

                _deleteCallPrompt = new Windows.PromptWindow();
                _deleteCallPrompt.Owner = Window.GetWindow(this);
                _deleteCallPrompt.Title = "Delete Call";
                if(numberOfSelectedCalls > 0)
                {
                    _deleteCallPrompt.Image = "/Resources/Buttons/HighResImages/delete_gray_64x64.png";
                    // Example: three selected calls give the title "Delete Calls" and text ending
                    // in "calls?"; one gives "Delete Call" and "call?".
                    _deleteCallPrompt.Title += numberOfSelectedCalls > 1 ? "s" : "";
                    _deleteCallPrompt.Text = "Are you sure you want to delete selected call";
                    _deleteCallPrompt.Text += numberOfSelectedCalls > 1 ? "s?" : "?";
                    _deleteCallPrompt.ShowYesButton = true;
                    _deleteCallPrompt.ShowNoButton = true;
                    _deleteCallPrompt.YesButtonClicked += _deleteCallPrompt_YesButtonClicked;
                }
                else
                {
                    // With nothing selected the prompt only offers OK and has no delete handler
                    // attached.
                    _deleteCallPrompt.Text = "No call selected.";
                    _deleteCallPrompt.ShowOkButton = true;
                }

                _deleteCallPrompt.Show();
            }
            else
            {
                _deleteCallPrompt.Activate();
            }
            // Returns true in every case.
            return true;
        }

        private void _deleteCallPrompt_YesButtonClicked(object sender, EventArgs e)
        {
            // Copies the selection first, because removing items from the view model changes
            // SelectedItems while it would be enumerated.
            var selectedItems = new List<CallHistoryItemViewModel>();
            foreach(CallHistoryItemViewModel callTableItem in _callDataGrid.SelectedItems)
            {
                selectedItems.Add(callTableItem);
            }
            foreach(var item in selectedItems)
            {
                // Each call is removed from storage and then from the table, using the wrapped
                // CallHistoryItem for the repository.
                _callHistoryRepository.DeleteCall(item.CallHistoryItem);
                _callHistoryViewModel.DeleteCall(item);
            }
        }

        private void _callDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            string columnName = "";
            // columnName comes back empty when the click was not inside a cell, which maps to
            // VideoRecordingType.None.
            CallHistoryItemViewModel call = GetDoubleClickedCall(e.OriginalSource as DependencyObject, out columnName);
            if(call != null)
            {
                VideoRecordingType recordingType = ColumnNameToRecordingType(columnName);
                // A click outside the three video columns plays the default recording.
                if(recordingType == VideoRecordingType.None)
                {
                    PlayDefaultVideo(call);
                }
                else
                {
                    PlayVideoClip(call, recordingType);
                }
            }
        }
        
        private void _playVideoButton_Click(object sender, RoutedEventArgs e)
        {
            CallHistoryItemViewModel call = _callDataGrid.SelectedItem as CallHistoryItemViewModel;
            // With no selection, the cast yields null and PlayDefaultVideo does nothing.
            PlayDefaultVideo(call);
        }

        private void PlayDefaultVideo(CallHistoryItemViewModel call)
        {
            if(call != null)
            {
                // Order of preference is remote, then combined (played as Cloud), then local; a
                // call with no existing file plays nothing.
                if(call.HasRemoteVideo)
                {
                    PlayVideoClip(call, VideoRecordingType.Remote);
                }
                else if(call.HasCombinedVideo)
                {
                    PlayVideoClip(call, VideoRecordingType.Cloud);
                }
                else if(call.HasLocalVideo)
                {
                    PlayVideoClip(call, VideoRecordingType.Local);
                }
            }
        }

        private void PlayVideoClip(CallHistoryItemViewModel call, VideoRecordingType recordingType)
        {
            // Each branch checks that the file exists, so a missing file for the requested type
            // opens nothing and does not fall back to another type.
            if(recordingType == VideoRecordingType.Local && call.HasLocalVideo)
            {
                // Process.Start receives only the file path and returns right away.
                Process.Start(call.LocalVideoFile);
            }
            else if(recordingType == VideoRecordingType.Remote && call.HasRemoteVideo)
            {
                Process.Start(call.RemoteVideoFile);
            }
            else if(recordingType == VideoRecordingType.Cloud && call.HasCombinedVideo)
            {
                Process.Start(call.CombinedVideoFile);
            }
        }

        private VideoRecordingType ColumnNameToRecordingType(string columnName)
        {
            // Matched on the header text, so renaming a column header also changes which recording
            // a double-click opens.
            if(columnName == _localVideoColumn.Header.ToString())
            {
                return VideoRecordingType.Local;
            }
            else if(columnName == _remoteVideoColumn.Header.ToString())
            {
                return VideoRecordingType.Remote;
            }
            else if(columnName == _combinedVideoColumn.Header.ToString())
            {
                return VideoRecordingType.Cloud;
            }
            return VideoRecordingType.None;
        }

        private CallHistoryItemViewModel GetDoubleClickedCall(DependencyObject source, out string columnName)
        {
            columnName = "";

            // Get the clicked cell, so we know which video recording type's video should be played.
            while(source != null && 
                !(source is DataGridRow) && 
                !(source is DataGridColumnHeader) && 
                !(source is DataGrid) )
            {
                // Walks up the visual tree from the clicked element and stops at a row, a column
                // header or the grid itself.
                source = VisualTreeHelper.GetParent(source);

                if(source is DataGridCell)
                {
                    DataGridCell cell = source as DataGridCell;
                    // Records the nearest enclosing cell's column header on the way up.
                    columnName = cell.Column.Header.ToString();
                }
            }
            
            // A double-click on a column header or empty grid area ends on a non-row element, so
            // it returns null and nothing plays.
            if(source != null && source is DataGridRow)
            {
                DataGridRow row = source as DataGridRow;
                if(row.Item is CallHistoryItemViewModel)
                {
                    return (CallHistoryItemViewModel)row.Item;
                }
            }
            return null;
        }

        private void _callDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // The grid's default sort flips a column that is already Ascending to Descending, so
            // after this line the first click on a non-text column sorts descending. Text columns
            // keep the default first-click ascending.
            if(e.Column.SortDirection == null && !(e.Column is DataGridTextColumn))
            {
                e.Column.SortDirection = ListSortDirection.Ascending;
            }
        }

        private void _callDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void _exportVideoButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing with no selection, and no folder dialog is shown.
            if(_callDataGrid.SelectedItems.Count > 0)
            {
                using(System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog())
                {
                    fbd.Description = "Select destination directory:";
                    fbd.ShowNewFolderButton = true;
                    fbd.RootFolder = Environment.SpecialFolder.MyComputer;
                    if(fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        foreach(CallHistoryItemViewModel call in _callDataGrid.SelectedItems)
                        {
                            if(call.HasLocalVideo)
                            {
                                // Keeps the source file name and overwrites any file of that name
                                // already in the chosen folder.
                                SaveCopy(call.LocalVideoFile, Path.Combine(fbd.SelectedPath, Path.GetFileName(call.LocalVideoFile)));
                            }

                            if(call.HasRemoteVideo)
                            {
                                SaveCopy(call.RemoteVideoFile, Path.Combine(fbd.SelectedPath, Path.GetFileName(call.RemoteVideoFile)));
                            }

                            if(call.HasCombinedVideo)
                            {
                                SaveCopy(call.CombinedVideoFile, Path.Combine(fbd.SelectedPath, Path.GetFileName(call.CombinedVideoFile)));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Any exception from the copy is caught and ignored, so one failed file does not stop the
        /// remaining copies.
        /// </summary>
        private void SaveCopy(string source, string target)
        {
            try
            {
                File.Copy(source, target, true);
            }
            catch
            {
            }
        }
    }
}
