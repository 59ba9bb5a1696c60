/*
 * Parses the onReceivedRequest section into a visibility rule plus two sets of controls, one to
 * show and one to blink. When a request arrives, both sets are applied unless the rule reports the
 * request as hidden.
 */
using Telranor.eNet.Workflow.Controls.Arrays;
using Telranor.eNet.Workflow.Controls.Expressions;
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Acknowledge
{
    /// <summary>
    /// OnReceivedRequest
    /// </summary>
    public class OnReceivedRequest
    {
        public VisibilityInfo VisibilityInfo { get; set; }
        public AcknowledgeShowControls ShowControls { get; set; }
        public StartBlinkingControls StartBlinkingControls { get; set; }

        /// <summary>
        /// FromJson
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="templateControl"></param>
        /// <returns></returns>
        public static OnReceivedRequest FromJson(JToken parent, TemplateControl templateControl)
        {
            var child = parent?["onReceivedRequest"];
            if (child == null)
            {
                return null;
            }

            return new OnReceivedRequest
            {
                VisibilityInfo = VisibilityInfo.FromJson(child, templateControl, "visibility"),
                ShowControls = AcknowledgeShowControls.FromJson(child, templateControl),
                StartBlinkingControls = StartBlinkingControls.FromJson(child, templateControl)
            };
        }

        /// <summary>
        /// Execute
        /// </summary>
        public void Execute()
        {
            // Only an explicit false from IsVisible stops the run. A missing VisibilityInfo gives
            // null, which is not equal to false, so the controls are still applied.
            if (VisibilityInfo?.IsVisible(false) == false)
            {
                return;
            }

            // Controls are shown before blinking starts; a null set is skipped.
            ShowControls?.Apply();
            StartBlinkingControls?.Apply();
        }
    }
}
