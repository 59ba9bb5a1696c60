/*
 * Camel-case JSON body stating whether one device has a given case muted; the response type reuses
 * these fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class CaseMuteStatusRequest
    {
        public Int32 DeviceId { get; set; }
        public Int32 CaseId { get; set; }
        public bool IsMuted { get; set; }
    }
}
