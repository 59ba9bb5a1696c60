namespace Telranor.eNet.midaTra.Zoom
{
    public class ZoomUser
    {
        public string Email { get; set; }
        public string Username { get; set; }
        public bool IsHost { get; set; }
        public bool IsLocal { get; set; }
        /// <summary>
        /// Derived from IsLocal on every read, so it is never stored and always holds the opposite
        /// value.
        /// </summary>
        public bool IsRemote => !IsLocal;
        public uint UserId { get; set; }
        public int DeviceId { get; set; }
    }
}
