/*
 * Builds the case header bar, with the case state and name on the left and the mute, unmute and
 * case-link buttons on the right, and colours the bar by case state. CreateView must run before
 * the other public members, since it creates every control they touch. The mute buttons send a
 * mute request through the template control. The link buttons ask the template control to create
 * or revoke a one-time link, report failures in a prompt and successes in a toast, and keep the
 * case's CaseLinkUrl in step. The link buttons stay hidden until the case has a server ID, using a
 * one-shot UploadedCase subscription that is removed on upload or on unload.
 */
using FontAwesome6;
using Telranor.eNet.Windows;
using Telranor.eNet.Workflow.CaseNaming;
using Telranor.eNet.Workflow.Service.Dtos;
using NLog;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranor.eNet.Workflow.Controls
{
    public class InfoBanner
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly TemplateControl _templateControl;

        private DockPanel _bannerDockPanel;

        private Button _muteCaseButton;
        private Button _unmuteCaseButton;
        private Button _copyCaseLinkButton;
        private Button _revokeCaseLinkButton;
        private TextBlock _caseStateTextBlock;
        private TextBlock _caseNameTextBlock;
        /// <summary>
        /// Holds the UploadedCase subscription while the banner waits for the first upload. It is
        /// null when nothing is subscribed, so each removal path checks it and unsubscribes at most
        /// once.
        /// </summary>
        private Action<Database.Entities.Case> _caseUploadedHandler;

        /// <summary>
        /// Each value maps to one label and one background brush in SetCaseState.
        /// </summary>
        public enum CaseState
        {
            Open,
            CodeStroke,
            CodeNeuroIr,
            Closed
        }

        public InfoBanner(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        public FrameworkElement CreateView()
        {
            _bannerDockPanel = new DockPanel
            {
                LastChildFill = true,
                Margin = new Thickness(0, 0, 5, 0),
                Background = Helper.Get<Brush>("OrangeBrush")
            };

            _caseStateTextBlock = new TextBlock
            {
                Style = Helper.Get<Style>("SmallCapsTextBlockStyle"),
                FontSize = 18,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0),
                FontWeight = FontWeights.Bold,
            };
            DockPanel.SetDock(_caseStateTextBlock, System.Windows.Controls.Dock.Left);

            // This has to come after both the panel and the state text block exist, because it
            // writes to each; it replaces the orange starting background with green.
            SetCaseState(CaseState.Open);

            _caseNameTextBlock = new TextBlock
            {
                Style = Helper.Get<Style>("SmallCapsTextBlockStyle"),
                FontSize = 18,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontWeight = FontWeights.Bold,
            };

            // With no argument, the name falls back to the one derived from the case.
            UpdateCaseName();

            DockPanel.SetDock(_caseNameTextBlock, System.Windows.Controls.Dock.Left);

            _muteCaseButton = Helper.CreateButton("", @"alarm_gray_64x64.png", "CaseButtonStyle");
            _muteCaseButton.IsTabStop = false;
            _muteCaseButton.ToolTip = "Mute - disable alarms for this case";
            DockPanel.SetDock(_muteCaseButton, System.Windows.Controls.Dock.Right);
            // The handler only sends the request and does not swap the buttons itself; their
            // visibility changes only through SetCaseMuteStatus.
            _muteCaseButton.Click += async (sender, e) => { await UploadCaseMuteStatus(true); };

            _unmuteCaseButton = Helper.CreateButton("", @"alarm_crossed_red_64x64.png", "CaseButtonStyle");
            _unmuteCaseButton.ToolTip = "Unmute - enable alarms for this case";
            DockPanel.SetDock(_unmuteCaseButton, System.Windows.Controls.Dock.Right);
            _unmuteCaseButton.Click += async (sender, e) => { await UploadCaseMuteStatus(false); };

            // Exactly one of the two mute buttons ends up visible, matching the case's current
            // muted flag.
            SetCaseMuteStatus(_templateControl.Case.IsMuted);

            _copyCaseLinkButton = Helper.CreateButton("Copy Case Link", EFontAwesomeIcon.Solid_LinkSlash, null, "CaseButtonStyle");
            _copyCaseLinkButton.IsTabStop = false;
            _copyCaseLinkButton.ToolTip = "Generate a one-time secure link to this case and copy it to the clipboard";
            // Hidden rather than Collapsed keeps the button's space reserved, so the bar does not
            // shift when the link buttons appear.
            _copyCaseLinkButton.Visibility = Visibility.Hidden;
            DockPanel.SetDock(_copyCaseLinkButton, System.Windows.Controls.Dock.Right);
            _copyCaseLinkButton.Click += async (sender, e) => { await CopyCaseLink(); };

            _revokeCaseLinkButton = Helper.CreateButton("Revoke Case Link", EFontAwesomeIcon.Solid_CircleXmark, null, "CaseButtonStyle");
            _revokeCaseLinkButton.IsTabStop = false;
            _revokeCaseLinkButton.ToolTip = "Disconnect all guests currently viewing this case via a secure link";
            // If the resource lookup yields null, the framework's plain red brush is used instead.
            _revokeCaseLinkButton.Background = Helper.Get<Brush>("RedBrush") ?? Brushes.Red;
            _revokeCaseLinkButton.Visibility = Visibility.Hidden;
            DockPanel.SetDock(_revokeCaseLinkButton, System.Windows.Controls.Dock.Right);
            _revokeCaseLinkButton.Click += async (sender, e) => { await RevokeCaseLink(); };

            // Show link buttons immediately if case already has a server ID, or when the case is eventually uploaded
            if (_templateControl.Case.ServerId > 0)
            {
                _copyCaseLinkButton.Visibility = Visibility.Visible;
                _revokeCaseLinkButton.Visibility = Visibility.Visible;
            }
            else
            {
                // UploadedCase may report other cases, so the handler reacts only to this banner's
                // case.
                _caseUploadedHandler = (uploadedCase) =>
                {
                    // This compares object identity, so a different instance standing for the same
                    // case is ignored.
                    if (!ReferenceEquals(uploadedCase, _templateControl.Case))
                        return;

                    // Invoke runs the update on the panel's UI thread, whichever thread raised the
                    // event.
                    _bannerDockPanel.Dispatcher.Invoke(() =>
                    {
                        _copyCaseLinkButton.Visibility = Visibility.Visible;
                        _revokeCaseLinkButton.Visibility = Visibility.Visible;
                        // The null check guards against the Unloaded handler having already
                        // unsubscribed, and against a second run after removal.
                        if (_caseUploadedHandler != null)
                        {
                            _templateControl.CaseService.UploadedCase -= _caseUploadedHandler;
                            _caseUploadedHandler = null;
                        }
                    });
                };
                _templateControl.CaseService.UploadedCase += _caseUploadedHandler;

                // The service's event holds the handler, which references this banner, so
                // unsubscribing on unload lets the banner be released if no upload ever arrives.
                _bannerDockPanel.Unloaded += (s, a) =>
                {
                    if (_caseUploadedHandler != null)
                    {
                        _templateControl.CaseService.UploadedCase -= _caseUploadedHandler;
                        _caseUploadedHandler = null;
                    }
                };
            }

            // Right-docked children stack inward from the right edge in the order added: mute and
            // unmute at the far right, then revoke, then copy. The state text docks left, and the
            // name, added last, fills the remaining space.
            _bannerDockPanel.Children.Add(_muteCaseButton);
            _bannerDockPanel.Children.Add(_unmuteCaseButton);
            _bannerDockPanel.Children.Add(_revokeCaseLinkButton);
            _bannerDockPanel.Children.Add(_copyCaseLinkButton);
            _bannerDockPanel.Children.Add(_caseStateTextBlock);
            _bannerDockPanel.Children.Add(_caseNameTextBlock);

            return _bannerDockPanel;
        }

        private async Task UploadCaseMuteStatus(bool mute)
        {
            // The device ID comes from the logged-in standard or parent account, and the case's
            // ServerId is passed as it is, whatever its value.
            await _templateControl.UploadCaseMuteStatusAsync(_templateControl.AuthService.LoggedInStandardOrParentAccount.Device.Id, _templateControl.Case.ServerId, mute);
        }

        public void SetCaseMuteStatus(bool mute)
        {
            // For example, mute true collapses the mute button and shows the unmute button, so the
            // visible button always offers the opposite action.
            _muteCaseButton.Visibility = mute ? Visibility.Collapsed : Visibility.Visible;
            _unmuteCaseButton.Visibility = mute ? Visibility.Visible : Visibility.Collapsed;
        }

        // Returns a Task that completes when the user dismisses the error prompt.
        private Task ShowErrorPromptAsync(string title, string text, string selectableText = null)
        {
            // TrySetResult lets whichever of the OK click or the window closing happens first
            // complete the task; the later call does nothing.
            var tcs = new TaskCompletionSource<bool>();

            var prompt = new PromptWindow
            {
                Owner = _templateControl.CaseWindow,
                Title = title,
                MinWidth = 400,
                Image = "/Resources/Buttons/HighResImages/error_gray_64x64.png",
                Text = text,
                SelectableText = selectableText,
                ShowOkButton = true,
            };
            prompt.OkButtonClicked += (s, a) => tcs.TrySetResult(true);
            prompt.Closed += (s, a) => tcs.TrySetResult(true);
            // The prompt is shown without a modal dialog, so the returned task is the only way for
            // a caller to wait for it to be dismissed.
            prompt.Show();

            return tcs.Task;
        }

        private async Task CopyCaseLink()
        {
            var response = await _templateControl.CreateOneTimeLinkAsync();

            // Three cases count as failure: a null response, an empty URL, or an Error whose Code
            // is not zero. A response with a null Error also fails, because null compared with 0
            // is unequal.
            if (response == null || response.Error?.Code != 0 || string.IsNullOrEmpty(response.Url))
            {
                // The server's message is appended after a blank line only when one is present.
                await ShowErrorPromptAsync("Copy Case Link", "Failed to create case link." + (response?.Error?.Message != null ? "\n\n" + response.Error.Message : ""));
                return;
            }

            // Update local case model so callers can access the link if needed
            _templateControl.Case.CaseLinkUrl = response.Url;

            // Clipboard may be busy in remote sessions, so retry a few times before
            // falling back to a selectable-text prompt the user can copy manually.
            if (!Helper.CopyToClipboardWithRetry(response.Url))
            {
                // Passing the URL as selectable text lets the user copy it by hand.
                await ShowErrorPromptAsync("Copy Case Link", "Generated the case link but could not copy it to the clipboard (this can happen in remote/VM sessions). Select and copy the link below:", response.Url);
                return;
            }

            _templateControl.ShowSuccessToast("Case link copied to clipboard");
        }

        private async Task RevokeCaseLink()
        {
            // Yes resolves the task to true, while No or closing the window resolves it to false.
            // The first result wins, so a Closed event after a Yes click cannot cancel the revoke.
            var tcs = new TaskCompletionSource<bool>();
            var confirmationPrompt = new PromptWindow
            {
                Owner = _templateControl.CaseWindow,
                Title = "Revoke Case Link?",
                MinWidth = 400,
                Image = "/Resources/Buttons/HighResImages/delete_gray_64x64.png",
                Text = "This will immediately disconnect all guests currently viewing this case. You can generate a new link afterward.",
                ShowYesButton = true,
                ShowNoButton = true,
            };
            confirmationPrompt.YesButtonClicked += (s, a) => tcs.TrySetResult(true);
            confirmationPrompt.NoButtonClicked += (s, a) => tcs.TrySetResult(false);
            confirmationPrompt.Closed += (s, a) => tcs.TrySetResult(false);

            confirmationPrompt.Show();

            // Declining returns before any server call is made.
            if (!await tcs.Task)
                return;

            var response = await _templateControl.RevokeOneTimeLinkAsync();

            // The result is logged whether the call succeeded or failed; with a null response, the
            // code is logged as empty.
            _logger.Info(string.Format("RevokeCaseLink: server returned errorCode={0}, msg={1}", response?.Error?.Code, response?.Error?.Message ?? string.Empty));

            // Unlike the copy path, this path checks no URL, but a null Error still counts as
            // failure for the same null-versus-zero reason.
            if (response == null || response.Error?.Code != 0)
            {
                await ShowErrorPromptAsync("Revoke Case Link", "Failed to revoke case link." + (response?.Error?.Message != null ? "\n\n" + response.Error.Message : ""));
                return;
            }

            // Update local case model so callers observe the revoked state
            _templateControl.Case.CaseLinkUrl = null;

            _templateControl.ShowSuccessToast("Case link revoked");
        }

        public void SetCaseState(CaseState caseState)
        {
            // The default label shares the Open branch, so any value outside the four names shows
            // "Open" on green.
            switch (caseState)
            {
                case CaseState.Open:
                default:
                    {
                        _caseStateTextBlock.Text = "Open";
                        _bannerDockPanel.Background = Helper.Get<Brush>("GreenBrush");
                        break;
                    }
                case CaseState.CodeStroke:
                    {
                        _caseStateTextBlock.Text = "Code Stroke";
                        _bannerDockPanel.Background = Helper.Get<Brush>("OrangeBrush");
                        break;
                    }
                case CaseState.CodeNeuroIr:
                    {
                        _caseStateTextBlock.Text = "Code Neuro IR";
                        _bannerDockPanel.Background = Helper.Get<Brush>("RedBrush");
                        break;
                    }
                case CaseState.Closed:
                    {
                        _caseStateTextBlock.Text = "Closed";
                        // Closed uses the general background brush, so the bar loses its status
                        // colour.
                        _bannerDockPanel.Background = Helper.Get<Brush>("BackgroundBrush");
                        break;
                    }
            }
        }

        /// <summary>
        /// A null or empty argument falls back to the name built by CaseNamePattern from the
        /// current case.
        /// </summary>
        public void UpdateCaseName(string newCaseName = null)
        {
            if (!string.IsNullOrEmpty(newCaseName))
            {
                _caseNameTextBlock.Text = newCaseName;
            }
            else
            {
                _caseNameTextBlock.Text = CaseNamePattern.GetDisplayCaseName(_templateControl.Case);
            }
        }

        /// <summary>
        /// Both the bare name and its "Event"-suffixed form are accepted. Any other name leaves the
        /// state unchanged, and this method never sets Open or Closed.
        /// </summary>
        public void SetCaseStateBasedOnCustomEventName(string eventName)
        {
            if (eventName == "CodeStroke" || eventName == "CodeStrokeEvent")
            {
                SetCaseState(CaseState.CodeStroke);
            }
            else if (eventName == "CodeNeuroIr" || eventName == "CodeNeuroIrEvent")
            {
                SetCaseState(CaseState.CodeNeuroIr);
            }
        }
    }
}
