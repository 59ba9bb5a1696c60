/*
 * Camel-case JSON shape of a whole case: ids, template reference, type, mute flag, sequence
 * number, organization, status and creator details, plus its events and one-time-link guests.
 * Nullable members such as CreatedTime and CreatedByChildDeviceId can stay null, while
 * non-nullable ints keep 0 when the JSON omits them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Case
    {
        public int Id { get; set; }
        public string ClientId { get; set; }
        public int SchemaVersion { get; set; }
        public string TemplateGuid { get; set; }
        public int TemplateRevision { get; set; }
        public string Type { get; set; }
        public bool IsMuted { get; set; }
        public int SequenceNumber { get; set; }
        public int OrganizationId { get; set; }
        public string StatusName { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedByChild { get; set; }
        public int CreatedByDeviceId { get; set; }
        public int? CreatedByChildDeviceId { get; set; }
        public DateTime? CreatedTime { get; set; }
        /// <summary>
        /// Declared as the base type, so in memory each element may be any CaseEvent subclass; the
        /// list has no initializer and stays null unless assigned or present in the JSON.
        /// </summary>
        public List<CaseEvent> Events { get; set; }
        public List<OneTimeLinkGuest> OneTimeLinkGuests { get; set; }
    }
}
