/*
 * Presents one CPR acceleration record as a single-channel wave through three views at once:
 * IWaveData, its own IChannelArray, and a list of IWaveDataDisplay samples. DataRecords returns a
 * list holding only this object, so any code that walks channels comes back to the same record.
 * The sample values come from WaveformData, but the number of samples reported comes from
 * SampleCount, and times come from the Header. Each indexed read builds a new WaveDataDisplay. The
 * object also carries its own enumerator state, moved by MoveNext, Reset and Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Collections;

namespace Domain
{
    /// <summary>
    /// A single-channel CPR acceleration record. It acts as its own wave data and its own channel
    /// array.
    /// </summary>
    public class CprAccelerationWave : DomainDataRecord, IWaveData, IChannelArray, IEnumerator<IWaveDataDisplay>
    {
        /// <summary>
        /// Version number of this record layout. WaveformOffset switches on it.
        /// </summary>
        public const UInt16 CurrentRecordVersion = 1;
        public const int   WaveformOffset_v1 = 12;  // length after the Header Record


        /// <summary>
        /// Stored as a field here. Time lookups through the interfaces use Header instead.
        /// </summary>
        [RequiredMember]
        public UInt64 Timestamp { get; set; }
        /// <summary>
        /// Drives Length, Count, NumberOfDataRecords and enumeration. The size of WaveformData does
        /// not affect any of these.
        /// </summary>
        [OptionalMember]
        public UInt32 SampleCount { get; set; }
        [RequiredMember]
        public UInt16[] WaveformData { get; set; }
        /// <summary>
        /// The array size of 500 is fixed here and is not linked to SampleCount.
        /// </summary>
        public CprAccelerationWave()
        {
            //
            // set 500 = 1/50 seconds * 25Khz sample rate * 1 second
            //
            WaveformData = new UInt16[500];
        }

        /// <summary>
        /// Every RecordVersion gives the same result, because the default branch uses the v1 value:
        /// 28 + 12 = 40.
        /// </summary>
        public int WaveformOffset
        {
            get
            {
                int offset = 0;
                UInt16 version = Header.RecordVersion;
                switch (version)
                {
                    case 1:
                        offset = WaveformOffset_v1;
                        break;
                    default:
                        offset = WaveformOffset_v1;
                        break;
                }
                return 28 + offset;  // data offset
            }
        }

        #region IWaveData Members


        /// <summary>
        /// Takes the time from the record header, not from Timestamp.
        /// </summary>
        public DateTime LocalDateTime
        {
            get { return Header.LocalDateTime;  }
        }

        public UInt16 CaseListId
        {
            get { return Header.CaseListId;  }
        }

        /// <summary>
        /// There is only one wave, so waveNumber is ignored. The lookup uses key 30, the same key
        /// as DataChannelType.
        /// </summary>
        public string WaveformName(int waveNumber)
        {
            return DataChannelUnitType.GetDescription(30);
        }
        /// <summary>
        /// The same fixed rate is returned for every waveNumber.
        /// </summary>
        public UInt32 WaveSampleRate(int waveNumber)
        {
            return 25000;   // Hz
        }

        /// <summary>
        /// Reports SampleCount, however many entries WaveformData actually has.
        /// </summary>
        public UInt32 NumberOfDataRecords(int waveNumber)
        {
            return SampleCount;
        }

        public UInt32 WaveAmplitude(int waveNumber)
        {
            return 1;
        }

        public ushort NumberOfWaveforms
        {
            get { return 1; }
        }

        public byte RecordFlags
        {
            get { return 0;  }
        }

        public bool LabelGraph(int waveNumber)
        {
            return true;
        }

        public DataChannelUnitType DataChannelType(int waveNumber)
        {
            return DataChannelUnitType.Dictionary[30];  // CPR Acceleration
        }

        /// <summary>
        /// Created on first read and holds only this object. Later reads return the same list
        /// instance.
        /// </summary>
        List<IChannelArray> mChannelArray = null;
        public List<IChannelArray> DataRecords
        {
            get 
            {
                if(mChannelArray == null)
                {
                    mChannelArray = new List<IChannelArray>();
                    mChannelArray.Add(this);
                }
                return mChannelArray; 
            }
        }

        /// <summary>
        /// Created empty on first read. Nothing in this class adds entries, so any contents come
        /// from callers.
        /// </summary>
        List<DomainDataRecord> mEventRecords = null;
        public List<DomainDataRecord> EventRecords
        {
            get
            {
                if (mEventRecords == null)
                {
                    mEventRecords = new List<DomainDataRecord>();
                }
                return mEventRecords;
            }
        }
        #endregion

        #region IChannelArray Members

        /// <summary>
        /// Explicit interface member that gives the same description as WaveformName(int).
        /// </summary>
        string IChannelArray.WaveformName
        {
            get { return DataChannelUnitType.GetDescription(30); }
        }

        /// <summary>
        /// The count of usable samples, cast from SampleCount.
        /// </summary>
        public int Length
        {
            get { return (int)SampleCount; }
        }

        public UInt16 StatusDisplayFilter
        {
            get { return 0;  }
        }

        public bool HasBypassFilter
        {
            get 
            {
                return false;
            }
        }

        /// <summary>
        /// Scans all of WaveformData, not only the first SampleCount entries. For [3, 1, 7] it
        /// returns 1. A null or empty array gives 0 instead of int.MaxValue.
        /// </summary>
        public int Min()
        {
            int min = int.MaxValue;
            if (WaveformData != null && WaveformData.Length > 0)
            {
                for (int i = 0; i < WaveformData.Length; i++)
                {
                    min = Math.Min(min, (int)WaveformData[i]);
                }
            }
            else
            {
                min = 0;
            }
            return min;
        }

        /// <summary>
        /// Scans the whole array in the same way as Min, so [3, 1, 7] gives 7. A null or empty
        /// array gives 0.
        /// </summary>
        public int Max()
        {
            int max = int.MinValue;
            if (WaveformData != null && WaveformData.Length > 0)
            {
                for (int i = 0; i < WaveformData.Length; i++)
                {
                    max = Math.Max(max, (int)WaveformData[i]);
                }
            }
            else
            {
                max = 0;
            }
            return max;
        }

        /// <summary>
        /// Every index returns the same header time. Samples have no time of their own here.
        /// </summary>
        public DateTime GetDateTime(int index)
        {
            return Header.LocalDateTime;
        }

        /// <summary>
        /// Every index returns the same header millisecond marker.
        /// </summary>
        public UInt64 GetMilliseconds(int index)
        {
            return Header.MillisecondMarker;
        }

        /// <summary>
        /// Returns 0 for a null array or an index past the end. Values above 32767 wrap when cast,
        /// so 40000 comes back as -25536.
        /// </summary>
        public Int16 GetShort(int index)
        {
            if (WaveformData == null || index >= WaveformData.Length)
            {
                return 0;
            }

            return (Int16)WaveformData[index];
        }

        public UInt16 DataStatus(int index)
        {
            return 0;
        }

        public bool IsDataValid(int index)
        {
            return true;
        }

        public bool IsBypassFilterOn(int index)
        {
            return false;
        }

        public byte Units
        {
            get 
            {
                return 0;
            }
        }

        #endregion

        #region IList<IWaveDataDisplay> Members

        /// <summary>
        /// Cursor used by MoveNext, Current, Reset and Dispose, where -1 means before the first
        /// sample. GetEnumerator does not use it: it yields through its own iterator.
        /// </summary>
        int mCurrentIndex = -1;

        /// <summary>
        /// Returns the item's SampleNumber without searching, so any item answers with its own
        /// number, whatever record it belongs to.
        /// </summary>
        public int IndexOf(IWaveDataDisplay item)
        {
            return item.SampleNumber;
        }

        public void Insert(int index, IWaveDataDisplay item)
        {
            // if we dont implement it its OK
        }

        public void RemoveAt(int index)
        {
            // if we dont implement it its OK
        }

        /// <summary>
        /// Each read builds a new WaveDataDisplay for the index, so two reads of the same index
        /// give different objects. Assignments are ignored.
        /// </summary>
        public IWaveDataDisplay this[int index]
        {
            get { return new WaveDataDisplay(this, index);  }
            set { ; }
        }

        #endregion

        #region ICollection<IWaveDataDisplay> Members

        public void Add(IWaveDataDisplay item)
        {
            // if we dont implement it its OK
        }

        public void Clear()
        {
            // if we dont implement it its OK
        }

        /// <summary>
        /// True when the item's SampleNumber falls in 0 to Length-1. For example, with Length 3,
        /// sample numbers 0 to 2 match and 3 does not.
        /// </summary>
        public bool Contains(IWaveDataDisplay item)
        {
            int index = IndexOf(item);
            return (index >= 0 && index < Length);
        }

        public void CopyTo(IWaveDataDisplay[] array, int arrayIndex)
        {
        }

        public int Count
        {
            get { return Length; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool Remove(IWaveDataDisplay item)
        {
            // if we dont implement it its OK
            return false;
        }

        #endregion

        #region IEnumerable<IWaveDataDisplay> Members

        /// <summary>
        /// Yields Length views through the indexer, starting from index 0. It leaves mCurrentIndex
        /// alone.
        /// </summary>
        public IEnumerator<IWaveDataDisplay> GetEnumerator()
        {
            for (int index = 0; index < Length; index++)
            {
                yield return this[index];
            }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IEnumerator<IWaveDataDisplay> Members

        /// <summary>
        /// Builds a view at mCurrentIndex. Any IndexOutOfRangeException raised while building it is
        /// rethrown as InvalidOperationException.
        /// </summary>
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

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Puts the cursor back to -1, the same as Reset, so the object can be enumerated again
        /// after disposal.
        /// </summary>
        public void Dispose()
        {
            mCurrentIndex = -1;
        }

        #endregion

        #region IEnumerator Members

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

        /// <summary>
        /// Moves the cursor first and then compares it. With Length 3 it returns true for 0, 1 and
        /// 2, and false once it reaches 3.
        /// </summary>
        public bool MoveNext()
        {
            mCurrentIndex++;
            return (mCurrentIndex < Length);
        }

        /// <summary>
        /// Sends the cursor back to before the first sample.
        /// </summary>
        public void Reset()
        {
            mCurrentIndex = -1;
        }

        #endregion
    }
}
