/*
 * Persists tracking settings for a case event: an optional destination device, the ETA control
 * name, an ETA refresh interval in seconds and an arrival JSON path, with no ApplyTo override.
 */
using Telranor.eNet.Workflow.Enums;
using System.ComponentModel.DataAnnotations.Schema;

namespace Telranor.eNet.Workflow.Database.Entities
{
    [Table("TrackingEvents")]
    public class TrackingEvent : CaseEvent
    {
        public int? DestinationDeviceId { get; set; }

        public string EtaControlName { get; set; }

        /// <summary>
        /// Specified in seconds.
        /// </summary>
        public int? EtaUpdateInterval { get; set; }

        public string OnArrivedJsonPath { get; set; }

        public TrackingEvent()
        {
            TypeId = EventTypeId.Tracking;
        }
    }
}
