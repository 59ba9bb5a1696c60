/*
 * A case alert of type IncomingCase that opens its case without any control to scroll to.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Workflow;
using Telranor.eNet.Workflow.Database.Entities;

namespace Telranor.eNet.Alert
{
    public class IncomingCaseAlert : CaseAlert
    {
        public IncomingCaseAlert(AuthService authService, SoundInfo soundInfo, ICaseListControl caseListControl, Case @case)
        : base(authService, soundInfo, caseListControl, @case)
        {
            Type = AlertType.IncomingCase;
        }
    }
}
