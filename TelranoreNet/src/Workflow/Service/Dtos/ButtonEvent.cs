/*
 * Case event recording a button by its name and displayed text, serialized with camel-case JSON
 * names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ButtonEvent : CaseEvent
    {
        public string ButtonName { get; set; }
        public string ButtonText { get; set; }
    }
}
