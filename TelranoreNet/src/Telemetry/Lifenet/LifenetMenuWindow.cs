/*
 * Shows a popup list of recent patient records fetched from LifenetService and reports the one the
 * user picks. The list loads once when the window is loaded. If a polling interval is configured,
 * the list is fetched again on each tick of an interval timer while a spinner shows. A second
 * timer, if configured, ends polling after a maximum duration by stopping both timers and hiding
 * the spinner. Picking a record invokes PatientRecordInfoClicked and fades the window out, as
 * Cancel also does, and closing the window stops both timers.
 */
#region

using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using VelnoTor.Lifenet;
using Telranor.eNet.Windows;
using Telranor.Utilities;

#endregion

namespace Telranor.eNet.Telemetry.Lifenet
{
    public partial class LifenetMenuWindow : PopupBaseWindow
    {
        #region Declarations

        /// <summary>
        /// Source of records for each fetch; set once in the constructor and used by every refresh.
        /// </summary>
        private readonly LifenetService _lifenetService;

        /// <summary>
        /// Called with the chosen record just before the window fades out; may be left null, hence
        /// the ?.Invoke.
        /// </summary>
        public Action<PatientRecordInfo> PatientRecordInfoClicked;
        /// <summary>
        /// Null when the polling interval setting is zero or less, which is why every use goes
        /// through ?.
        /// </summary>
        private readonly DispatcherTimer _pollingIntervalTimer;
        private readonly DispatcherTimer _pollingDurationTimer;
        public Action<object> MenuItemClicked;

        #endregion

        #region Constructors

        public LifenetMenuWindow(LifenetService lifenetService)
        {
            InitializeComponent();

            // Stops both timers on close so no later tick fetches again or touches the panels of a
            // closed window.
            Closing += (sender, args) =>
            {
                // Clean up when closed
                _pollingIntervalTimer?.Stop();
                _pollingDurationTimer?.Stop();
            };

            _lifenetService = lifenetService;

            // Example: a setting of 10 fetches again every 10 seconds after the first load; zero
            // or less means only the Loaded fetch happens and the spinner stays hidden.
            if (Globals.Settings.Telemetry.LifenetRecordPollingInterval > 0)
            {
                _spinnerPanel.Visibility = Visibility.Visible;

                _pollingIntervalTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(Globals.Settings.Telemetry.LifenetRecordPollingInterval)
                };
                _pollingIntervalTimer.Tick += async (o,
                                                     args) =>
                                              {
                                                  await GetPatientRecordInfos();
                                              };
                _pollingIntervalTimer.Start();
            }
            else
            {
                _spinnerPanel.Visibility = Visibility.Collapsed;
            }

            // Example: with an interval of 10 and a duration of 120, about twelve extra fetches
            // happen before this timer ends polling; zero or less here lets polling run until the
            // window closes.
            if (Globals.Settings.Telemetry.MaxLifenetRecordPollingDuration > 0)
            {
                _pollingDurationTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(Globals.Settings.Telemetry.MaxLifenetRecordPollingDuration)
                };
                _pollingDurationTimer.Tick += (o,
                                               args) =>
                                              {
                                                  _spinnerPanel.Visibility = Visibility.Collapsed;

                                                  // The duration timer stops itself as well, so it
                                                  // fires only once.
                                                  _pollingDurationTimer.Stop();
                                                  _pollingIntervalTimer?.Stop();
                                              };
                _pollingDurationTimer.Start();
            }

            // Clicks on items that are not PatientRecordInfo are ignored and leave the window
            // open.
            _menuItemsControl.MenuItemClicked += item =>
                                                 {
                                                     var temp = item as PatientRecordInfo;
                                                     if (temp != null)
                                                     {
                                                         PatientRecordInfoClicked?.Invoke(temp);
                                                         FadeOutWindow();
                                                     }
                                                 };
            _menuItemsControl.CancelButtonClicked += FadeOutWindow;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fetches first so SetMaxHeightBasedOnWorkingArea runs with the list already populated.
        /// </summary>
        private async void Window_Loaded(object sender,
                                         RoutedEventArgs e)
        {
            await GetPatientRecordInfos();

            SetMaxHeightBasedOnWorkingArea();
        }

        /// <summary>
        /// Shared by the Loaded handler and each polling tick; every call replaces the whole list
        /// with the latest result.
        /// </summary>
        private async Task GetPatientRecordInfos()
        {
            var temp = await _lifenetService.GetPatientRecordInfos();
            // A null result makes the comparison null, which counts as false, so both null and
            // empty results show the no-data panel.
            _noDataPanel.Visibility = temp?.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
            // Label example: a record with PatientId "P1" created 90 seconds ago reads "P1
            // (uploaded 1 min ago)"; every item gets the same icon path.
            _menuItemsControl.PopulateItems(MenuItem.From(temp,
                                                          i => $"{PatientRecordInfoToTitle(i)} (uploaded {ToFriendlyUploadTime(i.CreatedTime)} ago)",
                                                          i => "/Resources/Buttons/HighResImages/monitor_heart_rate_gray_64x64_96dpi.png"));
        }

        /// <summary>
        /// Picks the first non-empty value of PatientId, IncidentId, DeviceDescription and
        /// DeviceModel, in that order.
        /// </summary>
        private static string PatientRecordInfoToTitle(PatientRecordInfo info)
        {
            if (!string.IsNullOrEmpty(info.PatientId))
            {
                return info.PatientId;
            }

            if (!string.IsNullOrEmpty(info.IncidentId))
            {
                return info.IncidentId;
            }

            if (!string.IsNullOrEmpty(info.DeviceDescription))
            {
                return info.DeviceDescription;
            }

            if (!string.IsNullOrEmpty(info.DeviceModel))
            {
                return info.DeviceModel;
            }

            // A null title interpolates as empty text, so the label then starts directly with "
            // (uploaded".
            return null;
        }

        private string ToFriendlyUploadTime(DateTime createdTime)
        {
            // The difference is taken against UtcNow, so createdTime is compared as a UTC time.
            var temp = DateTime.UtcNow - createdTime;
            if (temp.TotalSeconds < 0)
            {
                // Due to rounding issues, make sure we're not negative
                temp = TimeSpan.FromSeconds(0);
            }

            // Each branch truncates to whole units: 59.9 seconds gives "59 sec", and 90 minutes
            // fails the minute check and gives "1 hour".
            if (temp.TotalSeconds < 60)
            {
                return $"{(int) temp.TotalSeconds} sec";
            }

            if (temp.TotalMinutes < 60)
            {
                return $"{(int) temp.TotalMinutes} min";
            }

            // Only hours and days get a plural "s"; seconds and minutes use fixed abbreviations.
            if (temp.TotalHours < 24)
            {
                var hours = (int) temp.TotalHours;
                return $"{hours} hour{(hours == 1 ? "" : "s")}";
            }

            // Example: 50 hours gives "2 days", and 30 hours gives "1 day".
            var days = (int) temp.TotalDays;
            return $"{days} day{(days == 1 ? "" : "s")}";
        }

        #endregion
    }
}
