/*
 * Plain settings bag for an acknowledge request: its name, time allowance and two behaviour flags.
 */
namespace Telranor.eNet.Workflow.Acknowledge
{
    public class RequestInfo
    {
        public string Name { get; set; }
        public int TimeToAcknowledge { get; set; }
        public bool AllNeedToAcknowledge { get; set; }
        public bool HasOnNotReceivedAcknowledgeHandler { get; set; }
    }
}
