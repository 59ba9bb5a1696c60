using System;
using System.Collections.Generic;

namespace Telranor.eNet.midaTra {
    /// <summary>
    /// Holds device lists split into speakers, microphones and video.
    /// </summary>
    public class LoadDevicesCompletedArgs : EventArgs {
        public List<Device> SpeakerDevices { get; set; }
        public List<Device> MicDevices { get; set; }
        public List<Device> VideoDevices { get; set; }
    }
}
