using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Enums;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Telranor.eNet.Workflow.Database.Entities
{
    [Table("AcknowledgeEvents")]
    public class AcknowledgeEvent : CaseEvent
    {
        public string Name { get; set; } // This corresponds to the name of the Workflow Button that was clicked

        [InverseProperty(nameof(AcknowledgeEventDestination.AcknowledgeEvent))]
        public List<AcknowledgeEventDestination> Destinations { get; set; } = new List<AcknowledgeEventDestination>();


        /// <summary>
        /// There is no ApplyTo override, so applying this event leaves the form unchanged.
        /// </summary>
        public AcknowledgeEvent()
        {
            TypeId = EventTypeId.Acknowledge;
        }
    }

    /// <summary>
    /// One row per device the acknowledgement is aimed at. AcknowledgeEventId links the row back to
    /// its owning AcknowledgeEvent.
    /// </summary>
    public class AcknowledgeEventDestination
    {
        public int Id { get; set; }

        public int AcknowledgeEventId { get; set; }

        // This is the DeviceId of the Device that receives the chat message
        public int DeviceId { get; set; }

        // Navigation properties
        [ForeignKey("AcknowledgeEventId")]
        public AcknowledgeEvent AcknowledgeEvent { get; set; }
    }
}
