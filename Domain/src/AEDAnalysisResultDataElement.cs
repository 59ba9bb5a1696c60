/*
 * Holds the fields of one AED analysis result as a DomainBase element. The element belongs to the
 * DomainDataRecord passed to its constructor. Every property except Padding carries
 * RequiredMember, and CurrentRecordVersion is 1.
 */
using System;

namespace Domain
{
    public class AEDAnalysisResultDataElement : DomainBase
    {
        public const UInt16 CurrentRecordVersion = 1;

        /// <summary>
        /// Only stores the owning record; every numeric property starts at zero until a reader or
        /// caller assigns it.
        /// </summary>
        public AEDAnalysisResultDataElement(DomainDataRecord container)
        {
            this.Container = container;
        }

        [RequiredMember]
        public UInt32 ReportId { get; set; }

        [RequiredMember]
        public UInt64 StartTime { get; set; }

        [RequiredMember]
        public UInt64 EndTime { get; set; }

        [RequiredMember]
        public Int16 SegNum { get; set; }

        [RequiredMember]
        public Int16 IntervalCode { get; set; }

        [RequiredMember]
        public Int16 NoisyEcgCnt { get; set; }

        [RequiredMember]
        public Int16 EcgPegCnt { get; set; }

        [RequiredMember]
        public Int16 ShockResult { get; set; }

        [RequiredMember]
        public Int16 ReadyFlag { get; set; }

        [RequiredMember]
        public Int16 SamCnt { get; set; }

        [RequiredMember]
        public Int16 SceThreshold { get; set; }

        [RequiredMember]
        public Int16 SpiVal { get; set; }

        [RequiredMember]
        public Int16 SceShockAnalysis { get; set; }

        [RequiredMember]
        public Int16 SceDecisionFlag { get; set; }

        /// <summary>
        /// Padding is the only property without RequiredMember.
        /// </summary>
        public Int16 Padding { get; set; }
    }
}
