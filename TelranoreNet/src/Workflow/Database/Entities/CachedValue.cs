/*
 * Stores one named string value per row, tied to a case through the CaseId foreign key.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Telranor.eNet.Workflow.Database.Entities
{
	public class CachedValue
	{
		public int Id { get; set; }
		public int CaseId { get; set; } 
		public string Name { get; set; }
		public string Value { get; set; }

		// Navigation properties
		[ForeignKey("CaseId")]
		public Case Case { get; set; }
	}
}
