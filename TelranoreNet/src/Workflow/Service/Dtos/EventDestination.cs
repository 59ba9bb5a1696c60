/*
 * Camel-case wrapper for a single target device id used in event destination lists.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class EventDestination
    {
        public int DeviceId { get; set; }
    }
}
