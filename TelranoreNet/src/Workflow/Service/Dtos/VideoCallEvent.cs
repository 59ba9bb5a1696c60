/*
 * Case event for a video call with an optional meeting id, an audio-only flag and its own
 * destination type holding one device id each. Nullable fields stay null when not sent.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class VideoCallEvent : CaseEvent
    {
        public long? MeetingId { get; set; }
        public bool? IsAudioOnly { get; set; }
        public List<VideoCallEventDestination> Destinations { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class VideoCallEventDestination
    {
        public int DeviceId { get; set; }
    }
}
