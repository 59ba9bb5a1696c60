/*
 * Builds an acknowledge request from a JSON token. It reads the name and the time to acknowledge,
 * then passes the same token to each of the three handler types. Each handler looks up its own
 * child key and returns null when that key is absent.
 */
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Acknowledge
{
    /// <summary>
    /// AcknowledgeRequest
    /// </summary>
    public class AcknowledgeRequest
    {
        public string Name { get; set; }
        public int TimeToAcknowledge { get; set; }
        public OnReceivedRequest OnReceivedRequest { get; set; }
        public OnOpenedRequest OnOpenedRequest { get; set; }
        public OnNotReceivedAcknowledge OnNotReceivedAcknowledge { get; set; }

        public static AcknowledgeRequest FromJson(JToken token, TemplateControl templateControl)
        {
            // A missing token gives null, not an empty request, so callers must check the result
            // for null.
            if (token == null)
            {
                return null;
            }

            AcknowledgeRequest ret = new AcknowledgeRequest
            {
                Name = token.ParseString("name"),
                TimeToAcknowledge = token.ParseInt("timeToAcknowledge"),
                OnReceivedRequest = OnReceivedRequest.FromJson(token, templateControl),
                OnOpenedRequest = OnOpenedRequest.FromJson(token, templateControl),
                OnNotReceivedAcknowledge = OnNotReceivedAcknowledge.FromJson(token, templateControl)
            };

            return ret;
        }
    }
}
