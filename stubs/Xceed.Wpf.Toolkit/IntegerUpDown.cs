// Stand-in for Xceed.Wpf.Toolkit.IntegerUpDown (the toolkit is not served): a text box that holds
// a whole number, or null when it is empty or not a number, and raises ValueChanged when that
// value changes, whether typed or set from code.
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class IntegerUpDown : TextBox
    {
        private int? _value;
        private bool _isSettingText;

        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        public int? Value
        {
            get { return _value; }
            set
            {
                SetValue(value);
                _isSettingText = true;
                Text = value?.ToString() ?? "";
                _isSettingText = false;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!_isSettingText)
            {
                SetValue(int.TryParse(Text, out int value) ? value : (int?)null);
            }
        }

        private void SetValue(int? value)
        {
            if (value == _value)
            {
                return;
            }

            int? oldValue = _value;
            _value = value;
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(oldValue, value));
        }
    }
}
