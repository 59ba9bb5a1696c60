/*
 * Holds the SIP account fields; the constructor fills in default domain, server and proxy hosts,
 * and the credential and name fields stay null until set.
 */
namespace Telranor.eNet.midaTra
{
    public class SipAccountSettings
    {
        public string AuthorizationName { get; set; }
        public string DisplayName { get; set; }
        public string Domain { get; set; }
        public string Password { get; set; }       
        public string SipServer { get; set; }
        public string OutboundProxy { get; set; }
        public string Username { get; set; }

        public SipAccountSettings()
        {
            // Domain and SipServer default to the same host, while OutboundProxy defaults to a
            // separate one.
            Domain = "getonsip.com";
            SipServer = "getonsip.com";
            OutboundProxy = "sip.onsip.com";
        }
    }
}
