/*
 * Parses a button's "onClick" section and runs its actions when the button is pressed. FromJson
 * reads every action from JSON and forwards each condition's prompt result to this object's
 * PromptResult callback. Execute checks team selection, starts a call, collects metrics,
 * created-event, team and notification events, and then handles expression evaluation, clipboard
 * copy and printing. Apply separately changes the enabled and visible state of other controls.
 * PrintAsync builds a one-page flow document from a case summary control and writes it to the
 * default print queue, waiting up to a minute for the write to finish.
 */
using Telranor.eNet.Windows;
using Telranor.eNet.Workflow.Controls.Arrays;
using Telranor.eNet.Workflow.Controls.Calls;
using Telranor.eNet.Workflow.Controls.Conditions;
using Telranor.eNet.Workflow.Controls.CaseSummary;
using Telranor.eNet.Workflow.Controls.Event;
using Telranor.eNet.Workflow.Controls.Metrics;
using Telranor.eNet.Workflow.Controls.Team;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Printing;
using Condition = Telranor.eNet.Workflow.Controls.Conditions.Condition;

namespace Telranor.eNet.Workflow.Controls
{
    /// <summary>
    /// Provide the actions and events when a button is clicked.
    /// </summary>
    public class OnClick
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Kept across clicks while it is open; ShowPrintingPrompt creates it, and Uninitialize
        /// detaches its Yes handler and drops the reference.
        /// </summary>
        private PromptWindow _printingPrompt;

        /// <summary>
        /// Number of seconds after which the printing prompt closes itself.
        /// </summary>
        private const int CLOSE_PROMT_TIME_IN_SECONDS = 5;

        public CreateEvent CreateEvent { get; set; }
        public List<CreateEvent> CreateEvents { get; set; }
        public SendNotification SendNotification { get; set; }
        public List<SendNotification> SendNotifications { get; set; }
        public AddMetricsLabel AddMetricsLabel { get; set; }
        public StartMetrics StartMetrics { get; set; }
        public StopMetrics StopMetrics { get; set; }
        public DisableControls DisableControls { get; set; }
        public EnableControls EnableControls { get; set; }
        public HideControls HideControls { get; set; }
        public ShowControls ShowControls { get; set; }
        public List<Condition> Conditions { get; set; }
        public SelectTeams SelectTeams { get; set; }
        /// <summary>
        /// Defaults to true when the JSON omits applyToAll or gives it no value.
        /// </summary>
        public bool ApplyToAll { get; set; }
        public CheckRequired CheckRequired { get; set; }
        public StartCall StartCall { get; set; }
        /// <summary>
        /// Set to true only when scanBarcode is the sole property of the onClick section.
        /// </summary>
        public bool BarcodeScanOnly { get; set; }
        public string EvaluateExpression { get; set; }
        public string CopyToClipboard { get; set; }
        public string PrintControl { get; set; }
        public bool PrintToDefault { get; set; }
        public string DownloadEpcr { get; set; }
        public string RedownloadEpcr { get; set; }
        public string ControlName { get; set; }
        public Action<bool> PromptResult { get; set; }

        /// <summary>
        /// Used to look up case summary controls by name and to reach the case window for dialogs
        /// and messages.
        /// </summary>
        private readonly TemplateControl _templateControl;

        private OnClick(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        public static OnClick FromJson(JToken parent, TemplateControl templateControl)
        {
            // Returns null when the parent or its onClick key is missing, so a null OnClick means
            // the button has no click actions.
            var onClickToken = parent?["onClick"];
            if (onClickToken == null)
            {
                return null;
            }
            var onClick = new OnClick(templateControl)
            {
                Conditions = onClickToken.ParseArray("conditions", Condition.FromJson, templateControl),
                CreateEvent = CreateEvent.FromJson(onClickToken, templateControl),
                CreateEvents = onClickToken.ParseArray("createEvents", CreateEvent.FromJsonArray, templateControl),
                SendNotification = SendNotification.FromJson(onClickToken, templateControl),
                // Support sendNotifications array for multiple notifications
                SendNotifications = onClickToken.ParseArray("sendNotifications", SendNotification.FromJsonArray, templateControl),
                AddMetricsLabel = AddMetricsLabel.FromJson(onClickToken),
                StartMetrics = StartMetrics.FromJson(onClickToken),
                StopMetrics = StopMetrics.FromJson(onClickToken),
                DisableControls = DisableControls.FromJson(onClickToken, templateControl),
                EnableControls = EnableControls.FromJson(onClickToken, templateControl),
                HideControls = HideControls.FromJson(onClickToken, templateControl),
                ShowControls = ShowControls.FromJson(onClickToken, templateControl),
                SelectTeams = SelectTeams.FromJson(onClickToken, templateControl),
                ApplyToAll = onClickToken.ParseNullableBool("applyToAll") ?? true,
                CheckRequired = CheckRequired.FromJson(onClickToken, templateControl),
                StartCall = StartCall.FromJson(onClickToken, templateControl),
                EvaluateExpression = onClickToken.ParseString("evaluateExpression"),
                CopyToClipboard = onClickToken.ParseString("copyToClipboard"),
                PrintControl = onClickToken.ParseString("print"),
                PrintToDefault = onClickToken.ParseBool("printToDefault"),
                DownloadEpcr = onClickToken.ParseString("downloadEpcr"),
                RedownloadEpcr = onClickToken.ParseString("redownloadEpcr")
            };

            // BarcodeScanOnly stays false unless a scanBarcode string is present.
            if (onClickToken.ParseString("scanBarcode") != null)
            {
                onClick.BarcodeScanOnly = IsBarcodeScanOnly(onClickToken);
            }

            if (onClick.Conditions?.Count > 0)
            {
                foreach (var condition in onClick.Conditions)
                {
                    // The lambda reads onClick.PromptResult when a result arrives, not when it is
                    // subscribed, so a callback assigned after FromJson returns still receives the
                    // results.
                    condition.PromptResult += (result) => onClick.PromptResult(result);
                }

            }

            return onClick;
        }

        private static bool IsBarcodeScanOnly(JToken onClickToken)
        {
            // Example: {"scanBarcode":"x"} gives true, while {"scanBarcode":"x","print":"Summary"}
            // gives false because the print property is not scanBarcode.
            var onClickProps = onClickToken.ToObject<JObject>().Properties();
            return onClickProps.All(x => x.Name == "scanBarcode");
        }

        /// <summary>
        /// Executes all actions and returns a boolean tuple as result that indicates success/abort and a CaseEvent list.
        /// The event list gets mapped to the CreateEvents List in the Execute method in UpdatableControl.cs (and can be added to the CaseEvents).
        /// </summary>
        /// <returns>The success boolean, if the button click should be aborted, and a CaseEvent list.</returns>
        public async Task<(bool, List<CaseEvent>)> Execute(Point buttonTopLeft)
        {
            // Nothing else runs unless SelectTeams reports success; in every other case the caller
            // gets (false, null) and the click is aborted.
            if (SelectTeams?.Execute() != true)
            {
                return (false, null);
            }

            StartCall?.Execute(buttonTopLeft);

            // An entry is null whenever the matching metrics action is absent, so the returned
            // list can contain null items.
            List<CaseEvent> events = new List<CaseEvent>()
            {
                AddMetricsLabel?.ToCaseEvent(null, EventSubTypeId.AddLabel),
                StartMetrics?.ToCaseEvent(),
                StopMetrics?.ToCaseEvent(),
            };

            // The createEvents array takes precedence; the single CreateEvent is used only when
            // the array is null.
            if (CreateEvents != null)
            {
                foreach (var createEvent in CreateEvents)
                {
                    AddEvent(createEvent, events);
                }
            }
            else
            {
                AddEvent(CreateEvent, events);
            }

            // SelectTeams cannot be null here, because the guard at the top has already returned
            // in that case.
            events.AddRange(SelectTeams.ToCaseEvents());

            // Support both single SendNotification and SendNotifications array
            if (SendNotifications != null)
            {
                foreach (var sendNotification in SendNotifications)
                {
                    events.Add(sendNotification?.ToCaseEvent(ControlName));
                }
            }
            else
            {
                events.Add(SendNotification?.ToCaseEvent(ControlName));
            }

            // Holds text that the evaluate step produces, so the clipboard step can reuse it
            // instead of evaluating a second time.
            var textForClipboardCopy = string.Empty;
            CaseSummaryControl caseSummaryToEvaluate;
            if (!string.IsNullOrEmpty(EvaluateExpression))
            {
                caseSummaryToEvaluate = _templateControl.GetCaseSummaryControlByControlName(EvaluateExpression);
                await caseSummaryToEvaluate.EvaluateExpression();
                textForClipboardCopy = caseSummaryToEvaluate.CaseSummaryText;
            }

            // Reuse happens only when both steps name the same control and its text is non-empty.
            // Example: EvaluateExpression "Summary" with CopyToClipboard "Summary" copies the
            // CaseSummaryText already produced; CopyToClipboard "Notes" evaluates Notes and copies
            // its GetValue result.
            if (!string.IsNullOrEmpty(CopyToClipboard))
            {
                //For copying to clipboard, first check if the text has been evaluated. If not, get the text by evaluating the expression "CopyToClipboard"
                if (string.IsNullOrEmpty(textForClipboardCopy) || CopyToClipboard != EvaluateExpression)
                {
                    caseSummaryToEvaluate = _templateControl.GetCaseSummaryControlByControlName(CopyToClipboard);
                    await caseSummaryToEvaluate.EvaluateExpression();
                    textForClipboardCopy = caseSummaryToEvaluate.GetValue();
                }

                CopyToWindowsClipboard(textForClipboardCopy);
            }

            if (!string.IsNullOrEmpty(PrintControl))
            {
                // Printing is skipped without any message when no case summary control has that
                // name.
                CaseSummaryControl controlToPrint = _templateControl.GetCaseSummaryControlByControlName(PrintControl);
                if (controlToPrint != null)
                {
                    await controlToPrint.EvaluateExpression();

                    // The progress prompt is shown only when printing straight to the default
                    // printer without a dialog.
                    if (PrintToDefault)
                    {
                        ShowPrintingPrompt();
                    }

                    // The control's label becomes the printed header and its text box content
                    // becomes the body.
                    await PrintAsync(controlToPrint.Label, controlToPrint.TextBox.Text, PrintToDefault);
                }
            }

            return (true, events);
        }

        private void AddEvent(CreateEvent createEvent, List<CaseEvent> caseEvents)
        {
            // A null CreateEvent, or a null event list from it, adds nothing.
            var nested = createEvent?.ToCaseEvents();
            if (nested != null)
            {
                caseEvents.AddRange(nested);
            }
        }

        /// <summary>
        /// Applies all the changes to the template controls, like hiding/showing or disabling/enabling controls.
        /// </summary>
        public void Apply()
        {
            // The steps run in this order, so a control named in both DisableControls and
            // EnableControls gets the enable step last, and a control named in both HideControls
            // and ShowControls gets the show step last.
            DisableControls?.Apply();
            EnableControls?.Apply();
            HideControls?.Apply();
            ShowControls?.Apply();
        }

        /// <summary>
        /// Releases the StartCall subscription and the printing prompt's Yes handler; the prompt
        /// window itself is not closed here.
        /// </summary>
        public void Uninitialize()
        {
            if (StartCall != null)
            {
                StartCall.Unsubscribe();
            }

            if (_printingPrompt != null)
            {
                _printingPrompt.YesButtonClicked -= PrintingPromptYesButtonClicked;
                _printingPrompt = null;
            }
        }

        private void CopyToWindowsClipboard(string text)
        {
            // The confirmation, labelled with the CopyToClipboard control's label, appears only
            // when the retrying copy reports success.
            bool success = Helper.CopyToClipboardWithRetry(text);

            if (success)
            {
                _templateControl.ShowCopyToClipboardMessage(_templateControl.GetCaseSummaryControlByControlName(CopyToClipboard).Label);
            }
        }

        /// <summary>
        /// Builds a header-and-body flow document, writes it to the default print queue and reports
        /// a timeout or failure to the user. When hidePrintDialog is true the print ticket is set
        /// up directly; otherwise the user must confirm the print dialog, or the method returns
        /// without printing.
        /// </summary>
        public async Task PrintAsync(string controlName, string controlText, bool hidePrintDialog = false)
        {
#pragma warning disable CA1416 // This call is only supported on: 'windows'      
            var printQueue = LocalPrintServer.GetDefaultPrintQueue();
            //If we can't find a supported printer, or a default PDF printer exists, show <Default printer missing> message on prompt window
            if (printQueue.Name.IndexOf("Microsoft Print to PDF") != -1 || printQueue.IsOffline)
            {
                _templateControl.PrintPromptWindow("Default printer missing");
                return;
            }
#pragma warning restore CA1416 // This call is only supported on: 'windows' 

            FlowDocument document = new FlowDocument();

            TextBlock headerLabel = _templateControl.TextBlock(controlName, "ColumnHeaderStyle");
            // The header and the body share the same fixed width of 364 device-independent units.
            headerLabel.Width = 364;

            //Remove unique line breaks from computed values, and replace with READ LINE+.
            //Specific regex also taken into account && that may occur in the the text.
            TextBlock contentTextBlock = _templateControl.TextBlock(Regex.Replace(controlText, "(?<!&)&(?!&)", "READ LINE+"), "NormalDefaultStyle");
            contentTextBlock.Width = 364;

            // The StackPanel is wrapped in a BlockUIContainer, which lets WPF elements sit inside
            // the flow document.
            StackPanel content = new StackPanel()
            {
                Children =
        {
            headerLabel,
            contentTextBlock
        }
            };

            Section section = new Section();

            section.Blocks.Add(new BlockUIContainer(content));

            document.Blocks.Add(section);

            // Hides the print dialog if it's been selected to print to default in template
            PrintDialog pd = new PrintDialog();
            // Silent printing takes the queue's default ticket, forces portrait orientation and
            // sizes both the page and the document to the printable area.
            if (hidePrintDialog)
            {
                pd.PrintQueue = printQueue;
                pd.PrintTicket = pd.PrintQueue.DefaultPrintTicket;
                pd.PrintTicket.PageOrientation = PageOrientation.Portrait;
                pd.PrintTicket.PageMediaSize = new PageMediaSize(
                    pd.PrintableAreaWidth, pd.PrintableAreaHeight);

                document.PageWidth = pd.PrintableAreaWidth;
                document.PageHeight = pd.PrintableAreaHeight;
            }

            // The paginator takes the document's page width and height as they are set at this
            // point.
            DocumentPaginator paginator = ((IDocumentPaginatorSource)document).DocumentPaginator;
            paginator.PageSize = new Size(document.PageWidth, document.PageHeight);

            // The writer's events complete this task: an error makes it faulted and a cancel makes
            // it canceled, so a single await covers all three outcomes.
            var tcs = new System.Threading.Tasks.TaskCompletionSource<bool>();

            void WritingCompletedHandler(object s, WritingCompletedEventArgs e)
            {
                if (e.Error != null) tcs.TrySetException(e.Error);
                else tcs.TrySetResult(true);
            }

            void WritingCancelledHandler(object s, WritingCancelledEventArgs e)
            {
                tcs.TrySetCanceled();
            }

            if (!hidePrintDialog)
            {
                try
                {
                    // Any failure while bringing the case window forward is ignored, so the print
                    // dialog is still shown.
                    _templateControl.CaseWindow.Activate();
                    _templateControl.CaseWindow.BringIntoView();
                    _templateControl.CaseWindow.Focus();
                }
                catch (Exception)
                {
                    // If set as console application
                }

                var result = pd.ShowDialog();

                // Cancelling or closing the dialog ends the method without printing and without a
                // message.
                if (result != true)
                {
                    return;
                }

                // A tiny borderless window owned by the main window is shown, activated, hidden
                // and shown again; the ticket setup then runs on its dispatcher before the window
                // is closed.
                Window wtmp = new Window()
                {
                    MinWidth = 1,
                    MinHeight = 1,
                    WindowStyle = WindowStyle.None,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                wtmp.Show();

                wtmp.Owner = App.Current.MainWindow;
                wtmp.Activate();

                wtmp.Hide();
                wtmp.Show();

                wtmp.Dispatcher.Invoke(delegate
                {
                    // This is the same default-queue ticket setup as the silent path, applied
                    // after the dialog has been confirmed.
                    pd.PrintQueue = printQueue;
                    pd.PrintTicket = pd.PrintQueue.DefaultPrintTicket;
                    pd.PrintTicket.PageOrientation = PageOrientation.Portrait;
                    pd.PrintTicket.PageMediaSize = new PageMediaSize(
                        pd.PrintableAreaWidth, pd.PrintableAreaHeight);

                    document.PageWidth = pd.PrintableAreaWidth;
                    document.PageHeight = pd.PrintableAreaHeight;
                });

                wtmp.Close();
            }

            // Both paths write to the default queue that was checked at the start.
            pd.PrintQueue = printQueue;

            // Clamps the copy count to the printer's limit. Example: a ticket asking for 3 copies
            // on a printer whose MaxCopyCount is 1 is reduced to 1, and a null limit leaves the
            // count unchanged.
            var wc = pd.PrintQueue.GetPrintCapabilities().MaxCopyCount;
            if (wc.HasValue && pd.PrintTicket.CopyCount > wc.Value)
                pd.PrintTicket.CopyCount = wc.Value;

            // The XPS writer writes asynchronously and reports through the two events attached
            // below.
            var writer = PrintQueue.CreateXpsDocumentWriter(pd.PrintQueue);

            // wait for the async write to signal completion (without blocking the UI)
            writer.WritingCompleted += WritingCompletedHandler;
            writer.WritingCancelled += WritingCancelledHandler;

            // ✅ Make the async call only once
            writer.WriteAsync(paginator);

            // Waits up to 60000 ms, one minute, for the write to finish. The handlers are detached
            // afterwards whichever task finished first, so a late event no longer reaches the
            // task.
            var wait = await Task.WhenAny(tcs.Task, System.Threading.Tasks.Task.Delay(60000));
            writer.WritingCompleted -= WritingCompletedHandler;
            writer.WritingCancelled -= WritingCancelledHandler;

            // A timeout shows a modal dialog with a single Ok button. A faulted or canceled write
            // is logged and reported through the template's prompt window. A successful write
            // shows nothing.
            if (wait != tcs.Task)
            {
                DialogWindow window = new DialogWindow();

                window.Border.BorderThickness = new Thickness(0, 1, 1, 1);
                window.BorderRow.Height = new GridLength(0);
                window.ButtonRow.Height = new GridLength(32);

                window.Content = "Printing timed out";

                window.AddCancelButton("Ok");

                window.ShowDialog();
            }
            else if (tcs.Task.IsFaulted || tcs.Task.IsCanceled)
            {
                _logger.Error(tcs.Task.Exception, "Printing failed");
                _templateControl.PrintPromptWindow("Printing failed");
            }
        }

        private void ShowPrintingPrompt()
        {
            // Only one prompt is kept at a time: a missing or closed prompt is recreated and an
            // open one is activated. The prompt closes itself after CLOSE_PROMT_TIME_IN_SECONDS
            // and does not activate the case window when it closes.
            if (_printingPrompt == null || _printingPrompt.IsClosed)
            {
                _printingPrompt = new PromptWindow();

                _printingPrompt.Owner = _templateControl.CaseWindow;
                _printingPrompt.Title = "Printing";
                _printingPrompt.MinWidth = 400;
                _printingPrompt.Text = "Printing in progress...";
                _printingPrompt.ShowNoButton = true;
                _printingPrompt.ActivateOwnerOnClose = false;
                _printingPrompt.NoButtonText = "Close";
                _printingPrompt.CloseWindowAfterTimeInSeconds = CLOSE_PROMT_TIME_IN_SECONDS;
                _printingPrompt.YesButtonClicked += PrintingPromptYesButtonClicked;

                _printingPrompt.Show();
            }
            else
                _printingPrompt.Activate();
        }

        private void PrintingPromptYesButtonClicked(object sender, System.EventArgs e)
        {
            _printingPrompt?.Close();
        }
    }
}
