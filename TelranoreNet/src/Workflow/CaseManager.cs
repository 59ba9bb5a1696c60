/*
 * Keeps the local workflow case database, the case list UI and the workflow server in step for the
 * signed-in device and user. Sign-in shows the cases stored for the user, authenticates, loads
 * templates, downloads new cases or missing events, and then connects for push notifications.
 * Pushes and the bulk download share one in-progress flag, so only one download runs at a time.
 * Uploads map local cases and events to service DTOs and copy server ids, times and results back
 * onto the local entities. Connection status is kept as two tri-state flags, one per channel, and
 * combined into one status shown in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using AutoMapper;
using Telranor.eNet.Messenger;
using Telranor.eNet.Workflow.Database;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using NLog;
using Case = Telranor.eNet.Workflow.Database.Entities.Case;
using Template = Telranor.eNet.Workflow.Database.Entities.Template;
using CaseEvent = Telranor.eNet.Workflow.Database.Entities.CaseEvent;
using ICEvent = Telranor.eNet.Workflow.Service.Dtos.CaseEvent;

namespace Telranor.eNet.Workflow
{
    public class CaseManager
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly CaseListControl _caseListControl;
        private readonly CaseServiceProxy _caseServiceProxy;
        /// <summary>
        /// Created on the first sign-in; most methods use it without a null check, so
        /// OnReceivedSignedInDevice must have run before they are called.
        /// </summary>
        private RepositoryService _repository;
        public RepositoryService Repository { get { return _repository; } }

        public Device SignedInDevice { get; set; }
        public User LoggedInUser { get; set; }

        private DeviceManager _deviceManager;
        private AttachmentManager _attachmentManager;
        /// <summary>
        /// Makes the event subscriptions in OnReceivedSignedInDevice happen only once, so repeated
        /// sign-ins do not attach the same handlers more than once.
        /// </summary>
        private bool _isFirstSignIn = true;
        private readonly IMapper _mapper;
        private NotificationService _notificationService;
        /// <summary>
        /// Tri-state channel flags: null means connecting, true means connected, false means
        /// failed. UpdateServerStatus combines the two.
        /// </summary>
        private bool? _isJalnoDexConnected;
        private bool? _isSignalrConnected;
        private DispatcherTimer _signalrReconnectionTimer;
        /// <summary>
        /// Shared by the bulk download and push handling. Whichever starts first sets it, and the
        /// other returns at once without queuing.
        /// </summary>
        bool _isDownloadingCases;

        public CaseManager(CaseListControl caseListControl)
        {
            // Uses the static AutoMapper instance, so its mappings must already be configured
            // before this constructor runs.
            _mapper = AutoMapper.Mapper.Instance;
            _caseListControl = caseListControl;

            // The proxy's address is taken from the settings once, here. Later settings changes
            // reach only the SignalR connects, which call GetWorkflowServerAddress again.
            _caseServiceProxy = new CaseServiceProxy(GetWorkflowServerAddress());
            DatabaseHelper.InitializeDatabase();
        }

        /// <summary>
        /// Maps the messenger server address in the settings to the matching workflow server
        /// address. Any address not listed gives an empty string.
        /// </summary>
        public string GetWorkflowServerAddress()
        {
            switch (Globals.Settings.Messenger.ServerAddress)
            {
                case "https://www.caseserver.example/": return "https://workflow.caseserver.example";
                case "https://staging.caseserver.example/": return "https://stagingworkflow.caseserver.example";
                case "https://internal.caseserver.example/": return "http://10.10.3.19:8002"; 
                case "http://localhost:1794/": return "http://localhost:63803";
                default: return "";
            }
        }

        /// <summary>
        /// When a repository already exists for another user, the list is cleared and the
        /// repository is pointed at the new user before that user's stored cases are added.
        /// Otherwise the cases are added to what is already shown.
        /// </summary>
        private void DisplayCasesFromDatabase(string LoggedInUsername)
        {
            if (_repository != null && _repository.LoggedInUsername != LoggedInUsername)
            {
                _caseListControl.RemoveAllCases();
                _repository.LoggedInUsername = LoggedInUsername;
            }

            if (_repository == null)
            {
                _repository = new RepositoryService(LoggedInUsername);
            }

            _caseListControl.AddCases(_repository.GetCasesWithoutEvents());
        }

        /// <summary>
        /// Returns false only when authentication fails. A SignalR connect failure is logged, and
        /// the method still returns true.
        /// </summary>
        public async Task<bool> OnReceivedSignedInDevice(Device signedInDevice, User loggedInUser, DeviceManager deviceManager, AttachmentManager attachmentManager)
        {
            // Setting this channel to null shows Connecting while the sign-in steps run.
            UpdateServerStatusBasedOnJalnoDex(null);
            LoggedInUser = loggedInUser;
            SignedInDevice = signedInDevice;

            // The first sign-in loads cases and wires up the managers and notification handlers. A
            // later sign-in reloads the list only when the username differs from the one the
            // repository holds.
            if (_isFirstSignIn)
            {
                _isFirstSignIn = false;
                DisplayCasesFromDatabase(LoggedInUser.Username);
                _deviceManager = deviceManager;
                _attachmentManager = attachmentManager;

                _notificationService = new NotificationService(Dispatcher.CurrentDispatcher);
                _notificationService.SignalrConnected += SignalrConnected;
                _notificationService.SignalrDisconnected += SignalrDisconnected;
                _notificationService.ReceivedPushNotification += OnReceivedPushNotificationAsync;
            }
            else if (_repository.LoggedInUsername != LoggedInUser.Username)
            {
                DisplayCasesFromDatabase(LoggedInUser.Username);
            }

            // Login to workflow server
            if (!await AuthenticateAsync(LoggedInUser.Username, LoggedInUser.Password))
            {
                // On the first sign-in the SignalR flag is still null, so UpdateServerStatus alone
                // would show Connecting. The next line forces Error.
                UpdateServerStatusBasedOnJalnoDex(false);
                _caseListControl.UpdateServerStatus(ServerStatus.Error);
                return false;
            }

            // Load all templates once
            _caseListControl.SetTemplateMenu(await DownloadLatestTemplatesAsync());

            // Download the latest case list
            await DownloadCasesOrEventsAsync();

            // Connect to workflow signalr
            try
            {
                // The signed-in device id is passed so the server can address pushes to this
                // device.
                await _notificationService.ConnectToSignalrAsync(GetWorkflowServerAddress(), signedInDevice.Id);
            }
            catch(Exception e)
            {
                _logger.Error(e, "Error connecting to SignalR!");
            }

            // Reached even when SignalR failed. Its flag then stays null or false, so the combined
            // status reads Connecting or Error rather than Connected.
            UpdateServerStatusBasedOnJalnoDex(true);
            return true;
        }

        private async Task<bool> AuthenticateAsync(string username, string password)
        {
            return await _caseServiceProxy.AuthenticateAsync(username, password);
        }

        private void UpdateServerStatusBasedOnJalnoDex(bool? connected)
        {
            _isJalnoDexConnected = connected;
            UpdateServerStatus();
        }

        private void UpdateServerStatusBasedOnSignalR(bool? connected)
        {
            _isSignalrConnected = connected;
            UpdateServerStatus();
        }

        /// <summary>
        /// Example: true and true gives Connected. true and null gives Connecting. true and false
        /// gives Error. Any null gives Connecting, even when the other flag is false.
        /// </summary>
        private void UpdateServerStatus()
        {
            if (_isJalnoDexConnected == true && _isSignalrConnected == true)
                _caseListControl.UpdateServerStatus(ServerStatus.Connected);
            else if (_isJalnoDexConnected == null || _isSignalrConnected == null)
                _caseListControl.UpdateServerStatus(ServerStatus.Connecting);
            else
                _caseListControl.UpdateServerStatus(ServerStatus.Error);
        }

        private void SignalrConnected()
        {
            UpdateServerStatusBasedOnSignalR(true);
        }

        /// <summary>
        /// The timer is created once, with a 10-second interval, and then restarted on every
        /// disconnect.
        /// </summary>
        private void SignalrDisconnected()
        {
            UpdateServerStatusBasedOnSignalR(false);

            if (_signalrReconnectionTimer == null)
            {
                _signalrReconnectionTimer = new DispatcherTimer();
                _signalrReconnectionTimer.Interval = TimeSpan.FromSeconds(10);
                _signalrReconnectionTimer.Tick += OnSignalrReconnectionTimerTick;
            }

            _signalrReconnectionTimer.Start();
        }

        /// <summary>
        /// Runs on the dispatcher thread. It stops the timer so one tick makes one attempt, and
        /// restarts it only on failure, which gives a retry every 10 seconds until a connect
        /// succeeds.
        /// </summary>
        private async void OnSignalrReconnectionTimerTick(object sender, System.EventArgs args)
        {
            UpdateServerStatusBasedOnSignalR(null);
            _signalrReconnectionTimer.Stop();

            try
            {
                await _notificationService.ConnectToSignalrAsync(GetWorkflowServerAddress(), SignedInDevice.Id);
            }
            catch (Exception)
            {
                UpdateServerStatusBasedOnSignalR(false);
                _signalrReconnectionTimer.Start();
            }
        }

        /// <summary>
        /// Treats a push as a change to one case. A push that arrives while a download is running
        /// is dropped.
        /// </summary>
        private async void OnReceivedPushNotificationAsync(WindowsNotification notification)
        {
            if (notification == null) return;

            var caseInfo = new CaseInfo
            {
                CaseId = notification.CaseId,
                TemplateGuid = notification.TemplateGuid,
                TemplateRevision = notification.TemplateRevision,
                EventCount = int.MaxValue
            };

            if (_isDownloadingCases) return;
            _isDownloadingCases = true;
            try
            {
                await DownloadCaseOrEventsAsync(caseInfo);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error downloading case from push notification!");
            }
            finally
            {
                _isDownloadingCases = false;
            }
        }

        public Case GetCaseWithoutEvents(int caseId, bool usingServerId = false)
        {
            return _repository.GetCaseWithoutEvents(caseId, usingServerId);
        }

        public Case GetCaseWithEvents(int caseId)
        {
            return _repository.GetCaseWithEvents(caseId);
        }

        #region Download

        /// <summary>
        /// Public entry for a full sync. It returns at once if a download is already running.
        /// </summary>
        public async Task DownloadCasesOrEventsAsync()
        {
            if (_isDownloadingCases) return;
            _isDownloadingCases = true;

            DateTime? startTime = null;
            // Example: a threshold of 30 asks only for cases since 30 days before now, in UTC. A
            // value of 0 or less passes null and sets no start time.
            if (Globals.Settings.Workflow.CaseDownloadThresholdInDays>0)
            {
                startTime = DateTime.UtcNow - TimeSpan.FromDays(Globals.Settings.Workflow.CaseDownloadThresholdInDays);
            }
            // _isDownloadingCases is reset even if this throws, so later downloads and pushes
            // are not blocked.
            try
            {
                await DownloadCasesOrEventsAsync(startTime);
            }
            finally
            {
                _isDownloadingCases = false;
            }
        }

        /// <summary>
        /// Cases are handled one after another. An exception from one case stops the rest of the
        /// loop.
        /// </summary>
        private async Task DownloadCasesOrEventsAsync(DateTime? startTime)
        {
            var caseInfos = await _caseServiceProxy.DownloadCaseInfosAsync(SignedInDevice.Id, true, startTime);
            foreach (CaseInfo caseInfo in caseInfos)
            {
                await DownloadCaseOrEventsAsync(caseInfo);
            }
        }

        /// <summary>
        /// Cases the user deleted locally are never downloaded again. Unknown cases are downloaded
        /// whole. Known cases fetch events only when the server count is higher. Example: 7 local
        /// and 7 on the server means nothing is fetched.
        /// </summary>
        private async Task DownloadCaseOrEventsAsync(CaseInfo caseInfo)
        {
            if (_repository.CaseWasDeletedLocally(caseInfo.CaseId)) return;

            if (!_repository.CaseExists(caseInfo.CaseId))
            {
                await DownloadCaseAsync(caseInfo);
            }
            else if (_repository.GetCaseEventCount(caseInfo.CaseId) < caseInfo.EventCount)
            {
                await DownloadCaseEventsAsync(caseInfo);
            }
        }

        /// <summary>
        /// Returns false without storing anything when the template can't be found or added (id 0)
        /// or when the case download returns null.
        /// </summary>
        private async Task<bool> DownloadCaseAsync(CaseInfo caseInfo)
        {
            int templateId = await EnsureTemplateExistsAsync(caseInfo.TemplateGuid, caseInfo.TemplateRevision);
            if (templateId == 0) return false;

            var theCase = await DownloadCaseAsync(caseInfo.CaseId, templateId);
            if (theCase == null) return false;

            _repository.Add(theCase);
            _caseListControl.AddOrUpdateCase(theCase, false);
            HandleNotificationEvents(theCase.Events, theCase.IsMuted);

            return true;
        }

        private async Task<Case> DownloadCaseAsync(int caseId, int templateId)
        {
            Service.Dtos.Case serviceCase = await _caseServiceProxy.DownloadCaseAsync(caseId);
            if (serviceCase == null) return null;

            // The creator device may be unknown locally, so the alias and facility fall back to
            // empty strings.
            var createdByDevice = _deviceManager.GetDeviceById(serviceCase.CreatedByDeviceId);

            Case theCase = _mapper.Map<Case>(serviceCase);
            theCase.TemplateId = templateId;
            theCase.CreatedByDisplayName = createdByDevice?.Alias ?? "";
            theCase.CreatedByFacilityName = createdByDevice?.Facility.Name ?? "";
            // Outbound when this signed-in device created the case, otherwise Inbound.
            theCase.Direction = serviceCase.CreatedByDeviceId == _deviceManager.SignedInDevice.Id ? CaseDirection.Outbound : CaseDirection.Inbound;
            theCase.LocalOwnerUsername = LoggedInUser.Username;
            // Seeded with the creation time, so the header update below can only move it forward
            // to the newest event time.
            theCase.LastUpdatedTime = theCase.CreatedTime;
            theCase.IsUploaded = true;
            // Downloaded data already exists on the server, so it is marked uploaded and isn't
            // sent back.
            theCase.Events.ForEach(e => e.IsUploaded = true);

            DownloadAttachments(theCase.Events);
            UpdateCaseHeaderPropertiesBasedOnEvents(theCase, theCase.Events);
            // A newly downloaded case always starts as unopened.
            theCase.HasUnopenedEvents = true;
            return theCase;
        }

        public void SetHasUnopenedEvents(int caseId, bool hasUnopenedEvents)
        {
            _repository.SetHasUnopenedEvents(caseId, hasUnopenedEvents);
        }

        /// <summary>
        /// The case is loaded and deleted with one context. Attachment paths are read before
        /// deletion, and the files are removed only when the database delete succeeds.
        /// </summary>
        public bool DeleteCase(int caseId)
        {
            using (var dbContext = new CaseDbContext())
            {
                var theCase = _repository.GetCaseWithEvents(dbContext, caseId);
                var attachments = theCase.GetAttachmentUploadedEvents().Select(attachmentEvent => new Attachment(attachmentEvent.LocalPath)).ToList();

                if (_repository.DeleteCase(dbContext, theCase))
                {
                    attachments.ForEach(a => _attachmentManager.DeleteAttachment(a));
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Upload

        /// <summary>
        /// A null response counts as failure too, because null != 0. On failure the case is still
        /// shown in the list with IsUploaded left as it was.
        /// </summary>
        public async Task<bool> UploadCaseAsync(Case @case)
        {
            Service.Dtos.Case serviceCase = _mapper.Map<Service.Dtos.Case>(@case);
            UploadCaseResponse results = await _caseServiceProxy.UploadCaseAsync(serviceCase);
            if (results?.Error?.Code != 0)
            {
                _caseListControl.AddOrUpdateCase(@case, false);
                _logger.Error(string.Format("Error uploading case (client Id: {0}). {1}", @case.ClientId, results?.Error));
                return false;
            }

            @case.IsUploaded = true;
            // Server id and sequence number are copied onto the local entity before the events are
            // processed, so those events get the server case id.
            @case.ServerId = results.ServerCaseId;
            @case.SequenceNumber = results.SequenceNumber;
            _caseListControl.AddOrUpdateCase(@case, false);
            HandleUploadedEvents(@case, @case.Events, results.EventResults);
            return true;
        }

        /// <summary>
        /// Only events the response marked as uploaded go on to attachment upload and the header
        /// update.
        /// </summary>
        private void HandleUploadedEvents(Case zCase, List<CaseEvent> events, List<UploadCaseEventResponse> eventResults)
        {
            UpdateEventsBasedOnUploadResponse(events, eventResults, zCase.ServerId);
            var uploadedEvents = events.Where(e => e.IsUploaded).ToList();

            HandleUploadAttachmentEvents(uploadedEvents);
            UpdateCaseHeaderPropertiesBasedOnEvents(zCase, uploadedEvents);
        }

        /// <summary>
        /// Results are matched to events by client id. Results with no matching event are skipped,
        /// and events with no result keep their current IsUploaded. A failed result clears the
        /// flag.
        /// </summary>
        private void UpdateEventsBasedOnUploadResponse(List<CaseEvent> events, List<UploadCaseEventResponse> eventResults, int? serverCaseId = null)
        {
            if (eventResults == null) return;

            foreach (var eventResult in eventResults)
            {
                var e = events.FirstOrDefault(evt => evt.ClientId == eventResult.ClientEventId);
                if (e != null)
                {
                    if (eventResult.Error.Code == 0)
                    {
                        e.IsUploaded = true;
                        e.ServerId = eventResult.ServerEventId;
                        e.AddedTime = eventResult.AddedTime;
                        if (serverCaseId != null)
                        {
                            e.ServerCaseId = serverCaseId.Value;
                        }
                    }
                    else
                    {
                        e.IsUploaded = false;
                    }
                }
            }
        }

        /// <summary>
        /// For each uploaded Attachment Add event, the server event id becomes the attachment's
        /// file id, and the local file is sent under that id.
        /// </summary>
        private void HandleUploadAttachmentEvents(List<CaseEvent> events)
        {
            foreach (CaseEvent e in events)
            {
                if (e.TypeId == EventTypeId.Attachment && e.SubTypeId == EventSubTypeId.Add)
                {
                    var attachmentEvent = (AttachmentEvent)e;
                    if (attachmentEvent.Attachment != null)
                    {
                        attachmentEvent.Attachment.FileId = attachmentEvent.ServerId;
                    }
                    UploadAttachment(attachmentEvent.LocalPath, attachmentEvent.ServerId);
                }
            }
        }

        /// <summary>
        /// Applied in list order. The last CaseStatus event sets the status, LastUpdatedTime
        /// becomes the latest CreatedTime, and Attachment Add or Remove adds or subtracts one.
        /// Example: Add, Add, Remove raises AttachmentCount by 1.
        /// </summary>
        private void UpdateCaseHeaderPropertiesBasedOnEvents(Case zCase, List<CaseEvent> eventsToHandle)
        {
            foreach (var eventForCase in eventsToHandle)
            {
                if (eventForCase.TypeId == EventTypeId.CaseStatus)
                {
                    zCase.StatusId = ((CaseStatusEvent) eventForCase).CaseStatusId;
                }

                if (eventForCase.CreatedTime > zCase.LastUpdatedTime)
                {
                    zCase.LastUpdatedTime = eventForCase.CreatedTime;
                }

                if (eventForCase.TypeId == EventTypeId.Attachment)
                {
                    if (eventForCase.SubTypeId == EventSubTypeId.Add)
                    {
                        zCase.AttachmentCount += 1;
                    }
                    else if (eventForCase.SubTypeId == EventSubTypeId.Remove)
                    {
                        zCase.AttachmentCount -= 1;
                    }
                }
            }
        }

        public void UpdateCaseHeader(Case caseWithoutEvents)
        {
            _caseListControl.UpdateCaseHeader(caseWithoutEvents);
        }

        /// <summary>
        /// An empty list counts as success without a server call. Otherwise it returns true only
        /// when every event ends up marked uploaded.
        /// </summary>
        public async Task<bool> UploadCaseEventsAsync(Case caseWithoutEvents, List<CaseEvent> events)
        {
            if (events.Count == 0) return true;

            List<ICEvent> serviceEvents = _mapper.Map<List<ICEvent>>(events);
            var eventResults = await _caseServiceProxy.UploadCaseEventsAsync(serviceEvents);
            HandleUploadedEvents(caseWithoutEvents, events, eventResults);

            return events.All(e => e.IsUploaded);
        }
        #endregion

        #region Event

        /// <summary>
        /// Asks only for events after the last server event id stored for the case. Example: last
        /// id 42 requests from 43.
        /// </summary>
        private async Task<bool> DownloadCaseEventsAsync(CaseInfo caseInfo)
        {
            int serverEventId = _repository.GetCaseLastServerEventId(caseInfo.CaseId);
            var serviceEvents = await _caseServiceProxy.DownloadEventsAsync(caseInfo.CaseId, serverEventId + 1);
            if (serviceEvents == null) return false;

            var events = _mapper.Map<List<CaseEvent>>(serviceEvents);
            var localCaseId = _repository.ServerToLocalCaseId(caseInfo.CaseId);

            using (var dbContext = new CaseDbContext())
            {
                foreach (CaseEvent e in events) // Set the caseId so that the child table is joined correctly
                {
                    e.CaseId = localCaseId;
                    e.IsUploaded = true;
                }

                // Events are added before the case header is loaded, all on one context. The
                // header changes below are then saved with the SaveChanges call on that same
                // context.
                if (_repository.Add(dbContext, events) == false) return false;

                var theCase = _repository.GetCaseWithoutEvents(dbContext, localCaseId, false);
                if (theCase == null) return false;

                DownloadAttachments(events);
                UpdateCaseHeaderPropertiesBasedOnEvents(theCase, events);
                if (_caseListControl.IsCaseWindowOpened(localCaseId) == false) // Only update this status if the case is closed. If opened, it will be updated when the case is closed.
                {
                    theCase.HasUnopenedEvents = true; 
                }
                _repository.SaveChanges(dbContext);

                // The UI and notifications are updated only after the save.
                _caseListControl.UpdateCase(theCase, events);
                HandleNotificationEvents(events, theCase.IsMuted);
            }

            return true;
        }

        #endregion

        #region Chat Event

        public void SetChatEventIsRead(int chatEventId, bool isRead)
        {
            _repository.SetChatEventIsRead(chatEventId, isRead);
        }

        #endregion

        #region Attachment

        /// <summary>
        /// Only Attachment Upload events are fetched. A file is moved into the attachment directory
        /// and its encrypted path stored on the event. When the download path is empty, LocalPath
        /// is left unchanged.
        /// </summary>
        private void DownloadAttachments(IEnumerable<CaseEvent> events)
        {
            // Cast throws if a matching event isn't an AttachmentEvent.
            var attachmentEvents = events?.Where(e => e.TypeId == EventTypeId.Attachment && e.SubTypeId == EventSubTypeId.Upload).Cast<AttachmentEvent>();
            if (attachmentEvents == null) return;

            foreach (AttachmentEvent attachmentEvent in attachmentEvents)
            {
                string downloadFilePath = _caseServiceProxy.DownloadAttachment(attachmentEvent.FileId, attachmentEvent.FileName);
                if (string.IsNullOrEmpty(downloadFilePath) == false)
                {
                    Attachment attachment = new Attachment(downloadFilePath);
                    _attachmentManager.MoveAttachmentToAttachmentDirectory(attachment, false);
                    attachmentEvent.LocalPath = attachment.EncryptedPath;
                }
            }
        }

        public bool UploadAttachment(string attachmentPath, int fileId)
        {
            return _caseServiceProxy.UploadAttachment(attachmentPath, fileId);
        }

        #endregion

        #region Notification

        /// <summary>
        /// Muted cases raise nothing. An audible alert is raised only for Notification Send events
        /// that have text and list this signed-in device as a destination.
        /// </summary>
        private void HandleNotificationEvents(IEnumerable<CaseEvent> events, bool isCaseMuted)
        {
            if (isCaseMuted) return;

            var notificationEvents = events?.Where(e => e.TypeId == EventTypeId.Notification && e.SubTypeId == EventSubTypeId.Send).Cast<NotificationEvent>();
            if (notificationEvents == null) return;

            foreach (NotificationEvent notificationEvent in notificationEvents)
            {
                if (string.IsNullOrEmpty(notificationEvent.Text)) continue;
                if (notificationEvent.Destinations.Any(nd => nd.DeviceId == SignedInDevice.Id) == false) continue;

                _caseListControl.OnReceivedAudibleNotification(notificationEvent);
            }
        }

        #endregion

        #region Template

        public Template GetTemplate(int templateId)
        {
            return _repository.GetTemplate(templateId);
        }

        /// <summary>
        /// Returns the local template id, downloading and storing the template when it is missing.
        /// A result of 0 means it couldn't be found or added, and callers treat 0 as failure.
        /// </summary>
        private async Task<int> EnsureTemplateExistsAsync(string guid, int revision)
        {
            int templateId = _repository.GetTemplateId(guid, revision);
            if (templateId > 0) return templateId;

            Service.Dtos.Template serviceTemplate = await _caseServiceProxy.DownloadTemplateAsync(guid, revision);
            if (serviceTemplate == null) return 0;

            Template dbTemplate = _mapper.Map<Template>(serviceTemplate);
            return _repository.Add(dbTemplate) ? dbTemplate.Id : 0;
        }

        private async Task<List<Template>> DownloadLatestTemplatesAsync()
        {
            List<Template> loadedTemplateEntities = new List<Template>();

            var templateInfos = await _caseServiceProxy.GetTemplateInfosAsync();

            // Keeps only the template GUIDs set in the settings and picks the highest revision of
            // each. Example: revisions 1, 3 and 2 of one GUID give 3.
            var latestTemplateInfos = templateInfos?.Where(t => Globals.Settings.Workflow.TemplateGuids.Contains(t.Guid)).GroupBy(t => t.Guid).Select(g => g.OrderByDescending(gt => gt.Revision).First());

            // A null template list from the server gives an empty menu.
            if (latestTemplateInfos == null) return loadedTemplateEntities;

            foreach (var templateInfo in latestTemplateInfos)
            {
                // A stored copy is used without downloading. Otherwise the template is downloaded
                // and added, and skipped if the download returns null.
                var template = _repository.GetTemplate(templateInfo.Guid, templateInfo.Revision);
                if (template != null)
                {
                    loadedTemplateEntities.Add(template);
                    continue;
                }

                var serviceTemplate = await _caseServiceProxy.DownloadTemplateAsync(templateInfo.Guid, templateInfo.Revision);
                if (serviceTemplate != null)
                {
                    var dbTemplate = _mapper.Map<Template>(serviceTemplate);
                    _repository.Add(dbTemplate);
                    loadedTemplateEntities.Add(dbTemplate);
                }
            }

            return loadedTemplateEntities;
        }
        #endregion

        #region Mute

        /// <summary>
        /// Sends one status, then applies each status the server returns. A null response or a
        /// non-zero error code returns false and changes nothing locally.
        /// </summary>
        public async Task<bool> UploadCaseMuteStatusesAsync(int deviceId, int caseId, bool isMuted)
        {
            var statuses = new List<CaseMuteStatusRequest>() { new CaseMuteStatusRequest() { DeviceId = deviceId, CaseId = caseId, IsMuted = isMuted } };
            CaseMuteStatusResponse results = await _caseServiceProxy.UploadCaseMuteStatusesAsync(statuses);
            if (results?.Error?.Code != 0)
            {
                _logger.Error(string.Format("Error uploading case mute status. {0}", results?.Error));
                return false;
            }

            using (var context = new CaseDbContext())
            {
                foreach (var s in results.MuteStatuses)
                {
                    var localCaseId = _repository.ServerToLocalCaseId(s.CaseId);
                    var caseEntity = _repository.GetCaseWithoutEvents(context, localCaseId, false);
                    // A returned case with no local match stops the method with false, and any
                    // statuses after it in the list are not applied.
                    if (caseEntity == null) return false;

                    caseEntity.IsMuted = s.IsMuted;
                    if (_repository.SaveChanges(context))
                    {
                        _caseListControl.UpdateCase(caseEntity, caseEntity.IsMuted);
                    }
                }
            }

            return true;
        }

        #endregion

        public async Task<List<DeviceStatus>> GetDeviceStatuses(List<int> deviceIds)
        {
            return await _caseServiceProxy.DownloadDeviceStatusesAsync(deviceIds);
        }
    }
}
