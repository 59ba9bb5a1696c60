/*
 * Record naming a twelve-lead capture by TwelveLeadId, which reports itself as belonging in the
 * treatment summary.
 */
using System;

namespace Domain
{
    public class Ecg12LeadDisclosure : DomainDataRecord
    {
        public const UInt16 CurrentRecordVersion = 3;
        [RequiredMember]
        public string TwelveLeadId { get; set; }
        public Ecg12LeadDisclosure()
        {
        }

        public override bool InTreatementSummary
        {
            get
            {
                return true;
            }
        }

    }
}
