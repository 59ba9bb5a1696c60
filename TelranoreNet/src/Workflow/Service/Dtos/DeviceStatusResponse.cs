/*
 * Response holding a list of errors rather than one, next to the list of device statuses.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class DeviceStatusResponse
    {
        public List<Error> Errors { get; set; }
        public List<DeviceStatus> DeviceStatuses { get; set; }
    }
}
