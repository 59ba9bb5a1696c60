/*
 * Replays a stored button click on a template: ApplyTo finds the button control named by
 * ButtonName and, only for a Click subtype, runs its click action.
 */
using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Enums;
using System.ComponentModel.DataAnnotations.Schema;

namespace Telranor.eNet.Workflow.Database.Entities
{
    [Table("ButtonEvents")]
    public class ButtonEvent : CaseEvent
    {
        public string ButtonName { get; set; }

        /// <summary>
        /// @field need not be persisted, because the button name should uniquely identify the button control
        /// </summary>
        public string ButtonText { get; set; }

        public ButtonEvent()
        {
            TypeId = EventTypeId.Button;
        }

        public override void ApplyTo(TemplateControl templateControl)
        {
            if (templateControl.GetControl(ButtonName, ControlType.Undefined) is ButtonControl buttonControl)
            {
                if (SubTypeId == EventSubTypeId.Click)
                {
                    // A click action flagged ApplyToAll runs on every device that replays the
                    // event; otherwise, or when OnClick is null, it runs only if the logged-in
                    // standard or parent account's device created the event.
                    if (buttonControl.OnClick?.ApplyToAll ?? false)
                    {
                        buttonControl.ApplyOnClick();
                    }
                    else if (CreatedByDeviceId == (templateControl?.AuthService?.LoggedInStandardOrParentAccount?.Device?.Id))
                    {
                        buttonControl.ApplyOnClick();
                    }
                }
            }
        }
    }
}
