/*
 * Shows a green banner with a bold text message that hides itself a short time after a success
 * message. CreateView builds the panel and text block, and it must be called before any show or
 * hide method, since those use the fields directly. ShowSuccessAndAutoHide schedules a hide after
 * TIME_BEFORE_HIDE_BANNER milliseconds. Each call advances _showGeneration, so only the timer from
 * the latest call hides the banner.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranor.eNet.Workflow.Controls
{
    public class ToastInfoBanner
    {
        private DockPanel _bannerDockPanel;
        private TextBlock _toastMessageBlock;

        const int TIME_BEFORE_HIDE_BANNER = 3000; // Time in milliseconds
        /// <summary>
        /// A counter that each auto-hide show increases. A pending hide checks it to see whether a
        /// newer message has been shown since it was scheduled.
        /// </summary>
        private int _showGeneration;

        public FrameworkElement CreateView()
        {
            _bannerDockPanel = new DockPanel
            {
                LastChildFill = true,
                Margin = new Thickness(0, 0, 5, 0),
                Background = Helper.Get<Brush>("GreenBrush"),
            };
            
            _toastMessageBlock = new TextBlock
            {
                Style = Helper.Get<Style>("SmallCapsTextBlockStyle"),
                FontSize = 18,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0),
                FontWeight = FontWeights.Bold,
                Visibility = Visibility.Visible
            };
            
            DockPanel.SetDock(_toastMessageBlock, System.Windows.Controls.Dock.Left);
            _bannerDockPanel.Children.Add(_toastMessageBlock);

            return _bannerDockPanel;
        }

        public void SetCopiedToClipboardMessage(string caseSummaryName)
        {
            ShowSuccessAndAutoHide(caseSummaryName + " was copied to clipboard!");
        }

        public void ShowSuccessAndAutoHide(string text)
        {
            // For example, if the first message is shown at 0 ms and a second one at 2000 ms, the
            // first timer fires at 3000 ms and sees generation 1 against 2, so it does nothing.
            // The second timer hides the banner at 5000 ms.
            int generation = ++_showGeneration;
            ShowToastInfoBanner(text);
            Task.Delay(TIME_BEFORE_HIDE_BANNER).ContinueWith(_ =>
            {
                // The delayed continuation may run off the UI thread, so both the generation check
                // and the hide go through the dispatcher.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (generation == _showGeneration) HideToastInfoBanner();
                });
            });
        }

        /// <summary>
        /// Leaves _showGeneration unchanged, so a pending auto-hide from an earlier
        /// ShowSuccessAndAutoHide still hides text shown here.
        /// </summary>
        public void ShowToastInfoBanner(string text)
        {
            _toastMessageBlock.Text = text;
            _bannerDockPanel.Visibility = Visibility.Visible;
        }

        public void HideToastInfoBanner()
        {
            _bannerDockPanel.Visibility = Visibility.Collapsed;
            _toastMessageBlock.Text = string.Empty;
        }
    }
}
