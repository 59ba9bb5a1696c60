/*
 * Builds a workflow button from a JSON control token and runs its click pipeline: a required-field
 * check, a single-call preflight check, then either the configured conditions or an optional
 * Yes/No confirmation, and finally either an ePCR download or the recording of a ButtonEvent plus
 * the OnClick events in the template. Instances come only from FromJson, and CreateView must run
 * before Enable, StartBlinking or Uninitialize, because those use the button it creates. The ePCR
 * path opens a toggleable history window and remembers the chosen record per epcrName in the
 * template, so the redownload path can repeat that download without the window. It then maps the
 * downloaded fields into the template and saves attachments into the attachment manager's
 * decrypted directory. Prompt windows are kept in fields and reused while open, and the
 * confirmation answer is delivered through a TaskCompletionSource.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telranor.eNet.Messenger;
using Telranor.eNet.Workflow.Controls.Conditions;
using Telranor.eNet.Workflow.Controls.Epcr;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Windows;
using Telranor.Utilities;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls {
    public class ButtonControl : Control {
        /// <summary>
        /// Created in CreateView; null until then, so every member that touches it needs CreateView
        /// to have run first.
        /// </summary>
        private System.Windows.Controls.Button _button;

        // Holds the currently-open ePCR history window, or null when none is showing.
        private Telranor.eNet.Workflow.Controls.Epcr.EpcrMenuWindow _epcrMenuWindow;

        /// <summary>
        /// The confirmation prompt and its pending answer are used as a pair: the task source
        /// exists only while a question is unanswered, and CompleteConfirmation clears both
        /// together.
        /// </summary>
        private Telranor.eNet.Windows.PromptWindow _confirmationPrompt;
        private System.Threading.Tasks.TaskCompletionSource<bool> _confirmationTcs;
        /// <summary>
        /// Set for the whole of ButtonOnClick, including its awaits, so a second click during a
        /// running click is ignored instead of starting a parallel pipeline.
        /// </summary>
        private bool _ButtonOnClickInProgress = false;
        private Telranor.eNet.Windows.PromptWindow _requiredErrorPrompt;
        private Telranor.eNet.Windows.PromptWindow _preflightRefusalPrompt;
        public string Text { get; set; }
        public bool DisableAfterClick { get; set; }
        public bool AskForConfirmation { get; set; }
        public Color? BackgroundColor { get; set; }
        public Blink Blink { get; set; }
        public OnClick OnClick { get; set; }
        /// <summary>
        /// Derived from the token's JSON path in FromJson, not read from a JSON property.
        /// </summary>
        public bool IsInsideGroup { get; private set; }
        /// <summary>
        /// Default style name; FromJson replaces it for buttons placed directly in the first
        /// screen's controls or groups.
        /// </summary>
        public string ButtonTemplateName { get; set; } = "CaseTemplateButton";

        /// <summary>
        /// Private, so instances only come from FromJson, which also wires the OnClick callbacks.
        /// </summary>
        private ButtonControl(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl) {
        }

        public static ButtonControl FromJson(JToken controlToken, TemplateControl templateControl) {
            var obj = new ButtonControl(controlToken, templateControl) {
                Text = controlToken.ParseString("text"),
                DisableAfterClick = controlToken.ParseBool("disableAfterClick"),
                AskForConfirmation = controlToken.ParseBool("askForConfirmation"),
                BackgroundColor = controlToken.ParseColor("backgroundColor"),
                Blink = Telranor.eNet.Workflow.Controls.Blink.FromJson(controlToken),
                OnClick = Telranor.eNet.Workflow.Controls.OnClick.FromJson(controlToken, templateControl),
                IsInsideGroup = controlToken.Path.StartsWith("caseTemplate.screens[0].groups")
            };
            // Buttons whose OnClick is barcode-scan-only produce no control; the caller receives
            // null instead of a button.
            if(obj.OnClick != null && obj.OnClick.BarcodeScanOnly) {
                return null;
            }
            // The two path prefixes differ, so at most one of these two overrides applies; any
            // other path keeps the default template name.
            if(controlToken.Path.StartsWith("caseTemplate.screens[0].controls")) {
                obj.ButtonTemplateName = "CaseButtonStyleWithTextWrapping";
            }
            if(obj?.IsInsideGroup == true) {
                obj.ButtonTemplateName = "CaseButtonStyle";
            }
            if(obj.OnClick != null) {
                // Gives OnClick the name of the control that owns it.
                obj.OnClick.ControlName = obj.Name;
            }
            // Subscribes to OnClick.PromptResult, so a positive result raised there runs the
            // confirmed-click pipeline directly.
            obj.InitCallbacks();
            return obj;
        }

        public override FrameworkElement CreateView(bool isWrapped = false) {
            _button = Helper.CreateButton(Text, null, ButtonTemplateName);
            if(BackgroundColor.HasValue) {
                _button.Background = new SolidColorBrush(BackgroundColor.Value);
            }
            // With no Blink there is never an animation, so the brush can be frozen; a blinking
            // button must keep it unfrozen because StartBlinking animates its Color.
            if(Blink == null) {
                _button.Background.Freeze();
            }
            _button.Click += ButtonOnClick;
            if(IsInsideGroup) {
                // Inside a group the button is shown in a row next to this control's label instead
                // of standing alone.
                return FinalizeView(CreateLabelRow(CreateLabel(), _button, isWrapped, 0.25));
            }
            return FinalizeView(_button);
        }

        private void ConfirmationPromptYesButtonClicked(object sender, EventArgs e) {
            CompleteConfirmation(true);
        }

        private void ConfirmationPromptNoButtonClicked(object sender, EventArgs e) {
            CompleteConfirmation(false);
        }

        private void ConfirmationPromptClosed(object sender, EventArgs e) {
            CompleteConfirmation(false);
        }

        /// <summary>
        /// TrySetResult makes the first answer win, so a later No or close does not throw on an
        /// already completed task.
        /// </summary>
        private void CompleteConfirmation(bool result) {
            _confirmationTcs?.TrySetResult(result);
            _confirmationTcs = null;
            if (_confirmationPrompt != null) {
                // Handlers are removed before Close so the Closed event raised by Close does not
                // call back into this method a second time.
                _confirmationPrompt.YesButtonClicked -= ConfirmationPromptYesButtonClicked;
                _confirmationPrompt.NoButtonClicked -= ConfirmationPromptNoButtonClicked;
                _confirmationPrompt.Closed -= ConfirmationPromptClosed;
                _confirmationPrompt.Close();
                _confirmationPrompt = null;
            }
        }

        public void InitCallbacks() {
            if (OnClick != null) {
                OnClick.PromptResult += OnPromptResult;
            }
        }

        /// <summary>
        /// A true result skips the required, preflight, condition and confirmation checks of
        /// ButtonOnClick and goes straight to the confirmed pipeline.
        /// </summary>
        private async void OnPromptResult(bool result) {
            if (result) {
                await OnButtonClickConfirmed();
            }
        }

        private async void ButtonOnClick(object sender, RoutedEventArgs args) {
            if (_ButtonOnClickInProgress) return;
            _ButtonOnClickInProgress = true;
            try {
                // When CheckRequired is null the comparison is null == false, which is false, so
                // the click proceeds; only an explicit false result stops it.
                if (OnClick != null && OnClick?.CheckRequired?.Execute() == false) {
                    ShowRequiredErrorPrompt();
                    return;
                }
                // A non-empty reason aborts the click after showing it; a null StartCall or an
                // empty reason lets the click continue.
                var preflightReason = OnClick?.StartCall?.GetSingleCallInfoPreflightRefusalReason();
                if (!string.IsNullOrEmpty(preflightReason)) {
                    ShowPreflightRefusalPrompt(preflightReason);
                    return;
                }
                // With Conditions null the comparison null > 0 is false, so the confirmation
                // branch is tried; when conditions exist they are awaited one after another, no
                // confirmation is asked, and the confirmed pipeline runs after them.
                if (OnClick?.Conditions?.Count > 0) {
                    foreach (var condition in OnClick.Conditions) {
                        await condition.ExecuteAsync();
                    }
                } else if (AskForConfirmation) {
                    var confirmed = await ShowConfirmationPromptAsync();
                    if (!confirmed) return;
                }
                await OnButtonClickConfirmed();
            } finally {
                // Runs on every early return too, so a refused or cancelled click does not leave
                // the button permanently ignoring clicks.
                _ButtonOnClickInProgress = false;
            }
        }

        private async Task OnButtonClickConfirmed() {
            // Handle Download ePCR button — opens the history submenu.
            if (!string.IsNullOrEmpty(OnClick?.DownloadEpcr)) {
                // A download setting takes priority: the ePCR path returns without recording a
                // ButtonEvent or applying OnClick.
                await HandleDownloadEpcr(OnClick.DownloadEpcr);
                return;
            }

            // Handle Redownload ePCR button — re-runs the last download for this epcrName
            // without showing the submenu.
            if (!string.IsNullOrEmpty(OnClick?.RedownloadEpcr)) {
                await HandleRedownloadEpcr(OnClick.RedownloadEpcr);
                return;
            }

            var buttonClickEvent = ToCaseEvent();
            if (OnClick == null) {
                // Without OnClick only the button's own click event is recorded before the click
                // effects are applied.
                await _templateControl.AddEventAsync(buttonClickEvent);
                ApplyOnClick();
                return;
            }

            // The button's top-left corner in screen coordinates, scaled by Dpi, is passed to
            // OnClick.Execute; a false first result cancels the click and nothing is recorded, not
            // even the button event.
            var (isOnClickEventsAvailable, onClickEvents) = await OnClick.Execute(Dpi.Scale(_button.PointToScreen(new Point(0, 0))));
            if (isOnClickEventsAvailable == false) {
                return;
            }

            // The button event is placed first so it precedes the OnClick events in the batch
            // added to the template.
            onClickEvents.Insert(0, buttonClickEvent);
            await _templateControl.AddEventsAsync(onClickEvents);
            ApplyOnClick();
        }

        /// <summary>
        /// Handles the "Download ePCR" button.
        /// 
        /// First click:
        ///   Opens the ePCR history submenu window (EpcrMenuWindow) below the button,
        ///   which loads the list of available ePCR records.
        ///
        /// Second click (while window is open):
        ///   Closes the history submenu without downloading (toggle behavior).
        ///
        /// On row selection (EpcrInfoClicked callback):
        ///   Remembers the selected record for this epcrName, then downloads its fields
        ///   and attachments and applies them to the template.
        /// </summary>
        private async Task HandleDownloadEpcr(string epcrName) {
            // Only a config with a Nemsis download section and an available EpcrService can open
            // the window; otherwise the click does nothing.
            var epcrConfig = _templateControl.GetEpcrByName(epcrName);
            if (epcrConfig?.Download?.Nemsis == null || _templateControl.EpcrService == null) {
                return;
            }

            // If the window is already open, close it (toggle behavior)
            if (_epcrMenuWindow != null && !_epcrMenuWindow.IsClosed) {
                _epcrMenuWindow.Close();
                return;
            }

            // The window receives both the button's top-left corner and, as the anchor, the Y of
            // its bottom edge, each converted with Dpi.Scale.
            var buttonPosition = Dpi.Scale(_button.PointToScreen(new Point(0, 0)));
            var anchorY = Dpi.Scale(_button.PointToScreen(new Point(0, _button.ActualHeight))).Y;

            _epcrMenuWindow = new Epcr.EpcrMenuWindow(_templateControl.EpcrService, epcrConfig.Download.Nemsis) {
                Owner = _templateControl.CaseWindow,
                Position = buttonPosition,
                AnchorBottomY = anchorY,
                AutoFadeOut = false
            };

            // Subscribed before LoadDataAsync so the handler is in place before the window is
            // shown; the catch keeps a failing download from escaping this async event handler.
            _epcrMenuWindow.EpcrInfoClicked += async (VelnoTor.Epcr.EpcrInfo info) => {
                try {
                    var reportDbId = info.Nemsis?.ReportDbId ?? 0;
                    // A record without a report id, or with id 0, is ignored and nothing is
                    // remembered.
                    if (reportDbId == 0) return;

                    // Persist the selected report ID at the template level.
                    _templateControl.SetLastDownloadedReportDbId(epcrName, reportDbId);

                    // Persist the selected EpcrInfo in the TemplateControl registry
                    // so the "Redownload ePCR" sibling button can repeat this
                    // download without reopening the history submenu.
                    _templateControl.SetLastDownloadedEpcrInfo(epcrName, info);

                    // The selection is stored before the download, so a failing download still
                    // leaves it available to the redownload path.
                    await DownloadAndMapEpcrFields(info, epcrConfig);
                } catch (Exception ex) {
                    _buttonLogger.Error(ex, "Error downloading ePCR data");
                }
            };

            // The list is loaded before Show, so the window appears already filled.
            await _epcrMenuWindow.LoadDataAsync();

            _epcrMenuWindow.Show();
        }

        /// <summary>
        /// Re-downloads and re-maps the user's last-selected ePCR record for the
        /// referenced epcrName, without opening the history submenu window.
        /// 
        /// If no prior selection exists at the template level (which happens only
        /// when the user pressed "Redownload ePCR" before ever pressing
        /// "Download ePCR" in their session), transparently falls back to
        /// HandleDownloadEpcr so the click still does something useful.
        /// </summary>
        private async Task HandleRedownloadEpcr(string epcrName) {
            var epcrConfig = _templateControl.GetEpcrByName(epcrName);
            // Only the config and service are checked here; the fallback below applies
            // HandleDownloadEpcr's stricter Nemsis check.
            if (epcrConfig == null || _templateControl.EpcrService == null) {
                return;
            }

            var lastInfo = _templateControl.GetLastDownloadedEpcrInfo(epcrName);
            if (lastInfo == null) {
                // No prior selection this session — fall back to the submenu so
                // the user has something to download from.
                await HandleDownloadEpcr(epcrName);
                return;
            }

            // Reuses the stored EpcrInfo as it was when selected, including its attachment list.
            await DownloadAndMapEpcrFields(lastInfo, epcrConfig);
        }

        /// <summary>
        /// Shared download + map pipeline invoked by both the submenu-row-click
        /// path (HandleDownloadEpcr) and the auto-redownload path (HandleRedownloadEpcr).
        /// </summary>
        private async Task DownloadAndMapEpcrFields(VelnoTor.Epcr.EpcrInfo info, Telranor.eNet.Workflow.Controls.Epcr.EpcrConfig epcrConfig) {
            var reportDbId = info.Nemsis?.ReportDbId ?? 0;
            // Same guard as in the selection handler, because the redownload path reaches here
            // without it.
            if (reportDbId == 0) return;

            try
            {
                // Download the full ePCR data (fields + attachments) from the API
                var epcrResponse = await _templateControl.EpcrService.GetFieldsAsync(reportDbId);
                
                // Populate template fields with the downloaded data
                if (epcrResponse != null) {
                    // Fields are mapped only when the service returned a response, but attachments
                    // are still processed either way.
                    await Telranor.eNet.Workflow.Controls.Epcr.EpcrFieldMapper.ApplyFieldsAsync(epcrResponse, epcrConfig.Mappings, _templateControl);
                }

                // Download and attach ePCR attachments if any exist
                await DownloadAndAttachEpcrAttachments(info);
            }
            catch (Exception ex) {
                // Errors are logged with the report id and not rethrown, so callers see no
                // failure.
                _buttonLogger.Error(ex, $"Error downloading ePCR data for report {reportDbId}");
            }
        }

        /// <summary>
        /// Downloads attachments from the ePCR record and adds them to the message dock.
        /// </summary>
        private async Task DownloadAndAttachEpcrAttachments(VelnoTor.Epcr.EpcrInfo info) {
            try {
                var attachments = info.Nemsis?.Attachments;
                // Nothing to do for a null or empty list; the attachment control and manager are
                // not looked up then.
                if (attachments == null || attachments.Count == 0) return;

                var attachmentControl = _templateControl.GetAttachmentControl();
                var attachmentManager = _templateControl.MessageListControl?.MessageService?.AttachmentManager;
                
                if (attachmentControl == null || attachmentManager == null) return;

                foreach (var attachmentInfo in attachments) {
                    // Each attachment has its own try, so one failed download or write does not
                    // stop the rest.
                    try {
                        // Download the attachment binary data from the API
                        var data = await _templateControl.EpcrService.GetAttachmentAsync(attachmentInfo.Id);
                        // Empty or null data is skipped silently, without logging.
                        if (data == null || data.Length == 0) continue;

                        // Determine the filename - use provided FileName or generate one
                        var fileName = !string.IsNullOrEmpty(attachmentInfo.FileName) 
                            ? attachmentInfo.FileName 
                            : $"ePCR_attachment_{attachmentInfo.Id}.{attachmentInfo.FileExtension ?? "bin"}";

                        // Save the file to the decrypted directory with the original name
                        fileName = System.IO.Path.GetFileName(fileName);
                        var filePath = System.IO.Path.Combine(attachmentManager.DecryptedDirectory, fileName);
                        // A name that reduces to empty, or a combined path that resolves outside
                        // the decrypted directory, is logged and skipped.
                        if (string.IsNullOrEmpty(fileName) || !IsInsideDirectory(attachmentManager.DecryptedDirectory, filePath)) {
                            _buttonLogger.Error($"Skipping ePCR attachment {attachmentInfo.Id}: invalid file name");
                            continue;
                        }
                        // WriteAllBytes replaces any existing file of the same name in the
                        // directory.
                        System.IO.File.WriteAllBytes(filePath, data);

                        // Create an Attachment object from the downloaded file
                        var attachment = new Telranor.eNet.Messenger.Attachment(filePath, false);

                        // Process the attachment using the manager
                        attachmentManager.ProcessAttachment(attachmentControl, attachment, true);
                    }
                    catch (Exception ex) {
                        _buttonLogger.Error(ex, $"Error downloading ePCR attachment {attachmentInfo.Id}");
                    }
                }
            }
            catch (Exception ex) {
                _buttonLogger.Error(ex, "Error in DownloadAndAttachEpcrAttachments");
            }
        }

        /// <summary>
        /// Appending one separator after trimming makes the check match whole directory names: with
        /// base "C:\\dec", "C:\\dec\\a.pdf" passes, while "C:\\decx\\a.pdf" and "C:\\dec" itself
        /// fail. An empty directory means the current directory, and the comparison ignores case.
        /// </summary>
        private static bool IsInsideDirectory(string directory, string path) {
            var baseDirectory = System.IO.Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory)
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                + System.IO.Path.DirectorySeparatorChar;
            var fullPath = System.IO.Path.GetFullPath(path);
            return fullPath.Length > baseDirectory.Length
                && fullPath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase);
        }


        private Task<bool> ShowConfirmationPromptAsync() {
            // While a question is pending, further callers get the same task and the same answer,
            // and the open prompt is brought to the front.
            if (_confirmationTcs != null) {
                _confirmationPrompt?.Activate();
                return _confirmationTcs.Task;
            }

            _confirmationTcs = new TaskCompletionSource<bool>();
            // Handlers are attached only to a newly created window, so a reused open window is not
            // subscribed twice.
            if (_confirmationPrompt == null || _confirmationPrompt.IsClosed) {
                _confirmationPrompt = new Telranor.eNet.Windows.PromptWindow {
                    Owner = _templateControl.CaseWindow,
                    Title = "Confirm",
                    MinWidth = 400,
                    Image = "/Resources/Buttons/HighResImages/case_gray_64x64_96dpi.png",
                    Text = "Confirm " + Text + "?",
                    ShowYesButton = true,
                    ShowNoButton = true,
                    ActivateOwnerOnClose = false
                };
                _confirmationPrompt.YesButtonClicked += ConfirmationPromptYesButtonClicked;
                _confirmationPrompt.NoButtonClicked += ConfirmationPromptNoButtonClicked;
                _confirmationPrompt.Closed += ConfirmationPromptClosed;
            }
            _confirmationPrompt.Show();
            _confirmationPrompt.Activate();
            return _confirmationTcs.Task;
        }

        /// <summary>
        /// Only closes the window; the field keeps the closed instance, which
        /// ShowRequiredErrorPrompt replaces through its IsClosed check.
        /// </summary>
        private void RequiredErrorPrompOkButtonClicked(object sender, EventArgs e) {
            _requiredErrorPrompt.Close();
        }

        /// <summary>
        /// Shows an error prompt with the preflight refusal reason when a
        /// single-call button is refused.
        /// </summary>
        private void ShowPreflightRefusalPrompt(string message) {
            // Guard against double-prompting: an existing instance still open
            // is left to finish its dismissal.
            if (_preflightRefusalPrompt != null && !_preflightRefusalPrompt.IsClosed) {
                return;
            }
            try {
                _preflightRefusalPrompt = new Telranor.eNet.Windows.PromptWindow {
                    Owner = _templateControl.CaseWindow,
                    Title = Text,
                    MinWidth = 400,
                    Image = "/Resources/Buttons/HighResImages/error_gray_64x64.png",
                    Text = message,
                    ShowOkButton = true
                };
                // Both handlers read the field when they run; Closed clears it, so the next
                // refusal creates a new window.
                _preflightRefusalPrompt.OkButtonClicked += (s, a) => _preflightRefusalPrompt?.Close();
                _preflightRefusalPrompt.Closed += (s, a) => _preflightRefusalPrompt = null;
                _preflightRefusalPrompt.Show();
            } catch (Exception ex) {
                // Best-effort UI notification — never let a prompt failure mask
                // the abort that has already happened underneath.
                _buttonLogger.Error(ex, $"ShowPreflightRefusalPrompt: failed to display");
            }
        }

        /// <summary>
        /// Static, so one logger is shared by all button instances.
        /// </summary>
        private static readonly NLog.Logger _buttonLogger = NLog.LogManager.GetCurrentClassLogger();

        private void ShowRequiredErrorPrompt() {
            // A window that is still open is reused and brought to the front instead of stacking a
            // second one.
            if (_requiredErrorPrompt == null || _requiredErrorPrompt.IsClosed) {
                _requiredErrorPrompt = new Telranor.eNet.Windows.PromptWindow {
                    Owner = _templateControl.CaseWindow,
                    Title = "Error",
                    MinWidth = 400,
                    Image = "/Resources/Buttons/HighResImages/case_red_64x64_96dpi.png",
                    Text = this.OnClick?.CheckRequired?.Text ?? "Fill out required fields to proceed!",
                    ShowOkButton = true
                };
                _requiredErrorPrompt.OkButtonClicked += RequiredErrorPrompOkButtonClicked;
                _requiredErrorPrompt.Show();
            } else {
                _requiredErrorPrompt.Activate();
            }
        }

        private CaseEvent ToCaseEvent() {
            // Recorded with IsAlreadyApplied set and carries the button's Name and Text.
            return new ButtonEvent {
                SubTypeId = EventSubTypeId.Click,
                ButtonName = Name,
                ButtonText = Text,
                IsAlreadyApplied = true
            };
        }

        public void ApplyOnClick() {
            // Disabling happens before OnClick.Apply runs.
            if (DisableAfterClick) {
                Disable();
            }
            OnClick?.Apply();
        }

        public override void Enable(bool enable = true) {
            // Requires CreateView to have run, since _button is null before then.
            _button.IsEnabled = enable;
        }

        public override void StartBlinking(bool start = true) {
            if (Blink == null) return;
            if (start) {
                // Each half-cycle lasts half of the interval and reverses, so IntervalInMs 1000
                // gives 500 ms towards the blink color and 500 ms back, repeating forever; a null
                // BackgroundColor makes From start at the brush's current color.
                _button.Background.BeginAnimation(SolidColorBrush.ColorProperty,
                    new ColorAnimation {
                        From = BackgroundColor,
                        To = Blink.BackgroundColor,
                        Duration = TimeSpan.FromMilliseconds(Blink.IntervalInMs / 2.0),
                        AutoReverse = true,
                        RepeatBehavior = RepeatBehavior.Forever,
                        EasingFunction = new ExponentialEase { EasingMode = EasingMode.EaseInOut, Exponent = 5 }
                    });
            } else {
                // Passing null removes the animation, so the brush shows its unanimated color
                // again.
                _button.Background.BeginAnimation(SolidColorBrush.ColorProperty, null);
            }
        }

        public override void Uninitialize() {
            // Detaches the click handler first so clicks arriving during teardown do not run the
            // pipeline.
            _button.Click -= ButtonOnClick;

            if (OnClick != null) {
                OnClick.PromptResult -= OnPromptResult;
                OnClick.Uninitialize();
            }

            // An open history window is closed and the reference dropped, so a later toggle check
            // sees no window.
            if (_epcrMenuWindow != null) {
                if (!_epcrMenuWindow.IsClosed) {
                    _epcrMenuWindow.Close();
                }
                _epcrMenuWindow = null;
            }

            // Only the Yes and No handlers are removed here, and the field is cleared.
            if (_confirmationPrompt != null) {
                _confirmationPrompt.YesButtonClicked -= ConfirmationPromptYesButtonClicked;
                _confirmationPrompt.NoButtonClicked -= ConfirmationPromptNoButtonClicked;
                _confirmationPrompt = null;
            }
            if (_requiredErrorPrompt != null) {
                _requiredErrorPrompt.OkButtonClicked -= RequiredErrorPrompOkButtonClicked;
            }
            base.Uninitialize();
        }
    }
}
