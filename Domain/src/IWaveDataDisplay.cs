/*
 * One displayed sample: its number, time, value, status, validity and bypass flag.
 */
using System;

namespace Domain
{
    public interface IWaveDataDisplay
    {
        Int32 SampleNumber { get; }
        DateTime DataDateTime { get; }
        Int32 DataValue { get; }
        UInt16 DataStatus { get; }
        bool IsValid { get; }
        bool BypassFilter { get; }
    }
}
