/*
 * Queues case events, saves them to a local database and uploads them with their case, driven by
 * an UploadState held in a CaseSendItem. The constructor picks the starting state from the case:
 * already on the server, waiting for a CaseStatus Open event, or stopped after three failed case
 * uploads. It also re-queues every event not yet uploaded. AddEventAsync stamps ids and
 * authorship, applies the event to the template control, and then, under a static semaphore,
 * queues it and starts a one-second batch timer. The timer's tick runs ProcessBatch and
 * ProcessUploadQue, which step through the states. A sixty-second timer or RetryUpload resumes
 * failed uploads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telranor.eNet.Workflow.Database;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Telranor.eNet.Authorization;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Entities;
using NLog;

namespace Telranor.eNet.Workflow.Controls
{
    public class EventService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so the queue work of every EventService in the process passes through this one
        /// gate, one caller at a time.
        /// </summary>
        private static readonly SemaphoreSlim _gate = new SemaphoreSlim(1, 1);
        
        private const int RETRY_UPLOAD_INTERVAL_IN_SECONDS = 60;
        private readonly CaseService _caseService;
        private DispatcherTimer _retryUploadTimer;

        // local database
        private readonly CaseDbContext _context;
        private readonly Case _case;
        private readonly CaseSendItem _caseSendItem;
        private readonly AuthService _authService;
        private readonly CaseRepo _caseRepo;
        private DispatcherTimer _batchTimer;       
        private const int BATCH_TIMER_INTERVAL_IN_SECONDS = 1;

        public EventService(CaseService caseService, Case @case, AuthService authService, CaseRepo caseRepo)
        {
            _caseService = caseService;
            _case = @case;
            _caseSendItem = new CaseSendItem(_case);
            _authService = authService;
            _caseRepo = caseRepo;

            // Each service owns its own context, and every repo call below runs against it.
            _context = new CaseDbContext();

            // ensure the entities that are attached to the main dbContext are not re-added
            _context.EnsureEntityIsAttached(_case);

            // The checks run in order, so a case with a server id never reaches the later checks.
            // The three-attempt check is reached only when an Open event already exists.
            if (_case.ServerId > 0)
            {
                // the case has already been uploaded
                _caseSendItem.State = UploadState.WaitingForEvents;
            }
            else if (!_case.Events.Any(e => e.TypeId == EventTypeId.CaseStatus && e.SubTypeId == EventSubTypeId.Open))
            {
                // we can not upload events until the case has been assigned a server id
                // we do not have a CaseStatus Open event so fire one before we upload this event            
                _caseSendItem.State = UploadState.WaitingForCaseStatusOpenEvent;
            }
            else if (!_case.IsUploaded && _case.UploadAttemptCount >= 3)
            {
                // Only this error branch loads the case's Template reference explicitly.
                _context.Entry(_case).Reference(c => c.Template).Load();

                // It's likely that there is something wrong in the case so dont keep trying over and over
                // But, we'll add these events to the que incase a retry option is provided

                _caseSendItem.State = UploadState.ErrorUploadingCase;
            }

            // Local events are re-queued as well; GetEventsToUpload filters them out later.
            if (_case.HasUnuploadedEvents)
            {
                _caseSendItem.CaseEventQue.AddRange(_case.Events.Where(e => !e.IsUploaded));
            }
        }

        public async Task<bool> AddEventAsync(CaseEvent caseEvent)
        {
            return await AddEventAsync(caseEvent, null);
        }

        /// <summary>
        /// Returns false for a null event, or when stamping, applying or evaluating throws.
        /// Otherwise it returns the gated result, which is true once the event is queued, before
        /// any saving or upload happens.
        /// </summary>
        public async Task<bool> AddEventAsync(CaseEvent caseEvent, TemplateControl templateControl)
        {
            if (caseEvent == null)
            {
                return false;
            }
            try
            {
                PopulateBaseProperties(caseEvent);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error applying case event!");
                return false;
            }

            try
            {
                // events created in controls have already been applied
                // but events that are created and added from outside controls (i.e. via page events, actions, etc.)
                // may not yet be applied, so let's do that
                if (!caseEvent.IsAlreadyApplied && templateControl != null && templateControl.CaseWindow != null)
                {
                    caseEvent.ApplyTo(templateControl);
                }

                if (templateControl != null)
                {
                    caseEvent.EvaluateExpression(templateControl);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error applying case event!");
                return false;
            }

            return await ProcessUploadQueGated(caseEvent);
        }

        /// <summary>
        /// The timer is created once and reused. Events added before it ticks are handled together
        /// in one batch.
        /// </summary>
        private void StartBatchTimer()
        {
            if (_batchTimer == null)
            {
                _batchTimer = new DispatcherTimer();
                _batchTimer.Interval = TimeSpan.FromSeconds(BATCH_TIMER_INTERVAL_IN_SECONDS);
                _batchTimer.Tick += BatchTimerOnTick;
            }

            _batchTimer.Start();
        }

        private async void BatchTimerOnTick(object sender, EventArgs e)
        {
            // Stopped first, so each Start yields a single tick.
            _batchTimer.Stop();

            await ProcessUploadQueGated();
        }
        /// <summary>
        /// With an event, it only queues the event and schedules the batch. Without one, it
        /// processes the batch. Any exception is logged and turns into false, and the gate is
        /// released in every case.
        /// </summary>
        private async Task<bool> ProcessUploadQueGated(CaseEvent eventToAdd = null)
        {
            try
            {
                await _gate.WaitAsync();

                if (eventToAdd != null)
                {
                    _caseSendItem.CaseEventQue.Add(eventToAdd);
                    StartBatchTimer();
                }
                else 
                {
                    await ProcessBatch();
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error adding event!");
                return false;
            }
            finally
            {
                _gate.Release();
            }
        }

        private async Task ProcessCaseBatch()
        {
            // A case whose SequenceNumber is 0 is forced into UploadCase, overriding whatever
            // state it had.
            if (_caseSendItem.Case.SequenceNumber == 0)
            {
                _caseSendItem.State = UploadState.UploadCase;
            }

            if (_caseSendItem.State != UploadState.WaitingForEvents)
            {
                await ProcessUploadQue();
            }
        }

        private async Task ProcessBatch()
        {
            // Until an Open event is queued, everything stays in the queue. Once it arrives, every
            // queued event is added to the case, for example a field event queued earlier along
            // with the Open event, and the case is then saved to the database.
            if (_caseSendItem.State == UploadState.WaitingForCaseStatusOpenEvent)
            {
                if (_caseSendItem.CaseEventQue.Any(e => e.TypeId == EventTypeId.CaseStatus && e.SubTypeId == EventSubTypeId.Open))
                {
                    _caseSendItem.CaseEventQue.ForEach(_caseSendItem.Case.Events.Add);
                    _caseSendItem.State = UploadState.AddCaseToDatabase;
                };
            }

            if (_caseSendItem.State != UploadState.WaitingForCaseStatusOpenEvent)
            {
                await ProcessUploadQue();
            }
        }

        /// <summary>
        /// The states are checked in a fixed order within one call, so each success falls through
        /// to the next step. The case path runs AddCaseToDatabase, UploadCase,
        /// SaveServerValuesToDatabase, then WaitingForEvents. The event path runs
        /// AddEventsToDatabase, UploadEvents, then SaveServerValuesToDatabase. Error states only
        /// log, and nothing moves until a retry changes the state.
        /// </summary>
        private async Task ProcessUploadQue()
        {
            if (_caseSendItem.State == UploadState.AddCaseToDatabase)
            {
                _logger.Info("Adding case to be uploaded to repo (ClientId = " + _caseSendItem.Case.ClientId + ")");

                if (CaseRepo.AddCase(_context, _caseSendItem.Case))
                {
                    _caseSendItem.State = UploadState.UploadCase;
                }
                else
                {
                    _caseSendItem.State = UploadState.ErrorAddingCaseToDatabase;
                }
            }

            if (_caseSendItem.State == UploadState.ErrorAddingCaseToDatabase)
            {
                _logger.Error("Error adding case to database!");
            }

            if (_caseSendItem.State == UploadState.UploadCase)
            {
                // The counts rise before the call. On failure they are saved right away, so the
                // constructor's limit of three sees them the next time the case loads.
                _caseSendItem.Case.UploadAttemptCount++;
                _caseSendItem.Case.Events.ForEach(e => e.UploadAttemptCount++);

                if (await _caseService.UploadCaseAsync(_caseSendItem.Case, _context))
                {
                    _caseSendItem.State = UploadState.SaveServerValuesToDatabase;
                }
                else
                {
                    CaseRepo.SaveChanges(_context);
                    _caseSendItem.State = UploadState.ErrorUploadingCase;
                }
            }

            if (_caseSendItem.State == UploadState.ErrorUploadingCase)
            {
                _logger.Error("Error uploading case!");
            }

            if (_caseSendItem.State == UploadState.AddEventsToDatabase)
            {
                // ToList fixes the set before the ids are refreshed. Refreshing them again picks
                // up a ServerId that the case received after the events were queued.
                var events = GetEventsToSaveToDatabase().ToList();
                events.ForEach(PopulateLocalAndServerCaseIds);

                // An empty list counts as success.
                if (events.Count == 0 || CaseRepo.AddEventEntities(_context, events))
                {
                    _caseSendItem.State = UploadState.UploadEvents;
                }
                else
                {
                    _caseSendItem.State = UploadState.ErrorAddingEventsToDatabase;
                }
            }

            if (_caseSendItem.State == UploadState.ErrorAddingEventsToDatabase)
            {
                _logger.Error("Error adding events to database!");
            }

            if (_caseSendItem.State == UploadState.RetryUploadingEvents)
            {
                // Resetting the counts to 0 lets events that already used up their three attempts
                // pass GetEventsToUpload again.
                _caseSendItem.CaseEventQue.ForEach(e => e.UploadAttemptCount = 0);
                _caseSendItem.State = UploadState.UploadEvents;
            }

            if (_caseSendItem.State == UploadState.UploadEvents)
            {
                var events = GetEventsToUpload().ToList();
                events.ForEach(e => e.UploadAttemptCount++);

                // The case is reloaded without its events by its local Id; if it is gone, the
                // events cannot be sent.
                var @case = _caseRepo.GetCaseWithoutEvents(_context, caseId: _caseSendItem.Case.Id);
                if (@case == null)
                {
                    _caseSendItem.State = UploadState.ErrorUploadingEventsDueToMissingCaseInDatabase;
                }
                else
                {
                    // The state moves on whatever the upload returns. Which events count as sent
                    // is read from each event's IsUploaded flag in the next step.
                    await _caseService.UploadCaseEventsAsync(@case, events);
                    _caseSendItem.State = UploadState.SaveServerValuesToDatabase;
                }
            }

            if (_caseSendItem.State == UploadState.ErrorUploadingEventsDueToMissingCaseInDatabase)
            {
                _logger.Error("Error uploading events due to missing case in database!");
            }

            if (_caseSendItem.State == UploadState.SaveServerValuesToDatabase)
            {
                // Uploaded events leave the queue. The case flag then records whether any queued
                // event is still not uploaded.
                _caseSendItem.CaseEventQue.RemoveAll(e => e.IsUploaded);
                // Local events are not counted, so a queue holding only local events leaves the
                // flag false.
                _caseSendItem.Case.HasUnuploadedEvents = _caseSendItem.CaseEventQue.Any(e => !e.IsUploaded && !e.IsLocalEvent);

                if (CaseRepo.SaveChanges(_context))
                {
                    _caseSendItem.State = UploadState.WaitingForEvents;
                }
                else
                {
                    _caseSendItem.State = UploadState.ErrorSavingServerValuesToDatabase;
                }
            }

            if (_caseSendItem.State == UploadState.ErrorSavingServerValuesToDatabase)
            {
                _logger.Error("Error saving server values to database!");
            }

            // Events added while this ran restart the chain through a recursive call. Otherwise,
            // uploadable events wait for the sixty-second timer. For example, an event that failed
            // once has a count of 1, below 3, and is retried; after its third failure it drops out
            // and nothing more is scheduled until RetryUpload.
            if (_caseSendItem.State == UploadState.WaitingForEvents)
            {
                if (GetEventsToSaveToDatabase().Any())
                {
                    _caseSendItem.State = UploadState.AddEventsToDatabase;
                    await ProcessUploadQue();
                }
                else if (GetEventsToUpload().Any())
                {
                    _caseSendItem.State = UploadState.WaitingToRetryUploadingEvents;
                    StartRetryUploadTimer();
                }
            }
        }

        private IEnumerable<CaseEvent> GetEventsToSaveToDatabase()
        {
            // Lazy query, so every enumeration reflects the queue as it is at that moment.
            return _caseSendItem.CaseEventQue.Where(e => !e.IsSavedToDatabase);
        }

        private IEnumerable<CaseEvent> GetEventsToUpload()
        {
            // An event is sent only when it is not local, is already saved, is not yet uploaded
            // and has fewer than three attempts.
            return _caseSendItem.CaseEventQue.Where(
                    e => !e.IsLocalEvent
                    && e.IsSavedToDatabase
                    && !e.IsUploaded 
                    && e.UploadAttemptCount < 3);
        }

        public async Task RunCaseEvent()
        {
            await ProcessCaseBatch();
        }

        #region retry upload que

        private void StartRetryUploadTimer()
        {
            if (_retryUploadTimer == null)
            {
                _retryUploadTimer = new DispatcherTimer();
                _retryUploadTimer.Interval = TimeSpan.FromSeconds(RETRY_UPLOAD_INTERVAL_IN_SECONDS);
                _retryUploadTimer.Tick += RetryUploadTimerOnTick;
            }

            _retryUploadTimer.Start();
        }

        /// <summary>
        /// Turns a waiting state into its upload state, then processes through the gate; any other
        /// state is processed as it is.
        /// </summary>
        private async void RetryUploadTimerOnTick(object sender, EventArgs e)
        {
            _retryUploadTimer.Stop();

            if (_caseSendItem.State == UploadState.WaitingToRetryUploadingCase)
            {
                _caseSendItem.State = UploadState.UploadCase;
            }
            else if (_caseSendItem.State == UploadState.WaitingToRetryUploadingEvents)
            {
                _caseSendItem.State = UploadState.UploadEvents;
            }

            await ProcessUploadQueGated();
        }

        /// <summary>
        /// Acts only after a failed case upload or while waiting for events; in every other state
        /// it does nothing. Callers cannot await it.
        /// </summary>
        public async void RetryUpload()
        {
            if (_caseSendItem.State == UploadState.ErrorUploadingCase)
            {
                _caseSendItem.State = UploadState.UploadCase;
                await ProcessUploadQueGated();
            }
            else if (_caseSendItem.State == UploadState.WaitingForEvents)
            {
                _caseSendItem.State = UploadState.RetryUploadingEvents;
                await ProcessUploadQueGated();
            }
        }

        #endregion

        /// <summary>
        /// Removes every queued event with that ClientId. Failures are logged, not thrown.
        /// </summary>
        public async Task RemoveEventByClientIdAsync(string clientId)
        {
            try
            {
                await _gate.WaitAsync();
                _caseSendItem.CaseEventQue.RemoveAll(c => c.ClientId == clientId);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error removing event!");
            }
            finally
            {
                _gate.Release();
            }
        }

        private void PopulateBaseProperties(CaseEvent caseEvent)
        {
            if (caseEvent == null)
            {
                return;
            }

            // Format "B" gives a braced GUID, upper-cased here, such as {0A1B2C3D-...}.
            caseEvent.ClientId = Guid.NewGuid().ToString("B").ToUpper();
            PopulateLocalAndServerCaseIds(caseEvent);

            caseEvent.CreatedBy = _authService.LoggedInStandardOrParentAccount.User.Username;
            // Both child fields stay null when no child account is logged in.
            caseEvent.CreatedByChild = _authService.ChildAccount.IsLoggedIn ? _authService.ChildAccount.User.Username : null;
            
            caseEvent.CreatedByDeviceId = _authService.LoggedInStandardOrParentAccount.Device.Id;
            caseEvent.CreatedByChildDeviceId = _authService.ChildAccount.IsLoggedIn ? (int?)_authService.ChildAccount.Device.Id : null;
            
            caseEvent.CreatedTime = DateTime.UtcNow;
        }

        private void PopulateLocalAndServerCaseIds(CaseEvent caseEvent)
        {
            caseEvent.CaseId = _case.Id;
            // For a case not yet on the server this copies the current ServerId. The ids are
            // refreshed again before the events are saved.
            caseEvent.ServerCaseId = _case.ServerId;
        }
    }
}
