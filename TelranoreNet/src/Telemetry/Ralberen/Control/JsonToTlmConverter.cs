/*
 * Turns a parsed twelve-lead recording and its vital-sign trend into a fixed-layout binary
 * telemetry file. The string Convert passes the source path to a parser built by ParserFactory,
 * then hands the first parsed record and the first trend to the FileInfo Convert. That overload
 * writes, in order, a header, one block of patient and measurement fields, and twelve lead blocks,
 * then reads the whole file back to compute a checksum and rewrites the header in place. Each
 * block is a sequential-layout struct marshaled with Marshal.StructureToPtr into a pinned byte
 * array, so field order, types and SizeConst values fix the byte layout. The three struct fields
 * belong to a single lazily created instance and are cleared, refilled and reallocated at the
 * start of every conversion.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using RALBEREN.EvmeFen.Parser;
using System.Collections.Generic;

namespace Telranor.eNet.Telemetry.Ralberen.Control
{
    internal class JsonToTlmConverter
    {
        #region Constants ============================================================================================================

        /// <summary>
        /// Filter range endpoints in hertz. The source's response-filter low and high values are
        /// compared against these with exact double equality, and only the pairs 0.25/40 and
        /// 0.05/150 are recognised. Any other pair, including one that differs only by
        /// floating-point rounding, falls to the unknown or default case.
        /// </summary>
        private const double RALBEREN_RESPONSE_FILTER_LOW = 0.05;
        private const double RALBEREN_RESPONSE_FILTER_FILTERED_LOW = 0.25;
        private const double RALBEREN_RESPONSE_FILTER_FILTERED_HIGH = 40.0;
        private const double RALBEREN_RESPONSE_FILTER_HIGH = 150.0;

        /// <summary>
        /// FormBfr is marshaled as this many bytes, and the conversion never writes into the
        /// freshly allocated array, so the block goes out as zeros.
        /// </summary>
        private const Int32 MAX_FORM_BFR_SIZE              = 3984; /* 79 lines of 80 characters, and 1 line of 64 characters */
        /// <summary>
        /// With the default ANSI character set of a sequential struct, each ByValTStr field
        /// occupies exactly SizeConst bytes in the marshaled block.
        /// </summary>
        private const Int32 USER_LAST_NAME_MAX             = 32;
        private const Int32 USER_FIRST_NAME_MAX            = 32;
        private const Int32 TWLD_MAX_LAST_NAME_LENGTH      = 40;
        private const Int32 TWLD_MAX_FIRST_NAME_LENGTH     = 40;
        private const Int32 TWLD_MAX_RECORDING_ID_LENGTH   = 64;
        private const Int32 TWLD_MAX_INCIDENT_LENGTH       = 64;
        private const Int32 TWLD_MAX_PACERS                = 50;  /* this should be well below the number required */
        /// <summary>
        /// Up to 16 interpretation lines are kept, each in a 128-character text field;
        /// PopulateFSKData skips any line after the sixteenth.
        /// </summary>
        private const Int32 TWLD_MAX_INTERPRETATIONS       = 16;
        private const Int32 TWLD_MAX_INTERPREATION_SUB_SENTENCES = 32;
        private const Int32 TWLD_MAX_INTERPRETATION_TEXT = 128;

        private const Int32 TWLD_MAX_DEVICE_NUMBER_LENGTH  = 100;
        private const Int32 TWLD_MAX_SITE_NUMBER_LENGTH    = 100;
        private const Int32 TWLD_MAX_SOFTWARE_REV_LENGTH   = 100;
        private const Int32 TWLD_MAX_SERIAL_CONFIG_LENGTH  = 100;
        private const Int32 TWLD_MAX_MODEL_NUMBER_LENGTH   = 100;
        private const Int32 TWLD_MAX_DEVICE_SERIAL_NUMBER  = 100;
        private const Int32 TWLD_MAX_PATIENT_NAME_LENGTH   = 40;
        private const Int32 TWLD_MAX_DATE_TIME_RALBEREN_LENGTH = 40;

        private const Int32 AGE_UNITS_LEN_ZENTEVIK = 12;
        private const Int32 SEX_LEN_ZENTEVIK       = 12;
        private const Int32 DATE_LEN_ZENTEVIK      = 12;
        private const Int32 TIME_LEN_ZENTEVIK      = 9;
        private const Int32 ALGORITHM_NAME_LEN_ZENTEVIK    = 7;
        private const Int32 LOCATION_CODE_LEN_ZENTEVIK     = 8;
        private const Int32 DEVICE_ID_LEN_ZENTEVIK         = 6;
        private const Int32 SEVERITY_LEN_ZENTEVIK          = 26;
        private const Int32 DEVICE_ID_LEN_INSTITUTION     = 41;

        /// <summary>
        /// Fifteen vital text slots of 45 characters each, 675 bytes in all; PopulateFSKData fills
        /// only slots 0 to 4.
        /// </summary>
        private const Int32 TWLD_MAX_VITALS               = 15;
        private const Int32 TWLD_MAX_VITAL_LENGTH         = 45; 

        private const Int32 PACING_SETTING_LEN_ZENTEVIK   = 18;

        private const Int32 TWLD_MAX_AGE_STRING_LENGTH = 17;   /* big enough for largest string */
        private const Int32 TWLD_MAX_DATE_TIME_ZENTEVIK_LENGTH    = 21; /* big enough for largest string */

        private const Int32 TWLD_SAMPLES_PER_LEAD = 1250;
        private const Int32 CAL_PULSE_SAMPLES = 100;

        /// <summary>
        /// Each lead block holds 1350 UInt16 samples. Leads I, II and III put a 100-sample
        /// calibration pulse at indices 0 to 99 and up to 1250 ECG samples after it, filling the
        /// buffer exactly (100 + 1250 = 1350). The other leads start their ECG samples at index 0,
        /// so slots 1250 to 1349 keep the 255 fill.
        /// </summary>
        private const Int32 TOTAL_SAMPLES_PER_LEAD = 1250;
        private const Int32 TOTAL_SAMPLES_PER_LEAD_WITH_CAL_PULSE = 1350;

        private const Int32 TWL_FILE_VERSION = 3;


        #endregion Constants

        #region Enumerations =========================================================================================================

        /// <summary>
        /// Values for the header's nType; the converter always writes TT_TWELVE_LEAD, which is 1.
        /// </summary>
        private enum TELEMETRY_TYPES
        {
            TT_NULL = 0,
            TT_TWELVE_LEAD = 1,
            TT_SINGLE_LEAD = 2,
            TT_MAX = 3,
        }

        /// <summary>
        /// Each value is an index into m_bFieldRecieved, which is sized by TWLD_FSKID_COUNT.
        /// Numbering starts at 1, so counting through gives TWLD_FSKID_SEND_END = 53 and
        /// TWLD_FSKID_COUNT = 54, and byte 0 of the array is never addressed by a field ID.
        /// </summary>
        private enum FSK_FIELD_IDS
        {
            TWLD_FSKID_SEND_START = 1,
            TWLD_FSKID_LAST_NAME,
            TWLD_FSKID_FIRST_NAME,
            TWLD_FSKID_ID,
            TWLD_FSKID_INCIDENT,
            TWLD_FSKID_AGE,
            TWLD_FSKID_SEX,
            TWLD_FSKID_SEQUENCE_NUM,
            TWLD_FSKID_HEART_RATE,
            TWLD_FSKID_DATE_TIME,
            TWLD_FSKID_PR_QRS,
            TWLD_FSKID_QT_QTC,
            TWLD_FSKID_P_QRS_T,
            TWLD_FSKID_PACEMAKER,
            TWLD_FSKID_BANDWIDTH_SCALE,
            TWLD_FSKID_ECG_STATEMENT,
            TWLD_FSKID_INTERPRETATION,
            TWLD_FSKID_INTERPRETATION_NUM,
            TWLD_FSKID_DEVICE_NUM,
            TWLD_FSKID_SITE_NUM,
            TWLD_FSKID_SOFTWARE_REV,
            TWLD_FSKID_SERIAL_CONFIG,
            TWLD_FSKID_CONTROL_MODEL,
            TWLD_FSKID_DEVICE_SERIAL,
            TWLD_FSKID_NAME,
            TWLD_FSKID_FILTER,
            TWLD_FSKID_P_DURATION,
            TWLD_FSKID_ALGORITHM_NAME_ZENTEVIK,
            TWLD_FSKID_LOCATION_CODE_ZENTEVIK,
            TWLD_FSKID_FILTER_SETTING_ZENTEVIK,
            TWLD_FSKID_SEVERITY_ZENTEVIK,
            TWLD_FSKID_DISCLAIMER_ZENTEVIK,
            TWLD_FSKID_PACING_SETTING_ZENTEVIK,
            TWLD_FSKID_PACEPULSES_ZENTEVIK,
            TWLD_FSKID_VITAL_COUNT,
            TWLD_FSKID_VITAL_1,
            TWLD_FSKID_VITAL_2,
            TWLD_FSKID_VITAL_3,
            TWLD_FSKID_VITAL_4,
            TWLD_FSKID_VITAL_5,
            TWLD_FSKID_VITAL_6,
            TWLD_FSKID_VITAL_7,
            TWLD_FSKID_VITAL_8,
            TWLD_FSKID_VITAL_9,
            TWLD_FSKID_VITAL_10,
            TWLD_FSKID_VITAL_11,
            TWLD_FSKID_VITAL_12,
            TWLD_FSKID_VITAL_13,
            TWLD_FSKID_VITAL_14,
            TWLD_FSKID_VITAL_15,
            TWLD_FSKID_DEVICE_ID_ZENTEVIK,
            TWLD_FSKID_INSTITUTION_ZENTEVIK,
            TWLD_FSKID_SEND_END,
            TWLD_FSKID_COUNT,
        }

         /// <summary>
         /// Status byte stored per field in m_bFieldRecieved: 0 means the field was never set, 1
         /// means a value was supplied, and 2 means the field was handled but marked as having no
         /// usable value.
         /// </summary>
         private enum FSK_FIELD_RESULT
        {
            FIELD_NOT_RECEIVED = 0,
            FIELD_RECEIVED,
            FIELD_EMPTY,
        }

        /// <summary>
        /// Value for the header's nSourceDevice; PopulateHeaderData writes
        /// SOURCE_DEVICE_RALBEREN_X, which is 8 when counted from 0.
        /// </summary>
        private enum SOURCE_DEVICE
        {
            SOURCE_DEVICE_UNDEFINED = 0,
            SOURCE_DEVICE_ROSETTA_LT,
            SOURCE_DEVICE_ROSETTA_DS,
            SOURCE_DEVICE_PHYSIO_12,
            SOURCE_DEVICE_PHYISO_15,
            SOURCE_DEVICE_ZENTEVIK_MRX,
            SOURCE_DEVICE_RALBEREN_E,
            SOURCE_DEVICE_RALBEREN_M,
            SOURCE_DEVICE_RALBEREN_X
        }


        /// <summary>
        /// Stored as a byte in m_nSex; the male value is 0, the same as the cleared default.
        /// </summary>
        private enum RALBEREN_SEX
        {
            RALBEREN_SEX_MALE = 0,
            RALBEREN_SEX_FEMALE,
        }

        /// <summary>
        /// Stored in m_nFilterSetting: 0 for the 0.05 to 150 Hz range and 1 for the 0.25 to 40 Hz
        /// range.
        /// </summary>
        private enum RALBEREN_FILTER
        {
            RALBEREN_FILTER_150_HZ = 0,
            RALBEREN_FILTER_40_HZ,
        }

        /// <summary>
        /// Values for the header's nFormat; this converter writes only RALBEREN_FORMAT (1) or
        /// RALBEREN_FORMAT_FILTERED (2).
        /// </summary>
        private enum TWELVE_LEAD_FORMAT
        {
            PHYSIO_FORMAT = 0,
            RALBEREN_FORMAT,
            RALBEREN_FORMAT_FILTERED,
            ZENTEVIK_FORMAT,
            ZENTEVIK_FORMAT_ST,
            ZENTEVIK_FORMAT_DIAG
        }

        /// <summary>
        /// Argument that Convert passes to PopulateHeaderData after matching the response filter
        /// range. Only MONITOR_FILTER_005_40 changes what PopulateHeaderData writes.
        /// </summary>
        private enum MONITOR_FILTER_SETTING
        {
            MONITOR_FILTER_UNKNOWN = 0,
            MONITOR_FILTER_005_150,     /* 0 - .005 to 150 Hz */
            MONITOR_FILTER_005_40,      /* 1 - .005 to 40 Hz */
            MONITOR_FILTER_015_40       /* 2 - .015 to 40 Hz */
        }

        /// <summary>
        /// Sets the order of the lead blocks. Convert writes one block for each value from 0 to
        /// MONITOR_LEAD_COUNT - 1, so the file holds I, II, III, aVR, aVL, aVF and then V1 to V6.
        /// MONITOR_LEAD_COUNT (12) serves only as the loop bound.
        /// </summary>
        private enum MONITOR_LEAD
        {
            MONITOR_LEAD_I = 0,
            MONITOR_LEAD_II,
            MONITOR_LEAD_III,
            MONITOR_LEAD_AVR,
            MONITOR_LEAD_AVL,
            MONITOR_LEAD_AVF,
            MONITOR_LEAD_V1,
            MONITOR_LEAD_V2,
            MONITOR_LEAD_V3,
            MONITOR_LEAD_V4,
            MONITOR_LEAD_V5,
            MONITOR_LEAD_V6,
            MONITOR_LEAD_COUNT
        }

        #endregion Enumerations

        #region Structures ============================================================================================================

        /// <summary>
        /// Nine 32-bit integers in the same order as the fields of the C struct tm, 36 bytes when
        /// marshaled. Only ClearFields assigns the header's Timestamp, so it is written as all
        /// zeros.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TIME
        {
            [MarshalAs(UnmanagedType.I4)]
            public Int32 _tm_sec;      /* seconds */
            [MarshalAs(UnmanagedType.I4)]
            public Int32 _tm_min;      /* minutes */
            [MarshalAs(UnmanagedType.I4)]
            public Int32 _tm_hour;     /* hours */
            [MarshalAs(UnmanagedType.I4)]
            public Int32 _tm_mday;     /* day of the month */
            [MarshalAs(UnmanagedType.I4)]
            public Int32 _tm_mon;      /* month */
            [MarshalAs(UnmanagedType.I4)]
            public Int32 _tm_year;     /* year */
            [MarshalAs(UnmanagedType.I4)]
            public Int32 _tm_wday;     /* day of the week */
            [MarshalAs(UnmanagedType.I4)]
            public Int32 _tm_yday;     /* day in the year */
            [MarshalAs(UnmanagedType.I4)]
            public Int32 _tm_istdst;   /* daylight saving time */
        }

        /// <summary>
        /// First block of the file. nType, nFormat and dwChecksum take the first 12 bytes, so
        /// dwChecksum sits at byte offset 8. Because that is a 4-byte boundary, the checksum falls
        /// into exactly one of the 32-bit words that CreateCheckSum adds up.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RALBEREN_TLM_FILE_HEADER
        {
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 nType;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 nFormat;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwChecksum;

            public TIME Timestamp;

            /// <summary>
            /// Convert allocates this array at exactly MAX_FORM_BFR_SIZE bytes for every file,
            /// matching the SizeConst the marshaler copies.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_FORM_BFR_SIZE)]
            public byte[] FormBfr;

            [MarshalAs(UnmanagedType.U4)]
            public UInt32 nSourceDevice;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = USER_LAST_NAME_MAX)]
            public string strLastName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = USER_FIRST_NAME_MAX)]
            public string strFirstName;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 nUserFilterSetting;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 nFileVersion;  /* 0=original 2 kHz, 1=original 1 kHz, 2=new 1 Khz format, 3=1250 sample (8bit) at 1 kHz */
        }

        /// <summary>
        /// Binary date fields that the conversion only zeroes; the record date is written as text
        /// in m_szDateTimeRalberen instead.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct TWLD_DATE_TIME
        {
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 Year;
            [MarshalAs(UnmanagedType.U1)]
            public byte Month;
            [MarshalAs(UnmanagedType.U1)]
            public byte Day;
            [MarshalAs(UnmanagedType.U1)]
            public byte Hours;
            [MarshalAs(UnmanagedType.U1)]
            public byte Minutes;
            [MarshalAs(UnmanagedType.U1)]
            public byte Seconds;
        }

        /// <summary>
        /// One row of 32 UInt16 indexes; m_nECGInterpretationIndexes holds 16 of these rows.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct TWLD_INTERPRETATION_SUB_SENTENCES
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TWLD_MAX_INTERPREATION_SUB_SENTENCES)]
            public UInt16[] Index;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct TWLD_INTERPRETATION_TEXT
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TWLD_MAX_INTERPRETATION_TEXT)]
            public string Text;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct TWLD_VITAL_TEXT
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TWLD_MAX_VITAL_LENGTH)]
            public string Vital;
        }

        /// <summary>
        /// Second block of the file. It holds patient identity, measurements, interpretation text,
        /// vitals and the per-field status bytes. PopulateFSKData fills it and Convert marshals it
        /// once per file, right after the header.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RALBEREN_TLM_FILE_FSK_DATA
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TWLD_MAX_LAST_NAME_LENGTH)]
            public string m_szLastName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TWLD_MAX_FIRST_NAME_LENGTH)]
            public string m_szFirstName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TWLD_MAX_RECORDING_ID_LENGTH)]
            public string m_szRecordingID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TWLD_MAX_INCIDENT_LENGTH)]
            public string m_szIncident;

            /// <summary>
            /// m_nAgeUnit and m_nAgeCounter keep their cleared 0; only m_nAge receives the source
            /// age.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public byte m_nAgeUnit;
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 m_nAgeCounter;
            [MarshalAs(UnmanagedType.U1)]
            public byte m_nSex;
            [MarshalAs(UnmanagedType.U1)]
            public byte m_nSequenceNumber;
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 m_nHeartRate;

            public TWLD_DATE_TIME m_DateTime;

            [MarshalAs(UnmanagedType.U2)]
            public UInt16 m_nPR;
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 m_nQRS;
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 m_nQT;
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 m_nQTC;
            [MarshalAs(UnmanagedType.I2)]
            public Int16 m_nPAxis;
            [MarshalAs(UnmanagedType.I2)]
            public Int16 m_nQRSAxis;
            [MarshalAs(UnmanagedType.I2)]
            public Int16 m_nTAxis;
            /// <summary>
            /// The conversion never assigns m_nPacerPositions, and m_nPacerCount keeps its cleared
            /// 0.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TWLD_MAX_PACERS)]
            public UInt16[] m_nPacerPositions;
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 m_nPacerCount;
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 m_nBaseLineFilter;
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 m_nLowPassFilter;
            [MarshalAs(UnmanagedType.U1)]
            public byte m_nScale;
            /// <summary>
            /// Interpretation lines go into m_szECGInterpretations in arrival order.
            /// m_nECGInterpretationCount serves as both the next free slot and the final count. The
            /// index rows are allocated but not filled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TWLD_MAX_INTERPRETATIONS)]
            public TWLD_INTERPRETATION_SUB_SENTENCES[] m_nECGInterpretationIndexes;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TWLD_MAX_INTERPRETATIONS)]
            public TWLD_INTERPRETATION_TEXT[] m_szECGInterpretations;
            [MarshalAs(UnmanagedType.U1)]
            public byte m_nECGInterpretationCount;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TWLD_MAX_DEVICE_NUMBER_LENGTH)]
            public string m_szDeviceNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TWLD_MAX_SITE_NUMBER_LENGTH)]
            public string m_szSiteNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TWLD_MAX_SOFTWARE_REV_LENGTH)]
            public string m_szSoftwareRev;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TWLD_MAX_SERIAL_CONFIG_LENGTH)]
            public string m_szSerialConfiguration;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TWLD_MAX_MODEL_NUMBER_LENGTH)]
            public string m_szModelNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TWLD_MAX_DEVICE_SERIAL_NUMBER)]
            public string m_szDeviceSerialNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TWLD_MAX_PATIENT_NAME_LENGTH)]
            public string m_szPatientName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TWLD_MAX_DATE_TIME_RALBEREN_LENGTH)]
            public string m_szDateTimeRalberen;
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 m_nFilterSetting;
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 m_nPDuration;

            [MarshalAs(UnmanagedType.U2)]
            public UInt16 m_nAge;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TWLD_MAX_AGE_STRING_LENGTH)]
            public string m_szAgeString;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SEX_LEN_ZENTEVIK)]
            public string m_szSexString;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TWLD_MAX_DATE_TIME_ZENTEVIK_LENGTH)]
            public string m_szDateTimeZentevik;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ALGORITHM_NAME_LEN_ZENTEVIK)]
            public string m_szAlgorithmName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SEVERITY_LEN_ZENTEVIK)]
            public string m_szSeverity;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LOCATION_CODE_LEN_ZENTEVIK)]
            public string m_szLocationCode;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = DEVICE_ID_LEN_ZENTEVIK)]
            public string m_szDeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = DEVICE_ID_LEN_INSTITUTION)]
            public string m_szInstitution;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TWLD_MAX_VITALS)]
            public TWLD_VITAL_TEXT[] m_szVitals;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PACING_SETTING_LEN_ZENTEVIK)]
            public string m_szPacingSetting;

            [MarshalAs(UnmanagedType.U2)]
            public UInt16 m_nVitalsCount;

            /// <summary>
            /// One status byte per FSK_FIELD_IDS value, 54 bytes, indexed directly by the enum
            /// value. Fields that are never flagged stay at FIELD_NOT_RECEIVED (0).
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)FSK_FIELD_IDS.TWLD_FSKID_COUNT)]
            public byte[] m_bFieldRecieved;
        }

        /// <summary>
        /// One lead block of 1350 UInt16 samples, 2700 bytes. The same struct and the same pinned
        /// byte array are reused for all twelve leads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RALBEREN_TLM_FILE_LEAD_DATA
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TOTAL_SAMPLES_PER_LEAD_WITH_CAL_PULSE)]
            public UInt16[] m_p12LeadBuffer;
        }

        #endregion Structures

        #region Fields ===============================================================================================================

        /// <summary>
        /// The three blocks are instance fields, so PopulateHeaderData, PopulateFSKData,
        /// PopulateWaveData and CreateCheckSum fill them directly. Because the instance is shared,
        /// their contents carry over from one conversion to the next. That is why ClearFields and
        /// the fresh array allocations come before any populate call.
        /// </summary>
        private RALBEREN_TLM_FILE_HEADER _tlmFileHeader;
        private RALBEREN_TLM_FILE_FSK_DATA _tlmFileFskData;
        private RALBEREN_TLM_FILE_LEAD_DATA _tlmFileLeadData;

        private static JsonToTlmConverter _instance;

        #endregion Fields

        #region Singleton Class ======================================================================================================

        private JsonToTlmConverter() { }

        /// <summary>
        /// Creates the instance on first access and returns that same object on every later access,
        /// so all callers share one instance and its struct fields.
        /// </summary>
        public static JsonToTlmConverter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new JsonToTlmConverter();
                }
                return _instance;
            }
        }

        #endregion Singleton Class
        
        #region Public Methods =======================================================================================================

        public override string ToString()
        {
            return "JsonToTlmConverter";
        }

        /// <summary>
        /// Returns false for a null or empty path, or when parsing yields no twelve-lead record.
        /// Otherwise it returns the result of the FileInfo overload, which either returns true or
        /// throws.
        /// </summary>
        public bool Convert(string sourceJsonPath, string targetTlmPath)
        {
            if (string.IsNullOrEmpty(sourceJsonPath) || string.IsNullOrEmpty(targetTlmPath))
            {
                return false;
            }

			// Declared outside the try so the parser's output is still in scope after it; any
			// exception from building or running the parser is rethrown as
			// JsonToTlmConverterException.
			ITrend[] trends = null;
            IVitalTwl[] vitalTwl = null;

			try
			{
				IParserFactory factory = new ParserFactory();
				IDefibParser parser = factory.CreateParser(sourceJsonPath);

				parser.ParseRealTime(sourceJsonPath, out trends, out vitalTwl);
			}
			catch (Exception ex)
			{
				throw new JsonToTlmConverterException("Error Creating Parser Factory: " + ex.Message, ex);
			}
 
			// Only vitalTwl is checked for being empty. Exactly one record and one trend are
			// converted, the first of each, and any further entries are ignored.
			if (vitalTwl == null || vitalTwl.Length == 0)
			{
				return false;
			}

			return Convert(vitalTwl[0], trends[0], new FileInfo(targetTlmPath));
		}

        #endregion Public Methods

        #region Private Methods ======================================================================================================

        /// <summary>
        /// Resets the header and FSK scalars and strings to 0 or "", including dwChecksum and
        /// m_nECGInterpretationCount. Without this, a checksum or interpretation count from an
        /// earlier conversion on the shared instance would leak into the next file. Array fields
        /// are left alone here because Convert reallocates them right after this call.
        /// </summary>
        private void ClearFields()
        {
            _tlmFileHeader.dwChecksum         = 0;
            _tlmFileHeader.nFileVersion       = 0;
            _tlmFileHeader.nSourceDevice      = 0;
            _tlmFileHeader.nType              = 0;
            _tlmFileHeader.nUserFilterSetting = 0;
            _tlmFileHeader.strFirstName       = "";
            _tlmFileHeader.strLastName        = "";
            _tlmFileHeader.Timestamp._tm_hour   = 0;
            _tlmFileHeader.Timestamp._tm_istdst = 0;
            _tlmFileHeader.Timestamp._tm_mday   = 0;
            _tlmFileHeader.Timestamp._tm_min    = 0;
            _tlmFileHeader.Timestamp._tm_mon    = 0;
            _tlmFileHeader.Timestamp._tm_sec    = 0;
            _tlmFileHeader.Timestamp._tm_wday   = 0;
            _tlmFileHeader.Timestamp._tm_yday   = 0;
            _tlmFileHeader.Timestamp._tm_year   = 0;

            _tlmFileFskData.m_DateTime.Day     = 0;
            _tlmFileFskData.m_DateTime.Hours   = 0;
            _tlmFileFskData.m_DateTime.Minutes = 0;
            _tlmFileFskData.m_DateTime.Month   = 0;
            _tlmFileFskData.m_DateTime.Seconds = 0;
            _tlmFileFskData.m_DateTime.Year    = 0;
            _tlmFileFskData.m_nAge             = 0;
            _tlmFileFskData.m_nAgeCounter      = 0;
            _tlmFileFskData.m_nAgeUnit         = 0;
            _tlmFileFskData.m_nBaseLineFilter  = 0;
            _tlmFileFskData.m_nECGInterpretationCount = 0;
            _tlmFileFskData.m_nFilterSetting   = 0;
            _tlmFileFskData.m_nHeartRate       = 0;
            _tlmFileFskData.m_nLowPassFilter   = 0;
            _tlmFileFskData.m_nPacerCount      = 0;
            _tlmFileFskData.m_nPAxis           = 0;
            _tlmFileFskData.m_nPDuration       = 0;
            _tlmFileFskData.m_nPR              = 0;
            _tlmFileFskData.m_nQRS             = 0;
            _tlmFileFskData.m_nQRSAxis         = 0;
            _tlmFileFskData.m_nQT              = 0;
            _tlmFileFskData.m_nQTC             = 0;
            _tlmFileFskData.m_nScale           = 0;
            _tlmFileFskData.m_nSequenceNumber  = 0;
            _tlmFileFskData.m_nSex             = 0;
            _tlmFileFskData.m_nTAxis           = 0;
            _tlmFileFskData.m_nVitalsCount     = 0;
            _tlmFileFskData.m_szAgeString      = "";
            _tlmFileFskData.m_szAlgorithmName  = "";
            _tlmFileFskData.m_szDateTimeZentevik = "";
            _tlmFileFskData.m_szDateTimeRalberen    = "";
            _tlmFileFskData.m_szDeviceID        = "";
            _tlmFileFskData.m_szDeviceNumber    = "";
            _tlmFileFskData.m_szDeviceSerialNumber = "";
            _tlmFileFskData.m_szFirstName = "";
            _tlmFileFskData.m_szIncident = "";
            _tlmFileFskData.m_szInstitution = "";
            _tlmFileFskData.m_szLastName = "";
            _tlmFileFskData.m_szLocationCode = "";
            _tlmFileFskData.m_szModelNumber = "";
            _tlmFileFskData.m_szPacingSetting = "";
            _tlmFileFskData.m_szPatientName = "";
            _tlmFileFskData.m_szRecordingID = "";
            _tlmFileFskData.m_szSerialConfiguration = "";
            _tlmFileFskData.m_szSeverity  = "";
            _tlmFileFskData.m_szSexString = "";
            _tlmFileFskData.m_szSiteNumber = "";
            _tlmFileFskData.m_szSoftwareRev = "";
        }

        /// <summary>
        /// Writes the whole file at targetTlmFileInfo, replacing any existing file, and returns
        /// true; every failure is thrown rather than returned. The order is fixed: header with
        /// checksum 0, FSK block, twelve lead blocks, then CreateCheckSum. CreateCheckSum needs the
        /// complete file before it can sum it and rewrite the header at offset 0.
        /// </summary>
        public bool Convert(IVitalTwl sourceVitalTwl, ITrend sourceTrendTwl, FileInfo targetTlmFileInfo)
        {
            try
            {
                // The parent directory is created if missing and any existing file is deleted, so
                // the CreateNew open below does not fail because the target already exists.
                if (!targetTlmFileInfo.Directory.Exists)
                {
                    Directory.CreateDirectory(targetTlmFileInfo.Directory.FullName);
                }
                if (File.Exists(targetTlmFileInfo.ToString()))
                {
                    File.Delete(targetTlmFileInfo.ToString());
                }
            }
            catch (Exception dirExc)
            {
                throw new JsonToTlmConverterException("Error setting target file: " + dirExc.Message, dirExc);
            }

            FileStream _tlmStream;
            BinaryWriter _writer;

            try
            {
                // ReadWrite access is needed because CreateCheckSum reads the written bytes back
                // through this same stream.
                _tlmStream = new FileStream(targetTlmFileInfo.ToString(), FileMode.CreateNew, FileAccess.ReadWrite);
            }
            catch(Exception streamExe)
            {
                throw new JsonToTlmConverterException("Error converting file: " + streamExe.Message, streamExe);
            }

            try
            {
                // ClearFields must run before the populate calls. The arrays are then created at
                // their SizeConst lengths, since the previous conversion on this instance set them
                // to null and the marshaler copies each ByValArray field at its declared size.
                ClearFields();

                _tlmFileHeader.FormBfr = new byte[MAX_FORM_BFR_SIZE];
                _tlmFileFskData.m_bFieldRecieved = new byte[(Int32)FSK_FIELD_IDS.TWLD_FSKID_COUNT];
                _tlmFileFskData.m_szECGInterpretations = new TWLD_INTERPRETATION_TEXT[TWLD_MAX_INTERPRETATIONS];
                _tlmFileFskData.m_nECGInterpretationIndexes = new TWLD_INTERPRETATION_SUB_SENTENCES[TWLD_MAX_INTERPRETATIONS];
                _tlmFileFskData.m_szVitals = new TWLD_VITAL_TEXT[TWLD_MAX_VITALS];
                _tlmFileLeadData.m_p12LeadBuffer = new UInt16[TOTAL_SAMPLES_PER_LEAD_WITH_CAL_PULSE];
            }
            catch (Exception fieldMallocExc)
            {
                throw new JsonToTlmConverterException("Error creating fields: " + fieldMallocExc.Message, fieldMallocExc);
            }

            // create writer from BinaryWriter class to save data to file
            _writer = new BinaryWriter(_tlmStream);

            try
            {
                // The 0.25/40 pair selects MONITOR_FILTER_005_40 and the 0.05/150 pair selects
                // MONITOR_FILTER_005_150. Any other pair, including one off only by floating-point
                // rounding, selects MONITOR_FILTER_UNKNOWN.
                if (sourceVitalTwl.PatientInfo.ResponseFilterRangeLowHz == RALBEREN_RESPONSE_FILTER_FILTERED_LOW && sourceVitalTwl.PatientInfo.ResponseFilterRangeHighHz == RALBEREN_RESPONSE_FILTER_FILTERED_HIGH)
                {
                    PopulateHeaderData(MONITOR_FILTER_SETTING.MONITOR_FILTER_005_40);
                }
                else if (sourceVitalTwl.PatientInfo.ResponseFilterRangeLowHz == RALBEREN_RESPONSE_FILTER_LOW && sourceVitalTwl.PatientInfo.ResponseFilterRangeHighHz == RALBEREN_RESPONSE_FILTER_HIGH)
                {
                    PopulateHeaderData(MONITOR_FILTER_SETTING.MONITOR_FILTER_005_150);
                }
                else
                {
                    PopulateHeaderData(MONITOR_FILTER_SETTING.MONITOR_FILTER_UNKNOWN);
                }

                // The header is marshaled into a pinned buffer sized by Marshal.SizeOf and written
                // while dwChecksum is still 0. This first copy reserves the header's bytes and is
                // part of the checksum sum; CreateCheckSum later overwrites it in place.
                byte[] Bytes = new byte[Marshal.SizeOf(typeof(RALBEREN_TLM_FILE_HEADER))];
                GCHandle Handle = GCHandle.Alloc(Bytes, GCHandleType.Pinned);

                Marshal.StructureToPtr(_tlmFileHeader, Handle.AddrOfPinnedObject(), false);
                _writer.Write(Bytes);

                Handle.Free();
            }
            catch(Exception headerExc)
            {
                throw new JsonToTlmConverterException("Error creating Header Data: " + headerExc.Message, headerExc);
            }

            try
            {
                // PopulateFSKData only fills _tlmFileFskData; the next try block marshals and
                // writes it after the header.
                PopulateFSKData(sourceVitalTwl, sourceTrendTwl);
            }
            catch (Exception fskExc)
            {
                throw new JsonToTlmConverterException("Error creating FSK Data: " + fskExc.Message, fskExc);                
            }

            try
            {
                byte[] FskBytes = new byte[Marshal.SizeOf(typeof(RALBEREN_TLM_FILE_FSK_DATA))];
                GCHandle FskHandle = GCHandle.Alloc(FskBytes, GCHandleType.Pinned);
                Marshal.StructureToPtr(_tlmFileFskData, FskHandle.AddrOfPinnedObject(), false);
                _writer.Write(FskBytes);

                FskHandle.Free();

                // One pinned buffer serves all twelve leads. Each pass refills _tlmFileLeadData,
                // marshals it over the same bytes and writes 2700 bytes, so the file gets twelve
                // consecutive lead blocks in MONITOR_LEAD order.
                byte[] WaveBytes = new byte[Marshal.SizeOf(typeof(RALBEREN_TLM_FILE_LEAD_DATA))];
                GCHandle WaveHandle = GCHandle.Alloc(WaveBytes, GCHandleType.Pinned);

                for (int leadIndex = 0; leadIndex < (int)MONITOR_LEAD.MONITOR_LEAD_COUNT; leadIndex++)
                {
                    PopulateWaveData((MONITOR_LEAD)leadIndex, sourceVitalTwl);
                    Marshal.StructureToPtr(_tlmFileLeadData, WaveHandle.AddrOfPinnedObject(), false);
                    _writer.Write(WaveBytes);
                }

                WaveHandle.Free();
            }
            catch(Exception wavDataExc)
            {
                throw new JsonToTlmConverterException("Error creating Wave Data: " + wavDataExc.Message, wavDataExc);
            }
            
            try
            {
                // This runs only after every block has been written, because it sums the complete
                // contents of the stream.
                CreateCheckSum(_writer);
            }
            catch (Exception checkSumExc)
            {
                throw new JsonToTlmConverterException("Error creating CheckSum Data: " + checkSumExc.Message, checkSumExc);
            }

            // close and dispose all the streams
            _writer.Close();
            _tlmStream.Close();

            // The array fields are set to null so the shared instance does not hold the buffers
            // between conversions; the next Convert allocates them again after ClearFields.
            _writer = null;
            _tlmFileHeader.FormBfr = null;
            _tlmFileFskData.m_bFieldRecieved = null;
            _tlmFileFskData.m_szECGInterpretations = null;
            _tlmFileFskData.m_nECGInterpretationIndexes = null;
            _tlmFileFskData.m_szVitals = null;
            _tlmFileLeadData.m_p12LeadBuffer = null;

            GC.Collect();
            return true;
        }

        /// <summary>
        /// Writes nType 1, nFileVersion 3, nSourceDevice 8 and an nFormat of 1 or 2. dwChecksum,
        /// the names and Timestamp keep the values ClearFields gave them.
        /// </summary>
        private void PopulateHeaderData(MONITOR_FILTER_SETTING filterSetting)
        {
            _tlmFileHeader.nType = (UInt32)TELEMETRY_TYPES.TT_TWELVE_LEAD;
            
            _tlmFileHeader.nUserFilterSetting = 0;
            _tlmFileHeader.nFileVersion = TWL_FILE_VERSION;   /* 1250 sample (8bit) at 1 kHz */
            _tlmFileHeader.nSourceDevice = 0;

            // Only the 0.25 to 40 Hz range gives RALBEREN_FORMAT_FILTERED. Every other range,
            // recognised or not, is written as RALBEREN_FORMAT.
            if (filterSetting == MONITOR_FILTER_SETTING.MONITOR_FILTER_005_40)
            {
                _tlmFileHeader.nFormat = (UInt32)TWELVE_LEAD_FORMAT.RALBEREN_FORMAT_FILTERED;
            }
            else
            {
                _tlmFileHeader.nFormat = (UInt32)TWELVE_LEAD_FORMAT.RALBEREN_FORMAT;
            }

            _tlmFileHeader.nSourceDevice = (UInt32)SOURCE_DEVICE.SOURCE_DEVICE_RALBEREN_X;
        }

        /// <summary>
        /// Fills the FSK block from one twelve-lead record and its trend. For most measurements the
        /// value is copied either way, and only its status byte in m_bFieldRecieved switches
        /// between FIELD_RECEIVED and FIELD_EMPTY. The status byte, not the value, records whether
        /// the reading was valid.
        /// </summary>
        private void PopulateFSKData(IVitalTwl twl, ITrend trend)
        {
            /* is required fields first */
            _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_BANDWIDTH_SCALE] = (byte)FSK_FIELD_RESULT.FIELD_RECEIVED;
            _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_ECG_STATEMENT] = (byte)FSK_FIELD_RESULT.FIELD_RECEIVED;
            // This flag is overwritten further down by the Analyses check, so that later
            // assignment decides its final value.
            _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_INTERPRETATION] = (byte)FSK_FIELD_RESULT.FIELD_RECEIVED;
            _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_ID] = (byte)FSK_FIELD_RESULT.FIELD_RECEIVED;
            // PatientId is stored in m_szRecordingID, a 64-character field.
            _tlmFileFskData.m_szRecordingID = twl.PatientInfo.PatientId;
            _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_AGE] = (byte)FSK_FIELD_RESULT.FIELD_RECEIVED;
            _tlmFileFskData.m_nAge = (ushort)twl.PatientInfo.Age;
            _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_SEX] = (byte)FSK_FIELD_RESULT.FIELD_RECEIVED;
            // Any gender other than these two leaves m_nSex at 0, which is the RALBEREN_SEX_MALE
            // value, while the field is still flagged received.
            switch (twl.PatientInfo.Gender)
            {
                case TwelveLeadGender.Female:
                    _tlmFileFskData.m_nSex = (byte)RALBEREN_SEX.RALBEREN_SEX_FEMALE;
                    break;

                case TwelveLeadGender.Male:
                    _tlmFileFskData.m_nSex = (byte)RALBEREN_SEX.RALBEREN_SEX_MALE;
                    break;
            }
            if (twl.PatientData.HeartRateStatus == HeartRateStatus.Valid)
            {
                _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_HEART_RATE] = (byte)FSK_FIELD_RESULT.FIELD_RECEIVED;
            }
            else
            {
                _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_HEART_RATE] = (byte)FSK_FIELD_RESULT.FIELD_EMPTY;
            }
            // The vent rate is stored even when HeartRateStatus is not Valid; only the status byte
            // marks it as empty.
            _tlmFileFskData.m_nHeartRate = (ushort)twl.PatientData.VentRate;

            DateTime parsedDate = new DateTime();
            // TryParse uses the current culture. If parsing fails, m_szDateTimeRalberen stays "" and
            // the field is flagged empty.
            bool weGood = DateTime.TryParse(twl.PatientInfo.RecordDate, out parsedDate);
            if (weGood)
            {
                _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_DATE_TIME] = (byte)FSK_FIELD_RESULT.FIELD_RECEIVED;
                // The text is 24-hour time, two-digit day, abbreviated month name and two-digit
                // year, upper-cased. The month name comes from the current culture.
                _tlmFileFskData.m_szDateTimeRalberen = parsedDate.ToString("HH:mm:ss dd MMM yy").ToUpper();
            }
            else
            {
                _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_DATE_TIME] = (byte)FSK_FIELD_RESULT.FIELD_EMPTY;
            }

            // PR and QRS must both be non-negative for the pair to count as received; both values
            // are cast and stored either way.
            if(twl.PatientData.PrInterval >= 0 && twl.PatientData.QrsDuration >= 0)
            {
                _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_PR_QRS] = (byte)FSK_FIELD_RESULT.FIELD_RECEIVED;
            }
            else
            {
                _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_PR_QRS] = (byte)FSK_FIELD_RESULT.FIELD_EMPTY;
            }
            _tlmFileFskData.m_nPR = (ushort)twl.PatientData.PrInterval;
            _tlmFileFskData.m_nQRS = (ushort)twl.PatientData.QrsDuration;

            if(twl.PatientData.QtDuration >= 0 && twl.PatientData.QtcDuration >= 0)
            {
                _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_QT_QTC] = (byte)FSK_FIELD_RESULT.FIELD_RECEIVED;
            }
            else
            {
                _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_QT_QTC] = (byte)FSK_FIELD_RESULT.FIELD_EMPTY;
            }
            _tlmFileFskData.m_nQT = (ushort)twl.PatientData.QtDuration;
            _tlmFileFskData.m_nQTC = (ushort)twl.PatientData.QtcDuration;

            // A P or R axis equal to long.MinValue marks that axis as missing. The T axis is not
            // part of the test but is copied like the others.
            if(twl.PatientData.PAxis != long.MinValue && twl.PatientData.RAxis != long.MinValue)
            {
                _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_P_QRS_T] = (byte)FSK_FIELD_RESULT.FIELD_RECEIVED;
            }
            else
            {
                _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_P_QRS_T] = (byte)FSK_FIELD_RESULT.FIELD_EMPTY;
            }
            _tlmFileFskData.m_nPAxis = (short)twl.PatientData.PAxis;
            _tlmFileFskData.m_nQRSAxis = (short)twl.PatientData.RAxis;
            _tlmFileFskData.m_nTAxis = (short)twl.PatientData.TAxis;

            // Analyses is a single string, and any non-empty text marks INTERPRETATION received.
            // INTERPRETATION_NUM is marked received either way, and its count stays 0 when there
            // is no text.
            if(twl.PatientData.Analyses.Length != 0)
            {
                _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_INTERPRETATION] = (byte)FSK_FIELD_RESULT.FIELD_RECEIVED;
            }
            else
            {
                _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_INTERPRETATION] = (byte)FSK_FIELD_RESULT.FIELD_EMPTY;
            }
            _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_INTERPRETATION_NUM] = (byte)FSK_FIELD_RESULT.FIELD_RECEIVED;

			if (twl.PatientData.Analyses.Length != 0)
			{
				// Lines are split on CRLF only and empty entries are dropped, so "A\r\n\r\nB"
				// gives two interpretations, while text separated only by LF stays one line. Once
				// 16 lines are stored, the remaining lines are skipped.
				var splitAnalyses = twl.PatientData.Analyses.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
				var analyses = new List<string>(splitAnalyses);

				foreach (string analysis in analyses)
				{
					if (_tlmFileFskData.m_nECGInterpretationCount < TWLD_MAX_INTERPRETATIONS)
					{
						// The post-increment uses the count as the slot index and then advances
						// it; after three lines, slots 0 to 2 are filled and the count is 3.
						_tlmFileFskData.m_szECGInterpretations[_tlmFileFskData.m_nECGInterpretationCount++].Text = analysis;
					}
				}
			}
			_tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_DEVICE_SERIAL] = (byte)FSK_FIELD_RESULT.FIELD_RECEIVED;
            // The source device ID goes into the device serial number field, a 100-character
            // field.
            _tlmFileFskData.m_szDeviceSerialNumber = twl.PatientInfo.DeviceId;
            _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_NAME] = (byte)FSK_FIELD_RESULT.FIELD_RECEIVED;
            _tlmFileFskData.m_szPatientName = twl.PatientInfo.Name;
            // Marked received for every filter range, including ranges that match neither pair
            // below.
            _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_FILTER] = (byte)FSK_FIELD_RESULT.FIELD_RECEIVED;

            // A range that matches neither pair leaves m_nFilterSetting at the 0 set by
            // ClearFields, which is the same value as RALBEREN_FILTER_150_HZ.
            if(twl.PatientInfo.ResponseFilterRangeLowHz == RALBEREN_RESPONSE_FILTER_FILTERED_LOW &&
               twl.PatientInfo.ResponseFilterRangeHighHz == RALBEREN_RESPONSE_FILTER_FILTERED_HIGH)
            {
                _tlmFileFskData.m_nFilterSetting = (int)RALBEREN_FILTER.RALBEREN_FILTER_40_HZ;
            }
            else if(twl.PatientInfo.ResponseFilterRangeLowHz == RALBEREN_RESPONSE_FILTER_LOW &&
                    twl.PatientInfo.ResponseFilterRangeHighHz == RALBEREN_RESPONSE_FILTER_HIGH)
            {
                _tlmFileFskData.m_nFilterSetting = (int)RALBEREN_FILTER.RALBEREN_FILTER_150_HZ;
            }
            // The P-duration status is set to FIELD_EMPTY in all cases, while the value itself is
            // still copied.
            _tlmFileFskData.m_bFieldRecieved[(Int32)FSK_FIELD_IDS.TWLD_FSKID_P_DURATION] = (byte)FSK_FIELD_RESULT.FIELD_EMPTY;
            _tlmFileFskData.m_nPDuration = (ushort)twl.PatientData.PDuration;

            // Only the Valid status counts as a usable reading here; every other status
            // writes "N/A". Only the first five of the 15 vital slots are filled, and
            // m_nVitalsCount and the vital flags keep their cleared values.
            if(trend.NibpDiastolicStatus == TrendValueStatus.Valid &&
               trend.NibpSystolicStatus == TrendValueStatus.Valid)
            {
                // Both NIBP readings must be Valid to produce the combined text; for example,
                // systolic 120 and diastolic 80 give "NIBP: 120 / 80 mmHg".
                _tlmFileFskData.m_szVitals[0].Vital = string.Format("NIBP: {0} / {1} mmHg", trend.NibpSystolic, trend.NibpDiastolic);
            }
            else
            {
                _tlmFileFskData.m_szVitals[0].Vital = "NIBP: N/A";
            }

            if (trend.NibpMeanStatus == TrendValueStatus.Valid)
            {
                _tlmFileFskData.m_szVitals[1].Vital = string.Format("NIBP Mean: {0} mmHg", trend.NibpMean);
            }
            else
            {
                _tlmFileFskData.m_szVitals[1].Vital = "NIBP Mean: N/A";
            }

            if(trend.Etco2Status == TrendValueStatus.Valid)
            {
                // A Valid EtCO2 reading in a unit other than these three leaves slot 2 null, as it
                // came from the fresh array allocation in Convert.
                if(trend.Etco2Units == Co2Units.Kpa)
                    _tlmFileFskData.m_szVitals[2].Vital = string.Format("EtCO2: {0} Kpa", trend.Etco2);
                else if(trend.Etco2Units == Co2Units.Mmhg)
                    _tlmFileFskData.m_szVitals[2].Vital = string.Format("EtCO2: {0} mmHg", trend.Etco2);
                else if(trend.Etco2Units == Co2Units.Percent)
                    _tlmFileFskData.m_szVitals[2].Vital = string.Format("EtCO2: {0} %", trend.Etco2);
            }
            else
            {
                _tlmFileFskData.m_szVitals[2].Vital = "EtCO2: N/A";
            }

            if(trend.Spo2Status == TrendValueStatus.Valid)
            {
                _tlmFileFskData.m_szVitals[3].Vital = string.Format("SpO2: {0} %", trend.Spo2);
            }
            else
            {
                _tlmFileFskData.m_szVitals[3].Vital = "SpO2: N/A";
            }

            if(trend.RespirationRateStatus == TrendValueStatus.Valid)
            {
                _tlmFileFskData.m_szVitals[4].Vital = string.Format("RR/BR: {0} bpm", trend.RespirationRate);
            }
            else
            {
                _tlmFileFskData.m_szVitals[4].Vital = "RR/BR: N/A";
            }
        }

        private void PopulateWaveData(MONITOR_LEAD monitorLead, IVitalTwl twl)
        {
            int sample;
            int waveIndex;
            int index = 0;
            // Each sample set carries one sample per lead, so a lead's waveform is read by walking
            // all sets and taking the same lead from each.
            IVitalTwlEcgDataSampleSet[] ecgData = twl.Ecg.SampleSets;
            TwelveLeadType? ralberenLead;

            for(int tmpIndex = 0; tmpIndex < TOTAL_SAMPLES_PER_LEAD_WITH_CAL_PULSE; tmpIndex++)
            {
                _tlmFileLeadData.m_p12LeadBuffer[tmpIndex] = 255;
            }

            if (monitorLead == MONITOR_LEAD.MONITOR_LEAD_I ||
                monitorLead == MONITOR_LEAD.MONITOR_LEAD_II ||
                monitorLead == MONITOR_LEAD.MONITOR_LEAD_III)
            {
                // ok... so we need to add a calibration pulse to the begin for the filtered and streaming ecg
                // from 0 - 20 do == 0 = 0
                // from 20 - 80 do == 1000 = 1 mv
                // from 80 - 100 do = 0 = 0                                 
                sample = 0;
                // Uses the same level mapping as the ECG samples, 2048 × (1 − value / 3000): 0
                // gives 2048 and 1000 gives 1365. The pulse is therefore 2048 for slots 0 to 19,
                // 1365 for slots 20 to 79 and 2048 again for slots 80 to 99.
                sample = (int)(2048 * (1.0f - (((float)sample / 3000))));
                for (waveIndex = 0; waveIndex < 20; waveIndex++)
                {
                    _tlmFileLeadData.m_p12LeadBuffer[waveIndex] = (ushort)sample;
                }
                index = waveIndex;

                sample = 1000;
                sample = (int)(2048 * (1.0f - (((float)sample / 3000))));
                for (waveIndex = index; waveIndex < 80; waveIndex++)
                {
                    _tlmFileLeadData.m_p12LeadBuffer[waveIndex] = (ushort)sample;
                }
                index = waveIndex;

                sample = 0;
                sample = (int)(2048 * (1.0f - (((float)sample / 3000))));
                for (waveIndex = index; waveIndex < CAL_PULSE_SAMPLES; waveIndex++)
                {
                    _tlmFileLeadData.m_p12LeadBuffer[waveIndex] = (ushort)sample;
                }
                // index carries on from where each segment stopped, so the three segments are
                // contiguous and index ends at 100, where the ECG samples begin.
                index = waveIndex;
            }

			// A lead with no mapping gets null, and its block keeps only the 255 fill and any
			// calibration pulse.
			ralberenLead = this.GetRalberenTwelveLeadIndex(monitorLead);

			if (ralberenLead.HasValue)
			{
				var twelveLead = ralberenLead.Value;
				int sampleIndex = 0;

				foreach (var twelveLeadSample in ecgData)
				{
					// Sample sets after the 1250th are skipped, which keeps the highest write at
					// index 1349 for leads with a pulse and 1249 for the others; sampleIndex still
					// advances for every set.
					if (sampleIndex < TOTAL_SAMPLES_PER_LEAD)
					{
						sample = twelveLeadSample.Leads[(int)twelveLead].EcgSample;
						// Sign-extends the low 8 bits of EcgSample. When bit 7 is set, the mask,
						// cast to int in the default unchecked context as -256, fills the upper 24
						// bits with ones, so 0x80 becomes -128 and 0xFF becomes -1. Otherwise the
						// value is masked to the range 0 to 127.
						UInt32 signMask = System.Convert.ToUInt32(0xffffff00);
						if ((sample & 0x80) != 0)
						{
							sample |= (System.Int32)signMask;
						}
						else
						{
							sample &= 0x000000ff;
						}

						// Scales by 12.5 in integer arithmetic and then maps the result. For -128:
						// -128 × 12500 / 1000 = -1600, and 2048 × (1 + 1600 / 3000) gives 3140.
						// For 127 the division truncates 1587.5 to 1587, giving 964, and 0 gives
						// 2048. Larger inputs therefore produce smaller stored values.
						sample *= 12500;
						sample /= 1000;
						sample = (int)(2048 * (1.0f - (((float)sample / 3000))));

						// The offset index puts pulse-bearing leads after slot 99; the other leads
						// start at slot 0.
						_tlmFileLeadData.m_p12LeadBuffer[(sampleIndex + index)] = (ushort)sample;
					}
					sampleIndex++;
				}
			}
		}

        /// <summary>
        /// Maps each MONITOR_LEAD to the parser's TwelveLeadType by name, so the order of
        /// TwelveLeadType values has no effect on which samples land in which block. Any other
        /// value, including MONITOR_LEAD_COUNT, returns null.
        /// </summary>
        private TwelveLeadType? GetRalberenTwelveLeadIndex(MONITOR_LEAD monitorLead)
        {
            switch(monitorLead)
            {
                case MONITOR_LEAD.MONITOR_LEAD_I:
                    return TwelveLeadType.I;

                case MONITOR_LEAD.MONITOR_LEAD_II:
                    return TwelveLeadType.II;

                case MONITOR_LEAD.MONITOR_LEAD_III:
                    return TwelveLeadType.III;

                case MONITOR_LEAD.MONITOR_LEAD_AVL:
                    return TwelveLeadType.AVL;

                case MONITOR_LEAD.MONITOR_LEAD_AVR:
                    return TwelveLeadType.AVR;

                case MONITOR_LEAD.MONITOR_LEAD_AVF:
                    return TwelveLeadType.AVF;

                case MONITOR_LEAD.MONITOR_LEAD_V1:
                    return TwelveLeadType.V1;

                case MONITOR_LEAD.MONITOR_LEAD_V2:
                    return TwelveLeadType.V2;

                case MONITOR_LEAD.MONITOR_LEAD_V3:
                    return TwelveLeadType.V3;

                case MONITOR_LEAD.MONITOR_LEAD_V4:
                    return TwelveLeadType.V4;

                case MONITOR_LEAD.MONITOR_LEAD_V5:
                    return TwelveLeadType.V5;

                case MONITOR_LEAD.MONITOR_LEAD_V6:
                    return TwelveLeadType.V6;
            }

            return null;
        }

        /// <summary>
        /// Computes the file checksum and writes the header again with it. The stored value is the
        /// two's complement of the 32-bit sum of all words taken while dwChecksum was 0, so adding
        /// every word of the finished file wraps to 0. For example, a sum of 0x00000010 stores
        /// 0xFFFFFFF0.
        /// </summary>
        private void CreateCheckSum(BinaryWriter _writer)
        {
            // Reads the whole stream from offset 0 into memory; the writer's Seek moves the
            // position of the underlying stream that Read then uses.
            byte[] _bytes = new byte[_writer.BaseStream.Length];
            _writer.Seek(0, System.IO.SeekOrigin.Begin);
            _writer.BaseStream.Read(_bytes, 0, (int)_writer.BaseStream.Length);

            UInt32 checkSum = 0;
            int index = 0;
            byte[] intBytes = new byte[4];
            // Bytes are grouped into 32-bit words in file order, and each word is converted with
            // BitConverter in the platform's byte order. Clearing intBytes after each word
            // zero-pads a trailing group of 1 to 3 bytes. UInt32 addition wraps past 2^32 − 1 in
            // the default unchecked context.
            foreach(byte b in _bytes)
            {
                intBytes[index++] = b;
                if(index >= 4)
                {
                    checkSum += BitConverter.ToUInt32(intBytes, 0);
                    index = 0;
                    Array.Clear(intBytes, 0, intBytes.Length);
                }
            }
            if(index > 0)
            {
                checkSum += BitConverter.ToUInt32(intBytes, 0);
            }
            // (~sum) + 1 is the two's complement of sum; a sum of 0 yields 0 because the +1 wraps
            // around.
            _tlmFileHeader.dwChecksum = (~checkSum) + 1;

            // Seeks back to offset 0 and writes the header again, now carrying dwChecksum, over
            // the bytes the first copy occupied; the rest of the file is left as it was.
            _writer.BaseStream.Seek(0, SeekOrigin.Begin);

            byte[] Bytes = new byte[Marshal.SizeOf(typeof(RALBEREN_TLM_FILE_HEADER))];
            GCHandle Handle = GCHandle.Alloc(Bytes, GCHandleType.Pinned);

            Marshal.StructureToPtr(_tlmFileHeader, Handle.AddrOfPinnedObject(), false);
            _writer.Write(Bytes);

            Handle.Free();
        }

        #endregion Private Methods        

	}
}
