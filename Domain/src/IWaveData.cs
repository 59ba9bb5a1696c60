/*
 * A block of one or more waveforms, each queried by wave number, together with its channel arrays,
 * event records, time and case list id.
 */
using System;
using System.Collections.Generic;

namespace Domain
{
    public interface IWaveData
    {
        DateTime LocalDateTime { get; }
        UInt16 CaseListId { get; }
        string WaveformName(int waveNumber);
        UInt32 WaveSampleRate(int waveNumber);
        UInt32 NumberOfDataRecords(int waveNumber);
        UInt32 WaveAmplitude(int waveNumber);
        UInt16 NumberOfWaveforms { get; }
        Byte RecordFlags { get; }
        bool LabelGraph(int waveNumber);
        DataChannelUnitType DataChannelType(int waveNumber);
        List<IChannelArray> DataRecords { get; }
        List<DomainDataRecord> EventRecords { get; }
    }
}
