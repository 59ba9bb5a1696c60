/*
 * Request and reply shapes for reading, writing and deleting named server settings. Each request
 * can target a device, facility or organization by optional id, and the set and delete replies
 * return a list of errors instead of a success flag.
 */
using System.Collections.Generic;
using VelnoTor.Shared;

namespace VelnoTor.Settings
{
    /// <summary>
    /// A named server setting, for example "idle-sign-out-time", with its value as text.
    /// </summary>
    public class Setting
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class GetSettingsRequest
    {
        /// <summary>
        /// Nullable, so a request can leave out any of the three scopes.
        /// </summary>
        public int? DeviceId { get; set; }
        public int? FacilityId { get; set; }
        public int? OrganizationId { get; set; }
        public bool IncludeSource { get; set; }
    }

    public class GetSettingsResponse
    {
        public List<Setting> Settings { get; set; }
    }

    public class SetSettingsRequest
    {
        public int? DeviceId { get; set; }
        public int? FacilityId { get; set; }
        public int? OrganizationId { get; set; }
        public List<Setting> Settings { get; set; }
    }

    public class SetSettingsResponse
    {
        public List<Error> Errors { get; set; }
    }

    public class DeleteSettingsRequest
    {
        public int? DeviceId { get; set; }
        public int? FacilityId { get; set; }
        public int? OrganizationId { get; set; }
        /// <summary>
        /// Deletion goes by setting name alone, unlike SetSettingsRequest, which sends name and
        /// value pairs.
        /// </summary>
        public List<string> Names { get; set; }
    }

    public class DeleteSettingsResponse
    {
        public List<Error> Errors { get; set; }
    }
}
