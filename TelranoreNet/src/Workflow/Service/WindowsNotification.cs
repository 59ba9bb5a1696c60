/*
 * Plain data for a notification about a case; IsSilent defaults to true, so it stays silent unless
 * set false.
 */
namespace Telranor.eNet.Workflow.Service
{
    public class WindowsNotification
    {
        public bool IsSilent { get; set; } = true;
        public int CaseId { get; set; }
        public string TemplateGuid { get; set; }
        public int TemplateRevision { get; set; }
        public string Message { get; set; }
        public string Sound { get; set; }
        public string ControlName { get; set; }
    }
}
