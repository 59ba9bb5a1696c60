using System.Windows.Controls;

namespace Telranor.eNet.Workflow.Controls
{
    /// <summary>
    /// A text field of a template: a plain edit box or a case summary.
    /// </summary>
    public interface IEditBoxControl
    {
        string Name { get; }
        TextBox TextBox { get; }
        string GetValue();
        void SetValue(string value);
    }
}
