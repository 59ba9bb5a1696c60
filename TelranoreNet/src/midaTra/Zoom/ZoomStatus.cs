/*
 * Setup states: three success stages, then one error per failed step; Unknown (0) is the default.
 */
namespace Telranor.eNet.midaTra.Zoom
{
    public enum ZoomStatus
    {
        Unknown,
        Initialized,
        Authenticated,
        LoggedIn,
        ErrorInitialize,
        ErrorUnInitialize,
        ErrorAuthenticating,
        ErrorJoiningMeeting,
        ErrorStartingMeeting,
        ErrorLeaveMeeting,
        ErrorEndMeeting
    }
}
