using System;

namespace Domain {
    #region Interface WaveDataDisplay
    /// <summary>
    /// Data associated with a particular waveform measurement
    /// </summary>
    public class WaveDataDisplay : IWaveDataDisplay {
        #region Interface Fields
        private IChannelArray mChannelArray;
        private int mIndex;
        #endregion

        #region Interface Methods
        /// <summary>
        /// Initializes a new instance of the <see cref="WaveDataDisplay"/> class.
        /// </summary>
        /// <param name="channelArray">Parent channel array</param>
        /// <param name="index">The index of the data point</param>
        public WaveDataDisplay(IChannelArray channelArray, int index) {
            this.mChannelArray = channelArray;
            this.mIndex = index;
        }
        #endregion

        #region Interface Properties

        /// <summary>
        /// Gets the sample number for this data point
        /// </summary>
        public int SampleNumber { get { return mIndex + 1; } }

        /// <summary>
        /// Gets the DateTime for this data point
        /// </summary>
        public DateTime DataDateTime { get { return mChannelArray.GetDateTime(mIndex); } }

        /// <summary>
        /// Gets the value of the waveform measurment
        /// </summary>
        public int DataValue { get { return mChannelArray.GetShort(mIndex); } }

        /// <summary>
        /// Gets the DataStatus of this waveform measurement
        /// </summary>
        public ushort DataStatus { get { return (ushort) (mChannelArray.DataStatus(mIndex) ^ mChannelArray.StatusDisplayFilter); } }

        /// <summary>
        /// Gets whether the waveform measurement is valid
        /// </summary>
        public bool IsValid { get { return this.mChannelArray.IsDataValid(mIndex); } }

        /// <summary>
        /// Gets whether the filter was bypassed for this waveform measurement
        /// </summary>
        public bool BypassFilter { get { return this.mChannelArray.IsBypassFilterOn(mIndex); } }

        #endregion
    }
    #endregion
}
