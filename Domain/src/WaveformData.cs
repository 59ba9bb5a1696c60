
/*
 * Record holding one WaveformDataElement; the parameterless constructor leaves Waveform null.
 */
namespace Domain
{
    public class WaveformData : DomainDataRecord
    {
        public const ushort CurrentRecordVersion = 3;
        public WaveformDataElement Waveform { get; set; }

        public WaveformData() { }

    }
}
