/*
 * Pop-up listing recent 12-lead entries from ZentevikService. It fetches once when the window
 * loads and, if a polling interval is configured, again on every timer tick. A second timer, when
 * configured, ends polling after the maximum duration by stopping both timers and hiding the
 * spinner. Clicking a 12-lead entry hands it to TwelveLeadInfoClicked and fades the window out,
 * while cancel only fades it out. Closing the window stops both timers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using VelnoTor.Zentevik;
using Telranor.eNet.Windows;

namespace Telranor.eNet.Telemetry.Zentevik
{
    public partial class ZentevikMenuWindow : PopupBaseWindow
    {
        private readonly ZentevikService _zentevikService;
        public Action<TwelveLeadInfo> TwelveLeadInfoClicked;
        private readonly DispatcherTimer _pollingIntervalTimer;
        private readonly DispatcherTimer _pollingDurationTimer;
        public Action<object> MenuItemClicked;


        public ZentevikMenuWindow(ZentevikService zentevikService, ServerSettingsService serverSettingsService)
        {
            InitializeComponent();
            Closing += (sender, args) =>
            {
                // Stops polling on close so no tick fetches for a closed window; the
                // null-conditional calls cover timers never created because their setting was zero
                // or less.
                _pollingIntervalTimer?.Stop();
                _pollingDurationTimer?.Stop();
            };
            _zentevikService = zentevikService;

            if (serverSettingsService.CorsiumMonitorDataPollingIntervalInSeconds > 0)
            {
                // The spinner signals that the list keeps refreshing; it is hidden when polling is
                // off or once the duration timer ends it.
                _spinnerPanel.Visibility = Visibility.Visible;
                _pollingIntervalTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(serverSettingsService.CorsiumMonitorDataPollingIntervalInSeconds)
                };

                _pollingIntervalTimer.Tick += async (o, args) =>
                {
                    await Get12LeadInfos();
                };
                _pollingIntervalTimer.Start();
            }
            else
            {
                _spinnerPanel.Visibility = Visibility.Collapsed;
            }

            if (serverSettingsService.MaxCorsiumMonitorDataPollingDurationInSeconds > 0)
            {
                _pollingDurationTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(serverSettingsService.MaxCorsiumMonitorDataPollingDurationInSeconds)
                };

                // Fires once, stopping itself and the polling timer; if this timer is not
                // configured, polling runs until the window closes.
                _pollingDurationTimer.Tick += (o, args) =>
                {
                    _spinnerPanel.Visibility = Visibility.Collapsed;
                    _pollingDurationTimer.Stop();
                    _pollingIntervalTimer?.Stop();
                };
                _pollingDurationTimer.Start();
            }

            _menuItemsControl.MenuItemClicked += (item) =>
            {
                // Items that are not TwelveLeadInfo are ignored and the window stays open.
                if (item is TwelveLeadInfo twelveLeadInfo)
                {
                    TwelveLeadInfoClicked?.Invoke(twelveLeadInfo);
                    FadeOutWindow();
                }
            };
            _menuItemsControl.CancelButtonClicked += FadeOutWindow;
        }


        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            await Get12LeadInfos();
            //We don't automatically resize when adding the extra contents. We just use
            //the maximum height we are allowed as determined by the user's screen size.
            SetMaxHeightBasedOnWorkingArea();
        }


        private async Task Get12LeadInfos()
        {
            Get12LeadInfosResponse response = await _zentevikService.Get12LeadInfos();
            List<TwelveLeadInfo> twelveLeadInfos = response?.TwelveLeadInfos;

            // A null response, or a null or empty list, shows the no-data panel; the menu is
            // repopulated with the new result on every call.
            _noDataPanel.Visibility = (twelveLeadInfos?.Count > 0) ? Visibility.Collapsed : Visibility.Visible;

            _menuItemsControl.PopulateItems(MenuItem.From(twelveLeadInfos,
                i => i.Label + " (uploaded " + ToFriendlyUploadTime(i.CapturedTime) + " ago)",
                i => "/Resources/Buttons/HighResImages/monitor_heart_rate_gray_64x64_96dpi.png"));
        }


        private string ToFriendlyUploadTime(DateTime createdTime)
        {
            // CapturedTime is compared with UtcNow, so it is treated as UTC; future times clamp to
            // 0 sec. Each unit is truncated: 119 seconds gives 1 min, 90 minutes gives 1 hour and
            // 47 hours gives 1 day. Only hour and day take a plural s.
            TimeSpan difference = DateTime.UtcNow - createdTime;
            if (difference.TotalSeconds < 0)
            {
                difference = TimeSpan.FromSeconds(0);
            }

            if (difference.TotalSeconds < 60)
            {
                return $"{(int)difference.TotalSeconds} sec";
            }

            if (difference.TotalMinutes < 60)
            {
                return $"{(int) difference.TotalMinutes} min";
            }

            if (difference.TotalHours < 24)
            {
                return $"{(int) difference.TotalHours} hour{((int)difference.TotalHours == 1 ? "" : "s")}";
            }

            return $"{(int) difference.TotalDays} day{((int)difference.TotalDays == 1 ? "" : "s")}";
        }
    }
}
