namespace eNetCommLib
{
    /// <summary>
    /// The proxy the caller hands to Init; eNetSettings copies it field by field.
    /// </summary>
    public class EnetProxySettings
    {
        public bool ProxyServerEnabled { get; set; }
        public string ServerAddress { get; set; }
        /// <summary>
        /// Numeric text, e.g. "8080".
        /// </summary>
        public string PortNumber { get; set; }
        public bool UseAuthentication { get; set; }
        public string ProxyUserName { get; set; }
        public string ProxyPassword { get; set; }
    }
}
