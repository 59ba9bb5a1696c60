/*
 * Camel-case record of a one-time-link guest: a session id plus an attested name and role.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class OneTimeLinkGuest
    {
        public string SessionId { get; set; }
        public string AttestedName { get; set; }
        public string AttestedRole { get; set; }
    }
}
