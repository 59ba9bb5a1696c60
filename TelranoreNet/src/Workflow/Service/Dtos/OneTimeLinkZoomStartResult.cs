/*
 * Camel-case result of a combined start call, split into three sections: the one-time link, the
 * Zoom meeting and the host join data. The top level, the link section and the Zoom section each
 * have their own Error, so errors can be reported per section, and ZoomSection also keeps a
 * separate StartError.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class OneTimeLinkZoomStartResult
    {
        public Error Error { get; set; }
        public int CaseId { get; set; }

        public OneTimeLinkSection OneTimeLink { get; set; }

        public ZoomSection Zoom { get; set; }

        public HostJoinSection HostJoin { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class OneTimeLinkSection
    {
        public string Url { get; set; }
        public System.DateTime? ExpiresAt { get; set; }
        public int? OneTimeLinkId { get; set; }
        public bool WasCreatedOrReissued { get; set; }
        public Error Error { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ZoomSection
    {
        public bool MeetingActive { get; set; }
        public string Status { get; set; }
        public long MeetingNumber { get; set; }
        public string Passcode { get; set; }
        public string JoinUrl { get; set; }
        public string HostAccountId { get; set; }
        public System.DateTime? StartedAt { get; set; }
        public bool WasCreated { get; set; }
        public Error StartError { get; set; }
        public Error Error { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class HostJoinSection
    {
        public long MeetingNumber { get; set; }
        public string Passcode { get; set; }
        public string PoolUserZakToken { get; set; }
        public string SdkKey { get; set; }
        public string SdkSignature { get; set; }
        public System.DateTime? ExpiresAt { get; set; }
        public string AltHostUserId { get; set; }

        /// <summary>
        /// Json.NET calls ShouldSerialize methods named after a property by convention; returning
        /// false means the ZAK token is never written when this object is serialized, while it is
        /// still read on deserialization.
        /// </summary>
        public bool ShouldSerializePoolUserZakToken()
        {
            return false;
        }
    }
}
