using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Newtonsoft.Json;
using SimpleInjector;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utilities.PostProcessing;
using RALBEREN.EvmeFen.Utilities.Speex;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Logic to parse Versatile X .aic files
    /// </summary>
    /// <remarks>This class could easily be a static class. We rejected static for the
    /// ability to use Dependency Injection and for future compatability</remarks>
    public partial class VersatileXParser : ParserExtended, IAnonymize, IDefibParser, IDefibParserExtended
    {
        #region Channel Data Types

        /// <summary>
        /// Abstracts the various types of time that we support reading and writing from and to.
        /// </summary>
        protected enum ChannelType : short
        {
            /// <summary>
            /// No channel
            /// </summary>
            None = 0,

            /// <summary>
            /// The switched inputs are multiplexed together into this channel.
            /// </summary>
            EcgPads = 1,

            /// <summary>
            /// Lead I's unfiltered electrocardiogram, as measured on the patient's chest
            /// </summary>
            LeadI = 2,

            /// <summary>
            /// Lead II's unfiltered electrocardiogram, as measured on the patient's chest
            /// </summary>
            LeadIi = 3,

            /// <summary>
            /// Lead III's unfiltered electrocardiogram, as measured on the patient's chest
            /// </summary>
            LeadIii = 4,

            /// <summary>
            /// Augmented lead aVR's unfiltered electrocardiogram, calculated
            /// </summary>
            LeadAvr = 5,

            /// <summary>
            /// Augmented lead aVL's unfiltered electrocardiogram, calculated
            /// </summary>
            LeadAvl = 6,

            /// <summary>
            /// Augmented lead aVF's unfiltered electrocardiogram, calculated
            /// </summary>
            LeadAvf = 7,

            /// <summary>
            /// Lead V's unfiltered electrocardiogram, as measured on the patient's chest
            /// </summary>
            LeadV = 8,

            /// <summary>
            /// Lead V1's unfiltered electrocardiogram, calculated
            /// </summary>
            LeadV1 = 9,

            /// <summary>
            /// Lead V2's unfiltered electrocardiogram, calculated
            /// </summary>
            LeadV2 = 10,

            /// <summary>
            /// Lead V3's unfiltered electrocardiogram, calculated
            /// </summary>
            LeadV3 = 11,

            /// <summary>
            /// Lead V4's unfiltered electrocardiogram, calculated
            /// </summary>
            LeadV4 = 12,

            /// <summary>
            /// Lead V5's unfiltered electrocardiogram, calculated
            /// </summary>
            LeadV5 = 13,

            /// <summary>
            /// Lead V6's unfiltered electrocardiogram, calculated
            /// </summary>
            LeadV6 = 14,

            /// <summary>
            /// Calculated current CO2 status in millimeters of mercury
            /// </summary>
            Co2Mmhg = 15,

            /// <summary>
            /// Calculated current SPO2 heart rate
            /// </summary>
            Spo2 = 16,

            /// <summary>
            /// The physical impedance reading without any impedance-based respiration 
            /// removed
            /// </summary>
            ImpedanceRespiration = 17,

            /// <summary>
            /// Calculated first invasive blood pressure measurement
            /// </summary>
            Ibp1 = 18,

            /// <summary>
            /// Calculated second invasive blood pressure measurement
            /// </summary>
            Ibp2 = 19,

            /// <summary>
            /// Calculated third invasive blood pressure measurement
            /// </summary>
            Ibp3 = 20,

            /// <summary>
            /// Physically filtered electrocardiogram either from the Lead II electrodes or
            /// the paddles
            /// </summary>
            FilteredEcg = 22,

            /// <summary>
            /// Calculated impedance between two paddle electrodes
            /// </summary>
            PadsImpedance = 23,

            /// <summary>
            /// Chest compression accelerometer data
            /// </summary>
            CprAcceleration = 30,

            /// <summary>
            /// Auto LUCAS LUCAS_chest_compression_signal data
            /// </summary>
            NumericAutoPulseLoadSignal = 31,

            /// <summary>
            /// Manually calculated non-braxy type CO2 status in kilopascals
            /// </summary>
            NumericCo2Kpa = 40,

            /// <summary>
            /// Manually calculated non-braxy type CO2 status in percent
            /// </summary>
            NumericCo2Percent = 41,

            /// <summary>
            /// Manually calculated non-invasive blood pressure in kilopascals
            /// </summary>
            NumericNibpKpa = 42,

            /// <summary>
            /// Manually calculated invasive blood pressure in kilopascals
            /// </summary>
            NumericIbpKpa = 43,

            /// <summary>
            /// Manually calculated carboxyhemoglobin status in percent
            /// </summary>
            NumericSpMet = 44,

            /// <summary>
            /// Manually calculated methemoglobin status in percent
            /// </summary>
            NumericSpCo = 45,

            /// <summary>
            /// Manually calculated hemoglobin status in percent
            /// </summary>
            NumericSpHb = 46,

            /// <summary>
            /// Retired manually calculated invasive blood pressure in kilopascals
            /// </summary>
            IbpKpaRetired = 47,

            /// <summary>
            /// Manually calculated CO2 status in kilopascals
            /// </summary>
            Co2Kpa = 48,

            /// <summary>
            /// Manually calculated CO2 status in percent
            /// </summary>
            Co2Percent = 49,

            /// <summary>
            /// Manually calculated non-invasive blood pressure in millimeters of mercury
            /// </summary>
            NumericNipbMmhg = 50,

            /// <summary>
            /// Manually calculated first invasive blood pressure in kilopascals
            /// </summary>
            Ibp1Kpa = 51,

            /// <summary>
            /// Manually calculated second invasive blood pressure in kilopascals
            /// </summary>
            Ibp2Kpa = 52,

            /// <summary>
            /// Manually calculated third invasive blood pressure in kilopascals
            /// </summary>
            Ibp3Kpa = 53,

            /// <summary>
            /// Manually calculated StO2 (rSO2) status in percent
            /// </summary>
            NumericSmO2 = 54,
            
            /// <summary>
            /// Manually calculated pHm (intramucosal pH) status 
            /// </summary>
            NumericPHm = 55,

            /// <summary>
            /// Manually calculated Pi (perfusion index) status in percent
            /// </summary>
            NumericPi = 56,

            /// <summary>
            /// Manually calculated PVi (plethysmograph variability index) status
            /// </summary>
            NumericPvi = 57,

            /// <summary>
            /// Manually calculated SPOC (SpO2 percentage confidence)
            /// </summary>
            NumericSpOc = 58,
            
            /// <summary>
            /// Manually calculated CO2 status in millimeters of mercury
            /// </summary>
            NumericCo2Mmhg = 202,

            /// <summary>
            /// Manually calculated invasive blood pressure in millimeters of mercury
            /// </summary>
            NumericIbpMmhg = 203,

            /// <summary>
            /// Manually calculated SpO2 (oxygen saturation) status in percent
            /// </summary>
            NumericSpo2 = 220,

            /// <summary>
            /// Manually calculated temperature status in Fahrenheit
            /// </summary>
            NumericTemperatureDegreesFahrenheit = 250,

            /// <summary>
            /// Manually calculated temperature status in Celsius
            /// </summary>
            NumericTemperatureDegreesCelsius = 251,

            /// <summary>
            /// Manually calculated Battery Capacity status in percent
            /// </summary>
            BatteryCapacity = 300,

            /// <summary>
            /// The channels below are scaled by InitializeParseResults, but their ids are in none of
            /// the files. They take ids above every known one, so no recorded channel is taken for
            /// them.
            /// </summary>
            EcgElectrode = 1001,
            EcgV7 = 1002,
            CpcIcg = 1003,
            Spo2PlethWave = 1004,
            Spo2RedWave = 1005,
            Spo2IrWave = 1006,
            Spo2UnknownWave = 1007,
            GreenSpectra = 1008,
            Etco2Wave = 1009,
            Etco2Wave0x14 = 1010,
            Spo2Wave = 1011,
            Spo2Wave0x14 = 1012,
            PaedPressureWave = 1013,
            PaedRawPressureWave = 1014,
            PacpPressureWave = 1015,
            PacpRawPressureWave = 1016,
            ArterialPressureWave = 1017
        }

        /// <summary>
        /// The various states a data channel can be in
        /// </summary>
        /// <remarks>
        /// Data channels can be described as the enumerated set of samples to choose
        /// from: such as "CompressionRate" or "Ecg", etc.
        /// If we know the state of the channel we can better determine the validity of
        /// samples in that channel.
        /// </remarks>
        protected enum DataChannelState : short
        {
            /// <summary>
            /// The device does not have a problem with this sample data channel; it is
            /// normally reporting data. However, since the mid-data-section records may be
            /// lost, it is possible that some samples are missing.
            /// </summary>
            On = 0,

            /// <summary>
            /// The device has turned off this sample data channel. 
            /// </summary>
            Off = 1,

            /// <summary>
            /// The device cannot collect data for this sample data channel. 
            /// </summary>
            Error = 2,

            /// <summary>
            /// The device is not collecting data for this sample data channel due to a
            /// self-test mode.
            /// </summary>
            SelfTest = 3,

            /// <summary>
            /// The device is collecting data for this sample data channel but the data
            /// is in service mode (indicates a test sample).
            /// </summary>
            ServiceMode = 4
        }

        /// <summary>
        /// A set of values that indicates validity of a given sample datum
        /// </summary>
        protected enum DataStatus : short
        {
            /// <summary>
            /// The sample data is valid
            /// </summary>
            Valid = 0,

            /// <summary>
            /// The sample data is determined to be invalid
            /// </summary>
            Invalid = 1,

            /// <summary>
            /// Test data; its code is in none of the files, so no status read from a recording
            /// is taken for it.
            /// </summary>
            Test = -1,

            /// <summary>
            /// The sample value was below the analog to digital converter chip capacity
            /// </summary>
            UnderRange = 2,

            /// <summary>
            /// The sample value was above the analog to digital converter chip capacity
            /// </summary>
            OverRange = 3
        }

        /// <summary>
        /// Method of scaling a raw 16-bit filed to a floating point number
        /// </summary>
        protected enum ScalarType : short
        {
            /// <summary>
            /// The type is not known
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// The raw value has a nanovolt multiplier to convert to millivolts
            /// </summary>
            NanovoltsPerStoredUnit = 1,

            /// <summary>
            /// The raw value has a multiplier to convert to the real world
            /// </summary>
            SimpleMultiplier = 2,

            /// <summary>
            /// This is a floating point number representing micro-ohms/unit
            /// </summary>
            MicroOhmsPerStoredUnit = 3
        }

        #endregion

        #region Trend

        /// <summary>
        /// Holds intermediate trend data between processing steps
        /// </summary>
        private sealed class InternalTrendData
        {
            /// <summary>
            /// Source of the reading, as the record gives it.
            /// </summary>
            public int Source { get; set; }

            /// <summary>
            /// Raw reading; -1 marks no reading.
            /// </summary>
            public int Reading { get; set; }

            /// <summary>
            /// Seconds and milliseconds of the reading's download time.
            /// </summary>
            public int Timestamp { get; set; }

            public int Milliseconds { get; set; }

            /// <summary>
            /// Non-zero when the reading is alarmed.
            /// </summary>
            public int Alarm { get; set; }

            public int UnitsOfMeasure { get; set; }

            public int DisplayFormat { get; set; }

            public TrendValueStatus InstallStatus { get; set; }

            /// <summary>
            /// Gets or sets the current channel state
            /// </summary>
            public DataChannelState CurrentChannelState
            {
                // Channel state starts as Off from the constructor. It says whether the device was
                // producing this channel at all, apart from whether any single sample is valid.
                get; set;
            }

            /// <summary>
            /// Gets or sets the current status
            /// </summary>
            public DataStatus CurrentDataStatus
            {
                // Status of the latest sample. It starts as Invalid and must be set from a record
                // before samples are taken as usable.
                get; set;
            }

            /// <summary>
            /// Gets or sets the breakdown status
            /// </summary>
            public int BreakdownStatus
            {
                // -1 until a record supplies the value.
                get; set;
            }

            /// <summary>
            /// Gets or sets the breakup status
            /// </summary>
            public int BreakupStatus
            {
                // -1 until a record supplies the value.
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the dispenser sensor status
            /// </summary>
            public int DispenserSensorStatus
            {
                // -1 until a record supplies the value.
                get; set;
            }

            /// <summary>
            /// Gets or sets the left nasal cannula status
            /// </summary>
            public int LeftNasalCannulaStatus
            {
                // -1 until a record supplies the value.
                get; set;
            }

            /// <summary>
            /// Gets or sets the right nasal cannula status
            /// </summary>
            public int RightNasalCannulaStatus
            {
                // -1 until a record supplies the value.
                get; set;
            }

            /// <summary>
            /// Gets or sets the total device status (aka overall status)
            /// </summary>
            public int TotalDeviceStatus
            {
                // Starts at 0, not -1, because the constructor does not set it.
                get; set;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="InternalTrendData"/> class
            /// </summary>
            public InternalTrendData()
            {
                // The defaults describe a channel with no evidence yet, Off and Invalid, so trend
                // data read before any state record is not treated as valid. The -1 statuses mean
                // "not yet reported" and are kept apart from any real status value of zero or
                // more.
                CurrentChannelState = DataChannelState.Off;
                CurrentDataStatus = DataStatus.Invalid;
                BreakdownStatus = -1;
                BreakupStatus = -1;
                DispenserSensorStatus = -1;
                LeftNasalCannulaStatus = -1;
                // TotalDeviceStatus is not set here, so it keeps the int default of 0 rather than
                // the -1 "not reported" value the other statuses start with.
                RightNasalCannulaStatus = -1;
            }
        }

        #endregion

        /// <summary>
        /// Maintains the actual data collected by this class
        /// </summary>
        private protected class InternalData
        {
            /// <summary>
            /// Gets or sets a value indicating whether time should be used absolute
            /// </summary>
            /// <remarks>
            /// In elapsed time, we start at "zero" and advance from start. Here, 
            /// absolute time advances from event start to event finish
            /// </remarks>
            public bool UseAbsoluteTime { get; set; }

            /// <summary>
            /// Gets or sets the current sample time since start of event
            /// </summary>
            public long MsecTime { get; set; }

            /// <summary>
            /// Gets or sets the elapsed sample time to which <see cref="MsecTime"/> is
            /// relative
            /// </summary>
            public long? MsecTimeBaseline { get; set; }

            /// <summary>
            /// Gets or sets the period between the previous and current elapsed message
            /// time
            /// </summary>
            public long MsecTimePreviousElapsed { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the time is invalid and should not
            /// be used
            /// </summary>
            public bool MsecInvalid { get; set; }

            /// <summary>
            /// Gets or sets the device absolute date and time
            /// </summary>
            public DateTime? DeviceDateTime { get; set; }

            /// <summary>
            /// Gets the list of raw impedance samples
            /// </summary>
            public List<ImpedanceSample> RawImpedanceSamples;

            /// <summary>
            /// Gets the list of raw CPR samples
            /// </summary>
            public readonly List<CprSample> RawCprSamples = new List<CprSample>();

            /// <summary>
            /// Gets a value indicating whether to use defibrillator-based compressions
            /// </summary>
            public bool UseDefibBasedCompressions;

            /// <summary>
            /// Gets or sets the most recent AC power status
            /// </summary>
            public AcStatus AcStatus;

            /// <summary>
            /// Gets or sets the most recent battery status
            /// </summary>
            public BatteryStatus BatteryStatus;

            /// <summary>
            /// Gets or sets the most recent sync state
            /// </summary>
            public SyncState SyncState;

            /// <summary>
            /// Preset high limits keyed by alarm type and channel. Only the latest value per key is
            /// kept, and a missing key reads back as short.MaxValue.
            /// </summary>
            private readonly Dictionary<Tuple<AlarmType, short>, short> m_presetHighAlarmsMap
                = new Dictionary<Tuple<AlarmType, short>, short>();

            /// <summary>
            /// Preset low limits keyed by alarm type and channel. Only the latest value per key is
            /// kept, and a missing key reads back as short.MinValue.
            /// </summary>
            private readonly Dictionary<Tuple<AlarmType, short>, short> m_presetLowAlarmsMap
                = new Dictionary<Tuple<AlarmType, short>, short>();

            /// <summary>
            /// Enable state per alarm type, then per channel. A missing type or channel reads back
            /// as Disabled.
            /// </summary>
            private readonly Dictionary<AlarmType, Dictionary<short, AlarmEnable>> m_alarmEnableMap
                = new Dictionary<AlarmType, Dictionary<short, AlarmEnable>>();

            /// <summary>
            /// Indexed by channel number and grown on demand by SetChannelMultiplier. Gaps are
            /// filled with 1.0 so they scale nothing.
            /// </summary>
            private readonly List<double> m_channelMultipliers = new List<double>();

            /// <summary>
            /// Gets the list of control channel scalar values, if any
            /// </summary>
            public readonly List<int> ChannelScalars = new List<int>();
            
            /// <summary>
            /// Gets the list of scalar types, if any
            /// </summary>
            public readonly List<ScalarType> ChannelScalarTypes = new List<ScalarType>();

            /// <summary>
            /// Gets the minus-1g (max negative input) cpr value
            /// </summary>
            /// <remarks>Default value is a sensible, but arbitrary value</remarks>
            public readonly int CprMinus1G = 1692;

            /// <summary>
            /// Gets the plus-1g (max positive input) cpr value
            /// </summary>
            /// <remarks>Default value is a sensible, but arbitrary value</remarks>
            public readonly int CprPlus1G = 2246;

            /// <summary>
            /// Gets the number of samples per second in the cpr timing record
            /// </summary>
            /// <remarks>Default value is a sensible, but arbitrary value</remarks>
            public readonly int CprSampleRate = 250;

            /// <summary>
            /// Gets the invasive blood pressure zero calibration state map
            /// </summary>
            public readonly Dictionary<short, ZeroStatus> InvasiveBloodPressureZeroStatuses
                = new Dictionary<short, ZeroStatus>();

            /// <summary>
            /// Gets the ECG derived lead config over time
            /// </summary>
            public readonly List<IEventLead> LeadChanges = new List<IEventLead>
            {
                new EventLead(0, 0, LeadType.Unknown)
            };

            /// <summary>
            /// Gets or sets the most recent shock count in this event
            /// </summary>
            public short ShockCount { get; set; }

            /// <summary>
            /// Gets or sets the most recently seen pacer current
            /// </summary>
            public short PaceCurrent { get; set; }

            /// <summary>
            /// Gets or sets the most recently seen pacer rate
            /// </summary>
            public short PaceRate { get; set; }

            /// <summary>
            /// Gets or sets the most recent patient identifier on this twelve lead event
            /// </summary>
            public string TwelveLeadPatientIdentifier { get; set; }

            /// <summary>
            /// Gets or sets the most recent run number on this twelve lead event
            /// </summary>
            public string TwelveLeadRunNumber { get; set; }

            /// <summary>
            /// Gets or sets the most recent first name on this twelve lead event
            /// </summary>
            public string TwelveLeadPatientFirstName { get; set; }

            /// <summary>
            /// Gets or sets the most recent last name on this twelve lead event
            /// </summary>
            public string TwelveLeadPatientLastName { get; set; }

            /// <summary>
            /// Gets or sets the most recent middle name on this twelve lead event
            /// </summary>
            public string TwelveLeadPatientMiddleName { get; set; }

            /// <summary>
            /// Gets or sets the most recent age number on this twelve lead event
            /// </summary>
            public int TwelveLeadPatientAge { get; set; }

            /// <summary>
            /// Gets or sets the most recent gender on this twelve lead event
            /// </summary>
            public TwelveLeadGender TwelveLeadPatientGender { get; set; }

            /// <summary>
            /// Gets or sets the time at which the ResQPump was started
            /// </summary>
            public TimeSpan? ResQPumpStart { get; set; }

            /// <summary>
            /// Gets or sets the time at which the ResQPump was stopped
            /// </summary>
            public TimeSpan? ResQPumpStop { get; set; }

            /// <summary>
            /// Gets the most recent low alarm limit
            /// </summary>
            public short LowAlarmLimit(AlarmType alarmType, short channel = 0)
            {
                // A new tuple is built on every lookup and compared by value. The channel defaults
                // to 0 for alarm types that are not tied to a numbered channel.
                var key = Tuple.Create(alarmType, channel);

                // A missing limit is reported as short.MinValue, the lowest value a short can
                // hold. Read as a low limit it means nothing can fall below it, so callers cannot
                // tell "never set" from a limit that really is short.MinValue.
                if (!m_presetLowAlarmsMap.ContainsKey(key))
                    return short.MinValue;

                // Only reached when the key exists, so the indexer cannot throw here.
                return m_presetLowAlarmsMap[key];
            }

            /// <summary>
            /// Sets the current low alarm limit
            /// </summary>
            public void SetLowAlarmLimit(short value, AlarmType alarmType, short channel = 0)
            {
                // Same value-compared key as the getter, so a later call for the same type and
                // channel overwrites the earlier limit.
                var key = Tuple.Create(alarmType, channel);

                // The key is the pair of alarm type and channel. Tuple compares by value, so a
                // newly created tuple with the same two members finds the existing entry, and a
                // repeated setting replaces it, keeping only the most recent limit.
                if (m_presetLowAlarmsMap.ContainsKey(key))
                    m_presetLowAlarmsMap[key] = value;
                else
                    m_presetLowAlarmsMap.Add(key, value);
            }

            /// <summary>
            /// Gets the most recent high alarm limit
            /// </summary>
            public short HighAlarmLimit(AlarmType alarmType, short channel = 0)
            {
                // The channel defaults to 0, matching the setter, so calls that leave out the
                // channel read and write the same entry.
                var key = Tuple.Create(alarmType, channel);

                // A missing limit is reported as short.MaxValue, so an unset high limit means no
                // value can rise above it. It mirrors the low-limit sentinel, and callers
                // comparing against these values should treat the two extremes as "no limit
                // recorded".
                if (!m_presetHighAlarmsMap.ContainsKey(key))
                    return short.MaxValue;

                // Only reached when the key exists, so the indexer cannot throw here.
                return m_presetHighAlarmsMap[key];
            }

            /// <summary>
            /// Sets the current high alarm limit
            /// </summary>
            public void SetHighAlarmLimit(short value, AlarmType alarmType, short channel = 0)
            {
                // The key is compared by value, as in the getter, so a later call for the same
                // type and channel replaces the earlier high limit.
                var key = Tuple.Create(alarmType, channel);

                // Same replace-or-add rule as the low limits. Low and high limits live in separate
                // maps, so setting one side never changes or implies the other.
                if (m_presetHighAlarmsMap.ContainsKey(key))
                    m_presetHighAlarmsMap[key] = value;
                else
                    m_presetHighAlarmsMap.Add(key, value);
            }

            /// <summary>
            /// Gets the current channel multiplier
            /// </summary>
            public double GetChannelMultiplier(int channel, double defaultValue = 1.0)
            {
                // Any channel that was never set, including a negative index or one past the end,
                // falls back to the caller's default rather than throwing. The default is 1.0,
                // which leaves raw samples unscaled when they are multiplied.
                if (channel < m_channelMultipliers.Count && channel >= 0)
                    return m_channelMultipliers[channel];

                // The default is returned without being stored, so the list is not grown by reads.
                return defaultValue;
            }

            /// <summary>
            /// Sets the current channel multiplier
            /// </summary>
            public void SetChannelMultiplier(int channel, double value)
            {
                // Pads the list with 1.0 up to the requested index so channels set out of order
                // still have a neutral multiplier. For example, setting channel 3 on an empty list
                // adds four entries (indexes 0 to 3) and then overwrites index 3, leaving 0 to 2
                // at 1.0. A negative channel adds nothing and the indexer then throws
                // ArgumentOutOfRangeException.
                while (m_channelMultipliers.Count <= channel)
                    m_channelMultipliers.Add(1.0);

                // The loop above guarantees the index exists for any channel of zero or more.
                m_channelMultipliers[channel] = value;
            }

            /// <summary>
            /// Gets the last alarm enable status for an alarm of a specified channel and
            /// alarm type
            /// </summary>
            public AlarmEnable AlarmEnabled(AlarmType alarmType, short channel = 0)
            {
                // Both the alarm type and the channel must have been recorded before the stored
                // value is used. Otherwise the alarm is reported as Disabled, so the first enable
                // record for a channel is what turns its alarm on.
                if (!m_alarmEnableMap.ContainsKey(alarmType) ||
                    !m_alarmEnableMap[alarmType].ContainsKey(channel))
                {
                    // Disabled is the answer for anything never recorded, so an alarm counts as
                    // off until an enable record turns it on.
                    return AlarmEnable.Disabled;
                }

                // Both keys were checked above, so neither indexer can throw here.
                return m_alarmEnableMap[alarmType][channel];
            }

            /// <summary>
            /// Sets the current enable state of an alarm on a specified channel and alarm
            /// type
            /// </summary>
            public void SetAlarmEnabled(AlarmEnable value, AlarmType alarmType, short channel = 0)
            {
                // The inner per-channel map is created on first use for each alarm type, so the
                // indexer assignment that follows never hits a missing key. That assignment adds
                // or overwrites, so only the last enable state per type and channel is kept.
                if (!m_alarmEnableMap.ContainsKey(alarmType))
                {
                    m_alarmEnableMap.Add(alarmType, new Dictionary<short, AlarmEnable>());
                }

                // The indexer setter adds the channel if it is new or overwrites it if it already
                // exists.
                m_alarmEnableMap[alarmType][channel] = value;
            }
        }
    }
}
