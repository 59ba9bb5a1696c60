/*
 * Result of an end request, with two separate ended flags, the meeting number and an error that
 * may be null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class OneTimeLinkZoomEndResult
    {
        public Error Error { get; set; }

        public bool WasEnded { get; set; }

        public bool RealZoomMeetingEnded { get; set; }

        public long MeetingNumber { get; set; }
    }
}
