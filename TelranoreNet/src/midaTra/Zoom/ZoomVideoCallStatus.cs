/*
 * Call events passed to CallStatusChanged with meeting info: start and end with the end's cause,
 * answers by direction, incoming requests, and failures to create, start or end a meeting.
 */
namespace Telranor.eNet.midaTra.Zoom
{
    public enum ZoomVideoCallStatus
    {
        Unknown,
        VideoCallStarted,
        VideoCallEnded,
        VideoCallEndedRemotely,
        VideoCallEndedLocally,
        OutgoingVideoCallAnswered,
        IncomingVideoCallAnswered,
        CannotCreateZoomMeeting,
        CannotStartZoomMeeting,
        ZoomMeetingStarted,
        IncomingVideoCallRequest,
        IncomingVideoCallRequestWhileInCall,
        VideoCallRejectRequest,
        VideoCallBusyRequest,
        JoinVideoCallRequest,
        CannotEndLastZoomMeeting,
        Error
    }
}
