/*
 * An alert for a trip's ambulance arrival; it copies the trip's priority, ambulance display name
 * and arrival time, falling back to the current time.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;
using Telranor.eNet.Tracking;
using System;

namespace Telranor.eNet.Alert
{
    public class AmbulanceArrivedAlert : AlertBase
    {
        private readonly Trip _trip;

        public override string ItemId => _trip?.Guid;

        public AmbulanceArrivedAlert(AuthService authService, SoundInfo soundInfo, Trip trip) : base(authService, soundInfo)
        {
            Type = AlertType.AmbulanceArrived;
            _trip = trip;
            // With a null trip only Type is set, ItemId is null, and IsAssociatedWithAmbulance
            // returns false.
            if (_trip == null) { return; }
            Priority = _trip.Priority;
            From = _trip.AmbulanceDisplayName;
            CreatedTime = _trip.ArrivalTime ?? DateTime.Now;
            Info = "Ambulance arrived";
        }

        public bool IsAssociatedWithAmbulance(Trip trip)
        {
            return _trip != null && _trip.Guid == trip.Guid;
        }
    }
}
