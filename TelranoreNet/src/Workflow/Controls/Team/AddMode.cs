/*
 * Lists the add modes Append, Ask and Replace, valued 0 to 2.
 */
namespace Telranor.eNet.Workflow.Controls.Team
{
    public enum AddMode
    {
        Append, Ask, Replace
    }
}
