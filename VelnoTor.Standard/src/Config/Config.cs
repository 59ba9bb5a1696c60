using System.Collections.Generic;

namespace VelnoTor.Config
{
    /// <summary>
    /// The home screen configuration: its buttons, identified by Id and Version.
    /// </summary>
    public class Config
    {
        public int Id { get; set; }
        public int Version { get; set; }
        public List<ActionButton> ActionButtons { get; set; }
    }

    public class GetConfigRequest
    {
        public int DeviceId { get; set; }
        public int? ConfigId { get; set; }
        public int? Version { get; set; }
    }

    /// <summary>
    /// Config stays null when the version sent is already the newest.
    /// </summary>
    public class GetConfigResponse
    {
        public Config Config { get; set; }
        public string ConfigSource { get; set; }
        public bool? IsNewerConfigAvailable { get; set; }
    }
}
