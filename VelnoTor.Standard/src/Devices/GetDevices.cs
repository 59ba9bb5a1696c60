using System.Collections.Generic;

namespace VelnoTor.Devices
{
    public class GetDevicesRequest
    {
        public List<int> DeviceIds { get; set; }
        public bool IncludeChildDevicesOnly { get; set; }
        public bool IncludeDeviceTokens { get; set; }
        public bool IncludeOwnOrganizationDevices { get; set; }
        public bool IncludeLinkedOrganizationDevices { get; set; }
        public bool IncludeSupportDevice { get; set; }
        /// <summary>
        /// Asks for the compact reply (GetDevicesResponseMin).
        /// </summary>
        public bool MinimizeJson { get; set; }
        /// <summary>
        /// Lets the service leave out names that repeat; the client fills them in again.
        /// </summary>
        public bool RemoveRedundantNames { get; set; }
    }

    public class GetDevicesResponse
    {
        public List<Device> Devices { get; set; }
    }

    /// <summary>
    /// The compact reply: facility and organization names are sent once, keyed by id, instead of
    /// on every device.
    /// </summary>
    public class GetDevicesResponseMin
    {
        public List<Device> Devices { get; set; }
        public Dictionary<int, string> FacilityNames { get; set; }
        public Dictionary<int, string> OrganizationNames { get; set; }

        public GetDevicesResponse ToFullResponse()
        {
            if (Devices != null)
            {
                foreach (var device in Devices)
                {
                    if (string.IsNullOrEmpty(device.FacilityName) && FacilityNames != null && FacilityNames.TryGetValue(device.FacilityId, out var facilityName))
                    {
                        device.FacilityName = facilityName;
                    }
                    if (string.IsNullOrEmpty(device.OrganizationName) && OrganizationNames != null && OrganizationNames.TryGetValue(device.OrganizationId, out var organizationName))
                    {
                        device.OrganizationName = organizationName;
                    }
                }
            }
            return new GetDevicesResponse { Devices = Devices };
        }
    }

    /// <summary>
    /// DeviceType is the service's device type code (4 is a PC).
    /// </summary>
    public class UpdateDeviceInfoRequest
    {
        public string AppVersion { get; set; }
        public int DeviceType { get; set; }
    }

    public class UpdateDeviceInfoResponse
    {
        public bool Success { get; set; }
    }
}
