/*
 * Records a case's start, open or close and, when applied, writes the derived status into the
 * template's case and sets the info banner state. Closing also disables each control marked
 * DisableAfterCaseEnds, unless the user is an admin.
 */
using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Enums;
using System.ComponentModel.DataAnnotations.Schema;

namespace Telranor.eNet.Workflow.Database.Entities
{
    [Table("CaseStatusEvents")]
    public class CaseStatusEvent : CaseEvent
    {
        public CaseStatusEvent()
        {
            TypeId = EventTypeId.CaseStatus;
        }

        public override void ApplyTo(TemplateControl templateControl)
        {
            // The status is written for every subtype; any subtype other than Start, Open or Close
            // stores Undefined and leaves the banner unchanged.
            templateControl.Case.StatusId = CaseStatusId;

            if (SubTypeId == EventSubTypeId.Start || SubTypeId == EventSubTypeId.Open)
            {
                templateControl.InfoBanner.SetCaseState(InfoBanner.CaseState.Open);
            }
            else if (SubTypeId == EventSubTypeId.Close)
            {
                templateControl.InfoBanner.SetCaseState(InfoBanner.CaseState.Closed);

                if (!templateControl.IsAdmin()) // We still want admins to be able to edit specific fields if the control has the IsEnableAfterCaseEnds property set to true.
                {
                    foreach (Control control in templateControl.GetControls(false, false))
                    {
                        if (control.DisableAfterCaseEnds)
                        {
                            control.Disable();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Derived from SubTypeId and not stored: a Close event yields Closed, while a Set event or
        /// any other subtype outside Start, Open and Close yields Undefined.
        /// </summary>
        public CaseStatusId CaseStatusId
        {
            get
            {
                switch (SubTypeId)
                {
                    case EventSubTypeId.Start:
                        return CaseStatusId.Started;
                    case EventSubTypeId.Open:
                        return CaseStatusId.Opened;
                    case EventSubTypeId.Close:
                        return CaseStatusId.Closed;
                    default:
                        return CaseStatusId.Undefined;
                }
            }
        }
    }
}
