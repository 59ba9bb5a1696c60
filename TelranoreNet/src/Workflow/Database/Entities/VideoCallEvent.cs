using Telranor.eNet.Workflow.Enums;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.Cryptography;

namespace Telranor.eNet.Workflow.Database.Entities
{
    /// <summary>
    /// There is no ApplyTo override, so applying a video call event leaves the form unchanged.
    /// </summary>
    [Table("VideoCallEvents")]
    public class VideoCallEvent : CaseEvent
    {
        public long? MeetingId { get; set; }

        public bool? IsAudioOnly { get; set; }

        [InverseProperty(nameof(VideoCallEventDestination.VideoCallEvent))]
        public List<VideoCallEventDestination> Destinations { get; set; } = new List<VideoCallEventDestination>(); // If blank means everyone on the team

        public VideoCallEvent()
        {
            TypeId = EventTypeId.VideoCall;
        }
    }

    /// <summary>
    /// One row per device the call is sent to. VideoCallEventId links the row to its owning
    /// VideoCallEvent.
    /// </summary>
    public class VideoCallEventDestination
    {
        public int Id { get; set; }

        /// <summary>
        /// Foreign key for the VideoCallEvent
        /// </summary>
        public int VideoCallEventId { get; set; }

        /// <summary>
        /// This is the DeviceId of the Device that receives the video call
        /// </summary>
        public int DeviceId { get; set; }

        // Navigation properties
        [ForeignKey("VideoCallEventId")]
        public VideoCallEvent VideoCallEvent { get; set; }
    }
}
