using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telranor.eNet.Workflow.Controls.Expressions;
using Telranor.eNet.Workflow.Service;
using Telranor.Wpf;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.EditBox
{
	/// <summary>
	/// Text box control: persists its value on focus loss, or 5 seconds after the last text change,
	/// through the set-event path.
	/// </summary>
	public class EditBoxControlBase : SingleValueControl
	{
		private DispatcherTimer _changeEventDelayTimer;
		private string _previousText;

		public ReadOnlyInfo ReadOnlyInfo { get; set; }
		public Required Required { get; set; }
		public InputType InputType { get; set; }
		public int? Min { get; set; }
		public int? Max { get; set; }
		public int? MinWidth { get; set; } // used for cases when the edit box is aligned right of the label
		public OnChanged OnChanged { get; set; }

		protected EditBoxControlBase(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
		{
			ReadOnlyInfo = ReadOnlyInfo.FromJson(controlToken, templateControl);
			Required = Required.FromJson(controlToken, templateControl);
			InputType = StringToInputType(controlToken.ParseString("inputType"));
			Min = controlToken.ParseNullableInt("min");
			Max = controlToken.ParseNullableInt("max");
			MinWidth = controlToken.ParseNullableInt("minWidth");
			OnChanged = OnChanged.FromJson(controlToken, templateControl);

			// base.SetValue is used because the override writes to TextBox, which does not exist
			// until CreateView.
			base.SetValue("");
		}

		public TextBox TextBox { get; private set; }

		public override FrameworkElement CreateView(bool isWrapped = false)
		{
			// CreateView must run before Enable, SetValue or SetArgumentValue, which use TextBox
			// without a null check.
			TextBox = new TextBox { Style = Helper.Get<Style>("DefaultTextBoxStyle") };
			if (isWrapped)
			{
				// Wrapped layout only; width falls back to 100 when "minWidth" is absent.
				TextBox.MinWidth = MinWidth ?? 100;
				TextBox.Height = 39; // Set this so that it matches the height of the label
			}
			ReadOnlyInfo?.ApplyTo(TextBox);
			Required?.ApplyTo(this);
			TextBox.LostKeyboardFocus += TextBoxOnLostKeyboardFocus;
			TextBox.TextChanged += TextBoxOnTextChanged;
			TextBox.MouseEnter += TextBox_MouseEnter;
			TextBox.GotFocus += TextBox_GotFocus;

			// Five seconds after the last change the value is persisted even if focus stays in the
			// box.
			_changeEventDelayTimer = new DispatcherTimer
			{
				Interval = TimeSpan.FromSeconds(5),
			};
			_changeEventDelayTimer.Tick += ChangeEventDelayTimerOnTick;

			return TextBox;
		}

		public override void Enable(bool enable)
		{
			TextBox.IsEnabled = enable;
		}

		private void TextBoxOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
		{
			// We need this timer to handle the case where the user pastes text in a text box and leaves focus before the paste event gets handled
			_changeEventDelayTimer.Stop();
			// Stop then Start restarts the interval, so continuous typing keeps postponing the
			// tick.
			_changeEventDelayTimer.Start();

			if (Required != null)
			{
				// Required state only changes at the empty/non-empty boundary, e.g. "" to "a" or
				// "ab" to "", so other edits skip ApplyTo.
				if (string.IsNullOrEmpty(_previousText) && !string.IsNullOrEmpty(TextBox.Text) ||
				    !string.IsNullOrEmpty(_previousText) && string.IsNullOrEmpty(TextBox.Text))
				{
					// The edit control is required and is changing from empty to non-empty or vice-versa. We need to re-evaluate Required state of this control and all requirements later for control outcomes.
					Required.ApplyTo(this);
				}
			}
			_previousText = TextBox.Text;
		}
		private void ChangeEventDelayTimerOnTick(object sender, System.EventArgs eventArgs)
		{
			OnLostFocusOrAfterTextChangeDelay();
		}

		private void TextBoxOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs args)
		{
			OnLostFocusOrAfterTextChangeDelay();
		}

		private async void OnLostFocusOrAfterTextChangeDelay()
		{
			// Stopping here keeps a pending tick from running the persist path again for the same
			// value.
			_changeEventDelayTimer.Stop();

			// We need to persist the value even if it has not been changed (user pasted in new value and left focus before the paste event was handled).
			if (await CreateSetFieldEventIfRequiredAsync(false, false) && OnChanged != null)
			{
				// the "set" event was already added in CreateSetFieldEventIfRequired()
				await _templateControl.AddEventsAsync(OnChanged.ToCaseEvents(Name));
			}
		}

		public override void SetRequiredError(bool set)
		{
			base.SetRequiredError(set);
			TextBox?.SetValue(GdControl.HasErrorProperty, set);
		}

		public override void SetIsHighlighted(bool set)
		{
			base.SetIsHighlighted(set);
			TextBox?.SetValue(GdControl.IsHighlightedProperty, set);
		}

		public override string GetValue()
		{
			// Empty string before CreateView.
			return TextBox?.Text ?? "";
		}

		public override void SetValue(string value)
		{
			base.SetValue(value);

			TextBox.Text = value;
			// Setting Text raises TextChanged, which restarts the delay timer; its tick later runs
			// the persist path.
			NotifyValueChange();
		}

		public override void SetArgumentValue(string value)
		{
			// Unlike SetValue, this goes straight through the user-input persist path, so the set
			// event and OnChanged events can be added now.
			TextBox.Text = value;
			OnLostFocusOrAfterTextChangeDelay();
		}

		public override void SetIsUnopened(bool set)
		{
			base.SetIsUnopened(set);

			// Controls with a CustomEventName keep their background unchanged.
			if (TextBox == null || !string.IsNullOrEmpty(CustomEventName))
				return;

			if (IsUnopened)
			{
				TextBox.Background = NotOpenedBackgroundBrush();
			}
			else
			{
				AnimateBackGroundColor(TextBox, ColorFrom, ColorTo);
			}
		}

		private void TextBox_MouseEnter(object sender, MouseEventArgs e)
		{
			// Hovering over or focusing an unopened box marks it opened.
			if (IsUnopened)
				SetIsUnopened(false);
			e.Handled = true;
		}
		private void TextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			if (IsUnopened)
				SetIsUnopened(false);
			// Handled stops GotFocus from bubbling to parent elements.
			e.Handled = true;
		}

		public override void Uninitialize()
		{
			// Handlers and the timer tick are detached so the view no longer calls back into this
			// control after uninitialization.
			if (TextBox != null)
			{
				TextBox.LostKeyboardFocus -= TextBoxOnLostKeyboardFocus;
				TextBox.TextChanged -= TextBoxOnTextChanged;
				TextBox.MouseEnter -= TextBox_MouseEnter;
				TextBox.GotFocus -= TextBox_GotFocus;
			}

			if (_changeEventDelayTimer != null)
			{
				_changeEventDelayTimer.Stop();
				_changeEventDelayTimer.Tick -= ChangeEventDelayTimerOnTick;
				_changeEventDelayTimer = null;
			}

			base.Uninitialize();
		}
	}
}
