/*
 * Builds a WPF check box from a JSON template token and turns its state changes into case events.
 * FromJson fills the label, group, notification text, initial state, OnChecked actions and
 * read-only rules, and CreateView builds the CheckBox that Enable, SetArgumentValue and SetValue
 * then use. A click or an argument value goes through RaiseClickEventsAsync, which asks the base
 * class for a field-value event, then a group-value event, and queues OnChecked events only for a
 * checked box. Hover or focus clears the unopened highlight, and Uninitialize detaches the
 * handlers and drops the CheckBox.
 */
namespace Telranor.eNet.Workflow.Controls
{
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Controls.Expressions;
    using Newtonsoft.Json.Linq;
    using Service;

    public class CheckBoxControl : SingleValueControl
    {
        #region from JSON

        public string Text { get; set; }
        public string NotificationText { get; set; }
        public string Group { get; set; }
        public bool IsChecked { get; set; }
        public OnChecked OnChecked { get; set; }
        public ReadOnlyInfo ReadOnlyInfo { get; set; }

        #endregion



        /// <summary>
        /// Set by CreateView and cleared by Uninitialize. Enable, SetArgumentValue and SetValue use
        /// it without a null check, so they expect CreateView to have run first.
        /// </summary>
        private CheckBox _checkBox;

        public CheckBoxControl(JToken controlToken, TemplateControl templateControl)
            : base(controlToken, templateControl)
        {

        }

        public static CheckBoxControl FromJson(JToken controlToken, TemplateControl templateControl)
        {
            // The constructor hands the token to the base class; the remaining properties are read
            // from the same token here.
            return new CheckBoxControl(controlToken, templateControl)
            {
                Text = controlToken.ParseString("text"),
                Group = controlToken.ParseString("group"),
                NotificationText = controlToken.ParseString("notificationText"),
                IsChecked = controlToken.ParseBool("isChecked"),
                OnChecked = Controls.OnChecked.FromJson(controlToken, templateControl),
                ReadOnlyInfo = Expressions.ReadOnlyInfo.FromJson(controlToken, templateControl),
            };
        }

        public override FrameworkElement CreateView(bool isWrapped = false)
        {
            _checkBox = new CheckBox
            {
                Content = Text,
                Style = Helper.Get<Style>("DefaultCheckBoxStyle"),
                IsChecked = IsChecked
            };

            // Only a wrapped box gets the 2-unit margin on every side; otherwise the style's
            // margin stands.
            if (isWrapped)
            {
                _checkBox.Margin = new Thickness(2);
            }

            // Applied only when the JSON defined read-only information.
            ReadOnlyInfo?.ApplyTo(_checkBox);

            _checkBox.Click += CheckBoxOnClick;
            _checkBox.MouseEnter += _checkBox_OnMouseEnter;
            _checkBox.GotFocus += _checkBox_GotFocus;

            var labelRow = CreateLabelRow(CreateLabel(), _checkBox, isWrapped, 0.25);
            return FinalizeView(labelRow);
        }

        public override void Enable(bool enable)
        {
            _checkBox.IsEnabled = enable;
        }

        /// <summary>
        /// Only a box checked in the template creates a default field event. Because the method is
        /// async void, callers cannot await it or see its exceptions.
        /// </summary>
        public override async void CreateDefaultEvents()
        {
            if (IsChecked)
            {
                await CreateSetFieldEventIfRequiredAsync(true, false);
            }
        }

        private async void CheckBoxOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            await RaiseClickEventsAsync();
        }

        /// <summary>
        /// Nothing further is raised when the base method reports that no field event was needed.
        /// OnChecked events are queued only while the box is checked, so unchecking runs no
        /// OnChecked actions.
        /// </summary>
        private async Task RaiseClickEventsAsync(bool isArgumentSet = false)
        {
            if (await CreateSetFieldEventIfRequiredAsync(false, isArgumentSet))
            {
                await CreateCheckBoxGroupSetFieldEvent();

                if (_checkBox.IsChecked == true)
                {
                    await _templateControl.AddEventsAsync(OnChecked?.ToCaseEvents(Name));
                }
            }
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any letter case. Any other text checks the
        /// box only when it is exactly "YES", so "yes" or "1" leave it unchecked.
        /// </summary>
        public override void SetArgumentValue(string value)
        {
            if (bool.TryParse(value, out var result))
            {
                _checkBox.IsChecked = result;
            }
            else
            {
                _checkBox.IsChecked = value == "YES";
            }

            // The task is not awaited, so this method returns before the events are created.
            RaiseClickEventsAsync(isArgumentSet: true);
        }

        /// <summary>
        /// Asks the template for the combined value of the boxes sharing this Group. A null or
        /// empty result creates no event.
        /// </summary>
        private async Task CreateCheckBoxGroupSetFieldEvent()
        {
            var value = _templateControl.GetCheckBoxGroupValue(Group);

            if (!string.IsNullOrEmpty(value))
            {
                await CreateFieldValueEvent(value, isDefaultValue: false, Group);
            }
        }

        public override string GetValue()
        {
            // Yields "True" or "False". Before CreateView, or after Uninitialize, the
            // null-conditional makes it "False".
            return (_checkBox?.IsChecked == true).ToString();
        }

        /// <summary>
        /// Parses like SetArgumentValue but raises no click events; it only notifies listeners of
        /// the new value.
        /// </summary>
        public override void SetValue(string value)
        {
            base.SetValue(value);

            if (bool.TryParse(value, out var result))
            {
                _checkBox.IsChecked = result;
            }
            else
            {
                _checkBox.IsChecked = value == "YES";
            }

            NotifyValueChange();
        }


        public override void SetIsUnopened(bool set)
        {
            base.SetIsUnopened(set);

            // No styling is done without a view, or when a custom event name is set.
            if (_checkBox == null || !string.IsNullOrEmpty(CustomEventName))
            {
                return;
            }

            if (IsUnopened)
            {
                _checkBox.Background = NotOpenedBackgroundBrush();
            }
            else
            {
                AnimateBackGroundColor(_checkBox, ColorFrom, ColorTo);
            }
        }

        /// <summary>
        /// The first focus marks the control as opened. Marking the event handled stops it from
        /// bubbling to parent elements.
        /// </summary>
        private void _checkBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (IsUnopened)
            {
                SetIsUnopened(false);
            }
            e.Handled = true;
        }

        /// <summary>
        /// The first hover marks the control as opened, as focus does.
        /// </summary>
        private void _checkBox_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (IsUnopened)
            {
                SetIsUnopened(false);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Detaches the three handlers that CreateView attached before the base class cleans up.
        /// </summary>
        public override void Uninitialize()
        {
            if (_checkBox != null)
            {
                _checkBox.Click -= CheckBoxOnClick;
                _checkBox.MouseEnter -= _checkBox_OnMouseEnter;
                _checkBox.GotFocus -= _checkBox_GotFocus;
                _checkBox = null;
            }
            base.Uninitialize();
        }
    }
}
