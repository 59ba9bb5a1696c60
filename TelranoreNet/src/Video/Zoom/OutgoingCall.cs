/*
 * Holds the meeting id, password and callee list for a call being placed; Update overwrites all
 * three at once.
 */
using VelnoTor.Zoom;
using System.Collections.Generic;

namespace Telranor.eNet.Video.Zoom
{
    public class OutgoingCall
    {
        public List<ZoomParticipant> Callees { get; set; } = new List<ZoomParticipant>();
        public string MeetingId { get; private set; }
        public string MeetingPassword { get; set; }

        /// <summary>
        /// A null meeting sets both id and password to null, and the result is always true.
        /// </summary>
        public bool Update(ZoomMeeting meeting, List<ZoomParticipant> callees)
        {
            MeetingId = meeting?.Id.ToString();
            MeetingPassword = meeting?.Password;
            Callees = callees;

            return true;
        }
        public OutgoingCall()
        {
           
        }
    }
}
