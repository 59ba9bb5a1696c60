/*
 * Holds the account credentials and server hosts for a SIP live stream, with Enabled turning it
 * on. The constructor fills in default domain, SIP server and outbound proxy hosts; the
 * credentials stay null and Enabled stays false.
 */
namespace Telranor.eNet.Messenger.Devices
{
    /// <summary>
    /// Live streaming settings.  These configure a SIP stream.
    /// </summary>
    public class LiveStreamingSettings
    {
        public LiveStreamingSettings()
        {
            Domain = "getonsip.com";
            SipServer = "getonsip.com";
            OutboundProxy = "sip.onsip.com";
        }
        /// <summary>
        /// Null is one shared instance of a private subclass with the same defaults as any new
        /// instance. Callers can use it in place of a null reference, and only its reference or
        /// type sets it apart.
        /// </summary>
        public static readonly LiveStreamingSettings Null = new NullLiveStreamingSettings();

        private sealed class NullLiveStreamingSettings : LiveStreamingSettings
        {
        }

        public string AuthorizationName { get; set; }
        public string DisplayName { get; set; }
        public string Domain { get; set; }
        public string Password { get; set; }
        public string SipServer { get; set; }
        public string OutboundProxy { get; set; }
        public string Username { get; set; }
        public bool Enabled { get; set; }
    }
}
