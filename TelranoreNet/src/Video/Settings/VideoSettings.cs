/*
 * Holds video layout, device and recording options. The grid size defaults to 4 by 4, and the MAX
 * constants are not checked by these setters. Devices is a property over a field initialised to an
 * empty list, RecordVideo is derived from the three record flags, and the constructor places the
 * recording folder under the application data directory.
 */
using System.Collections.Generic;
using System.IO;
using Telranor.Utilities;
using Telranor.eNet.Video.Zoom;

namespace Telranor.eNet.Video.Settings
{
    public class VideoSettings
    {
        public const int DEFAULT_VIDEO_GRID_ROW_SIZE = 4;
        public const int DEFAULT_VIDEO_GRID_COLUMN_SIZE = 4;

        public const int MAX_VIDEO_GRID_ROW_SIZE = 8;
        public const int MAX_VIDEO_GRID_COLUMN_SIZE = 8;

        #region Properties
        public bool UseCustomizedZoom { get; set; } = true;
        public bool UseLegacyZoomProtocol { get; set; }

        public int MaxVideoGridRowCount { get; set; } = DEFAULT_VIDEO_GRID_ROW_SIZE;
        public int MaxVideoGridColumnCount { get; set; } = DEFAULT_VIDEO_GRID_COLUMN_SIZE;

        public List<Device> Devices
        {
            get => _devices;
            set => _devices = value;
        }

        public bool EnableZoomAlwaysShowNameOnVideo { get; set; } = true;
        public bool EnableZoomFaceBeautyEffect { get; set; }
        public bool EnableZoomVideoMirrorEffect { get; set; }
        public bool EnableZoomHardwareEncode { get; set; }
        public bool EnableZoomHdVideo { get; set; }
        public bool RecordLocal { get; set; } = false;
        public bool RecordRemote { get; set; } = false;
        public bool RecordCombined { get; set; } = false;
        public string RecordFolderLocation { get; set; }

        /// <summary>
        /// True when any one of the three record flags is set; for example RecordRemote alone makes
        /// it true, and all three false makes it false.
        /// </summary>
        public bool RecordVideo
        {
            get { return RecordLocal || RecordRemote || RecordCombined; }
        }
        #endregion

        private List<Device> _devices = new List<Device>();
        private List<Device> _cameras = new List<Device>();

        public VideoSettings()
        {
            RecordLocal = false;
            RecordRemote = false;
            RecordCombined = false;
            // Uses Path.Combine, so the folder is <dir>\e-Net\Video for a data directory of <dir>.
            RecordFolderLocation = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Video");
        }
    }
}
