/*
 * Wraps a monitor SDK so a caller can discover a monitor on the network, download its first
 * 12-lead or patient case as JSON, render that JSON to PDF, and convert the latest 12-lead JSON to
 * a TLM file. The long operations run on BackgroundWorkers, and each stage reports its progress
 * through SdkEvent with an EventId and an optional argument. Several fields are shared across
 * calls: the first discovered monitor, one web service client that switches between report and
 * case service, and the latest 12-lead JSON path. Because of this, discovery must succeed before
 * any list fetch, and a 12-lead download must come before the parameterless TLM conversion.
 */
using System;
using NLog;
using System.Collections.Generic;
using System.IO;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Rendering;
using RALBEREN.EvmeFen.Transfer;
using RALBEREN.EvmeFen.Utils;
using System.ComponentModel;
using System.Threading;

namespace Telranor.Telemetry.Ralberen
{
    /// <summary>
    /// Carries one stage notification. Depending on EventId, Argument holds a PDF or TLM path, a
    /// progress percent, or null.
    /// </summary>
    class SdkEventArgs : EventArgs
    {
        public RalberenSdk.EventId EventId { get; set; }
        public object Argument { get; set; }
    }

    class Converted12LeadToPdfArgs : EventArgs
    {
        public string PdfPath { get; set; }
    }

    class RalberenSdk
    {
        /// <summary>
        /// Grouped per stage as start, error or empty result, and success. The WorkerCompleted and
        /// ThreadCompleted members are raised from RunWorkerCompleted handlers and carry the result
        /// path or null.
        /// </summary>
        public enum EventId
        {
            DiscoveringMonitors,
            NoMonitorsDiscovered,
            DiscoveredMonitors,

            Getting12LeadList,
            ErrorGetting12LeadList,
            No12LeadsFound,
            Got12LeadList,

            Downloading12Lead,
            ErrorDownloading12Lead,
            Downloaded12Lead,

            Converting12LeadToPdf,
            ConvertingJsonToPdfProgress,
            ErrorConverting12LeadToPdf,
            Converted12LeadToPdf,

            Downloaded12LeadAndConvertedToPdfWorkerCompleted,

            Converting12LeadToTlm,
            ErrorConverting12LeadToTlm,
            Converted12LeadToTlm,
            Convert12LeadToTlmThreadCompleted,

            DownloadingCase,
            ErrorDownloadingCase,
            DownloadedCase,

            GettingCaseList,
            ErrorGettingCaseList,
            NoCasesFound,
            GotCaseList,

            ConvertingCaseToPdf,
            ErrorConvertingCaseToPdf,
            ConvertedCaseToPdf,

            DownloadedCaseAndConvertedToPdfWorkerCompleted
        }

        /// <summary>
        /// Selects the report generator call in ConvertJsonToPdf: TwelveLead renders a 12-lead
        /// report, and any other value renders a vital trend report.
        /// </summary>
        public enum JsonType
        {
            TwelveLead,
            Case,
        }

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        public delegate void SdkEventHanlder(SdkEventArgs e);
        /// <summary>
        /// Raised synchronously on whichever thread runs the stage, so handlers may run on a
        /// BackgroundWorker thread.
        /// </summary>
        public event SdkEventHanlder SdkEvent;

        /// <summary>
        /// Copied into the discovery object's MaximumDuration only when that object is first
        /// created, so changing it afterwards does not affect discovery.
        /// </summary>
        public int MaxMonitorDiscoveryTime { get; set; }
        public string PdfOutputDirectory { get; set; }
        public string DownloadDirectory { get; set; }

        IDiscovery _discovery;
        IWebServiceClient _webServiceClient;
        IReportGenerator _reportGenerator;
        /// <summary>
        /// Set by the discovery Found handler and cleared at the start of each GetMonitorList. Once
        /// it is set, FindAMonitor skips discovery on later runs.
        /// </summary>
        DiscoveryAddress _firstMonitor;
        /// <summary>
        /// Path of the most recent 12-lead download, or null if that download failed. The
        /// parameterless TLM conversion reads it.
        /// </summary>
        string _latest12LeadJsonPath;

        BackgroundWorker _monitorDiscoveryWorker;
        BackgroundWorker _download12LeadAndConvertToPdfWorker;
        BackgroundWorker _convertJsonToTlmWorker;
        BackgroundWorker _downloadCaseAndConvertToPdfWorker;
        /// <summary>
        /// Signalled by the discovery worker's completion handler. FindAMonitor blocks on it.
        /// </summary>
        AutoResetEvent _monitorThreadFinishedEvent;

        /// <summary>
        /// Both output directories start as the working directory, and the license validation runs
        /// once here.
        /// </summary>
        public RalberenSdk(string workingDirectory)
        {
            _monitorThreadFinishedEvent = new AutoResetEvent(false);
            PdfOutputDirectory = workingDirectory;
            DownloadDirectory = workingDirectory;
            MaxMonitorDiscoveryTime = 30;
            Initialize();
        }

        /// <summary>
        /// Only logs the validation outcome, where a result above zero counts as valid. Nothing
        /// else in this class reads the result.
        /// </summary>
        public void Initialize()
        {
            RALBEREN.EvmeFen.License.License license = new RALBEREN.EvmeFen.License.License();
            license.Key = "YOUR-LICENSE-KEY";
            int validateLicenseResult = (int)license.ValidateLicense();
            if (validateLicenseResult > 0)
            {
                _logger.Log(LogLevel.Info, "Ralberen SDK license is valid.");
            }
            else
            {
                _logger.Log(LogLevel.Error, "Ralberen SDK license is invalid!");
            }
        }

        void OnSdkEvent(EventId eventId)
        {
            OnSdkEvent(eventId, null);
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        void OnSdkEvent(EventId eventId, object argument)
        {
            if (SdkEvent != null)
            {
                SdkEventArgs e = new SdkEventArgs();
                e.EventId = eventId;
                e.Argument = argument;
                SdkEvent(e);
            }
        }

        /// <summary>
        /// Creates the worker on first use. Returns false without starting when either
        /// download-and-convert worker is already running. The PDF path, or null, arrives later as
        /// Downloaded12LeadAndConvertedToPdfWorkerCompleted.
        /// </summary>
        public bool StartDownloading12LeadAndConvertToPdf()
        {
            if (_download12LeadAndConvertToPdfWorker == null)
            {
                _download12LeadAndConvertToPdfWorker = new BackgroundWorker();
                _download12LeadAndConvertToPdfWorker.DoWork += new DoWorkEventHandler(_download12LeadAndConvertToPdfWorker_DoWork);
                _download12LeadAndConvertToPdfWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_download12LeadAndConvertToPdfWorker_RunWorkerCompleted);
            }

            if (AreWorkerThreadsBusy()) return false;

            _download12LeadAndConvertToPdfWorker.RunWorkerAsync();
            return true;
        }

        /// <summary>
        /// Checks only the two download-and-convert workers. The discovery and TLM workers are not
        /// counted, so a TLM conversion can run alongside a download.
        /// </summary>
        private bool AreWorkerThreadsBusy()
        {
            if (_download12LeadAndConvertToPdfWorker != null && _download12LeadAndConvertToPdfWorker.IsBusy)
                return true;

            if (_downloadCaseAndConvertToPdfWorker != null && _downloadCaseAndConvertToPdfWorker.IsBusy)
                return true;

            return false;
        }

        void _download12LeadAndConvertToPdfWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = Download12LeadAndConvertToPdf();
        }

        void _download12LeadAndConvertToPdfWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            OnSdkEvent(EventId.Downloaded12LeadAndConvertedToPdfWorkerCompleted, (string)e.Result);
        }

        /// <summary>
        /// Runs the whole chain synchronously and returns the PDF path or null. Only the first
        /// catalog entry is downloaded. At each stage the method emits a start event, then either
        /// an error event and a null return or a success event before moving on.
        /// </summary>
        public string Download12LeadAndConvertToPdf()
        {
            if (!FindAMonitor()) return null;

            List<WebServiceCatalogItem> catalogList = Get12LeadList();
            if (catalogList == null || catalogList.Count == 0) return null;
            WebServiceCatalogTwelveLeadItem item = catalogList[0] as WebServiceCatalogTwelveLeadItem;

            OnSdkEvent(EventId.Downloading12Lead);
            string jsonPath = DownloadItemToJsonFile(item.ID);
            // Stored before the null check, so a failed download also resets the path used by the
            // TLM conversion to null.
            _latest12LeadJsonPath = jsonPath;
            if (String.IsNullOrEmpty(jsonPath))
            {
                OnSdkEvent(EventId.ErrorDownloading12Lead);
                return null;
            }
            OnSdkEvent(EventId.Downloaded12Lead);

            OnSdkEvent(EventId.Converting12LeadToPdf);
            string pdfPath = ConvertJsonToPdf(jsonPath, JsonType.TwelveLead);
            if (String.IsNullOrEmpty(pdfPath))
            {
                OnSdkEvent(EventId.ErrorConverting12LeadToPdf);
                return null;
            }
            OnSdkEvent(EventId.Converted12LeadToPdf);
            return pdfPath;
        }

        /// <summary>
        /// Follows the same pattern as the 12-lead starter and shares its busy check, so the two
        /// download chains are not started while the other is running.
        /// </summary>
        public bool StartDownloadingLatestCaseAndConvertToPdf()
        {
            if (_downloadCaseAndConvertToPdfWorker == null)
            {
                _downloadCaseAndConvertToPdfWorker = new BackgroundWorker();
                _downloadCaseAndConvertToPdfWorker.DoWork += new DoWorkEventHandler(_downloadCaseAndConvertToPdfWorker_DoWork);
                _downloadCaseAndConvertToPdfWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_downloadCaseAndConvertToPdfWorker_RunWorkerCompleted);
            }

            if (AreWorkerThreadsBusy()) return false;

            _downloadCaseAndConvertToPdfWorker.RunWorkerAsync();
            return true;
        }

        void _downloadCaseAndConvertToPdfWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = DownloadCaseAndConvertToPdf();
        }

        void _downloadCaseAndConvertToPdfWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            OnSdkEvent(EventId.DownloadedCaseAndConvertedToPdfWorkerCompleted, (string)e.Result);
        }

        /// <summary>
        /// Mirrors Download12LeadAndConvertToPdf for patient cases, but does not update the latest
        /// 12-lead JSON path.
        /// </summary>
        public string DownloadCaseAndConvertToPdf()
        {
            if (!FindAMonitor()) return null;

            List<WebServiceCatalogItem> catalogList = GetPatientCaseList();
            if (catalogList == null || catalogList.Count == 0) return null;
            WebServiceCatalogCaseItem item = catalogList[0] as WebServiceCatalogCaseItem;

            OnSdkEvent(EventId.DownloadingCase);
            string jsonPath = DownloadItemToJsonFile(item.ID);
            if (String.IsNullOrEmpty(jsonPath))
            {
                OnSdkEvent(EventId.ErrorDownloadingCase);
                return null;
            }
            OnSdkEvent(EventId.DownloadedCase);

            OnSdkEvent(EventId.ConvertingCaseToPdf);
            string pdfPath = ConvertJsonToPdf(jsonPath, JsonType.Case);
            if (String.IsNullOrEmpty(pdfPath))
            {
                OnSdkEvent(EventId.ErrorConvertingCaseToPdf);
                return null;
            }
            OnSdkEvent(EventId.ConvertedCaseToPdf);
            return pdfPath;
        }

        /// <summary>
        /// Blocks the caller for up to one minute until a discovery run completes. It returns true
        /// whenever a run ends in time, even a run that found nothing. In that case the list fetch
        /// that follows sees the null monitor and returns null.
        /// </summary>
        private bool FindAMonitor()
        {
            if (_firstMonitor == null)
            {
                // A signal left by an earlier run that nobody waited on is cleared first, so the
                // wait returns only when a discovery run ends after this point.
                _monitorThreadFinishedEvent.Reset();
                // If a discovery is already running, this call starts nothing, and the wait below
                // is satisfied when that running discovery completes.
                BeginDiscoveringMonitors();
                if (!_monitorThreadFinishedEvent.WaitOne(TimeSpan.FromMinutes(1)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false when a discovery run is already in progress.
        /// </summary>
        public bool BeginDiscoveringMonitors()
        {
            if (_monitorDiscoveryWorker == null)
            {
                _monitorDiscoveryWorker = new BackgroundWorker();
                _monitorDiscoveryWorker.DoWork += new DoWorkEventHandler(_monitorDiscoveryWorker_DoWork);
                _monitorDiscoveryWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_monitorDiscoveryWorker_RunWorkerCompleted);
            }

            if (_monitorDiscoveryWorker.IsBusy) return false;

            _monitorDiscoveryWorker.RunWorkerAsync();
            return true;
        }

        void _monitorDiscoveryWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            GetMonitorList();
        }

        /// <summary>
        /// The event is set before the no-monitor check, so a waiting FindAMonitor resumes whatever
        /// the outcome.
        /// </summary>
        void _monitorDiscoveryWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _monitorThreadFinishedEvent.Set();

            if (_firstMonitor == null)
            {
                OnSdkEvent(EventId.NoMonitorsDiscovered);
                _logger.Log(LogLevel.Error, "No monitors found.");
            }
        }

        /// <summary>
        /// Clears the previous monitor so a stale address does not survive a run that finds
        /// nothing. The discovery object and its handlers are created once and reused on later
        /// runs.
        /// </summary>
        public void GetMonitorList()
        {
            _firstMonitor = null;
            if (_discovery == null)
            {
                _discovery = DiscoveryFactory.Create(DiscoveryTargetService.General);
                _discovery.MaximumDuration = MaxMonitorDiscoveryTime;
                _discovery.Found += _discovery_Found;
                _discovery.Finished += _discovery_Finished;
            }

            OnSdkEvent(EventId.DiscoveringMonitors);
            _logger.Log(LogLevel.Info, "Discovering monitors...");
            _discovery.DiscoverNow();
        }

        /// <summary>
        /// The first hit wins: its address is stored and discovery is cancelled, so later monitors
        /// are not recorded.
        /// </summary>
        void _discovery_Found(object sender, DiscoveryEventArgs e)
        {
            _firstMonitor = e.Address;
            _discovery.Cancel();
            OnSdkEvent(EventId.DiscoveredMonitors);
            _logger.Log(LogLevel.Info, "Found monitor: " + _firstMonitor.AddressAsString);
        }

        void _discovery_Finished(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reuses the existing client only when it is already a report client, so a case client
        /// left by GetPatientCaseList is replaced. The base URL is rebuilt from the monitor address
        /// on every call.
        /// </summary>
        private List<WebServiceCatalogItem> Get12LeadList()
        {
            if (_firstMonitor == null)
            {
                _logger.Log(LogLevel.Error, "No monitors present.");
                return null;
            }

            if (_webServiceClient == null || _webServiceClient.ServiceType != WebServiceType.Report)
                _webServiceClient = WebServiceClient.Create(WebServiceType.Report);
            _webServiceClient.BaseURL = "https://" + _firstMonitor.Address?.ToString();

            OnSdkEvent(EventId.Getting12LeadList);
            _logger.Log(LogLevel.Info, "Getting list of 12-Leads...");
            List<WebServiceCatalogItem> catalogResult = null;
            try
            {
                catalogResult = _webServiceClient.GetAvailableItems();
            }
            catch (Exception e)
            {
                OnSdkEvent(EventId.ErrorGetting12LeadList);
                _logger.Log(LogLevel.Error, "Error getting 12 leads: " + e.Message);
                return null;
            }
            // An empty catalog is handled like a failure: it raises No12LeadsFound and returns
            // null.
            if (catalogResult == null || catalogResult.Count <= 0)
            {
                OnSdkEvent(EventId.No12LeadsFound);
                _logger.Log(LogLevel.Error, "Didn't find any 12-Leads.");
                return null;
            }
            OnSdkEvent(EventId.Got12LeadList);
            _logger.Log(LogLevel.Info, "Found {0} 12-Lead(s):", catalogResult.Count);
            foreach (WebServiceCatalogItem webServiceCatalogItem in catalogResult)
            {
                _logger.Log(LogLevel.Info, "\t12 lead ID: {0}", webServiceCatalogItem.ID);
            }
            return catalogResult;
        }

        private List<WebServiceCatalogItem> GetPatientCaseList()
        {
            if (_firstMonitor == null)
            {
                _logger.Log(LogLevel.Error, "No monitors present.");
                return null;
            }
            // Switches the shared client to the case service; a later 12-lead fetch switches it
            // back to the report service.
            if (_webServiceClient == null || _webServiceClient.ServiceType != WebServiceType.Case)
                _webServiceClient = WebServiceClient.Create(WebServiceType.Case);

            _webServiceClient.BaseURL = "https://" + _firstMonitor.Address?.ToString();
            OnSdkEvent(EventId.GettingCaseList);
            _logger.Log(LogLevel.Info, "Getting patient cases...");
            List<WebServiceCatalogItem> catalogResult;
            try
            {
                catalogResult = _webServiceClient.GetAvailableItems();
            }
            catch (Exception e)
            {
                OnSdkEvent(EventId.ErrorGettingCaseList);
                _logger.Log(LogLevel.Error, "Error getting cases: " + e.Message);
                return null;
            }
            if (catalogResult == null || catalogResult.Count <= 0)
            {
                OnSdkEvent(EventId.NoCasesFound);
                _logger.Log(LogLevel.Error, "Didn't find any cases.");
                return null;
            }
            OnSdkEvent(EventId.GotCaseList);
            _logger.Log(LogLevel.Info, "Found {0} cases(s):", catalogResult.Count);
            foreach (WebServiceCatalogItem webServiceCatalogItem in catalogResult)
            {
                _logger.Log(LogLevel.Info, "\tCase ID: {0}", webServiceCatalogItem.ID);
            }
            return catalogResult;
        }

        /// <summary>
        /// Writes the item into DownloadDirectory under its GUID with a .json extension; for
        /// example, directory D and id g give D\g.json. Returns null when there is no client, no
        /// id, or a read error. A read error is only logged here, and callers raise their stage's
        /// error event.
        /// </summary>
        private string DownloadItemToJsonFile(Guid? itemGuid)
        {
            if (_webServiceClient == null || !itemGuid.HasValue) return null;
            string jsonPath = String.Format("{0}\\{1}.json", DownloadDirectory, itemGuid.ToString());
            _logger.Log(LogLevel.Info, "Downloading item to " + jsonPath + "...");
            try
            {
                bool includeClipArt = true;
                _webServiceClient.Read(jsonPath, itemGuid.Value, includeClipArt);
                _logger.Log(LogLevel.Info, "Downloaded item.");
                return jsonPath;
            }
            catch (Exception e)
            {
                _logger.Log(LogLevel.Error, "Error downloading item ({0})!", e.Message);
                return null;
            }
        }

        /// <summary>
        /// Creates the report generator and attaches the progress handler only on first use. A
        /// TwelveLead type renders a 12-lead report; any other type renders a vital trend report
        /// with TLMPharma into PdfOutputDirectory. For both types this method raises
        /// Converted12LeadToPdf with the PDF path, or its error event. Any exception becomes a null
        /// return.
        /// </summary>
        public string ConvertJsonToPdf(string jsonPath, JsonType jsonType)
        {
            if (String.IsNullOrEmpty(jsonPath)) return null;
            if (_reportGenerator == null)
            {
                _reportGenerator = new ReportGenerator();
                _reportGenerator.Author = "Contoso e-Net";
                _reportGenerator.LoadProgress += _reportGenerator_LoadProgress;
            }

            _logger.Log(LogLevel.Info, "Converting 12-Lead to PDF...");
            try
            {
                string pdfPath;
                if (jsonType == JsonType.TwelveLead)
                {
                    pdfPath = _reportGenerator.GenerateReportTwelveLead(jsonPath, PdfOutputDirectory);
                }
                else
                {
                    pdfPath = _reportGenerator.GenerateReportVitalTrend(jsonPath, PdfOutputDirectory, PdfAlgorithmType.TLMPharma);
                }
                OnSdkEvent(EventId.Converted12LeadToPdf, pdfPath);
                _logger.Log(LogLevel.Info, "Converted 12-Lead to PDF.");
                return pdfPath;
            }
            catch(Exception e)
            {
                OnSdkEvent(EventId.ErrorConverting12LeadToPdf);
                _logger.Log(LogLevel.Error, "Error converting 12-Lead to pdf ({0})!", e.Message);
                return null;
            }
        }

        /// <summary>
        /// Forwards the generator's percent as the argument of ConvertingJsonToPdfProgress.
        /// </summary>
        void _reportGenerator_LoadProgress(int percent)
        {
            OnSdkEvent(EventId.ConvertingJsonToPdfProgress, percent);
            _logger.Log(LogLevel.Info, "PDF conversion progress: " + percent + "%");
        }

        /// <summary>
        /// Gated only by its own worker, not by AreWorkerThreadsBusy, and returns false while a
        /// conversion is running.
        /// </summary>
        public bool BeginConvertingLatest12LeadToTlm()
        {
            if (_convertJsonToTlmWorker == null)
            {
                _convertJsonToTlmWorker = new BackgroundWorker();
                _convertJsonToTlmWorker.DoWork += new DoWorkEventHandler(_convertJsonToTlmWorker_DoWork);
                _convertJsonToTlmWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_convertJsonToTlmWorker_RunWorkerCompleted);
            }

            if (_convertJsonToTlmWorker.IsBusy) return false;

            _convertJsonToTlmWorker.RunWorkerAsync();
            return true;
        }

        void _convertJsonToTlmWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            OnSdkEvent(EventId.Convert12LeadToTlmThreadCompleted, e.Result);
        }

        /// <summary>
        /// The out path is passed on only when the conversion succeeded; otherwise the completion
        /// event carries null.
        /// </summary>
        void _convertJsonToTlmWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string targetTlmPath;
            if (ConvertLatest12LeadToTlm(out targetTlmPath))
            {
                e.Result = targetTlmPath;
            }
            else
            {
                e.Result = null;
            }
        }

        public bool ConvertLatest12LeadToTlm(out string targetTlmPath)
        {
            // Builds the target from the latest 12-lead JSON path through ChangeExtension with
            // tlm, so a 12-lead download must have run first.
            targetTlmPath = Utilities.Files.ChangeExtension(_latest12LeadJsonPath, "tlm");
            return ConvertLatest12LeadToTlm(_latest12LeadJsonPath, targetTlmPath);
        }

        /// <summary>
        /// Returns the converter's result. On success it raises Converted12LeadToTlm with the
        /// target path; otherwise it raises ErrorConverting12LeadToTlm.
        /// </summary>
        public bool ConvertLatest12LeadToTlm(string sourceJsonPath, string targetTlmPath)
        {
            OnSdkEvent(EventId.Converting12LeadToTlm);
            _logger.Log(LogLevel.Info, "Converting 12Lead to TLM...");
            if (JsonToTlmConverter.Instance.Convert(sourceJsonPath, targetTlmPath))
            {
                OnSdkEvent(EventId.Converted12LeadToTlm, targetTlmPath);
                _logger.Log(LogLevel.Info, "Converted 12Lead to TLM...");
                return true;
            }
            else
            {
                OnSdkEvent(EventId.ErrorConverting12LeadToTlm);
                _logger.Log(LogLevel.Error, "Error converting 12Lead to TLM...");
                return false;
            }
        }
    }
}
