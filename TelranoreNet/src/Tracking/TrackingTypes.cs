/*
 * Holds tracking settings and enums: marker kinds, the protocol a trip's messages travel by, why a
 * trip was removed, and trip kinds.
 */
namespace Telranor.eNet.Tracking
{
    public interface ISettings
    {
        int StaleEtaTimeoutInSeconds { get; set; }
        int EtaRunningAverageWindowSize { get; set; }
        int TimeToRemoveArrivedTripInSeconds { get; set; }
    }

    public enum MarkerType
    {
        Ambulance,
        Hospital
    }

    public enum TripMessageProtocol
    {
        /// <summary>
        /// None is zero, so a trip with no protocol set reads as None.
        /// </summary>
        None,
        SignalR,
        PubNub
    }

    public enum TripRemovalReason
    {
        /// <summary>
        /// Demo is zero, so a default TripRemovalReason is Demo, not None, which sits last.
        /// </summary>
        Demo,
        UserDeletedTrip,
        ClickedStopTrackingButton,
        DeletedLinkedMidatraMessage,
        DeletedLinkedCase,
        ClosedLinkedCase,
        StopTrackingEvent,
        DeletedTrackingEvent,
        StaleTrip,
        AmbulanceArrived,
        StartedAnotherTrip,
        UserLoggedOut,
        ReceivedStopSendingTrackingUpdatesMessage,
        ReceivedStoppedSendingTrackingUpdatesMessage,
        ReceivedDeviceUpdateWithEmptyCoordinates,
        /// <summary>
        /// No reason given; such a removal does not make the trip permanent.
        /// </summary>
        None
    }

    public enum TripType
    {
        AmbulanceOnly,
        HospitalOnly,
        Message,
        Case,
        Demo
    }
}
