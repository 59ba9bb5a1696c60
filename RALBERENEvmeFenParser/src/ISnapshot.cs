/*
 * Describes a captured snapshot with its timing, trend, treatment text and per-waveform sample
 * lists, with every member settable so callers can build one up.
 */
using System;
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.Parser
{
    public interface ISnapshot
    {
        Guid Id { get; set; }
        ITrend Trend { get; set; }
        DateTime Recorded { get; set; }
        DateTime Started { get; set; }
        TimeSpan Length { get; set; }
        string Treatment { get; set; }
        /// <summary>
        /// Keyed by WaveformType, so a snapshot holds at most one entry per waveform type.
        /// </summary>
        Dictionary<WaveformType, ISnapshotWaveformData> Waveforms { get; set; }
        SnapshotType SnapshotType { get; set; }
        OriginatingRhythm OriginatingRhythm { get; set; }
    }

    public interface ISnapshotWaveformData
    {
        int DisplayOrder { get; set; }
        List<IDataSample> WaveformData { get; set; }
    }
}
