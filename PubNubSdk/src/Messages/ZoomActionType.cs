/*
 * Zoom call actions with fixed numbers; 0 is Undefined.
 */
namespace PubNubSdk.Messages
{
    public enum ZoomActionType
    {
        Undefined = 0,
        Start = 1,
        Reject = 2,
        Busy = 3
    }
}
