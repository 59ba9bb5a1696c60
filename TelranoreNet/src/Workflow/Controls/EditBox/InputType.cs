/*
 * Enumerates two input kinds, Undefined as 0 and Numeric as 1.
 */
namespace Telranor.eNet.Workflow.Controls.EditBox
{
    public enum InputType
    {
        Undefined = 0,
        Numeric = 1
    }


}
