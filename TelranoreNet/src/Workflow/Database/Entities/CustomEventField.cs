using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Telranor.eNet.Workflow.Database.Entities
{
    /// <summary>
    /// A named field of a custom event, holding one or more values. CustomEvent.AddTimeStampField
    /// creates fields named TIMESTAMP_FIELD_NAME.
    /// </summary>
    public class CustomEventField
    {
        /// <summary>
        /// Special field name used when NED adds a Time Stamp. Set this on all DataLink events 'Add' or 'Set' events that are needed to update the InfoBanner clock!
        /// </summary>
        public const string TIMESTAMP_FIELD_NAME = "TimeStamp";

        public int Id { get; set; }

        public int CustomEventId { get; set; }

        public string FieldName { get; set; }

        // Navigation properties
        [ForeignKey("CustomEventId")]
        public CustomEvent CustomEvent { get; set; }

        [InverseProperty(nameof(CustomEventFieldValue.Field))]
        public List<CustomEventFieldValue> FieldValues { get; set; } = new List<CustomEventFieldValue>();
    }
}
