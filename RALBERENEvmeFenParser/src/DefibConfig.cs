using System;
using System.Collections.Generic;
using System.Text;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Every string field starts as empty rather than null, because Recorded, Identifier and
    /// ReferenceDateTime compare or concatenate them without null checks.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    class DefibConfig : IDefibConfig
    {
        /// <summary>
        /// Create defib configuration
        /// </summary>
        public DefibConfig()
        {
            TwelveLeadPrintAnalysis = true;
            TwelveLeadPrintMeasurements = true;
            TwelveLeadPrint = TwelveLeadPrintFormat.Standard;
            Date = string.Empty;
            Time = string.Empty;
            RecordedDate = string.Empty;
            RecordedTime = string.Empty;
            SerialNumber = string.Empty;
            FullSerialNumber = string.Empty;
            Department = string.Empty;
            UnitId = string.Empty;
            Software = string.Empty;
            Model = DefibType.Unknown;
            Etco2 = Co2Units.Mmhg;
            Pressure = PressureUnits.Mmhg;
            Temperature = TemperatureUnit.Fahrenheit;
            Encrypted = false;
            NonInterpretiveTwelveLead = false;
            ContinuousEtco2 = false;
            ContinuousSpo2 = false;
            Biphasic = false;
            Length = 0;
            HasAudio = false;
        }

        /// <summary>
        /// Date and time of recording
        /// </summary>
        public DateTime Recorded
        {
            get { return _recorded; }
            set
            {
                // Setting Recorded always overwrites RecordedDate and RecordedTime, but Date and
                // Time are filled only while still empty, so values a user has already edited are
                // kept.
                _recorded = value;
                RecordedDate = value.ToString(Formats.RecordedDateString);
                if (Date == string.Empty)
                {
                    Date = RecordedDate;
                }

                RecordedTime = value.ToString(Formats.RecordedTimeString);
                if (Time == string.Empty)
                {
                    Time = RecordedTime;
                }
            }
        }
        /// <summary>
        /// Date and time of recording
        /// </summary>
        private DateTime _recorded;

        /// <summary>
        /// Parsed Date and Time. If generated from old code prior to .3, will try to naively
        /// parse the info from the defib config fields (Date and Time). Validated fields are not
        /// expected to return null.
        /// </summary>
        public DateTime? ReferenceDateTime
        {
            get
            {
                DateTime derivedReferenceTime;
                // TryParse uses the current culture, so the result depends on whether Date matches
                // that locale's format; an empty or unparsable pair gives null.
                if (DateTime.TryParse(Date + @" " + Time, out derivedReferenceTime))
                {
                    return derivedReferenceTime;
                }
                return null;
            }
        }

        /// <summary>
        /// Date of recording, possibly changed by user
        /// </summary>
        public string Date { get { return _date; } set { _date = value; } }
        private string _date;
        /// <summary>
        /// Time of recording, possibly changed by user
        /// </summary>
        public string Time { get { return _time; } set { _time = value; } }
        private string _time;
        /// <summary>
        /// Date of recording
        /// </summary>
        public string RecordedDate { get { return _recordedDate; } set { _recordedDate = value; } }
        private string _recordedDate;
        /// <summary>
        /// Time of recording
        /// </summary>
        public string RecordedTime { get { return _recordedTime; } set { _recordedTime = value; } }
        private string _recordedTime;
        /// <summary>
        /// Serial number
        /// </summary>
        public string SerialNumber { get { return _serialNumber; } set { _serialNumber = value; } }
        private string _serialNumber;
        /// <summary>
        /// Full serial number - not truncated, etc
        /// </summary>
        public string FullSerialNumber { get { return _fullSerialNumber; } set { _fullSerialNumber = value; } }
        private string _fullSerialNumber;
        /// <summary>
        /// Unit Type
        /// </summary>
        public UnitType UnitType { get { return _unitType; } set { _unitType = value; } }
        private UnitType _unitType = UnitType.None;
        /// <summary>
        /// Department
        /// </summary>
        public string Department { get { return _department; } set { _department = value; } }
        private string _department;
        /// <summary>
        /// Unit ID
        /// </summary>
        public string UnitId { get { return _unitId; } set { _unitId = value; } }
        private string _unitId;
        /// <summary>
        /// Software version
        /// </summary>
        public string Software { get { return _software; } set { _software = value; } }
        private string _software;
        /// <summary>
        /// Version of Various Components of the defib
        /// </summary>
        public Dictionary<string, string> Versions { get { return _versions; } set { _versions = value; } }
        private Dictionary<string, string> _versions;
        /// <summary>
        /// Model of defib
        /// </summary>
        public DefibType Model { get { return _model; } set { _model = value; } }
        private DefibType _model;
        /// <summary>
        /// Length of recording, seconds
        /// </summary>
        public int Length { get { return _length; } set { _length = value; } }
        private int _length;
        /// <summary>
        /// Biphasic or monophasic
        /// </summary>
        public bool Biphasic { get { return _biphasic; } set { _biphasic = value; } }
        private bool _biphasic;
        /// <summary>
        /// ETCO2 units setting
        /// </summary>
        public Co2Units Etco2 { get { return _etco2; } set { _etco2 = value; } }
        private Co2Units _etco2;
        /// <summary>
        /// IBP units setting
        /// </summary>
        public PressureUnits Pressure { get { return _pressure; } set { _pressure = value; } }
        private PressureUnits _pressure;
        /// <summary>
        /// Temperature units setting
        /// </summary>
        public TemperatureUnit Temperature { get { return _temperature; } set { _temperature = value; } }
        private TemperatureUnit _temperature;
        /// <summary>
        /// SPO2 continuous
        /// </summary>
        public bool ContinuousSpo2 { get { return _continuousSpo2; } set { _continuousSpo2 = value; } }
        private bool _continuousSpo2;
        /// <summary>
        /// ETCO2 continuous
        /// </summary>
        public bool ContinuousEtco2 { get { return _continuousEtco2; } set { _continuousEtco2 = value; } }
        private bool _continuousEtco2;
        /// <summary>
        /// Unique ID of this recording
        /// </summary>
        public string Identifier
        {
            get
            {
                // When no identifier was set, one is built from the current fields, so editing
                // Date, Time or SerialNumber changes it. For example "01/02/2020", "10:30:00" and
                // "123" give "01022020103000-123". This throws if Date or Time was set to null.
                return _identifier ?? Date.Replace(@"/", string.Empty) + Time.Replace(@":", string.Empty) + @"-" + SerialNumber;
            }
            set
            {
                _identifier = value;
            }
        }
        /// <summary>
        /// Identifier
        /// </summary>
        private string _identifier;
        /// <summary>
        /// GUID that uniquely identifies this recording
        /// </summary>
        public Guid? UniqueIdentifier { get { return _uniqueIdentifier; } set { _uniqueIdentifier = value; } }
        /// <summary>
        /// Unique ID
        /// </summary>
        private Guid? _uniqueIdentifier;

        /// <summary>
        /// 12-lead ECG is indicated to be non-interpretive (not based on FDA filings).
        /// </summary>
        public bool NonInterpretiveTwelveLead { get { return _nonInterpretiveTwelveLead; } set { _nonInterpretiveTwelveLead = value; } }
        private bool _nonInterpretiveTwelveLead;

        /// <summary>
        /// Which format should automatic 12-lead be printed?
        /// </summary>
        public TwelveLeadPrintFormat TwelveLeadPrint { get { return _twelveLeadPrint; } set { _twelveLeadPrint = value; } }
        private TwelveLeadPrintFormat _twelveLeadPrint;

        /// <summary>
        /// Whether to print 12-lead measurements or not
        /// </summary>
        public bool TwelveLeadPrintMeasurements { get { return _twelveLeadPrintMeasurements; } set { _twelveLeadPrintMeasurements = value; } }
        private bool _twelveLeadPrintMeasurements;

        /// <summary>
        /// Whether to print 12-lead analysis or not
        /// </summary>
        public bool TwelveLeadPrintAnalysis { get { return _twelveLeadPrintAnalysis; } set { _twelveLeadPrintAnalysis = value; } }
        private bool _twelveLeadPrintAnalysis;

        /// <summary>
        /// Is file encrypted
        /// </summary>
        public bool Encrypted { get { return _encrypted; } set { _encrypted = value; } }
        private bool _encrypted;

        /// <summary>
        /// Does the file contain audio?
        /// </summary>
        public bool HasAudio { get { return _hasAudio; } set { _hasAudio = value; } }
        private bool _hasAudio;

        /// <summary>
        /// <see cref="Object.ToString()"/> override that formats output.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendFormat(@" DefibConfig.Model= {0}", EnumUtils.Description(Model));
            sb.AppendFormat(@" DefibConfig.Department= {0}", Department);
            sb.AppendFormat(@" DefibConfig.UnitId= {0}", UnitId);
            sb.AppendFormat(@" DefibConfig.SerialNumber= {0}", SerialNumber);
            sb.AppendFormat(@" DefibConfig.FullSerialNumber= {0}", FullSerialNumber);
            sb.AppendFormat(@" DefibConfig.Software= {0}", Software);
            if (Versions != null)
            {
                foreach (var compoment in Versions.Keys)
                {
                    sb.AppendFormat(@" DefibConfig.Versions[{0}]= {1}", compoment, Versions[compoment]);
                }
            }
            sb.AppendFormat(@" DefibConfig.Biphasic= {0}", Biphasic);
            sb.AppendFormat(@" DefibConfig.ContinuousEtco2= {0}", ContinuousEtco2);
            sb.AppendFormat(@" DefibConfig.ContinuousSpo2= {0}", ContinuousSpo2);
            sb.AppendFormat(@" DefibConfig.Etco2= {0}", Etco2);
            sb.AppendFormat(@" DefibConfig.Pressure= {0}", Pressure);
            sb.AppendFormat(@" DefibConfig.Temperature= {0}", Temperature);
            sb.AppendFormat(@" DefibConfig.TwelveLeadPrint= {0}", TwelveLeadPrint);
            sb.AppendFormat(@" DefibConfig.TwelveLeadPrintMeasurements= {0}", TwelveLeadPrintMeasurements);
            sb.AppendFormat(@" DefibConfig.TwelveLeadPrintAnalysis= {0}", TwelveLeadPrintAnalysis);
            sb.AppendFormat(@" DefibConfig.Encrypted= {0}", Encrypted);
            sb.AppendFormat(@" DefibConfig.HasAudio= {0}", HasAudio);
            sb.AppendFormat(@" DefibConfig.Date/Time= {0}/{1}", Date, Time);
            // Length is printed both as a TimeSpan and in raw seconds, for example 125 gives
            // "00:02:05/125s".
            sb.AppendFormat(@" DefibConfig.Length= {0}/{1}s", TimeSpan.FromSeconds(Length), Length);

            return sb.ToString();
        }
    }
}
