using System.Windows;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Expressions
{
    /// <summary>
    /// Whether a control, group, menu entry, role or action is shown. ApplyTo keeps the element,
    /// and ReApply evaluates the rules again when the case changes.
    /// </summary>
    public class VisibilityInfo : ExpressionInfo
    {
        private FrameworkElement _element;

        /// <summary>
        /// The outcome of the last evaluation.
        /// </summary>
        public bool _IsVisible { get; private set; } = true;

        private VisibilityInfo(JToken token, TemplateControl templateControl) : base(ExpressionType.Visibility, token, templateControl)
        {
        }

        /// <summary>
        /// Null when the parent has no such object.
        /// </summary>
        public static VisibilityInfo FromJson(JToken parent, TemplateControl templateControl, string propertyName = "visibility")
        {
            var token = parent?[propertyName];
            if (token == null || token.Type != JTokenType.Object)
            {
                return null;
            }
            return new VisibilityInfo(token, templateControl);
        }

        public bool IsVisible(bool defaultValue)
        {
            _IsVisible = Evaluate(defaultValue);
            return _IsVisible;
        }

        public void ApplyTo(FrameworkElement element)
        {
            _element = element;
            ReApply();
        }

        public void ReApply()
        {
            var isVisible = IsVisible(true);
            if (_element != null)
            {
                _element.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void Uninitialize()
        {
            _element = null;
        }
    }
}
