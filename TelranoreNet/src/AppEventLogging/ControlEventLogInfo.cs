/*
 * Base for control event log descriptions: GetLogInfo assembles one log line from three virtual
 * hooks (name, type word, extra info) that subclasses override, plus context taken from the
 * control's window. Prompt windows add their text to the window id, and case windows add the case
 * number and server id.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telranor.eNet.Windows;
using Telranor.eNet.Workflow;

namespace Telranor.eNet.AppEventLogging
{
    public abstract class ControlEventLogInfo : IControlEventLogInfo
    {
        protected Control control;
        protected ControlEventType eventType;

        public ControlEventLogInfo(ControlEventType _eventType, Control _control)
        {
            this.control = _control;
            this.eventType = _eventType;
        }

        public string GetLogInfo()
        {
            string info = GetEventInfo();

            string windowId = string.Empty;

            Window window = Window.GetWindow(control);

            if (!string.IsNullOrEmpty(window?.Title))
                windowId = window.Title;

            // A prompt's text follows the title after ": ", or stands alone when the window has no
            // title.
            if (window is PromptWindow promptWindow)
                windowId += ( string.IsNullOrEmpty(windowId)?  promptWindow.Text : ": " + promptWindow.Text );

            if (window is CaseWindow caseWindow)
            {
                info += string.IsNullOrEmpty(info) ? "" : " ";
                info += string.Format("Case #{0}, server id: {1}", caseWindow?.TemplateControl?.Case?.SequenceNumber, caseWindow?.TemplateControl?.Case?.ServerId);
            }

            // For example, "'Save'(btnSave) button Clicked  inside 'Edit' (...) window (extra)".
            // The window part comes from the window's ToString, and the bracketed info is left out
            // when empty.
            return string.Format("{0} {1} {2} ", GetControlName(), GetControlTypeName(), eventType) + string.Format(" inside '{0}' ({1}) window", windowId, window)
                + (string.IsNullOrEmpty(info) ? "": " (" + info + ")");
        }

        public virtual string GetControlName()
        {
            return "'" + control.Name + "'";
        }

        public virtual string GetControlTypeName()
        {
            return string.Empty;
        }

        public virtual string GetEventInfo()
        {
            return string.Empty;
        }
    }
}
