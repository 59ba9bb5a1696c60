/*
 * Holds the live state of one tracked trip between an ambulance device, a hospital device, or
 * both, and turns that state into ETA and map-marker text. The constructor and each later call to
 * Apply merge a TripUpdate into the trip one field at a time, guided by its Update flags. Apply
 * also reloads hospital details from the device service, smooths the ETA, recomputes IsOutbound
 * and the update time, and then checks for arrival. Arrival is latched: SetHasArrived stamps
 * ArrivalTime, raises Arrived, and nothing clears IsArrived. The display helpers measure elapsed
 * time through the injected timer, so their output depends on when they run relative to the last
 * Apply.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using Telranor.eNet.Authorization;
using Telranor.eNet.Common;
using Telranor.eNet.Messenger;
using Telranor.eNet.Tracking.Mapbox;

namespace Telranor.eNet.Tracking
{
    public class Trip
    {
        private readonly ISettings _settings;
        private readonly ITimer _timer;
        /// <summary>
        /// The auth service and message list control may be null; every use of them goes through a
        /// null-conditional access.
        /// </summary>
        private readonly AuthService _authService;
        private readonly MessageListControl _messageListControl;

        /// <summary>
        /// The ETA chosen by SetEta, either a raw snapped duration or the running average; it stays
        /// null until an update carrying an ETA is applied.
        /// </summary>
        private int? _etaInSeconds;
        /// <summary>
        /// Once set to true by the first snapped ETA it is never cleared, so averaging is bypassed
        /// for the rest of the trip.
        /// </summary>
        private bool _isEtaUsingSnappedCoordinates;
        /// <summary>
        /// Window size comes from settings, so only the most recent samples up to that count shape
        /// the smoothed ETA.
        /// </summary>
        private readonly RunningAverager _etaAverager;

        /// <summary>
        /// When both ids are set, the case id wins.
        /// </summary>
        public int? LinkedCaseOrMessageId => LinkedCaseId ?? LinkedMessageId;

        public string Guid { get; set; }
        
        public TripMessageProtocol Protocol { get; set; }

        public bool IsOutbound { get; set; }
        public bool IsInbound => !IsOutbound;

        public TripType TripType { get; set; }
        public bool IsCaseTrip => TripType == TripType.Case;
        public bool IsMessageTrip => TripType == TripType.Message;

        public Priorities Priority { get; set; }

        public int UpdateCount { get; set; }

        public string MessageSubject { get; set; }
        public int? LinkedMessageId { get; set; }
        public int? LinkedCaseId { get; set; }
        
        public int? LinkedTrackingEventId { get; set; }
        public string OnArrivedJsonPath { get; set; }
        public string EtaControlName { get; set; }

        /// <summary>
        /// A trip with neither device id counts as both hospital-only and ambulance-only.
        /// </summary>
        public bool IsHospitalOnlyTrip => AmbulanceDeviceId == null;
        public int? HospitalDeviceId { get; set; }
        public string HospitalDisplayName { get; set; }
        public GpsPoint HospitalPosition { get; set; }
        public double? HospitalArrivedRadiusInFeet { get; set; }

        public bool IsAmbulanceOnlyTrip => HospitalDeviceId == null;
        public int? AmbulanceDeviceId { get; set; }
        public string AmbulanceDisplayName { get; set; } = "";

        public GpsPoint AmbulancePosition { get; set; }

        public int? EtaInSeconds => _etaInSeconds;
        public DateTime? LastEtaUpdate { get; set; }

        /// <summary>
        /// Only SetHasArrived sets this, and nothing resets it, so a trip stays arrived once
        /// marked.
        /// </summary>
        public bool IsArrived { get; private set; }
        public DateTime? ArrivalTime { get; set; }
        public bool IsArrivedAlarmDismissed { get; set; }

        // Forces the hospital details to be reloaded on the next applied update.
        public bool UpdateHospitalPosition { get; set; }

        /// <summary>
        /// Apply replaces this list with the update's own list instead of merging into it.
        /// </summary>
        public List<int> ReceivingDeviceIds { get; set; } = new List<int>();

        /// <summary>
        /// Settings and timer are required; the other services may be null. Passing no update
        /// leaves every property at its default, including an empty Guid.
        /// </summary>
        public Trip(ISettings settings, ITimer timer, AuthService authService, MessageListControl messageListControl, TripUpdate update = null)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _timer = timer ?? throw new ArgumentNullException(nameof(timer));
            _authService = authService;
            _messageListControl = messageListControl;
            _etaAverager = new RunningAverager(_settings.EtaRunningAverageWindowSize);

            // Routing the initial update through Apply means a new trip goes through the same
            // merge, hospital lookup and arrival check as any later update.
            Apply(update);
        }

        public void Apply(TripUpdate update)
        {
            if (update == null)
            {
                return;
            }

            Protocol = update.Protocol;
            if (update.UpdateTripGuid)
            {
                Guid = update.TripGuid;
            }
            // A new GUID is generated only while the trip still has none, so later updates without
            // a GUID keep the existing one.
            if (string.IsNullOrEmpty(Guid))
            {
                var guid = System.Guid.NewGuid();
                Guid = guid.ToString();
            }
            if (update.UpdateTripType)
            {
                TripType = update.TripType;
            }
            if (update.UpdatePriority)
            {
                Priority = update.Priority;
            }
            if (update.UpdateMessageSubject)
            {
                MessageSubject = update.MessageSubject;
            }
            if (update.UpdateLinkedMessageId)
            {
                LinkedMessageId = update.LinkedMessageId;
            }
            if (update.UpdateLinkedCaseId)
            {
                LinkedCaseId = update.LinkedCaseId;
            }
            if (update.UpdateLinkedTrackingEventId)
            {
                LinkedTrackingEventId = update.LinkedTrackingEventId;
            }
            if (update.UpdateOnArrivedJsonPath)
            {
                OnArrivedJsonPath = update.OnArrivedJsonPath;
            }
            if (update.UpdateEtaControlName)
            {
                EtaControlName = update.EtaControlName;
            }
            if (update.UpdateReceivingDeviceIds)
            {
                ReceivingDeviceIds = update.ReceivingDeviceIds;
            }
            // Hospital details are reloaded only when the hospital id actually changes, when the
            // update asks for it, or when the UpdateHospitalPosition flag is set. Repeating the
            // same hospital id therefore skips the device lookup.
            if ((update.UpdateHospitalDeviceId && HospitalDeviceId != update.HospitalDeviceId) || update.UpdateHospitalPosition || UpdateHospitalPosition)
            {
                if (update.UpdateHospitalDeviceId)
                {
                    HospitalDeviceId = update.HospitalDeviceId;
                }
                // A null hospital id looks up device 0. If no device is found, the name and radius
                // become null, but the previous HospitalPosition is kept because it is only
                // assigned when coordinates exist.
                var device = _messageListControl?.MessageService?.DeviceService?.GetDeviceById(HospitalDeviceId ?? 0);
                HospitalDisplayName = device?.Alias;
                // Widens the device's radius to double, keeping null when the device has none.
                HospitalArrivedRadiusInFeet = device?.ArrivedRadiusInFeet == null ? (double?)null : (double)device.ArrivedRadiusInFeet;
                if (device?.Latitude != null && device.Longitude != null)
                {
                    HospitalPosition = new GpsPoint(device.Latitude.Value, device.Longitude.Value);
                }

                // apply when in demo mode
                if (Globals.Settings.Tracking.EnableDemoMode)
                {
                    HospitalDisplayName = "Hospital";
                    HospitalArrivedRadiusInFeet = 500;
                    HospitalPosition = new GpsPoint(40.834914, -74.009508);
                }

                // Clearing the flag makes a forced reload happen once, not on every later update.
                UpdateHospitalPosition = false;
            }
            if (update.UpdateAmbulanceDeviceId)
            {
                AmbulanceDeviceId = update.AmbulanceDeviceId;
            }
            if (update.UpdateAmbulanceDisplayName)
            {
                AmbulanceDisplayName = update.AmbulanceDisplayName;
            }
            if (update.UpdateAmbulancePosition)
            {
                AmbulancePosition = update.AmbulancePosition;
            }
            // SetEta runs before LastEtaUpdate is refreshed below, so its staleness check measures
            // the gap since the previous Apply.
            if (update.UpdateEta)
            {
                SetEta(update.Eta);
            }

            // Without an auth service the trip is never outbound. Outbound means this client is the
            // ambulance on a trip that has both ends.
            IsOutbound = AmbulanceDeviceId == _authService?.LoggedInStandardOrParentAccount.Device.Id && !IsAmbulanceOnlyTrip && !IsHospitalOnlyTrip;
            // The timestamp is refreshed on every Apply, even one without an ETA, so position-only
            // updates also keep the ETA from looking stale.
            LastEtaUpdate = _timer.GetCurrentTime();

            // Local arrival detection runs first; then an explicit arrived flag from the sender
            // can still mark arrival, guarded so Arrived is raised once.
            CalculateHasArrived();
            if (update.UpdateIsArrived && update.IsArrived && !IsArrived)
            {
                SetHasArrived();
            }
        }

        /// <summary>
        /// Snapped durations are used as they come. Otherwise each duration is added to the running
        /// average, which is reset first when the previous update is older than the stale timeout.
        /// For example, with a 60-second timeout, a 90-second gap discards the old samples, so the
        /// new value alone becomes the ETA.
        /// </summary>
        public void SetEta(Eta eta)
        {
            if (eta.IsUsingSnappedCoordinates)
            {
                _isEtaUsingSnappedCoordinates = true;
            }

            if (_isEtaUsingSnappedCoordinates)
            {
                _etaInSeconds = eta.DurationInSeconds;
                return;
            }

            if (IsEtaStale())
            {
                _etaAverager.Reset();
            }

            _etaAverager.Add(eta.DurationInSeconds);
            _etaInSeconds = _etaAverager.GetAverage();
        }

        /// <summary>
        /// Reports false before any update has been applied, because there is no time to measure
        /// from.
        /// </summary>
        public bool IsEtaStale()
        {
            if (LastEtaUpdate == null)
            {
                return false;
            }

            return GetSecondsSinceLastUpdate() > _settings.StaleEtaTimeoutInSeconds;
        }

        /// <summary>
        /// Counts the ETA down by the seconds elapsed since the last update. For example, an ETA of
        /// 300 read 120 seconds later gives 180; the result can go negative.
        /// </summary>
        public int? GetAdjustedEtaInSeconds()
        {
            var etaInSeconds = EtaInSeconds;
            var stalenessInSeconds = GetSecondsSinceLastUpdate();

            return etaInSeconds == null ? (int?)null : etaInSeconds.Value - stalenessInSeconds;
        }

        /// <summary>
        /// Truncates to whole seconds and returns 0 before any update.
        /// </summary>
        private int GetSecondsSinceLastUpdate()
        {
            if (LastEtaUpdate == null)
            {
                return 0;
            }

            return (int)(_timer.GetCurrentTime() - LastEtaUpdate.Value).TotalSeconds;
        }

        /// <summary>
        /// Marks arrival locally only on trips with both ends and only where this client computes
        /// positions itself. Inbound case trips and inbound PubNub trips rely on the ambulance
        /// side's arrived flag instead.
        /// </summary>
        public void CalculateHasArrived()
        {
            if (IsAmbulanceOnlyTrip || IsHospitalOnlyTrip)
            {
                return;
            }

            if (IsArrived)
            {
                return;
            }

            // an update must have been received first
            if (LastEtaUpdate == null)
            {
                return;
            }

            // ambulance updates it's own position, and then sends the update here
            if (IsInbound && IsCaseTrip)
            {
                return;
            }

            // ambulance updates it's own position, and sends the update here via PubNub trip messages
            if (IsInbound && Protocol == TripMessageProtocol.PubNub)
            {
                return;
            }

            // A null ETA compares as false here, so without an ETA only proximity to the hospital
            // can trigger arrival.
            if (EtaInSeconds <= 0 || IsCloseToHospital())
            {
                SetHasArrived();
            }
        }

        /// <summary>
        /// Raises Arrived on every call without checking IsArrived; Apply and CalculateHasArrived
        /// only call it while the trip has not arrived yet.
        /// </summary>
        public void SetHasArrived()
        {
            IsArrived = true;
            ArrivalTime = _timer.GetCurrentTime();

            Arrived?.Invoke(this);
        }

        /// <summary>
        /// Returns false whenever either position or the hospital radius is unknown. Arrival counts
        /// when the distance is within the radius, boundary included.
        /// </summary>
        public bool IsCloseToHospital()
        {
            if (HospitalPosition == null || AmbulancePosition == null || HospitalArrivedRadiusInFeet == null)
            {
                return false;
            }

            var distanceInFeet = AmbulancePosition.GetDistanceToInFeet(HospitalPosition);

            return distanceInFeet <= HospitalArrivedRadiusInFeet;
        }

        /// <summary>
        /// Truncates to whole seconds; null until arrival.
        /// </summary>
        public int? GetSecondsSinceArrival()
        {
            if (ArrivalTime == null)
            {
                return null;
            }

            var delta = _timer.GetCurrentTime() - ArrivalTime.Value;

            return (int)delta.TotalSeconds;
        }

        public string GetEtaHeader()
        {
            if (!IsArrived)
            {
                return "ETA";
            }

            return "Arrived";
        }

        /// <summary>
        /// Shows whole minutes rounded to nearest, a check mark after arrival, "?" before any
        /// update, and "--" when no ETA is known. A stale ETA is counted down by the elapsed time
        /// and gets a "?" suffix.
        /// </summary>
        public string GetEtaBody()
        {
            if (IsArrived)
            {
                return "✔";
            }

            if (LastEtaUpdate == null)
            {
                return "?";
            }

            var suffix = "";
            var etaInSeconds = EtaInSeconds;
            if (IsEtaStale())
            {
                etaInSeconds = GetAdjustedEtaInSeconds();
                suffix = "?";
            }

            if (etaInSeconds == null)
            {
                return "--";
            }

            // Also catches counted-down values that have gone to zero or below, which display as
            // "<1?".
            if (etaInSeconds < 60)
            {
                return "<1" + suffix;
            }

            // Adds 30 seconds before integer division to round to the nearest minute. For example,
            // 150 s gives 180/60 = 3 and 89 s gives 119/60 = 1.
            return ((etaInSeconds + 30) / 60).ToString() + suffix;
        }

        public string GetEtaFooter()
        {
            if (IsArrived)
            {
                var arrivalTimeInSeconds = GetSecondsSinceArrival();

                // For example, 200 seconds after arrival gives "3 min ago".
                return SecondsToFriendlyText(arrivalTimeInSeconds) + " ago";
            }

            return "Minutes";
        }

        /// <summary>
        /// Truncates to the largest unit that fits. For example, 90 gives "1 min", 7200 gives "2
        /// hrs" and 90000 gives "1 days".
        /// </summary>
        private string SecondsToFriendlyText(int? seconds)
        {
            if (seconds == null)
            {
                return "N/A";
            }

            if (seconds < 60)
            {
                return "<1 min";
            }

            if (seconds < 3600)
            {
                return $"{(int)TimeSpan.FromSeconds(seconds.Value).TotalMinutes} min";
            }

            if (seconds < 86400)
            {
                return $"{(int)TimeSpan.FromSeconds(seconds.Value).TotalHours} hrs";
            }

            return $"{(int)TimeSpan.FromSeconds(seconds.Value).TotalDays} days";
        }

        /// <summary>
        /// Hospital markers show only the hospital name. Ambulance markers append the ETA body when
        /// the trip has a hospital, such as "Unit 5 (3 min)", or "Unit 5 (✔ arrived)" once arrived.
        /// </summary>
        public string GetMarkerText(MarkerType type)
        {
            if (type == MarkerType.Hospital)
            {
                return HospitalDisplayName;
            }

            var text = AmbulanceDisplayName;

            if (IsAmbulanceOnlyTrip)
            {
                return text;
            }

            if (IsArrived)
            {
                text += " (" + GetEtaBody() + " arrived)";
            }
            else
            {
                text += " (" + GetEtaBody() + " min)";
            }

            return text;
        }

        /// <summary>
        /// Hospital pins are always blue; ambulance pins are colored by priority, and any other
        /// priority value falls back to blue.
        /// </summary>
        public string GetMarkerImage(MarkerType type)
        {
            if (type == MarkerType.Hospital)
            {
                return "hospital_pin_blue_128x128.png";
            }

            switch (Priority)
            {
                case Messenger.Priorities.Low:
                    return "ambulance_pin_green_128x128.png";

                case Messenger.Priorities.Medium:
                    return "ambulance_pin_yellow_128x128.png";

                case Messenger.Priorities.High:
                    return "ambulance_pin_red_128x128.png";

                default:
                    return "ambulance_pin_blue_128x128.png";
            }
        }

        /// <summary>
        /// Returns null for marker types other than ambulance and hospital.
        /// </summary>
        public GpsPoint GetMarkerPosition(MarkerType type)
        {
            switch (type)
            {
                case MarkerType.Ambulance:
                    return AmbulancePosition;

                case MarkerType.Hospital:
                    return HospitalPosition;
            }

            return null;
        }

        /// <summary>
        /// Returns null for marker types other than ambulance and hospital.
        /// </summary>
        public int? GetMarkerDeviceId(MarkerType type)
        {
            switch (type)
            {
                case MarkerType.Ambulance:
                    return AmbulanceDeviceId;

                case MarkerType.Hospital:
                    return HospitalDeviceId;
            }

            return null;
        }

        /// <summary>
        /// Invoked with this trip by SetHasArrived; a public field, so subscribers may also replace
        /// it.
        /// </summary>
        public Action<Trip> Arrived;
    }
}
