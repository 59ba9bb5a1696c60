using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Telranor.eNet.Workflow.Controls
{
    /// <summary>
    /// Keeps a list inside the case window from swallowing the mouse wheel: the wheel is handed on
    /// to the parent, so the case window scrolls.
    /// </summary>
    public class IgnoreMouseWheelBehavior : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseWheel += AssociatedObjectOnPreviewMouseWheel;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseWheel -= AssociatedObjectOnPreviewMouseWheel;
            base.OnDetaching();
        }

        private void AssociatedObjectOnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
            var wheelEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent
            };
            AssociatedObject.RaiseEvent(wheelEvent);
        }
    }
}
