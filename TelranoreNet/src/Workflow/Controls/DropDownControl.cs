/*
 * A template control that shows a combo box filled from JSON "items". DropDownItems keeps the same
 * order as the combo box entries, and GetSelectedItem depends on that to map a selected index back
 * to its item. A selection made by the user reapplies the Required rule and may queue set-field,
 * OnChanged and the selected item's OnChecked events on the template control. SetValue and
 * SetArgumentValue change the selection in code while a flag mutes the selection handler. SetValue
 * then only notifies a value change, while SetArgumentValue raises the same events as a user
 * selection and marks them as argument-set. CreateView must run before SetValue, SetArgumentValue
 * and Enable, because these use _comboBox without a null check.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Telranor.Wpf;
using Newtonsoft.Json.Linq;
using Telranor.eNet.Workflow.Controls.Expressions;
using System.Windows;
using Telranor.eNet.Workflow.Service;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Controls
{
    public class DropDownControl : SingleValueControl
    {
        private ComboBox _comboBox;
        /// <summary>
        /// Set while code changes the selection, so ComboBoxOnSelectionChanged does not treat that
        /// change as a user action.
        /// </summary>
        private bool _ignoreSelectionChangedEvent;
        /// <summary>
        /// True when a value set in code was empty, matched the current empty selection, and some
        /// initially selected item has empty text. In that case SetIsUnopened leaves the unopened
        /// state alone.
        /// </summary>
        private bool _receivedDefaultValue;

        public ReadOnlyInfo ReadOnlyInfo  { get; set; }
        public Required Required { get; set; }
        public List<DropDownItem> DropDownItems { get; private set; }
        public OnChanged OnChanged { get; set; }
        public int? MinWidth { get; set; }

        /// <summary>
        /// Private, so instances are only built through FromJson.
        /// </summary>
        private DropDownControl(JToken controlToken, TemplateControl templateControl)
            : base(controlToken, templateControl) { }

        public static DropDownControl FromJson(JToken controlToken, TemplateControl templateControl)
        {
            return new DropDownControl(controlToken, templateControl)
            {
                DropDownItems = controlToken.ParseArray("items", DropDownItem.FromJson, templateControl, false),
                Required = Required.FromJson(controlToken, templateControl),
                ReadOnlyInfo = ReadOnlyInfo.FromJson(controlToken, templateControl),
                OnChanged = OnChanged.FromJson(controlToken, templateControl),
                MinWidth = controlToken.ParseNullableInt("minWidth")
            };
        }

        public override FrameworkElement CreateView(bool isWrapped = false)
        {
            _comboBox = new ComboBox
            {
                Style = Helper.Get<Style>("DefaultComboBoxStyle"),
            };
            
            // A wrapped view gets a minimum width of MinWidth, or 100 when MinWidth is not set,
            // and a fixed height of 39.
            if (isWrapped)
            {
                _comboBox.MinWidth = MinWidth ?? 100;
                _comboBox.Height = 39;
            }

            // Entries are added in item order, so entry i is DropDownItems[i]. When several items
            // are marked isSelected, each one overwrites SelectedIndex, so the last one wins.
            foreach (var dropDownItem in DropDownItems)
            {
                _comboBox.Items.Add(dropDownItem.Text);

                if (dropDownItem.InitialIsSelected)
                {
                    _comboBox.SelectedIndex = _comboBox.Items.Count - 1;
                }
            }

            ReadOnlyInfo?.ApplyTo(_comboBox);

            var label = CreateLabel();

            Required?.ApplyTo(this);

            // Handlers are attached only after the initial selection is made, so filling the box
            // does not raise selection events. Default events are raised separately by
            // CreateDefaultEvents.
            _comboBox.SelectionChanged += ComboBoxOnSelectionChanged;
            _comboBox.MouseEnter += ComboBoxOnMouseEnter;
            _comboBox.GotFocus += ComboBoxGotFocus;

            return FinalizeView(CreateLabelRow(label, _comboBox, isWrapped));
        }
        private async void ComboBoxOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_ignoreSelectionChangedEvent) return;
            await RaiseSelectionChangeEventsAsync();
        }

        private async Task RaiseSelectionChangeEventsAsync(bool isArgumentSet = false)
        {
            Required?.ApplyTo(this);
            // OnChanged events and the selected item's OnChecked events are queued only when the
            // set-field step reports true.
            if (await CreateSetFieldEventIfRequiredAsync(false, isArgumentSet))
            {
                await _templateControl.AddEventsAsync(OnChanged?.ToCaseEvents(Name));
                await _templateControl.AddEventsAsync(GetSelectedItem()?.OnChecked?.ToCaseEvents(Name));
            }
        }

        private DropDownItem GetSelectedItem()
        {
            // An index of -1 means nothing is selected, and null is returned.
            if (_comboBox.SelectedIndex >= 0)
            {
                return DropDownItems[_comboBox.SelectedIndex];
            }

            return null;
        }

        public override async void CreateDefaultEvents()
        {
            // Default events are created only when some item is both initially selected and has
            // non-empty text.
            if (DropDownItems.Any(i => i.InitialIsSelected && !string.IsNullOrEmpty(i.Text)))
            {
                await CreateSetFieldEventIfRequiredAsync(true);
            }
        }

        public override void SetRequiredError(bool set)
        {
            base.SetRequiredError(set);
            _comboBox?.SetValue(GdControl.HasErrorProperty, set);
        }

        public override void SetIsHighlighted(bool set)
        {
            base.SetIsHighlighted(set);
            _comboBox?.SetValue(GdControl.IsHighlightedProperty, set);
        }

        public override string GetValue()
        {
            return _comboBox?.SelectedValue?.ToString();
        }

        public override void SetValue(string value)
        {
            _ignoreSelectionChangedEvent = true;
            // For example, items include {text:"", isSelected:true}, the box shows "" and
            // SetValue("") is called: the flag becomes true. Any non-empty value makes it false.
            _receivedDefaultValue = DropDownItems.Any(dd => dd.InitialIsSelected && string.IsNullOrEmpty(dd.Text)) && (string)_comboBox.SelectedValue == value && string.IsNullOrEmpty(value);
            _comboBox.SelectedValue = value;
            Required?.ApplyTo(this);
            _ignoreSelectionChangedEvent = false;

            NotifyValueChange();
        }

        public override void SetArgumentValue(string value)
        {
            _ignoreSelectionChangedEvent = true;
            _receivedDefaultValue = DropDownItems.Any(dd => dd.InitialIsSelected && string.IsNullOrEmpty(dd.Text)) && (string)_comboBox.SelectedValue == value && string.IsNullOrEmpty(value);
            _comboBox.SelectedValue = value;
            _ignoreSelectionChangedEvent = false;

            // Not awaited, and it runs after the flag is cleared. It reapplies Required itself and
            // passes isArgumentSet true to the set-field step.
            RaiseSelectionChangeEventsAsync(isArgumentSet: true);
        }

        public override void Enable(bool enable = true)
        {
            _comboBox.IsEnabled = enable;
        }

        public override void SetIsUnopened(bool set)
        {
            // After an empty default value has been received, the unopened state and its colouring
            // are left unchanged.
            if (_receivedDefaultValue ) return;
            base.SetIsUnopened(set);

            // Without a combo box, or when a custom event name is set, only the base state changes
            // and there is no visual change.
            if (_comboBox is null || !string.IsNullOrEmpty(CustomEventName)) return;

            if (IsUnopened)
            {
                _comboBox.Background = NotOpenedBackgroundBrush();
            }
            else
            {
                AnimateBackGroundColor(_comboBox, ColorFrom, ColorTo);
            }
        }

        private void ComboBoxGotFocus(object sender, RoutedEventArgs e)
        {
            // The first focus clears the unopened state, which starts the background animation in
            // SetIsUnopened.
            if (IsUnopened)
            {
                SetIsUnopened(false);
            }

            e.Handled = true;
        }

        private void ComboBoxOnMouseEnter(object sender, MouseEventArgs e)
        {
            if (IsUnopened)
            {
                SetIsUnopened(false);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Detaches the three handlers added in CreateView and clears the entries before the base
        /// cleanup. CreateView can then build a fresh box.
        /// </summary>
        public override void Uninitialize()
        {
            if (_comboBox != null)
            {
                _comboBox.SelectionChanged -= ComboBoxOnSelectionChanged;
                _comboBox.MouseEnter -= ComboBoxOnMouseEnter;
                _comboBox.GotFocus -= ComboBoxGotFocus;
                _comboBox.Items.Clear();
                _comboBox = null;
            }

            base.Uninitialize();
        }
    }

    public class DropDownItem
    {
        public string Text { get; set; }
        public bool InitialIsSelected { get; set; }
        public OnChecked OnChecked { get; set; }

        public static DropDownItem FromJson(JToken dropdownToken, TemplateControl templateControl)
        {
            // A missing "text" becomes an empty string, so an empty initially selected item is
            // possible. Both CreateDefaultEvents and _receivedDefaultValue test for that case.
            return new DropDownItem
            {
                Text = dropdownToken.ParseString("text") ?? "",
                InitialIsSelected = dropdownToken.ParseBool("isSelected"),
                OnChecked = Controls.OnChecked.FromJson(dropdownToken, templateControl)
            };
        }
    }
}
