/*
 * Keeps the list of displayed trips in step with case, message, PubNub and GPS events, and runs
 * the one outbound trip that this device broadcasts. Every incoming update is turned into a
 * TripUpdate by TripUpdateFactory and passed through UpdateTrip. UpdateTrip applies it to a
 * matching trip, found by GUID and then by linked message or case id, or else creates a new trip.
 * Every removal ends in RemoveTrip(Trip, reason), which stops GPS when no trip needs it, remembers
 * permanently removed trips, asks remote senders to stop and ends the outbound broadcast. A
 * polling timer started by Start drops stale or long-arrived trips, and a second timer sends
 * outbound position updates, each of which is fed back into UpdateTrip. The outbound trip is saved
 * in application settings, so the first GPS fix after Start can resume it through
 * ResumeOutboundTrip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telranor.eNet.Authorization;
using Telranor.eNet.Common;
using Telranor.eNet.Messenger;
using Telranor.eNet.SignalR;
using Telranor.eNet.Tracking.Gps;
using Telranor.eNet.Tracking.Mapbox;
using Telranor.eNet.Workflow;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using NLog;
using PubNubSdk;
using PubNubSdk.Messages;
using LogLevel = NLog.LogLevel;
using Device = Telranor.eNet.Messenger.Device;
using ITimer = Telranor.eNet.Common.ITimer;
using Message = Telranor.eNet.Messenger.Message;

namespace Telranor.eNet.Tracking
{
    /// <summary>
    /// Manages the creation and removal of Trips based on events, handles the displaying and hiding of Trips,
    /// controls the flow of Trips with their linked Messages or Cases.
    /// Implements the ITrackingService interface.
    /// </summary>
    public class TrackingService : ITrackingService
    {
        /// <summary>
        /// All trips currently shown, including the pseudo trips for the local ambulance and
        /// hospital positions. Loops that may remove trips walk it backwards because RemoveTrip
        /// takes entries out of this list.
        /// </summary>
        public List<Trip> Trips { get; } = new List<Trip>();

        /// <summary>
        /// Trips removed for a reason that UpdatePermanentlyRemovedTrips does not exempt. Later
        /// updates matching one of them by GUID or linked id are swallowed in
        /// HandleUpdatesForPermanentlyRemovedTrips instead of recreating the trip. Entries are only
        /// ever added.
        /// </summary>
        private readonly List<Trip> _permanentlyRemovedTrips = new List<Trip>();

        private readonly ISettings _settings;
        private readonly ITimer _timer;
        private readonly CaseService _caseService;
        private readonly MessageListControl _messageListControl;
        private readonly AuthService _authService;
        private readonly IMainWindow _mainWindow;
        private readonly Telranor.eNet.Alert.AlertManager _alertManager;
        private readonly CaseListControl _caseListControl;

        private readonly TripUpdateFactory _tripUpdateFactory;
        private readonly IPubNubService _pubNubService;

        /// <summary>
        /// Passed to _timer.StartTimer in Start, so OnTimerTick checks for stale and arrived trips
        /// at this interval.
        /// </summary>
        private const int POLLING_INTERVAL_IN_SECONDS = 10;

        /// <summary>
        /// Raised after a trip is appended to Trips. TripUpdated follows an applied update or a
        /// stale-ETA refresh, and TripRemoved is the last step of RemoveTrip.
        /// </summary>
        public Action<Trip> TripAdded;
        public Action<Trip> TripUpdated;
        public Action<Trip> TripRemoved;
        
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds message-trip updates that arrive before their message does.
        /// OnReceivedMidatraMessage and AddTripDueToTrackingMessage read it, and RemoveTrip drops
        /// the entry for the removed trip's linked message.
        /// </summary>
        private readonly TripUpdateCache _tripUpdateCache;

        /// <summary>
        /// Created on the first StartSendingTracking call and then reused for every later outbound
        /// trip, so its Tick handler is attached only once.
        /// </summary>
        private Common.Timer _trackingUpdateTimer;
        /// <summary>
        /// Set on every GPS position change and cleared when the tracking timer sends, so timer
        /// ticks while the device stands still send nothing.
        /// </summary>
        private bool _hasPositionChangedSinceLastUpdate;

        private readonly IMapService _mapService;
        private readonly IGpsService _gpsService;

        /// <summary>
        /// Armed by Start and cleared on the first GPS fix, so ResumeOutboundTrip runs once per
        /// start and only once a position exists.
        /// </summary>
        private bool _resumeOutboundTripOnNextPositionChange;

        /// <summary>
        /// Null settings or timer throw ArgumentNullException. gpsService is used without a null
        /// check, so it must be non-null. For the other collaborators, the wiring is skipped when
        /// they are null.
        /// </summary>
        public TrackingService(ISettings settings, ITimer timer, CaseService caseService, IGpsService gpsService, IMapService mapService, IPubNubService pubNubService, MessageListControl messageListControl, AuthService authService, IMainWindow mainWindow, Telranor.eNet.Alert.AlertManager alertManager, CaseListControl caseListControl)
        {
            _settings = settings ?? throw new ArgumentNullException("settings");
            _timer = timer ?? throw new ArgumentNullException("timer");
            // Each tick of the injected timer runs OnTimerTick, but ticks only begin once Start
            // calls StartTimer.
            _timer.Tick += OnTimerTick;

            // The factory shares the auth, message-list and GPS services, so the TripUpdate
            // objects it builds can refer to the logged-in device and the last position.
            _tripUpdateFactory = new TripUpdateFactory(authService, messageListControl, gpsService);

            _tripUpdateCache = new TripUpdateCache();

            _caseListControl = caseListControl;
            if (_caseListControl != null)
            {
                // Back-reference so the case list can call into this service.
                _caseListControl.TrackingService = this;
            }

            _caseService = caseService;
            if (_caseService != null)
            {
                // Upload, download and priority changes all refresh an existing case trip. A trip
                // is not created here, because OnCaseChanged ignores cases that have no trip yet.
                _caseService.UploadedCase += OnCaseChanged;
                _caseService.DownloadedCase += OnCaseChanged;
                _caseService.CasePriorityChanged += OnCaseChanged;
                _caseService.CaseStatusChanged += CaseStatusChanged;
                // Deleting a case or its tracking event ends only the outbound trip linked to that
                // server case id. Inbound case trips are left alone.
                _caseService.DeletedCase += @case =>
                {
                    RemoveOutboundCaseTrip(@case.ServerId, TripRemovalReason.DeletedLinkedCase);
                };
                // The async lambda awaits the handler, so a Start event adds the trip and begins
                // sending before the lambda completes.
                _caseService.UploadedTrackingEvent += async (@event) => await OnUploadedTrackingEvent(@event);
                _caseService.DeletedTrackingEvent += @event =>
                {
                    RemoveOutboundCaseTrip(@event.ServerCaseId, TripRemovalReason.DeletedTrackingEvent);
                };
            }

            _gpsService = gpsService;
            // Every fix marks the position as changed and may trigger the one-time resume of a
            // saved outbound trip.
            _gpsService.PositionChanged += async (point) => await OnGpsPositionChanged(point);

            _mapService = mapService;

            _pubNubService = pubNubService;
            if (_pubNubService != null)
            {
                // PubNub delivers inbound tracking updates, requests from receivers to stop, and
                // notices that a sender has stopped.
                _pubNubService.ReceivedTrackingUpdateMessage += ReceivedTrackingUpdateMessage;
                _pubNubService.ReceivedStoppedSendingTrackingUpdatesMessage += ReceivedStoppedSendingTrackingUpdatesMessage;
                _pubNubService.ReceivedStopSendingTrackingUpdatesMessage += ReceivedStopSendingTrackingUpdatesMessage;
            }
            
            _messageListControl = messageListControl;
            if (_messageListControl != null)
            {
                _messageListControl.TrackingService = this;
                // The message list forwards incoming messages, SignalR trip updates, stop requests
                // and device changes to this service.
                _messageListControl.OnReceivedMessage += OnReceivedMidatraMessage;
                _messageListControl.ReceivedTripUpdateMessage += OnReceivedTripUpdateMessage;
                _messageListControl.ReceivedStopTrackingMessage += OnReceivedStopTrackingMessage;
                _messageListControl.DeviceUpdated += DeviceUpdated;
            }

            _authService = authService;
            if (_authService != null)
            {
                // Mirrors the outbound trip into the auth service: it is set when sending starts
                // and cleared when sending stops.
                StartedSendingTrackingUpdates += trip => _authService.OutboundTrip = trip;
                StoppedSendingTrackingUpdates += (trip, reason) => _authService.OutboundTrip = null;
            }

            _mainWindow = mainWindow;
            _alertManager = alertManager;
        }

        /// <summary>
        /// Builds the hospital pseudo trip from the account device. If the factory yields null,
        /// AddTrip returns without adding anything.
        /// </summary>
        public void OnAccountLoggedIn(Account account)
        {
            AddTrip(_tripUpdateFactory.Build(account.Device));
        }
        
        public void Stop()
        {
            _logger.Info("Stopping tracking service");

            // Polling stops first, so no tick works on the list while it is being emptied.
            _timer.StopTimer();

            // Remove all trips, because user is logging out
            for (var i = Trips.Count - 1; i >= 0; i--)
            {
                var trip = Trips[i];
                RemoveTrip(trip, TripRemovalReason.UserLoggedOut);
            }
        }

        public void Start()
        {
            _logger.Info("Starting tracking service");

            // From here on, OnTimerTick runs every POLLING_INTERVAL_IN_SECONDS seconds.
            _timer.StartTimer(POLLING_INTERVAL_IN_SECONDS);

            _resumeOutboundTripOnNextPositionChange = true;
            // GPS starts early only when the local position is always shown or a saved outbound
            // trip GUID exists. Otherwise AddTrip starts it once an outbound or ambulance-only
            // trip appears.
            if (Globals.Settings.Tracking.AlwaysShowLocalDevicePositionOnMap ||
                !string.IsNullOrEmpty(Properties.Settings.Default.OutboundTripGuid))
            {
                _gpsService?.Start();
            }
        }

        /// <summary>
        /// Gets called periodically and extends the displaying time of Trips that:
        /// 1) have an estimated arrival time that is stale (yet), or
        /// 2) arrived long ago (depending on settings)
        /// </summary>
        private void OnTimerTick()
        {
            // using .Count so that trips can be removed inside our loop:
            for (var i = Trips.Count - 1; i >= 0; i--)
            {
                var trip = Trips[i];
                
                // Pseudo trips for the hospital and the local ambulance have no ETA or arrival, so
                // they never expire here.
                if (trip.IsHospitalOnlyTrip || trip.IsAmbulanceOnlyTrip)
                {
                    // ignore
                    continue;
                }

                // The stale check runs before the arrival check, and each may remove the trip.
                HandleStaleTrip(trip);
                HandleArrivedTrip(trip);
            }
        }

        /// <summary>
        /// Does nothing while the ETA is fresh. A stale trip is removed once its adjusted ETA is
        /// overdue by more than TimeToRemoveArrivedTripInSeconds. Otherwise TripUpdated is raised
        /// again so the view refreshes it. Example: with the setting at 600, an adjusted ETA of
        /// -700 is removed, while -300 is only refreshed. A setting of 0 or a null ETA means stale
        /// trips are only refreshed.
        /// </summary>
        private void HandleStaleTrip(Trip trip)
        {
            if (!trip.IsEtaStale())
            {
                return;
            }

            var adjustedEta = trip.GetAdjustedEtaInSeconds();
            if (_settings.TimeToRemoveArrivedTripInSeconds > 0 && adjustedEta.HasValue)
            {
                // TimeSpan.FromSeconds(x).TotalSeconds is just x, so this compares the negative
                // overdue seconds against -x.
                if (adjustedEta.Value <
                    -TimeSpan.FromSeconds(_settings.TimeToRemoveArrivedTripInSeconds).TotalSeconds)
                {
                    // automatically remove trips whose ETA is too stale
                    _logger.Log(LogLevel.Info, $"Automatically removing stale trip, because over {_settings.TimeToRemoveArrivedTripInSeconds} " +
                                                $"seconds elapsed since estimated arrival time");
                    RemoveTrip(trip, TripRemovalReason.StaleTrip);
                    return;
                }
            }

            // extend time to display stale trip
            _logger.Log(LogLevel.Trace,
                $"Automatically updating trip, because its ETA data is stale (TripGuid = {trip.Guid})");
            TripUpdated?.Invoke(trip);
        }

        /// <summary>
        /// Removes arrived trips once the time since arrival, measured on the injected timer's
        /// clock, exceeds the setting. Example: with the setting at 600, a trip that arrived 660
        /// seconds ago is removed, and one that arrived 540 seconds ago stays. A setting of 0 or a
        /// missing ArrivalTime keeps the trip.
        /// </summary>
        private void HandleArrivedTrip(Trip trip)
        {
            if (trip.IsArrived)
            {
                if (trip.ArrivalTime != null && _settings.TimeToRemoveArrivedTripInSeconds > 0)
                {
                    if (_timer.GetCurrentTime() - trip.ArrivalTime > TimeSpan.FromSeconds(_settings.TimeToRemoveArrivedTripInSeconds))
                    {
                        _logger.Log(LogLevel.Info, $"Automatically removing arrived trip, because over {_settings.TimeToRemoveArrivedTripInSeconds} seconds elapsed");
                        
                        RemoveTrip(trip, TripRemovalReason.AmbulanceArrived);
                    }
                }
            }
        }

        private void OnReceivedMidatraMessage(Message message)
        {
            if (message == null)
            {
                return;
            }

            // Was the message for an outbound trip that was added before the message was received?
            var outboundTrip = GetTripByLinkedMessageOrCaseId(message.TransactionId);
            // A trip is created here only when none is linked to this transaction yet and
            // UpdateTrip has cached an update for it, so the trip gets a position the moment its
            // message arrives.
            if (outboundTrip == null && _tripUpdateCache.Get(message.TransactionId) != null)
            {
                AddTripDueToTrackingMessage(message);
            }

            // Let messagelistcontrol handle message event first in case an outbound trip was cancelled by user and
            // the message should then not trigger a new trip
            _messageListControl.OnReceivedMidatraTrackingMessage();
        }

        /// <summary>
        /// Builds a trip from the message and then applies the cached update, so the new trip gets
        /// the position and ETA data received earlier. AddTrip returns null when the factory yields
        /// no update, and then nothing else happens.
        /// </summary>
        private void AddTripDueToTrackingMessage(Message message)
        {
            var trip = AddTrip(_tripUpdateFactory.Build(message));
            if (trip == null)
            {
                return;
            }

            trip.Apply(_tripUpdateCache.Get(message.TransactionId));

            if (Globals.Settings.Tracking.ShowTrackingScreenAfterReceivingTrackingMessage)
            {
                // The tracking screen is shown only when the settings ask for it on a newly
                // received tracking message.
                _mainWindow.ShowTrackingControl(SelectTabReason.TripAdded);
            }
        }

        /// <summary>
        /// SignalR trip updates go through the same UpdateTrip path as PubNub updates.
        /// </summary>
        private void OnReceivedTripUpdateMessage(ISignalrMessage message)
        {
            UpdateTrip(_tripUpdateFactory.Build(message));
        }

        /// <summary>
        /// Looks the trip up by linked message or case id. If none matches, RemoveTrip returns at
        /// its null check.
        /// </summary>
        private void OnReceivedStopTrackingMessage(int linkedMessageOrCaseId)
        {
            RemoveTrip(linkedMessageOrCaseId, TripRemovalReason.ReceivedStopSendingTrackingUpdatesMessage);
        }

        /// <summary>
        /// Only the outbound trip is removed when its linked message is deleted. Inbound trips
        /// linked to the same id are not touched here.
        /// </summary>
        public void OnDeletedMessage(Message message)
        {
            if (OutboundTrip?.LinkedMessageId == message.TransactionId)
            {
                RemoveTrip(OutboundTrip, TripRemovalReason.DeletedLinkedMidatraMessage);
            }
        }

        /// <summary>
        /// When no outbound trip exists, RemoveTrip receives null and returns without doing
        /// anything.
        /// </summary>
        public void OnClickedStopTrackingButton()
        {
            RemoveTrip(OutboundTrip, TripRemovalReason.ClickedStopTrackingButton);
        }

        /// <summary>
        /// Does not look for an existing trip with the same GUID; callers such as UpdateTrip do
        /// that lookup first. A null update returns null. Outbound and ambulance-only trips need
        /// local positions, so they start GPS. TripAdded is raised after the trip is in the list.
        /// </summary>
        public Trip AddTrip(TripUpdate update)
        {
            if (update == null)
            {
                return null;
            }

            _logger.Log(LogLevel.Info, $"Add trip: {update}");

            var trip = new Trip(_settings, _timer, _authService, _messageListControl, update);

            // Arrival is reported by the Trip itself, and OnTripArrived decides what follows from
            // it.
            trip.Arrived += async (t) => await OnTripArrived(t);

            if (trip.IsOutbound || trip.IsAmbulanceOnlyTrip)
            {
                _gpsService.Start();
            }

            Trips.Add(trip);
            TripAdded?.Invoke(trip);
            return trip;
        }

        /// <summary>
        /// Pseudo trips are ignored. Message trips notify the message list. The outbound trip
        /// informs the case list and saves its arrival for a later resume. Inbound trips may show
        /// the tracking screen. Inbound message trips then also send a SignalR arrived message and
        /// raise an ambulance-arrived alert.
        /// </summary>
        private async Task OnTripArrived(Trip trip)
        {
            // Ignore arrival event for ambulance and hospital location pseudo trips
            if (trip.IsAmbulanceOnlyTrip || trip.IsHospitalOnlyTrip)
            {
                return;
            }

            // Let the message list know that the ambulance of a Message trip arrived
            if (trip.IsMessageTrip)
            {
                if (trip.LinkedMessageId != null)
                {
                    _messageListControl?.MessageTripArrived(trip);
                }
            }

            // An outbound MIST message Trip or Case has arrived:
            if (trip == OutboundTrip)
            {
                if (_caseListControl != null)
                {
                    await _caseListControl.OnTripArrived(trip);
                }
                // Saves the arrival flag and time, so ResumeOutboundTrip can apply the
                // arrived-trip time window after a restart.
                UpdateOutboundTripArrived();
            }
            // An inbound MIST message Trip has arrived:
            else
            {
                if (Globals.Settings.Tracking.ShowTrackingScreenAfterTripArrives)
                {
                    _mainWindow.ShowTrackingControl(SelectTabReason.TripArrived);
                }

                // Case trips return before the arrived message and the alert.
                if (trip.IsCaseTrip)
                {
                    // Cases don't send an 'Arrived' message, but instead include the arrival time in the tracking events
                    return;
                }

                // Only SignalR trips get an explicit arrived message; PubNub trips carry arrival
                // in their tracking updates.
                if (trip.Protocol == TripMessageProtocol.SignalR)
                {
                    _messageListControl?.SendArrivedMessage(trip);
                }

                _alertManager?.AddAmbulanceArrivedAlert(trip);
            }
        }

        /// <summary>
        /// Swallows updates for permanently removed trips. An update for an existing trip is
        /// applied and raises TripUpdated. An update with no matching trip creates one when it is
        /// local, a pseudo trip or a case trip. A message trip is cached and created only if its
        /// message is already known. Updates that match none of these cases are dropped.
        /// </summary>
        public void UpdateTrip(TripUpdate update)
        {
            if (update == null)
            {
                return;
            }

            if (HandleUpdatesForPermanentlyRemovedTrips(update))
            {
                return;
            }

            _logger.Log(LogLevel.Trace, $"Update Trip: {update}");

            var existingTrip = GetTrip(update);
            // Dereferences the logged-in account's device, so an auth service with a logged-in
            // account is required here.
            var isForLocalDevice = update.AmbulanceDeviceId == _authService.LoggedInStandardOrParentAccount.Device.Id;

            if (existingTrip != null)
            {
                existingTrip.Apply(update);
                TripUpdated?.Invoke(existingTrip);
            }
            else
            {
                // Trips for this device and pseudo trips need no linked data, so they are added as
                // they are.
                if (isForLocalDevice || update.IsAmbulanceOnlyTrip || update.IsHospitalOnlyTrip)
                {
                    AddTrip(update);
                    return;
                }

                // Case trips are enriched from the local case before being added. A missing case
                // is downloaded without awaiting, so the trip appears at once, and a later
                // DownloadedCase event refreshes it through OnCaseChanged.
                if (update.IsCaseTrip)
                {
                    ApplyCaseInfo(update);

                    // Start downloading case, if not exists locally
                    if (update.LinkedCaseId > 0 && _caseService.CaseExists(update.LinkedCaseId) == false)
                    {
                        _caseService.EnsureCaseDownloadedAsync(update.LinkedCaseId);
                    }

                    AddTrip(update);
                    return;
                }

                // If the message is not known yet, the lookup yields null and no trip is created
                // here. The cached update is then used when OnReceivedMidatraMessage sees the
                // message.
                if (update.IsMessageTrip)
                {
                    // Keep the trip update for a bit in the cache, so we may be able to use it as message arrives:
                    _tripUpdateCache.Add(update);

                    // If we already received the message that was part of this trip, update it now:
                    var message = _messageListControl?.MessageService?.GetMessageByTransactionId(update.LinkedMessageId, Directions.Incoming);
                    AddTripDueToTrackingMessage(message);
                }
            }
        }

        /// <summary>
        /// Returns true when the update must be ignored. Hospital-only trips are never blocked, so
        /// they can be recreated. Ambulance-only updates are swallowed silently. Any other matching
        /// update is swallowed and answered with another request to the sender to stop.
        /// </summary>
        private bool HandleUpdatesForPermanentlyRemovedTrips(TripUpdate update)
        {
            var permanentlyRemovedTrip = GetTrip(update, _permanentlyRemovedTrips);

            if (permanentlyRemovedTrip == null)
            {
                return false;
            }

            if (permanentlyRemovedTrip.IsHospitalOnlyTrip)
            {
                return false;
            }

            _logger.Log(LogLevel.Trace, $"Received update for permanently removed trip: {update}");

            if (permanentlyRemovedTrip.IsAmbulanceOnlyTrip)
            {
                return true;
            }

            AskRemoteDeviceToStopSendingTrackingUpdates(permanentlyRemovedTrip);
            return true;
        }

        /// <summary>
        /// Matches by trip GUID first and falls back to the linked message or case id. Passing null
        /// searches Trips; passing _permanentlyRemovedTrips searches the removed ones.
        /// </summary>
        private Trip GetTrip(TripUpdate update, List<Trip> trips = null)
        {
            return GetTripByGuid(update.TripGuid, trips) ??
                   GetTripByLinkedMessageOrCaseId(update.LinkedMessageOrCaseId, trips);
        }

        private Trip GetTripByGuid(string tripGuid, List<Trip> trips = null)
        {
            if (tripGuid == null)
            {
                return null;
            }
            
            return (trips ?? Trips).FirstOrDefault(t => t.Guid == tripGuid);
        }

        /// <summary>
        /// A null id returns null, so trips without a linked id are never matched through this
        /// path.
        /// </summary>
        private Trip GetTripByLinkedMessageOrCaseId(int? linkedMessageOrCaseId, List<Trip> trips = null)
        {
            if (linkedMessageOrCaseId == null)
            {
                return null;
            }
            
            return (trips ?? Trips).FirstOrDefault(t => t.LinkedCaseOrMessageId == linkedMessageOrCaseId);
        }

        /// <summary>
        /// Returns the first trip whose linked case id matches, or null.
        /// </summary>
        public Trip GetTripByCaseId(int caseId)
        {
            return Trips.FirstOrDefault(t => t.LinkedCaseId == caseId);
        }

        public void RemoveTrip(int linkedMessageOrCaseId, TripRemovalReason reason)
        {
            RemoveTrip(GetTripByLinkedMessageOrCaseId(linkedMessageOrCaseId), reason);
        }

        public void RemoveTrip(string tripGuid, TripRemovalReason reason)
        {
            RemoveTrip(GetTripByGuid(tripGuid), reason);
        }

        /// <summary>
        /// Steps in order: stop GPS if no other trip needs it, drop the trip from the list, record
        /// a permanent removal, clear its cached update and notify alerts. After that it asks the
        /// remote sender to stop (except on logout), ends the outbound broadcast if this was the
        /// outbound trip, and finally raises TripRemoved so subscribers see the finished state.
        /// </summary>
        public void RemoveTrip(Trip trip, TripRemovalReason reason)
        {
            if (trip == null)
            {
                return;
            }

            _logger.Log(LogLevel.Info, $"Remove Trip: TripGuid = {trip.Guid} (reason: {reason})");

            // A removal stops GPS unless the local position is always shown or another remaining
            // trip still needs local GPS positions. StartedAnotherTrip
            // is exempt because the new outbound trip needs GPS right away.
            if (Globals.Settings.Tracking.AlwaysShowLocalDevicePositionOnMap == false &&
                reason != TripRemovalReason.StartedAnotherTrip &&
                !Trips.Any(t => t != trip && (t.IsOutbound || t.IsAmbulanceOnlyTrip)))
            {
                _gpsService.Stop();
            }

            Trips.Remove(trip);

            UpdatePermanentlyRemovedTrips(trip, reason);

            _tripUpdateCache.Remove(trip.LinkedMessageId);

            _alertManager?.OnAmbulanceRemoved(trip);

            // On logout no stop request is sent, so the senders keep broadcasting for the next
            // session.
            if (reason != TripRemovalReason.UserLoggedOut)
            {
                AskRemoteDeviceToStopSendingTrackingUpdates(trip);
            }

            // The mapped reason decides whether receivers get a stopped message and whether the
            // saved outbound trip is cleared.
            if (trip == OutboundTrip)
            {
                StopSendingTrackingUpdates(TripRemovalReasonToStopSendingTrackingReason(reason));
            }

            TripRemoved?.Invoke(trip);
        }

        /// <summary>
        /// Removals caused by the remote side, by logout or with reason None are not remembered, so
        /// later updates can bring the trip back. The same holds for an ambulance-only pseudo trip
        /// replaced by a new outbound trip. Since &amp;&amp; binds tighter than ||, the last line
        /// is one combined condition. Example: a click on the stop button is remembered, and
        /// further updates for that GUID are swallowed.
        /// </summary>
        private void UpdatePermanentlyRemovedTrips(Trip trip, TripRemovalReason reason)
        {
            if (reason == TripRemovalReason.ReceivedStopSendingTrackingUpdatesMessage ||
                reason == TripRemovalReason.ReceivedStoppedSendingTrackingUpdatesMessage ||
                reason == TripRemovalReason.None ||
                reason == TripRemovalReason.UserLoggedOut ||
                trip.IsAmbulanceOnlyTrip && reason == TripRemovalReason.StartedAnotherTrip)
            {
                return;
            }

            _permanentlyRemovedTrips.Add(trip);
        }

        /// <summary>
        /// Maps each removal reason to the stop reason of the same name. Any reason not listed,
        /// such as None, ReceivedStoppedSendingTrackingUpdatesMessage or
        /// ReceivedDeviceUpdateWithEmptyCoordinates, becomes Undefined.
        /// </summary>
        private StoppedSendingTrackingUpdatesReason TripRemovalReasonToStopSendingTrackingReason(TripRemovalReason reason)
        {
            switch (reason)
            {
                case TripRemovalReason.UserDeletedTrip:
                    return StoppedSendingTrackingUpdatesReason.UserDeletedTrip;

                case TripRemovalReason.ClickedStopTrackingButton:
                    return StoppedSendingTrackingUpdatesReason.ClickedStopTrackingButton;

                case TripRemovalReason.AmbulanceArrived:
                    return StoppedSendingTrackingUpdatesReason.AmbulanceArrived;

                case TripRemovalReason.StartedAnotherTrip:
                    return StoppedSendingTrackingUpdatesReason.StartedAnotherTrip;

                case TripRemovalReason.UserLoggedOut:
                    return StoppedSendingTrackingUpdatesReason.UserLoggedOut;

                case TripRemovalReason.DeletedLinkedMidatraMessage:
                    return StoppedSendingTrackingUpdatesReason.DeletedLinkedMidatraMessage;

                case TripRemovalReason.DeletedLinkedCase:
                    return StoppedSendingTrackingUpdatesReason.DeletedLinkedCase;

                case TripRemovalReason.ClosedLinkedCase:
                    return StoppedSendingTrackingUpdatesReason.ClosedLinkedCase;

                case TripRemovalReason.StopTrackingEvent:
                    return StoppedSendingTrackingUpdatesReason.StopTrackingEvent;

                case TripRemovalReason.DeletedTrackingEvent:
                    return StoppedSendingTrackingUpdatesReason.DeletedTrackingEvent;

                case TripRemovalReason.StaleTrip:
                    return StoppedSendingTrackingUpdatesReason.StaleTrip;
                
                case TripRemovalReason.ReceivedStopSendingTrackingUpdatesMessage:
                    return StoppedSendingTrackingUpdatesReason.ReceivedStopSendingTrackingUpdatesMessage;

                default:
                    return StoppedSendingTrackingUpdatesReason.Undefined;
            }
        }

        /// <summary>
        /// The linked id is treated as a server case id. The display name prefers the device alias
        /// from the message list and falls back to the case creator's name. Subject and priority
        /// are copied only when the case exists locally.
        /// </summary>
        private void ApplyCaseInfo(TripUpdate update)
        {
            var @case = _caseService?.GetCaseWithoutEvents(update.LinkedCaseId, usingServerId: true);

            // Since for cases there are no Messages, we still want to derive the device name from the message list
            update.AmbulanceDisplayName = _messageListControl?.GetDeviceById(update.AmbulanceDeviceId)?.Alias ??
                                          @case?.CreatedByDisplayName;

            if (@case == null)
            {
                return;
            }
            update.MessageSubject = @case.TripSubject;
            update.Priority = (Priorities)@case.Priority;
        }

        /// <summary>
        /// Refreshes only a trip that is already linked to this server case id, and routes the
        /// rebuilt update through UpdateTrip.
        /// </summary>
        public void OnCaseChanged(Case @case)
        {
            if (@case == null)
            {
                return;
            }

            var trip = GetTripByLinkedMessageOrCaseId(@case.ServerId);
            if (trip != null)
            {
                UpdateTrip(_tripUpdateFactory.Build(@case));
            }
        }

        /// <summary>
        /// Only a Closed status ends a trip here, and only the outbound one.
        /// </summary>
        private void CaseStatusChanged(Case @case)
        {
            if (@case.StatusId == CaseStatusId.Closed)
            {
                RemoveOutboundCaseTrip(@case.ServerId, TripRemovalReason.ClosedLinkedCase);
            }
        }

        /// <summary>
        /// Acts only when the outbound trip is linked to this case. A Stop event for an outbound
        /// trip that has already arrived leaves the trip in place. Every other reason removes it.
        /// </summary>
        private void RemoveOutboundCaseTrip(int serverCaseId, TripRemovalReason reason)
        {
            if (OutboundTrip?.LinkedCaseId == serverCaseId)
            {
                if (OutboundTrip.IsArrived && reason == TripRemovalReason.StopTrackingEvent)
                {
                    return;
                }

                RemoveTrip(OutboundTrip, reason);
            }
        }

        /// <summary>
        /// Lets callers check whether a case trip was removed for good, so they avoid recreating
        /// it.
        /// </summary>
        public bool IsCaseTripPermanentlyRemoved(int caseId)
        {
            return _permanentlyRemovedTrips.Any(trip => trip.LinkedCaseId == caseId);
        }

        /// <summary>
        /// A message trip whose ambulance is this device opens the outgoing copy of the message;
        /// any other opens the incoming copy. Case trips open the case.
        /// </summary>
        public void OpenLinkedCaseOrMessage(Trip trip)
        {
            if (trip.IsMessageTrip && trip.LinkedMessageId != null)
            {
                _messageListControl?.ShowReadMessageWindow(trip.LinkedMessageId.Value,
                    trip.AmbulanceDeviceId == _authService.LoggedInStandardOrParentAccount.Device.Id
                        ? Directions.Outgoing
                        : Directions.Incoming);
            }
            else if (trip.IsCaseTrip && trip.LinkedCaseId != null)
            {
                _caseListControl?.OpenCase(trip.LinkedCaseId.Value, OpenCaseReason.TrackingScreen);
            }
        }

        #region Sending Trips

        /// <summary>
        /// Returns true when a Start or Stop event was handled, and false for null or any other
        /// subtype. ResumeOutboundTrip uses the result to decide whether to keep the saved state.
        /// If the factory yields no trip, StartSendingTracking returns at its null check.
        /// </summary>
        private async Task<bool> OnUploadedTrackingEvent(TrackingEvent @event)
        {
            if (@event?.SubTypeId == EventSubTypeId.Start)
            {
                var trip = AddTrip(_tripUpdateFactory.Build(@event));
                await StartSendingTracking(trip);
            }
            else if (@event?.SubTypeId == EventSubTypeId.Stop)
            {
                RemoveOutboundCaseTrip(@event.ServerCaseId, TripRemovalReason.StopTrackingEvent);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The single trip this device broadcasts, or null when nothing is being sent.
        /// </summary>
        public Trip OutboundTrip { get; private set; }

        public Action<Trip> StartedSendingTrackingUpdates { get; set; }

        public async Task StartSendingTracking(MessageTrackingInfo messageTrackingInfo)
        {
            var trip = AddTrip(_tripUpdateFactory.Build(messageTrackingInfo));
            await StartSendingTracking(trip);
        }

        /// <summary>
        /// The order matters. The local ambulance pseudo trip and any earlier outbound trip are
        /// removed with StartedAnotherTrip, which keeps GPS running. Removing the earlier trip
        /// clears the saved state, so SaveOutboundTrip must come afterwards. An initial update is
        /// sent at once; the timer then repeats it, and StartedSendingTrackingUpdates is raised
        /// last.
        /// </summary>
        public async Task StartSendingTracking(Trip trip)
        {
            if (trip == null)
            {
                return;
            }

            RemoveTrip(TripUpdateFactory.LocalAmbulanceTripGuid, TripRemovalReason.StartedAnotherTrip);

            if (OutboundTrip != null)
            {
                RemoveTrip(OutboundTrip, TripRemovalReason.StartedAnotherTrip);
            }

            SaveOutboundTrip(trip);

            OutboundTrip = trip;

            // The timer and its handler are created once and reused, so later trips do not add a
            // second handler.
            if (_trackingUpdateTimer == null)
            {
                _trackingUpdateTimer = new Common.Timer();
                _trackingUpdateTimer.Tick += async () =>
                {
                    await TrackingUpdateTimerOnTick();
                };
            }

            // Send initial tracking update
            await SendTrackingUpdate();

            // Start possible timer for more frequent position updates
            if (Globals.Settings.Tracking.TripPositionUpdateIntervalInSeconds > 0)
            {
                _trackingUpdateTimer.StartTimer(Globals.Settings.Tracking.TripPositionUpdateIntervalInSeconds);
            }

            StartedSendingTrackingUpdates?.Invoke(OutboundTrip);
        }

        /// <summary>
        /// Sends only when a GPS fix arrived since the last tick. The flag is cleared before the
        /// await, so a fix that arrives during the send is kept for the next tick.
        /// </summary>
        private async Task TrackingUpdateTimerOnTick()
        {
            if (_hasPositionChangedSinceLastUpdate)
            {
                _hasPositionChangedSinceLastUpdate = false;

                await SendTrackingUpdate();
            }
        }

        public Action<Trip> SentTrackingUpdate { get; set; }

        /// <summary>
        /// Copies the last GPS position into the outbound trip and skips the send when the position
        /// is missing or unknown, or the trip has no hospital device. An ETA is fetched every Nth
        /// update, arrival is worked out, and the message goes to the receiving devices. The update
        /// is then replayed locally through UpdateTrip.
        /// </summary>
        private async Task SendTrackingUpdate()
        {
            if (OutboundTrip == null)
            {
                return;
            }

            OutboundTrip.AmbulancePosition = _gpsService.LastPosition;

            if (OutboundTrip.AmbulancePosition == null || OutboundTrip.AmbulancePosition.IsUnknown ||
                OutboundTrip.HospitalDeviceId == null)
            {
                return;
            }

            var hospitalDeviceId = OutboundTrip.HospitalDeviceId.Value;

            // Determining the ETA (Estimated  time of Arrival) is costing some time, so only do it in the configured
            // intervals (e.g. only every 10th update)
            Mapbox.Eta eta = null;
            // Example: with an interval of 10, UpdateCount 0, 10 and 20 fetch an ETA and the other
            // updates send a null ETA. UpdateCount only grows after a send, so skipped sends do
            // not move the cycle.
            if (Globals.Settings.Tracking.TripEtaUpdateIntervalInTripPositionUpdates > 0 &&
                OutboundTrip.UpdateCount % Globals.Settings.Tracking.TripEtaUpdateIntervalInTripPositionUpdates == 0)
            {
                eta = await GetEta(OutboundTrip.HospitalPosition);
            }

            // Check again if trip is not null anymore, because it may have been reset in the mean time while we
            // were waiting for a positive result from the GetEta() call:
            if (OutboundTrip == null)
            {
                return;
            }

            // Determine arrival state. The arrival position check is only necessary without received ETA (normally just after start of trip).
            bool wasArrived = false;
            // Without a new ETA, wasArrived stays false and arrival rests only on
            // IsCloseToHospital.
            if (eta != null)
            {
                OutboundTrip.SetEta(eta);
                _caseListControl?.OnTripEtaUpdated(OutboundTrip);

                wasArrived = OutboundTrip.EtaInSeconds <= 0;

                // Saves the ETA as an absolute UTC time, so ResumeOutboundTrip can judge it after
                // a restart.
                UpdateOutboundTripETA(eta.DurationInSeconds);
            }
            
            // Send tracking update message
            TrackingUpdateMessage trackingUpdateMessage = new TrackingUpdateMessage
            {
                FromDeviceId = _authService.LoggedInStandardOrParentAccount.Device.Id,
                IsArrived = wasArrived || OutboundTrip.IsCloseToHospital(),
                DestinationDeviceId = hospitalDeviceId,
                EtaInSeconds = eta?.DurationInSeconds,
                IsUsingSnappedCoordinates = eta?.IsUsingSnappedCoordinates,
                LinkedCaseId = OutboundTrip.LinkedCaseId,
                LinkedMessageId = OutboundTrip.LinkedMessageId,
                Latitude = OutboundTrip.AmbulancePosition.Latitude,
                Longitude = OutboundTrip.AmbulancePosition.Longitude,
                Timestamp = OutboundTrip.AmbulancePosition.Timestamp.ToUnixTimeMilliseconds(),
                TripGuid = OutboundTrip.Guid,
                Priority = (int) OutboundTrip.Priority
            };

            // Receiver ids that the device service does not know are left out of the recipients.
            _pubNubService.SendMessageToDevices(trackingUpdateMessage, ToPubNubDevices(OutboundTrip.ReceivingDeviceIds));

            OutboundTrip.UpdateCount++;

            // Simulate local incoming tracking update message, so that local trip gets updated in the same way it is done on other devices
            UpdateTrip(_tripUpdateFactory.Build(trackingUpdateMessage));

            SentTrackingUpdate?.Invoke(OutboundTrip);
        }

        /// <summary>
        /// When snapping is enabled, the recent GPS positions are matched to the road network. The
        /// route duration then runs from the snapped point, or from the last raw position if
        /// snapping gave nothing, to the destination. IsUsingSnappedCoordinates follows the setting
        /// and is set before snapping is tried.
        /// </summary>
        public async Task<Eta> GetEta(GpsPoint destinationPosition)
        {
            // Snap to nearby route coordinates of recent GPS positions (e.g. to make the ETA calculations more stable)
            Eta eta = new Eta();

            GpsPoint snappedPosition = null;
            if (Globals.Settings.Tracking.UseSnappedGpsCoordinatesForEta)
            {
                eta.IsUsingSnappedCoordinates = true;
                snappedPosition = await _mapService.GetSnappedGpsPoint(new MatchingParameters
                {
                    RoutingMode = RoutingMode.DrivingWithNoTraffic,
                    Coordinates = _gpsService.GetRecentPositions(),
                    Radius = Globals.Settings.Tracking.SnapRadiusSizeInMeters,
                    IncludeTimestamps = true,
                    TidyClusters = Globals.Settings.Tracking.TidySnapGpsClusters
                });
            }

            var durationInSeconds = await _mapService.GetRouteDurationInSeconds(new DirectionsParameters
                {
                    StartPosition = snappedPosition ?? _gpsService.LastPosition,
                    EndPosition = destinationPosition,
                    RoutingMode = Globals.Settings.Tracking.TakeTrafficIntoAccountForEta
                        ? RoutingMode.DrivingWithTraffic
                        : RoutingMode.DrivingWithNoTraffic,
                    IncludeRouteCoordinates = false
                });
            eta.DurationInSeconds = durationInSeconds;
            return eta;
        }

        /// <summary>
        /// Null input gives null. Ids with no known device are skipped, so the result may be
        /// shorter than the input or empty.
        /// </summary>
        private List<PubNubSdk.Device> ToPubNubDevices(List<int> deviceIds)
        {
            if (deviceIds == null)
            {
                return null;
            }

            List<PubNubSdk.Device> devices = new List<PubNubSdk.Device>();
            foreach (var deviceId in deviceIds)
            {
                var device = _messageListControl?.MessageService?.DeviceService?.GetDeviceById(deviceId);
                if (device != null)
                {
                    devices.Add(new PubNubSdk.Device{ Id = device.Id, Type = device.Type.ToPubNubDeviceType() });
                }
            }
            return devices;
        }

        /// <summary>
        /// Applies only to the current outbound trip's GUID. The requesting receivers are dropped,
        /// and the trip ends once none remain. Example: receivers [5, 7] and a request from [5]
        /// leave [7] and sending goes on; a later request from [7] empties the list and removes the
        /// trip.
        /// </summary>
        private void ReceivedStopSendingTrackingUpdatesMessage(StopSendingTrackingUpdatesMessage message)
        {
            if (OutboundTrip == null || OutboundTrip.Guid != message.TripGuid)
            {
                return;
            }

            OutboundTrip.ReceivingDeviceIds.RemoveAll(id => message.ReceivingDeviceIds.Contains(id));
            if (OutboundTrip.ReceivingDeviceIds.Count == 0)
            {
                RemoveTrip(OutboundTrip, TripRemovalReason.ReceivedStopSendingTrackingUpdatesMessage);
            }
        }

        public Action<Trip, StoppedSendingTrackingUpdatesReason> StoppedSendingTrackingUpdates { get; set; }

        /// <summary>
        /// OutboundTrip is cleared before the event is raised, so handlers already see no active
        /// trip. The saved state is kept only on logout, so the trip can be resumed later.
        /// </summary>
        public void StopSendingTrackingUpdates(StoppedSendingTrackingUpdatesReason reason)
        {
            _trackingUpdateTimer?.StopTimer();

            Trip trip = OutboundTrip;
            OutboundTrip = null;

            StoppedSendingTrackingUpdates?.Invoke(trip, reason);
            SendStoppedTrackingMessage(trip, reason);

            // Don't clear Outbound trip save here, because when app quits, we want to restore state later
            if (reason != StoppedSendingTrackingUpdatesReason.UserLoggedOut)
            {
                ClearOutboundTripSave();
            }
        }

        /// <summary>
        /// No stopped message is sent when the receivers asked to stop, when the trip arrived, or
        /// on logout. It is also skipped when nobody is listening. Otherwise every known receiver
        /// is told the trip GUID and the reason.
        /// </summary>
        private void SendStoppedTrackingMessage(Trip trip, StoppedSendingTrackingUpdatesReason reason)
        {
            if (reason == StoppedSendingTrackingUpdatesReason.ReceivedStopSendingTrackingUpdatesMessage ||
                reason == StoppedSendingTrackingUpdatesReason.AmbulanceArrived ||
                reason == StoppedSendingTrackingUpdatesReason.UserLoggedOut)
            {
                return;
            }

            if (trip == null || trip.ReceivingDeviceIds.Count == 0)
            {
                return;
            }

            var stoppedSendingTrackingMessage = new StoppedSendingTrackingUpdatesMessage
            {
                TripGuid = trip.Guid,
                Reason = reason
            };

            _pubNubService.SendMessageToDevices(stoppedSendingTrackingMessage,
                ToPubNubDevices(trip.ReceivingDeviceIds));
        }

        /// <summary>
        /// Only trips linked to a message or tracking event can be resumed, so other trips are not
        /// saved. Absent values are stored as 0 or DateTime.MinValue. The ETA is saved as an
        /// absolute UTC time: an EtaInSeconds of 300 becomes now plus 300 seconds.
        /// </summary>
        private void SaveOutboundTrip(Trip trip)
        {
            if (trip.LinkedMessageId == null && trip.LinkedTrackingEventId == null)
            {
                return;
            }

            Properties.Settings.Default.OutboundTripGuid = trip.Guid;
            Properties.Settings.Default.OutboundTripLinkedMessageId = trip.LinkedMessageId ?? 0;
            Properties.Settings.Default.OutboundTripLinkedTrackingEventId = trip.LinkedTrackingEventId ?? 0;
            Properties.Settings.Default.OutboundTripIsArrived = trip.IsArrived;
            Properties.Settings.Default.OutboundTripArrivalTime = trip.ArrivalTime?.ToUniversalTime() ?? DateTime.MinValue;
            Properties.Settings.Default.OutboundTripETA =
                trip.EtaInSeconds == null ? DateTime.MinValue :
                DateTime.UtcNow.AddSeconds(trip.EtaInSeconds.Value);

            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// A null ETA is stored as DateTime.MinValue, which ResumeOutboundTrip treats as no ETA
        /// known.
        /// </summary>
        private void UpdateOutboundTripETA(int? eta)
        {
            Properties.Settings.Default.OutboundTripETA =
                eta == null ? DateTime.MinValue : DateTime.UtcNow.AddSeconds(eta.Value);
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Called from OnTripArrived, so a restarted app applies the arrived-trip time window.
        /// </summary>
        private void UpdateOutboundTripArrived()
        {
            Properties.Settings.Default.OutboundTripIsArrived = true;
            Properties.Settings.Default.OutboundTripArrivalTime = DateTime.UtcNow;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Resets every saved field to the "nothing saved" values that ResumeOutboundTrip checks
        /// against.
        /// </summary>
        private void ClearOutboundTripSave()
        {
            Properties.Settings.Default.OutboundTripGuid = null;
            Properties.Settings.Default.OutboundTripLinkedMessageId = 0;
            Properties.Settings.Default.OutboundTripLinkedTrackingEventId = 0;
            Properties.Settings.Default.OutboundTripIsArrived = false;
            Properties.Settings.Default.OutboundTripArrivalTime = DateTime.MinValue;
            Properties.Settings.Default.OutboundTripETA = DateTime.MinValue;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Nothing is saved when the GUID is empty. A message-linked trip goes to the message
        /// service when it is still within its window; on success the saved state stays. An
        /// event-linked trip is restarted through OnUploadedTrackingEvent. In every other case GPS
        /// may be stopped and the save cleared.
        /// </summary>
        public async Task ResumeOutboundTrip()
        {
            var tripGuid = Properties.Settings.Default.OutboundTripGuid;
            var linkedMessageId = Properties.Settings.Default.OutboundTripLinkedMessageId;
            var linkedTrackingEventId = Properties.Settings.Default.OutboundTripLinkedTrackingEventId;
            var isArrived = Properties.Settings.Default.OutboundTripIsArrived;
            var arrivalTime = Properties.Settings.Default.OutboundTripArrivalTime;
            var eta = Properties.Settings.Default.OutboundTripETA;

            if (string.IsNullOrEmpty(tripGuid))
            {
                return;
            }

            // When a message id is saved but no message service exists, the code falls through to
            // the tracking-event branch.
            if (linkedMessageId != 0)
            {
                if (_messageListControl?.MessageService != null)
                {
                    var resume = false;
                    if (!isArrived)
                    {
                        // Example with a removal time of 600: an ETA 200 seconds in the past gives
                        // 200 < 600 and resumes; a future ETA gives a negative difference and also
                        // resumes; an ETA 700 seconds ago does not.
                        if (eta == DateTime.MinValue ||
                            DateTime.UtcNow - eta < TimeSpan.FromSeconds(_settings.TimeToRemoveArrivedTripInSeconds))
                        {
                            resume = true;
                        }
                    }
                    else if (arrivalTime != DateTime.MinValue && _settings.TimeToRemoveArrivedTripInSeconds > 0 &&
                             DateTime.UtcNow - arrivalTime <
                             TimeSpan.FromSeconds(_settings.TimeToRemoveArrivedTripInSeconds))
                    {
                        resume = true;
                    }

                    if (resume)
                    {
                        if (await _messageListControl.MessageService.HandleTracking(linkedMessageId, tripGuid))
                        {
                            return;
                        }
                    }
                    else if (!Globals.Settings.Tracking.AlwaysShowLocalDevicePositionOnMap)
                    {
                        _gpsService.Stop();
                    }

                    ClearOutboundTripSave();
                    return;
                }
            }
            if (linkedTrackingEventId != 0)
            {
                var @event = _caseService.GetTrackingEventWithCase(linkedTrackingEventId);
                if (@event != null)
                {
                    // The event must be younger than the resume timeout. Example: with 3600
                    // seconds, an event created 1200 seconds ago is restarted and one created 4000
                    // seconds ago is not.
                    if (Globals.Settings.Tracking.OutboundTrackingResumeTimeoutInSeconds > 0 && DateTime.UtcNow - @event.CreatedTime < TimeSpan.FromSeconds(Globals.Settings.Tracking.OutboundTrackingResumeTimeoutInSeconds))
                    {
                        if (await OnUploadedTrackingEvent(@event))
                        {
                            return;
                        }
                    }
                    else if (!Globals.Settings.Tracking.AlwaysShowLocalDevicePositionOnMap)
                    {
                        _gpsService.Stop();
                    }
                }
            }

            ClearOutboundTripSave();
        }

        private void ReceivedTrackingUpdateMessage(TrackingUpdateMessage message)
        {
            UpdateTrip(_tripUpdateFactory.Build(message));
        }

        public void AskRemoteDeviceToStopSendingTrackingUpdates(Trip trip)
        {
            if (trip.IsOutbound)
            {
                // Never stop sending Tracking updates to outbound trips - the receiving device decides when to stop,
                // and not the sending one - or we might break tracking for other receiving devices
                return;
            }

            // PubNub senders get a direct stop request and SignalR senders are handled by the
            // message list. Trips with any other protocol get no request.
            if (trip.Protocol == TripMessageProtocol.PubNub)
            {
                SendStopSendingTrackingUpdatesMessage(trip.Guid, trip.AmbulanceDeviceId);
            }
            else if (trip.Protocol == TripMessageProtocol.SignalR)
            {
                _messageListControl?.SendStopTrackingMessage(trip);
            }
        }

        /// <summary>
        /// Returns without sending when the GUID, auth service, sender id or sender device is
        /// missing, or when no device is logged in. The request names only the local device as the
        /// receiver that wants to stop, and the remote side's handling drops just that receiver.
        /// </summary>
        private void SendStopSendingTrackingUpdatesMessage(string tripGuid, int? sendingDeviceId)
        {
            if (tripGuid == null)
            {
                return;
            }

            if (_authService == null)
            {
                return;
            }

            if (sendingDeviceId == null)
            {
                return;
            }

            var localDevice = _authService.LoggedInStandardOrParentAccount.Device;
            if (localDevice == Device.Null)
            {
                return;
            }

            var device = _messageListControl?.GetDeviceById(sendingDeviceId);
            if (device == null)
            {
                return;
            }

            var message = new StopSendingTrackingUpdatesMessage
            {
                TripGuid = tripGuid,
                ReceivingDeviceIds = new List<int> { localDevice.Id }
            };

            _pubNubService.SendMessageToDevices(message,
                new List<PubNubSdk.Device>
                    { new PubNubSdk.Device{ Id = sendingDeviceId.Value, Type = device.Type.ToPubNubDeviceType() } });
        }

        /// <summary>
        /// The sender ended the trip itself, so the removal is not recorded as permanent and a
        /// later update can recreate the trip.
        /// </summary>
        private void ReceivedStoppedSendingTrackingUpdatesMessage(StoppedSendingTrackingUpdatesMessage message)
        {
            RemoveTrip(GetTripByGuid(message.TripGuid), TripRemovalReason.ReceivedStoppedSendingTrackingUpdatesMessage);
        }

        /// <summary>
        /// Marks the position as changed for the tracking timer and resumes a saved outbound trip
        /// on the first fix after Start. The resume is awaited before the local pseudo trip is
        /// drawn.
        /// </summary>
        private async Task OnGpsPositionChanged(GpsPoint position)
        {
            _hasPositionChangedSinceLastUpdate = true;

            // Check for possible saved outbound trip to resume only when receiving the first position update
            if (_resumeOutboundTripOnNextPositionChange)
            {
                _resumeOutboundTripOnNextPositionChange = false;
                await ResumeOutboundTrip();
            }

            // Draw local position on map already at startup?
            if (Globals.Settings.Tracking.AlwaysShowLocalDevicePositionOnMap)
            {
                var device = _authService.LoggedInStandardOrParentAccount.Device;
                // The local ambulance pseudo trip is drawn only while the account device has no
                // longitude set and no outbound trip is active.
                if (device.Longitude == null && OutboundTrip == null)
                {
                    UpdateTrip(_tripUpdateFactory.Build(position));
                }
            }
        }

        /// <summary>
        /// When GPS is off it is started, waiting for a fix, and stopped again, so this call gives
        /// a one-off position. When GPS is already running, the last known position is returned as
        /// it is.
        /// </summary>
        public GpsPoint GetCurrentPosition()
        {
            if (!_gpsService.IsStarted)
            {
                _gpsService.Start(waitForPosition: true);
                _gpsService.Stop();
            }

            return _gpsService.LastPosition;
        }

        /// <summary>
        /// Rebuilds the hospital pseudo trip from the logged-in device. It is added if missing,
        /// updated if present, and removed when the factory yields no update. Then every trip is
        /// flagged to refresh its hospital position, since the device change may have moved it.
        /// </summary>
        public void DeviceUpdated()
        {
            var hospitalTrip = GetTripByGuid(TripUpdateFactory.LocalHospitalTripGuid);
            var update = _tripUpdateFactory.Build(_authService.LoggedInStandardOrParentAccount.Device);

            if (update != null)
            {
                update.UpdateHospitalPosition = true;

                if (hospitalTrip == null)
                {
                    AddTrip(update);
                }
                else
                {
                    UpdateTrip(update);
                }
            }
            else if (hospitalTrip != null)
            {
                RemoveTrip(hospitalTrip, TripRemovalReason.ReceivedDeviceUpdateWithEmptyCoordinates);
            }
            
            // Make sure every trip updates its hospital position (since
            // the hospital position may have changed due to device updates)
            foreach (var trip in Trips)
            {
                trip.UpdateHospitalPosition = true;
            }
        }

        #endregion Sending Trips
    }
}
