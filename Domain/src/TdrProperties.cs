using System;
using System.Collections.Generic;

namespace Domain
{
    /// <summary>
    /// Process-wide settings of the record conversions and the viewer: byte order, XML options,
    /// the source and processing mode of the current data, and the tables read at start.
    /// </summary>
    public static class TdrProperties
    {
        /// <summary>
        /// The mode in which the current data is read and shown: data records only, cases (with
        /// their 12-lead records) or 12-lead reports. The other names are the same modes.
        /// </summary>
        public enum ProcessingModeEnum
        {
            TdrOnly,
            TdrAndEcg,
            Ecg12Lead,
            Streaming,
            DefibrillatorLog,
            Demo,
            TDR = TdrOnly,
            DataRecord = TdrOnly,
            DataRecords = TdrOnly,
            Normal = TdrOnly,
            NormalDataProcessing = TdrOnly,
            BinaryRecord = TdrOnly,
            DataRecordInTdpMode = TdrOnly,
            NonDefibType = TdrOnly,
            CaseList = TdrAndEcg,
            Standard = TdrAndEcg,
            CASE = TdrAndEcg,
            CaseInTdpMode = TdrAndEcg,
            Report12Lead = Ecg12Lead,
            REPORT_12_LEAD = Ecg12Lead,
            ReportOnly = Ecg12Lead
        }

        /// <summary>
        /// Where the current data came from.
        /// </summary>
        public enum TdrSourceType
        {
            Tdr,
            Tdp,
            Xml,
            Json,
            X12Json,
            Template,
            Fed3,
            CaseFile,
            CaseListFolder,
            SingleCase,
            TDR_ASCII,
            TDR_OTHER,
            AutoAlgSim,
            RetrieveAtConnectAlgSim
        }

        /// <summary>
        /// How waveform samples are written to XML: one Base64 block, or readable integers.
        /// </summary>
        public enum XmlWaveFormatEnum
        {
            Base64,
            Readable,
            Base64Pairs = Base64,
            XmlWaveType_Base64 = Base64,
            IntegerListPairs = Readable,
            Spaced = Readable
        }

        /// <summary>
        /// Compression asked of a device for the records it sends.
        /// </summary>
        public enum CompressionType
        {
            None,
            Zip
        }

        /// <summary>
        /// Time zone value of a device configuration that was never set (TimeZoneEnum.UNKWN).
        /// </summary>
        public const int NON_INITIALIZED = (int)TimeZoneEnum.UNKWN;

        /// <summary>
        /// Byte order of the binary records; the same value as ConversionUtil.BigEndian.
        /// </summary>
        public static bool BigEndian
        {
            get { return ConversionUtil.BigEndian; }
            set { ConversionUtil.BigEndian = value; }
        }

        public static ProcessingModeEnum ProcessingMode { get; set; }
        public static TdrSourceType CurrentSourceType { get; set; }
        public static XmlWaveFormatEnum XmlWaveFormat { get; set; }

        /// <summary>
        /// Version of the XML being read or written; versions above 3 use the v4 element names.
        /// </summary>
        public static int XmlFileVersion { get; set; } = 4;
        public static bool OptionalXml { get; set; }
        public static bool KeepOriginalXml { get; set; }
        public static bool ShowOriginalXml { get; set; }
        public static bool FormatXmlOutput { get; set; } = true;
        public static bool ValidateXml { get; set; }
        public static bool ShowXmlStats { get; set; }
        public static bool CompactDataFormat { get; set; }
        public static bool IncludeXmlMaintenance { get; set; }
        public static bool IncludeXmlSystem { get; set; }
        public static bool IncludeXmlTrace { get; set; }
        public static bool AlternateContinWaveXml { get; set; }
        public static bool RawDataSourceXml { get; set; }
        public static string XmlSchemaFilePath { get; set; }
        public static string XmlSchemaOption { get; set; } = "None";
        public static bool UseAltovaXml { get; set; }
        public static bool AltovaXmlInstalled { get; set; }

        public static bool UseLocalTime { get; set; }
        public static bool DataEncryption { get; set; }
        public static bool DisplayAllData { get; set; }
        public static bool DisplayTreatmentSummary { get; set; }
        public static bool UseAnnotationEventPrefix { get; set; }
        public static bool TopRecordOnSelect { get; set; }
        public static bool LoadDefibTraceData { get; set; }
        public static uint MaxDataRecords { get; set; } = uint.MaxValue;
        public static bool ServerConnected { get; set; }
        public static string CurrentFile { get; set; }

        public static AudioOptions AudioOptionsDefault { get; } = new AudioOptions(String.Empty, "0", AudioOptions.StartTimeAdjustmentEnum.Ignore, true);
        public static AudioOptions AudioOptions { get; set; } = new AudioOptions(String.Empty, "0", AudioOptions.StartTimeAdjustmentEnum.Ignore, true);

        /// <summary>
        /// Folder of the program; the schema and event table paths are below it.
        /// </summary>
        public static string ApplicationExecutablePath { get; set; } = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');

        public static string XmlSchemaDefaultPath
        {
            get { return ApplicationExecutablePath + "\\XmlSchema\\v" + XmlFileVersion; }
        }

        public const string XmlSchemaDefaultFilename = "RALBERENRoot.xsd";

        public static string EventTableSubPath
        {
            get { return ApplicationExecutablePath + "\\XmlSchema\\EventTable.xsd"; }
        }

        /// <summary>
        /// Event types by XID code; an event record looks its code up here.
        /// </summary>
        public static EventTable EventTable { get; set; } = new EventTable();

        /// <summary>
        /// The configuration records last read, used to scale the waveforms that follow them.
        /// </summary>
        public static DataChannelConfiguration CurrentDataChannelConfigurations { get; set; } = new DataChannelConfiguration();
        public static DeviceConfiguration CurrentDeviceConfiguration { get; set; }

        /// <summary>
        /// The event type of an XID code; a code the table lacks gives an unknown event type.
        /// </summary>
        public static EventType GetEventType(UInt32 xidCode)
        {
            EventType eventType;
            if (EventTable != null && EventTable.EventTypes.TryGetValue(xidCode, out eventType))
            {
                return eventType;
            }
            return new EventType(xidCode, true);
        }

        private static readonly Dictionary<string, string> sProperties = new Dictionary<string, string>();

        /// <summary>
        /// A named setting, or defaultValue when it has not been set.
        /// </summary>
        public static string GetProperty(string name, string defaultValue = null)
        {
            string value;
            return sProperties.TryGetValue(name, out value) ? value : defaultValue;
        }

        public static void SetProperty(string name, string value)
        {
            sProperties[name] = value;
        }
    }
}
