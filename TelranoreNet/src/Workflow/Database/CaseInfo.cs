/*
 * Plain data holder summarising one case: its id, type and creator, attachment and incoming flags,
 * and creation and update times.
 */
using System;

namespace Telranor.eNet.Workflow.Database
{
    internal class CaseInfo
    {
        public int CaseId { get; set; }
        public bool HasAttachments { get; set; }
        public bool IsIncoming { get; set; }
        public string Type { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime UpdatedTime { get; set; }
    }
}
