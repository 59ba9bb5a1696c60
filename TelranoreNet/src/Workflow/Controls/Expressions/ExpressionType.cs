/*
 * Lists the properties an expression drives: visibility, read-only state and required state. The
 * name matches CaseNaming.ExpressionType, so the namespace tells the two apart.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Workflow.Controls.Calls;
using Telranor.eNet.Workflow.Controls.Devices;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Entities;
using System.Windows.Controls;

namespace Telranor.eNet.Workflow.Controls.Expressions
{
    public enum ExpressionType
    {
        Visibility, ReadOnly, Required
    }
}
