/*
 * A popup window that lists ePCR reports so one can be picked. The constructor shows a spinner and
 * wires up the menu: choosing a report raises EpcrInfoClicked and then fades out, and cancel just
 * fades out. The window also repositions itself whenever its size changes. The owner must call
 * LoadDataAsync to fetch the reports through EpcrService, which replaces the spinner with either
 * the items or a no-data panel. Placement uses Position.Y as the top of the anchor and
 * AnchorBottomY as its bottom.
 */
using FontAwesome6;
using System;
using System.Threading.Tasks;
using Telranor.eNet.Windows;

namespace Telranor.eNet.Workflow.Controls.Epcr
{
    public partial class EpcrMenuWindow
    {
        /// <summary>
        /// Invoked only for items that are EpcrInfo, and before the window starts fading.
        /// </summary>
        public Action<VelnoTor.Epcr.EpcrInfo> EpcrInfoClicked;

        /// <summary>
        /// The window's Top when placed below the anchor. It is also the start point for measuring
        /// the space below.
        /// </summary>
        public double AnchorBottomY { get; set; }
        private readonly EpcrService _epcrService;
        private readonly EpcrNemsisDownloadConfig _nemsisConfig;

        public EpcrMenuWindow(EpcrService epcrService, EpcrNemsisDownloadConfig nemsisConfig)
        {
            InitializeComponent();

            _epcrService = epcrService;
            _nemsisConfig = nemsisConfig;
            // The spinner stays visible until GetEpcrInfos finishes or fails.
            _spinnerPanel.Visibility = System.Windows.Visibility.Visible;
            _noDataPanel.Visibility = System.Windows.Visibility.Collapsed;

            _menuItemsControl.MenuItemClicked += (item) =>
            {
                // Items of any other type are ignored and leave the window open.
                if (item is VelnoTor.Epcr.EpcrInfo epcrInfo)
                {
                    EpcrInfoClicked?.Invoke(epcrInfo);
                    FadeOutWindow();
                }
            };

            _menuItemsControl.CancelButtonClicked += FadeOutWindow;

            this.SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// The constructor does not call this, so the owner must await it after creating the
        /// window.
        /// </summary>
        public async Task LoadDataAsync()
        {
            await GetEpcrInfos();
        }

        private void OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            UpdatePosition();
        }

        /// <summary>
        /// Dynamic positioning based upon the present height of the window.
        /// Position the make above the anchor (button) if there's space;
        /// Otherwise, position it below, if there's space;
        /// If there is no space in either direction, limit the height and position along the top or bottom edge of the screen, whichever affords more space.
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            // A zero height means layout has not happened yet; the SizeChanged handler calls this
            // again once it does.
            if (ActualHeight == 0)
                return;

            var workingArea = Utilities.Dpi.GetWorkingAreaRectangle(new System.Drawing.Point((int)Position.X, (int)Position.Y));

            var spaceAbove = Position.Y - workingArea.Top;
            var spaceBelow = workingArea.Bottom - AnchorBottomY;

            // Example: working area 0 to 1080, Position.Y 300, AnchorBottomY 340, height 500.
            // There are 300 pixels above and 740 below, so the window goes below at Top 340. At
            // height 900 neither side fits, so the larger side below is chosen, giving Top 340 and
            // MaxHeight 740.
            if (spaceAbove >= ActualHeight)
            {
                Top = Position.Y - ActualHeight;
            }
            else if (spaceBelow >= ActualHeight)
            {
                Top = AnchorBottomY;
            }
            else
            {
                if (spaceAbove >= spaceBelow)
                {
                    Top = workingArea.Top;
                    // MaxHeight is only ever set in these two branches, so a later pass that fits
                    // keeps whatever cap was set earlier.
                    MaxHeight = spaceAbove;
                }
                else
                {
                    Top = AnchorBottomY;
                    MaxHeight = spaceBelow;
                }
            }
        }

        private async Task GetEpcrInfos()
        {
            try
            {
                var epcrInfos = await _epcrService.GetFieldInfosAsync(_nemsisConfig);
                _spinnerPanel.Visibility = System.Windows.Visibility.Collapsed;
                // A null or empty list shows the no-data panel.
                _noDataPanel.Visibility = (epcrInfos?.Count ?? 0) > 0 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                // Each title is followed by the age of the report. For example, unit "12" modified
                // 90 minutes ago reads "Unit 12 (1 hour ago)". Every item uses the same icon.
                _menuItemsControl.PopulateItems(MenuItem.From(epcrInfos, (i) => EpcrInfoToTitle(i) + $" ({ToFriendlyTime(i.ModifiedTime)} ago)", (_) => "/Resources/Buttons/HighResImages/case_gray_64x64_96dpi.png"));
            }
            catch (Exception)
            {
                // On failure, hide the spinner and show the no-data message.
                _spinnerPanel.Visibility = System.Windows.Visibility.Collapsed;
                _noDataPanel.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Titles are chosen in priority order: unit number, CAD number, NEMSIS call sign, then
        /// report id. If Nemsis is null, the result is just "Report #".
        /// </summary>
        private static string EpcrInfoToTitle(VelnoTor.Epcr.EpcrInfo epcrInfo)
        {
            if (!string.IsNullOrEmpty(epcrInfo.UnitNumber))
                return $"Unit {epcrInfo.UnitNumber}";
            if (!string.IsNullOrEmpty(epcrInfo.CadNumber))
                return $"CAD {epcrInfo.CadNumber}";
            if (!string.IsNullOrEmpty(epcrInfo.Nemsis?.UnitCallSign))
                return epcrInfo.Nemsis.UnitCallSign;

            return $"Report #{epcrInfo.Nemsis?.ReportDbId}";
        }

        private static string ToFriendlyTime(DateTime time)
        {
            // ModifiedTime is compared with UtcNow, so it is treated as UTC. Future times clamp to
            // "0 sec".
            TimeSpan diff = DateTime.UtcNow - time;
            if (diff.TotalSeconds < 0) diff = TimeSpan.FromSeconds(0);

            // Values truncate rather than round, so 119 seconds reads "1 min" and 36 hours reads
            // "1 day". Only hours and days get a plural "s".
            if (diff.TotalSeconds < 60)
            {
                return $"{(int)diff.TotalSeconds} sec";
            }

            if (diff.TotalMinutes < 60)
            {
                return $"{(int)diff.TotalMinutes} min";
            }

            if (diff.TotalHours < 24)
            {
                return $"{(int)diff.TotalHours} hour{((int)diff.TotalHours == 1 ? "" : "s")}";
            }

            return $"{(int)diff.TotalDays} day{((int)diff.TotalDays == 1 ? "" : "s")}";
        }
    }
}
