/*
 * Case event for an acknowledge request, written with camel-case JSON names by Json.NET, carrying
 * a name and the list of destination device ids it targets.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class AcknowledgeEvent : CaseEvent
    {
        public string Name { get; set; }
        public List<AcknowledgeEventDestination> Destinations { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class AcknowledgeEventDestination
    {
        public int DeviceId { get; set; }
    }
}
