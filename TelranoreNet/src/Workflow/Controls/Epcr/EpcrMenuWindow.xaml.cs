/*
 * Popup that lists ePCR reports and hands the chosen one to the caller. The constructor shows only
 * the spinner; LoadDataAsync must be called afterwards to fetch the list through EpcrService and
 * swap the spinner for either the menu items or the no-data panel. Clicking an item raises
 * EpcrInfoClicked and then fades the window out. Cancel also fades it out. UpdatePosition runs on
 * load and on every size change, placing the window vertically against Position.Y and
 * AnchorBottomY.
 */
using Telranor.eNet.Windows;
using VelnoTor.Epcr;
using System;
using System.Threading.Tasks;
using System.Windows;
using Telranor.Utilities;

namespace Telranor.eNet.Workflow.Controls.Epcr
{
    public partial class EpcrMenuWindow : PopupBaseWindow
    {
        private readonly EpcrService _epcrService;
        private readonly EpcrNemsisDownloadConfig _nemsisConfig;

        /// <summary>
        /// Bottom edge of the anchor, in the same coordinates as Position.Y; used as Top when the
        /// window opens below it.
        /// </summary>
        public double AnchorBottomY { get; set; }
        /// <summary>
        /// Raised before the window fades out, so the handler still runs while the window is open.
        /// </summary>
        public Action<EpcrInfo> EpcrInfoClicked;

        public EpcrMenuWindow(EpcrService epcrService, EpcrNemsisDownloadConfig nemsisConfig)
        {
            InitializeComponent();
            _epcrService = epcrService;
            _nemsisConfig = nemsisConfig;
            _spinnerPanel.Visibility = Visibility.Visible;
            _noDataPanel.Visibility = Visibility.Collapsed;

            _menuItemsControl.MenuItemClicked += item =>
            {
                if (item is EpcrInfo epcrInfo) { EpcrInfoClicked?.Invoke(epcrInfo); FadeOutWindow(); }
            };
            _menuItemsControl.CancelButtonClicked += FadeOutWindow;
            this.SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// The constructor does not call this; until it runs the spinner stays visible.
        /// </summary>
        public async Task LoadDataAsync() => await GetEpcrInfos();

        private void OnSizeChanged(object sender, SizeChangedEventArgs e) { UpdatePosition(); }
        private void Window_Loaded(object sender, RoutedEventArgs e) { UpdatePosition(); }

        private void UpdatePosition()
        {
            // Before layout ActualHeight is 0, so there is nothing to fit yet; the later
            // SizeChanged call positions the window.
            if (ActualHeight == 0) return;
            // Position the window to fit on the working area. Prefer to show above the button if
            // there's room. Otherwise show it below the button if there's room. Otherwise show it
            // where it fits with the most space available above or below.
            var point = new System.Drawing.Point((int)Position.X, (int)Position.Y);
            var workingArea = Dpi.GetWorkingAreaRectangle(point);
            var avail_above = Position.Y - workingArea.Top;
            // Example: the working area spans 0 to 1000, Position.Y is 300, AnchorBottomY is 340
            // and the height is 500. Above gives 300 and below gives 660, so the window opens
            // below at 340.
            var avail_below = workingArea.Bottom - AnchorBottomY;
            if (avail_above >= ActualHeight)
                // Wanted behavior; show above button
                Top = Position.Y - ActualHeight;
            else if (avail_below >= ActualHeight)
                // Wanted behavior; show below button
                Top = AnchorBottomY;
            else if (avail_above >= avail_below)
            {
                // Last resort; show where most space is available.
                Top = workingArea.Top;
                // MaxHeight caps the window to the larger gap. With 300 above, 200 below and a
                // height of 500, Top becomes the working-area top and MaxHeight becomes 300.
                MaxHeight = avail_above;
            }
            else
            {
                Top = AnchorBottomY;
                MaxHeight = avail_below;
            }
        }

        private async Task GetEpcrInfos()
        {
            try
            {
                var infos = await _epcrService.GetFieldInfosAsync(_nemsisConfig);
                _spinnerPanel.Visibility = Visibility.Collapsed;
                // A null list and an empty list both show the no-data panel.
                _noDataPanel.Visibility = infos?.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
                _menuItemsControl.PopulateItems(MenuItem.From(
                    infos,
                    info => EpcrInfoToTitle(info) + " (" + ToFriendlyTime(info.ModifiedTime) + " ago)",
                    info => "/Resources/Buttons/HighResImages/case_gray_64x64_96dpi.png"
                ));
            }
            catch
            {
                // Any failure shows the no-data panel instead of leaving the spinner running,
                // including failures while populating the items.
                _spinnerPanel.Visibility = Visibility.Collapsed;
                _noDataPanel.Visibility = Visibility.Visible;
            }
        }

        private static string EpcrInfoToTitle(EpcrInfo info)
        {
            if (!string.IsNullOrEmpty(info.UnitNumber))
                return "Unit " + info.UnitNumber;
            if (!string.IsNullOrEmpty(info.CadNumber))
                return "CAD " + info.CadNumber;
            if (!string.IsNullOrEmpty(info.Nemsis?.UnitCallSign))
                return info.Nemsis.UnitCallSign;
            // If Nemsis is null this yields just "Report #".
            return $"Report #{info.Nemsis?.ReportDbId}";
        }

        private static string ToFriendlyTime(DateTime time)
        {
            // ModifiedTime is compared with UTC now. A future time is clamped to "0 sec". 90
            // minutes gives "1 hour", and 49 hours gives "2 days".
            var span = DateTime.UtcNow - time;
            if (span.TotalSeconds < 0) span = TimeSpan.FromSeconds(0);
            if (span.TotalSeconds < 60) return $"{(int)span.TotalSeconds} sec";
            if (span.TotalMinutes < 60) return $"{(int)span.TotalMinutes} min";
            if (span.TotalHours < 24) return $"{(int)span.TotalHours} hour{((int)span.TotalHours == 1 ? "" : "s")}";
            return $"{(int)span.TotalDays} day{((int)span.TotalDays == 1 ? "" : "s")}";
        }
    }
}
