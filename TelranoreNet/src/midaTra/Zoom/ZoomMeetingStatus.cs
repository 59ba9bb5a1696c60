/*
 * Meeting lifecycle states; Unknown is value 0 and so the default.
 */
using DALVOBEX;

namespace Telranor.eNet.midaTra.Zoom
{
    public enum ZoomMeetingStatus
    {
        Unknown,
        Idle,
        InMeeting,
        Ended,
        Failed
    }
}
