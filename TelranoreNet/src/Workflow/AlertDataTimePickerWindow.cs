/*
 * Shows a borderless, draggable dialog where the user picks a date and time that is handed to the
 * alert manager. The constructor sets up the window and builds its content. The Done handler
 * converts the picked local time to UTC. If the time is less than a second ahead, it posts a
 * status message; otherwise it awaits SetDeviceAlertsStatus with that time and false. Both buttons
 * set DialogResult and close the window, and the Closed handler records this in IsClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telranor.eNet.Alert;
using Telranor.eNet.Workflow.Controls;
using Xceed.Wpf.Toolkit;
using Orientation = System.Windows.Controls.Orientation;

namespace Telranor.eNet.Workflow
{
    public class AlertDataTimePickerWindow : Window
    {
        /// <summary>
        /// Abbreviated day name, two-digit day, abbreviated month, four-digit year, then 24-hour
        /// time with seconds; the quoted colons are literal, so the culture's time separator cannot
        /// replace them.
        /// </summary>
        const string DT_PICKER_FORMAT_STRING = "ddd, dd MMM yyyy HH\':\'mm\':\'ss";
        /// <summary>
        /// 24-hour clock with no leading zero on the hour, used in the picker's time list.
        /// </summary>
        const string DT_PICKER_TIME_FORMAT_STRING = "H:mm";

        const string CANCEL_BTN_IMAGE = "cross_gray_64x64.png";
        const string OK_BTN_IMAGE = "ok_gray_64x64.png";
        private readonly string SELECT_TIME_MSG      = "Select time";

        private const int WIDTH = 460;
        private const int HEIGHT = 250;

        private readonly AlertManager _alertManager;
        
        /// <summary>
        /// Set only by the Closed handler and never reset, so it stays true once the window has
        /// closed.
        /// </summary>
        private bool _isClosed;
        public bool IsClosed { get { return _isClosed; } }

        public AlertDataTimePickerWindow(AlertManager alertManager)
        {
            this._alertManager = alertManager;

            Background = Brushes.Transparent;

            Width = WIDTH;
            Height = HEIGHT;
            ShowInTaskbar = false;
            // WPF requires WindowStyle None when AllowsTransparency is true, so the window shows
            // only the content panel's own background.
            AllowsTransparency = true;
            ResizeMode = ResizeMode.NoResize;
            WindowStyle = WindowStyle.None;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Closed += EnableAlertsPopup_Closed;
            MouseDown += EnableAlertsPopup_MouseDown;
            Content = CreateDateTimePickerPopup();
        }

        private void EnableAlertsPopup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down; it is the only way to move a window
            // without a title bar.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        
        private void EnableAlertsPopup_Closed(object sender, EventArgs e)
        {
            _isClosed = true;
        }

        private FrameworkElement CreateDateTimePickerPopup()
        {
            var root = new StackPanel { Background = Helper.Get<Brush>("AlternateRowBrush") };
            var headerText = new TextBlock { Text = SELECT_TIME_MSG, HorizontalAlignment = HorizontalAlignment.Center, Style = Helper.Get<Style>("ButtonTextBlockStyle"), Margin = new Thickness(0, 20, 0, 0) };
            var datePicker = new DateTimePicker()
            {
                Value = DateTime.Now,
                Style = Helper.Get<Style>("DefaultDateTimePickerStyle"),
                Width = 400,
                Margin = new Thickness(0, 20, 0, 0),
                Format = DateTimeFormat.Custom,
                FormatString = DT_PICKER_FORMAT_STRING,
                TimeFormat = DateTimeFormat.Custom,
                TimeFormatString = DT_PICKER_TIME_FORMAT_STRING,
            };
            var buttonsContainer = new StackPanel { Orientation = Orientation.Vertical };
            
            var okBtn = Helper.CreateButton("Done", OK_BTN_IMAGE, "CaseButtonStyle");
            okBtn.Width = 400;
            okBtn.Click += async (sender, args) =>
            {
                DateTime? enableAlertsTime = datePicker.Value?.ToUniversalTime();
                // A null Value becomes DateTime.MinValue, far in the past, so it takes the error
                // branch; a time 0.5 seconds ahead also fails because 0.5 < 1.
                if ((enableAlertsTime.GetValueOrDefault() - DateTime.UtcNow).TotalSeconds < 1)
                {
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorTimeIsInThePast);
                }
                else
                {
                    await _alertManager.SetDeviceAlertsStatus(enableAlertsTime, false);
                }
                
                // Reached in both branches, so a rejected time still closes the dialog with true.
                // Setting DialogResult throws unless the window was opened with ShowDialog.
                DialogResult = true;
                Close();
            };
            var cancelBtn = Helper.CreateButton("Cancel", CANCEL_BTN_IMAGE, "CaseButtonStyle");
            cancelBtn.Width = 400;
            cancelBtn.Click += (sender, args) =>
            {
                DialogResult = false;
                Close();
            };
            
            buttonsContainer.Children.Add(okBtn);
            buttonsContainer.Children.Add(cancelBtn);
            
            root.Children.Add(headerText);
            root.Children.Add(datePicker);
            root.Children.Add(buttonsContainer);
            
            return root;
        }
    }
}
