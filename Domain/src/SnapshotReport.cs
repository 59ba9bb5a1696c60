using System;
using System.Collections.Generic;

namespace Domain
{
    /// <summary>
    /// Event snapshot: the header values, a trend element and up to WaveformCount waveforms. It
    /// also supplies the waveform data for plotting through IWaveData.
    /// </summary>
    public class SnapshotReport : DomainDataRecord, IWaveData
    {
        #region Constants
        public const UInt16 CurrentRecordVersion = 11;
        #endregion Constants

        #region Readonly Properties

        #region SnapshotSortCode
        public enum SnapshotTypeEnum
        {
            Pacer = 0,
            Defib,
            Treatment,
            Monitor,
            Alarm,
            AEDPresenting,
            AEDCheckPatient,
            AEDAnalysisResults,
            LTAalarm,
            Unknown = 99
        }
        #endregion SnapshotSortCode

        #region Time

        /// <summary>
        /// The snapshot starts PreEventSampleTime milliseconds before the header time. Example:
        /// header 12:00:10.000 with PreEventSampleTime 5000 gives 12:00:05.000.
        /// </summary>
        public System.DateTime LocalDateTime
        {
            get
            {
                return Header.LocalDateTime.AddMilliseconds(-PreEventSampleTime);
            }
        }

        #endregion Time

        #region CaseListId

        public UInt16 CaseListId
        {
            get
            {
                return Header.CaseListId;
            }
        }
        #endregion CaseListId

        #region IWaveData interface

        public string WaveformName(int waveNumber)
        {
            return DataChannelUnitType.GetDescription(DataChannelType(waveNumber).Id);
        }

        /// <summary>
        /// Returned value is ten times the rate. Example: SampleTime 2,000,000 gives (1e9 / 2e6) /
        /// 10 = 50.
        /// </summary>
        public UInt32 WaveSampleRate(int waveNumber)
        {
            // A zero SampleTime would divide by zero, so a table value is used instead.
            if (Waveforms[waveNumber].SampleTime > 0)
            {
                return (1000000000 / Waveforms[waveNumber].SampleTime) / 10;
            }
            else
            {
                UInt16 DataChannelId = Waveforms[waveNumber].DataChannelUnitType;
                // Both later branches give 12500, so only ids below 15 get 50000.
                return DataChannelId < 15 ? 50000u : DataChannelId < 18 ? 12500u : 12500u;
            }
        }

        public UInt32 NumberOfDataRecords(int waveNumber)
        {
            return Waveforms[waveNumber].NumberOfDataRecords;
        }
        // Returns the configured scalar of the waveform's data channel, or 1 if none is configured.
        public UInt32 WaveAmplitude(int waveNumber)
        {
            UInt32 Scale = 1;
            UInt16 DataChannelId = Waveforms[waveNumber].DataChannelUnitType;
            if (TdrProperties.CurrentDataChannelConfigurations.DataChannels.ContainsKey(DataChannelId))
            {
                Scale = TdrProperties.CurrentDataChannelConfigurations.DataChannels[DataChannelId].Scalar;
            }
            return Scale;
        }

        public UInt16 NumberOfWaveforms
        {
            get 
            { 
                return WaveformCount; 
            }
        }

        public Byte RecordFlags
        {
            get
            {
                // This record type always reports no flags.
                return 0;
            }
        }

        // Returns true if we should label the graph.
        public bool LabelGraph(int waveNumber)
        {
            // Only IBP waveforms can be left unlabelled: an IBP wave with nonzero GeneralData
            // returns false, and every other wave returns true.
            if (!Waveforms[waveNumber].IsIbp)
            {
                return true;
            }
            if (Waveforms[waveNumber].GeneralData != 0)
            {
                return false;
            }
            return true;
        }

        public DataChannelUnitType DataChannelType(int waveNumber)
        {
            UInt16 DataChannelId = Waveforms[waveNumber].DataChannelUnitType;
            // An id not in the table gives a new "**Unknown**" entry each call instead of
            // throwing, so WaveformName works for any id.
            if (DataChannelUnitType.Dictionary.ContainsKey(DataChannelId))
              return DataChannelUnitType.Dictionary[DataChannelId];
            else
              return new DataChannelUnitType(DataChannelId, "**Unknown**");
        }

        public List<IChannelArray> DataRecords
        {
          get
          {
            // Built once on first access and cached; later changes to Waveforms or WaveformCount
            // are not reflected. WaveformCount must not exceed the length of Waveforms, or
            // indexing throws.
            if (mChannelArray == null)
            {
              mChannelArray = new List<IChannelArray>();

              for (int i = 0; i < WaveformCount; i++)
              {
                mChannelArray.Add(new WaveformDataArray(WaveformName(i),
                                              Waveforms[i].Samples,
                                              Waveforms[i].DataChannelUnitType,
                                              Waveforms[i].Units,
                                              this.LocalDateTime,
                                              this.Header.MillisecondMarker,
                                              WaveSampleRate(i),
                                              Waveforms[i].FrameSize));
              }
            }
            return mChannelArray;
          }
        }
 
        // Snapshot does not use event record types
        public List<DomainDataRecord> EventRecords
        {
          get
          {
              if (mEventRecords == null)
              {
                  // Created lazily and always empty for snapshots, so callers can enumerate it
                  // without a null check.
                  mEventRecords = new List<DomainDataRecord>();
              }
            return mEventRecords;
          }
        }
   
        #endregion IWaveData interface

        #endregion Readonly Properties

        #region Properties

        #region Dependent Properties
        #region SnapshotString
        [OptionalMember]
        public UInt32 DeviceEventCode { get; set; }
        #endregion SnapshotString

        #region SnapshotId
        /// <summary>
        /// Summary:
        /// Unique identifier for a snapshot event.
        /// </summary>
        [RequiredMember]
        public string SnapshotId { get; set; }
        #endregion SnapshotId

        #region Unique Identifier
        /// <summary>
        /// Summary:
        /// Unique Case Identifier
        /// </summary>
        [RequiredMember]
        public string UniqueCaseId { get; set; }
        #endregion Unique Identifier

        #region SnapshotType
        /// <summary>
        /// Summary:
        /// Type of snapshot (defibrillation, pacer, alarm, monitor, etc) indicates which event like alarm etc
        /// triggered the snapshot or if the snapshot was due to an operator action.
        /// </summary>
        [RequiredMember]
        public Byte SnapshotType { get; set; }
        #endregion SnapshotType

        #region PatientMode
        /// <summary>
        /// Summary:
        /// Used to indicate the specific mode (state) that the device is in.
        /// Examples: Monitor/Defibrillate/Pacing
        /// </summary>
        [RequiredMember]
        public Byte PatientMode { get; set; } // Defib/Monitor/Pacer
        #endregion PatientMode

        #region SnapshotString
        [OptionalMember]
        public string SnapshotString { get; set; }
        #endregion SnapshotString

        #region HeaderDataX

        #region HeaderData1
        /// <summary>
        /// Summary:
        /// Snapshot header element subelement for use by other code. 
        /// Will be returned as context detail, will not be explicitly modified.
        /// </summary>
        [OptionalMember]
        public UInt16 HeaderData1 { get; set; }
        #endregion HeaderData1

        #region HeaderData2
        /// <summary>
        /// Summary:
        /// Snapshot header element subelement for use by other code. 
        /// Will be returned as context detail, will not be explicitly modified.
        /// </summary>
        [OptionalMember]
        public UInt16 HeaderData2 { get; set; }
        #endregion HeaderData2

        #region HeaderData3
        /// <summary>
        /// Summary:
        /// Snapshot header element subelement for use by other code. 
        /// Will be returned as context detail, will not be explicitly modified.
        /// </summary>
        [OptionalMember]
        public UInt16 HeaderData3 { get; set; }
        #endregion HeaderData3

        #endregion HeaderDataX

        #region EcgLeadLabels
        /// <summary>
        /// Summary:
        /// ECG cable leads connected (3, 5 or 12), Ecg lead select for display).
        /// This information is only available for certain events, otherwise it will
        /// contain 0xFFH.
        /// </summary>
        [RequiredMember]
        public Byte EcgLeadLabels { get; set; }
        #endregion EcgLeadLabels

        #region NotchSetting
        /// <summary>
        /// Summary:
        /// Notch setting.
        /// </summary>
        [RequiredMember]
        public byte NotchSetting { get; set; }
        #endregion NotchSetting

        #region PaddingFields
        public UInt16 Padding1 { get; set; } 
        #endregion PaddingFields

        #region GeneralPurposeFields

        #region PreEventSampleTime
        /// <summary>
        /// Summary:
        /// Time of sample before snapshot event trigger occurred.
        /// </summary>
        [RequiredMember]
        public UInt32 PreEventSampleTime { get; set; }
        #endregion PreEventSampleTime
       
        #region ChartSpeed
        /// <summary>
        /// Summary:
        /// Values: 25, 50 0r 75 mm/sec
        /// </summary>
        [RequiredMember]
        public UInt16 ChartSpeed { get; set; }
        #endregion ChartSpeed
       
        #region SyncState
        [RequiredMember]
        public Byte SyncState { get; set; }
        #endregion SyncState
        #endregion GeneralPurposeFields
        #region PaddingFields1
        public Byte Padding2 { get; set; }
        #endregion PaddingFields1

        #region Trend
        
        /// <summary>
        /// Summary:
        /// Trend data recorded with the snapshot.
        /// </summary>
        [RequiredMember]
        public TrendDataElement Trend { get; set; }

        #endregion Trend

        #region Waveforms

        #region WaveformCount
        [RequiredMember]
        public UInt16 WaveformCount { get; set; }
        #endregion WaveformCount

        #region PaddingFields2
        public UInt16 Padding3 { get; set; }
        #endregion PaddingFields2

        #region WaveformOffsets

        public UInt32 Waveform1Offset { get; set; }

        public UInt32 Waveform2Offset { get; set; }

        public UInt32 Waveform3Offset { get; set; }

        public UInt32 Waveform4Offset { get; set; }

        #region Waveforms
        [RequiredMember]
        public WaveformDataElement[] Waveforms { get; set; }
        #endregion Waveforms

        #endregion WaveformOffsets

        #endregion Waveforms

        #endregion Dependent Properties
        #region Calculated Properties
        #region SnapshotTypeAsEnum
        /// <summary>
        /// Summary:
        /// Gets and returns a value based on the stored (enum index) value if the user explicitly wants the return to be in enum format.
        /// Sets this value, ensuring it is set at the required rec. (enum index) value when the user sets using an enum value.
        /// </summary>
        public SnapshotTypeEnum SnapshotTypeAsEnum
        {
            get
            {
                return (SnapshotTypeEnum)this.SnapshotType;
            }
            set
            {
                // Sets the new explicitly defined enum value, which is return as the proper array value
                this.SnapshotType = (byte)(UInt32)value;
            }
        }
        #endregion SnapshotTypeAsEnum

        #region SnapshotTypeString
        /// <summary>
        /// Summary
        /// Gets string for type of snapshot.
        /// Setting a string that is not a snapshot type sets the type to Unknown.
        /// </summary>
        public String SnapshotTypeString
        {
            get
            {
                // Returns null when the stored byte matches no enum member.
                return System.Enum.GetName(SnapshotTypeEnum.Alarm.GetType(), this.SnapshotType);
            }
            set
            {
                SnapshotTypeEnum snapshotType = SnapshotTypeEnum.Unknown;
                try
                {
                    // Enum.Parse also accepts numeric strings, which can give an undefined value.
                    // A null or unknown name throws and leaves the type as Unknown.
                    snapshotType = (SnapshotTypeEnum)System.Enum.Parse(SnapshotTypeEnum.Alarm.GetType(), value);
                }
                catch (Exception)
                {

                }
                this.SnapshotType = (Byte)snapshotType;
            }
        }
        #endregion SnapshotTypeString

        #region SnapshotTypeDisplay
        /// <summary>
        /// Summary
        /// Gets string for type of snapshot along with its numeric value.
        /// </summary>
        public String SnapshotTypeDisplay
        {
            get
            {
                return String.Format("{0} ({1})", this.SnapshotTypeString, this.SnapshotType);
            }
        }
        #endregion SnapshotTypeDisplay 

        #region HeaderData1Display
        public String HeaderData1Display
        {
            get
            {
                String output = "[NULL]";

                // Only Defib and Pacer snapshots give meaning to HeaderData1-3; every other type
                // displays "[NULL]".
                switch (SnapshotTypeAsEnum)
                {
                    case SnapshotTypeEnum.Defib:
                        output = String.Format("Energy Selected: {0} J",HeaderData1);
                        break;
                    case SnapshotTypeEnum.Pacer:
                        // Bit 0 is pacer on or off and bit 1 is demand or fixed mode; the raw
                        // value is also shown in hex.
                        output = String.Format("Pacer {0}, {1} mode (0x{2:X4})",
                            ((HeaderData1 & 0x0001) == 0x0001) ? "on" : "off",
                            ((HeaderData1 & 0x0002) == 0x0002) ? "Demand" : "Fixed",
                            HeaderData1);
                        break;
                    default:
                        break;
                }
                return output;
            }
        }
        #endregion HeaderData1Display

        #region HeaderData2Display
        public String HeaderData2Display
        {
            get
            {
                String output = "[NULL]";

                switch (SnapshotTypeAsEnum)
                {
                    case SnapshotTypeEnum.Defib:
                        output = String.Format("Energy Delivered: {0} J", HeaderData2);
                        break;
                    case SnapshotTypeEnum.Pacer:
                        output = String.Format("Pacer Rate: {0} ppm", HeaderData2);
                        break;
                    default:
                        break;
                }
                return output;
            }
        }
        #endregion HeaderData2Display

        #region HeaderData3Display
        public String HeaderData3Display
        {
            get
            {
                String output = "[NULL]";

                switch (SnapshotTypeAsEnum)
                {
                    case SnapshotTypeEnum.Defib:
                        // Stored in tenths of an ohm. Example: 853 is shown as "85.3 Ω".
                        output = String.Format("TTI: {0}.{1} Ω", HeaderData3 / 10, HeaderData3 % 10);
                        break;
                    case SnapshotTypeEnum.Pacer:
                        output = String.Format("Pacer Output: {0} mA", HeaderData3);
                        break;
                    default:
                        break;
                }
                return output;
            }
        }
        #endregion HeaderData3Display

        #region PatientModeDisplay
        public String PatientModeDisplay{
            get{
                return PatientDataElement.PatientModeDisplay(PatientMode);
            }
        }
        #endregion PatientModeDisplay

        #region SyncStateDisplay
        /// <summary>
        /// Summary:
        /// Returns string based on snapshot sync state
        /// </summary>
        public String SyncStateDisplay(Byte syncState)
        {
            // The default text covers any value other than 0, 1 and 2.
            String output = String.Format("Unknown ({0})", syncState);
            switch (syncState)
            {
                case 0x00000000:
                    output = "No sync";
                    break;
                case 0x00000001:
                    output = "Sync";
                    break;
                case 0x00000002:
                    output = "Sync on before defib only";
                    break;
            }
            return output;
        }
        #endregion SyncStateDisplay

        #endregion Calculated Properties

        #endregion Properties

        #region Protected variables
        private List<IChannelArray> mChannelArray;
        private List<DomainDataRecord> mEventRecords;
        #endregion Protected variables
        
        #region Constructor

        /// <summary>
        /// Default constructor required for serialization
        /// </summary>
        public SnapshotReport()
        {
        }

        /// <summary>
        /// Initializes a Snapshot object.
        /// </summary>
        public SnapshotReport(Int32 waveformAllocation)
        {
            // The array slots are null until they are filled; HasEcgWaveform reads every slot, so
            // each one must be set first.
            Waveforms = new WaveformDataElement[waveformAllocation];
        }
        #endregion Constructor

        #region Public Interface

        #region HasEcgWaveform

        public bool HasEcgWaveform
        {
            get
            {
                // Channel ids 1-14 and 22 count as ECG, and the loop stops at the first match.
                bool ret = false;
                foreach (WaveformDataElement element in Waveforms)
                {
                    switch (element.DataChannelUnitType)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 14:
                        case 22:
                            ret = true;
                            break;
                        default:
                            break;
                    }
                    if (ret == true) break;
                }
                return ret;
            }
        }

        #endregion HasEcgWaveform

        #endregion Public Interface
    }
}
