using System;
using System.Globalization;
using System.Windows.Data;

namespace Telranor.Wpf
{
    /// <summary>
    /// Converts a <see cref="bool"/> to one of two values of <typeparamref name="T"/>, and back.
    /// Anything that is not true converts to the false value.
    /// </summary>
    public class BooleanConverter<T> : IValueConverter
    {
        public BooleanConverter(T trueValue, T falseValue)
        {
            True = trueValue;
            False = falseValue;
        }

        public T True { get; set; }
        public T False { get; set; }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool boolValue && boolValue ? True : False;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is T typedValue && Equals(typedValue, True);
        }
    }
}
