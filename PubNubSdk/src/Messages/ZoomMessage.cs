/*
 * Base for Zoom call messages: action, meeting id and an audio-call flag; Action serializes as its
 * member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PubNubSdk.Messages
{
    public class ZoomMessage: Message
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public ZoomActionType Action { get; set; }
        public string MeetingId { get; set; }
        public bool IsAudioCall { get; set; }
    }
}
