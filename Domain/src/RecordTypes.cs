// file Domain.RecordTypes.cs
using System;

namespace Domain
{
    /// <summary>
    /// Table linking record ids to their names, plus a check for which ids are trace records.
    /// </summary>
    public class RecordTypes
    {
        /// <summary>
        /// Entries are ordered alphabetically after Unspecified, with ContinuousWaveform and AED
        /// added at the end. They are not in id order, so a position in the array is not an id and
        /// the array must be searched. Ids 28 to 32 have no entry, so a search for them finds
        /// nothing.
        /// </summary>
        public static RecordType[] List = new RecordType[] {
            new RecordType( RecordId.Unspecified,               "Unspecified" ),
            new RecordType( RecordId.AlarmLimits,               "AlarmLimits" ),
            new RecordType( RecordId.AnnotationAlarm,           "AnnotationAlarm" ),
            new RecordType( RecordId.AnnotationEvent,           "AnnotationEvent" ),
            new RecordType( RecordId.CaseListIndex,             "CaseListIndex" ),
            new RecordType( RecordId.CaseSummary,               "CaseSummary" ),
            new RecordType( RecordId.DataChannelConfiguration,  "DataChannelConfiguration" ),
            new RecordType( RecordId.DefibEvent,                "DefibEvent" ),
            new RecordType( RecordId.DefibFireEvent,            "DefibFireEvent" ),
            new RecordType( RecordId.DeviceConfiguration,       "DeviceConfiguration" ),
            new RecordType( RecordId.Ecg12Lead,                 "Ecg12Lead" ),
            new RecordType( RecordId.Ecg12LeadDisclosure,       "Ecg12LeadDisclosure" ),
            new RecordType( RecordId.LogFull,                   "LogFull" ),
            new RecordType( RecordId.NewCase,                   "NewCase" ),
            new RecordType( RecordId.NoBreath,                  "NoBreath" ),
            new RecordType( RecordId.PacerEvent,                "PacerEvent" ),
            new RecordType( RecordId.PatientData,               "PatientData" ),
            new RecordType( RecordId.PrinterTrace,              "PrinterTrace" ),
            new RecordType( RecordId.SelfTestFailure,           "SelfTestFailure" ),
            new RecordType( RecordId.SnapshotReport,            "SnapshotReport" ),
            new RecordType( RecordId.SystemCounters,            "SystemCounters" ),
            new RecordType( RecordId.SystemLog,                 "SystemLog" ),
            new RecordType( RecordId.TraceConfiguration,        "TraceConfiguration" ),
            new RecordType( RecordId.TreatmentSnapshotEvent,    "TreatmentSnapshotEvent" ),
            new RecordType( RecordId.TrendEvent,                "TrendEvent" ),
            new RecordType( RecordId.WaveFormData,              "WaveFormData" ),
            new RecordType( RecordId.ContinuousWaveform,        "ContinuousWaveform" ),
            new RecordType( RecordId.AED,                       "AED" ),
        };

        /// <summary>
        /// True only for DefibEvent (10) and PrinterTrace (24). For example, 12 (TrendEvent)
        /// returns false.
        /// </summary>
        public static Boolean IsTraceRecord(Byte recordId)
        {
            return recordId == RecordId.DefibEvent || recordId == RecordId.PrinterTrace;
        }

    }
}
