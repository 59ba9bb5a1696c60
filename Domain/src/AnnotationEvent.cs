/*
 * Annotation event record with optional device code, treatment-summary flag and four raw payload
 * words. It overrides two members of DomainEventRecord: whether the event belongs in the treatment
 * summary, and what name it shows.
 */
using System;

namespace Domain
{
    public class AnnotationEvent : DomainEventRecord
    {
        public const UInt16 CurrentRecordVersion = 1;

        [OptionalMember]
        public UInt32 DeviceEventCode { get; set; }

        public UInt16 AccessLevel { get; set; }

        [OptionalMember]
        public UInt16 TreatmentSummary { get; set; }

        [OptionalMember]
        public UInt32 Payload1 { get; set; }

        [OptionalMember]
        public UInt32 Payload2 { get; set; }

        [OptionalMember]
        public UInt32 Payload3 { get; set; }

        [OptionalMember]
        public UInt32 Payload4 { get; set; }

        public AnnotationEvent()
            : base()
        {
        }

        public override bool InTreatementSummary
        {
            // Only the value 1 counts as in the summary; 0, 2 or any other value gives false.
            get { return TreatmentSummary == 1; }
        }

        public override String DisplayName
        {
            get
            {
                String name = EventName;
                // The global TdrProperties switch decides the name: when set, the base DisplayName
                // is used, otherwise the bare EventName.
                if (TdrProperties.UseAnnotationEventPrefix)
                {
                    name = base.DisplayName;
                }
                return name;
            }
        }
    }
}
