/*
 * Camel-case alert state of one device: whether alerts are on, a status code, and an optional time
 * of the next change.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class DeviceStatus
    {
        public Int32 DeviceId { get; set; }
        public bool AreAlertsEnabled { get; set; }
        public string StatusCode { get; set; }
        public DateTime? NextAlertStatusChange { get; set; }
    }
}
