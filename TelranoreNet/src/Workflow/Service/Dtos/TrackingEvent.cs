/*
 * Case event that adds only a control name to the base event fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class TrackingEvent : CaseEvent
    {
        public string ControlName { get; set; }
    }
}
