using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Expressions
{
    /// <summary>
    /// Whether a field must be filled in; read from the field's "required" object, whose outcomes
    /// ("isVisible") mean required. An empty required field shows the required error.
    /// </summary>
    public class Required : ExpressionInfo
    {
        private Required(JToken token, TemplateControl templateControl) : base(ExpressionType.Required, token, templateControl)
        {
        }

        /// <summary>
        /// Null when the field has no "required" object.
        /// </summary>
        public static Required FromJson(JToken parent, TemplateControl templateControl)
        {
            var token = parent?["required"];
            if (token == null || token.Type != JTokenType.Object)
            {
                return null;
            }
            return new Required(token, templateControl);
        }

        public bool IsRequired => Evaluate(true);

        public void ApplyTo(Control control)
        {
            control.SetRequiredError(IsRequired && string.IsNullOrEmpty(control.GetValue()));
        }
    }
}
