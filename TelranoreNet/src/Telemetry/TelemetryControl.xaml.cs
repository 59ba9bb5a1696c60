/*
 * Hosts a WPF panel that uses a RalberenSdk instance to fetch the latest 12-lead or vitals case
 * from a monitor, convert it to PDF and show the PDF in an embedded browser. Button clicks only
 * start SDK work; results come back through SdkEvent, which posts a status for each step and moves
 * the progress bar through fixed percentages. The completed-worker events store the newest PDF
 * paths, which the send button later attaches to an outgoing message. A separate TLM conversion
 * completes through the same handler, which copies the .tlm file into the configured destination
 * directory. UI updates marshal themselves to the dispatcher thread.
 */
using Delimon.Win32.IO;
using Telranor.eNet.Messenger;
using Telranor.Telemetry.Ralberen;
using Telranor.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Telranor.eNet.Telemetry
{
    /// <summary>
    /// Interaction logic for TelemetryControl.xaml
    /// </summary>
    public partial class TelemetryControl : UserControl
    {
        /// <summary>
        /// Set on the first Loaded event and never cleared afterwards.
        /// </summary>
        private bool _isLoaded = false;
        private RalberenSdk _ralberenSdk;
        /// <summary>
        /// Paths of the most recent successful PDF conversions; each stays null until its
        /// conversion completes with a non-empty path, and a later success replaces it.
        /// </summary>
        private string _latest12LeadPdfPath;
        private string _latestVitalsPdfPath;

        /// <summary>
        /// Raised by the send button with the assembled message; nothing is sent when there are no
        /// subscribers.
        /// </summary>
        public event MessageInfoEventHandler OnSendMessage;
        
        public TelemetryControl()
        {
            this.InitializeComponent();
            
            // The SDK writes its downloads and PDFs here, so the folder is created and emptied
            // before the SDK is constructed with it, removing files left from earlier runs.
            string tempDirectory = Paths.GetGdAppDataDirectory() + @"\e-Net\Telemetry";
            Telranor.Utilities.Files.CreateDirectoryRecursively(tempDirectory);
            DeleteAllFiles(tempDirectory);
            
            _ralberenSdk = new RalberenSdk(tempDirectory);
            _ralberenSdk.MaxMonitorDiscoveryTime = Globals.Settings.Telemetry.MonitorDiscoveryDuration;
            // Every SDK progress, error and completion notice reaches the control only through
            // this subscription.
            _ralberenSdk.SdkEvent += _ralberenSdk_SdkEvent;
        }

        /// <summary>
        /// Deletes the files directly in the directory, not subfolders; any exception ends the loop
        /// silently, so files after a failing one are left in place.
        /// </summary>
        private void DeleteAllFiles(string directory)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(directory);
            try
            {
                foreach (Delimon.Win32.IO.FileInfo file in directoryInfo.GetFiles())
                    file.Delete();
            }
            catch (Exception)
            {
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isLoaded)
                _isLoaded = true;
        }

        private void _get12LeadButton_Click(object sender, RoutedEventArgs e)
        {
            // The browser is hidden and the bar reset to 0 before the request starts; the browser
            // shows again only when a PDF is displayed.
            _progressBar.Visibility = Visibility.Visible;
            UpdateProgressBar(DisplayProgressBarStages.Start);
            _webBrowser.Visibility = Visibility.Hidden;
            // Returns without waiting; progress and the resulting PDF path arrive later through
            // SdkEvent.
            _ralberenSdk.StartDownloading12LeadAndConvertToPdf();
        }

        private void _getVitalsButton_Click(object sender, RoutedEventArgs e)
        {
            _progressBar.Visibility = Visibility.Visible;
            UpdateProgressBar(DisplayProgressBarStages.Start);
            _webBrowser.Visibility = Visibility.Hidden;
            _ralberenSdk.StartDownloadingLatestCaseAndConvertToPdf();
        }

        private void _sendButton_Click(object sender, RoutedEventArgs e)
        {
            // Attaches whichever of the two latest PDFs exist; when neither has been produced, the
            // message is still raised with no attachments.
            MessageInfo message = new MessageInfo();
            message.Subject = "Forwarding Telemetry";
            AttachFile(message, _latest12LeadPdfPath, "12-Lead.pdf");
            AttachFile(message, _latestVitalsPdfPath, "Vitals.pdf");
            if (OnSendMessage != null)
                OnSendMessage(message);
        }

        private void AttachFile(MessageInfo messageInfo, string path, string desiredName)
        {
            // Null or empty paths are skipped, so a missing PDF simply leaves its attachment out.
            if (!string.IsNullOrEmpty(path))
            {
                Attachment attachment = new Attachment(path, false);
                attachment.DesiredName = desiredName;
                messageInfo.Attachments.Add(attachment);
            }
        }

        /// <summary>
        /// Maps each SDK event to a status id and a progress stage; errors and "none found" events
        /// jump the bar to End. UpdateProgressBar and DisplayPdf marshal to the dispatcher
        /// themselves, so this handler need not run on the UI thread.
        /// </summary>
        private void _ralberenSdk_SdkEvent(SdkEventArgs e)
        {
            switch (e.EventId)
            {
                case RalberenSdk.EventId.DiscoveringMonitors:
                    Globals.StatusManager.AddStatus(Status.Ids.DiscoveringMonitors);
                    UpdateProgressBar(DisplayProgressBarStages.DiscoveringMonitors);
                    break;

                case RalberenSdk.EventId.DiscoveredMonitors:
                    Globals.StatusManager.AddStatus(Status.Ids.DiscoveredMonitors);
                    UpdateProgressBar(DisplayProgressBarStages.DiscoveredMonitors);
                    break;

                case RalberenSdk.EventId.NoMonitorsDiscovered:
                    Globals.StatusManager.AddStatus(Status.Ids.NoMonitorsDiscovered);
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;

                case RalberenSdk.EventId.Getting12LeadList:
                    Globals.StatusManager.AddStatus(Status.Ids.Getting12LeadList);
                    UpdateProgressBar(DisplayProgressBarStages.GettingFileList);
                    break;

                case RalberenSdk.EventId.ErrorGetting12LeadList:
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorGetting12LeadList);
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;

                case RalberenSdk.EventId.No12LeadsFound:
                    Globals.StatusManager.AddStatus(Status.Ids.No12LeadsFound);
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;

                case RalberenSdk.EventId.Got12LeadList:
                    Globals.StatusManager.AddStatus(Status.Ids.Got12LeadList);
                    UpdateProgressBar(DisplayProgressBarStages.GotFileList);
                    break;

                case RalberenSdk.EventId.Downloading12Lead:
                    Globals.StatusManager.AddStatus(Status.Ids.Downloading12Lead);
                    UpdateProgressBar(DisplayProgressBarStages.DownloadingFile);
                    break;

                case RalberenSdk.EventId.ErrorDownloading12Lead:
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorDownloading12Lead);
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;

                case RalberenSdk.EventId.Downloaded12Lead:
                    Globals.StatusManager.AddStatus(Status.Ids.Downloaded12Lead);
                    UpdateProgressBar(DisplayProgressBarStages.DownloadedFile);
                    break;

                case RalberenSdk.EventId.Converting12LeadToPdf:
                    Globals.StatusManager.AddStatus(Status.Ids.Converting12LeadToPdf);
                    UpdateProgressBar(DisplayProgressBarStages.ConvertingJsonToPdfProgress);
                    break;

                case RalberenSdk.EventId.ErrorConverting12LeadToPdf:
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorConverting12LeadToPdf);
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;

                case RalberenSdk.EventId.ConvertingJsonToPdfProgress:
                    // The argument is unboxed straight to int, so the SDK must deliver a boxed int
                    // percentage here.
                    int percent = (int)e.Argument;
                    UpdateProgressBar(DisplayProgressBarStages.ConvertingJsonToPdfProgress, percent);
                    break;

                // The braces give each completion case its own scope for the local path variable.
                case RalberenSdk.EventId.Downloaded12LeadAndConvertedToPdfWorkerCompleted:
                    {
                        string path = (string)e.Argument;
                        // An empty path means no PDF was produced: the stored path and display
                        // stay unchanged, but the bar still goes to End.
                        if (!string.IsNullOrEmpty(path))
                        {
                            _latest12LeadPdfPath = path;
                            Globals.StatusManager.AddStatus(Status.Ids.Converted12LeadToPdf);
                            UpdateProgressBar(DisplayProgressBarStages.ConvertedJsonToPdf);
                            DisplayPdf(path);
                        }
                        UpdateProgressBar(DisplayProgressBarStages.End);
                    }
                    break;

                // TLM events report status only and leave the progress bar untouched.
                case RalberenSdk.EventId.Converting12LeadToTlm:
                    Globals.StatusManager.AddStatus(Status.Ids.Converting12LeadToTlm);
                    break;

                case RalberenSdk.EventId.ErrorConverting12LeadToTlm:
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorConverting12LeadToTlm);
                    break;

                case RalberenSdk.EventId.Convert12LeadToTlmThreadCompleted:
                    Globals.StatusManager.AddStatus(Status.Ids.Converted12LeadToTlm);
                    // The argument is taken as the path of the produced .tlm file.
                    CopyTlmToDestination((string)e.Argument);
                    break;

                case RalberenSdk.EventId.GotCaseList:
                    Globals.StatusManager.AddStatus(Status.Ids.GotCaseList);
                    UpdateProgressBar(DisplayProgressBarStages.GotFileList);
                    break;

                case RalberenSdk.EventId.GettingCaseList:
                    Globals.StatusManager.AddStatus(Status.Ids.GettingCaseList);
                    UpdateProgressBar(DisplayProgressBarStages.GettingFileList);
                    break;

                case RalberenSdk.EventId.ErrorGettingCaseList:
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorGettingCaseList);
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;

                case RalberenSdk.EventId.NoCasesFound:
                    Globals.StatusManager.AddStatus(Status.Ids.NoCasesFound);
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;

                case RalberenSdk.EventId.DownloadingCase:
                    Globals.StatusManager.AddStatus(Status.Ids.DownloadingCase);
                    UpdateProgressBar(DisplayProgressBarStages.DownloadingFile);
                    break;

                case RalberenSdk.EventId.ErrorDownloadingCase:
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorDownloadingCase);
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;

                case RalberenSdk.EventId.DownloadedCase:
                    Globals.StatusManager.AddStatus(Status.Ids.DownloadedCase);
                    UpdateProgressBar(DisplayProgressBarStages.DownloadedFile);
                    break;

                case RalberenSdk.EventId.ConvertingCaseToPdf:
                    Globals.StatusManager.AddStatus(Status.Ids.ConvertingCaseToPdf);
                    UpdateProgressBar(DisplayProgressBarStages.ConvertingJsonToPdfProgress);
                    break;

                case RalberenSdk.EventId.ErrorConvertingCaseToPdf:
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorConvertingCaseToPdf);
                    UpdateProgressBar(DisplayProgressBarStages.End);
                    break;

                case RalberenSdk.EventId.DownloadedCaseAndConvertedToPdfWorkerCompleted:
                    {
                        string path = (string)e.Argument;
                        if (!string.IsNullOrEmpty(path))
                        {
                            _latestVitalsPdfPath = path;
                            Globals.StatusManager.AddStatus(Status.Ids.ConvertedCaseToPdf);
                            UpdateProgressBar(DisplayProgressBarStages.ConvertedJsonToPdf);
                            DisplayPdf(path);
                        }
                        UpdateProgressBar(DisplayProgressBarStages.End);
                    }
                    break;

                // These ids are ignored because their statuses are already posted by the
                // completion cases above.
                case RalberenSdk.EventId.Converted12LeadToPdf:
                case RalberenSdk.EventId.Converted12LeadToTlm:
                case RalberenSdk.EventId.ConvertedCaseToPdf:
                    break;
            }
        }

        /// <summary>
        /// Each value is a progress bar position in percent; only the PDF conversion stage is
        /// interpolated over a sub-range, in UpdateProgressBar.
        /// </summary>
        private enum DisplayProgressBarStages
        {
            Start = 0, // 0
            DiscoveringMonitors = 10,
            DiscoveredMonitors = 20,
            GettingFileList = 21,
            GotFileList = 30,
            DownloadingFile = 31, // 31-50
            DownloadedFile = 50,
            ConvertingJsonToPdfProgress = 51, // 51-99
            ConvertedJsonToPdf = 99,
            End = 100,
        }

        /// <summary>
        /// Starts the TLM conversion; its result reaches CopyTlmToDestination through the
        /// Convert12LeadToTlmThreadCompleted event. The contact argument is not used.
        /// </summary>
        private void Send(Video.Contacts.Contact contact)
        {
            _ralberenSdk.BeginConvertingLatest12LeadToTlm();
        }

        private void CopyTlmToDestination(string sourceTlmPath)
        {
            // Keeps the source file name under the configured folder, for example C:\temp\a.tlm
            // becomes DestinationDirectory\a.tlm.
            string destinationTlmPath = Delimon.Win32.IO.Path.Combine(Globals.Settings.Telemetry.DestinationDirectory, Delimon.Win32.IO.Path.GetFileName(sourceTlmPath));
            if (CopyTlmToDestination(sourceTlmPath, destinationTlmPath))
                Globals.StatusManager.AddStatus(Status.Ids.Sent12Lead);
            else
                Globals.StatusManager.AddStatus(Status.Ids.ErrorSending12Lead);
        }

        /// <summary>
        /// Sending12Lead is posted before validation, so even empty paths produce it followed by
        /// ErrorSending12Lead from the caller.
        /// </summary>
        private bool CopyTlmToDestination(string sourceTlmPath, string destinationTlmPath)
        {
            Globals.StatusManager.AddStatus(Status.Ids.Sending12Lead);
            if (string.IsNullOrEmpty(sourceTlmPath) || string.IsNullOrEmpty(destinationTlmPath))
                return false;

            // Copying to a .tmp name first means the destination name only appears after the copy
            // has fully succeeded.
            string temporaryPath = Telranor.Utilities.Files.ChangeExtension(destinationTlmPath, "tmp");

            try
            {
                Delimon.Win32.IO.File.Copy(sourceTlmPath, temporaryPath, true);

                // Any existing destination is removed first because the move would fail if the
                // target name were already taken.
                if (Delimon.Win32.IO.File.Exists(destinationTlmPath))
                    Delimon.Win32.IO.File.Delete(destinationTlmPath);

                Delimon.Win32.IO.File.Move(temporaryPath, destinationTlmPath);
            }
            catch (Exception)
            {
                // Any exception from copy, delete or move is reported only as a false result.
                return false;
            }
            return true;
        }


        #region Pdf

        /// <summary>
        /// Runs on the UI thread; other threads re-enter through a synchronous Dispatcher.Invoke.
        /// </summary>
        private void DisplayPdf(string filePath)
        {
            if (this.Dispatcher.CheckAccess())
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    // The fragment parameters ask the PDF viewer to hide its scrollbar, toolbar,
                    // navigation panes, messages and status bar.
                    string url = "file:///" + filePath + "#scrollbar=0&toolbar=0&navpanes=0&messages=0&statusbar=0";
                    _webBrowser.Navigate(url);
                    _webBrowser.Visibility = Visibility.Visible;
                }
            }
            else
                this.Dispatcher.Invoke(new Action(() => { DisplayPdf(filePath); }));
        }

        #endregion


        /// <summary>
        /// Most stages map directly to their enum value. For the conversion stage, stageProgress
        /// (0-100) is scaled into 51-99: range is 99 - 51 = 48, so 50 gives (int)(51 + 0.5 * 48) =
        /// 75, 0 gives 51 and 100 gives 99.
        /// </summary>
        private void UpdateProgressBar(DisplayProgressBarStages stage, int stageProgress = 0)
        {
            int percent = (int)stage;

            if (stage == DisplayProgressBarStages.ConvertingJsonToPdfProgress)
            {
                int range = (int)DisplayProgressBarStages.ConvertedJsonToPdf - (int)DisplayProgressBarStages.ConvertingJsonToPdfProgress;

                percent = (int)((int)DisplayProgressBarStages.ConvertingJsonToPdfProgress + stageProgress / 100.0 * range);
            }
            UpdateProgressBar(percent);
        }

        /// <summary>
        /// A value of 0 is set immediately instead of animated, so a new request resets the bar at
        /// once.
        /// </summary>
        private void UpdateProgressBar(int percent)
        {
            if (this.Dispatcher.CheckAccess())
            {
                if (percent == 0)
                {
                    // Workaround for drawing bug.
                    _progressBar.BeginAnimation(ProgressBar.ValueProperty, null);
                    _progressBar.Value = percent;
                }
                else
                {
                    // Animates from the current value to the target over one second; a new call
                    // replaces any animation still running.
                    var animation = new DoubleAnimation(percent, TimeSpan.FromSeconds(1));
                    _progressBar.BeginAnimation(ProgressBar.ValueProperty, animation);
                }
            }
            else
                this.Dispatcher.Invoke(new Action(() => { UpdateProgressBar(percent); }));
        }
    }
}
