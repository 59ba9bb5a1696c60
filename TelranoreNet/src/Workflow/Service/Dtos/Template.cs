/*
 * Template metadata under camel-case names; Json is marked JsonIgnore, so Json.NET neither reads
 * nor writes it and it has to be set directly by code.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Template
    {
        public int SchemaVersion { get; set; }
        public string Guid { get; set; }
        public int Revision { get; set; }
        public string CaseType { get; set; }
        public int OrganizationId { get; set; }
        public string Name { get; set; }
        [JsonIgnore] public string Json { get; set; }
    }
}
