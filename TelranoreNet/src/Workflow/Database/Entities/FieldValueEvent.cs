/*
 * Applies a stored field-value event to a template: it finds the control named by FieldName, sets
 * its values on a Set event, marks the control unopened for unopened events from other devices,
 * and re-runs the template's expressions. Case summary controls that are not evaluated on demand
 * skip both the value update and the expression pass, though the unopened marking still applies to
 * them.
 */
using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Controls.CaseSummary;
using Telranor.eNet.Workflow.Enums;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Telranor.eNet.Workflow.Database.Entities
{
    [Table("FieldValueEvents")]
    public class FieldValueEvent : CaseEvent
    {
        /// <summary>
        /// The name without EventFilters (Typically for EventFilters, they are prepended to the FieldName, ex. EventType:FieldName)
        /// </summary>
        public string FieldName { get; set; }

        [InverseProperty(nameof(FieldValueEventFieldValue.FieldValueEvent))]
        public List<FieldValueEventFieldValue> FieldValues { get; set; } = new List<FieldValueEventFieldValue>();

        public FieldValueEvent()
        {
            TypeId = EventTypeId.FieldValue;
        }

        public override void ApplyTo(TemplateControl templateControl)
        {
            TemplateControl = templateControl;
            var control = templateControl.GetControl(FieldName, ControlType.Undefined);
            // Returns early, leaving EventControlName unset, when no control matches or when the
            // matched control is this event's own group and the group is collapsed.
            if (control == null || (control.Name == GroupName && IsGroupCollapsed == true))
            {
                return; // The collapsed state of a child event group/control will override any FieldName-based updates
            }

            // True only for a CaseSummaryControl whose EvaluateOnDemand is false; any other
            // control, including a case summary evaluated on demand, takes the normal path.
            var isInLazyCaseSummary = control is CaseSummaryControl csContainer && !csContainer.EvaluateOnDemand;
            if (isInLazyCaseSummary == false)
            {
                var values = new List<string>();
                // Values keep the order of FieldValues; an Add event builds this list but never
                // passes it to the control.
                this.FieldValues.ForEach(fv => values.Add(fv.DecryptedFieldValue));
                if (SubTypeId == EventSubTypeId.Set)
                {
                    control.SetValues(values);
                }
            }

            // No need to include the withchild aspect, because parent and child use the same name
            EventControlName = FieldName;

            if (IsCreatedByLocalDevice() == false)
            {
                if (SubTypeId == EventSubTypeId.Add ||
                    SubTypeId == EventSubTypeId.Set)
                {
                    if (IsOpened != true)
                    {
                        control.SetIsUnopened(true);
                        TemplateControl.CaseService.SetControlNameToCaseEvent(CaseId, Id, EventControlName);
                    }
                }
            }

            if (isInLazyCaseSummary == false)
            {
                EvaluateExpression(TemplateControl);
            }
        }

        public override void EvaluateExpression(TemplateControl templateControl)
        {
            templateControl.CheckEvaluateExpressions();
        }
    }
}
