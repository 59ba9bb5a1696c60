/*
 * Names a control and carries its value as text and its control type.
 */
namespace Telranor.eNet.Workflow.Controls
{
    public class ControlValue
    {
        public string ControlName { get; set; }
        public string Value { get; set; }
        public ControlType ControlType { get; set; }
    }
}
