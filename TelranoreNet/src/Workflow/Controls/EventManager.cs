/*
 * Queues case events raised on a template control, applies them, and moves them to the local
 * database and the server through a state machine held in _state. AddEventAsync queues an event
 * and starts a one-second batch timer. When the timer ticks, ProcessBatch and ProcessUploadQue run
 * under a semaphore and walk the states in a fixed order: the case itself is added and uploaded
 * once its open-status event exists, and later events are then saved and uploaded. Failed uploads
 * are retried on a three-second timer until an attempt limit, after which RetryUpload restarts
 * them. The queue, the case entity and one CaseDbContext are shared by all these steps.
 */
using Telranor.eNet.Workflow.Database;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Telranor.eNet.Workflow.Controls
{
    public class EventManager
    {
        /// <summary>
        /// Used both as the retry timer interval in seconds and as the upload attempt limit for the
        /// case and for each event.
        /// </summary>
        private const int RETRY_UPLOAD_INTERVAL_IN_SECONDS = 3;

        private readonly TemplateControl _templateControl;
        private readonly CaseManager _caseManager;
        private readonly Case _case;
        /// <summary>
        /// Holds events added since load plus the not yet uploaded events loaded by the
        /// constructor; entries leave only when uploaded or removed by client id.
        /// </summary>
        private readonly List<CaseEvent> _caseEventQue = new List<CaseEvent>();

        /// <summary>
        /// Current step of the upload state machine; ProcessBatch, ProcessUploadQue, the retry
        /// timer and RetryUpload read and advance it.
        /// </summary>
        UploadState _state;
        DispatcherTimer _retryUploadTimer;

        /// <summary>
        /// One context for the lifetime of this manager; every repository call here passes it, so
        /// the case and its events stay tracked across batches.
        /// </summary>
        CaseDbContext _context;

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public EventManager(TemplateControl templateControl, CaseManager caseManager, Case @case)
        {
            _templateControl = templateControl;
            _caseManager = caseManager;
            _case = @case;

            _context = new CaseDbContext();
            _context.EnsureEntityIsAttached(_case);

            // Picks the starting state from what is already stored; when no branch matches, _state
            // keeps the enum's default value.
            if (_case.ServerId > 0)
            {
                // case has already been uploaded
                _state = UploadState.WaitingForEvents;
            }
            else if (!@case.Events.Any(e => e.TypeId == EventTypeId.CaseStatus && e.SubTypeId == EventSubTypeId.Open))
            {
                // case still has not been uploaded and the open event is missing
                // so add it to the que so we can send it
                _state = UploadState.WaitingForCaseStatusOpenEvent; // waiting for open event...
            }
            else if (!@case.IsUploaded && @case.UploadAttemptCount >= RETRY_UPLOAD_INTERVAL_IN_SECONDS)
            {
                // Could not upload case - this happens only after X attempts
                _context.Entry(_case).Reference(c => c.Template).Load();
                _state = UploadState.ErrorUploadingCase; // waiting for user to press retry...
            }

            // Reloads unsent events into the queue, but the constructor starts no timer, so
            // nothing is processed until a later batch or retry runs.
            if (_case.HasUnuploadedEvents)
            {
                _caseEventQue.AddRange(_case.Events.Where(e => !e.IsUploaded)); // load CaseEvents queue with unuploaded CaseEvents
            }
        }

        /// <summary>
        /// Returns false for a null event or when queuing throws; otherwise it returns true as soon
        /// as the event is queued, before any save or upload.
        /// </summary>
        public async Task<bool> AddEventAsync(CaseEvent caseEvent)
        {
            if (caseEvent == null)
            {
                return false;
            }

            PopulateBaseProperties(caseEvent);

            // Events flagged as already applied skip ApplyTo, so this method never applies them to
            // the template control.
            if (!caseEvent.IsAlreadyApplied)
            {
                caseEvent.ApplyTo(_templateControl);
            }

            return await ProcessUploadQueGated(caseEvent);
        }

        DispatcherTimer _batchTimer;
        private const int BATCH_TIMER_INTERVAL_IN_SECONDS = 1;

        /// <summary>
        /// Creates the timer once and reuses it; events added while it waits share the next tick,
        /// which stops the timer and processes the whole queue as one batch.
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

        /// <summary>
        /// async void because it is a timer event handler; exceptions from the batch are caught and
        /// logged in ProcessUploadQueGated.
        /// </summary>
        private async void BatchTimerOnTick(object sender, EventArgs e)
        {
            _batchTimer.Stop();

            await ProcessUploadQueGated();
        }

        /// <summary>
        /// Static, so one gate is shared by every EventManager instance; it serializes queue edits
        /// and batch processing so at most one runs at a time.
        /// </summary>
        private static readonly SemaphoreSlim _gate = new SemaphoreSlim(1, 1);
        /// <summary>
        /// With an event it only queues it and starts the batch timer; with null it runs a batch.
        /// It returns false only when an exception was caught and logged.
        /// </summary>
        private async Task<bool> ProcessUploadQueGated(CaseEvent eventToAdd = null)
        {
            try
            {
                await _gate.WaitAsync();

                if (eventToAdd != null)
                {
                    _caseEventQue.Add(eventToAdd);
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

        /// <summary>
        /// Until the case has an open-status event, events only accumulate in the queue; once one
        /// is queued, every queued event is attached to the case so the case is stored together
        /// with them.
        /// </summary>
        private async Task ProcessBatch()
        {
            // if we are waiting for open event then see if one is there
            if (_state == UploadState.WaitingForCaseStatusOpenEvent && _caseEventQue.Any(e => e.TypeId == EventTypeId.CaseStatus && e.SubTypeId == EventSubTypeId.Open))
            {
                _caseEventQue.ForEach(_case.Events.Add);
                _state = UploadState.AddCaseToDatabase; // open event found, go ahead and proceed...
            }

            if (_state != UploadState.WaitingForCaseStatusOpenEvent)
            {
                await ProcessUploadQue();
            }
        }

        /// <summary>
        /// Each if-block handles one state and may set the next, so one call can fall through
        /// several steps in this fixed order, while blocks above the current state are skipped in
        /// that call. Error states are only logged and left as they are.
        /// </summary>
        private async Task ProcessUploadQue()
        {
            // if add case to database...
            if (_state == UploadState.AddCaseToDatabase)
            {
                if (_caseManager.Repository.Add(_context, _case))
                {
                    _state = UploadState.UploadCase;
                }
                else
                {
                    _state = UploadState.ErrorAddingCaseToDatabase;
                }
            }

            if (_state == UploadState.ErrorAddingCaseToDatabase)
            {
                _logger.Error("Error adding case to database!");
            }

            // if upload case...
            if (_state == UploadState.UploadCase)
            {
                // Counts attempts on the case and its events. With the limit of 3, failures at
                // counts 1 and 2 start the retry timer, and the failure at count 3 ends in
                // ErrorUploadingCase.
                _case.UploadAttemptCount++;
                _case.Events.ForEach(e => e.UploadAttemptCount++);

                if (await _caseManager.UploadCaseAsync(_case))
                {
                    _state = UploadState.SaveServerValuesToDatabase;
                }
                else
                {
                    // try X number of times...
                    if (_case.UploadAttemptCount >= RETRY_UPLOAD_INTERVAL_IN_SECONDS)
                    {
                        // Persists the counts so that on the next load the constructor sees the
                        // limit reached and starts in ErrorUploadingCase.
                        _caseManager.Repository.SaveChanges(_context); // save upload attempts count in db
                        _state = UploadState.ErrorUploadingCase; // stop until user presses retry...
                    }
                    else
                    {
                        _state = UploadState.WaitingToRetryUploadingCase;
                        StartRetryUploadTimer();
                    }
                }
            }

            if (_state == UploadState.ErrorUploadingCase)
            {
                _logger.Error("Error uploading case!");
            }

            // if add new events to database
            if (_state == UploadState.AddEventsToDatabase)
            {
#pragma warning disable CS0618 // Type or member is obsolete
                // ToList snapshots the pending events, because GetEventsToSaveToDatabase is a lazy
                // query over the queue.
                var eventsToSaveToDatabase = GetEventsToSaveToDatabase().ToList();
                // Refreshes the case ids at save time, so events queued before the case received
                // its ServerId carry the current value.
                eventsToSaveToDatabase.ForEach(PopulateLocalAndServerCaseIds);

                // An empty list counts as success, so the flow still reaches UploadEvents.
                if (eventsToSaveToDatabase.Count == 0 || _caseManager.Repository.Add(_context, eventsToSaveToDatabase))
                {
                    _state = UploadState.UploadEvents;
                }
                else
                {
                    _state = UploadState.ErrorAddingEventsToDatabase;
                }
#pragma warning restore CS0618 // Type or member is obsolete
            }

            if (_state == UploadState.ErrorAddingEventsToDatabase)
            {
                _logger.Error("Error adding events to database!");
            }

            if (_state == UploadState.RetryUploadingEvents)
            {
                // when we are using test dlls on the tablets, it always returns http status code of ServiceUnavailable
                // and the tablet does not apply events.
                // So to work around that lets clear any sync attempt count and do a fresh start
                _caseEventQue.ForEach(e => e.UploadAttemptCount = 0);
                _state = UploadState.UploadEvents;
            }

            // upload case events one by one
            if (_state == UploadState.UploadEvents)
            {
                // Takes only saved, unuploaded events below the attempt limit, and counts one more
                // attempt on each before the call.
                var eventsToUpload = GetEventsToUpload().ToList();

                // increment upload attempt for each event being processed
                eventsToUpload.ForEach(e => e.UploadAttemptCount++);

                // Reloads the case without its events for the upload call; a null result leads to
                // an error state instead of an upload.
                var caseToUsePotentiallyWithTemplate = _caseManager.Repository.GetCaseWithoutEvents(_context, _case.Id, false);
                if (caseToUsePotentiallyWithTemplate == null)
                {
                    _state = UploadState.ErrorUploadingEventsDueToMissingCaseInDatabase; // case is missing
                }
                else
                {
                    // The result is not checked. Events that failed stay unuploaded in the queue,
                    // and the WaitingForEvents step below starts the retry timer if any are still
                    // under the limit.
                    await _caseManager.UploadCaseEventsAsync(caseToUsePotentiallyWithTemplate, eventsToUpload);
                    _state = UploadState.SaveServerValuesToDatabase;
                }
            }

            if (_state == UploadState.ErrorUploadingEventsDueToMissingCaseInDatabase)
            {
                _logger.Error("Error uploading events due to missing case in database!");
            }

            // if save server values to database
            if (_state == UploadState.SaveServerValuesToDatabase)
            {
                // remove all events that were successfully uploaded
                _caseEventQue.RemoveAll(e => e.IsUploaded);

                // The flag reflects events not yet uploaded, so a reload re-queues
                // them.
                _case.HasUnuploadedEvents = _case.Events.Any(e => !e.IsUploaded);
                if (_caseManager.Repository.SaveChanges(_context))
                {
                    _state = UploadState.WaitingForEvents;
                }
                else
                {
                    _state = UploadState.ErrorSavingServerValuesToDatabase;
                }

                // Runs whether or not the save succeeded.
                _caseManager.UpdateCaseHeader(_case);
            }

            if (_state == UploadState.ErrorSavingServerValuesToDatabase)
            {
                _logger.Error("Error saving server values to database!");
            }


            // if waiting for events...
            if (_state == UploadState.WaitingForEvents)
            {
                // Events queued during the earlier steps are saved by calling this method directly
                // rather than the gated one, since the caller already holds the semaphore.
                if (GetEventsToSaveToDatabase().Any())
                {
                    _state = UploadState.AddEventsToDatabase;

                    await ProcessUploadQue();
                }
                else if (GetEventsToUpload().Any())
                {
                    // if there are still events to upload then lets retry...
                    _state = UploadState.WaitingToRetryUploadingEvents;
                    StartRetryUploadTimer();
                }
            }
        }

        private IEnumerable<CaseEvent> GetEventsToSaveToDatabase()
        {
            return _caseEventQue.Where(e => !e.IsSavedToDatabase);
        }

        private IEnumerable<CaseEvent> GetEventsToUpload()
        {
            // For example, an event with UploadAttemptCount 3 is no longer returned, so automatic
            // retries stop for it until RetryUpload resets the counts.
            return _caseEventQue.Where(e => e.IsSavedToDatabase && !e.IsUploaded && e.UploadAttemptCount < RETRY_UPLOAD_INTERVAL_IN_SECONDS);
        }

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
        /// Moves a waiting state back to its upload step, then takes the gate; any other state is
        /// left as is and the queue is processed as it stands.
        /// </summary>
        private async void RetryUploadTimerOnTick(object sender, EventArgs e)
        {
            _retryUploadTimer.Stop();

            if (_state == UploadState.WaitingToRetryUploadingCase)
            {
                _state = UploadState.UploadCase;
            }
            else if (_state == UploadState.WaitingToRetryUploadingEvents)
            {
                _state = UploadState.UploadEvents;
            }

            await ProcessUploadQueGated();
        }

        /// <summary>
        /// async void, so callers cannot await it. Only ErrorUploadingCase and WaitingForEvents
        /// react, and in the latter every queued event has its attempt count reset before
        /// uploading.
        /// </summary>
        public async void RetryUpload()
        {
            // user pressed retry...
            if (_state == UploadState.ErrorUploadingCase)
            {
                _state = UploadState.UploadCase;

                await ProcessUploadQueGated();
            }
            else if (_state == UploadState.WaitingForEvents)
            {
                _state = UploadState.RetryUploadingEvents;
                await ProcessUploadQueGated();
            }
        }

        /// <summary>
        /// Removes every queued event with the given client id under the gate; events already
        /// attached to the case are not touched here.
        /// </summary>
        public async Task RemoveEventByClientIdAsync(string clientId)
        {
            try
            {
                await _gate.WaitAsync();

                _caseEventQue.RemoveAll(c => c.ClientId == clientId);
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

            // Format "B" gives the GUID in braces, here upper-cased; RemoveEventByClientIdAsync
            // matches on this value.
            caseEvent.ClientId = Guid.NewGuid().ToString("B").ToUpper();

            PopulateLocalAndServerCaseIds(caseEvent);

            caseEvent.CreatedBy = _caseManager.LoggedInUser.Username;
            caseEvent.CreatedByDeviceId = _caseManager.SignedInDevice.Id;
            caseEvent.CreatedTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Copies the case ids as they are at call time; it is called again before saving so that a
        /// ServerId assigned later is picked up.
        /// </summary>
        private void PopulateLocalAndServerCaseIds(CaseEvent caseEvent)
        {
            caseEvent.CaseId = _case.Id;
            caseEvent.ServerCaseId = _case.ServerId;
        }
    }
}
