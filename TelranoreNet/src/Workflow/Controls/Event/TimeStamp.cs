/*
 * Shows an event's author and time on a right-docked button and lets creators or admins change the
 * time. The button's Tag holds the UTC DateTime, and GetValue reads it back. Clicking opens a
 * popup with a DateTimePicker in local time. Update converts the value back to UTC, calls SetValue
 * with the logged-in account names, closes the popup and raises ChangedLocally. CreateView must
 * run before SetValue, GetValue or Disable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telranor.eNet.Windows;
using Xceed.Wpf.Toolkit;

namespace Telranor.eNet.Workflow.Controls.Event
{
	public class TimeStamp
	{
		/// <summary>
		/// Raised only for edits made in the popup, whereas Changed fires on every SetValue.
		/// </summary>
		public Action<DateTime?> ChangedLocally;

		private readonly TemplateControl _templateControl;
		private Button _button;
		private PopupBaseWindow _dateTimePickerPopup;
		private Point _clickPosition;
		public Action Changed;

		public TimeStamp(TemplateControl templateControl)
		{
			_templateControl = templateControl;
		}

		public FrameworkElement CreateView(int creatorDeviceId)
		{
			_button = new Button()
			{
				Style = Helper.Get<Style>("CaseButtonStyle"),
				FontSize = 14
			};
			DockPanel.SetDock(_button, System.Windows.Controls.Dock.Right);

			// Other users get the same button, but clicking it does nothing.
			if (_templateControl.IsCreatorOrAdmin(creatorDeviceId))
			{
				// The Tag is read at click time, so the picker starts from the current stored
				// value.
				_button.Click += (sender, args) => ShowDateTimePickerPopup(_button.Tag as DateTime?);
				_button.PreviewMouseUp += (sender, args) => {
					_clickPosition = _templateControl.CaseWindow.GetClickPosition(args);
				};
			}

			return _button;
		}

		private void ShowDateTimePickerPopup(DateTime? timeStamp)
		{
			if (_dateTimePickerPopup == null || _dateTimePickerPopup.IsClosed)
			{
				_dateTimePickerPopup = new PopupBaseWindow
				{
					Owner = _templateControl.CaseWindow,
					OpenUpwards = true,
					OpenLeftwards = true,
					Position = _clickPosition,
					Content = CreateDateTimePickerPopup(timeStamp),
					Background = Brushes.Transparent
				};
				_dateTimePickerPopup.Loaded += (sender, args) => {
					if (_dateTimePickerPopup.Top < 0)
						_dateTimePickerPopup.Top = 0;
				};
				_dateTimePickerPopup.Show();
			}
			else
				_dateTimePickerPopup.Close();
		}

		private FrameworkElement CreateDateTimePickerPopup(DateTime? timeStamp)
		{
			var popup = new StackPanel { Background = Helper.Get<Brush>("AlternateRowBrush") };
			var label = new TextBlock { Text = "Update event time:", HorizontalAlignment = HorizontalAlignment.Center, Style = Helper.Get<Style>("SmallCapsTextBlockStyle"), Margin = new Thickness(5) };
			// Times are stored in UTC but edited in local time; with no value, the picker starts
			// at local now.
			var datePicker = new DateTimePicker { Value = timeStamp.HasValue ? timeStamp.Value.ToLocalTime() : DateTime.Now, Style = Helper.Get<Style>("DefaultDateTimePickerStyle"), Width = 400 };

			var buttons = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
			var okButton = Helper.CreateButton("Update", "check_gray_64x64.png", "CaseButtonStyle");
			okButton.Width = 200;
			okButton.Click += (sender, args) => {
				// A cleared picker gives null, which SetValue shows as "N/A".
				var valueInUtc = datePicker.Value?.ToUniversalTime();
				// The names shown are those of the current logged-in and child accounts, not of
				// the event's first creator.
				SetValue(valueInUtc, _templateControl.AuthService.LoggedInStandardOrParentAccount.Device.Alias, _templateControl.AuthService.ChildAccount.Device.Alias);
				_dateTimePickerPopup.Close();

				ChangedLocally?.Invoke(valueInUtc);
			};
			var cancelButton = Helper.CreateButton("Cancel", "cross_gray_64x64.png", "CaseButtonStyle");
			cancelButton.Width = 200;
			cancelButton.Click += (sender, args) => { _dateTimePickerPopup.Close(); };

			buttons.Children.Add(cancelButton);
			buttons.Children.Add(okButton);

			popup.Children.Add(label);
			popup.Children.Add(datePicker);
			popup.Children.Add(buttons);

			return new Border
			{
				BorderThickness = new Thickness(5),
				BorderBrush = Helper.Get<Brush>("BackgroundBrush"),
				CornerRadius = new CornerRadius(5),
				Child = popup
			};
		}

		public void SetValue(DateTime? utcTimeStamp, string creatorDisplayName, string creatorChildDisplayName)
		{
			if (utcTimeStamp != null)
			{
				_button.Tag = utcTimeStamp;
				var childDisplayName = "";
				if (!string.IsNullOrEmpty(creatorChildDisplayName))
					childDisplayName = " (" + creatorChildDisplayName + ")";

				// In this custom format, '/' becomes the current culture's date separator.
				_button.Content = $"{creatorDisplayName}{childDisplayName} - {utcTimeStamp.Value.ToLocalTime():MM/dd/yyyy HH:mm:ss}";
			}
			else
			{
				_button.Tag = null;
				_button.Content = "N/A";
			}
            // Fires for both the null and non-null branches, so listeners also see a time being
            // cleared.
            Changed?.Invoke();
		}

		public DateTime? GetValue()
		{
			// A null Tag gives null here, which SortEventsByDate treats as now.
			return (DateTime?) _button.Tag;
		}

		public void Disable()
		{
			_button.IsEnabled = false;
		}
	}
}
