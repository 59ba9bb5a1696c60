/*
 * Shows a set of template radio buttons as one single-value field whose value is the text of the
 * checked button. CreateView builds each child's view, places all of them in one WPF group named
 * after this control and subscribes to their click and checked events. A click first asks
 * CreateSetFieldEventIfRequiredAsync whether a set-field event was needed, and only then adds the
 * clicked button's onChecked events and the group's onChanged events. SetValue and
 * SetArgumentValue pick a button by its text, and focus or mouse entry clears the unopened
 * highlight.
 */
using NLog;
using Telranor.eNet.Workflow.Controls.Expressions;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Window = System.Windows.Window;

namespace Telranor.eNet.Workflow.Controls
{
    public class RadioButtonGroupControl : SingleValueControl
    {
        public ReadOnlyInfo ReadOnlyInfo { get; set; }
        public List<RadioButton> RadioButtons { get; private set; }
        public OnChanged OnChanged { get; set; }

        private RadioButtonGroupControl(JToken controlToken, TemplateControl templateControl)
            : base(controlToken, templateControl)
        {
        }

        public static RadioButtonGroupControl FromJson(JToken controlToken, TemplateControl templateControl)
        {
            return new RadioButtonGroupControl(controlToken, templateControl)
            {
                RadioButtons = controlToken.ParseArray("radioButtons", RadioButton.FromJson, templateControl),
                ReadOnlyInfo = ReadOnlyInfo.FromJson(controlToken, templateControl),
                OnChanged = Telranor.eNet.Workflow.Controls.OnChanged.FromJson(controlToken, templateControl)
            };
        }

        private WrapPanel radioButtonGroupWrapPanel { get; set; }

        public override FrameworkElement CreateView(bool isWrapped = false)
        {
            radioButtonGroupWrapPanel = new WrapPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal
            };

            foreach (RadioButton radioButton in RadioButtons)
            {
                // Each child inherits the group's CustomEventName and ObjectId before its view is
                // created.
                radioButton.CustomEventName = this.CustomEventName;
                radioButton.ObjectId = this.ObjectId;

                radioButton.OnClickedEvent += RadioButton_OnClicked;
                radioButton.OnCheckedStateChangedEvent += RadioButton_OnCheckedStateChanged;

                FrameworkElement frameworkElement = radioButton.CreateView();
                ((System.Windows.Controls.RadioButton)frameworkElement).GroupName = this.Name;
                frameworkElement.Margin = new Thickness(0, 0, 10, 0);
                radioButtonGroupWrapPanel.Children.Add(frameworkElement);
            }

            radioButtonGroupWrapPanel.MouseEnter += RadioButtonGroupWrapPanel_MouseEnter;
            radioButtonGroupWrapPanel.GotFocus += RadioButtonGroupWrapPanel_GotFocus;

            ReadOnlyInfo?.ApplyTo(this);

            return FinalizeView(CreateLabelRow(CreateLabel(), radioButtonGroupWrapPanel, isWrapped, 0.25));
        }

        private void RadioButtonGroupWrapPanel_GotFocus(object sender, RoutedEventArgs e)
        {
            if (IsUnopened)
            {
                SetIsUnopened(false);
            }
            // Marking the event handled stops the routed event from travelling further up the
            // element tree.
            e.Handled = true;
        }

        private void RadioButtonGroupWrapPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            if (IsUnopened)
            {
                SetIsUnopened(false);
            }

            e.Handled = true;
        }

        /// <summary>
        /// A set-field event is created at startup only when some button starts checked; because
        /// the method is async void, callers do not wait for it.
        /// </summary>
        public override async void CreateDefaultEvents()
        {
            if (RadioButtons.Any(rb => rb.InitialIsChecked))
            {
                await CreateSetFieldEventIfRequiredAsync();
            }
        }

        public async void RadioButton_OnClicked(RadioButton clickedRadioButton)
        {
            await RadioButton_OnClickedAsync(clickedRadioButton);
        }

        /// <summary>
        /// This overload is used by SetArgumentValue; the single-argument overload matches the
        /// Action&lt;RadioButton&gt; signature of OnClickedEvent.
        /// </summary>
        public async void RadioButton_OnClicked(RadioButton clickedRadioButton, bool isArgumentSet)
        {
            await RadioButton_OnClickedAsync(clickedRadioButton, isArgumentSet);
        }

        private async Task RadioButton_OnClickedAsync(RadioButton clickedRadioButton, bool isArgumentSet = false)
        {
            // Follow-up events are added only when the set-field check returns true: the clicked
            // button's onChecked events first, then the group's onChanged events.
            if (await CreateSetFieldEventIfRequiredAsync(false, isArgumentSet))
            {
                await _templateControl.AddEventsAsync(clickedRadioButton.OnChecked?.ToCaseEvents(clickedRadioButton.Name));
                await _templateControl.AddEventsAsync(OnChanged?.ToCaseEvents(Name));
            }
        }

        private void RadioButton_OnCheckedStateChanged(RadioButton checkedStateChangedRadioButton)
        {
            // Only a button that turns checked clears the others; an uncheck changes nothing.
            if (!checkedStateChangedRadioButton.IsChecked)
                return;

            foreach (RadioButton rb in RadioButtons)
            {
                if (rb != checkedStateChangedRadioButton)
                {
                    rb.IsChecked = false;
                }
            }
        }

        public override string GetValue()
        {
            // Returns the text of the first checked button, or an empty string when none is
            // checked. Example: with buttons "Yes" and "No" and "No" checked, the result is "No".
            foreach (RadioButton rb in RadioButtons)
            {
                if (rb.IsChecked)
                {
                    return rb.Text;
                }
            }

            return "";
        }

        public override void SetValue(string value)
        {
            foreach (RadioButton rb in RadioButtons)
            {
                // A value that matches no button leaves every button unchecked, and before the
                // views exist the assignments have no effect; the value change is reported in
                // either case.
                rb.IsChecked = rb.Text == value;
            }

            NotifyValueChange();
        }

        static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        public override void SetArgumentValue(string value)
        {
            // Warn and skip when no radio button carries the given text.
            var rb = RadioButtons.FirstOrDefault(b => b.Text == value);
            if (rb == null)
            {
                _logger.Warn($"setControlValues: no radio button labeled '{value}' on group '{Name}'; skipping");
                return;
            }

            // Unlike SetValue, only the first button with that text is touched, and the click path
            // then runs with isArgumentSet true. That call is async void, so this method returns
            // before the onChecked and onChanged events are added.
            rb.IsChecked = true;

            RadioButton_OnClicked(rb, isArgumentSet: true);
        }

        public override void Disable()
        {
            foreach (RadioButton rb in RadioButtons)
                rb.Disable();
        }

        public override void SetIsUnopened(bool set)
        {
            base.SetIsUnopened(set);

            // The highlight is left as it is before the view exists or when a custom event name is
            // set.
            if (radioButtonGroupWrapPanel == null || !string.IsNullOrEmpty(CustomEventName))
            {
                return;
            }

            if (IsUnopened)
            {
                radioButtonGroupWrapPanel.Background = Control.NotOpenedBackgroundBrush();
                return;
            }

            // On opening, the panel background is animated from ColorFrom to ColorTo instead of
            // being set directly.
            AnimateBackGroundColor(radioButtonGroupWrapPanel, ColorFrom, ColorTo);
        }

        public override void Uninitialize()
        {
            // Handlers are removed from each child before that child detaches its own WPF
            // handlers.
            foreach (RadioButton radioButton in RadioButtons)
            {
                radioButton.OnClickedEvent -= RadioButton_OnClicked;
                radioButton.OnCheckedStateChangedEvent -= RadioButton_OnCheckedStateChanged;
                radioButton.Uninitialize();
            }

            if (radioButtonGroupWrapPanel != null)
            {
                radioButtonGroupWrapPanel.MouseEnter -= RadioButtonGroupWrapPanel_MouseEnter;
                radioButtonGroupWrapPanel.GotFocus -= RadioButtonGroupWrapPanel_GotFocus;
            }

            base.Uninitialize();
        }
    }
}
