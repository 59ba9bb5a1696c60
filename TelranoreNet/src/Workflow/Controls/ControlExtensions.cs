using System.Windows;
using System.Windows.Media;

namespace Telranor.eNet.Workflow.Controls
{
    /// <summary>
    /// Extension methods for framework elements
    /// </summary>
    public static class ControlExtensions
    {
        /// <summary>
        /// Sets the top and left margin of an element.
        /// </summary>
        public static void SetTopLeftMargin(this FrameworkElement element, double x, double y)
        {
            // Thickness is a struct, so the margin is copied, changed and assigned back. Right and
            // bottom keep their values.
            var margin = element.Margin;
            margin.Left = x;
            margin.Top = y;

            element.Margin = margin;
        }

        /// <summary>
        /// Moves the top and left margin of an element by the given offset.
        /// </summary>
        public static void SetTopLeftMargin(this FrameworkElement element, Vector offset)
        {
            // Adds to the current margin: left 10 and top 4 with offset (5, -2) become left 15 and
            // top 2.
            var margin = element.Margin;
            margin.Left += offset.X;
            margin.Top += offset.Y;

            element.Margin = margin;
        }

        /// <summary>
        /// Sets the top margin of an element.
        /// </summary>
        public static void SetTopMargin(this FrameworkElement element, double y)
        {
            var margin = element.Margin;
            margin.Top = y;

            element.Margin = margin;
        }

        /// <summary>
        /// The first element of type T below the element in the visual tree, depth first; null
        /// when there is none.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject element) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var found = child as T ?? child.FindVisualChild<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
