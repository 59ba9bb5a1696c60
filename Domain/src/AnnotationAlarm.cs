using System;

namespace Domain {
    /// <summary>
    /// Domain Record: AnnotationAlarm
    /// </summary>
    public class AnnotationAlarm : DomainEventRecord {
        /// <summary>
        /// The current Record Version
        /// </summary>
        public const ushort CurrentRecordVersion = 2;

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
        /// Gets or sets the Value
        /// </summary>
        [RequiredMember]
        public Int16 Value { get; set; }

        /// <summary>
        /// Gets or sets the UpperAlarmLimit
        /// </summary>
        [RequiredMember]
        public Int16 UpperAlarmLimit { get; set; }

        /// <summary>
        /// Gets or sets the LowerAlarmLimit
        /// </summary>
        [RequiredMember]
        public Int16 LowerAlarmLimit { get; set; }

        /// <summary>
        /// Interal property for ScaleFactor default value
        /// </summary>
        public UInt16 mScaleFactor;

        /// <summary>
        /// Internal value used for backwards-compatible defaulting of ScaleFactor
        /// </summary>
        public bool mScaleFactorDefaulted = false;

        /// <summary>
        /// Gets or sets the ScaleFactor
        /// </summary>
        [RequiredMember]
        public UInt16 ScaleFactor {
            get { return mScaleFactor; }
            // Zero is stored as a default, not kept: 1 in general, or 10 when the event type's
            // category is "Temperature". The flag records that a default was used.
            set {
                mScaleFactor = value;
                mScaleFactorDefaulted = false;
                if (value == 0) {
                    // Backwards-compatibility for defaulting of ScaleFactor
                    mScaleFactor = 1;
                    // The lookup uses XidCode, so XidCode must already be set before ScaleFactor
                    // is assigned, or the category will be that of the wrong code.
                    switch (TdrProperties.GetEventType(this.XidCode).Category) {
                        case "Temperature":
                            mScaleFactor = 10;
                            break;
                    }
                    // Setting any nonzero value clears the flag again, so it reflects only the
                    // most recent assignment.
                    mScaleFactorDefaulted = true;
                }
            }
        }

        /// <summary>
        /// Get indication whether ScaleFactor has been defaulted 
        /// </summary>
        public bool ScaleFactorDefaulted {
            get { return mScaleFactorDefaulted; }
        }

        /// <summary>
        /// Gets or sets the Units
        /// </summary>
        [RequiredMember]
        public UInt32 Units { get; set; }

        /// <summary>
        /// Gets or sets the SourceLabel
        /// </summary>
        [RequiredMember]
        public Int16 SourceLabel { get; set; }

        /// <summary>
        /// Gets or sets the Padding
        /// </summary>
        public UInt16 Padding { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationAlarm"/> class.
        /// Default constructor
        /// </summary>
        public AnnotationAlarm() {
        }

        /// <summary>
        /// Gets Display name for this record
        /// </summary>
        public override string DisplayName {
            get {
                return "Alarm: " + this.RecordEventType.DisplayName;
            }
        }

        /// <summary>
        /// Gets whether this event is at all in the Treatment Summary
        /// </summary>
        public override bool InTreatementSummary {
            // Only the value 1 counts as in the summary. Any other nonzero value does not.
            get { return this.TreatmentSummary == 1; }
        }
    }
}
