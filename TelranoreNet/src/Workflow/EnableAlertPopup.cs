/*
 * Builds a borderless, draggable WPF window for choosing how long device alerts change state:
 * until the next schedule, until a chosen time, for one hour, for one day, indefinitely, or
 * cancel. The constructor stores the alert manager and flags, hooks the close and mouse handlers,
 * then builds the content once. The fixed-duration buttons await
 * AlertManager.SetDeviceAlertsStatus with an expiry or null, then close the window. The
 * specified-time button hides this window and opens a modal picker instead. IsClosed lets callers
 * check whether the window has been closed.
 */
using Delimon.Win32.IO;
using Telranor.eNet.Alert;
using Telranor.eNet.Workflow.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Orientation = System.Windows.Controls.Orientation;

namespace Telranor.eNet.Workflow {
  public class EnableAlertPopup : Window {

    // Text constants
    private const string ENABLE_ALERTS_TITLE_TEXT = "Enable";
    private const string DISABLE_ALERTS_TITLE_TEXT = "Disable";
    private const string POPUP_TITLE = "{0} alerts";
    private const string POPUP_EDIT_TIME_TITLE = "{0} alerts";
    private const string UNTIL_SELECTED_TIME_TEXT = "Until specified time";
    private const string FOR_1_HOUR_TEXT = "For 1 hour";
    private const string FOR_1_DAY_TEXT = "For 1 day";
    private const string UNTIL_NEXT_SCHEDULE = "Until next schedule";    
    private const string INDEFINITE_TEXT = "Indefinitely";
    private const string DT_PICKER_FORMAT_STRING = "ddd, dd MMM yyyy HH':'mm':'ss";
    private const string DT_PICKER_TIME_FORMAT_STRING = "H:mm";
    private const string CANCEL_BTN_IMAGE = "cross_gray_64x64.png";

    // Layout constants
    const int WIDTH = 460;
    const int HEIGHT = 360;

    private Window _ownerWindow;
    /// <summary>
    /// Set only by the Closed handler and never reset, so once true the instance stays closed.
    /// </summary>
    private bool _isClosed;
    private FrameworkElement _element;
    private AlertManager _alertManager;
    /// <summary>
    /// Together with _editTime this picks the title wording in GetTitleText.
    /// </summary>
    private readonly bool _areAlertsEnabled;
    private readonly bool _editTime;
    private AlertDataTimePickerWindow _alertDataTimePickerWindow;
    private DateTime? _nextAlertStatusChange;

    public bool IsClosed => _isClosed;

    // constructor
    public EnableAlertPopup(AlertManager alertManager, bool areAlertsEnabled, DateTime? nextAlertStatusChange, bool editTime = false) {
      Background = Brushes.Transparent;

      Width = WIDTH;
      Height = HEIGHT;

      ShowInTaskbar = false;
      // WPF only accepts AllowsTransparency with WindowStyle None, which is set below before the
      // window is shown.
      AllowsTransparency = true;
      ResizeMode = ResizeMode.NoResize;
      WindowStyle = WindowStyle.None;
      // Centres on the owner window when the caller assigns one before showing.
      WindowStartupLocation = WindowStartupLocation.CenterOwner;

      _alertManager = alertManager;
      _areAlertsEnabled = areAlertsEnabled;
      _editTime = editTime;
      _nextAlertStatusChange = nextAlertStatusChange;

      Closed += EnableAlertsPopup_Closed;
      MouseDown += EnableAlertsPopup_MouseDown;

      Content = CreateDateTimePickerPopup();
    }

    // move the window if needed
    private void EnableAlertsPopup_MouseDown(object sender, MouseButtonEventArgs e) {
      // DragMove throws unless the left button is down, so other buttons are ignored; with no
      // title bar this is the only way to move the window.
      if(e.LeftButton == MouseButtonState.Pressed) {
        DragMove();
      }
    }

    // Keep track of whether the popup is open
    private void EnableAlertsPopup_Closed(object sender, EventArgs e) {
      _isClosed = true;
    }

    // Create enable/disable notification popup
    private FrameworkElement CreateDateTimePickerPopup() {
      StackPanel stackPanel = new StackPanel { Background = Helper.Get<Brush>("AlternateRowBrush") };

      TextBlock titleTextBlock = new TextBlock {
        Text = GetTitleText(),
        HorizontalAlignment = HorizontalAlignment.Center,
        Style = Helper.Get<Style>("ButtonTextBlockStyle"),
        Margin = new Thickness(0, 20, 0, 0)
      };

      StackPanel dateTimePickerPanel = new StackPanel { Orientation = Orientation.Vertical };
      
      Button untilNextScheduled = Helper.CreateButton(UNTIL_NEXT_SCHEDULE, null, "CaseButtonStyle");
      untilNextScheduled.Width = 400;
      untilNextScheduled.Click += async (sender, args) => {
        // Passes a null expiry with true; the other three duration buttons pass false.
        await _alertManager.SetDeviceAlertsStatus(null, true);
        Close();
      };

      Button untilSelectedTime = Helper.CreateButton(UNTIL_SELECTED_TIME_TEXT, null, "CaseButtonStyle");
      untilSelectedTime.Width = 400;
      untilSelectedTime.Click += (sender, args) => {
        // Opens a new picker only if none exists or the last one has closed; otherwise the
        // existing picker is closed.
        if(_alertDataTimePickerWindow == null || _alertDataTimePickerWindow.IsClosed) {
          _alertDataTimePickerWindow = new AlertDataTimePickerWindow(_alertManager) {
            Owner = Window.GetWindow(this)
          };
          // Hiding first leaves only the modal picker visible. A true dialog result closes this
          // popup; cancelling or closing the picker brings this popup back.
          Hide();
          bool? result = _alertDataTimePickerWindow.ShowDialog();
          if(result == true) {
            Close();
          } else {
            Show();
          }
          return; 
        }
        _alertDataTimePickerWindow.Close();
      };

      Button for1Hour = Helper.CreateButton(FOR_1_HOUR_TEXT, null, "CaseButtonStyle");
      for1Hour.Width = 400;
      for1Hour.Click += async (sender, args) => {
        // Expiry is in UTC, so at 10:00 UTC the alerts change until 11:00 UTC.
        await _alertManager.SetDeviceAlertsStatus(DateTime.UtcNow.AddHours(1), false);
        Close();
      };

      Button for1Day = Helper.CreateButton(FOR_1_DAY_TEXT, null, "CaseButtonStyle");
      for1Day.Width = 400;
      for1Day.Click += async (sender, args) => {
        // Same as above but 24 hours ahead, so 10:00 UTC today gives 10:00 UTC tomorrow.
        await _alertManager.SetDeviceAlertsStatus(DateTime.UtcNow.AddDays(1), false);
        Close();
      };

      Button indefinite = Helper.CreateButton(INDEFINITE_TEXT, null, "CaseButtonStyle");
      indefinite.Width = 400;
      indefinite.Click += async (sender, args) => {
        // A null expiry with false sets the change with no end time.
        await _alertManager.SetDeviceAlertsStatus(null, false);
        Close();
      };

      Button cancel = Helper.CreateButton("Cancel", CANCEL_BTN_IMAGE, "CaseButtonStyle");
      cancel.Width = 400;
      cancel.Click += (sender, args) => { Close(); };

      dateTimePickerPanel.Children.Add(untilNextScheduled);
      dateTimePickerPanel.Children.Add(untilSelectedTime);
      dateTimePickerPanel.Children.Add(for1Hour);
      dateTimePickerPanel.Children.Add(for1Day);
      dateTimePickerPanel.Children.Add(indefinite);
      dateTimePickerPanel.Children.Add(cancel);

      stackPanel.Children.Add(titleTextBlock);
      stackPanel.Children.Add(dateTimePickerPanel);

      // The 5-pixel rounded border shows with rounded corners only because the window background
      // is transparent.
      return new Border {
        BorderThickness = new Thickness(5),
        BorderBrush = Helper.Get<Brush>("BackgroundBrush"),
        CornerRadius = new CornerRadius(5),
        Child = stackPanel
      };
    }

    // Get the String for the title
    private string GetTitleText() {
      // When editing the time, the title names the current state; otherwise it names the opposite
      // action. For example, with alerts enabled and not editing, the title reads "Disable
      // alerts".
      if(_editTime) {
        return string.Format(POPUP_TITLE, _areAlertsEnabled ? ENABLE_ALERTS_TITLE_TEXT : DISABLE_ALERTS_TITLE_TEXT);
      }

      return string.Format(POPUP_TITLE, !_areAlertsEnabled ? ENABLE_ALERTS_TITLE_TEXT : DISABLE_ALERTS_TITLE_TEXT);
    }

  }
}
