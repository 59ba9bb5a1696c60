/*
 * Holds video options with defaults: grid size, Zoom effects, recording choices and destination
 * types. The grid constants set the default and upper sizes, but this class does not apply the
 * limits to the setters.
 */
using System.Collections.Generic;
using System.IO;

using Telranor.Utilities;

using NLog;

namespace Telranor.eNet.midaTra
{
    public class VideoSettings
    {
        public const int DEFAULT_VIDEO_GRID_ROW_SIZE = 4;
        public const int DEFAULT_VIDEO_GRID_COLUMN_SIZE = 4;

        /// <summary>
        /// The setters do not check these upper limits.
        /// </summary>
        public const int MAX_VIDEO_GRID_ROW_SIZE = 8;
        public const int MAX_VIDEO_GRID_COLUMN_SIZE = 8;

        public bool UseLegacyZoomProtocol { get; set; }
        /// <summary>
        /// Defaults to 600 seconds, which is ten minutes.
        /// </summary>
        public int SmsOrEmailSmsCallTimeoutInSeconds { get; set; } = 600;
        public bool UseCustomizedZoom { get; set; } = true;
        public int MaxVideoGridRowCount { get; set; } = VideoSettings.DEFAULT_VIDEO_GRID_ROW_SIZE;
        public int MaxVideoGridColumnCount { get; set; } = VideoSettings.DEFAULT_VIDEO_GRID_COLUMN_SIZE;
        public bool EnableZoomAlwaysShowNameOnVideo { get; set; } = true;
        
        /// <summary>
        /// The setter replaces the whole list, so a null value is stored as null.
        /// </summary>
        public List<Device> Devices
        {
            set { _devices = value; }
            get { return _devices; }
        }
        private List<Device> _devices = new List<Device>();
        
        private List<Device> _cameras = new List<Device>();

        public bool EnableZoomFaceBeautyEffect { get; set; }
        public bool EnableZoomVideoMirrorEffect { get; set; }
        public bool EnableZoomHardwareEncode { get; set; }
        public bool EnableZoomHdVideo { get; set; }
        public bool RecordLocal { get; set; }
        public bool RecordRemote { get; set; }
        public bool RecordCombined { get; set; }
        public string RecordFolderLocation { get; set; }
        /// <summary>
        /// Derived value: true if any of the three recording kinds is turned on.
        /// </summary>
        public bool RecordVideo { get { return RecordLocal || RecordRemote || RecordCombined; } }
        
        public bool EnableSmsDestinations { get; set; }
        public bool EnableEmailDestinations { get; set; }
        public bool EnableSipDestinations { get; set; }

        public VideoSettings()
        {
            RecordLocal = false;
            RecordRemote = false;
            RecordCombined = false;
            // Default recording folder is a Video folder inside e-Net under the path returned by
            // Paths.GetGdAppDataDirectory.
            RecordFolderLocation = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Video");
        }
    }
}
