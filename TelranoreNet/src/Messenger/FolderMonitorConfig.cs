using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telranor.eNet.Messenger
{
    /// <summary>
    /// The folder monitor list as JSON: exported from the settings window, and published by the
    /// server as a setting.
    /// </summary>
    public static class FolderMonitorConfig
    {
        public static string Serialize(IEnumerable<FolderMonitor> folderMonitors)
        {
            return JsonConvert.SerializeObject(folderMonitors, Formatting.Indented);
        }

        /// <summary>
        /// Null when the text is no folder monitor list.
        /// </summary>
        public static List<FolderMonitor> Deserialize(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<List<FolderMonitor>>(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
