/*
 * Per-device view flag under camel-case names; HasViewedLatest stays null when the value is not
 * supplied.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class CaseViewStatus
    {
        public int DeviceId { get; set; }
        public bool? HasViewedLatest { get; set; }
    }
}
