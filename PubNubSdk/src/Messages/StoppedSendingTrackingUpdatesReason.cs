/*
 * Reasons a trip's tracking updates stopped; every member has an explicit number, so reordering
 * members leaves the numeric values unchanged, and 0 is Undefined.
 */
namespace PubNubSdk.Messages
{
    public enum StoppedSendingTrackingUpdatesReason
    {
        Undefined = 0,
        ClickedStopTrackingButton = 1,
        StartedAnotherTrip = 2,
        AmbulanceArrived = 3,
        ReceivedStopSendingTrackingUpdatesMessage = 4,
        DeletedLinkedMidatraMessage = 5,
        UserDeletedTrip = 6,
        UserLoggedOut = 7,
        StaleTrip = 8,
        DeletedLinkedCase = 9,
        ClosedLinkedCase = 10,
        StopTrackingEvent = 11,
        DeletedTrackingEvent = 12
    }
}
