/*
 * Holds one flag per settings area, each true or false, so a caller can record which areas changed
 * and act only on those.
 */
namespace Telranor.eNet
{
    public class ChangedSettings
    {
        public bool SipAccount { get; set; }
        public bool VideoDevice { get; set; }
        public bool DescrambleDazzleVideo { get; set; }
        public bool AudioDevice { get; set; }
        public bool MicLevel { get; set; }
        public bool AudioCodec { get; set; }
        public bool AudioEffect { get; set; }
        public bool SrtpPolicy { get; set; }
        public bool Ports { get; set; }
        public bool CommPortOrCameraId { get; set; }
        public bool Zoom { get; set; }
    }
}
