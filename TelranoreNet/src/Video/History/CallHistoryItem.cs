/*
 * Plain record of one call: times, direction, both parties, up to three recording paths, and
 * device ids to call back.
 */
using System;
using System.Collections.Generic;

namespace Telranor.eNet.Video.History
{
    public class CallHistoryItem
    {
        /// <summary>
        /// Identifies the record; repository deletion matches on it.
        /// </summary>
        public Guid Guid;
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public CallDirection Direction { get; set;}
        public string LocalCallerName { get; set;}
        public string LocalCallerSipAddress { get; set; }
        public string RemoteCallerName { get; set; }
        public string RemoteCallerSipAddress { get; set; }
        public string LocalVideoFile { get; set; }
        public string RemoteVideoFile { get; set; }
        public string CombinedVideoFile { get; set; }
        public List<int> CallBackDeviceIds { get; set; } = new List<int>();
    }
}
