using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Telranor.Wpf
{
    /// <summary>
    /// Converts several <see cref="bool"/> values to the true value of <typeparamref name="T"/>
    /// when all of them are true, else to the false value.
    /// </summary>
    public class BooleanMultiConverter<T> : IMultiValueConverter
    {
        public BooleanMultiConverter(T trueValue, T falseValue)
        {
            True = trueValue;
            False = falseValue;
        }

        public T True { get; set; }
        public T False { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values != null && values.All(value => value is bool boolValue && boolValue) ? True : False;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
