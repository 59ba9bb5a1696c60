/*
 * Shows a popup list of catalog entries from RalberenService.Get12LeadList, newest first, and
 * reports the one the user picks. Entries load once when the window is loaded. If the server
 * settings give a polling interval, they load again on each interval tick while a spinner shows. A
 * duration timer, if set, later stops both timers and hides the spinner. Choosing an entry invokes
 * WebServiceCatalogItemClicked and fades the window out, as Cancel does, and closing stops both
 * timers; the polling limits come from ServerSettingsService.
 */
#region

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using RALBEREN.EvmeFen.Transfer;
using Telranor.eNet.Windows;

#endregion

namespace Telranor.eNet.Telemetry.Ralberen
{
    public partial class RalberenMenuWindow : PopupBaseWindow
    {
        #region Declarations

        private readonly RalberenService _ralberenService;

        /// <summary>
        /// Called with the chosen entry just before the window fades out; may be left null.
        /// </summary>
        public Action<WebServiceCatalogItem> WebServiceCatalogItemClicked;
        /// <summary>
        /// Null when the polling interval is zero or less, hence the ?. calls.
        /// </summary>
        private readonly DispatcherTimer _pollingIntervalTimer;
        private readonly DispatcherTimer _pollingDurationTimer;

        #endregion

        #region Constructors

        public RalberenMenuWindow(RalberenService ralberenService,
                              ServerSettingsService serverSettingsService)
        {
            InitializeComponent();

            // Stops both timers so no tick fires after the window closes.
            Closing += (sender, args) =>
                       {
                           // Clean up when closed
                           _pollingIntervalTimer?.Stop();
                           _pollingDurationTimer?.Stop();
                       };

            _ralberenService = ralberenService;

            // Example: 15 fetches again every 15 seconds after the first load; zero or less means
            // only the Loaded fetch happens and no spinner shows.
            if (serverSettingsService.RalberenMonitorDataPollingIntervalInSeconds > 0)
            {
                _spinnerPanel.Visibility = Visibility.Visible;

                _pollingIntervalTimer = new DispatcherTimer
                                        {
                                            Interval = TimeSpan.FromSeconds(serverSettingsService.RalberenMonitorDataPollingIntervalInSeconds)
                                        };
                _pollingIntervalTimer.Tick += async (o,
                                                     args) =>
                                              {
                                                  await Get12LeadInfos();
                                              };
                _pollingIntervalTimer.Start();
            }
            else
            {
                _spinnerPanel.Visibility = Visibility.Collapsed;
            }

            // Example: with an interval of 15 and a duration of 300, about twenty extra fetches
            // happen before polling stops; zero or less lets polling run until close.
            if (serverSettingsService.MaxRalberenMonitorDataPollingDurationInSeconds > 0)
            {
                _pollingDurationTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(serverSettingsService.MaxRalberenMonitorDataPollingDurationInSeconds)
                };
                _pollingDurationTimer.Tick += (o,
                                               args) =>
                                              {
                                                  _spinnerPanel.Visibility = Visibility.Collapsed;

                                                  // Stopping itself makes the duration timer fire only
                                                  // once.
                                                  _pollingDurationTimer.Stop();
                                                  _pollingIntervalTimer?.Stop();
                                              };
                _pollingDurationTimer.Start();
            }

            // Clicks on items of any other type are ignored and leave the window open.
            _menuItemsControl.MenuItemClicked += clickedItem =>
                                                 {
                                                     var temp = clickedItem as WebServiceCatalogItem;
                                                     if (temp != null)
                                                     {
                                                         WebServiceCatalogItemClicked?.Invoke(temp);
                                                         FadeOutWindow();
                                                     }
                                                 };
            _menuItemsControl.CancelButtonClicked += FadeOutWindow;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads entries before sizing so the height limit is set with the list already filled.
        /// </summary>
        private async void Window_Loaded(object sender,
                                         RoutedEventArgs e)
        {
            await Get12LeadInfos();

            SetMaxHeightBasedOnWorkingArea();
        }

        /// <summary>
        /// Shared by the Loaded handler and each polling tick; each call replaces the whole list.
        /// </summary>
        private async Task Get12LeadInfos()
        {
            var temp = await _ralberenService.Get12LeadList();
            // Sorts by the third metadata value parsed as a date, newest first; ToList provides
            // the Count checked below, and a null list stays null.
            temp = temp?.OrderByDescending(t => DateTime.Parse(t.Metadata[2].Value)).ToList();
            // A null list makes the comparison false, so null and empty both show the no-data
            // panel.
            _noDataPanel.Visibility = temp?.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
            _menuItemsControl.PopulateItems(MenuItem.From(temp,
                i =>
                {
                    // The label shows the stored text as is, then its age, e.g. "<value> (5 min
                    // ago)" for an entry five minutes old.
                    var createdTime = i.Metadata[2].Value;
                    return $"{createdTime} ({ToFriendlyUploadTimeAgo(createdTime)} ago)";
                },
                                                          i => "/Resources/Buttons/HighResImages/monitor_heart_rate_gray_64x64_96dpi.png"));
        }

        private string ToFriendlyUploadTimeAgo(string createdTimeString)
        {
            // Parses the same text the sort parsed, then compares it with UtcNow, so the value is
            // treated as a UTC time.
            var createdTime = DateTime.Parse(createdTimeString);
            var temp = DateTime.UtcNow - createdTime;
            if (temp.TotalSeconds < 0)
            {
                // Due to rounding issues, make sure we're not negative
                temp = TimeSpan.FromSeconds(0);
            }

            // Each branch truncates: 3,600 seconds is 60 minutes, fails the minute check and gives
            // "1 hour"; 47 hours gives "1 day".
            if (temp.TotalSeconds < 60)
            {
                return $"{(int) temp.TotalSeconds} sec";
            }

            if (temp.TotalMinutes < 60)
            {
                return $"{(int) temp.TotalMinutes} min";
            }

            if (temp.TotalHours < 24)
            {
                var hours = (int) temp.TotalHours;
                // Only hours and days are pluralized; seconds and minutes use fixed abbreviations.
                return $"{hours} hour{(hours == 1 ? "" : "s")}";
            }

            var days = (int) temp.TotalDays;
            return $"{days} day{(days == 1 ? "" : "s")}";
        }

        #endregion
    }
}
