/*
 * Code-behind for the alert list window. It shows alert view models in a sortable grid, refreshes
 * their age text every second, blinks an alert row while any alert is listed, and routes Open,
 * Dismiss and Snooze clicks to the alerts themselves. Closing is turned into hiding, so the same
 * window and its list survive for reuse. It also shows the device's alerts-enabled status on the
 * enable button and toggles a popup for editing that status, passing it the AlertManager set
 * through SetAlertManager.
 */
using Telranor.eNet.Workflow;
using NLog;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Telranor.eNet.Alert
{
    public partial class AlertWindow
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private const string ENABLED_ALERTS_STATUS_TEXT = "Alerts enabled until:";
        private const string DISABLED_ALERTS_STATUS_TEXT = "Alerts disabled until:";
        private const string ENABLE_ALERT_STATUS_DATE_FORMAT = "MMM dd, yyyy HH:mm";
        private const string BASE_IMAGE_PATH = "/Resources/Buttons/HighResImages/";
        private const string IMAGE_ENABLED_ALERTS = "alarm_green_64x64.png";
        private const string IMAGE_DISABLED_ALERTS = "alarm_crossed_red_64x64.png";
        private const string IMAGE_ERROR_ENABLING_ALERTS = "alarm_crossed_red_64x64.png";
        private const string INDEFINITE_TEXT = "Indefinitely";

        public bool IsClosed { get; private set; }
        public AlertViewModelCollection AlertViewModels { get; set; } = new AlertViewModelCollection();

        private readonly DispatcherTimer _timer;
        private readonly System.Windows.Media.Animation.Storyboard _blinkingStoryboard;
        private AlertManager _alertManager;
        /// <summary>
        /// Null until SetDeviceAlertsStatus reports a status; in that case the popup receives false
        /// and the status text uses the disabled wording.
        /// </summary>
        private bool? _areAlertsEnabled = null;
        /// <summary>
        /// Kept so a newly opened popup starts from the last reported change time; a logout status
        /// update does not overwrite it.
        /// </summary>
        private DateTime? _nextAlertStatusChange = null;
        private bool _isBlinking;
        private EnableAlertPopup _enableAlertsPopup = null;

        public AlertWindow()
        {
            DataContext = this;
            InitializeComponent();
            Loaded += OnLoaded;
            Closing += OnClosing;
            Closed += OnClosed;

            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += TimerOnTick;

            // The blink animation is looked up once from the window's resources and reused by
            // BlinkBorder.
            _blinkingStoryboard = (System.Windows.Media.Animation.Storyboard)TryFindResource("_blinkAnimation");
        }

        private void BlinkBorder(bool blink)
        {
            // Returning when the state is unchanged keeps each added alert from restarting the
            // storyboard.
            if (blink == _isBlinking)
            {
                return;
            }

            if (blink)
            {
                // The alert row is visible only while blinking: Auto height shows it, and zero
                // height collapses it.
                _alertRow.Height = GridLength.Auto;
                _blinkingStoryboard.Begin();
            }
            else
            {
                _blinkingStoryboard.Stop();
                _alertRow.Height = new GridLength(0);
            }

            _isBlinking = blink;
        }

        /// <summary>
        /// Runs once a second after the window loads, so each row's relative age and snoozed marker
        /// stay current.
        /// </summary>
        private void TimerOnTick(object sender, EventArgs e)
        {
            foreach (var viewModel in AlertViewModels)
            {
                viewModel.UpdateTimeAgo();
            }
        }

        #region Dialog open/close

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            IsClosed = false;
            _timer.Start();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Cancelling the close and hiding instead keeps the window and its alert list alive;
            // the owner is then activated so focus returns to it.
            e.Cancel = true;
            Hide();
            Owner?.Activate();
        }

        private void OnClosed(object sender, EventArgs eventArgs)
        {
            IsClosed = true;
           
        }

        #endregion

        #region Alert handling

        public void AddAlert(IAlert alert)
        {
            var alertViewModel = new AlertViewModel(alert);
            AlertViewModels.Add(alertViewModel);
            // After an Add the count is at least one, so this always turns blinking on.
            BlinkBorder(AlertViewModels.Count > 0);
        }

        public void RemoveAlert(IAlert alert)
        {
            var alertViewModel = AlertViewModels.FirstOrDefault(avm => avm.Alert == alert);
            if (alertViewModel != null)
            {
                AlertViewModels.Remove(alertViewModel);
            }
            // Blinking stops once the last alert is gone; an alert that is not listed changes
            // nothing.
            BlinkBorder(AlertViewModels.Count > 0);
        }

        #endregion

        #region Buttons

        private void _openAlertButton_Click(object sender, RoutedEventArgs e)
        {
            // Each row button's DataContext is its row's AlertViewModel; any other context makes
            // the click a no-op.
            var alert = ((FrameworkElement)sender).DataContext is AlertViewModel alertViewModel ? alertViewModel.Alert : null;
            if (alert == null)
            {
                return;
            }

            _logger.Info($"'Open' alert button clicked for {alert.Type} #{alert.ItemId}");
            alert.Open();
        }

        private void _dismissAlertButton_Click(object sender, RoutedEventArgs e)
        {
            var alert = ((FrameworkElement)sender).DataContext is AlertViewModel alertViewModel ? alertViewModel.Alert : null;
            if (alert == null)
            {
                return;
            }

            _logger.Info($"'Dismiss' alert button clicked for {alert.Type} #{alert.ItemId}");
            alert.Dismiss(DismissReason.ItemDismissed);
        }

        private void _snoozeButton_Click(object sender, RoutedEventArgs e)
        {
            var alert = ((FrameworkElement)sender).DataContext is AlertViewModel alertViewModel ? alertViewModel.Alert : null;
            if (alert == null)
            {
                return;
            }

            _logger.Info($"'Snooze' alert button clicked for {alert.Type} #{alert.ItemId}");
            alert.Snooze(false);
        }

        private void _dismissAllButton_Click(object sender, RoutedEventArgs e)
        {
            _logger.Info("'Dismiss All' alerts button clicked");
            // Walking backwards keeps the remaining indexes valid if a dismissal removes its entry
            // from AlertViewModels during the loop.
            for (int i = AlertViewModels.Count - 1; i >= 0; --i)
            {
                AlertViewModels[i]?.Alert.Dismiss(DismissReason.ItemDismissed);
            }
        }

        private void _snoozeAllButton_Click(object sender, RoutedEventArgs e)
        {
            _logger.Info("'Snooze All' alerts button clicked");
            foreach (var viewModel in AlertViewModels)
            {
                viewModel?.Alert.Snooze(false);
            }
        }

        private void _alertDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            IAlert alert = GetDoubleClickedViewModel(e.OriginalSource as DependencyObject)?.Alert;
            if (alert == null)
            {
                return;
            }

            _logger.Info($"Double-click opening alert for {alert.Type} #{alert.ItemId}");
            alert.Open();
        }

        /// <summary>
        /// Check if source clicked belongs to a DataGridRow or Column Header
        /// </summary>
        private AlertViewModel GetDoubleClickedViewModel(DependencyObject source)
        {
            // Climbs the visual tree from the clicked element until it reaches a row, a column
            // header or the grid itself. Only a row yields a view model, so a double-click on a
            // header or on empty grid space returns null and opens nothing.
            while (source != null && !(source is DataGridRow || source is DataGridColumnHeader || source is DataGrid))
            {
                source = VisualTreeHelper.GetParent(source);
            }

            if (source is DataGridRow)
            {
                var viewModel = (source as DataGridRow).Item as AlertViewModel;
                if (viewModel != null)
                {
                    return viewModel;
                }
            }

            return null;
        }

        private void _alertDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // A direction is preset here only on a column's first sort click, when it has no
            // direction yet, and only for columns that are not text columns, before the grid
            // performs its own sort.
            if (e.Column.SortDirection == null && !(e.Column is DataGridTextColumn))
            {
                // First click: Sort in ascending order
                e.Column.SortDirection = ListSortDirection.Ascending;
            }
        }

        private void _alertDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        public void SetAlertManager(AlertManager alertManager)
        {
            _alertManager = alertManager;
        }

        private void _enableAlert_Click(object sender, RoutedEventArgs e)
        {
            ShowEnableAlertsPopup(false);
        }

        private void _editEnableAlert_Click(object sender, RoutedEventArgs e)
        {
            ShowEnableAlertsPopup(true);
        }

        private void ShowEnableAlertsPopup(bool isPopupForEdit)
        {
            // Works as a toggle: with no popup or a closed one, a new popup is built from the
            // current status; if one is open, the click closes it.
            if (_enableAlertsPopup == null || _enableAlertsPopup.IsClosed)
            {
                // A null status is passed as false through GetValueOrDefault, and the popup is
                // owned by the window that hosts this one.
                _enableAlertsPopup = new EnableAlertPopup(_alertManager, _areAlertsEnabled.GetValueOrDefault(), _nextAlertStatusChange, isPopupForEdit)
                {
                    Owner = Window.GetWindow(this)
                };
                _enableAlertsPopup.Show();
            }
            else
            {
                _enableAlertsPopup.Close();
            }
        }

        public void SetDeviceAlertsStatus(bool? areAlertsEnabled, DateTime? nextAlertStatusChange, bool logOut = false)
        {
            _areAlertsEnabled = areAlertsEnabled;
            var resource = BASE_IMAGE_PATH;
            // True gives the green alarm icon, false the crossed red one, and null the error
            // image.
            if (areAlertsEnabled != null)
            {
                if ((bool)areAlertsEnabled)
                {
                    resource = resource + IMAGE_ENABLED_ALERTS;
                }
                else
                {
                    resource = resource + IMAGE_DISABLED_ALERTS;
                }
            }
            else
            {
                resource = resource + IMAGE_ERROR_ENABLING_ALERTS;
            }

            var image = new System.Windows.Media.Imaging.BitmapImage(new Uri(resource, UriKind.Relative));
            Telranor.Wpf.Button.SetImage(_enableAlerts, image);

            // On logout the stored change time is kept, but the text shows Indefinitely, as if no
            // change were scheduled.
            if (!logOut)
            {
                _nextAlertStatusChange = nextAlertStatusChange;
                SetUntilEnableAlertsVisibility(nextAlertStatusChange);
            }
            else
            {
                SetUntilEnableAlertsVisibility(null);
            }
        }

        private void SetUntilEnableAlertsVisibility(DateTime? nextAlertStatusChange)
        {
            // Only a status of exactly true uses the enabled wording, so false and null both read
            // as disabled; the date is converted to local time and shown as month, day, year and
            // 24-hour time.
            Telranor.Wpf.ImageButton.SetAlertStatusText(_enableAlerts, _areAlertsEnabled == true ? ENABLED_ALERTS_STATUS_TEXT : DISABLED_ALERTS_STATUS_TEXT);
            Telranor.Wpf.ImageButton.SetAlertDateText(_enableAlerts, nextAlertStatusChange != null ? nextAlertStatusChange.Value.ToLocalTime().ToString(ENABLE_ALERT_STATUS_DATE_FORMAT) : INDEFINITE_TEXT);
        }

        #endregion
    }
}
