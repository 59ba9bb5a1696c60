/*
 * Plain data holder for one tracked message: its message and transaction ids, subject, tracked and
 * destination devices, priority, creation time, trip guid, and whether tracking is on.
 */
using System;

namespace Telranor.eNet.Messenger
{
	//======================================================
	public class MessageTrackingInfo
	{
		public int MessageId { get; set; }
		public int TransactionId { get; set; }
		public bool IsTracking { get; set; }
        public string MessageSubject { get; set; }
        public int TrackedDeviceId { get; set; }
        public string TrackedDeviceDisplayName { get; set; }
        public int DestinationDeviceId { get; set; }
        public int Priority { get; set; }
        public DateTime CreatedTime { get; set; }
		public string TripGuid { get; set; }
	}
}
