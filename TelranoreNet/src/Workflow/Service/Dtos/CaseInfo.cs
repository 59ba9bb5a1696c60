/*
 * Plain summary of a case: its id, template reference, status text and event count.
 */
namespace Telranor.eNet.Workflow.Service.Dtos
{
    public class CaseInfo
    {
        public int CaseId { get; set; }
        public string TemplateGuid { get; set; }
        public int TemplateRevision { get; set; }
        public string Status { get; set; }
        public int EventCount { get; set; }
    }
}
