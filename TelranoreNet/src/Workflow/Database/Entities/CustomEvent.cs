using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Controls.Event;
using Telranor.eNet.Workflow.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Telranor.eNet.Workflow.Database.Entities
{
    [Table("CustomEvents")]
    public class CustomEvent : CaseEvent
    {
        /// <summary>
        /// @field should always be encrypted
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Not persisted; but useful for tracking that this CaseEvent was created by it's device in the first place (and not added with a Workflow action).
        /// </summary>
        [NotMapped]
        public bool WasJustCreatedByLocalUser {get; set;}

        /// <summary>
        /// Should be able to support a variable number of fields
        /// </summary>
        [InverseProperty(nameof(CustomEventField.CustomEvent))]
        public List<CustomEventField> Fields { get; set; } = new List<CustomEventField>();


        public CustomEvent()
        {
            TypeId = EventTypeId.Custom;
        }

        /// <summary>
        /// @field we have to apply all custom events even if they are just 'create' events, because we need this method to execute the controls' Expressions; need the UI layer to set the data sources & widgets to display these controls
        /// </summary>
        /// <param name="templateControl"></param>
        public override void ApplyTo(TemplateControl templateControl)
        {
            // Stored first because IsCreatedByLocalDevice reads it below.
            TemplateControl = templateControl;
            // May be null. Every use of controlModel below is null-conditional.
            var controlModel = this.TemplateControl.GetEventControl();

            if (SubTypeId == EventSubTypeId.Add)
            {
                // A null IsOpened or IsGroupCollapsed is passed as false. The raised event reports
                // whether any controls were added, and reports false when controlModel or the
                // result is null.
                var added = controlModel?.AddEvent(Name, Fields, CreatedByDeviceId, CreatedByChildDeviceId, WasJustCreatedByLocalUser, ObjectId, IsOpened ?? false, IsGroupCollapsed ?? false);
                TemplateControl.RaiseOnAddedOrSetCustomEvent(this, SubTypeId, added?.Controls.Any() ?? false);
                TemplateControl.InfoBanner.SetCaseStateBasedOnCustomEventName(Name);
            }
            else if (SubTypeId == EventSubTypeId.Set)
            {
                var added = controlModel?.SetEvent(Name, Fields, CreatedByDeviceId, CreatedByChildDeviceId, ObjectId, IsOpened ?? false);

                TemplateControl.RaiseOnAddedOrSetCustomEvent(this, SubTypeId, added?.Controls.Any() ?? false);
                TemplateControl.InfoBanner.SetCaseStateBasedOnCustomEventName(Name);
            }
            else if (SubTypeId == EventSubTypeId.Remove)
            {
                // Remove neither raises the added/set event nor updates the banner state.
                controlModel?.DeleteEvent(Name, ObjectId);
            }

            // No need to include the withchild aspect, because parent and child use the same name in Android
            EventControlName = Name;

            // Only remote Add or Set events that are not yet opened mark the control unopened and
            // store the control name on the event.
            if (IsCreatedByLocalDevice() == false)
            {
                if (SubTypeId == EventSubTypeId.Add ||
                    SubTypeId == EventSubTypeId.Set)
                {
                    if (IsOpened != true)
                    {
                        controlModel?.SetIsUnopened(true);
                        TemplateControl.CaseService.SetControlNameToCaseEvent(CaseId, Id, EventControlName);
                    }
                }
            }

            // Runs for every subtype, including Remove, after the form has been changed.
            EvaluateExpression(TemplateControl);
        }

        /// <summary>
        /// Uses the "s" pattern plus "Z", with no conversion, so the caller must pass UTC. A null
        /// time gives just "Z".
        /// </summary>
        public void AddTimeStampField(DateTime? utcTimeStamp)
        {
            var timeStampField = new CustomEventField() { FieldName = CustomEventField.TIMESTAMP_FIELD_NAME };
            timeStampField.FieldValues.Add(new CustomEventFieldValue() { DecryptedFieldValue = $"{utcTimeStamp?.ToString("s")}Z" });
            Fields.Add(timeStampField);
        }

        public override void EvaluateExpression(TemplateControl templateControl)
        {
            templateControl.CheckEvaluateExpressions();
        }
    }
}
