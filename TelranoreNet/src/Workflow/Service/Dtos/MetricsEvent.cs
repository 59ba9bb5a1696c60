/*
 * Case event recording a label from a control, with its text and an optional time, under
 * camel-case JSON names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class MetricsEvent : CaseEvent
    {
        public string ControlName { get; set; }
        public string LabelText { get; set; }
        public DateTime? LabelTime { get; set; }
    }
}
