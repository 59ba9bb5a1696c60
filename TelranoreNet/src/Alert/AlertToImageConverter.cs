/*
 * Turns an alert type and a priority, bound together through a multi-binding, into the 64x64 icon
 * shown for an alert. The priority picks a color word. The type picks a file name pattern that
 * embeds that color. The name is joined into a relative resource URI and loaded as a new
 * BitmapImage on every call.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Telranor.eNet.Messenger;

namespace Telranor.eNet.Alert
{
    class AlertToImageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            AlertType alertType;
            Priorities priority;

            // values[0] must be an AlertType and values[1] a Priorities value; if either slot
            // holds anything else, such as an unset binding value, the converter returns null and
            // no image is shown.
            var value = values[0];
            if (value is AlertType a)
            {
                alertType = a;
                value = values[1];
                if (value is Priorities p)
                {
                    priority = p;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

            // Get image color from priority
            string colorString;
            // Undefined and any unlisted priority both get the blue variant.
            switch (priority)
            {
                case Priorities.Low:
                    colorString = "green";
                    break;
                case Priorities.Medium:
                    colorString = "orange";
                    break;
                case Priorities.High:
                    colorString = "red";
                    break;
                case Priorities.Undefined:
                default:
                    colorString = "blue";
                    break;
            }

            // Get image file name from alert type
            string fileString;
            // The color is substituted into the name, so High plus IncomingCase gives
            // case_red_64x64_96dpi.png; an Undefined or unlisted type falls back to the alarm icon
            // in the same color.
            switch (alertType)
            {
                case AlertType.IncomingMessage:
                    fileString = $"message_{colorString}_64x64.png";
                    break;
                case AlertType.UnacknowledgedMessage:
                    fileString = $"ok_{colorString}_64x64.png";
                    break;
                case AlertType.AmbulanceArrived:
                    fileString = $"ambulance_{colorString}_64x64_96dpi.png";
                    break;
                case AlertType.IncomingCase:
                    fileString = $"case_{colorString}_64x64_96dpi.png";
                    break;
                case AlertType.CaseNotification:
                    fileString = $"case_notification_{colorString}_64x64_96dpi.png";
                    break;
                case AlertType.Undefined:
                default:
                    fileString = $"alarm_{colorString}_64x64.png";
                    break;
            }

            // Create high res image from icon path
            return new BitmapImage(new Uri($"/eNet;component/Resources/Buttons/HighResImages/{fileString}", UriKind.Relative));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
