using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Newtonsoft.Json.Linq;
using Telranor.eNet.Workflow.Controls.CaseSummary;
using Telranor.eNet.Workflow.Controls.DateOfBirth;
using Telranor.eNet.Workflow.Controls.EditBox;
using Telranor.eNet.Workflow.Controls.Event;
using Telranor.eNet.Workflow.Controls.Expressions;
using Telranor.eNet.Workflow.Controls.Metrics;
using Telranor.eNet.Workflow.Controls.Scores;
using Telranor.eNet.Workflow.Controls.Team;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;

namespace Telranor.eNet.Workflow.Controls
{
    /// <summary>
    /// Base of every field control of a case template. The token's "name", "type", "label",
    /// "visibility" and "disableAfterCaseEnds" are read here; each subclass reads the rest.
    /// </summary>
    public abstract class Control
    {
        protected readonly TemplateControl _templateControl;

        public string Name { get; set; }
        public ControlType Type { get; set; }
        public string Label { get; set; }
        public bool DisableAfterCaseEnds { get; set; }
        public VisibilityInfo VisibilityInfo { get; set; }

        /// <summary>
        /// Set when the control stands in an event list entry: the entry's event name and object id.
        /// </summary>
        public string CustomEventName { get; set; }
        public string ObjectId { get; set; }

        public Group ParentGroup { get; set; }
        public FrameworkElement View { get; set; }

        public bool IsUnopened { get; set; }
        public bool HasRequiredError { get; private set; }
        public bool IsHighlighted { get; private set; }

        /// <summary>
        /// A control without a view yet counts as visible.
        /// </summary>
        public bool IsVisible => View == null || View.Visibility == Visibility.Visible;

        protected Color? ColorFrom => Helper.Get<SolidColorBrush>("NotOpenedEventBrush")?.Color;
        protected Color? ColorTo => Helper.Get<SolidColorBrush>("TextBoxBackgroundBrush")?.Color;

        protected Control(JToken controlToken, TemplateControl templateControl)
        {
            _templateControl = templateControl;
            Name = controlToken.ParseString("name");
            Type = StringToControlType(controlToken.ParseString("type"));
            Label = controlToken.ParseString("label");
            DisableAfterCaseEnds = controlToken.ParseBool("disableAfterCaseEnds");
            VisibilityInfo = VisibilityInfo.FromJson(controlToken, templateControl, "visibility");
        }

        /// <summary>
        /// Builds the control that the token's "type" names; an unknown type gives null.
        /// </summary>
        public static Control FromJson(JToken controlToken, TemplateControl templateControl)
        {
            switch (StringToControlType(controlToken.ParseString("type")))
            {
                case ControlType.Destination:
                    return DestinationControl.FromJson(controlToken, templateControl);
                case ControlType.EditBox:
                    return (Control)EditBoxControl.FromJson(controlToken, templateControl);
                case ControlType.CaseSummary:
                    return new CaseSummaryControl(controlToken, templateControl);
                case ControlType.RadioButtonGroup:
                    return RadioButtonGroupControl.FromJson(controlToken, templateControl);
                case ControlType.RadioButton:
                    return RadioButton.FromJson(controlToken, templateControl);
                case ControlType.CheckBox:
                    return CheckBoxControl.FromJson(controlToken, templateControl);
                case ControlType.Attachment:
                    return AttachmentControl.FromJson(controlToken, templateControl);
                case ControlType.DateTimePicker:
                    return DateTimePickerControl.FromJson(controlToken, templateControl);
                case ControlType.FastEdScore:
                    return FastEdScoreControl.FromJson(controlToken, templateControl);
                case ControlType.NihsScore:
                    return NihsScoreControl.FromJson(controlToken, templateControl);
                case ControlType.RaceScore:
                    return RaceScoreControl.FromJson(controlToken, templateControl);
                case ControlType.CustomScore:
                    return CustomScoreControl.FromJson(controlToken, templateControl);
                case ControlType.Team:
                    return TeamControl.FromJson(controlToken, templateControl);
                case ControlType.Metrics:
                    return MetricsControl.FromJson(controlToken, templateControl);
                case ControlType.Event:
                    return EventControl.FromJson(controlToken, templateControl);
                case ControlType.Button:
                    return ButtonControl.FromJson(controlToken, templateControl);
                case ControlType.StackPanel:
                    return StackPanelControl.FromJson(controlToken, templateControl);
                case ControlType.DateOfBirth:
                    return DateOfBirthControl.FromJson(controlToken, templateControl);
                case ControlType.Weight:
                    return WeightControl.FromJson(controlToken, templateControl);
                case ControlType.DropDown:
                    return DropDownControl.FromJson(controlToken, templateControl);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The type names are the ControlType names, in any letter case.
        /// </summary>
        private static ControlType StringToControlType(string type)
        {
            return Enum.TryParse(type, true, out ControlType controlType) ? controlType : ControlType.Undefined;
        }

        protected static InputType StringToInputType(string inputType)
        {
            return inputType == "Numeric" ? InputType.Numeric : InputType.Undefined;
        }

        public abstract FrameworkElement CreateView(bool isWrapped = false);

        /// <summary>
        /// Keeps the finished view and applies the visibility rules to it.
        /// </summary>
        protected virtual FrameworkElement FinalizeView(FrameworkElement view)
        {
            View = view;
            if (view != null)
            {
                VisibilityInfo?.ApplyTo(view);
            }
            return view;
        }

        public virtual void Enable(bool enable = true)
        {
            if (View != null)
            {
                View.IsEnabled = enable;
            }
        }

        public virtual void Disable()
        {
            Enable(false);
        }

        public void Show(bool isVisible, bool collapseWhenHidden)
        {
            if (View == null)
            {
                return;
            }
            View.Visibility = isVisible ? Visibility.Visible : collapseWhenHidden ? Visibility.Collapsed : Visibility.Hidden;
            ParentGroup?.ResetNewItemBadge();
        }

        public void Hide(bool collapse)
        {
            Show(false, collapse);
        }

        public virtual void StartBlinking(bool start)
        {
        }

        public void StopBlinking()
        {
            StartBlinking(false);
        }

        /// <summary>
        /// Re-evaluates the visibility rules against the current values of the case.
        /// </summary>
        public virtual void UpdateVisibility()
        {
            if (VisibilityInfo == null)
            {
                return;
            }
            VisibilityInfo.ReApply();
            VisibilityInfoUpdated();
        }

        protected virtual void VisibilityInfoUpdated()
        {
        }

        public virtual string GetValue()
        {
            return null;
        }

        /// <summary>
        /// The value that visibility rules compare; the plain value unless a control has another.
        /// </summary>
        public virtual string GetVisibilityValue()
        {
            return GetValue();
        }

        /// <summary>
        /// Shows the values of a received event without creating an event.
        /// </summary>
        public virtual void SetValues(List<string> values)
        {
        }

        /// <summary>
        /// Events that a new case records for the control's default value.
        /// </summary>
        public virtual void CreateDefaultEvents()
        {
        }

        /// <summary>
        /// Only a control of a named field with a view can be shown as unopened.
        /// </summary>
        public virtual bool CanHighlight(string fieldName = null)
        {
            return !string.IsNullOrEmpty(fieldName ?? Name);
        }

        public virtual void SetIsUnopened(bool set)
        {
            var wasUnopened = IsUnopened;
            IsUnopened = set;
            if (wasUnopened && !set)
            {
                SetUnopenedControlOpened();
            }
            ParentGroup?.ResetNewItemBadge();
        }

        public virtual void SetRequiredError(bool set)
        {
            HasRequiredError = set;
        }

        public virtual void SetIsHighlighted(bool set)
        {
            IsHighlighted = set;
        }

        protected bool IsAnyUnopenedEvent()
        {
            return _templateControl.CaseService.IsAnyUnopenedEvent(_templateControl.Case.Id);
        }

        /// <summary>
        /// Clears the unopened record of the events of this control: by ObjectId when the control
        /// has one, else by its name.
        /// </summary>
        protected void SetUnopenedControlOpened()
        {
            var caseId = _templateControl.Case.Id;
            if (!string.IsNullOrEmpty(ObjectId))
            {
                _templateControl.CaseService.SetUnopenedEventIsOpenedByObjectId(caseId, ObjectId);
            }
            else
            {
                _templateControl.CaseService.SetUnopenedEventOpened(caseId, Name);
            }
        }

        /// <summary>
        /// Visibility rules and case summaries follow the value.
        /// </summary>
        protected void NotifyValueChange()
        {
            _templateControl.UpdateControlsVisibility();
        }

        protected Task<bool> CreateFieldValueEvent(string value, bool isDefaultValue, string fieldName = null)
        {
            return CreateFieldValueEvent(new List<string> { value }, isDefaultValue, fieldName);
        }

        /// <summary>
        /// Records the control's value(s) as a Set event of the field; the control already shows
        /// them, so the event is marked applied.
        /// </summary>
        protected Task<bool> CreateFieldValueEvent(List<string> values, bool isDefaultValue, string fieldName = null)
        {
            var fieldValueEvent = new FieldValueEvent
            {
                SubTypeId = EventSubTypeId.Set,
                FieldName = fieldName ?? Name,
                GroupName = ParentGroup?.Title,
                ObjectId = ObjectId,
                IsDefault = isDefaultValue,
                IsAlreadyApplied = true,
                CaseId = _templateControl.Case.Id
            };
            foreach (var value in values ?? new List<string>())
            {
                fieldValueEvent.FieldValues.Add(new FieldValueEventFieldValue { DecryptedFieldValue = value });
            }
            return _templateControl.AddEventAsync(fieldValueEvent);
        }

        protected FrameworkElement CreateLabel(string text = null, FrameworkElement helpButton = null)
        {
            var textBlock = new TextBlock
            {
                Text = text ?? Label,
                Style = Helper.Get<Style>("LabelTextBlockStyle"),
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center
            };
            if (helpButton == null)
            {
                return textBlock;
            }

            var panel = new DockPanel { LastChildFill = true };
            System.Windows.Controls.DockPanel.SetDock(helpButton, System.Windows.Controls.Dock.Right);
            panel.Children.Add(helpButton);
            panel.Children.Add(textBlock);
            return panel;
        }

        /// <summary>
        /// Places the label and the control side by side; labelWidthRatio is the label's share of
        /// the row. A wrapped control sizes to its content instead.
        /// </summary>
        protected FrameworkElement CreateLabelRow(FrameworkElement label, FrameworkElement control, bool isWrapped = false, double labelWidthRatio = 0.5)
        {
            var grid = new Grid();
            if (isWrapped)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }
            else
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(labelWidthRatio, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1 - labelWidthRatio, GridUnitType.Star) });
            }

            if (label != null)
            {
                label.Margin = new Thickness(2, 2, 5, 2);
                Grid.SetColumn(label, 0);
                grid.Children.Add(label);
            }
            if (control != null)
            {
                Grid.SetColumn(control, 1);
                grid.Children.Add(control);
            }
            return grid;
        }

        protected static Brush NotOpenedBackgroundBrush()
        {
            return Helper.Get<Brush>("NotOpenedEventBrush");
        }

        /// <summary>
        /// Fades the element's background; a fresh brush is animated, since a resource brush is
        /// frozen.
        /// </summary>
        protected void AnimateBackGroundColor(FrameworkElement element, Color? from, Color? to)
        {
            DependencyProperty backgroundProperty;
            switch (element)
            {
                case System.Windows.Controls.Control _:
                    backgroundProperty = System.Windows.Controls.Control.BackgroundProperty;
                    break;
                case Panel _:
                    backgroundProperty = Panel.BackgroundProperty;
                    break;
                case TextBlock _:
                    backgroundProperty = TextBlock.BackgroundProperty;
                    break;
                case Border _:
                    backgroundProperty = Border.BackgroundProperty;
                    break;
                default:
                    return;
            }

            var brush = new SolidColorBrush(from.GetValueOrDefault());
            element.SetValue(backgroundProperty, brush);
            brush.BeginAnimation(SolidColorBrush.ColorProperty, new ColorAnimation
            {
                From = from,
                To = to,
                Duration = new Duration(TimeSpan.FromSeconds(0.6))
            });
        }

        public virtual void Uninitialize()
        {
            VisibilityInfo?.Uninitialize();
            View = null;
        }
    }
}
