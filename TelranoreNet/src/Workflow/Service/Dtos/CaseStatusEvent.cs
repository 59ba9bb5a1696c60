/*
 * Case event with no fields beyond the base; only its type differs.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class CaseStatusEvent : CaseEvent
    {
    }
}
