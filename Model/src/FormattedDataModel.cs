/*
 * Holds the shared state for one partial model class that implements IFormattedDataModel: names
 * for XML, JSON, TDR and CSV files, a file version, and keyed collections of cases, data records,
 * 12-lead reports, ECG records, waveforms and trends. Alongside these sit device configuration,
 * counters, tree selection and XML exception tracking, plus private events typed by two delegate
 * types.
 */
using System;
using System.Collections.Generic;

using DataTransfer;
using Domain;
using Presenter;

using Newtonsoft.Json;

namespace Model
{
    public partial class FormattedDataModel: IFormattedDataModel
    {
        public const string TransmissionDataSource = "Data Transmission";
        /// <summary>
        /// The value equals 1024 × 1024.
        /// </summary>
        public const int ServiceLogSize = 1048576;
        public const byte TdrIdentifyingByte = 192;
        private const string VerticalLine = "---------------------------------------------------------------------------------------";

        private string mXmlFileName;
        private string mJsonFileName;
        private string mTdrFileName;
        private string mCsvFileName;
        private int mFileMajorVersion;
        private int mFileMinorVersion;
        /// <summary>
        /// SortedDictionary enumerates in ascending key order, so cases come out ordered by their
        /// ushort id and data records by their uint number, whatever the insertion order.
        /// </summary>
        private SortedDictionary<ushort, CaseDto> mCaseList;
        private SortedDictionary<uint, DtoDataRecord> mDataRecordList;
        /// <summary>
        /// String keys here and in mEcgRecordList are ordered by the default string comparer, which
        /// is culture-sensitive, not ordinal.
        /// </summary>
        private SortedDictionary<string, Report12LeadDto> m12LeadReportList;
        private SortedDictionary<string, DtoDataRecord> mEcgRecordList;
        private SortedDictionary<uint, ContinuousWaveformDto> mCurrentContinuous;
        private SortedDictionary<uint, TrendEventDto> mCurrentTrends;
        private bool mFileIsDataRecords;
        private TreeSelectionDto mTreeSelectionDto;
        private uint mRecordNumber;
        private DeviceConfigurationDto mDeviceConfigurationDto;
        private TdpFileDescriptor mFileDescriptor;
        private SystemCountersDto mSystemCounters;
        private FRAMDto mFRAM;
        private ushort mAssignedCaseListId;
        private List<Exception> mXmlExceptionList;
        private int mXmlExceptionCount;

        /// <summary>
        /// Because these events are private, only this class can subscribe to or raise them.
        /// </summary>
        private event ObjectDelegate openXmlFileEvent;
        private event ObjectDelegate addXmlCasesEvent;
        private event ObjectDelegate openXmlDataRecordEvent;
        private event ObjectDelegate addXmlDataRecordsEvent;
        private event ObjectDelegate openXml12LeadReportEvent;
        private event EventDelegate open12LeadConnectionEvent;
        private event ObjectDelegate addXml12LeadReportEvent;
        private event ObjectDelegate openTdrFileEvent;
        private event ObjectDelegate openTdrDataRecordEvent;
        private event ObjectDelegate tdpComparisonEvent;
        private event ObjectDelegate startFileOpenEvent;
        private event ObjectDelegate startDataXmitEvent;
        private event ObjectDelegate saveAsBinaryEvent;
        private event ObjectDelegate saveXmlFileEvent;
        private event ObjectDelegate saveTdrFileEvent;
        private event ObjectDelegate saveCsvFileEvent;
        private event ObjectDelegate saveAedAdvisoryEvent;
        private event ObjectDelegate startFileSaveEvent;
        private event ObjectDelegate displayRawDataEvent;
        private event ObjectDelegate displayTreatmentSummaryEvent;
        private event ObjectDelegate refreshDisplayEvent;
        private event ObjectDelegate readRecordEvent;
        private event ObjectDelegate displayErrorEvent;
        private event ObjectDelegate quickSearchEvent;
        private event ObjectDelegate xslTransformEvent;
        private event ObjectDelegate caseSelectionChangeEvent;

        /// <summary>
        /// Parameterless construction passes true to the overload that takes a bool, so new
        /// FormattedDataModel() always gets that overload's true path.
        /// </summary>
        public FormattedDataModel() : this(true) { }
    }
}
