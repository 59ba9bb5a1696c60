/*
 * Holds SIP account credentials and server addresses.
 */
namespace Telranor.eNet.Video.Settings
{
    /// <summary>
    /// Encapsulates the SIP settings, username, password, proxy, etc.
    /// </summary>
    public class SipAccountSettings
    {
        #region Properties
        public string AuthorizationName { get; set; }

        public string DisplayName { get; set; }

        public string Domain { get; set; }

        public string Password { get; set; }

        public string SipServer { get; set; }
        public string OutboundProxy { get; set; }

        public string Username { get; set; }

        #endregion

        /// <summary>
        /// Prefills Domain, SipServer and OutboundProxy with fixed host names; the names and
        /// password stay null until assigned.
        /// </summary>
        public SipAccountSettings()
        {
            Domain = "getonsip.com";
            SipServer = "getonsip.com";
            OutboundProxy = "sip.onsip.com";
        }
    }
}
