/*
 * Wraps one WPF radio button defined in a template and relays its checked and click events to its
 * owner through two Action fields. FromJson reads the text, the initial state and the onChecked
 * actions, and CreateView builds the WPF button. Until CreateView has run, IsChecked reads false
 * and ignores writes. Uninitialize detaches the WPF handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls
{
    /// <summary>
    /// Represents a radiobutton.
    /// </summary>
    public class RadioButton : Control
    {
        private System.Windows.Controls.RadioButton _windowsRadioButton;

        /// <summary>
        /// Raised on every click, including a click on a button that is already checked.
        /// </summary>
        public Action<RadioButton> OnClickedEvent;
        /// <summary>
        /// Raised from the WPF Checked event, which fires only when the button becomes checked,
        /// never when it becomes unchecked.
        /// </summary>
        public Action<RadioButton> OnCheckedStateChangedEvent;

        public string Text { get; set; }
        /// <summary>
        /// Applied only when the view is created; the later state is read through IsChecked.
        /// </summary>
        public bool InitialIsChecked { get; set; }
        public OnChecked OnChecked { get; set; }

        public RadioButton(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
        {
        }

        public static RadioButton FromJson(JToken radioButtonToken, TemplateControl templateControl)
        {
            return new RadioButton(radioButtonToken, templateControl)
            {
                Type = ControlType.RadioButton,
                Text = radioButtonToken.ParseString("text"),
                InitialIsChecked = radioButtonToken.ParseBool("isChecked"),
                OnChecked = Telranor.eNet.Workflow.Controls.OnChecked.FromJson(radioButtonToken, templateControl)
            };
        }

        public bool IsChecked
        {
            get
            {
                return _windowsRadioButton?.IsChecked ?? false;
            }

            set
            {
                if (_windowsRadioButton != null)
                {
                    _windowsRadioButton.IsChecked = value;
                }
            }
        }

        public override FrameworkElement CreateView(bool isWrapped = false)
        {
            _windowsRadioButton = new System.Windows.Controls.RadioButton
            {
                Content = Text,
                Name = Name,
                IsChecked = InitialIsChecked,
                Style = Helper.Get<Style>("DefaultRadioButtonStyle"),
                Background = null // Must be null so radio button inherits background from container
            };

            // Both handlers are removed again in Uninitialize.
            _windowsRadioButton.Checked += WindowsRadioButtonChecked;
            _windowsRadioButton.Click += WindowsRadioButtonClick;

            return FinalizeView(_windowsRadioButton);
        }

        public void WindowsRadioButtonChecked(object sender, RoutedEventArgs args)
        {
            OnCheckedStateChangedEvent?.Invoke(this);
        }

        public void WindowsRadioButtonClick(object sender, RoutedEventArgs args)
        {
            OnClickedEvent?.Invoke(this);
        }

        public override void Enable(bool enable = true)
        {
            _windowsRadioButton.IsEnabled = enable;
        }

        public override void Uninitialize()
        {
            if (_windowsRadioButton != null)
            {
                _windowsRadioButton.Checked -= WindowsRadioButtonChecked;
                _windowsRadioButton.Click -= WindowsRadioButtonClick;
            }

            base.Uninitialize();
        }
    }
}
