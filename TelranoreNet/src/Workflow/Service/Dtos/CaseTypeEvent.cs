/*
 * Case event that adds one case type string to the base event fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class CaseTypeEvent : CaseEvent
    {
        public string CaseType { get; set; }
    }
}
