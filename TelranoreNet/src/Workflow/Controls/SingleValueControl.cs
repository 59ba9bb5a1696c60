/*
 * Serves as the base for controls that hold one string value. It records a field value event and
 * notifies listeners only when the value differs from the last recorded one. SetValue and
 * SetValues mark a value as already recorded without raising any event.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls
{
    public abstract class SingleValueControl : Control
    {
        private string _previousValue;
        private string _currentValue;
        private bool _seededFromDefault;

        public abstract override string GetValue();

        protected SingleValueControl(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
        {
        }
    
        protected async Task<bool> CreateSetFieldEventIfRequiredAsync(bool isDefault = false, bool promoteSeededDefault = false)
        {
            _currentValue = GetValue();
            bool hasChanged = _currentValue != _previousValue;
            // A value recorded as a default can be recorded once more as a real value. Example:
            // after default "A" is recorded, a call with promoteSeededDefault true and isDefault
            // false, while the value is still "A", records it again and clears the flag.
            bool promotesSeededDefault = promoteSeededDefault && _seededFromDefault && !hasChanged;

            if (hasChanged || promotesSeededDefault)
            {
                _previousValue = _currentValue;
                _seededFromDefault = isDefault;
                await CreateFieldValueEvent(_currentValue, isDefault);
                NotifyValueChange();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Use this method to update the value of the control without triggering the OnValueChanged, and OnChanged.
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetValue(string value)
        {
            _currentValue = value;
            _previousValue = value;
        }

        /// <summary>
        /// Injects an argument value. The default implementation forwards to <see cref="SetValue(string)"/>.
        /// </summary>
        public virtual void SetArgumentValue(string value)
        {
            SetValue(value);
        }

        public override void SetValues(List<string> values)
        {
            if (values == null || values.Count == 0)
            {
                return;
            }

            // Only the first element is used; a null or empty list leaves the current value
            // untouched. The fields are set directly as well, so they hold even if an override of
            // SetValue does not call the base.
            _currentValue = values[0];
            _previousValue = values[0];
            SetValue(values[0]);
        }
    }
}
