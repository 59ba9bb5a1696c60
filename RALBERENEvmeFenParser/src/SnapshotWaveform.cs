/*
 * Holds one snapshot waveform's display position and its sample list.
 */
namespace RALBEREN.EvmeFen.Parser
{
    using System.Collections.Generic;

    public class SnapshotWaveform : ISnapshotWaveformData
    {
        public int DisplayOrder { get; set; }

        public List<IDataSample> WaveformData { get; set; }
    }
}
