/*
 * Extends the request shape with an error and a list of per-device mute states, each using the
 * request type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class CaseMuteStatusResponse : CaseMuteStatusRequest
    {
        public Error Error { get; set; }
        public List<CaseMuteStatusRequest> MuteStatuses { get; set; }
    }
}
