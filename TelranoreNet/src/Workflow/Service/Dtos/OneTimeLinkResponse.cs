/*
 * Result of a one-time-link request: the link URL, an optional expiry time, and an error that may
 * be null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class OneTimeLinkResponse
    {
        public string Url { get; set; }
        public DateTime? ExpiresAt { get; set; }
        public Error Error { get; set; }
    }
}
