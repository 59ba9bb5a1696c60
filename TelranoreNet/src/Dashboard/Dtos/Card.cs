/*
 * One dashboard card's data. CaseOrMessageId prefers CaseId and falls back to MessageId, and
 * DynamicProperties holds the values columns bind to by name.
 */
using System;
using System.Collections.Generic;
using Telranor.eNet.Workflow.Database.Entities;

namespace Telranor.eNet.Dashboard.Dtos
{
	public class Card
	{
		public int? CaseOrMessageId => CaseId ?? MessageId;
		public int? CaseId { get; set; }
		public int? MessageId { get; set; }

		public DateTime CreatedTime { get; set; }
		public Priority Priority { get; set; }
		public string EtaText { get; set; }

		public Dictionary<string, object> DynamicProperties = new Dictionary<string, object>();
	}
}
