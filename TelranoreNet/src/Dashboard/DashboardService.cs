/*
 * Keeps an observable collection of dashboard cards in step with cases and tracked trips, and
 * mirrors it to a JSON file or to remote dashboard devices over PubNub, or rebuilds it from such a
 * file or message. Events from the case, cache and tracking services feed AddOrUpdateCard,
 * RemoveCard and AddCards, which build CardDto objects, merge them into existing cards or add new
 * ones, and then trigger an export. File export and import share one Polly policy that retries
 * only IOException, and both collection changes and file changes are throttled by one second and
 * handled on the dispatcher. Case cards held back because their case is not stored locally wait in
 * a card cache until that case itself is added. The constructor wires workflow and tracking events
 * only when import is disabled, so an importing instance takes its cards from JSON.
 */
using AutoMapper;
using Telranor.eNet.Authorization;
using Telranor.eNet.Dashboard.Cards;
using Telranor.eNet.Dashboard.ViewModels;
using Telranor.eNet.Messenger;
using Telranor.eNet.Tracking;
using Telranor.eNet.Workflow;
using Telranor.eNet.Workflow.Database;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.Utilities;
using NLog;
using Polly;
using PubNubSdk;
using PubNubSdk.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using CardDto = Telranor.eNet.Dashboard.Dtos.Card;
namespace Telranor.eNet.Dashboard
{
    public class DashboardService
    {
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly IMapper _mapper;
        /// <summary>
        /// Built once in the constructor and used by both file export and file import; only
        /// IOException triggers a retry.
        /// </summary>
        private readonly Policy _fileRetryPolicy;

        /// <summary>
        /// Not readonly because SetWorkflowServices may assign it after construction; it is set at
        /// most once.
        /// </summary>
        private CacheService _cacheService;
        private CaseService _caseService;
        private readonly TrackingService _trackingService;
        private readonly CaseRepo _caseRepo;
        private readonly IPubNubService _pubNubService;
        private readonly MessageListControl _messageListControl;
        private readonly ServerSettingsService _serverSettingsService;
        private readonly AuthService _authService;

        /// <summary>
        /// Its CollectionChanged event drives the throttled export when export is enabled.
        /// </summary>
        public ViewModels.CardCollection Cards { get; } = new ViewModels.CardCollection(Globals.Settings.Dashboard.CardSortOrder);
        /// <summary>
        /// Holds case cards that arrived while ShowLocalCasesOnly was on and their case was not yet
        /// in the local repository.
        /// </summary>
        private readonly Cards.CardCache _cardCache = new Cards.CardCache();
        /// <summary>
        /// Keyed by case server id; each source controls one pending delayed removal started by an
        /// EMS arrival.
        /// </summary>
        private readonly Dictionary<int, CancellationTokenSource> _removeCardCancellationTokenSources = new Dictionary<int, CancellationTokenSource>();

        public DashboardControl DashboardControl { get; set; }
        private const string DEFAULT_DASHBOARD_FILENAME = "dashboard.json";
        /// <summary>
        /// Invoked from PubNubConnected with the connection state, for both connect and disconnect.
        /// </summary>
        public Action<bool> OnConnected;

        public DashboardService(AuthService authService, CacheService cacheService, CaseService caseService, TrackingService trackingService, CaseRepo caseRepo, IPubNubService pubNubService, MessageListControl messageListControl, ServerSettingsService serverSettingsService)
        {
            _authService = authService;

            _caseRepo = caseRepo;
            _messageListControl = messageListControl;
            _serverSettingsService = serverSettingsService;
            _mapper = AutoMapper.Mapper.Instance;

            // Workflow and tracking handlers are attached only when this instance is not an
            // importer.
            if (!IsImportEnabled()) // Only used for import, so ignore the following variables.
            {
                SetWorkflowServices(cacheService, caseService);

                _trackingService = trackingService;
                if (_trackingService != null)
                {
                    _trackingService.TripRemoved += (trip) =>
                    {
                        // The trip's linked case or message id is the key used to find the card.
                        RemoveCard(trip.LinkedCaseOrMessageId, "trip removal");
                    };

                    _trackingService.TripAdded += (trip) =>
                    {
                        // TripToCard yields null for a trip with no linked id, and AddOrUpdateCard
                        // ignores null.
                        AddOrUpdateCard(TripToCard(trip), "trip addition");
                    };
                }
            }

            _pubNubService = pubNubService;
            if (_pubNubService != null)
            {
                _pubNubService.Connected += PubNubConnected;

                _pubNubService.ReceivedGetDashboardMessage += (message) =>
                {
                    // A peer's request forces a send even when the JSON matches the last one sent,
                    // so the requester always gets the current state.
                    ExportDashboardWithRetries(true);
                };

                _pubNubService.ReceivedSetDashboardMessage += (message) =>
                {
                    // A set message replaces every card with the ones in the received JSON.
                    ImportDashboardFromJson(message.Json);
                };
            }

            // WaitAndRetry(3, attempt => attempt seconds) waits 1 s, 2 s and then 3 s, so one
            // operation makes at most four attempts with 6 s of waiting in all.
            _fileRetryPolicy = Policy
                .Handle<System.IO.IOException>()
                .WaitAndRetry(3, // Retry up to 3 times.
                              retryAttempt => TimeSpan.FromSeconds(retryAttempt), // Add more wait each attempt.
                              (ex, timeSpan, retryCount, context) =>
                {
                    // OperationKey comes from the Context passed to ExecuteAndCapture, either
                    // "ExportDashboard" or "ImportDashboard".
                    _logger.Error($"Retry #{retryCount} for {context.OperationKey}, after waiting {timeSpan} seconds, because: {ex.Message}");
                });

            if (IsExportEnabled())
            {
                // Throttle emits only after one second with no further changes, so a burst of adds
                // or removes yields a single export; ObserveOnDispatcher moves that export back
                // onto the dispatcher thread from the throttle's timer.
                Observable.FromEventPattern<System.Collections.Specialized.NotifyCollectionChangedEventHandler, System.Collections.Specialized.NotifyCollectionChangedEventArgs>(
                    handler => Cards.CollectionChanged += handler,
                    handler => Cards.CollectionChanged -= handler)
                    .Throttle(TimeSpan.FromSeconds(1))
                    .ObserveOnDispatcher()
                    .Subscribe(pattern => ExportDashboardWithRetries(allowDuplicateMessages: false));
            }

            if (IsImportEnabled())
            {
                // Any changed *.json file in the import folder is imported, not only
                // dashboard.json.
                var fileWatcher = new FileWatcherService(Globals.Settings.Dashboard.ImportPath, "*.json");

                Observable.FromEvent<string>(
                    handler => fileWatcher.OnFileChanged += handler,
                    handler => fileWatcher.OnFileChanged -= handler)
                    .Throttle(TimeSpan.FromSeconds(1))
                    .ObserveOnDispatcher()
                    .Subscribe(path => ImportDashboardWithRetries(path));

                // Watching starts only after the subscription above exists, so the first reported
                // file is not missed.
                fileWatcher.StartWatchingWithRetries(detectExistingFiles: true);
            }
        }

        /// <summary>
        /// Each service is adopted only if none is held yet and the argument is non-null, so
        /// repeated calls never attach the handlers twice and a later, different instance is
        /// ignored.
        /// </summary>
        public void SetWorkflowServices(CacheService cacheService, CaseService caseService)
        {
            if (_cacheService == null && cacheService != null)
            {
                _cacheService = cacheService;
                _cacheService.ValuesChanged += (theCase) =>
                {
                    AddOrUpdateCard(theCase, "case value change");
                };
            }

            if (_caseService == null && caseService != null)
            {
                _caseService = caseService;
                _caseService.LoadedCasesFromDatabase += (cases) =>
                {
                    RemoveAllCards("cases load from database");
                    // AddCards clears again and then adds only the cases that pass CanAddCase.
                    AddCards(cases, "cases load from database");
                };

                _caseService.UploadedCase += (theCase) =>
                {
                    AddOrUpdateCard(theCase, "case upload");
                };

                _caseService.DownloadedCase += (theCase) =>
                {
                    AddOrUpdateCard(theCase, "case download");
                };

                _caseService.CasePriorityChanged += (theCase) =>
                {
                    // Only an existing card's priority changes; no card is created here.
                    UpdatePriority(theCase.ServerId, theCase.Priority);
                };

                _caseService.CaseStatusChanged += (theCase) =>
                {
                    // Only the change to Closed removes a card; other status changes are ignored
                    // here.
                    if (theCase.StatusId == CaseStatusId.Closed)
                    {
                        RemoveCard(theCase.ServerId, "case status change to 'closed'");
                    }
                };

                _caseService.DeletedCase += (theCase) =>
                {
                    RemoveCard(theCase.ServerId, "case deletion");
                };

                _caseService.EmsArrivedEvent += OnEmsArrivedEvent;
            }
        }

        /// <summary>
        /// Shows "✔" or "?" as the case card's ETA, then either schedules the card's removal after
        /// an arrival or cancels a pending one. A negative TimeToRemoveArrivedTripInSeconds
        /// disables the timed removal; for example 30 gives a 30000 ms delay, and 0 removes the
        /// card at once.
        /// </summary>
        private async void OnEmsArrivedEvent(Case theCase, bool isAdded)
        {
            // The flag makes OnTripEtaBodyChanged find the case card even when UseCaseEtaValues is
            // on.
            OnTripEtaBodyChanged(theCase.ServerId, null, isAdded ? "✔" : "?", isDueToEmsArrivedEvent: true);

            if (isAdded)
            {
                if (Globals.Settings.Tracking.TimeToRemoveArrivedTripInSeconds >= 0)
                {
                    // A second arrival for the same case reuses the existing source, so one
                    // cancellation stops every pending removal for that case.
                    if (!_removeCardCancellationTokenSources.TryGetValue(theCase.ServerId, out var cancellationTokenSource))
                    {
                        cancellationTokenSource = new CancellationTokenSource();
                        _removeCardCancellationTokenSources.Add(theCase.ServerId, cancellationTokenSource);
                    }

                    try
                    {
                        // If the token is cancelled during the delay, the NotOnCanceled
                        // continuation is itself cancelled and awaiting it throws
                        // OperationCanceledException, which is caught below; otherwise RemoveCard
                        // runs on the captured synchronization context.
                        await Task.Delay(millisecondsDelay: Globals.Settings.Tracking.TimeToRemoveArrivedTripInSeconds * 1000, cancellationTokenSource.Token).ContinueWith((t) =>
                        {
                            RemoveCard(theCase.ServerId, "trip arrival");
                        }, cancellationTokenSource.Token, TaskContinuationOptions.NotOnCanceled, TaskScheduler.FromCurrentSynchronizationContext());
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }
            }
            else
            {
                // Cancel delay for removing arrived trip.
                if (_removeCardCancellationTokenSources.TryGetValue(theCase.ServerId, out var cancellationTokenSource))
                {
                    // Cancelling stops the delayed RemoveCard for this case.
                    cancellationTokenSource.Cancel();
                }

                // The entry is dropped so a later arrival creates a fresh source, since a
                // cancelled source cannot be reused.
                _removeCardCancellationTokenSources.Remove(theCase.ServerId);
            }
        }

        /// <summary>
        /// Changes priority only on a card already shown, then exports the dashboard.
        /// </summary>
        private void UpdatePriority(int caseId, Priority priority)
        {
            Card card = GetCardByCaseId(caseId);

            if (card == null)
            {
                return;
            }

            card.Priority = priority;

            // Update dashboard.json
            ExportDashboardWithRetries();
        }

        /// <summary>
        /// A case id takes precedence over a message id. With UseCaseEtaValues on, trip ETAs are
        /// ignored for case cards, whose ETA then comes from cached values in CaseToCard, unless
        /// the call comes from an EMS arrival event.
        /// </summary>
        public void OnTripEtaBodyChanged(int? caseId, int? messageId, string etaBody, bool isDueToEmsArrivedEvent = false)
        {
            Card card = null;

            if (caseId != null)
            {
                if (!Globals.Settings.Dashboard.UseCaseEtaValues || isDueToEmsArrivedEvent)
                {
                    card = GetCardByCaseId(caseId.Value);
                }
            }
            else if (messageId != null)
            {
                card = GetCardByMessageId(messageId.Value);
            }

            if (card == null)
            {
                return;
            }

            card.EtaText = etaBody;
            // The legacy ETA property mirrors EtaText, with "?" for null, as in CaseToCard and
            // TripToCard.
            card.UpdateDynamicProperty(Column.LEGACY_ETA_PROPERTY_NAME, card.EtaText ?? "?");

            // Update dashboard.json
            ExportDashboardWithRetries();
        }

        /// <summary>
        /// Builds a card from the case only when CanAddCase allows it, then merges any card held in
        /// the card cache.
        /// </summary>
        private void AddOrUpdateCard(Case theCase, string reason)
        {
            if (theCase == null)
            {
                return;
            }

            if (CanAddCase(theCase))
            {
                AddOrUpdateCard(CaseToCard(theCase), reason);

                // Since the case may have now been added to the dashboard, check if it was previously cached.
                if (_cardCache.Get(theCase.ServerId) is CardDto cardDto)
                {
                    // Update dashboard card with cached values.
                    _cardCache.Remove(theCase.ServerId);
                    AddOrUpdateCard(cardDto, reason);
                }
            }
        }

        /// <summary>
        /// Rejects cases whose trip was permanently removed, closed cases, and cases older than the
        /// age threshold. For example, with a threshold of 3600 a case created two hours ago is
        /// rejected; a threshold of 0 or less means no age limit.
        /// </summary>
        private bool CanAddCase(Case theCase)
        {
            if (_trackingService?.IsCaseTripPermanentlyRemoved(theCase.ServerId) ?? false)
            {
                return false;
            }

            TimeSpan ageThreshold = Globals.Settings.Dashboard.AddCaseCardAgeThresholdInSeconds > 0 ? TimeSpan.FromSeconds(Globals.Settings.Dashboard.AddCaseCardAgeThresholdInSeconds) : TimeSpan.MaxValue;
            return (theCase.StatusId != CaseStatusId.Closed) && ((DateTime.UtcNow - theCase.CreatedTime) < ageThreshold);
        }

        /// <summary>
        /// Clears all cards and then adds the eligible cases; exporting is left to the
        /// collection-change subscription.
        /// </summary>
        public void AddCards(List<Case> cases, string reason)
        {
            RemoveAllCards(reason);
            foreach (var c in cases)
            {
                if (CanAddCase(c))
                {
                    AddCard(c, reason);
                }
            }
        }

        public void AddCard(Case theCase, string reason)
        {
            AddCard(CaseToCard(theCase), reason);
        }

        /// <summary>
        /// Expects the cache and case services to have been set. With UseCaseEtaValues the ETA
        /// comes from the cached EMS inbound timestamp, converted to minutes from now with "?" as
        /// the default; otherwise it is the tracked trip's ETA body, or null when no trip exists.
        /// </summary>
        private CardDto CaseToCard(Case theCase)
        {
            CardDto cardDto = new CardDto
            {
                CaseId = theCase.ServerId,
                CreatedTime = theCase.CreatedTime,
                Priority = theCase.Priority,
                EtaText = Globals.Settings.Dashboard.UseCaseEtaValues ? Conversion.EtaTimeStampToMinutesText(DateTime.Now, _cacheService.GetValue(theCase.Id, CacheService.ETA_VALUE_OBTAINED_FROM_EMS_INBOUND_EVENT, "?")) : _trackingService?.GetTripByCaseId(theCase.ServerId)?.GetEtaBody()
            };

            // Events is null when the case cannot be loaded with its events.
            var events = _caseService.GetCaseWithEvents(theCase.Id)?.Events;

            // The legacy ETA column is skipped here and written after the loop from EtaText.
            foreach (Column column in _serverSettingsService.DashboardConfig.Columns)
            {
                if (column.PropertyName == Column.LEGACY_ETA_PROPERTY_NAME)
                {
                    continue;
                }

                // The raw cached value is stored first; for non-ETA columns it can be overwritten
                // by the pattern value below.
                cardDto.DynamicProperties.Upsert(column.PropertyName, _cacheService.GetValue(theCase.Id, column.PropertyName));

                if (column.IsEta)
                {
                    // ETA columns also get their arrival-time and minutes properties from the
                    // cache.
                    cardDto.DynamicProperties.Upsert(column.GetEtaArrivalTimePropertyName(), _cacheService.GetValue(theCase.Id, column.GetEtaArrivalTimePropertyName()));
                    cardDto.DynamicProperties.Upsert(column.GetEtaInMinutesPropertyName(), _cacheService.GetValue(theCase.Id, column.GetEtaInMinutesPropertyName()));
                }
                else
                {
                    // The column name in braces, such as "{Name}", forms a naming pattern; if it
                    // comes back empty or unchanged, the cached value stays in place.
                    var casePattern = new Workflow.CaseNaming.CaseNamePattern($"{{{column.PropertyName}}}", theCase, events, _authService, _cacheService);
                    string value = casePattern.GetValue();
                    if (!string.IsNullOrEmpty(value) && value != $"{{{column.PropertyName}}}")
                    {
                        // A name such as "Name.Substring(0,3)" stores its pattern value under
                        // "Name", the part before ".Substring(".
                        if (column.PropertyName.Contains(".Substring("))
                        {
                            cardDto.DynamicProperties.Upsert(column.PropertyName.Substring(0, column.PropertyName.IndexOf(".Substring(")), value ?? "?");
                        }
                        else
                        {
                            cardDto.DynamicProperties.Upsert(column.PropertyName, value ?? "?");
                        }
                    }
                }
            }

            // These fixed properties are written after the loop, so they override any column of
            // the same name.
            cardDto.DynamicProperties.Upsert(Column.LEGACY_ETA_PROPERTY_NAME, cardDto.EtaText ?? "?");
            cardDto.DynamicProperties.Upsert(Column.MESSAGE_SUBJECT_PROPERTY_NAME, theCase.TripSubject);
            // The ambulance defaults to the display name of whoever created the case when no
            // cached value exists.
            cardDto.DynamicProperties.Upsert(Column.AMBULANCE_PROPERTY_NAME, _cacheService.GetValue(theCase.Id, "Ambulance", theCase.CreatedByDisplayName));
            cardDto.DynamicProperties.Upsert(CacheService.POD_PROPERTY_NAME, _cacheService.GetValue(theCase.Id, CacheService.POD_PROPERTY_NAME));
            cardDto.DynamicProperties.Upsert(CacheService.ROOM_NUMBER_PROPERTY_NAME, _cacheService.GetValue(theCase.Id, CacheService.ROOM_NUMBER_PROPERTY_NAME));

            return cardDto;
        }

        /// <summary>
        /// Builds a card from a trip with only the ETA, subject and ambulance properties;
        /// CreatedTime is left at its default.
        /// </summary>
        private CardDto TripToCard(Trip trip)
        {
            // A trip linked to neither a case nor a message yields no card.
            var id = trip.LinkedCaseOrMessageId;
            if (id == null)
            {
                return null;
            }

            string eta = trip.GetEtaBody();

            CardDto cardDto = new CardDto
            {
                CaseId = trip.LinkedCaseId,
                MessageId = trip.LinkedMessageId,
                Priority = (Priority)trip.Priority,
                EtaText = eta,
                DynamicProperties = new Dictionary<string, object>
                {
                    {Column.LEGACY_ETA_PROPERTY_NAME, eta ?? "?"},
                    {Column.MESSAGE_SUBJECT_PROPERTY_NAME, trip.MessageSubject},
                    {Column.AMBULANCE_PROPERTY_NAME, trip.AmbulanceDisplayName},
                }
            };

            return cardDto;
        }

        /// <summary>
        /// Merges into an existing card, or otherwise adds one, then exports; the export is needed
        /// because an in-place update leaves the collection's membership unchanged.
        /// </summary>
        private void AddOrUpdateCard(CardDto card, string reason)
        {
            if (card == null)
            {
                return;
            }

            if (!UpdateCard(card, reason))
            {
                AddCard(card, reason);
            }

            // Update dashboard.json
            ExportDashboardWithRetries();
        }

        /// <summary>
        /// Adds without looking for an existing card; AddOrUpdateCard does that lookup first. Cards
        /// with no id and cards deleted locally are dropped, and with ShowLocalCasesOnly a case
        /// card whose case is not stored locally goes to the card cache, while message-only cards
        /// pass through.
        /// </summary>
        public void AddCard(CardDto cardDto, string reason)
        {
            _logger.Info($"Attempt to add dashboard card due to {reason} (Case Id: {cardDto.CaseId}; Message Id: {cardDto.MessageId}; Created Time: {cardDto.CreatedTime:s}; EtaText: {cardDto.EtaText};)");

            if (cardDto.CaseOrMessageId == null)
            {
                return;
            }

            // Honor local deletions.
            if (_caseRepo?.WasCardDeletedLocally(cardDto.CaseId, cardDto.MessageId) ?? false)
            {
                _logger.Info("Card was deleted locally.");
                return;
            }

            if (Globals.Settings.Dashboard.ShowLocalCasesOnly)
            {
                // "!= true" also treats a missing repository as the case not existing, so the card
                // is cached.
                if (cardDto.CaseId.HasValue && _caseRepo?.CaseExists(cardDto.CaseId.Value) != true)
                {
                    // Cache card until its case is added.
                    _cardCache.Add(cardDto);
                    // Old entries are pruned on every cache insertion.
                    _cardCache.RemoveOldCards();
                    _logger.Info("ShowLocalCasesOnly and Card was added to CardCache.");

                    return;
                }
            }

            Cards.Add(new Card(cardDto));
            _logger.Info("Dashboard card was added.");
        }

        /// <summary>
        /// Update the card for a case after updating any properties that are specified in the card dto. The card dto can be an arbitrary set of constituent properties of the card.
        /// </summary>
        /// <param name="cardDto"></param>
        /// <param name="reason"></param>
        /// <returns>true if the card was updated because it exists and the constituent properties were updated; otherwise false.</returns>
        private bool UpdateCard(CardDto cardDto, string reason)
        {
            // Matches on the combined case-or-message id, so a dto from a case or from a trip
            // finds the same card.
            Card card = GetCardByCaseOrMessageId(cardDto.CaseOrMessageId);

            if (card == null)
            {
                return false;
            }

            // Applies the dto's properties to the existing card.
            card.Update(cardDto);
            _logger.Info($"Updated dashboard card due to {reason} (Case Id: {card.CaseId}; Message Id: {card.MessageId}; Created Time: {card.CreatedTime:s}; EtaText: {card.EtaText};)");

            return true;
        }

        /// <summary>
        /// Removes the card, detaches it, records it as deleted locally so AddCard will refuse it
        /// later, and forgets any pending removal source for that id without cancelling it.
        /// </summary>
        public void RemoveCard(int? caseOrMessageId, string reason)
        {
            _logger.Info($"Attempt to remove dashboard card due to {reason} (CaseOrMessageId: {caseOrMessageId}).");

            if (caseOrMessageId == null)
            {
                return;
            }

            Card card = GetCardByCaseOrMessageId(caseOrMessageId);

            if (card == null)
            {
                _logger.Info("Card not found.");
                return;
            }

            Cards.Remove(card);
            card.Unsubscribe();
            _caseRepo?.DeleteCard(card); // Locally delete card to prevent its re-addition.
            _removeCardCancellationTokenSources.Remove(caseOrMessageId.Value);
            _logger.Info($"Removed dashboard card due to {reason} (Case Id: {card.CaseId}; Message Id: {card.MessageId}; Created Time: {card.CreatedTime:s}; EtaText: {card.EtaText};)");
        }

        /// <summary>
        /// Unlike RemoveCard, this records no local deletion, so the same cards can be added again;
        /// the card cache is left untouched.
        /// </summary>
        private void RemoveAllCards(string reason)
        {
            foreach (var card in Cards)
            {
                card.Unsubscribe();
            }
            Cards.Clear();
            _logger.Info($"Removed all dashboard cards due to {reason}");
        }

        private Card GetCardByCaseId(int? caseId)
        {
            if (caseId == null)
            {
                return null;
            }

            // Returns the first card with that case id, or null.
            return Cards.FirstOrDefault(c => c.CaseId == caseId);
        }

        private Card GetCardByMessageId(int? messageId)
        {
            if (messageId == null)
            {
                return null;
            }

            return Cards.FirstOrDefault(c => c.MessageId == messageId);
        }

        private Card GetCardByCaseOrMessageId(int? caseOrMessageId)
        {
            if (caseOrMessageId == null)
            {
                return null;
            }

            // Returns the first card whose combined id matches, or null.
            return Cards.FirstOrDefault(c => c.CaseOrMessageId == caseOrMessageId);
        }

        /// <summary>
        /// A case card opens the case; a card with only a message id opens the incoming message
        /// window.
        /// </summary>
        public void OpenCard(Card card, string nameOfControlToScrollTo = "")
        {
            if (card.CaseId != null)
            {
                _caseService?.OpenCard(card.CaseId.Value, nameOfControlToScrollTo);
            }
            else if (card.MessageId != null)
            {
                _messageListControl?.ShowReadMessageWindow(card.MessageId.Value, Directions.Incoming);
            }
        }

        /// <summary>
        /// Needs the dashboard and export switches on and at least one destination: an export path
        /// or one or more remote device ids.
        /// </summary>
        private static bool IsExportEnabled()
        {
            return Globals.Settings.Dashboard.Enable &&
                   Globals.Settings.Dashboard.EnableExport &&
                   (!string.IsNullOrEmpty(Globals.Settings.Dashboard.ExportPath) ||
                    Globals.Settings.Dashboard.RemoteDeviceIds?.Count > 0);
        }

        private static bool IsExportToFileEnabled()
        {
            return !string.IsNullOrEmpty(Globals.Settings.Dashboard.ExportPath);
        }

        private static bool IsExportToRemoteDevicesEnabled()
        {
            return Globals.Settings.Dashboard.RemoteDeviceIds?.Count > 0;
        }

        /// <summary>
        /// One call may write the file and also send to remote devices; allowDuplicateMessages only
        /// affects the PubNub send.
        /// </summary>
        public void ExportDashboardWithRetries(bool allowDuplicateMessages = false)
        {
            if (IsExportEnabled())
            {
                if (IsExportToFileEnabled())
                {
                    ExportDashboardWithRetries(Globals.Settings.Dashboard.ExportPath);
                }

                if (IsExportToRemoteDevicesEnabled())
                {
                    // Device ids are stored as strings and converted to integers before sending.
                    SendSetDashboardViaPubNub(Conversion.StringsToIntegers(Globals.Settings.Dashboard.RemoteDeviceIds), allowDuplicateMessages);
                }
            }
        }

        /// <summary>
        /// ExecuteAndCapture does not throw; a failure after the last retry is only logged.
        /// </summary>
        private void ExportDashboardWithRetries(string path)
        {
            PolicyResult result = _fileRetryPolicy
                .ExecuteAndCapture(context => ExportDashboardToFile(path), new Context("ExportDashboard"));

            if (result.Outcome == OutcomeType.Failure)
            {
                _logger.Error("Error with no more retries for " + result.Context.OperationKey + " due to: " + result.FinalException?.Message);
            }
        }

        /// <summary>
        /// IOException is rethrown so the retry policy sees it; any other error is logged and
        /// swallowed, so it is never retried.
        /// </summary>
        private void ExportDashboardToFile(string path)
        {
            try
            {
                // The configured path is a folder, and the fixed file name is appended.
                path = System.IO.Path.Combine(path, DEFAULT_DASHBOARD_FILENAME);
                string json = GetDashboardJson();
                System.IO.File.WriteAllText(path, json);
                _logger.Info("Success exporting dashboard to file");
            }
            catch (System.IO.IOException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Error("Error exporting dashboard to file! " + ex.Message);
            }
        }

        private string GetDashboardJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(GetDashboardDto());
        }

        /// <summary>
        /// Each card's dynamic properties are copied into a new dictionary, so serialization works
        /// on a snapshot rather than on the live cards.
        /// </summary>
        private Dtos.Dashboard GetDashboardDto()
        {
            Dtos.Dashboard dashboardDto = new Dtos.Dashboard { CardSortOrder = Cards.SortOrder, Cards = new List<CardDto>() };
            foreach (Card card in Cards)
            {
                var cardDto = new CardDto
                {
                    CaseId = card.CaseId,
                    MessageId = card.MessageId,
                    CreatedTime = card.CreatedTime,
                    Priority = card.Priority,
                    EtaText = card.EtaText,
                    DynamicProperties = new Dictionary<string,object>(card.DynamicProperties)
                };

                dashboardDto.Cards.Add(cardDto);
            }

            return dashboardDto;
        }

        public static bool IsImportEnabled()
        {
            return Globals.Settings.Dashboard.Enable &&
                   Globals.Settings.Dashboard.EnableImport &&
                   !string.IsNullOrEmpty(Globals.Settings.Dashboard.ImportPath);
        }

        /// <summary>
        /// Imports dashboard.json from the import folder, but only while import is enabled.
        /// </summary>
        public void ImportDashboardWithRetries()
        {
            if (IsImportEnabled())
            {
                ImportDashboardWithRetries(System.IO.Path.Combine(Globals.Settings.Dashboard.ImportPath, DEFAULT_DASHBOARD_FILENAME));
            }
        }

        private void ImportDashboardWithRetries(string path)
        {
            PolicyResult result = _fileRetryPolicy
                .ExecuteAndCapture(context => ImportDashboardFromFile(path), new Context("ImportDashboard"));
            if (result.Outcome == OutcomeType.Failure)
            {
                _logger.Error("Error with no more retries for " + result.Context.OperationKey + " due to: " + result.FinalException?.Message);
            }
        }

        /// <summary>
        /// Same split as export: IOException goes back to the retry policy, other errors are logged
        /// and swallowed.
        /// </summary>
        private void ImportDashboardFromFile(string path)
        {
            try
            {
                ImportDashboardFromJson(System.IO.File.ReadAllText(path));

            }
            catch (System.IO.IOException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Error("Error importing dashboard from file! " + ex.Message);
            }
        }

        /// <summary>
        /// Clears all cards before parsing, so invalid or empty JSON leaves the dashboard empty.
        /// Imported cards go through AddCard, so local deletions and ShowLocalCasesOnly still
        /// apply.
        /// </summary>
        private bool ImportDashboardFromJson(string jsonText)
        {
            RemoveAllCards("import from json");
            try
            {
                Dtos.Dashboard dashboard = Newtonsoft.Json.JsonConvert.DeserializeObject<Dtos.Dashboard>(jsonText);
                if (dashboard == null)
                {
                    _logger.Error("Error importing dashboard!");
                    return false;
                }

                foreach (CardDto card in dashboard.Cards)
                {
                    AddCard(card, "import from json");
                }

                // Either keeps the local sort order and re-sorts, or adopts the sender's order by
                // selecting it in the control's combo box; both paths need DashboardControl to be
                // set.
                if (Globals.Settings.Dashboard.UseLocalSortOrder)
                {
                    Cards.Sort(DashboardControl.SelectedCardSortOrder.Key);
                }
                else
                {
                    foreach (KeyValuePair<CardSortOrder, string> keyValue in Globals.Settings.Dashboard.CardSortOrderNameDictionary)
                    {
                        if (keyValue.Key == dashboard.CardSortOrder)
                        {
                            // The flag is true only while the selection changes, so code reacting
                            // to the combo box can tell an import-driven change from a user's.
                            Globals.Settings.Dashboard.SortOrderChangedViaImport = true;
                            DashboardControl._cardSortOrderComboBox.SelectedItem = keyValue;
                            Globals.Settings.Dashboard.SortOrderChangedViaImport = false;
                        }
                    }
                }

                _logger.Info("Success importing dashboard");

                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error importing dashboard!");

                return false;
            }
        }

        private void PubNubConnected(bool connected)
        {
            if (connected)
            {
                // Ask the list of dashboards on the network to identify which of them is the master and must set my dashboard using SetDashboard request.
                SendGetDashboardViaPubNub(Conversion.StringsToIntegers(Globals.Settings.Dashboard.RemoteDeviceIds));
            }

            OnConnected.Invoke(connected);
        }

        /// <summary>
        /// The last JSON and recipient list sent, used to skip identical repeats.
        /// </summary>
        private string _oldJson;
        private string _oldDeviceIds;

        private bool SendSetDashboardViaPubNub(List<int> destinationDeviceIds, bool allowDuplicateMessages)
        {
            string json = GetDashboardJson();
            string deviceIds = string.Join(",", destinationDeviceIds);
            // For example, two changes that serialize to the same JSON for the same devices send
            // only once, and the second call still returns true.
            if (!allowDuplicateMessages && json == _oldJson && deviceIds == _oldDeviceIds)
            {
                return true;
            }

            SetDashboardMessage message = new SetDashboardMessage { Json = json };
            if (_pubNubService.SendMessageToDevices(message, PubNubSdk.Device.From(destinationDeviceIds, DeviceType.DASHBOARD)))
            {
                // The remembered values change only after a successful send, so a failed message
                // is sent again on the next export.
                _oldJson = message.Json;
                _oldDeviceIds = deviceIds;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Requests are never deduplicated; the result is whatever SendMessageToDevices returns.
        /// </summary>
        private bool SendGetDashboardViaPubNub(List<int> destinationDeviceIds)
        {
            GetDashboardMessage message = new GetDashboardMessage();
            return _pubNubService.SendMessageToDevices(message, PubNubSdk.Device.From(destinationDeviceIds, DeviceType.DASHBOARD));
        }
    }
}
