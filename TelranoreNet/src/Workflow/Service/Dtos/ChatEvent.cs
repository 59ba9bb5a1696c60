/*
 * Case event holding chat text from a control, a privacy flag and the target device list,
 * serialized with camel-case names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ChatEvent : CaseEvent
    {
        public string ControlName { get; set; }
        public string Text { get; set; }
        public bool IsPrivate { get; set; }
        public List<EventDestination> Destinations { get; set; }
    }
}
