/*
 * Lists the reasons a StoppedTrackingMessage can give for tracking ending; Undefined comes first,
 * with value zero.
 */
namespace PubNubSdk.Messages
{
    public enum StoppedTrackingReason
    {
        Undefined,
        ClickedStopTrackingButton,
        StartedAnotherTrip,
        AmbulanceArrived,
        RemoteDestinationRequestedToStopTracking,
        DeletedLinkedMidatraMessage
    }
}
