/*
 * Settings for live streaming, with connection, credential and enabled fields. The constructor
 * presets the domain, SIP server and outbound proxy and leaves the other fields null or false.
 */
namespace Telranor.eNet.Messenger.Devices
{
    public class LiveStreamingSettings
    {
        public string AuthorizationName { get; set; }
        public string DisplayName { get; set; }
        public string Domain { get; set; }
        public string Password { get; set; }
        public string SipServer { get; set; }
        public string OutboundProxy { get; set; }
        public string Username { get; set; }
        public bool Enabled { get; set; }

        public LiveStreamingSettings()
        {
            Domain = "getonsip.com";
            SipServer = "getonsip.com";
            OutboundProxy = "sip.onsip.com";
        }

        /// <summary>
        /// This is one shared instance of a private sealed subtype, so callers can tell the
        /// placeholder apart by reference or by type.
        /// </summary>
        public static readonly LiveStreamingSettings Null = new NullLiveStreamingSettings();

        sealed class NullLiveStreamingSettings : LiveStreamingSettings { }
    }
}
