/*
 * Describes a partial change to a trip. Each property's setter stores the value and raises a
 * matching Update flag. A consumer can therefore tell a supplied field, even one with a default
 * value such as 0, false or null, from one that was left out. The flags are public, and the class
 * itself never clears them. ToString lists only the flagged fields, in a fixed order, for logging.
 * LinkedMessageOrCaseId picks whichever linked id was supplied.
 */
using Telranor.eNet.Messenger;
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Text;
using Telranor.eNet.Tracking.Mapbox;
using NLog;

namespace Telranor.eNet.Tracking
{
    public class TripUpdate
    {
        public TripMessageProtocol Protocol
        {
            get => _protocol;
            set
            {
                // Assigning any value, including the one already held, raises the flag.
                _protocol = value;
                UpdateProtocol = true;
            }
        }
        /// <summary>
        /// The flag is settable directly, so a caller can raise or clear it without changing the
        /// value.
        /// </summary>
        public bool UpdateProtocol { get; set; }

        public string TripGuid
        {
            get => _tripGuid;
            set
            {
                _tripGuid = value;
                UpdateTripGuid = true;
            }
        }
        public bool UpdateTripGuid { get; set; }

        public TripType TripType
        {
            get => _tripType;
            set
            {
                _tripType = value;
                UpdateTripType = true;
            }
        }
        public bool UpdateTripType { get; set; }

        /// <summary>
        /// These read TripType whether or not it was supplied, so on an update without a trip type
        /// they compare the field's default value.
        /// </summary>
        public bool IsCaseTrip => TripType == TripType.Case;

        public bool IsMessageTrip => TripType == TripType.Message;

        public bool IsAmbulanceOnlyTrip => TripType == TripType.AmbulanceOnly;

        public bool IsHospitalOnlyTrip => TripType == TripType.HospitalOnly;

        public Priorities Priority
        {
            get => _priority;
            set
            {
                _priority = value;
                UpdatePriority = true;
            }
        }
        public bool UpdatePriority { get; set; }

        public string MessageSubject
        {
            get => _messageSubject;
            set
            {
                // A null subject still counts as supplied once it is assigned.
                _messageSubject = value;
                UpdateMessageSubject = true;
            }
        }
        public bool UpdateMessageSubject { get; set; }

        public int LinkedMessageId
        {
            get => _linkedMessageId;
            set
            {
                // When both are supplied, LinkedMessageId takes precedence over LinkedCaseId in
                // LinkedMessageOrCaseId.
                _linkedMessageId = value;
                UpdateLinkedMessageId = true;
            }
        }
        public bool UpdateLinkedMessageId { get; set; }

        public int LinkedCaseId
        {
            get => _linkedCaseId;
            set
            {
                _linkedCaseId = value;
                UpdateLinkedCaseId = true;
            }
        }

        public bool UpdateLinkedCaseId
        {
            get;
            set;
        }

        /// <summary>
        /// Kept separate from the other two; LinkedMessageOrCaseId never returns this id.
        /// </summary>
        public int LinkedTrackingEventId
        {
            get => _linkedTrackingEventId;
            set
            {
                _linkedTrackingEventId = value;
                UpdateLinkedTrackingEventId = true;
            }
        }
        public bool UpdateLinkedTrackingEventId { get; set; }

        public string OnArrivedJsonPath
        {
            get => _onArrivedJsonPath;
            set
            {
                _onArrivedJsonPath = value;
                UpdateOnArrivedJsonPath = true;
            }
        }
        public bool UpdateOnArrivedJsonPath { get; set; }

        public string EtaControlName
        {
            get => _etaControlName;
            set
            {
                _etaControlName = value;
                UpdateEtaControlName = true;
            }
        }
        public bool UpdateEtaControlName { get; set; }

        public List<int> ReceivingDeviceIds
        {
            get => _receivingDeviceIds;
            set
            {
                // The list is stored by reference, so later changes the caller makes to that list
                // show in this update.
                _receivingDeviceIds = value;
                UpdateReceivingDeviceIds = true;
            }
        }
        public bool UpdateReceivingDeviceIds { get; set; }
        
        /// <summary>
        /// With the flag, a hospital device id of 0 can be told apart from no id given.
        /// </summary>
        public int HospitalDeviceId
        {
            get => _hospitalDeviceId;
            set
            {
                _hospitalDeviceId = value;
                UpdateHospitalDeviceId = true;
            }
        }
        public bool UpdateHospitalDeviceId { get; set; }

        /// <summary>
        /// A bare flag: no setter in this class raises it, so it is true only when set directly.
        /// </summary>
        public bool UpdateHospitalPosition { get; set; }

        public int AmbulanceDeviceId
        {
            get => _ambulanceDeviceId;
            set
            {
                _ambulanceDeviceId = value;
                UpdateAmbulanceDeviceId = true;
            }
        }
        public bool UpdateAmbulanceDeviceId { get; set; }

        public string AmbulanceDisplayName
        {
            get => _ambulanceDisplayName;
            set
            {
                _ambulanceDisplayName = value;
                UpdateAmbulanceDisplayName = true;
            }
        }
        public bool UpdateAmbulanceDisplayName { get; set; }

        public GpsPoint AmbulancePosition
        {
            get => _ambulancePosition;
            set
            {
                // Stored by reference like the device id list; ToString shows it as "lat,long"
                // through GpsPoint.ToString.
                _ambulancePosition = value;
                UpdateAmbulancePosition = true;
            }
        }
        public bool UpdateAmbulancePosition { get; set; }

        /// <summary>
        /// When the flag is set, ToString reads DurationInSeconds and IsUsingSnappedCoordinates
        /// from this value.
        /// </summary>
        public Eta Eta
        {
            get => _eta;
            set
            {
                _eta = value;
                UpdateEta = true;
            }
        }
        public bool UpdateEta { get; set; }

        /// <summary>
        /// Flagged so that an explicit false can be told apart from an update that says nothing
        /// about arrival.
        /// </summary>
        public bool IsArrived
        {
            get => _isArrived;
            set
            {
                _isArrived = value;
                UpdateIsArrived = true;
            }
        }
        public bool UpdateIsArrived { get; set; }

        /// <summary>
        /// Returns the message id first, then the case id, else null; e.g. LinkedCaseId = 12 alone
        /// gives 12, and adding LinkedMessageId = 5 gives 5.
        /// </summary>
        public int? LinkedMessageOrCaseId
        {
            get
            {
                if (UpdateLinkedMessageId)
                {
                    return LinkedMessageId;
                }

                if (UpdateLinkedCaseId)
                {
                    return LinkedCaseId;
                }

                return null;
            }
        }

        /// <summary>
        /// The backing fields start at their type defaults until a setter runs.
        /// </summary>
        private TripMessageProtocol _protocol;
        private string _tripGuid;
        private TripType _tripType;
        private Priorities _priority;
        private string _messageSubject;
        private int _linkedMessageId;
        private int _linkedCaseId;
        private int _linkedTrackingEventId;
        private string _onArrivedJsonPath;
        private string _etaControlName;
        private List<int> _receivingDeviceIds;
        private int _hospitalDeviceId;
        private int _ambulanceDeviceId;
        private string _ambulanceDisplayName;
        private GpsPoint _ambulancePosition;
        private Eta _eta;
        private bool _isArrived;

        /// <summary>
        /// Each supplied field is written as "Name = value; "; e.g. an update with only
        /// AmbulanceDeviceId = 7 and IsArrived = true gives "AmbulanceDeviceId = 7; IsArrived =
        /// True; ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (UpdateProtocol)
            {
                sb.Append($"Protocol = {Protocol}; ");
            }

            if (UpdateTripGuid)
            {
                sb.Append($"TripGuid = {TripGuid}; ");
            }

            if (UpdateTripType)
            {
                sb.Append($"TripType = {TripType}; ");
            }

            if (UpdatePriority)
            {
                sb.Append($"Priority = {Priority}; ");
            }

            // The subject is printed as given, with no check of ShowMessageSubject.
            if (UpdateMessageSubject)
            {
                sb.Append($"MessageSubject = {MessageSubject}; ");
            }

            if (UpdateLinkedMessageId)
            {
                sb.Append($"LinkedMessageId = {LinkedMessageId}; ");
            }
            if (UpdateLinkedCaseId)
            {
                sb.Append($"LinkedCaseId = {LinkedCaseId}; ");
            }
            if (UpdateLinkedTrackingEventId)
            {
                sb.Append($"LinkedTrackingEventId = {LinkedTrackingEventId}; ");
            }
            if (UpdateOnArrivedJsonPath)
            {
                sb.Append($"OnArrivedJsonPath = {OnArrivedJsonPath}; ");
            }

            if (UpdateEtaControlName)
            {
                sb.Append($"UpdateEtaControlName = {UpdateEtaControlName}; ");
            }

            // Device ids go through GetReceivingDeviceIdsText, so a null list prints as "null".
            if (UpdateReceivingDeviceIds)
            {
                sb.Append($"ReceivingDeviceIds = {GetReceivingDeviceIdsText()}; ");
            }
            if (UpdateHospitalDeviceId)
            {
                sb.Append($"HospitalDeviceId = {HospitalDeviceId}; ");
            }
            if (UpdateAmbulanceDeviceId)
            {
                sb.Append($"AmbulanceDeviceId = {AmbulanceDeviceId}; ");
            }
            if (UpdateAmbulanceDisplayName)
            {
                sb.Append($"AmbulanceDisplayName = {AmbulanceDisplayName}; ");
            }
            if (UpdateAmbulancePosition)
            {
                sb.Append($"AmbulancePosition = {AmbulancePosition}; ");
            }
            // The ETA entry reports the duration and whether snapped coordinates were used, not
            // the whole object.
            if (UpdateEta)
            {
                sb.Append($"EtaInSeconds = {Eta.DurationInSeconds}; IsUsingSnappedCoordinates = {Eta.IsUsingSnappedCoordinates}; ");
            }
            if (UpdateIsArrived)
            {
                sb.Append($"IsArrived = {IsArrived}; ");
            }

            // An update with no flags set gives an empty string.
            return sb.ToString();
        }

        /// <summary>
        /// Returns "null" when there is no list; otherwise the ids joined by commas, e.g. 4 and 7
        /// give "4,7", and an empty list gives an empty string.
        /// </summary>
        private string GetReceivingDeviceIdsText()
        {
            if (ReceivingDeviceIds == null)
            {
                return "null";
            }
            string text = "";
            foreach (int i in ReceivingDeviceIds)
            {
                text += $"{i},";
            }
            // Drops the comma left after the last id.
            text = text.TrimEnd(',');
            return text;
        }
    }
}
