/*
 * Reads an optional additionalDestinations object from a JSON token into lists of organization,
 * facility and device ids.
 */
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Controls
{
    public class AdditionalDestinations
    {
        public List<int> OrganizationIds { get; set; }
        public List<int> FacilityIds { get; set; }
        public List<int> DeviceIds { get; set; }

        public static AdditionalDestinations FromJson(JToken parent)
        {
            var token = parent?["additionalDestinations"];
            // A null parent or a missing key yields null, not an empty instance.
            if (token is null) return null;

            return new AdditionalDestinations
            {
                OrganizationIds = token.ParseArray<int>("organizationIds"),
                FacilityIds = token.ParseArray<int>("facilityIds"),
                DeviceIds = token.ParseArray<int>("deviceIds"),
            };
        }
    }
}
