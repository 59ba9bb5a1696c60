using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Expressions
{
    /// <summary>
    /// Whether a field may be edited; read from the field's "readOnly" object, whose outcomes
    /// ("isVisible") mean read-only.
    /// </summary>
    public class ReadOnlyInfo : ExpressionInfo
    {
        private ReadOnlyInfo(JToken token, TemplateControl templateControl) : base(ExpressionType.ReadOnly, token, templateControl)
        {
        }

        /// <summary>
        /// Null when the field has no "readOnly" object.
        /// </summary>
        public static ReadOnlyInfo FromJson(JToken parent, TemplateControl templateControl)
        {
            var token = parent?["readOnly"];
            if (token == null || token.Type != JTokenType.Object)
            {
                return null;
            }
            return new ReadOnlyInfo(token, templateControl);
        }

        public bool IsReadOnly => Evaluate(false);

        public void ApplyTo(System.Windows.Controls.Control element)
        {
            element.IsEnabled = !IsReadOnly;
        }

        public void ApplyTo(Control control)
        {
            control.Enable(!IsReadOnly);
        }
    }
}
