/*
 * One channel of samples read by index, with range, filter, status, time and value lookups, and
 * item access through IList<IWaveDataDisplay>.
 */
using System;
using System.Collections.Generic;

namespace Domain
{
    public interface IChannelArray : IList<IWaveDataDisplay>
    {
        String WaveformName { get; }
        Int32 Length { get; }
        UInt16 StatusDisplayFilter { get; }
        bool HasBypassFilter { get; }
        int Min();
        int Max();
        DateTime GetDateTime(int index);
        UInt64 GetMilliseconds(int index);
        Int16 GetShort(int index);
        UInt16 DataStatus(int index);
        bool IsDataValid(int index);
        bool IsBypassFilterOn(int index);
        Byte Units { get; }
    }
}
