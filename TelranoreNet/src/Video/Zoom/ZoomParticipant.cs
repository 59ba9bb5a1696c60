/*
 * Extends ZoomCallee with a display name, a rejection flag and a numeric Zoom user id.
 */
using VelnoTor.Zoom;

namespace Telranor.eNet.Video.Zoom
{
    public class ZoomParticipant : ZoomCallee
    {
        public string Name { get; set; }

        public bool IsRejectMeeting { get; set; }

        public long ZoomUserId { get; set; }
    }
}
