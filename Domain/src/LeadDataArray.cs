/*
 * Exposes one waveform channel, held as a sample array with a parallel status array, as a
 * read-only list of IWaveDataDisplay items, each built on demand from this array and an index. The
 * time of a sample comes from the start time and the sample rate, and IndexOf and Contains map a
 * time back to an index. The class is also its own enumerator, sharing mCurrentIndex across
 * MoveNext, Current and Reset, while GetEnumerator yields a fresh sequence. WaveformDataRecord
 * overlays 32-, 24- and 16-bit views of one sample word.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Domain
{
    /// <summary>
    /// Read-only list view over one waveform channel's samples.
    /// </summary>
    public class LeadDataArray : IList<IWaveDataDisplay>, IChannelArray, IEnumerator<IWaveDataDisplay>
    {
        short[] mShortData;
        ushort[] mDataStatus;
        ushort mStatusDisplayFilter;
        ushort mDataChannelUnitType;
        DateTime mStartDateTime;
        UInt64 mStartMillisecond;
        UInt32 mSampleRate;
        /// <summary>
        /// Starts before the first sample, so the first MoveNext lands on index 0.
        /// </summary>
        Int32 mCurrentIndex = -1;
        String mWaveformName;

        /// <summary>
        /// Keeps the given arrays themselves, not copies, so later changes to them show through
        /// this view; dataStatus must be indexed in step with shortData.
        /// </summary>
        public LeadDataArray(String waveformName, short[] shortData, ushort[] dataStatus, ushort statusDisplayFilter, ushort dataChannelUnitType, DateTime startDateTime, UInt64 startMillisecond, UInt32 sampleRate)
        {
            this.mWaveformName = waveformName;
            this.mShortData = shortData;
            this.mDataStatus = dataStatus;
            this.mStatusDisplayFilter = statusDisplayFilter;
            this.mDataChannelUnitType = dataChannelUnitType;
            this.mStartDateTime = startDateTime;
            this.mStartMillisecond = startMillisecond;
            this.mSampleRate = sampleRate;
        }

        public String WaveformName
        {
            get { return mWaveformName; }
        }

        public int Length
        {
            get { return mShortData == null ? 0 : mShortData.Length; }
        }

        public UInt16 StatusDisplayFilter
        {
            get { return mStatusDisplayFilter; }
        }

        public bool HasBypassFilter
        {
            get { return true; }
        }

        public int Min()
        {
            return mShortData == null ? 0 : mShortData.Min();
        }

        public int Max()
        {
            return mShortData == null ? 0 : mShortData.Max();
        }

        public DateTime GetDateTime(int index)
        {
            // The step is 1000 divided by a hundredth of mSampleRate, in integer arithmetic: with
            // mSampleRate 25000 the divisor is 250, so index 500 gives 500 * 1000 / 250 = 2000 ms
            // after the start and index 1 gives 4 ms.
            return mStartDateTime.AddMilliseconds((long)index * 1000 / (mSampleRate / 100));
        }

        /// <summary>
        /// Same step as GetDateTime, added to the start counted in milliseconds.
        /// </summary>
        public UInt64 GetMilliseconds(int index) { return mStartMillisecond + (UInt64)((long)index * 1000 / (mSampleRate / 100)); }

        public short GetShort(int index)
        {
            // A channel without samples reads as 0 at any index.
            return mShortData == null ? (short)0 : mShortData[index];
        }

        public UInt16 DataStatus(int index)
        {
            return mDataStatus[index];
        }

        public bool IsDataValid(int index)
        {
            bool isValid = true;
            // The unit type picks the status bit that marks a sample invalid. For example, type 3
            // with status 0x0002 is invalid, while type 2 with the same status is valid. Any unit
            // type not listed counts as valid.
            switch (mDataChannelUnitType)
            {
                case 2:
                    isValid = ((mDataStatus[index] & 0x0001) == 0);
                    break;
                case 3:
                    isValid = ((mDataStatus[index] & 0x0002) == 0);
                    break;
                case 9:
                    isValid = ((mDataStatus[index] & 0x0004) == 0);
                    break;
                case 10:
                    isValid = ((mDataStatus[index] & 0x0008) == 0);
                    break;
                case 11:
                    isValid = ((mDataStatus[index] & 0x0010) == 0);
                    break;
                case 12:
                    isValid = ((mDataStatus[index] & 0x0020) == 0);
                    break;
                case 13:
                    isValid = ((mDataStatus[index] & 0x0040) == 0);
                    break;
                case 14:
                    isValid = ((mDataStatus[index] & 0x0080) == 0);
                    break;
                case 4:
                case 5:
                case 6:
                case 7:
                    // Types 4 to 7 need both of the two low bits clear.
                    isValid = ((mDataStatus[index] & 0x0001) == 0) &&
                        ((mDataStatus[index] & 0x0002) == 0);
                    break;
                case 22:
                    isValid = ((mDataStatus[index] & 0x0100) == 0);
                    break;

            }
            return isValid;
        }

        public bool IsBypassFilterOn(int index)
        {
            // This is the same bit that decides validity for unit type 22.
            return ((mDataStatus[index] & 0x0100) == 0x0100);
        }

        public byte Units
        {
            get { return 22; }
        }

        public int IndexOf(IWaveDataDisplay item)
        {
            // This inverts GetDateTime. An item 2000 ms after the start, with mSampleRate 25000,
            // gives 2000 * 250 / 1000 = 500. Fractions are truncated, and times before the start
            // give negative indexes.
            TimeSpan timeSpan = item.DataDateTime - this.mStartDateTime;
            int milliseconds = (int)timeSpan.TotalMilliseconds;
            int index = (int)(milliseconds * (this.mSampleRate / 100) / 1000);
            return index;
        }

        public void Insert(int index, IWaveDataDisplay item)
        {
        }

        public void RemoveAt(int index)
        {
        }

        public IWaveDataDisplay this[int index]
        {
            get
            {
                try
                {
                    // Each read builds a new WaveDataDisplay over this array. An
                    // IndexOutOfRangeException raised while building it is rethrown as
                    // InvalidOperationException.
                    return new WaveDataDisplay(this, index);
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException("Index out of range");
                }
            }
            set
            {
            }
        }

        public void Add(IWaveDataDisplay item)
        {
        }

        public void Clear()
        {
        }

        public bool Contains(IWaveDataDisplay item)
        {
            int index = this.IndexOf(item);
            // True only when the item's time maps to an index within the samples.
            return index >= 0 && index < this.Length;
        }

        public void CopyTo(IWaveDataDisplay[] array, int arrayIndex)
        {
        }

        public int Count
        {
            get { return this.Length; }
        }

        public bool IsReadOnly
        {
            get { return true;  }
        }

        public bool Remove(IWaveDataDisplay item)
        {
            return false;
        }

        public IEnumerator<IWaveDataDisplay> GetEnumerator()
        {
            // Uses a compiler-built iterator, so it does not touch mCurrentIndex and can run
            // alongside the class's own enumeration.
            for (int index = 0; index < this.Length; index++)
            {
                yield return this[index];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IWaveDataDisplay Current
        {
            get
            {
                try
                {
                    return new WaveDataDisplay(this, mCurrentIndex);
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException("Index out of range");
                }
            }
        }

        public void Dispose()
        {
            // Ending an enumeration rewinds it like Reset, so the same object can be enumerated
            // again.
            mCurrentIndex = -1;
        }

        public bool MoveNext()
        {
            // Advances first, then checks. After the last sample, mCurrentIndex equals Length and
            // further calls keep returning false.
            ++mCurrentIndex;
            return mCurrentIndex < this.Length;
        }

        public void Reset()
        {
            mCurrentIndex = -1;
        }

        object IEnumerator.Current
        {
            get
            {
                try
                {
                    return new WaveDataDisplay(this, mCurrentIndex);
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException("Index out of range");
                }
            }
        }
    }


    public class WaveformDataRecord
    {
        public override bool Equals(object obj)
        {
            WaveformDataRecord other = obj as WaveformDataRecord;
            // Records are equal when the whole 32-bit word matches, including the bytes above the
            // 16-bit views.
            return other != null && Data.Data32 == other.Data.Data32;
        }

        public override string ToString()
        {
            return String.Format("0x{0:X8}", Data.Data32);
        }

        public DataStruct Data = new DataStruct();

        public WaveformDataRecord()
        {
        }

        /// <summary>
        /// Every field overlays the same four bytes. On a little-endian machine, Data32 0x00AB1234
        /// reads as UData16 0x1234 and Status24 0xAB.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct DataStruct
        {
            [FieldOffset(0)]
            public Int32 Data32;
            [FieldOffset(0)]
            public UInt32 UData32;
            [FieldOffset(0)] 
            public Int16 Data24;
            [FieldOffset(0)]
            public UInt16 UData24;
            /// <summary>
            /// The third byte of the word, just above the 16-bit value.
            /// </summary>
            [FieldOffset(2)]
            public Byte Status24;
            [FieldOffset(0)]
            public Int16 Data16;
            [FieldOffset(0)]
            public UInt16 UData16;
        }
    }
}
