/*
 * Holds a link response whose properties serialize to camelCase JSON names, so Url is written as
 * url.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class CaseLinkResponse
    {
        public string Url { get; set; }
        /// <summary>
        /// Nullable, so a missing expiry serializes as null.
        /// </summary>
        public DateTime? ExpiresAt { get; set; }
        public Error Error { get; set; }
    }
}
