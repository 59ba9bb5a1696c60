/*
 * Carries one device as the service lists it: identity, organization and facility, call address,
 * roles, and an optional location with an arrival radius.
 */
using System.Collections.Generic;

namespace VelnoTor.Devices
{
    /// <summary>
    /// A device as the service lists it. Type and LoginType are the service's numeric codes.
    /// </summary>
    public class Device
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Username { get; set; }
        public int Type { get; set; }
        public int LoginType { get; set; }
        public int OrganizationId { get; set; }
        /// <summary>
        /// May arrive empty in the compact reply; ToFullResponse then copies it from the name table
        /// keyed by OrganizationId, as it does FacilityName.
        /// </summary>
        public string OrganizationName { get; set; }
        public int FacilityId { get; set; }
        public string FacilityName { get; set; }
        public string SipAddress { get; set; }
        public bool IsVisibleDestination { get; set; }
        public bool VideoCallsEnabled { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public int? ArrivedRadiusInFeet { get; set; }
        public List<string> Roles { get; set; }
    }
}
