/*
 * Holds one 12-lead ECG record (version 11): twelve lead sample arrays plus an optional filtered
 * trace, all sized by RecordCount, with filter, notch, heart-rate, patient and device fields.
 * Static helpers turn raw cable IDs and lead-label bytes into text or checked values. As an
 * IWaveData source it reports one shared sample rate, amplitude and record count for every wave.
 * DataRecords wraps the lead arrays in LeadDataArray objects in the order I, II, III, aVR, aVL,
 * aVF, V1 to V6, building that list on first read and returning the cached list on later calls.
 */
using System;
using System.Collections.Generic;

namespace Domain
{
    public class Ecg12Lead : DomainDataRecord, IWaveData
    {
        public const ushort CurrentRecordVersion = 11;
        /// <summary>
        /// Sentinels for an unrecognised cable: ValidCableId(int) returns 0xFFFF, and
        /// ValidCableId(ushort) returns -1, the same value as CableIdUnknownInt though written
        /// there as a literal.
        /// </summary>
        public const ushort CableIdUnknownUshort = 0xFFFF;
        public const int CableIdUnknownInt = -1;
        /// <summary>
        /// Default text from CableIdString; both ValidCableId overloads test for this exact string,
        /// so a listed case returning "Unknown" would count as unrecognised.
        /// </summary>
        private const string UnknownCableId = "Unknown";

        /// <summary>
        /// The notch byte may hold the small codes 1 and 2 or the values 50 and 60;
        /// NotchSettingEnum casts without checking, so any other byte becomes an unnamed enum
        /// value.
        /// </summary>
        public enum NotchEnum
        {
            Off = 0,
            Notch60HzAlt = 1,
            Notch50HzAlt = 2,
            Notch60Hz = 60,
            Notch50Hz = 50
        }

        /// <summary>
        /// EcgLeadLabels is stored as a byte, which cannot hold Unknown (-1); the helpers at the
        /// end of the class map between the byte, the name and a signed value.
        /// </summary>
        public enum EcgLeadLabelsEnum
        {
            Unknown = -1,
            AAMI = 1,
            IEC = 2,
        }

        public Ecg12Lead()
        {
           
        }

        #region Data Members

        /// <summary>
        /// Members marked RequiredMember or OptionalMember carry the record's stored data; those
        /// without either marking, such as StatusDisplayFilter, LeadDataOffset and the padding
        /// properties, do not.
        /// </summary>
        [RequiredMember]
        public string TwelveLeadId { get; set; }

        [RequiredMember]
        public string UniqueCaseId { get; set; }

        [RequiredMember]
        public ushort CableId { get; set; }

        [RequiredMember]
        public ushort RecordCount { get; set; }

        /// <summary>
        /// WaveSampleRate reports this value times 100 for every wave, so a stored 5 is reported as
        /// 500.
        /// </summary>
        [RequiredMember]
        public uint SampleRate { get; set; }

        [RequiredMember]
        public uint Amplitude { get; set; }

        [RequiredMember]
        public ushort AmplitudeUnitsOfMeasure { get; set; }

        [OptionalMember]
        public ushort Compression { get; set; }

        [RequiredMember]
        public byte EcgLeadLabels { get; set; }

        [RequiredMember]
        public byte HrSource { get; set; }

        [RequiredMember]
        public byte NotchSetting { get; set; }

        [RequiredMember]
        public byte HrDataFlags { get; set; }

        /// <summary>
        /// FrequencyResponseDisplay divides the low setting by 100 and shows the high setting
        /// unchanged; e.g. 5 and 150 read "0.05 - 150".
        /// </summary>
        [RequiredMember]
        public byte ResponseFilterLow { get; set; }

        [RequiredMember]
        public byte ResponseFilterHigh { get; set; }

        [RequiredMember]
        public ushort HeartRate { get; set; }

        /// <summary>
        /// One status array is passed to every LeadDataArray built in DataRecords, FilteredECG
        /// included; RecordCount is named as the length for it and for each lead.
        /// </summary>
        [RequiredMember]
        [ArrayBinding(typeof(ushort), "RecordCount")]
        public ushort[] LeadDataStatus;

        /// <summary>
        /// Read only when DataRecords builds its list; being a value type it is copied then, so
        /// changes after the first read of DataRecords do not reach the cached arrays.
        /// </summary>
        public ushort StatusDisplayFilter;

        [RequiredMember]
        [ArrayBinding(typeof(short), "RecordCount")]
        public short[] LeadI;

        [RequiredMember]
        [ArrayBinding(typeof(short), "RecordCount")]
        public short[] LeadII;

        [RequiredMember]
        [ArrayBinding(typeof(short), "RecordCount")]
        public short[] LeadIII;

        [RequiredMember]
        [ArrayBinding(typeof(short), "RecordCount")]
        public short[] LeadV1;

        [RequiredMember]
        [ArrayBinding(typeof(short), "RecordCount")]
        public short[] LeadV2;

        [RequiredMember]
        [ArrayBinding(typeof(short), "RecordCount")]
        public short[] LeadV3;

        [RequiredMember]
        [ArrayBinding(typeof(short), "RecordCount")]
        public short[] LeadV4;

        [RequiredMember]
        [ArrayBinding(typeof(short), "RecordCount")]
        public short[] LeadV5;

        [RequiredMember]
        [ArrayBinding(typeof(short), "RecordCount")]
        public short[] LeadV6;

        [RequiredMember]
        [ArrayBinding(typeof(short), "RecordCount")]
        public short[] aVR;

        [RequiredMember]
        [ArrayBinding(typeof(short), "RecordCount")]
        public short[] aVL;

        [RequiredMember]
        [ArrayBinding(typeof(short), "RecordCount")]
        public short[] aVF;

        [RequiredMember]
        [ArrayBinding(typeof(short), "RecordCount")]
        public short[] FilteredECG;

        public int LeadDataOffset { get; set; }

        /// <summary>
        /// Null until DataRecords is first read and never reset afterwards, so reassigning a lead
        /// field or LeadDataStatus after that point leaves the cached list unchanged.
        /// </summary>
        private List<IChannelArray> mChannelArray { get; set; }

        private List<DomainDataRecord> mEventRecords;

        /// <summary>
        /// HasAnalysis and AnalysisFlagDisplay both read this value; only 1 counts as analysis
        /// present.
        /// </summary>
        [OptionalMember]
        public ushort AnalysisFlag { get; set; }

        public ushort Padding2 { get; set; }

        [OptionalMember]
        public byte PaceMarkersOn { get; set; }

        public byte Padding2_v5 { get; set; }

        [OptionalMember]
        public Ecg12LeadAnalysis Analysis { get; set; }

        [RequiredMember]
        public string PatientId { get; set; }

        [RequiredMember]
        public string LastName { get; set; }

        [RequiredMember]
        public string FirstName { get; set; }

        [RequiredMember]
        public string MiddleName { get; set; }

        [RequiredMember]
        public string DepartmentName { get; set; }

        [RequiredMember]
        public string UnitId { get; set; }

        [RequiredMember]
        public string SerialNumber { get; set; }

        [RequiredMember]
        public string SoftwareVersion { get; set; }

        [RequiredMember]
        public ushort Age { get; set; }

        [RequiredMember]
        public ushort Gender { get; set; }

        [RequiredMember]
        public TrendDataElement Trend { get; set; }
        #endregion

        #region Accessors 
        /// <summary>
        /// Maps a cable ID to its text; any ID with no case, e.g. 5 or 20, stays "Unknown". Some
        /// IDs share text: 2 and 4 both read "Unsupported cable/electrode", and 12 and 17 both read
        /// "Not used".
        /// </summary>
        public static string CableIdString(ushort cableId)
        {
            string cableIdName = Ecg12Lead.UnknownCableId;

            switch (cableId)
            {
                case 00:       // cable/electrode is not established (i.e unplugged)  [25,217,253,0x00]
                    cableIdName = "Cable is not established";  
                    break;
                case 01:       // cable = none                                        [25,217,253,0x01]
                    cableIdName = "No cable on defibrillator and single lead ECG preamp";
                    break;
                case 02:       // Resistor Value = 105k-125k (UNSUPPORTED)            [25,217,253,0x02]
                    cableIdName = "Unsupported cable/electrode"; 
                    break;
                case 03:       // cable = 3/5-lead                                    [25,217,253,0x03]
                    cableIdName = "Multi-lead ECG preamp no cable connected"; 
                    break;
                case 04:       // Resistor Value = Over 125k??? (UNSUPPORTED)         [25,217,253,0x04]
                    cableIdName = "Unsupported cable/electrode"; 
                    break;
                case 10:       // Cable type for single lead cables                   [25,217,253,0x0A] 
                    cableIdName = "Cable type for single lead cables";
                    break;
                case 11:       // multifunction pads (no resistor)                    [25,217,253,0x0B]
                    cableIdName = "Multi-function pads (no resistor)";
                    break;
                case 12:       // none - No cable connected (nominal resistor 0 ohms) [25,217,253,0x0C]
                    cableIdName = "Not used";
                    break;
                case 13:       // external paddles - nominal resistor 25k ohms       [25,217,253,0x0D]
                    cableIdName = "Basic external paddles";
                    break;
                case 14:       // full featured external paddles nominal 50k ohms     [25,217,253,0x0E]
                    cableIdName = "Full-featured external paddles with buttons";
                    break;
                case 15:       // internal paddles - aka spoons                       [25,217,253,0x0F]
                    cableIdName = "Internal paddles - aka 'spoons'";
                    break;
                case 16:       // internal paddles with fire button                   [25,217,253,0x10]  
                    cableIdName = "Internal paddles with fire button";
                    break;
                case 17:       // none - No cable connected (nominal resistor 0 ohms) [25,217,253,0x11] 
                    cableIdName = "Not used";
                    break;
                case 18:       // stat pads II or pedi pads II nominal 105k-125k ohms [25,217,253,0x12]
                    cableIdName = "Stat*padz II or pedi*padz II";
                    break;
                case 19:       // CPR stat pads or CPR pedi pads                      [25,217,253,0x13]
                    cableIdName = "CPR stat*padz or CPRD*padz";
                    break;
                case 30:       // Cable type for 3-lead cables                        [25,217,253,0x1E] 
                    cableIdName = "Cable type for 3 lead cables";
                    break;
                case 31:       // 3-lead cable. AAMI wire order (RA,LA,LL)            [25,217,253,0x1F]  
                    cableIdName = "Multi-lead ECG preamp AAMI 3 lead cable";
                    break;
                case 32:       // 3-lead cable. RALBEREN wire order (V1,V2,V3)            [25,217,253,0x20]  
                    cableIdName = "Multi-lead ECG preamp RALBEREN 3 lead cable";
                    break;
                case 50:       // Cable type for 4-lead cables                        [25,217,253,0x32]
                    cableIdName = "Cable type for 4 lead cables";
                    break;
                case 51:       // 4-lead cable. RALBEREN wire order (V1,V2,V3,V4)         [25,217,253,0x33]
                    cableIdName = "Multi-lead ECG preamp RALBEREN 4 lead cable - resistor ID";
                    break;
                case 70:       // Cable type for 5-lead cables                        [25,217,253,0x46]
                    cableIdName = "Cable type for 5 lead cables";
                    break;
                case 71:       // 5-lead cable. AAMI wire order (RA,LA,LL,RL,V)       [25,217,253,0x47]
                    cableIdName = "Multi-lead ECG preamp AAMI 5 lead cable";
                    break;
                case 72:       // 5-lead cable. RALBEREN wire order (I,II,III,aVR,aVL,aVF,V)  [25,217,253,0x48]
                    cableIdName = "Multi-lead ECG preamp RALBEREN 5 lead cable";
                    break;
                case 90:       // Cable type for 12-lead cables                       [25,217,253,0x5A]
                    cableIdName = "Cable type for 12 lead cables";
                    break;
                case 91:       // 12-lead cable. RALBEREN wire order (I,II,III,aVR,aVL,aVF,V1-6)  [25,217,253,0x5B]
                    cableIdName = "Multi-lead ECG preamp RALBEREN 12 lead cable";
                    break;
                case 100:       // Cable type for single lead cables using OSP cable  [25,217,253,0x64]
                    cableIdName = "Cable type for single lead cables using OSP cable";
                    break;
                case 101:       // OneStep adult - needs separate ECG cable for pacing[25,217,253,0x65]
                    cableIdName = "OneStep adult (needs separate ECG cable for pacing)";
                    break;
                case 102:       // OneStep pediatic - needs separate ECG cable for pacing     [25,217,253,0x66]
                    cableIdName = "OneStep pediatric (needs separate ECG cable for pacing)";
                    break;
                case 103:       // OneStep with pacing                                       [25,217,253,0x67]
                    cableIdName = "OneStep with pacing";
                    break;
                case 104:       // OneStep with CPR                                          [25,217,253,0x68]
                    cableIdName = "OneStep with CPR";
                    break;
                case 105:       // OneStep with pacing and CPR                               [25,217,253,0x69]
                    cableIdName = "OneStep with everything";
                    break;
                case 106:       // Dual-puck CPR                                             [25,217,253,0x6A]             
                    cableIdName = "Dual-puck CPR";
                    break;
                case 107:       // Stat-padz II, using R-series adapter                      [25,217,253,0x6B]
                    cableIdName = "Stat-padz II, using R-series adapter";
                    break;
                case 108:       // Pedi-padz II, using R-series adapter                      [25,217,253,0x6C]
                    cableIdName = "Pedi-padz II, using R-series adapter";
                    break;
                case 109:       // CPR stat or CPR-D padz, using R-series adapter            [25,217,253,0x6D]
                    cableIdName = "CPR stat or CPR-D padz, using R-series adapter";
                    break;
            }

            return cableIdName;
        }

        /// <summary>
        /// Returns a listed ID widened to int, else -1; e.g. 13 gives 13 and 5 gives -1.
        /// </summary>
        public static int ValidCableId(ushort cableId)
        {
            if ( CableIdString( cableId ) != Ecg12Lead.UnknownCableId )
                return (int)cableId;
            return -1;
        }

        /// <summary>
        /// Negative input returns 0xFFFF without a lookup; otherwise the value, cast to ushort, is
        /// returned only if CableIdString lists it, so 13 gives 13 and 5 gives 0xFFFF.
        /// </summary>
        public static ushort ValidCableId(int cableId)
        {
            if (cableId >= 0)
            {
                if (CableIdString((ushort)cableId) != Ecg12Lead.UnknownCableId)
                    return (ushort)cableId;
                else
                    return Ecg12Lead.CableIdUnknownUshort;
            }
            return Ecg12Lead.CableIdUnknownUshort;
        }
        #endregion

        #region Display Accessors
        public string CableIdDisplay
        {
            get
            {
                // E.g. CableId 13 shows as "13 (Basic external paddles)", and an unlisted ID such
                // as 5 shows as "5 (Unknown)".
                return string.Format( "{0} ({1})", CableId, CableIdString( CableId ) );
            }
        }

        public string FrequencyResponseDisplay
        {
            get
            {
                // The label is chosen only for the exact pairs 5/150 and 25/40; e.g. 25 and 40
                // give "0.25 - 40  (Filtered Diagnostic)", while 50 and 40 give "0.50 - 40 " with
                // no label. F2 follows the current culture's decimal separator.
                return string.Format(
                    "{0:F2} - {1} {2}",
                    this.ResponseFilterLow / 100.0f,
                    this.ResponseFilterHigh.ToString(),
                    this.ResponseFilterLow == 5 && this.ResponseFilterHigh == 150 ? " (Diagnostic)" :
                    this.ResponseFilterLow == 25 && this.ResponseFilterHigh == 40 ? " (Filtered Diagnostic)" : ""
                );
            }
        }

        public NotchEnum NotchSettingEnum
        {
            get
            {
                return (NotchEnum)this.NotchSetting;
            }
        }

        /// <summary>
        /// The getter is true only for exactly 1; the setter writes 1 or 0, so setting false also
        /// erases any reason code 2 to 4.
        /// </summary>
        public bool HasAnalysis
        {
            get
            {
                return AnalysisFlag == 1;
            }
            set
            {
                AnalysisFlag = (byte)(value ? 0x01 : 0x00);
            }
        }

        public string AnalysisFlagDisplay
        {
            get
            {
                string analysisString = "";
                // Codes 0 to 4 get text with the raw value appended, e.g. 2 gives "Analysis not
                // present due to lead fault (2)"; any other code falls through to an empty string.
                switch (AnalysisFlag)
                {
                    case 0x00:
                        analysisString = string.Format( "Analysis not present ({0})", AnalysisFlag);
                        break;
                    case 0x01:
                        analysisString = string.Format("Analysis present ({0})", AnalysisFlag);
                        break;
                    case 0x02:
                        analysisString = string.Format("Analysis not present due to lead fault ({0})", AnalysisFlag);
                        break;
                    case 0x03:
                        analysisString = string.Format("Analysis not present due to wrong patient mode ({0})", AnalysisFlag);
                        break;
                    case 0x04:
                        analysisString = string.Format("Analysis not present due to pacer on ({0})", AnalysisFlag);
                        break;
                }
                return analysisString;
            }
        }
        /// <summary>
        /// LocalDateTime and CaseListId are read from the record Header; DataRecords also reads
        /// Header, so it must be set before the channel list is first built.
        /// </summary>
        public DateTime LocalDateTime
        {
            get
            {
                return Header.LocalDateTime;
            }
        }

        public ushort CaseListId
        {
            get
            {
                return Header.CaseListId;
            }
        }
        #endregion

        #region IWaveformData

        /// <summary>
        /// waveNumber is ignored: every lead, and the filtered trace at position 12, reports the
        /// same rate.
        /// </summary>
        public uint WaveSampleRate(int waveNumber)
        {
            return SampleRate * 100;
        }

        /// <summary>
        /// Also ignores waveNumber, so all leads share one amplitude.
        /// </summary>
        public uint WaveAmplitude(int waveNumber)
        {
            return Amplitude;
        }

        /// <summary>
        /// Goes through DataChannelType, which returns null outside positions 0 to 11, so any other
        /// waveNumber throws when .Id is read.
        /// </summary>
        public string WaveformName(int waveNumber)
        {
            return DataChannelUnitType.GetDescription(DataChannelType(waveNumber).Id);
        }

        /// <summary>
        /// Every wave reports RecordCount, so all lead arrays are expected to hold that many
        /// samples.
        /// </summary>
        public uint NumberOfDataRecords(int waveNumber)
        {
            return RecordCount;
        }

        /// <summary>
        /// Fixed at 12, even when DataRecords holds a thirteenth, filtered channel.
        /// </summary>
        public ushort NumberOfWaveforms
        {
            get
            {
                return 12;
            }
        }

        public byte RecordFlags
        {
            get
            {
                return 0;
            }
        }
        public bool LabelGraph(int waveNumber)
        {
            return true;
        }

        /// <summary>
        /// Positions follow the DataRecords order I, II, III, aVR, aVL, aVF, V1 to V6 and map to
        /// dictionary keys 2 to 7 and then 9 to 14, skipping 8; e.g. position 6 (V1) uses key 9.
        /// Any position outside 0 to 11 returns null.
        /// </summary>
        public DataChannelUnitType DataChannelType(int channelId)
        {
            DataChannelUnitType types = null;
            switch (channelId)
            {
                case 0:
                    types = DataChannelUnitType.Dictionary[2];
                    break;
                case 1:
                    types = DataChannelUnitType.Dictionary[3];
                    break;
                case 2:
                    types = DataChannelUnitType.Dictionary[4];
                    break;
                case 3:
                    types = DataChannelUnitType.Dictionary[5];
                    break;
                case 4:
                    types = DataChannelUnitType.Dictionary[6];
                    break;
                case 5:
                    types = DataChannelUnitType.Dictionary[7];
                    break;
                case 6:
                    types = DataChannelUnitType.Dictionary[9];
                    break;
                case 7:
                    types = DataChannelUnitType.Dictionary[10];
                    break;
                case 8:
                    types = DataChannelUnitType.Dictionary[11];
                    break;
                case 9:
                    types = DataChannelUnitType.Dictionary[12];
                    break;
                case 10:
                    types = DataChannelUnitType.Dictionary[13];
                    break;
                case 11:
                    types = DataChannelUnitType.Dictionary[14];
                    break;
            }
            return types;
        }

        /// <summary>
        /// Each LeadDataArray gets the same dictionary key that DataChannelType uses for its
        /// position, so names and IDs line up; the list is built once and then returned as is.
        /// </summary>
        public List<IChannelArray> DataRecords
        {
            get
            {
                if (mChannelArray == null)
                {
                    mChannelArray = new List<IChannelArray>()
                        {
                            new LeadDataArray(WaveformName(0), LeadI, LeadDataStatus, StatusDisplayFilter, 2, LocalDateTime, Header.MillisecondMarker, WaveSampleRate(0)),
                            new LeadDataArray(WaveformName(1), LeadII, LeadDataStatus, StatusDisplayFilter, 3, LocalDateTime, Header.MillisecondMarker, WaveSampleRate(1)),
                            new LeadDataArray(WaveformName(2), LeadIII, LeadDataStatus, StatusDisplayFilter, 4, LocalDateTime, Header.MillisecondMarker, WaveSampleRate(2)),
                            new LeadDataArray(WaveformName(3), aVR, LeadDataStatus, StatusDisplayFilter, 5, LocalDateTime, Header.MillisecondMarker, WaveSampleRate(3)),
                            new LeadDataArray(WaveformName(4), aVL, LeadDataStatus, StatusDisplayFilter, 6, LocalDateTime, Header.MillisecondMarker, WaveSampleRate(4)),
                            new LeadDataArray(WaveformName(5), aVF, LeadDataStatus, StatusDisplayFilter, 7, LocalDateTime, Header.MillisecondMarker, WaveSampleRate(5)),
                            new LeadDataArray(WaveformName(6), LeadV1, LeadDataStatus, StatusDisplayFilter, 9, LocalDateTime, Header.MillisecondMarker, WaveSampleRate(6)),
                            new LeadDataArray(WaveformName(7), LeadV2, LeadDataStatus, StatusDisplayFilter, 10, LocalDateTime, Header.MillisecondMarker, WaveSampleRate(7)),
                            new LeadDataArray(WaveformName(8), LeadV3, LeadDataStatus, StatusDisplayFilter, 11, LocalDateTime, Header.MillisecondMarker, WaveSampleRate(8)),
                            new LeadDataArray(WaveformName(9), LeadV4, LeadDataStatus, StatusDisplayFilter, 12, LocalDateTime, Header.MillisecondMarker, WaveSampleRate(9)),
                            new LeadDataArray(WaveformName(10), LeadV5, LeadDataStatus, StatusDisplayFilter, 13, LocalDateTime, Header.MillisecondMarker, WaveSampleRate(10)),
                            new LeadDataArray(WaveformName(11), LeadV6, LeadDataStatus, StatusDisplayFilter, 14, LocalDateTime, Header.MillisecondMarker, WaveSampleRate(11))};
                    // FilteredECG is optional; when it is null the list has exactly twelve
                    // entries.
                    if (FilteredECG != null)
                    {
                        // DataChannelType has no case for position 12, so the name is taken
                        // directly from channel type 22.
                        mChannelArray.Add(new LeadDataArray(DataChannelUnitType.GetDescription(DataChannelUnitType.Dictionary[22].Id), FilteredECG, LeadDataStatus, StatusDisplayFilter, 22, LocalDateTime, Header.MillisecondMarker, WaveSampleRate(12)));
                    }
                }
                return mChannelArray;
            }
        }
        /// <summary>
        /// Never returns null: the list is created empty on first read and the same instance is
        /// returned afterwards, so anything added through it stays on the record.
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
        public string GenderDisplay
        {
            get
            {
                return PatientGenderDisplay(Gender);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Enum.GetName accepts the byte and matches its numeric value, so 1 gives "AAMI", 2 gives
        /// "IEC" and any other byte gives null; Unknown (-1) can never be returned.
        /// </summary>
        public static string EcgLeadLabelsString( byte val )
        {
            return Enum.GetName( EcgLeadLabelsEnum.Unknown.GetType(), val );
        }

        /// <summary>
        /// Enum.Parse matches names case-sensitively and also takes numeric text, so "IEC" gives 2
        /// and "7" gives 7 although 7 is undefined; null, empty or unmatched text throws, the
        /// exception is swallowed, and -1 is returned.
        /// </summary>
        public static sbyte EcgLeadLabelsValue(string val)
        {
            EcgLeadLabelsEnum defValue = EcgLeadLabelsEnum.Unknown;
            try
            {
                defValue = (EcgLeadLabelsEnum)Enum.Parse(EcgLeadLabelsEnum.Unknown.GetType(), val);
            }
            catch (Exception)
            {
            }
            return (sbyte)defValue;
        }

        /// <summary>
        /// Parses decimal text only and ignores the enum, so "2" gives 2 but "IEC" gives 0; null,
        /// non-numeric or out-of-range text (e.g. "300") also gives 0.
        /// </summary>
        public static byte EcgLeadLabelsValueUnsigned( string val )
        {

            byte defValue = 0;
            try
            {
                defValue = byte.Parse(val);
            }
            catch (Exception)
            {
            }
            return defValue;
        }

        /// <summary>
        /// Defined bytes 1 and 2 pass through; every other byte, 0 included, becomes -1.
        /// </summary>
        public static sbyte EcgLeadLabelsValue(byte val)
        {
            int result;
            // The cast to int matters: Enum.IsDefined throws when the boxed value's type is
            // neither the enum nor its int underlying type, which a byte would be.
            if (!Enum.IsDefined(typeof(EcgLeadLabelsEnum), (int)val))
            {
                result = -1;
            }
            else
            {
                result = val;
            }

            EcgLeadLabelsEnum defValue = (EcgLeadLabelsEnum)result;
            return (sbyte)defValue;
        }

        /// <summary>
        /// E.g. 2 gives "IEC (2)", while 0 gives " (0)" because EcgLeadLabelsString returns null
        /// for it.
        /// </summary>
        public static string EcgLeadLabelsDisplay(byte val)
        {
            return string.Format("{0} ({1})", EcgLeadLabelsString(val), val);
        }
        #endregion
    }
}
