using System;
using System.Net;

namespace Telranor.Utilities
{
    /// <summary>
    /// A proxy for the PubNub connection: its address and the credentials to pass to it.
    /// </summary>
    public class ProxySettings
    {
        public Uri ProxyUri { get; set; }
        public ICredentials ProxyCredentials { get; set; }
    }

    public static class PubNubProxyHelper
    {
        private static readonly Uri PUBNUB_URI = new Uri("https://ps.pndsn.com");

        /// <summary>
        /// The system proxy that the PubNub host goes through, with the default credentials; null
        /// when the host is reached directly.
        /// </summary>
        public static ProxySettings GetProxySettings()
        {
            IWebProxy systemProxy = WebRequest.GetSystemWebProxy();
            if (systemProxy == null || systemProxy.IsBypassed(PUBNUB_URI))
                return null;
            Uri proxyUri = systemProxy.GetProxy(PUBNUB_URI);
            if (proxyUri == null || proxyUri == PUBNUB_URI)
                return null;
            return new ProxySettings
            {
                ProxyUri = proxyUri,
                ProxyCredentials = CredentialCache.DefaultCredentials
            };
        }
    }
}
