// Stand-in for the Xceed WPF Toolkit's date-time picker, which no registry serves: a plain text
// box that shows Value in the chosen format and parses what is typed back into Value.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public enum DateTimeFormat
    {
        FullDateTime,
        LongDate,
        LongTime,
        MonthDay,
        RFC1123,
        ShortDate,
        ShortTime,
        SortableDateTime,
        UniversalSortableDateTime,
        YearMonth,
        Custom
    }

    public class DateTimePicker : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DateTimePicker)d).OnValueChanged(e)));

        private bool _isShowing;

        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        public DateTimePicker()
        {
            TextChanged += (sender, args) =>
            {
                if (_isShowing) return;
                if (DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var value))
                    Value = value;
                else if (string.IsNullOrWhiteSpace(Text))
                    Value = null;
            };
        }

        public DateTime? Value
        {
            get => (DateTime?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public DateTimeFormat Format { get; set; } = DateTimeFormat.FullDateTime;
        public string FormatString { get; set; }
        public DateTimeFormat TimeFormat { get; set; } = DateTimeFormat.ShortTime;
        public string TimeFormatString { get; set; }

        private void OnValueChanged(DependencyPropertyChangedEventArgs e)
        {
            ShowValue();
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue));
        }

        private void ShowValue()
        {
            _isShowing = true;
            try
            {
                // Every Format but Custom shows the culture's "G" pattern here, where the toolkit
                // picker shows each format's own pattern; TimeFormat and TimeFormatString go
                // unused.
                Text = Value.HasValue
                    ? Value.Value.ToString(Format == DateTimeFormat.Custom && !string.IsNullOrEmpty(FormatString) ? FormatString : "G", CultureInfo.CurrentCulture)
                    : string.Empty;
            }
            finally
            {
                _isShowing = false;
            }
        }
    }
}
