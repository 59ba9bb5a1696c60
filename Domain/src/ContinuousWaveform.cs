using System;
using System.Collections.Generic;
using System.Linq;

namespace Domain
{
    /// <summary>
    /// This class contains a continuous waveform from the tdr file
    /// </summary>
    public class ContinuousWaveform : DomainDataRecord, IWaveData
    {
        public const ushort CurrentRecordVersion = 1;

        private List<IChannelArray> mChannelArray { get; set; }
        private List<DomainDataRecord> mEventRecords;

        #region Generated - Data Members

        /// <summary>
        /// The Patient Mode for a continuous waveform
        /// </summary>
        [OptionalMember]
        public byte PatientMode { get; set; }

        /// <summary>
        /// Padding byte for a continuous waveform
        /// </summary>
        public byte Padding1 { get; set; }

        /// <summary>
        /// The first 16 bit word for a continuous waveform
        /// </summary>
        [OptionalMember]
        public ushort HeaderData1 { get; set; }

        /// <summary>
        /// The second 16 bit word for a continuous waveform
        /// </summary>
        [OptionalMember]
        public ushort HeaderData2 { get; set; }

        /// <summary>
        /// The third 16 bit word for a continuous waveform
        /// </summary>
        [OptionalMember]
        public ushort HeaderData3 { get; set; }

        /// <summary>
        /// The Ecg 12 lead label for a continuous waveform
        /// </summary>
        [OptionalMember]
        public byte EcgLeadLabels { get; set; }

        /// <summary>
        /// The Notch Setting for a continuous waveform
        /// </summary>
        [OptionalMember]
        public byte NotchSetting { get; set; }

        /// <summary>
        /// The number of Waveforms in this object
        /// </summary>
        [RequiredMember]
        public ushort WaveformCount { get; set; }

        /// <summary>
        /// The offset of the start of each waveform record
        /// </summary>
        public uint[] WaveformOffset { get; set; }

        /// <summary>
        /// The Waveform Data
        /// </summary>
        [RequiredMember]
        public WaveformDataElement[] Waveforms { get; set;}

        #endregion
    
        #region Construction
        
        /// <summary>
        /// constructor
        /// </summary>
        public ContinuousWaveform()
        {
        }

        public ContinuousWaveform(int waveformAllocation)
        {
            Waveforms = new WaveformDataElement[waveformAllocation];
        }
        #endregion

        #region Display Methods

        /// <summary>
        /// The first 16 bit word for a continuous waveform
        /// </summary>
        public string HeaderData1Display
        {
            get
            {
                string result = HeaderData1.ToString();
                return result;
            }
        }

        /// <summary>
        /// The second 16 bit word for a continuous waveform
        /// </summary>
        public string HeaderData2Display
        {
            get
            {
                string result = HeaderData2.ToString();
                return result;
            }
        }

        /// <summary>
        /// The third 16 bit word for a continuous waveform
        /// </summary>
        public string HeaderData3Display
        {
            get
            {
                string result = HeaderData3.ToString();
                return result;
            }
        }


        /// <summary>
        /// Display the data for the Patient Mode string
        /// </summary>
        public string PatientModeDisplay
        {
            get
            {
                return PatientDataElement.PatientModeDisplay(PatientMode);
            }
        }


        /// <summary>
        /// Display the data for the Sync State string
        /// </summary>
        public string SyncStateDisplay(byte syncState)
        {
            string result = string.Format("Unknown ({0})", syncState);
            switch (syncState)
            {
                case 0:
                    result = "No sync";
                    break;

                case 1:
                    result = "Sync";
                    break;

                case 2:
                    result = "Sync on before defib only";
                    break;
            }
            return result;
        }
        #endregion

        #region IWaveData Members

        /// <summary>
        /// The start time of the waveform data (relative to start of TDP)
        /// </summary>
        public int ElapsedTimeStart
        {
            get
            {
                // the start of the waveform data is the time stamp of the first data point
                // (i.e. the beginning of the waveform): header.ElapsedTime minus waveform length
                return (int)(Header.ElapsedTime - (Waveforms[0].WavelengthMs / 1000));
            }
        }

        /// <summary>
        /// Set WaveMitVersioning.wave_data.WaveStart.MillisecondMarker to value calculated from
        /// this object SMTime and next WaveData's MSTime. This is to correct the clock error caused by
        /// SM in DC v4 and earlier during case replay.
        /// </summary>
        public ulong CorrectMsMarker(ContinuousWaveform nextWave)
        {
            // With FrameSize 250 and SampleTime 4000 this gives 250 * 4000 / 1000 = 1,000,000; the
            // product is done in uint and wraps past 4,294,967,295.
            uint waveDuration = Waveforms[0].FrameSize * Waveforms[0].SampleTime / 1000;   // in ms            
            ulong result = Header.MillisecondMarker;
            // A marker is only changed when it is later than the next wave's marker, and then it
            // is set to the next start minus this wave's duration.
            if (result > nextWave.Header.MillisecondMarker)
            {
                // The subtraction is unsigned, so a next marker smaller than waveDuration wraps to
                // a very large value.
                result = nextWave.Header.MillisecondMarker - waveDuration;
                // Storing the result in Corrected leaves MillisecondMarkerOriginal unchanged, so
                // the header still keeps the recorded value.
                Header.MillisecondMarkerCorrected = result;
            }


            return result;
        }

        /// <summary>
        /// the local time/date of this waveform
        /// </summary>
        public DateTime LocalDateTime
        {
            get { return Header.LocalDateTime; }            
        }

        /// <summary>
        /// the sequence id of this UDC
        /// </summary>
        public ushort CaseListId
        {
            get { return Header.CaseListId; }
        }        

        /// <summary>
        /// The name of a waveform based on the waveform number in the set
        /// </summary>
        /// <param name="waveNumber">The waveform number</param>
        /// <returns>The name of the waveform</returns>
        public string WaveformName(int waveNumber)
        {
            return DataChannelUnitType.GetDescription(DataChannelType(waveNumber).Id);
        }

        public string ShortName(int waveNumber)
        {
            return DataChannelUnitType.GetShortName(DataChannelType(waveNumber).Id);           
        }

        /// <summary>
        /// The time between data points in 10's of nanoseconds
        /// </summary>
        public uint WaveSampleRate(int waveNumber)
        {
            if (Waveforms[waveNumber].SampleTime > 0)
            {
                // SampleTime is in 10 ns units, so 100,000,000 / SampleTime gives a rate in units
                // of 0.01 Hz; a SampleTime of 400000 (4 ms) gives 250, and a SampleTime above
                // 100,000,000 gives 0.
                return (100000000 / Waveforms[waveNumber].SampleTime);
            }
            // A SampleTime of zero falls back to a default chosen by channel type: types below 15
            // get 50000, and every other type gets 12500.
            if (Waveforms[waveNumber].DataChannelUnitType < 15)
            {
                return 50000;
            }
            if (Waveforms[waveNumber].DataChannelUnitType >= 18)
            {
                return 12500;
            }
            return 12500;
        }

        /// <summary>
        /// The number of data points in a waveform
        /// </summary>
        public uint NumberOfDataRecords(int waveNumber)
        {
            // A zero NumberOfDataRecords falls back to FrameSize, so a record with no count still
            // reports its frame length.
            if (Waveforms[waveNumber].NumberOfDataRecords > 0)
            {
                return Waveforms[waveNumber].NumberOfDataRecords;
            }
            return Waveforms[waveNumber].FrameSize;
        }

        /// <summary>
        /// The gain of data points in a waveform
        /// </summary>
        public uint WaveAmplitude(int waveNumber)
        {
            uint result = 1;

            // check for configuration values
            Dictionary<ushort, DataChannel> channelData = TdrProperties.CurrentDataChannelConfigurations.DataChannels;

            // determine key
            ushort key = Waveforms[waveNumber].DataChannelUnitType;

            if (DataChannelUnitType.ChannelIsIbp(key))
            {
                // For IBP, Units 1 is taken as the CC wave and is scaled through the IbpCc
                // configuration entry, defaulting to 10 rather than 1.
                if (Waveforms[waveNumber].Units == 1)
                {
                    // CC wave
                    result = channelData.ContainsKey(DataChannelUnitType.ChannelIdIbpCc) ? channelData[DataChannelUnitType.ChannelIdIbpCc].Scalar : 10;
                }
                else
                {
                    // mmHg wave
                    result = channelData.ContainsKey(key) ? channelData[key].Scalar : 1;
                }
            }
            else if (key == DataChannelUnitType.ChannelIdEtCo2)
            {                
                // for backward compatibility
                // if units is defined
                if (Waveforms[waveNumber].Units == 1)
                {
                    result = channelData.ContainsKey(DataChannelUnitType.ChannelIdEtCo2Perc) ? channelData[DataChannelUnitType.ChannelIdEtCo2Perc].Scalar : 100;
                }
                else if (Waveforms[waveNumber].Units == 5)
                {
                    result = channelData.ContainsKey(DataChannelUnitType.ChannelIdEtCo2Kpa) ? channelData[DataChannelUnitType.ChannelIdEtCo2Kpa].Scalar : 100;
                }
                else
                {
                    result = channelData.ContainsKey(key) ? channelData[key].Scalar : 1;
                }               
            }
            else
            {
                result = channelData.ContainsKey(key) ? channelData[key].Scalar : 1;
            }

            return result;
        }

        /// <summary>
        /// The number of waveforms in this object
        /// </summary>
        public ushort NumberOfWaveforms
        {
            get
            {
                return WaveformCount;
            }
        }

        /// <summary>
        /// The Record Flags byte (always zero for a continuous waveform)
        /// </summary>
        public byte RecordFlags
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Determine whether a graph label is shown for the channel
        /// </summary>
        public bool LabelGraph(int waveNumber)
        {
            // Every non-IBP channel is labelled; an IBP channel is labelled only when GeneralData
            // is zero.
            return (!Waveforms[waveNumber].IsIbp || Waveforms[waveNumber].GeneralData == 0); 
        }

        /// <summary>
        /// The type of data on a channel for the waveform
        /// </summary>
        /// <param name="waveNumber">Which channel to get the type for</param>
        /// <returns>The type of data</returns>
        /// <remarks>Used to determine appropriate colors and labels</remarks>
        public DataChannelUnitType DataChannelType(int waveNumber)
        {
            ushort key = Waveforms[waveNumber].DataChannelUnitType;
            // Unknown ids still produce a descriptor, so WaveformName and ShortName never see a
            // missing entry here.
            if (DataChannelUnitType.Dictionary.ContainsKey(key))
            {
                return DataChannelUnitType.Dictionary[key];
            }
            else
            {
                return new DataChannelUnitType(key, "**Unknown**");
            }
        }

        /// <summary>
        /// The channel arrays for the waveforms
        /// </summary>
        /// <returns>The data records</returns>
        public List<IChannelArray> DataRecords
        {
            get
            {
                // The arrays are built once on first access and cached, so Waveforms or the header
                // marker changed after that point are not reflected.
                if (mChannelArray == null)
                {
                    mChannelArray = new List<IChannelArray>();
                    for (int waveId = 0; waveId < WaveformCount; waveId++)
                    {
                        mChannelArray.Add(new WaveformDataArray(WaveformName(waveId), Waveforms[waveId].Samples,
                            Waveforms[waveId].DataChannelUnitType, Waveforms[waveId].Units,
                            LocalDateTime, Header.MillisecondMarker, WaveSampleRate(waveId), Waveforms[waveId].FrameSize));
                    }
                }

                return mChannelArray;
            }
        }

        /// <summary>
        /// List of waveformEvents that we've seen
        /// </summary>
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

    }
}
