/*
 * Converts each kind of tracking input into a TripUpdate that Trip.Apply merges into a trip. The
 * inputs are PubNub tracking messages, SignalR trip events, messenger messages with the ETA and
 * coordinates embedded in their text, message tracking info, cases, tracking events, a hospital
 * device, or the local GPS position. Most overloads return null when their input lacks the data
 * they need, so callers must check for null. Device names and hospital lookups go through the
 * optional message list control; the local-position overload reads the logged-in account from the
 * auth service. Two fixed GUID strings key the trips built locally for a lone hospital or a lone
 * ambulance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;
using Telranor.eNet.SignalR;
using Telranor.eNet.Tracking.Gps;
using Telranor.eNet.Workflow.Database.Entities;
using NLog;
using PubNubSdk.Messages;
using Message = Telranor.eNet.Messenger.Message;

namespace Telranor.eNet.Tracking
{
    public class TripUpdateFactory
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Fixed trip GUID for the local hospital-only trip, so repeated builds merge into the same
        /// trip.
        /// </summary>
        public static readonly string LocalHospitalTripGuid = "00000000-0000-0000-0000-000000000000";
        /// <summary>
        /// Fixed trip GUID for the local ambulance-only trip, so each new position updates the same
        /// trip.
        /// </summary>
        public static readonly string LocalAmbulanceTripGuid = "11111111-1111-1111-1111-111111111111";

        private readonly AuthService _authService;
        private readonly MessageListControl _messageListControl;
        private readonly IGpsService _gpsService;

        public TripUpdateFactory(AuthService authService, MessageListControl messageListControl, IGpsService gpsService)
        {
            _authService = authService;
            _messageListControl = messageListControl;
            _gpsService = gpsService;
        }

        /// <summary>
        /// Returns null unless the message carries both coordinates. The trip becomes a case trip
        /// when a case id is present and a message trip otherwise. The destination device is both
        /// the hospital and the sole receiver.
        /// </summary>
        public TripUpdate Build(TrackingUpdateMessage message)
        {
            if (message.Latitude == null || message.Longitude == null)
                return null;

            var update = new TripUpdate();

            update.Protocol = TripMessageProtocol.PubNub;
            update.TripGuid = message.TripGuid;
            update.TripType = message.LinkedCaseId == null ? TripType.Message : TripType.Case;

            if (message.Priority != null) update.Priority = (Priorities)message.Priority.Value;
            if (message.LinkedMessageId != null) update.LinkedMessageId = message.LinkedMessageId.Value;
            if (message.LinkedCaseId != null) update.LinkedCaseId = message.LinkedCaseId.Value;

            update.AmbulanceDeviceId = message.FromDeviceId;
            update.ReceivingDeviceIds = new List<int> { message.DestinationDeviceId };
            update.HospitalDeviceId = message.DestinationDeviceId;

            // The alias is null when no message list control is present or the device is not
            // found.
            update.AmbulanceDisplayName = _messageListControl?.GetDeviceById(message.FromDeviceId)?.Alias;
            update.AmbulancePosition = new GpsPoint(message.Latitude.Value, message.Longitude.Value);
            if (message.EtaInSeconds != null)
            {
                update.Eta = new Mapbox.Eta
                {
                    DurationInSeconds = message.EtaInSeconds.Value,
                    IsUsingSnappedCoordinates = message.IsUsingSnappedCoordinates ?? false,
                };
            }
            // A missing flag counts as not arrived.
            update.IsArrived = (message.IsArrived == true);

            return update;
        }

        /// <summary>
        /// Returns null for a null device, and also for a device missing coordinates or an arrival
        /// radius unless demo mode is on. Only the hospital id is set; Trip.Apply then loads the
        /// name, radius and position from the device service.
        /// </summary>
        public TripUpdate Build(Device device)
        {
            if (device == null || ((device.Latitude == null || device.Longitude == null || device.ArrivedRadiusInFeet == null) && !Globals.Settings.Tracking.EnableDemoMode))
                return null;

            var update = new TripUpdate();

            update.Protocol = TripMessageProtocol.None; 
            update.TripGuid = LocalHospitalTripGuid;
            update.TripType = TripType.HospitalOnly;
            update.Priority = Priorities.Undefined;

            update.HospitalDeviceId = device.Id;

            return update;
        }

        /// <summary>
        /// Builds the local ambulance-only trip from a GPS fix, using the logged-in device as the
        /// ambulance and falling back to "Local" when it has no alias.
        /// </summary>
        public TripUpdate Build(GpsPoint position)
        {
            var update = new TripUpdate();

            update.Protocol = TripMessageProtocol.None;
            update.TripGuid = LocalAmbulanceTripGuid;
            update.TripType = TripType.AmbulanceOnly;
            update.Priority = Priorities.Undefined;
            update.MessageSubject = $"Position: {position.Latitude},{position.Longitude}";

            update.AmbulanceDeviceId = _authService.LoggedInStandardOrParentAccount.Device.Id;
            update.AmbulanceDisplayName = _authService.LoggedInStandardOrParentAccount.Device.Alias ?? "Local";
            update.AmbulancePosition = position;

            return update;
        }

        /// <summary>
        /// Accepts only messages whose subject ends with an ETA tag and whose body holds a
        /// coordinate line. Either parse failing returns null. The subject is stored with the tag
        /// removed, and the sender becomes the ambulance while the recipient becomes the hospital.
        /// </summary>
        public TripUpdate Build(Message message)
        {
            if (message?.Subject == null || message.Text == null)
            {
                return null;
            }

            int etaInSeconds;
            string subject;
            if (!ExtractEtaInSecondsFromSubject(message.Subject, out etaInSeconds, out subject))
            {
                return null;
            }

            GpsPoint position;
            string body;
            if (!ExtractPositionFromBody(message.Text, out position, out body))
            {
                return null;
            }

            var update = new TripUpdate();
            update.Protocol = TripMessageProtocol.SignalR;
            update.TripType = TripType.Message;
            update.LinkedMessageId = message.TransactionId;
            update.Priority = message.Priority;
            update.HospitalDeviceId = message.Recipient.Id;
            update.AmbulanceDeviceId = message.Sender.Id;
            update.AmbulanceDisplayName = message.Header.Sender.Alias;
            update.MessageSubject = subject;
            update.AmbulancePosition = position;
            update.Eta = new Mapbox.Eta
            {
                DurationInSeconds = etaInSeconds
            };

            return update;
        }

        /// <summary>
        /// Reads a trailing tag such as "(ETA: 5min)" or "(ETA: 45sec)", converting minutes to
        /// seconds, and cuts the subject at the tag. For example, "Going (ETA: 5min)" gives 300 and
        /// "Going ". A missing tag, or digits too long for an int, returns false.
        /// </summary>
        public static bool ExtractEtaInSecondsFromSubject(string messageSubject, out int etaInSeconds, out string subjectWithoutEta)
        {
            etaInSeconds = 0;
            subjectWithoutEta = null;

            if (messageSubject == null)
            {
                return false;
            }

            var match = Regex.Match(messageSubject, @"\(ETA: (\d+)(min|sec)\)$");
            if (match.Success)
            {
                if (!int.TryParse(match.Groups[1].Value, out etaInSeconds))
                {
                    return false;
                }

                if (match.Groups[2].Value == "min")
                {
                    etaInSeconds = etaInSeconds * 60;
                }

                subjectWithoutEta = messageSubject.Remove(match.Index);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the first line that is exactly a decimal "lat,lon" pair, optionally followed by a
        /// carriage return, and parses it with invariant culture. For example, a body
        /// "Note\n12.5,-3.25\nMore" yields 12.5, -3.25 and "Note\n"; everything from the coordinate
        /// line onward is dropped.
        /// </summary>
        public static bool ExtractPositionFromBody(string messageText, out GpsPoint position, out string bodyWithoutPosition)
        {
            position = null;
            bodyWithoutPosition = null;

            if (messageText == null)
            {
                return false;
            }

            var regex = new Regex(@"^(\-?\d+\.?\d*),(\-?\d+\.?\d*)\r?$", RegexOptions.Multiline);
            var match = regex.Match(messageText);
            if (match.Success)
            {
                double lat;
                if (!double.TryParse(match.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out lat))
                {
                    return false;
                }

                double lon;
                if (!double.TryParse(match.Groups[2].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out lon))
                {
                    return false;
                }

                position = new GpsPoint(lat, lon);
                bodyWithoutPosition = messageText.Remove(match.Index);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Requires the destination device to exist with coordinates, logging an error and
        /// returning null otherwise. The ambulance position is the GPS service's last fix.
        /// </summary>
        public TripUpdate Build(MessageTrackingInfo message)
        {
            var device = _messageListControl?.MessageService?.DeviceService?.GetDeviceById(message.DestinationDeviceId);

            if (device?.Latitude == null || device?.Longitude == null)
            {
                _logger.Error($"Cannot start tracking to device #{device?.Id}, because it does not have coordinates defined");
                return null;
            }

            // The return value is not checked. When no ETA tag is found the out subject stays
            // null, and the full subject is used below.
            ExtractEtaInSecondsFromSubject(message.MessageSubject, out var etaInSeconds, out var subject);
            var update = new TripUpdate()
            {
                Protocol = TripMessageProtocol.PubNub,
                TripType = TripType.Message,

                AmbulanceDeviceId = message.TrackedDeviceId,
                AmbulanceDisplayName = message.TrackedDeviceDisplayName,
                AmbulancePosition = _gpsService.LastPosition,

                HospitalDeviceId = message.DestinationDeviceId,
                ReceivingDeviceIds = new List<int> { message.DestinationDeviceId },

                MessageSubject = subject ?? message.MessageSubject,
                LinkedMessageId = message.TransactionId,
                Priority = (Priorities)message.Priority
            };
            // A null trip GUID is left unset, so Trip.Apply keeps its own GUID or generates one.
            if (message.TripGuid != null)
            {
                update.TripGuid = message.TripGuid;
            }
            return update;
        }

        /// <summary>
        /// Accepts only SignalR trip events with fields. A missing required field, an unparsable
        /// number or boolean, or a null value is caught, logged, and turns into a null result.
        /// </summary>
        public TripUpdate Build(ISignalrMessage message)
        {
            if (message == null ||
                message.MessageType != SignalR.MessageType.TripEvent || message.Fields == null)
            {
                return null;
            }

            TripUpdate update;
            try
            {
                update = new TripUpdate
                {
                    Protocol = TripMessageProtocol.SignalR,
                    AmbulanceDeviceId = int.Parse(message.Fields[SignalrParser.FieldTypeToName(FieldType.SendingDeviceId)]),
                    ReceivingDeviceIds = StringToIntegerList(message.Fields[SignalrParser.FieldTypeToName(FieldType.ReceivingDeviceIds)]),
                    AmbulancePosition = StringToGpsPoint(message.Fields[SignalrParser.FieldTypeToName(FieldType.Latitude)], message.Fields[SignalrParser.FieldTypeToName(FieldType.Longitude)]),
                    IsArrived = message.EventType == EventType.Arrived
                };

                // The destination id and ETA are optional: values that do not parse are simply
                // left off the update.
                var hospitalDeviceId = StringToNullableInteger(message.Fields[SignalrParser.FieldTypeToName(FieldType.TripDestinationDeviceId)]);
                if (hospitalDeviceId != null)
                {
                    update.HospitalDeviceId = hospitalDeviceId.Value;
                }

                int? etaInSeconds = StringToNullableInteger(message.Fields[SignalrParser.FieldTypeToName(FieldType.EtaInSeconds)]);
                if (etaInSeconds != null)
                {
                    update.Eta = new Mapbox.Eta
                    {
                        DurationInSeconds = etaInSeconds.Value
                    };
                }

                // The snapped flag is applied only when an ETA is present, since it describes that
                // ETA.
                if (message.Fields.ContainsKey(SignalrParser.FieldTypeToName(FieldType.IsUsingSnappedCoordinates)) && update.Eta != null)
                {
                    update.Eta.IsUsingSnappedCoordinates = bool.Parse(message.Fields[SignalrParser.FieldTypeToName(FieldType.IsUsingSnappedCoordinates)]);
                }

                // Without the case flag the event is treated as a message trip.
                if (message.Fields.ContainsKey(SignalrParser.FieldTypeToName(FieldType.IsCaseTrip)))
                {
                    update.TripType = bool.Parse(message.Fields[SignalrParser.FieldTypeToName(FieldType.IsCaseTrip)]) ? TripType.Case : TripType.Message;
                }
                else
                {
                    update.TripType = TripType.Message;
                }

                // The same trip id becomes the linked message id or the linked case id, depending
                // on the trip type chosen above.
                var tripId = int.Parse(message.Fields[SignalrParser.FieldTypeToName(FieldType.TripId)]);
                if (update.IsMessageTrip)
                {
                    update.LinkedMessageId = tripId;
                }
                if (update.IsCaseTrip)
                {
                    update.LinkedCaseId = tripId;
                }
            }
            catch (FormatException ex)
            {
                _logger.Error(ex, "Error parsing incoming SignalR message!");
                return null;
            }
            catch (ArgumentNullException ex)
            {
                _logger.Error(ex, "Error parsing incoming SignalR message!");
                return null;
            }
            catch (KeyNotFoundException ex)
            {
                _logger.Error(ex, "Error parsing incoming SignalR message!");
                return null;
            }

            return update;
        }

        /// <summary>
        /// Skips empty and non-numeric entries. For example, "3,,x,7" gives [3, 7].
        /// </summary>
        private static List<int> StringToIntegerList(string stringToConvert)
        {
            var list = new List<int>();

            var stringValues = stringToConvert.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var stringValue in stringValues)
            {
                int intValue;
                if (int.TryParse(stringValue, out intValue))
                {
                    list.Add(intValue);
                }
            }

            return list;
        }
        /// <summary>
        /// Null or non-numeric text gives null.
        /// </summary>
        private static int? StringToNullableInteger(string stringToConvert)
        {
            int intValue;
            if (int.TryParse(stringToConvert, out intValue))
            {
                return intValue;
            }
            return null;
        }
        /// <summary>
        /// Any parse failure, including a null value, gives null.
        /// </summary>
        private static GpsPoint StringToGpsPoint(string latitude, string longitude)
        {
            try
            {
                return new GpsPoint(double.Parse(latitude, CultureInfo.InvariantCulture), double.Parse(longitude, CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Carries only the case id, creator name, subject and priority; protocol, trip type and
        /// devices are left at their defaults.
        /// </summary>
        public TripUpdate Build(Case @case)
        {
            if (@case == null)
            {
                return null;
            }

            var update = new TripUpdate
            {
                LinkedCaseId = @case.ServerId,
                AmbulanceDisplayName = @case.CreatedByDisplayName,
                MessageSubject = @case.TripSubject,
                Priority = (Priorities)@case.Priority
            };

            return update;
        }

        /// <summary>
        /// Requires a destination device, which becomes both the hospital and the sole receiver.
        /// Priority falls back to Undefined when the event has no case.
        /// </summary>
        public TripUpdate Build(TrackingEvent @event)
        {
            if (@event?.DestinationDeviceId == null)
            {
                return null;
            }

            var update = new TripUpdate()
            {
                Protocol = TripMessageProtocol.PubNub,

                TripType = TripType.Case,
                Priority = (Priorities)(@event.Case?.Priority ?? Priority.Undefined),
                MessageSubject = @event.Case?.TripSubject,
                LinkedCaseId = @event.ServerCaseId,
                LinkedTrackingEventId = @event.ServerId,
                OnArrivedJsonPath = @event.OnArrivedJsonPath,
                EtaControlName = @event.EtaControlName,

                HospitalDeviceId = @event.DestinationDeviceId.Value,
                AmbulanceDeviceId = @event.CreatedByDeviceId,
                AmbulanceDisplayName = _messageListControl?.GetDeviceById(@event.CreatedByDeviceId)?.Alias,
                ReceivingDeviceIds = new List<int> { @event.DestinationDeviceId.Value }
            };

            return update;
        }
    }
}
