/*
 * Base shape shared by the case event types in this namespace: client and server ids, the owning
 * case ids, type and subtype names, creator details, timestamps, ordering and a critical-alert
 * flag. Each subclass adds its own payload and repeats the camel-case attribute.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class CaseEvent
    {
        public int Id { get; set; }
        public string ClientId { get; set; }
        public int CaseId { get; set; }
        public int ServerCaseId { get; set; }
        public string TypeName { get; set; }
        public string SubTypeName { get; set; }
        public bool IsDefault { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedByChild { get; set; }
        public int CreatedByDeviceId { get; set; }
        public int? CreatedByChildDeviceId { get; set; }
        public DateTime? CreatedTime { get; set; }
        /// <summary>
        /// Separate from CreatedTime; both are nullable and stay null when not supplied.
        /// </summary>
        public DateTime? AddedTime { get; set; }
        public int ItemOrder { get; set; }
        public bool IsCriticalAlert { get; set; }
    }
}
