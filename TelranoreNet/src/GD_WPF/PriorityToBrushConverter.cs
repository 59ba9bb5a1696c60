/*
 * Maps a priority value from either of two priority enums to a shared brush resource, so message
 * and workflow priorities get the same colours: Low is green, Medium orange and High red.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using Telranor.eNet.Messenger;
using Telranor.eNet.Workflow.Controls;

namespace Telranor.eNet.GD_WPF
{
    /// <summary>
    /// One-way WPF converter: the bound value goes straight to PriorityToBrush, and the target
    /// type, parameter and culture are ignored.
    /// </summary>
    public class PriorityToBrushConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (PriorityToBrush(value));
        }

        public static Brush PriorityToBrush(object priorityValue)
        {
            // Brushes are looked up by resource key through Helper.Get on every call, so the
            // colours follow whatever those keys hold.
            if (priorityValue is Messenger.Priorities)
            {
                switch ((Messenger.Priorities)priorityValue)
                {
                    case Messenger.Priorities.Low:
                        return Helper.Get<SolidColorBrush>("GreenBrush");
                    case Messenger.Priorities.Medium:
                        return Helper.Get<SolidColorBrush>("OrangeBrush");
                    case Messenger.Priorities.High:
                        return Helper.Get<SolidColorBrush>("RedBrush");
                }
            }
            if (priorityValue is Workflow.Database.Entities.Priority)
            {
                switch ((Workflow.Database.Entities.Priority)priorityValue)
                {
                    case Workflow.Database.Entities.Priority.Low:
                        return Helper.Get<SolidColorBrush>("GreenBrush");
                    case Workflow.Database.Entities.Priority.Medium:
                        return Helper.Get<SolidColorBrush>("OrangeBrush");
                    case Workflow.Database.Entities.Priority.High:
                        return Helper.Get<SolidColorBrush>("RedBrush");
                }
            }
            // Anything not matched above ends up here: null, a value of another type, or an enum
            // value other than Low, Medium or High.
            return (Helper.Get<SolidColorBrush>("GdPrimaryLightBlueBrush"));
        }

        /// <summary>
        /// Throws on any call, so bindings that use this converter must not write back to their
        /// source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
