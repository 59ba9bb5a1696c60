/*
 * Holds one value of a field value event, linked by FieldValueEventId; FieldValue is persisted
 * with IsEncrypted, while the unmapped DecryptedFieldValue is what FieldValueEvent.ApplyTo hands
 * the control.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Telranor.eNet.Workflow.Database.Entities
{
    public class FieldValueEventFieldValue
    {
        public int Id { get; set; }

        public int FieldValueEventId { get; set; }

        public string FieldValue { get; set; }

        public bool IsEncrypted { get; set; }

        [NotMapped]
        public string DecryptedFieldValue { get; set; }

        // Navigation properties
        [ForeignKey("FieldValueEventId")]
        public FieldValueEvent FieldValueEvent { get; set; }
    }
}
