/*
 * Event data holding three separate device lists: speaker, microphone and video devices.
 */
using System;
using System.Collections.Generic;

namespace Telranor.eNet.Video.Zoom {
    public class LoadDevicesCompletedArgs : EventArgs {
        public List<Device> SpeakerDevices { get; set; }
        public List<Device> MicDevices { get; set; }
        public List<Device> VideoDevices { get; set; }
    }
}
