/*
 * Applies a Set event by storing the new case type on the template's case, refreshing the banner
 * name when no name pattern is configured, then re-evaluating control visibility.
 */
using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Enums;
using System.ComponentModel.DataAnnotations.Schema;

namespace Telranor.eNet.Workflow.Database.Entities
{
    [Table("CaseTypeEvents")]
    public class CaseTypeEvent : CaseEvent
    {
        public string CaseType { get; set; }


        public CaseTypeEvent()
        {
            TypeId = EventTypeId.CaseType;
        }

        public override void ApplyTo(TemplateControl templateControl)
        {
            if (SubTypeId == EventSubTypeId.Set)
            {
                templateControl.Case.Type = CaseType;

                if (string.IsNullOrEmpty(templateControl.Case.NamePattern))
                {
                    templateControl.InfoBanner.UpdateCaseName(null);
                }

                // Runs after the type is stored, so any visibility rule that reads the case type
                // sees the new value.
                templateControl.UpdateControlsVisibility();
            }
        }
    }
}
