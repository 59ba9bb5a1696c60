/*
 * Wraps one CallHistoryItem for display, turning its start and end times into text and checking on
 * disk whether its video files exist. Every property reads through to the wrapped item when it is
 * asked, so no values are cached and no change notification is raised.
 */
using System;

namespace Telranor.eNet.Video.History
{
    class CallHistoryItemViewModel
    {
        private CallHistoryItem _callHistoryItem;

        public string Time
        {
            get
            {
                return GetStartTime();
            }
        }

        /// <summary>
        /// Exposes the raw start time so that CallHistoryViewModel can sort on a DateTime by name
        /// instead of on the formatted Time string.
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
            get
            {
                return (_callHistoryItem.Direction == CallDirection.Incoming);
            }
        }

        public bool IsOutgoing
        {
            get
            {
                return (_callHistoryItem.Direction == CallDirection.Outgoing);
            }
        }

        public string ToFrom
        {
            get
            {
                return _callHistoryItem.RemoteCallerName;
            }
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
            get
            {
                return _callHistoryItem.LocalVideoFile;
            }
        }

        public string RemoteVideoFile
        {
            get
            {
                return _callHistoryItem.RemoteVideoFile;
            }
        }

        public string CombinedVideoFile
        {
            get
            {
                return _callHistoryItem.CombinedVideoFile;
            }
        }

        /// <summary>
        /// File.Exists is run on each read, so the answer follows the file system at that moment; a
        /// null or empty path gives false.
        /// </summary>
        public bool HasLocalVideo
        {
            get
            {
                return System.IO.File.Exists(LocalVideoFile);
            }
        }

        public bool HasRemoteVideo
        {
            get
            {
                return System.IO.File.Exists(RemoteVideoFile);
            }
        }

        public bool HasCombinedVideo
        {
            get
            {
                return System.IO.File.Exists(CombinedVideoFile);
            }
        }

        public CallHistoryItem CallHistoryItem
        {
            get
            {
                return _callHistoryItem;
            }
        }

        /// <summary>
        /// The item is stored as given, with no null check, so every property getter depends on
        /// callModel being non-null.
        /// </summary>
        public CallHistoryItemViewModel(CallHistoryItem callModel)
        {
            _callHistoryItem = callModel;
        }

        /// <summary>
        /// Gives the abbreviated day name, then the date without leading zeros, then the time on a
        /// 24-hour clock. Day names and the date separator follow the current culture.
        /// </summary>
        private string GetStartTime()
        {
            return _callHistoryItem.StartTime.ToString("ddd M/d/yyyy H:mm");
        }

        /// <summary>
        /// The hh format shows only the hours component of the span, so days are not included. A
        /// call lasting 1 h 5 min 30 s gives "01:05:30".
        /// </summary>
        private string GetDuration()
        {
            TimeSpan duration = _callHistoryItem.EndTime - _callHistoryItem.StartTime;
            return duration.ToString(@"hh\:mm\:ss");
        }
    }
}
