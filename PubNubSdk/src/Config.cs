/*
 * Holds the settings PubNubService reads when it connects and sends: the ids that name this
 * device's channels, the server name used as the channel prefix, the presence timeout, the
 * internal logging switch and an optional proxy. The constructor rejects a zero device id and
 * builds a Proxy only when a proxy URI is given.
 */
using System;
using System.Net;
using PubnubApi;

namespace PubNubSdk
{
    public class Config
    {
        public string ServerName { get; }
        public int DeviceId { get; }
        public int FacilityId { get; }
        public int OrganizationId { get; }
        public int PubNubPresenceTimeoutInSeconds { get; }
        public bool EnableInternalPubNubLog { get; }
        public string Uuid { get; }
            
        public Proxy Proxy { get; }

        public Config(int deviceId, int facilityId, int organizationId, string serverName, string uuid, int pubNubPresenceTimeoutInSeconds = 120, bool enableInternalPubNubLog = false, Uri proxyUri = null, ICredentials proxyCredentials = null)
        {
            // Only zero is rejected, so negative device ids pass, and zero facility or
            // organization ids are accepted.
            if (deviceId == 0)
            {
                throw new ArgumentException("Error creating PubNub config. Device Id is invalid (0).", nameof(deviceId));
            }

            DeviceId = deviceId;
            FacilityId = facilityId;
            OrganizationId = organizationId;
            ServerName = serverName;
            Uuid = uuid;
            PubNubPresenceTimeoutInSeconds = pubNubPresenceTimeoutInSeconds;
            EnableInternalPubNubLog = enableInternalPubNubLog;
            // Credentials are attached only together with a URI; credentials passed without a URI
            // are ignored and Proxy stays null.
            if (proxyUri != null)
            {
                Proxy = new Proxy(proxyUri);
                if (proxyCredentials != null)
                {
                    Proxy.Credentials = proxyCredentials;
                }
            }
        }
    }
}
