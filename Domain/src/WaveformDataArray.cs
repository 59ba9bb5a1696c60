using System.Collections;
using System.Collections.Generic;
using System;

namespace Domain
{
    /// <summary>
    /// Channel Array for a Waveform
    /// </summary>
    public class WaveformDataArray : IChannelArray, IList<IWaveDataDisplay>, IEnumerator<IWaveDataDisplay>
    {
        private int mCurrentIndex = -1;
        private WaveformDataRecord[] mWaveformData;
        private ushort mDataChannelUnitType;
        private byte mUnits;
        private DateTime mStartDateTime;
        private ulong mStartMillisecond;
        private uint mSampleRate;
        private uint mFrameSize;
        private string mWaveformName;

        /// <summary>
        /// Constructor - Used in drawing
        /// </summary>
        /// <param name="waveformName">The name of this wave</param>
        /// <param name="waveformData">The array of data from the tdr</param>
        /// <param name="dataChannelUnitType">How to scale the data</param>
        /// <param name="units">How to label the waves</param>
        /// <param name="startDateTime">When the wave starts</param>
        /// <param name="startMillisecond">The millisecond marker of the start of this wave</param>
        /// <param name="sampleRate">The number of times a datum is repeated to make it fill a sample</param>
        /// <param name="frameSize">The number of data points</param>
        public WaveformDataArray(string waveformName, WaveformDataRecord[] waveformData, ushort dataChannelUnitType, byte units, DateTime startDateTime, ulong startMillisecond, uint sampleRate, uint frameSize)
        {
            mWaveformName = waveformName;
            mWaveformData = waveformData;
            mDataChannelUnitType = dataChannelUnitType;
            mUnits = units;
            mStartDateTime = startDateTime;
            mStartMillisecond = startMillisecond;
            mSampleRate = sampleRate;
            mFrameSize = frameSize;
        }

        #region IChannelArray Members

        /// <summary>
        /// The name of the Waveform
        /// </summary>
        public string WaveformName
        {
            get { return mWaveformName; }
        }

        /// <summary>
        /// The number of data points in a waveform
        /// </summary>
        public int Length
        {
            get 
            {
                // we can be initialized before we have been sent the array
                if(mWaveformData == null || mWaveformData.Length == 0)
                {
                    return (int)(mFrameSize);
                }
                else
                {
                    return mWaveformData.Length; 
                }
            }
        }

        /// <summary>
        /// Some channels have a bad data display
        /// </summary>
        public ushort StatusDisplayFilter
        {
            get 
            {
                return 0;            
            }
        }

        /// <summary>
        /// Some channels can turn a filter off
        /// </summary>
        public bool HasBypassFilter
        {
            get 
            {
                return false;
            }
        }

        /// <summary>
        /// The minimum value in the samples
        /// </summary>
        public int Min()
        {
            // When no samples exist the result is 0 rather than int.MaxValue, so an empty array
            // never reports an extreme value as its range.
            int result = int.MaxValue;
            if (mWaveformData != null && mWaveformData.Length > 0)
            {
                for (int dataIndex = 0; dataIndex < mWaveformData.Length; dataIndex++)
                {
                    result = Math.Min(result, mWaveformData[dataIndex].Data.Data24);
                }
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// The maximum value in the samples
        /// </summary>
        public int Max()
        {
            int result = int.MinValue;
            if (mWaveformData != null && mWaveformData.Length > 0)
            {
                for (int dataIndex = 0; dataIndex < mWaveformData.Length; dataIndex++)
                {
                    result = Math.Max(result, mWaveformData[dataIndex].Data.Data24);
                }
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// The SMTime field from the wave_data structure in legacy firmware
        /// </summary>
        /// <param name="index">The data point</param>
        /// <returns>The date and time for this data point</returns>
        public DateTime GetDateTime(int index)
        {
            // get waveform start time from header
            // and calculate actual wave time: waveStart + delta time
            // delta time in ms = index * TimeBase (1000) / sampleRate            

            long deltaTimeMs = (long)index * DataChannelUnitType.TimeBase / ((int)mSampleRate / 100);

            return mStartDateTime.AddMilliseconds((double)deltaTimeMs);
        }

        /// <summary>
        /// The source timestamp field from the wave_data structure in recent firmware
        /// </summary>
        /// <param name="index">The data point</param>
        /// <returns>The millisecond marker for this data point</returns>
        public ulong GetMilliseconds(int index)
        {
            return mStartMillisecond + (ulong)(((long)index * DataChannelUnitType.TimeBase) / ((int)mSampleRate / 100));            
        }

        /// <summary>
        /// The value of this data point
        /// </summary>
        /// <param name="index">The data point</param>
        /// <returns>The value for this data point</returns>
        public short GetShort(int index)
        {
            if (mWaveformData == null || mWaveformData.Length == 0)
            {
                return 0;
            }
            else
            {
                return mWaveformData[index].Data.Data24;
            }
        }

        /// <summary>
        /// This map create a bit mask based on the log wave_data_detection_status_t
        /// </summary>
        /// <param name="index">The data point</param>
        /// <returns>True if this sample is invalid</returns>
        public ushort DataStatus(int index)
        {
            // Recorded samples carry their own status; when there are none, a status is chosen by
            // channel type, and each case matches the mask that IsDataValid tests for that
            // channel.
            if (mWaveformData != null && mWaveformData.Length > 0)
            {
                return mWaveformData[index].Data.Status24;
            }
            else
            {
                // A channel type not in the list gets every detection bit set.
                ushort result = WaveformDataElement.All_Data_Detection_Status_On;
                switch (mDataChannelUnitType)
                {
                    /// flags set as CheckDataIsValid() in <DSP>/src/wave_data.c
                    case DataChannelUnitType.ChannelIdEcg:
                    case DataChannelUnitType.ChannelIdEcgHardFilter:
                    case DataChannelUnitType.ChannelIdImpedance:
                    case DataChannelUnitType.ChannelIdIbp1:
                    result = WaveformDataElement.All_Data_Detection_Status_On;
                    break;
                    case DataChannelUnitType.ChannelIdSpO2:
                    result = WaveformDataElement.Spo2_Data_Detection_Status_On;
                    break;
                    case DataChannelUnitType.ChannelIdEtCo2:
                    result = WaveformDataElement.Co2_Data_Detection_Status_On;
                    break;                    
                }
                return result;
            }
        }

        /// <summary>
        /// Bad data is displayed on some channels
        /// </summary>
        public bool IsDataValid(int index)
        {
            // Channel types not in the list are always reported valid, whatever their status bits
            // say.
            bool result = true;
            switch (mDataChannelUnitType)
            {
                /// flags set as CheckDataIsValid() in <DSP>/src/wave_data.c
                case DataChannelUnitType.ChannelIdEcg:
                case DataChannelUnitType.ChannelIdEcgHardFilter:
                case DataChannelUnitType.ChannelIdImpedance:
                result = ((DataStatus(index) & WaveformDataElement.All_Data_Detection_Status_On) == 0);
                break;
                case DataChannelUnitType.ChannelIdSpO2:
                result = ((DataStatus(index) & WaveformDataElement.Spo2_Data_Detection_Status_On) == 0);
                break;
                case DataChannelUnitType.ChannelIdEtCo2:
                result = ((DataStatus(index) & WaveformDataElement.Co2_Data_Detection_Status_On) == 0);
                break;
                case DataChannelUnitType.ChannelIdIbp1:
                result = ((DataStatus(index) & WaveformDataElement.All_Data_Detection_Status_On) == 0);
                break;                
            }
            return result;
        }

        /// <summary>
        /// Some channels can turn the filter on and off
        /// </summary>
        /// <param name="index">The data point</param>
        /// <returns>True if the filter was off when data was sent from firmware</returns>
        public bool IsBypassFilterOn(int index)
        {
            return false;
        }

        /// <summary>
        /// The units for the numbers in this data set
        /// </summary>
        public byte Units
        {
            get { return mUnits; }
        }
        #endregion

        #region IList<IWaveDataDisplay> Members

        /// <summary>
        /// The index in this list of a particular datum
        /// </summary>
        public int IndexOf(IWaveDataDisplay item)
        {
            // This inverts GetDateTime: milliseconds since the start times the rate in Hz divided
            // by TimeBase. The cast to long keeps the product from overflowing int.
            int dateTimeIndex = (int)((item.DataDateTime - mStartDateTime).TotalMilliseconds);
            return (int)((long)dateTimeIndex * (mSampleRate / 100) / DataChannelUnitType.TimeBase);
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="index">The data point</param>
        /// <param name="item">The value to insert</param>
        public void Insert(int index, IWaveDataDisplay item)
        {
            // do nothing
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="index">The data point</param>
        public void RemoveAt(int index)
        {
            // do nothing
        }

        /// <summary>
        /// Get a datum out of the collection
        /// </summary>
        /// <param name="index">The data point</param>
        public IWaveDataDisplay this[int index]
        {
            get
            {
                try
                {
                    // An IndexOutOfRangeException thrown while building the display item is
                    // rethrown as InvalidOperationException, so callers see one exception type for
                    // a bad position.
                    return new WaveDataDisplay(this, index);
                }
                catch (IndexOutOfRangeException)
                {
                    throw new System.InvalidOperationException("Index out of range");
                }
            }
            set
            {
                // do nothing
            }
        }

        #endregion

        #region ICollection<IWaveDataDisplay> Members

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="item">The value to insert</param>
        public void Add(IWaveDataDisplay item)
        {
            // do nothing
        }

        /// <summary>
        /// Not supported
        /// </summary>
        public void Clear()
        {
            // do nothing
        }

        /// <summary>
        /// Determine if the datum represented by the time is still valid
        /// </summary>
        /// <param name="item">The date time to find</param>
        /// <returns>True if the index is valid</returns>
        public bool Contains(IWaveDataDisplay item)
        {
            int index = IndexOf(item);
            // An item counts as contained when its time maps to an index from 0 up to Length - 1,
            // so items are matched by time rather than by reference.
            return (index >= 0 && index < this.Length);
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="array">The source array</param>
        /// <param name="arrayIndex">The index</param>
        public void CopyTo(IWaveDataDisplay[] array, int arrayIndex)
        {
            // do nothing
        }

        /// <summary>
        /// The number of data points
        /// </summary>
        public int Count
        {
            get { return this.Length; }
        }

        /// <summary>
        /// Since the subsample is expanded, data is immutable
        /// </summary>
        public bool IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="item">The item to remove</param>
        /// <returns>Always false</returns>
        public bool Remove(IWaveDataDisplay item)
        {
            return false;
        }

        #endregion

        #region IEnumerable<IWaveDataDisplay> Members

        /// <summary>
        /// Get an enumerator from the collection
        /// </summary>
        /// <returns>The encapsulated data</returns>
        public IEnumerator<IWaveDataDisplay> GetEnumerator()
        {
            for (int index = 0; index < this.Length; index++)
            {
                yield return this[index];
            }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Get an enumerator from the collection
        /// </summary>
        /// <returns>The encapsulated data</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IEnumerator<IWaveDataDisplay> Members

        /// <summary>
        /// Retrieve a specific item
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
                    throw new System.InvalidOperationException("Index out of range");
                }
            }
        }

        /// <summary>
        /// Reset the enumeration position
        /// </summary>
        public void Dispose()
        {
            this.mCurrentIndex = -1;
        }

        #endregion

        #region IEnumerator Members

        /// <summary>
        /// Move to the next item in the collection
        /// </summary>
        /// <returns>True if there are more items to access</returns>
        public bool MoveNext()
        {
            mCurrentIndex++;
            // The position advances before the check, so the first call moves from -1 to 0.
            return (mCurrentIndex < this.Length);
        }

        /// <summary>
        /// Start at the beginning of the collection
        /// </summary>
        public void Reset()
        {
            mCurrentIndex = -1;
        }

        /// <summary>
        /// Return a specific item
        /// </summary>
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
                    throw new System.InvalidOperationException("Index out of range");
                }
            }
        }

        #endregion
    }
}
