/*
 * Holds one device's acknowledgement status; a null IsAcknowledged means no status has been set.
 */
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Acknowledge
{
    /// <summary>
    /// AcknowledgeState
    /// </summary>
    public class AcknowledgeState
    {
        public int DeviceId { get; set; }
        public bool? IsAcknowledged { get; set; }
    }
}
