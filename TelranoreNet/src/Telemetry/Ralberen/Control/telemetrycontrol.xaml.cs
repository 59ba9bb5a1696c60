/*
 * Shows Ralberen telemetry in a user control. The two buttons start a 12-lead or vitals
 * download-and-convert run, and the service's SdkEvent callbacks drive a progress bar. When a run
 * completes, the resulting PDF is shown in the embedded browser. The last PDF path of each kind is
 * kept so the send button can forward both through OnSendMessage. A finished TLM conversion is
 * copied into the configured destination directory via a temporary file, with status updates
 * posted along the way. Callbacks may arrive off the UI thread, so every method that touches
 * controls routes itself through the Dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Delimon.Win32.IO;
using Telranor.eNet.Messenger;
using Telranor.eNet.Video.Contacts;
using Telranor.Utilities;
using File = Delimon.Win32.IO.File;
using Path = Delimon.Win32.IO.Path;

namespace Telranor.eNet.Telemetry.Ralberen.Control
{
    public partial class TelemetryControl : UserControl
    {
        /// <summary>
        /// Raised by the send button with the assembled message; nothing is sent when no handler is
        /// attached.
        /// </summary>
        public event MessageInfoEventHandler OnSendMessage;

        /// <summary>
        /// Each value is the progress-bar percentage for that stage, so casting a stage to int
        /// gives the bar position; ConvertingJsonToPdfProgress and ConvertedJsonToPdf bound the
        /// 51–99 band that conversion progress is spread over.
        /// </summary>
        private enum DisplayProgressBarStages
        {
            Start = 0,
            DiscoveringMonitors = 10,
            DiscoveredMonitors = 20,
            GettingFileList = 21,
            GotFileList = 30,
            DownloadingFile = 31,
            DownloadedFile = 50,
            ConvertingJsonToPdfProgress = 51,
            ConvertedJsonToPdf = 99,
            End = 100
        }

        private bool _isLoaded;
        private RalberenService _ralberenService;
        /// <summary>
        /// Paths of the most recent successful PDF conversions; each is replaced only by a later
        /// success, so a failed or empty run leaves the previous PDF to be attached on the next
        /// send.
        /// </summary>
        private string _latest12LeadPdfPath;
        private string _latestVitalsPdfPath;


        public TelemetryControl(RalberenService ralberenService)
        {
            InitializeComponent();
            _ralberenService = ralberenService;
            // The handler stays attached for the control's lifetime and is invoked by the service,
            // possibly from a worker thread.
            _ralberenService.SdkEvent += _ralberenSdk_SdkEvent;
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isLoaded)
            {
                _isLoaded = true;
            }
        }


        private async void _get12LeadButton_Click(object sender, RoutedEventArgs e)
        {
            // Start maps to 0, which resets the bar without animation; the browser stays hidden
            // until the new PDF arrives through the worker-completed event.
            _progressBar.Visibility = Visibility.Visible;
            UpdateProgressBar(DisplayProgressBarStages.Start);
            _webBrowser.Visibility = Visibility.Collapsed;
            await _ralberenService.StartDownloading12LeadAndConvertToPdf();
        }


        private async void _getVitalsButton_Click(object sender, RoutedEventArgs e)
        {
            _progressBar.Visibility = Visibility.Visible;
            UpdateProgressBar(DisplayProgressBarStages.Start);
            _webBrowser.Visibility = Visibility.Collapsed;
            // Same sequence as the 12-lead button, but the result arrives as
            // DownloadedCaseAndConvertedToPdfWorkerCompleted and is stored as the vitals PDF.
            await _ralberenService.StartDownloadingLatestCaseAndConvertToPdf();
        }


        private void _sendButton_Click(object sender, RoutedEventArgs e)
        {
            MessageInfo messageInfo = new MessageInfo
            {
                Subject = "Forwarding Telemetry"
            };

            // Either attachment is skipped when no PDF of that kind has been produced yet, so the
            // message may carry zero, one or two files.
            AttachFile(messageInfo, _latest12LeadPdfPath, "12-Lead.pdf");
            AttachFile(messageInfo, _latestVitalsPdfPath, "Vitals.pdf");

            if (OnSendMessage != null)
            {
                OnSendMessage(messageInfo);
            }
        }


        private void AttachFile(MessageInfo messageInfo, string path, string desiredName)
        {
            // A null or empty path means there is nothing to attach, and the message is left
            // unchanged.
            if (!string.IsNullOrEmpty(path))
            {
                Attachment attachment = new Attachment(path, false) { DesiredName = desiredName };
                messageInfo.Attachments.Add(attachment);
            }
        }


        /// <summary>
        /// Maps each service event to a progress stage. Failure and nothing-found events jump
        /// straight to End (100), so the bar fills even when no PDF is produced. Event IDs not
        /// listed, and the cases that only break, leave the bar as it is.
        /// </summary>
        private void _ralberenSdk_SdkEvent(SdkEventArgs e)
        {
            switch (e.EventId)
            {
                case RalberenService.EventId.DiscoveringMonitors:
                    UpdateProgressBar(DisplayProgressBarStages.DiscoveringMonitors);
                    break;
                case RalberenService.EventId.DiscoveredMonitors:
                    UpdateProgressBar(DisplayProgressBarStages.DiscoveredMonitors);
                    break;
                case RalberenService.EventId.NoMonitorsDiscovered:
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;
                case RalberenService.EventId.Getting12LeadList:
                    UpdateProgressBar(DisplayProgressBarStages.GettingFileList);
                    break;
                case RalberenService.EventId.ErrorGetting12LeadList:
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;
                case RalberenService.EventId.No12LeadsFound:
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;
                case RalberenService.EventId.Got12LeadList:
                    UpdateProgressBar(DisplayProgressBarStages.GotFileList);
                    break;
                case RalberenService.EventId.Downloading12Lead:
                    UpdateProgressBar(DisplayProgressBarStages.DownloadingFile);
                    break;
                case RalberenService.EventId.ErrorDownloading12Lead:
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;
                case RalberenService.EventId.Downloaded12Lead:
                    UpdateProgressBar(DisplayProgressBarStages.DownloadedFile);
                    break;
                case RalberenService.EventId.Converting12LeadToPdf:
                    UpdateProgressBar(DisplayProgressBarStages.ConvertingJsonToPdfProgress);
                    break;
                case RalberenService.EventId.ErrorConverting12LeadToPdf:
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;
                case RalberenService.EventId.ConvertingJsonToPdfProgress:
                    // For this event the argument must be a boxed int percentage; any other type
                    // throws InvalidCastException here.
                    int progress = (int)e.Argument;
                    UpdateProgressBar(DisplayProgressBarStages.ConvertingJsonToPdfProgress, progress);
                    break;
                case RalberenService.EventId.Downloaded12LeadAndConvertedToPdfWorkerCompleted:
                    string convertedPdfPath = (string)e.Argument;
                    // An empty path means the run produced no PDF: the stored path and the
                    // displayed document stay as they were, and the bar just finishes.
                    if (!string.IsNullOrEmpty(convertedPdfPath))
                    {
                        _latest12LeadPdfPath = convertedPdfPath;
                        UpdateProgressBar(DisplayProgressBarStages.ConvertedJsonToPdf);
                        DisplayPdf(convertedPdfPath);
                    }
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;
                case RalberenService.EventId.Converted12LeadToPdf:
                    break;
                case RalberenService.EventId.Converting12LeadToTlm:
                    break;
                case RalberenService.EventId.ErrorConverting12LeadToTlm:
                    break;
                case RalberenService.EventId.Converted12LeadToTlm:
                    break;
                case RalberenService.EventId.Convert12LeadToTlmThreadCompleted:
                    // Completion of the conversion started by Send; the argument is the TLM file
                    // path to copy.
                    string tlmPath = (string)e.Argument;
                    CopyTlmToDestination(tlmPath);
                    break;
                case RalberenService.EventId.GotCaseList:
                    UpdateProgressBar(DisplayProgressBarStages.GotFileList);
                    break;
                case RalberenService.EventId.GettingCaseList:
                    UpdateProgressBar(DisplayProgressBarStages.GettingFileList);
                    break;
                case RalberenService.EventId.ErrorGettingCaseList:
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;
                case RalberenService.EventId.NoCasesFound:
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;
                case RalberenService.EventId.DownloadingCase:
                    UpdateProgressBar(DisplayProgressBarStages.DownloadingFile);
                    break;
                case RalberenService.EventId.ErrorDownloadingCase:
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;
                case RalberenService.EventId.DownloadedCase:
                    UpdateProgressBar(DisplayProgressBarStages.DownloadedFile);
                    break;
                case RalberenService.EventId.ConvertingCaseToPdf:
                    UpdateProgressBar(DisplayProgressBarStages.ConvertingJsonToPdfProgress);
                    break;
                case RalberenService.EventId.ErrorConvertingCaseToPdf:
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;
                case RalberenService.EventId.DownloadedCaseAndConvertedToPdfWorkerCompleted:
                    string vitalsPdfPath = (string)e.Argument;
                    if (!string.IsNullOrEmpty(vitalsPdfPath))
                    {
                        _latestVitalsPdfPath = vitalsPdfPath;
                        UpdateProgressBar(DisplayProgressBarStages.ConvertedJsonToPdf);
                        DisplayPdf(vitalsPdfPath);
                    }
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;
                case RalberenService.EventId.ConvertedCaseToPdf:
                    break;
            }
        }


        private void Send(Contact contact)
        {
            _ralberenService.BeginConvertingLatest12LeadToTlm();
            //We will get a non blocking event when the worker finishes. Once we know the file is
            //converted, we will copy it to the destination in CopyTlmToDestination(). 
        }


        private void CopyTlmToDestination(string sourceTlmPath)
        {
            // The file keeps its name and lands in the configured directory, e.g. a source ending
            // in case1.tlm becomes DestinationDirectory\case1.tlm.
            string destinationTlmPath = Path.Combine(Globals.Settings.Telemetry.DestinationDirectory, Path.GetFileName(sourceTlmPath));
            if (CopyTlmToDestination(sourceTlmPath, destinationTlmPath))
            {
                Globals.StatusManager.AddStatus(Status.Ids.Sent12Lead);
            }
            else
            {
                Globals.StatusManager.AddStatus(Status.Ids.ErrorSending12Lead);
            }
        }


        private bool CopyTlmToDestination(string sourceTlmPath, string destinationTlmPath)
        {
            // Sending12Lead is posted before validation, so it also appears for calls that return
            // false immediately.
            Globals.StatusManager.AddStatus(Status.Ids.Sending12Lead);
            if (string.IsNullOrEmpty(sourceTlmPath) || string.IsNullOrEmpty(destinationTlmPath))
            {
                return false;
            }

            // Copying under a temporary name first, then moving it into place, means the final
            // path never holds a partially written file; the existing destination is deleted first
            // so the move has a free target.
            string temporaryPath = Files.ChangeExtension(destinationTlmPath, "tmp");
            try
            {
                File.Copy(sourceTlmPath, temporaryPath, true);
                if (File.Exists(destinationTlmPath))
                {
                    File.Delete(destinationTlmPath);
                }
                File.Move(temporaryPath, destinationTlmPath);
            }
            catch (Exception)
            {
                // Any exception from the copy, delete or move is reported as false, which the
                // caller turns into ErrorSending12Lead.
                return false;
            }
            return true;
        }


        private void DisplayPdf(string filePath)
        {
            // Off the UI thread, Dispatcher.Invoke blocks the caller until the UI thread has run
            // the recursive call, which then takes this branch.
            if (Dispatcher.CheckAccess())
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    // The fragment after # asks the PDF viewer to hide its scrollbar, toolbar,
                    // navigation panes, messages and status bar.
                    string filePathWithoutScrollbar = "file:///" + filePath + "#scrollbar=0&toolbar=0&navpanes=0&messages=0&statusbar=0";
                    _webBrowser.Navigate(filePathWithoutScrollbar);
                    _webBrowser.Visibility = Visibility.Visible;
                }
            }
            else
            {
                Dispatcher.Invoke(() => DisplayPdf(filePath));
            }
        }


        private void UpdateProgressBar(DisplayProgressBarStages stage, int stageProgress = 0)
        {
            int percentProgress = (int)stage;
            if (stage == DisplayProgressBarStages.ConvertingJsonToPdfProgress)
            {
                //51 is ConvertingJsonToPdfProgress, so we need to account for that while keeping ConvertedJsonToPdf at 99
                const int percentAllocated = 48;
                // Spreads 0–100 conversion progress over 51–99, using 100.0 so the division is not
                // integer division: 50 gives 51 + 0.5 × 48 = 75, 100 gives 99, and the default 0
                // leaves the bar at 51.
                percentProgress = (int)(51 + (stageProgress / 100.0 * percentAllocated));
            }

            UpdateProgressBar(percentProgress);
        }


        private void UpdateProgressBar(int percent)
        {
            if (Dispatcher.CheckAccess())
            {
                // Zero resets: passing null to BeginAnimation removes any running animation so the
                // assigned value takes effect, and the bar snaps back instead of animating down.
                if (percent == 0)
                {
                    _progressBar.BeginAnimation(ProgressBar.ValueProperty, null);
                    _progressBar.Value = percent;
                }
                else
                {
                    // Other values animate from the current value to the target over one second;
                    // starting a new animation replaces the running one.
                    DoubleAnimation animation = new DoubleAnimation(
                        percent, TimeSpan.FromSeconds(1));
                    _progressBar.BeginAnimation(ProgressBar.ValueProperty, animation);
                }
            }
            else
            {
                Dispatcher.Invoke(() => UpdateProgressBar(percent));
            }
        }
    }
}
