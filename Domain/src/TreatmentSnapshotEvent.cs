using System;

namespace Domain {
    /// <summary>
    /// Domain Record: TreatmentSnapshotEvent
    /// </summary>
    public class TreatmentSnapshotEvent : DomainEventRecord {
        /// <summary>
        /// The current Record Version
        /// </summary>
        public const ushort CurrentRecordVersion = 1;

        /// <summary>
        /// Gets or sets the DeviceEventCode
        /// </summary>
        [OptionalMember]
        public UInt32 DeviceEventCode { get; set; }

        /// <summary>
        /// Gets or sets the AccessLevel
        /// </summary>
        public UInt16 AccessLevel { get; set; }

        /// <summary>
        /// Gets or sets the TreatmentSummary
        /// </summary>
        [OptionalMember]
        public UInt16 TreatmentSummary { get; set; }

        /// <summary>
        /// Gets or sets the first payload value
        /// </summary>
        [RequiredMember]
        public UInt32 Payload1 { get; set; }

        /// <summary>
        /// Gets or sets the second payload value
        /// </summary>
        [RequiredMember]
        public UInt32 Payload2 { get; set; }

        /// <summary>
        /// Gets or sets the third payload value
        /// </summary>
        [RequiredMember]
        public UInt32 Payload3 { get; set; }

        /// <summary>
        /// Gets or sets the fourth payload value
        /// </summary>
        [RequiredMember]
        public UInt32 Payload4 { get; set; }

        /// <summary>
        /// Gets or sets the TreatmentLabel
        /// </summary>
        [RequiredMember]
        public string TreatmentLabel { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TreatmentSnapshotEvent"/> class.
        /// Default constructor
        /// </summary>
        public TreatmentSnapshotEvent() {
        }

        /// <summary>
        /// Gets Display name for this record
        /// </summary>
        public override string DisplayName {
            // Uses Name directly rather than the event type's display name, unlike
            // AnnotationAlarm.
            get { return this.Name; }
        }

        /// <summary>
        /// Gets whether this event is at all in the Treatment Summary
        /// </summary>
        public override bool InTreatementSummary {
            // Always true, whatever the TreatmentSummary field holds.
            get { return true; }
        }
    }
}
