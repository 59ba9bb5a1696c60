// file RecordId.cs
using System;

namespace Domain
{
    /// <summary>
    /// Byte identifiers for record kinds, numbered 0 to 32 with no gaps. Several names match record
    /// classes elsewhere, e.g. AED, PacerEvent, TrendEvent and LogFull, and RecordTypes pairs many
    /// of these ids with display names.
    /// </summary>
    public class RecordId
    {
        /// <summary>
        /// Zero is reserved for a record whose kind is not given; RecordTypes lists it as
        /// "Unspecified".
        /// </summary>
        public const Byte Unspecified = 0;
        public const Byte DeviceConfiguration =  1;
        public const Byte DataChannelConfiguration =  2;
        public const Byte TraceConfiguration =  3;
        public const Byte NewCase =  4;
        public const Byte PatientData =  5;
        public const Byte Ecg12Lead =  6;
        public const Byte WaveFormData =  7;
        public const Byte AnnotationEvent =  8;
        public const Byte PacerEvent =  9;
        public const Byte DefibEvent =  10;
        /// <summary>
        /// IsTraceRecord in RecordTypes treats this id (10) and PrinterTrace (24) as trace records.
        /// </summary>
        public const Byte DefibFireEvent =  11;
        public const Byte TrendEvent =  12;
        public const Byte SnapshotReport =  13;
        public const Byte SystemLog =  14;
        public const Byte CaseListIndex =  15;
        public const Byte AnnotationAlarm =  16;
        public const Byte CaseSummary =  17;
        public const Byte Ecg12LeadDisclosure =  18;
        public const Byte SelfTestFailure =  19;
        public const Byte AlarmLimits =  20;
        public const Byte SystemCounters =  21;
        public const Byte LogFull =  22;
        public const Byte NoBreath =  23;
        public const Byte PrinterTrace =  24;
        public const Byte TreatmentSnapshotEvent =  25;
        public const Byte ContinuousWaveform =  26;
        public const Byte AED =  27;
        /// <summary>
        /// Ids 28 to 32 have constants here but no entry in RecordTypes.List.
        /// </summary>
        public const Byte FRAM =  28;
        public const Byte AEDSingleAnalysis =  29;
        public const Byte AEDContinuousAnalysis =  30;
        public const Byte CprCompression =  31;
        public const Byte CprAccelerationWave =  32;
    }
}
