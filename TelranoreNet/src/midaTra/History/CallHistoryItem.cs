/*
 * Defines the stored call record, a read-only display wrapper for it, and the collection the
 * history table shows. CallHistoryItem holds the times, direction, parties and video file paths
 * that are saved and loaded. CallHistoryItemViewModel formats time and duration and checks on
 * every read whether each video file exists on disk. CallHistoryViewModel wraps each added record
 * in a new view model and keeps its default view sorted newest first by start time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Telranor.eNet.midaTra.History
{
    public class CallHistoryItem
    {
        /// <summary>
        /// Public field, unlike the other members, which are auto-properties.
        /// </summary>
        public Guid Guid;
        public DateTime StartTime {get;set;}
        public DateTime EndTime {get;set;}                
        public CallDirection Direction {get;set;}
        public string LocalCallerName { get; set; }
        public string LocalCallerSipAddress { get; set; }
        public string RemoteCallerName { get; set; }
        public string RemoteCallerSipAddress { get; set; }
        public string LocalVideoFile { get; set; }
        public string RemoteVideoFile { get; set; }
        public string CombinedVideoFile { get; set; }

        public CallHistoryItem()
        {
            
        }
    }           

    internal class CallHistoryItemViewModel
    {
        public string Time
        {
            get
            {
                return GetStartTime();
            }
        }

        /// <summary>
        /// The raw start time that CallHistoryViewModel sorts on; Time is text and would not sort
        /// by date.
        /// </summary>
        public DateTime SortTime
        {
            get
            {
                return _callHistoryItem.StartTime;
            }
        }

        public CallDirection Direction
        {
            get
            {
                return _callHistoryItem.Direction;
            }
        }

        public bool IsIncoming
        {
            get { return _callHistoryItem.Direction == CallDirection.Incoming; }
        }

        public bool IsOutgoing
        {
            get { return _callHistoryItem.Direction == CallDirection.Outgoing; }
        }

        public string ToFrom
        {
            get { return _callHistoryItem.RemoteCallerName; }
        }

        public string Duration
        {
            get 
            {
                return GetDuration();                
            }
        }

        public string LocalVideoFile
        {
            get { return _callHistoryItem.LocalVideoFile; }
        }

        public string RemoteVideoFile
        {
            get { return _callHistoryItem.RemoteVideoFile; }
        }

        public string CombinedVideoFile
        {
            get { return _callHistoryItem.CombinedVideoFile; }
        }

        public bool HasLocalVideo
        {
            // Checked on disk on every read, so a deleted file shows as absent. File.Exists
            // returns false for a null or empty path.
            get { return File.Exists(LocalVideoFile); }
        }

        public bool HasRemoteVideo
        {
            get { return File.Exists(RemoteVideoFile); }
        }

        public bool HasCombinedVideo
        {
            get { return File.Exists(CombinedVideoFile); }
        }

        public CallHistoryItem CallHistoryItem { get { return _callHistoryItem; } }

        CallHistoryItem _callHistoryItem;
        public CallHistoryItemViewModel(CallHistoryItem callModel)
        {
            _callHistoryItem = callModel;
        }

        private string GetStartTime()
        {
            // Abbreviated weekday, then month/day/year without leading zeros, then 24-hour time.
            return _callHistoryItem.StartTime.ToString("ddd M/d/yyyy H:mm");
        }

        private string GetDuration()
        {
            // hh is the hours part of the TimeSpan, so whole days are dropped; a 25 h 30 min call
            // shows as 01:30:00.
            return (_callHistoryItem.EndTime - _callHistoryItem.StartTime).ToString(@"hh\:mm\:ss");
        }
    }

    internal class CallHistoryViewModel
    {
        public System.Collections.ObjectModel.ObservableCollection<CallHistoryItemViewModel> Calls
        {
            get { return _calls; }
        }

        System.Collections.ObjectModel.ObservableCollection<CallHistoryItemViewModel> _calls = new System.Collections.ObjectModel.ObservableCollection<CallHistoryItemViewModel>();
        
        public CallHistoryViewModel()
        {
            // The sort is set on the default view that data-bound controls show, not on the
            // collection itself.
            var view = CollectionViewSource.GetDefaultView(Calls);
            view.SortDescriptions.Clear();
            // Sorts on the SortTime property by name, so renaming that property stops the sort
            // from working.
            view.SortDescriptions.Add(new SortDescription("SortTime", ListSortDirection.Descending));
        }

        public void AddCall(CallHistoryItem call)
        {
            // Each call gets a new wrapper, so callers cannot compare a later wrapper to an
            // earlier one.
            var item = new CallHistoryItemViewModel(call);
            _calls.Add(item);
        }

        public void DeleteCall(CallHistoryItemViewModel call)
        {
            // No Equals override is defined, so Remove matches by reference and needs the same
            // wrapper instance that is in Calls.
            _calls.Remove(call);
        }

        public void DeleteAllCalls()
        {
            _calls.Clear();
        }
    }
}
