/*
 * Builds the button-specific part of a control event log line: the button's label and the type
 * word "button". It adds no extra event info.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranor.eNet.AppEventLogging
{
    public class ButtonEventLogInfo : ControlEventLogInfo
    {
        public ButtonEventLogInfo(ControlEventType _eventType, Button _control) : base(_eventType, _control)
        {

        }

        public override string GetControlName()
        {
            string controlName = string.Empty;

            Button button = control as Button;

            // The label comes from string Content if there is one, else Name, else ToolTip if
            // still blank, so non-string Content such as an image is skipped. For example, Content
            // "Save" with Name "btnSave" gives 'Save'(btnSave).
            if (button != null)
            {
                string content = button.Name;

                if (!string.IsNullOrEmpty(button.Content as string))
                    content = button.Content as string; 

                if (string.IsNullOrWhiteSpace(content))
                    content = button.ToolTip as string;

                controlName = "'" + content + "'" + (string.IsNullOrEmpty(button.Name) ? "" : "("+ button.Name+")");
            }

            return controlName;
        }

        public override string GetControlTypeName()
        {
            return "button";
        }

        public override string GetEventInfo()
        {
            return string.Empty;
        }
    }
}
