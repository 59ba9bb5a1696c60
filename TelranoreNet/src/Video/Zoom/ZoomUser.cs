/*
 * Holds per-participant data: identity, host and join-notified flags, and device id. IsRemote is
 * always the inverse of IsLocal.
 */
namespace Telranor.eNet.Video.Zoom
{
    public class ZoomUser
    {

        public string Email { get; set; }
        public string Username { get; set; }
        public bool IsJoinNotified { get; set; }
        public bool IsHost { get; set; }

        public bool IsLocal { get; set; }
        public bool IsRemote { get { return !IsLocal; } }
        public uint UserId { get; set; }
        public int DeviceId { get; set; }
    }
}
