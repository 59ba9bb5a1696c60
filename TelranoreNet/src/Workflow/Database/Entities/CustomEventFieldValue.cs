/*
 * Holds one value of a custom event field, linked by FieldId; FieldValue is persisted with its
 * IsEncrypted flag, while the unmapped DecryptedFieldValue is what AddTimeStampField fills.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Telranor.eNet.Workflow.Database.Entities
{
    public class CustomEventFieldValue
	{
		public int Id { get; set; }
		public int FieldId { get; set; }

		public string FieldValue { get; set; }

		public bool IsEncrypted { get; set; }

		[NotMapped]
		public string DecryptedFieldValue { get; set; }

		// Navigation properties
		[ForeignKey("FieldId")]
		public CustomEventField Field { get; set; }
	}
}
