/*
 * Runs the telemetry flow with a monitor on the network. It finds the first monitor, lists 12-Lead
 * or case items from that monitor's web service, downloads one item as JSON into the telemetry
 * directory and renders it to PDF with the SDK report generator. It can also convert the last
 * downloaded 12-Lead JSON to TLM on a background worker. Every step reports through OnSdkEvent,
 * which logs the event, updates the global status manager and then notifies SdkEvent subscribers.
 * A list call must come before a download, because downloads use the web service client that the
 * list call last configured.
 */
using Telranor.eNet.Telemetry.Ralberen.Control;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using RALBEREN.EvmeFen.License;
using License = RALBEREN.EvmeFen.License.License;
using RALBEREN.EvmeFen.Rendering;
using RALBEREN.EvmeFen.Transfer;

namespace Telranor.eNet.Telemetry.Ralberen
{
    /// <summary>
    /// Holds per-instance state across calls: the cached monitor, one reused web service client, a
    /// lazily built report generator, and the path of the last 12-Lead download.
    /// </summary>
    public class RalberenService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly ServerSettingsService _serverSettingsService;
        /// <summary>
        /// Replaced with a new discovery object on every DiscoverFirstMonitor call, so each run
        /// attaches its event handlers to a fresh instance.
        /// </summary>
        private IDiscovery _discovery;
        /// <summary>
        /// Shared by the 12-Lead and case paths. Get12LeadList and GetPatientCaseList recreate it
        /// when the service type differs, and DownloadItemToJsonFile reads through whichever type
        /// was set last.
        /// </summary>
        private IWebServiceClient _webServiceClient;
        /// <summary>
        /// Created on first use in ConvertJsonToPdf, so its progress handler is attached only once.
        /// </summary>
        private IReportGenerator _reportGenerator;
        /// <summary>
        /// Cached after the first successful discovery and never cleared, so later list calls reuse
        /// it without discovering again. While it is null, each list call reruns discovery.
        /// </summary>
        private DiscoveryAddress _firstMonitor;
        /// <summary>
        /// Set by Download12LeadAndConvertToPdf, including to null when a download fails. The
        /// parameterless TLM conversion takes its source from here.
        /// </summary>
        private string _latest12LeadJsonPath;
        /// <summary>
        /// Built on the first BeginConvertingLatest12LeadToTlm call and reused afterwards, so the
        /// DoWork and RunWorkerCompleted handlers are attached only once.
        /// </summary>
        private BackgroundWorker _convertJsonToTlmWorker;
        private readonly string _telemetryDirectory;
        private bool _isInitialized = false;
        /// <summary>
        /// Guards StartDownloading12LeadAndConvertToPdf against a second run while one is in
        /// progress. The finally block resets it.
        /// </summary>
        private bool _isDownloading12Lead = false;
        private bool _isDownloadingCase = false;
        /// <summary>
        /// Copied into the discovery object's MaximumDuration at the start of each discovery run,
        /// so changes take effect on the next run.
        /// </summary>
        public int MaxMonitorDiscoveryTime { get; set; }
        /// <summary>
        /// Starts as the telemetry directory but can be changed afterwards. Initialize clears only
        /// the telemetry directory, never a different directory set here.
        /// </summary>
        public string PdfOutputDirectory { get; set; }
        public string DownloadDirectory { get; set; }
        /// <summary>
        /// Raised after UpdateStatus has logged the event and recorded its status, so subscribers
        /// always see the status already updated.
        /// </summary>
        public event SdkEventHanlder SdkEvent;
        public delegate void SdkEventHanlder(SdkEventArgs e);
        public RalberenService(ServerSettingsService serverSettingsService)
        {
            _serverSettingsService = serverSettingsService;
            // The discovery duration is read from global settings once, at construction.
            MaxMonitorDiscoveryTime = Globals.Settings.Telemetry.MonitorDiscoveryDuration;
            // Both output directories default to the e-Net\Telemetry folder under the app data
            // directory.
            _telemetryDirectory = Telranor.Utilities.Paths.GetGdAppDataDirectory() + "\\e-Net\\Telemetry";
            PdfOutputDirectory = _telemetryDirectory;
            DownloadDirectory = _telemetryDirectory;
        }
        public void Initialize()
        {
            // Makes repeated calls harmless: the directory is prepared and the license checked
            // only once per instance.
            if (_isInitialized)
                return;

            Telranor.Utilities.Files.CreateDirectoryRecursively(_telemetryDirectory);
            // Empties the telemetry directory, so JSON, PDF and TLM files left from earlier runs
            // are gone before new downloads arrive.
            Telranor.Utilities.Files.ClearDirectory(_telemetryDirectory, true);

            // Set and validate license
            ILicense license = new License();
            license.Key = "YOUR-RALBEREN-SDK-LICENSE-KEY";

            // The validation result is treated as valid when its numeric value is above zero.
            // Either way the outcome is only logged, and initialization still completes.
            if ((int)license.ValidateLicense() > 0)
                _logger.Log(LogLevel.Info, "Ralberen SDK license is valid.");
            else
                _logger.Log(LogLevel.Error, "Ralberen SDK license is invalid!");

            _isInitialized = true;
        }

        private void OnSdkEvent(EventId eventId) { OnSdkEvent(eventId, null); }
        /// <summary>
        /// Every event passes through here. UpdateStatus runs first, then subscribers; the
        /// null-conditional invoke means a missing subscriber is not an error.
        /// </summary>
        private void OnSdkEvent(EventId eventId, object argument)
        {
            SdkEventArgs e = new SdkEventArgs() { EventId = eventId, Argument = argument };
            UpdateStatus(e);
            SdkEvent?.Invoke(e);
        }

        /// <summary>
        /// Events are raised in a fixed sequence per flow. For a 12-Lead the order is
        /// Downloading12Lead, Downloaded12Lead, Converting12LeadToPdf, Converted12LeadToPdf, and
        /// then the completed event that carries the PDF path.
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
        /// Chooses the report method in ConvertJsonToPdf: TwelveLead uses the twelve-lead report,
        /// and Case uses the vital trend report.
        /// </summary>
        public enum JsonType
        {
            TwelveLead,
            Case
        }

        /// <summary>
        /// Maps each event to a status id in Globals.StatusManager. Any EventId without a matching
        /// case here is only written to the log.
        /// </summary>
        private void UpdateStatus(SdkEventArgs sdkEvent)
        {
            _logger.Info($"Ralberen SDK event: {sdkEvent.EventId}");

            switch (sdkEvent.EventId)
            {
                //
                // Discovery
                //
                case EventId.DiscoveringMonitors:               // Discovering Monitors
                    Globals.StatusManager.AddStatus(Status.Ids.DiscoveringMonitors);
                    break;
                case EventId.DiscoveredMonitors:                // Discovered Monitors
                    Globals.StatusManager.AddStatus(Status.Ids.DiscoveredMonitors);
                    break;
                case EventId.NoMonitorsDiscovered:              // No Monitors Discovered
                    Globals.StatusManager.AddStatus(Status.Ids.NoMonitorsDiscovered);
                    break;
                //
                // 12 Leads
                //
                case EventId.Getting12LeadList:                 // Getting Patient 12 Lead List
                    Globals.StatusManager.AddStatus(Status.Ids.Getting12LeadList);
                    break;
                case EventId.ErrorGetting12LeadList:            // Error getting Patient 12 Lead List
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorGetting12LeadList);
                    break;
                case EventId.No12LeadsFound:                    // Didn't find any 12-leads
                    Globals.StatusManager.AddStatus(Status.Ids.No12LeadsFound);
                    break;
                case EventId.Got12LeadList:                     // Got Patient 12 Lead List
                    Globals.StatusManager.AddStatus(Status.Ids.Got12LeadList);
                    break;
                case EventId.Downloading12Lead:                 // Downloading 12 Lead
                    Globals.StatusManager.AddStatus(Status.Ids.Downloading12Lead);
                    break;
                case EventId.ErrorDownloading12Lead:            // Error downloading 12 Lead
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorDownloading12Lead);
                    break;
                case EventId.Downloaded12Lead:                  // Downloaded 12 Lead
                    Globals.StatusManager.AddStatus(Status.Ids.Downloaded12Lead);
                    break;
                case EventId.Converting12LeadToPdf:             // Converting 12 Lead JSON to PDF
                    Globals.StatusManager.AddStatus(Status.Ids.Converting12LeadToPdf);
                    break;
                case EventId.ErrorConverting12LeadToPdf:        // Error converting 12 Lead JSON to PDF
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorConverting12LeadToPdf);
                    break;
                case EventId.Converted12LeadToPdf:              // Converted 12 Lead JSON to PDF
                    Globals.StatusManager.AddStatus(Status.Ids.Converted12LeadToPdf);
                    break;
                case EventId.ConvertingJsonToPdfProgress:       // JSON to PDF conversion in progress
                    // An unboxing cast, so Argument must be a boxed int.
                    // _reportGenerator_LoadProgress raises this event with the int percent it
                    // receives.
                    int percent = (int)sdkEvent.Argument;
                    _logger.Info($"JSON to PDF conversion progress: {percent}%");
                    break;
                case EventId.Downloaded12LeadAndConvertedToPdfWorkerCompleted:
                    {
                        string pdfPath = (string)sdkEvent.Argument;
                        // A null or empty path means the flow returned no PDF, so no success
                        // status is added; the path is still logged.
                        if (!string.IsNullOrEmpty(pdfPath))
                            Globals.StatusManager.AddStatus(Status.Ids.Converted12LeadToPdf);

                        _logger.Info("Converted PDF path: " + pdfPath);
                    }
                    break;
                //
                // 12 Leads to TLM
                //
                case EventId.Converting12LeadToTlm:             // Converting Lead JSON to TLM
                    Globals.StatusManager.AddStatus(Status.Ids.Converting12LeadToTlm);
                    break;
                case EventId.ErrorConverting12LeadToTlm:        // Error converting 12 Lead to TLM
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorConverting12LeadToTlm);
                    break;
                case EventId.Convert12LeadToTlmThreadCompleted: // Completed converting 12 Lead to TLM
                    // The worker's result is null when the TLM conversion failed, so the success
                    // status is added only for a real path.
                    if (!string.IsNullOrEmpty((string)sdkEvent.Argument))
                        Globals.StatusManager.AddStatus(Status.Ids.Converted12LeadToTlm);
                    _logger.Info("Copying TLM to: " + (string)sdkEvent.Argument + "%");
                    break;
                //
                // Case
                //
                case EventId.GotCaseList:                       // Got Case List
                    Globals.StatusManager.AddStatus(Status.Ids.GotCaseList);
                    break;
                case EventId.GettingCaseList:                   // Getting Case List
                    Globals.StatusManager.AddStatus(Status.Ids.GettingCaseList);
                    break;
                case EventId.ErrorGettingCaseList:              // Error getting Case List
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorGettingCaseList);
                    break;
                case EventId.NoCasesFound:                      // Didn't find any Cases
                    Globals.StatusManager.AddStatus(Status.Ids.NoCasesFound);
                    break;
                case EventId.DownloadingCase:                   // Downloading Case
                    Globals.StatusManager.AddStatus(Status.Ids.DownloadingCase);
                    break;
                case EventId.ErrorDownloadingCase:              // Error downloading Case
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorDownloadingCase);
                    break;
                case EventId.DownloadedCase:                    // Downloaded Case
                    Globals.StatusManager.AddStatus(Status.Ids.DownloadedCase);
                    break;
                case EventId.ConvertingCaseToPdf:               // Converting Case JSON to PDF
                    Globals.StatusManager.AddStatus(Status.Ids.ConvertingCaseToPdf);
                    break;
                case EventId.ErrorConvertingCaseToPdf:          // Error converting Case JSON to PDF
                    Globals.StatusManager.AddStatus(Status.Ids.ErrorConvertingCaseToPdf);
                    break;
                case EventId.DownloadedCaseAndConvertedToPdfWorkerCompleted:
                    {
                        string pdfPath = (string)sdkEvent.Argument;
                        if (!string.IsNullOrEmpty(pdfPath))
                            Globals.StatusManager.AddStatus(Status.Ids.ConvertedCaseToPdf);

                        _logger.Info("Converted PDF path: " + pdfPath);
                    }
                    break;
            }
        }
        /// <summary>
        /// 1. Discovers the first monitor
        /// 2. Gets the 12-Lead list
        /// 3. Downloads the latest 12-Lead
        /// 4. Converts the 12-Lead to pdf
        /// </summary>
        public async Task<bool> StartDownloading12LeadAndConvertToPdf()
        {
            // The check and the set are separate steps, so the flag prevents a second start only
            // once the first call has set it.
            if (_isDownloading12Lead)
                return false;
            _isDownloading12Lead = true;

            try
            {
                // Task.Run unwraps the returned Task<string>, so pdfPath is the final PDF path, or
                // null when any step stopped early.
                string pdfPath = await Task.Run(() => Download12LeadAndConvertToPdf()).ConfigureAwait(continueOnCapturedContext: false);
                // Raised even when pdfPath is null. UpdateStatus then adds no success status, and
                // the method still returns true because no exception escaped.
                OnSdkEvent(EventId.Downloaded12LeadAndConvertedToPdfWorkerCompleted, pdfPath);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error downloading & converting 12-lead");
                return false;
            }
            finally
            {
                _isDownloading12Lead = false;
            }
        }
        public async Task<string> Download12LeadAndConvertToPdf(Guid? itemId = null)
        {
            // With no id given, the latest 12-Lead is picked. Get12LeadList returns items sorted
            // newest-first, so index 0 is the most recent one that passed the filters.
            if (itemId == null)
            {
                // Get 12-Lead list
                List<WebServiceCatalogItem> twelveLeadList = await Get12LeadList().ConfigureAwait(continueOnCapturedContext: false);
                if (twelveLeadList != null && twelveLeadList.Count > 0)
                {
                    WebServiceCatalogTwelveLeadItem latestTwelveLead = twelveLeadList[0] as WebServiceCatalogTwelveLeadItem;
                    // If the first item is not a WebServiceCatalogTwelveLeadItem, the as cast
                    // yields null, itemId stays null and the method returns null without raising a
                    // download event.
                    itemId = latestTwelveLead?.ID;
                }
            }
            if (itemId != null)
            {
                // Download 12-Lead
                OnSdkEvent(EventId.Downloading12Lead);
                string jsonPath = DownloadItemToJsonFile(itemId);
                // Stored before the null check, so a failed download leaves the TLM conversion
                // with no source path.
                _latest12LeadJsonPath = jsonPath;
                if (string.IsNullOrEmpty(jsonPath))
                {
                    OnSdkEvent(EventId.ErrorDownloading12Lead);
                    return null;
                }
                OnSdkEvent(EventId.Downloaded12Lead);

                // Convert 12-Lead .json to .pdf
                OnSdkEvent(EventId.Converting12LeadToPdf);
                // ConvertJsonToPdf catches its own exceptions and returns null on failure, so the
                // check below is the only failure signal here.
                string pdfPath = ConvertJsonToPdf(jsonPath, JsonType.TwelveLead);
                if (string.IsNullOrEmpty(pdfPath))
                {
                    OnSdkEvent(EventId.ErrorConverting12LeadToPdf);
                    return null;
                }
                OnSdkEvent(EventId.Converted12LeadToPdf);

                return pdfPath;
            }
            return null;
        }
        public async Task<bool> StartDownloadingLatestCaseAndConvertToPdf()
        {
            // Same overlap guard as the 12-Lead flow, using a separate flag so the two flows can
            // run at the same time.
            if (_isDownloadingCase)
                return false;
            _isDownloadingCase = true;

            try
            {
                // Awaited directly rather than through Task.Run; ConfigureAwait(false) lets the
                // rest of the method continue on a pool thread.
                string pdfPath = await DownloadCaseAndConvertToPdf().ConfigureAwait(continueOnCapturedContext: false);
                OnSdkEvent(EventId.DownloadedCaseAndConvertedToPdfWorkerCompleted, pdfPath);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error downloading & converting case to PDF");
                return false;
            }
            finally
            {
                _isDownloadingCase = false;
            }
        }
        public async Task<string> DownloadCaseAndConvertToPdf()
        {
            // Get Case list
            List<WebServiceCatalogItem> caseList = await GetPatientCaseList().ConfigureAwait(continueOnCapturedContext: false);
            if (caseList != null && caseList.Count > 0)
            {
                // Uses the first case in the order the service returned it, because this method
                // does not sort the case list. A non-case item gives a null ID, which
                // DownloadItemToJsonFile turns into a null path and ErrorDownloadingCase.
                WebServiceCatalogCaseItem firstItem = caseList[0] as WebServiceCatalogCaseItem;

                // Download Case .json
                OnSdkEvent(EventId.DownloadingCase);
                string jsonPath = DownloadItemToJsonFile(firstItem?.ID);
                if (string.IsNullOrEmpty(jsonPath))
                {
                    OnSdkEvent(EventId.ErrorDownloadingCase);
                    return null;
                }
                OnSdkEvent(EventId.DownloadedCase);

                // Convert Case .json to .pdf
                OnSdkEvent(EventId.ConvertingCaseToPdf);
                // Case files are rendered with the vital trend report.
                string pdfPath = ConvertJsonToPdf(jsonPath, JsonType.Case);
                if (string.IsNullOrEmpty(pdfPath))
                {
                    OnSdkEvent(EventId.ErrorConvertingCaseToPdf);
                    return null;
                }
                OnSdkEvent(EventId.ConvertedCaseToPdf);

                return pdfPath;
            }
            return null;
        }
        /// <summary>
        /// Runs a single discovery pass for the monitor target and returns the first visible
        /// address, or null when none was seen or discovery faulted.
        /// </summary>
        async Task<DiscoveryAddress> DiscoverFirstMonitor()
        {
            _discovery = DiscoveryFactory.Create(DiscoveryTargetService.HemoSphereMonitor);
            _discovery.MaximumDuration = MaxMonitorDiscoveryTime;

            bool finished = false;
            // The Starting handler clears the addresses left from any earlier pass before raising
            // DiscoveringMonitors, so the result reflects this run only.
            _discovery.Starting += (s, e) => { finished = false; _discovery.VisibleAddresses.Clear(); OnSdkEvent(EventId.DiscoveringMonitors); _logger.Info("Starting discovery..."); };
            // The Finished handler sets the flag the polling loop waits on and chooses the event
            // by whether any address is visible.
            _discovery.Finished += (s, e) => { finished = true; if (_discovery.VisibleAddresses.Any()) OnSdkEvent(EventId.DiscoveredMonitors); else OnSdkEvent(EventId.NoMonitorsDiscovered); };
            Task discoveryTask = Task.Run(() => _discovery.DiscoverNow());  // runs in thread pool (we block below)
            // Polls once a second until Finished fires or the discovery task ends. Checking the
            // task as well keeps the loop from waiting forever if DiscoverNow throws before
            // Finished is raised.
            while (!finished && !discoveryTask.IsCompleted) { await Task.Delay(1000).ConfigureAwait(continueOnCapturedContext: false); }
            // A fault is only logged, and the method still returns whatever addresses were
            // collected.
            if (discoveryTask.IsFaulted) _logger.Error(discoveryTask.Exception, "Error discovering monitors.");
            DiscoveryAddress monitor = _discovery.VisibleAddresses.FirstOrDefault();
            if (monitor != null) _logger.Info("Found monitor: " + monitor.AddressAsString); else _logger.Error("No monitors found.");
            return monitor;
        }
        public async Task<List<WebServiceCatalogItem>> Get12LeadList()
        {
            // Discovery runs only while no monitor is cached. A second null check returns null
            // when discovery also found nothing.
            if (_firstMonitor == null)
                _firstMonitor = await DiscoverFirstMonitor();
            if (_firstMonitor == null)
                return null;

            // Create a 12-Lead web service client
            if (_webServiceClient == null || _webServiceClient.ServiceType != WebServiceType.TwelveLead)
                _webServiceClient = WebServiceClient.Create(WebServiceType.TwelveLead);
            // The base URL is set on every call, even when the client is reused, so it always
            // points at the cached monitor.
            _webServiceClient.BaseURL = "https://" + _firstMonitor.Address;

            OnSdkEvent(EventId.Getting12LeadList);
            _logger.Info("Getting list of 12-Leads…");

            // Get 12-Lead list
            List<WebServiceCatalogItem> twelveLeadList;
            try
            {
                // The call is synchronous even though the method is async. It runs on whichever
                // thread reached this point after discovery.
                twelveLeadList = _webServiceClient.GetAvailableItems();
            }
            catch (Exception ex)
            {
                OnSdkEvent(EventId.ErrorGetting12LeadList);
                _logger.Error(ex, "Error getting 12-leads");
                return null;
            }

            // A null or empty catalog raises No12LeadsFound before any filtering.
            if (twelveLeadList == null || twelveLeadList.Count == 0)
            {
                OnSdkEvent(EventId.No12LeadsFound);
                _logger.Error("No 12-Leads found."); return null;
            }

            // -----------------------------------------------------------
            // Apply server-configured filters:
            //   1. Age filter — only include 12-Leads captured within
            //      MaxRalberenMonitorDataAgeInSeconds (stale data from a
            //      previous case is skipped).
            //   2. Count filter — cap the number returned to
            //      MaxRalberenMonitorDataCount (0 = no cap).
            //
            // Metadata index 2 = RtcTime in the 12-Lead metadata array
            // (same layout as Case items: Id, CaseId, RtcTime, ElapsedTime).
            // -----------------------------------------------------------
            int maxAgeSeconds = _serverSettingsService.MaxRalberenMonitorDataAgeInSeconds;
            int maxCount      = _serverSettingsService.MaxRalberenMonitorDataCount;

            // With maxAgeSeconds 600 and the clock at 12:00:00, the cutoff is 11:50:00.
            DateTime cutoff = DateTime.UtcNow - TimeSpan.FromSeconds(maxAgeSeconds);

            // The query is deferred: parsing, filtering, sorting and the cap all run at ToList
            // below. An item with fewer than three metadata entries, or an unparseable time,
            // throws out of this method.
            var qualifying = twelveLeadList
                .Select(item => new
                {
                    Item    = item,
                    RtcTime = DateTime.Parse(item.Metadata[(int)MetadataIdx.RtcTime].Value)
                });

            // 1. Age filter (skipped when maxAgeSeconds == 0, which means no age limit)
            if (maxAgeSeconds > 0)
                qualifying = qualifying.Where(x => x.RtcTime >= cutoff);

            // 2. Sort newest-first, then apply count cap
            qualifying = qualifying.OrderByDescending(x => x.RtcTime);

            // Applied after sorting, so the cap keeps the newest items. In the example, maxCount 1
            // keeps only 11:58, while 0 or below keeps both.
            if (maxCount > 0)
                qualifying = qualifying.Take(maxCount);

            List<WebServiceCatalogItem> filtered = qualifying
                .Select(x => x.Item)
                .ToList();

            // No12LeadsFound is raised again here when the catalog had items but every one was
            // filtered out.
            if (filtered.Count == 0)
            {
                OnSdkEvent(EventId.No12LeadsFound);
                _logger.Error(maxAgeSeconds > 0
                    ? $"No 12-Leads within the last {maxAgeSeconds}s."
                    : "No 12-Leads found after applying filters.");
                return null;
            }

            OnSdkEvent(EventId.Got12LeadList);
            _logger.Info($"Returning {filtered.Count} of {twelveLeadList.Count} 12-Leads " +
                         $"(ageFilter={(maxAgeSeconds > 0 ? $"{maxAgeSeconds}s" : "none")}, " +
                         $"countFilter={(maxCount > 0 ? $"{maxCount}" : "none")}).");
            foreach (var item in filtered)
            {
                // Each item's time is parsed a second time, only so it can be logged.
                DateTime rtc = DateTime.Parse(item.Metadata[(int)MetadataIdx.RtcTime].Value);
                _logger.Info($"\tID: {item.ID}, Time: {rtc:yyyy-MM-dd HH:mm:ss}");
            }
            return filtered;
        }
        public async Task<List<WebServiceCatalogItem>> GetPatientCaseList()
        {
            // Uses the same cached monitor as the 12-Lead path, so a monitor found by either list
            // call serves both.
            if (_firstMonitor == null)
                _firstMonitor = await DiscoverFirstMonitor();
            if (_firstMonitor == null)
                return null;

            // Create a Case Data web service client
            if (_webServiceClient == null || _webServiceClient.ServiceType != WebServiceType.CaseData)
                _webServiceClient = WebServiceClient.Create(WebServiceType.CaseData);
            _webServiceClient.BaseURL = "https://" + _firstMonitor.Address;

            OnSdkEvent(EventId.GettingCaseList);
            _logger.Info("Getting patient cases...");

            // Get Case list
            List<WebServiceCatalogItem> caseList;
            try
            {
                 caseList = _webServiceClient.GetAvailableItems();
            }
            catch (Exception ex)
            {
                OnSdkEvent(EventId.ErrorGettingCaseList);
                _logger.Error("Error getting cases: " + ex.Message);
                return null;
            }

            // Unlike the 12-Lead list, the case list is returned as the service gave it, with no
            // age or count filtering.
            if ((caseList == null) || (caseList.Count <= 0))
            {
                OnSdkEvent(EventId.NoCasesFound);
                _logger.Error("Didn't find any cases."); return null;
            }
            OnSdkEvent(EventId.GotCaseList);
            _logger.Info("Found {0} cases(s):", caseList.Count);
            foreach (WebServiceCatalogItem item in caseList)
                _logger.Info("\tCase ID: {0}", item.ID);
            return caseList;
        }
        private string DownloadItemToJsonFile(Guid? itemGuid)
        {
            // Needs a client already configured by a list call; without one, or without an id, it
            // returns null without trying.
            if ((_webServiceClient == null) || (itemGuid == null)) return null;
            // The file is named after the item's GUID inside DownloadDirectory, so downloading the
            // same item again writes to the same path.
            string jsonPath = $"{DownloadDirectory}\\{itemGuid.ToString()}.json";
            _logger.Info($"Downloading item to {jsonPath}...");
            try
            {
                bool formatted = true;
                // The client writes the item straight to jsonPath. Any exception is logged and
                // turned into a null return.
                _webServiceClient.Read(jsonPath, itemGuid.Value, formatted);
                _logger.Info("Downloaded item.");
                return jsonPath;
            }
            catch (Exception ex)
            {
                _logger.Error("Error downloading item ({0})!", ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Callers treat a null return as failure. This method also raises its own completion or
        /// error event carrying the PDF path, in addition to the events its callers raise.
        /// </summary>
        public string ConvertJsonToPdf(string jsonPath, JsonType jsonType)
        {
            if (string.IsNullOrEmpty(jsonPath)) return null;
            // The generator and its progress subscription are created once and reused, so progress
            // is not reported twice on later conversions.
            if (_reportGenerator == null)
            {
                _reportGenerator = new ReportGenerator();
                _reportGenerator.Author = "Contoso e-Bridge";
                _reportGenerator.LoadProgress += _reportGenerator_LoadProgress;
            }
            _logger.Info("Converting 12-Lead to PDF...");
            try
            {
                string pdfPath;
                if (jsonType == JsonType.TwelveLead)
                    pdfPath = _reportGenerator.GenerateReportTwelveLead(jsonPath, PdfOutputDirectory);
                else
                    pdfPath = _reportGenerator.GenerateReportVitalTrend(jsonPath, PdfOutputDirectory);

                OnSdkEvent(EventId.Converted12LeadToPdf, pdfPath);
                _logger.Info("Converted 12-Lead to PDF.");
                return pdfPath;
            }
            catch (Exception ex)
            {
                OnSdkEvent(EventId.ErrorConverting12LeadToPdf);
                _logger.Error("Error converting 12-Lead to pdf ({0})!", ex.Message);
                return null;
            }
        }
        private void _reportGenerator_LoadProgress(int percent)
        {
            // Passes the int percent as the event argument, which the progress case in
            // UpdateStatus unboxes.
            OnSdkEvent(EventId.ConvertingJsonToPdfProgress, percent);
            _logger.Info("PDF conversion progress: " + percent.ToString() + "%");
        }
        /// <summary>
        /// Returns false without queuing anything while an earlier conversion is still running;
        /// otherwise it starts the worker and returns at once.
        /// </summary>
        public bool BeginConvertingLatest12LeadToTlm()
        {
            if (_convertJsonToTlmWorker == null)
            {
                _convertJsonToTlmWorker = new BackgroundWorker();
                _convertJsonToTlmWorker.DoWork += _convertJsonToTlmWorker_DoWork;
                _convertJsonToTlmWorker.RunWorkerCompleted += _convertJsonToTlmWorker_RunWorkerCompleted;
            }
            if (_convertJsonToTlmWorker.IsBusy)
                return false;
            _convertJsonToTlmWorker.RunWorkerAsync();
            return true;
        }
        private void _convertJsonToTlmWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Result is the TLM path, or null when the conversion failed. RunWorkerCompleted
            // runs on the synchronization context captured when RunWorkerAsync was called.
            OnSdkEvent(EventId.Convert12LeadToTlmThreadCompleted, e.Result);
        }
        /// <summary>
        /// Runs on a worker thread and hands the path to the completed handler through e.Result.
        /// </summary>
        private void _convertJsonToTlmWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (ConvertLatest12LeadToTlm(out string targetTlmPath))
                e.Result = targetTlmPath;
            else
                e.Result = null;
        }
        /// <summary>
        /// The target path is _latest12LeadJsonPath with its extension changed to tlm, so a 12-Lead
        /// must have been downloaded first.
        /// </summary>
        public bool ConvertLatest12LeadToTlm(out string targetTlmPath)
        {
            targetTlmPath = Telranor.Utilities.Files.ChangeExtension(_latest12LeadJsonPath, "tlm");
            return ConvertLatest12LeadToTlm(_latest12LeadJsonPath, targetTlmPath);
        }
        /// <summary>
        /// Raises Converting12LeadToTlm first, then either Converted12LeadToTlm with the target
        /// path or ErrorConverting12LeadToTlm, and returns the converter's result.
        /// </summary>
        public bool ConvertLatest12LeadToTlm(string sourceJsonPath, string targetTlmPath)
        {
            OnSdkEvent(EventId.Converting12LeadToTlm);
            _logger.Info("Converting 12Lead to TLM...");
            if (JsonToTlmConverter.Instance.Convert(sourceJsonPath, targetTlmPath))
            {
                OnSdkEvent(EventId.Converted12LeadToTlm, targetTlmPath );
                _logger.Info("Converted 12Lead to TLM...");
                return true;
            }
            OnSdkEvent(EventId.ErrorConverting12LeadToTlm);
            _logger.Error("Error converting 12Lead to TLM...");
            return false;
        }

        /// <summary>
        /// Positions in a catalog item's Metadata list. Get12LeadList reads RtcTime, at index 2, to
        /// filter and sort items.
        /// </summary>
        public enum MetadataIdx
        {
            Id,
            CaseId,
            RtcTime,
            ElapsedTime
        }
    }
}
