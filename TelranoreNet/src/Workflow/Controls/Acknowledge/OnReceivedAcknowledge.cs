/*
 * Parses the onReceivedAcknowledge section into an optional prompt and an optional audio action,
 * and runs both when a device acknowledges. The prompt text is a template whose {FromDisplayName}
 * placeholder is filled for the acknowledging device for one run only.
 */
using Telranor.eNet.Workflow.Controls.Helpers;
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Acknowledge
{
    /// <summary>
    /// OnReceivedAcknowledge
    /// </summary>
    public class OnReceivedAcknowledge
    {
        private readonly TemplateControl _templateControl;

        public ShowPrompt ShowPrompt { get; set; }

        public PlayAudio PlayAudio { get; set; }

        /// <summary>
        /// FromJson
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="templateControl"></param>
        /// <returns></returns>
        public static OnReceivedAcknowledge FromJson(JToken parent, TemplateControl templateControl)
        {
            var child = parent?["onReceivedAcknowledge"];
            if (child == null)
            {
                return null;
            }

            // Either child may be null when its key is absent; Execute checks both before using
            // them.
            OnReceivedAcknowledge ret = new OnReceivedAcknowledge(templateControl)
            {
                ShowPrompt = Telranor.eNet.Workflow.Controls.ShowPrompt.FromJson(child, templateControl),
                PlayAudio = PlayAudio.FromJson(child)
            };

            return ret;
        }

        /// <summary> Constructor </summary>
        public OnReceivedAcknowledge(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="acknowledgingDeviceId"></param>
        public void Execute(int acknowledgingDeviceId)
        {
            // Text is written to the shared ShowPrompt only while it executes, then the template text
            // is restored for later calls.
            if (ShowPrompt != null)
            {
                string templateText = ShowPrompt.Text;
                // The placeholder and the display name that GetDisplayNameByDeviceId returns for
                // the acknowledging device are passed to ParameterHelper.SetParameterValue. The
                // untouched templateText is kept in a local variable so it can be put back.
                ShowPrompt.Text = ParameterHelper.SetParameterValue(templateText, "{FromDisplayName}", _templateControl.GetDisplayNameByDeviceId(acknowledgingDeviceId));

                try
                {
                    ShowPrompt.Execute();
                }
                finally
                {
                    // The restore sits in finally, so the placeholder comes back even if
                    // ShowPrompt.Execute throws. A later acknowledgement therefore never sees an
                    // earlier device's name.
                    ShowPrompt.Text = templateText;
                }
            }

            PlayAudio?.Execute();
        }
    }
}
