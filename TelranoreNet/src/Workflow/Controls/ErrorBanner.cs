/*
 * Builds a red error banner holding a message and a Retry button, and shows or hides it from the
 * case's upload state. CreateView must run before Text, Update, ShowErrorBanner or
 * HideErrorBanner, because it creates the panel, text block and button those members use. The
 * Retry click forwards to the template control's event service, and Update picks which message to
 * show. Until Update runs, the banner is visible with its placeholder text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranor.eNet.Workflow.Controls
{
    public class ErrorBanner
    {
        private readonly TemplateControl _templateControl;

        private DockPanel _bannerDockPanel;
        private TextBlock _errorTextBlock;
        private Button _retryButton;

        public string Text
        {
            get => _errorTextBlock.Text;
            set => _errorTextBlock.Text = value;
        }

        public ErrorBanner(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        public FrameworkElement CreateView()
        {
            _errorTextBlock = new TextBlock
            {
                Style = Helper.Get<Style>("SmallCapsTextBlockStyle"),
                FontSize = 18,
                Text = "No Errors Found",
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(10),
                FontWeight = FontWeights.Bold,
            };
            // The dock side is set, but because the text block is added last and LastChildFill is
            // true, it takes all the width left beside the button.
            DockPanel.SetDock(_errorTextBlock, System.Windows.Controls.Dock.Left);

            _retryButton = Helper.CreateButton("Retry", @"refresh_gray_64x64.png", "CaseButtonStyle");
            _retryButton.Background = Helper.Get<Brush>("RedBrush");
            DockPanel.SetDock(_retryButton, System.Windows.Controls.Dock.Right);
            _retryButton.Click += (sender, args) =>
            {
                _templateControl.EventService.RetryUpload();
            };

            _bannerDockPanel = new DockPanel
            {
                LastChildFill = true,
                Margin = new Thickness(0),
                Background = Helper.Get<Brush>("RedBrush")
            };
            // The button is added before the text block so the button claims the right edge first
            // and the text fills the rest.
            _bannerDockPanel.Children.Add(_retryButton);
            _bannerDockPanel.Children.Add(_errorTextBlock);

            return _bannerDockPanel;
        }

        public void Update()
        {
            // A failed case upload takes precedence over pending events: with IsUploaded false and
            // three attempts, the case message shows; with two attempts and HasUnuploadedEvents
            // true, the case-data message shows instead.
            if (!_templateControl.Case.IsUploaded && _templateControl.Case.UploadAttemptCount >= 3)
            {
                ShowErrorBanner("Error uploading case to the server!");
            }
            else if (_templateControl.Case.HasUnuploadedEvents)
            {
                ShowErrorBanner("Error uploading case data to the server!");
            }
            else
            {
                HideErrorBanner();
            }
        }

        public void ShowErrorBanner(string errorText)
        {
            _errorTextBlock.Text = errorText;
            _bannerDockPanel.Visibility = Visibility.Visible;
        }

        public void HideErrorBanner()
        {
            // Collapsed gives up the banner's layout space, so the content below moves up rather
            // than leaving an empty gap.
            _bannerDockPanel.Visibility = Visibility.Collapsed;
        }
    }
}
