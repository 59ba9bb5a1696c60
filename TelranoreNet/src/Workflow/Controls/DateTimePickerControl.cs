/*
 * Shows a date-and-time field whose picker works in local time while the control keeps a nullable
 * UTC value, exchanged as invariant round-trip text. User edits go through
 * DateTimePickerOnValueChanged, which stores UTC and raises the set-field event. Text from outside
 * goes through SetValue, which parses it as UTC and pushes it into the picker only if CreateView
 * has already built one. Enable has no effect before CreateView, and Uninitialize detaches the
 * handler and drops the picker.
 */
using System;
using System.Globalization;
using System.Windows;
using Newtonsoft.Json.Linq;
using Xceed.Wpf.Toolkit;

namespace Telranor.eNet.Workflow.Controls
{
    /// <summary>
    /// A date and time field. The picker works in local time; the value is kept as UTC in the
    /// round-trip format ("o").
    /// </summary>
    public class DateTimePickerControl : SingleValueControl
    {
        private DateTimePicker _dateTimePicker;
        /// <summary>
        /// Null means no value; the picker then shows empty and GetValue returns "".
        /// </summary>
        private DateTime? _value;

        private DateTimePickerControl(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
        {
        }

        public static DateTimePickerControl FromJson(JToken controlToken, TemplateControl templateControl)
        {
            return new DateTimePickerControl(controlToken, templateControl);
        }

        public override FrameworkElement CreateView(bool isWrapped = false)
        {
            _dateTimePicker = new DateTimePicker
            {
                Value = _value?.ToLocalTime(),
                Style = Helper.Get<Style>("DefaultDateTimePickerStyle")
            };
            _dateTimePicker.ValueChanged += DateTimePickerOnValueChanged;
            return FinalizeView(CreateLabelRow(CreateLabel(), _dateTimePicker, isWrapped));
        }

        private async void DateTimePickerOnValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The picker reports local time, so this converts back to UTC before storing; a
            // cleared picker yields null.
            _value = _dateTimePicker.Value?.ToUniversalTime();
            await CreateSetFieldEventIfRequiredAsync();
        }

        public DateTime? GetDateTimeValue()
        {
            return _value;
        }

        public override string GetValue()
        {
            // Because the stored value is UTC, "o" ends the text with "Z", and SetValue can parse
            // the same text back unchanged.
            return _value?.ToString("o", CultureInfo.InvariantCulture) ?? "";
        }

        public override void SetValue(string value)
        {
            base.SetValue(value);
            // Text without an offset is taken as UTC, and text with an offset is shifted to UTC.
            // Empty or unparsable text leaves null rather than keeping the old value.
            _value = DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var dateTime)
                ? dateTime
                : (DateTime?)null;
            if (_dateTimePicker != null)
            {
                // Detaching first keeps this programmatic update from re-entering
                // DateTimePickerOnValueChanged and raising a set-field event for a value that came
                // from outside.
                _dateTimePicker.ValueChanged -= DateTimePickerOnValueChanged;
                _dateTimePicker.Value = _value?.ToLocalTime();
                _dateTimePicker.ValueChanged += DateTimePickerOnValueChanged;
            }
            NotifyValueChange();
        }

        public override void Enable(bool enable = true)
        {
            if (_dateTimePicker != null)
            {
                _dateTimePicker.IsEnabled = enable;
            }
        }

        public override void Uninitialize()
        {
            if (_dateTimePicker != null)
            {
                _dateTimePicker.ValueChanged -= DateTimePickerOnValueChanged;
                _dateTimePicker = null;
            }
            base.Uninitialize();
        }
    }
}
