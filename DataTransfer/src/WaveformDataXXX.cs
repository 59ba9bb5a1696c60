/*
 * Holds a waveform data record together with its file offset and raw bytes.
 */
using Domain;

namespace DataTransfer
{
    public class WaveformDataXXX
    {
        public WaveformData WaveformData { get; set; }
        public long FileOffset { get; set; }
        public byte[] Binary { get; set; }
    }
}
