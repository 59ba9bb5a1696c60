// Stand-in for the FontAwesome6 WPF icon library, which no registry serves: the icon names that
// the program uses, and the converter that turns one into an image. A plain stand-in: the icon
// font is not here, so the image is an empty drawing in the given brush.
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace FontAwesome6
{
    public enum EFontAwesomeIcon
    {
        None,
        Solid_CircleXmark,
        Solid_LinkSlash
    }
}

namespace FontAwesome6.Fonts.Converters
{
    public class ImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is EFontAwesomeIcon)) return null;
            var brush = parameter as Brush ?? Brushes.Black;
            var drawing = new GeometryDrawing(brush, null, Geometry.Empty);
            return new DrawingImage(drawing);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
