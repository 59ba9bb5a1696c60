/*
 * Camel-case response listing, for one case, each device's view status, alongside an error object
 * that may be null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class CaseViewStatusResponse
    {
        public Error Error { get; set; }
        public Int32 CaseId { get; set; }
        public List<CaseViewStatus> ViewStatuses { get; set; }
    }
}
