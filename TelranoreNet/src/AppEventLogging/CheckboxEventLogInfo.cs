/*
 * Builds the checkbox-specific part of a control event log line, labelling the checkbox by its
 * Name and typing it as "checkbox", with no extra event info.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranor.eNet.AppEventLogging
{
    public class CheckboxEventLogInfo : ControlEventLogInfo
    {
        public CheckboxEventLogInfo(ControlEventType _eventType, CheckBox _control) : base(_eventType, _control)
        {

        }

        public override string GetControlName()
        {
            string controlName = string.Empty;

            CheckBox checkbox = control as CheckBox;

            if (checkbox != null)
            {
                // Unlike the button, Content is not read and no name suffix is added. A blank Name
                // falls back to ToolTip, so an unnamed checkbox with tooltip "Help" gives 'Help'.
                string content = checkbox.Name;

                if (string.IsNullOrWhiteSpace(content))
                    content = checkbox.ToolTip as string;

                controlName = "'" + content + "'";
            }

            return controlName;
        }

        public override string GetControlTypeName()
        {
            return "checkbox";
        }

        public override string GetEventInfo()
        {
            return string.Empty;
        }
    }
}
