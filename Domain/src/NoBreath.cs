/*
 * No-breath event record for three moments: the last breath, the alarm and the resumed breath.
 * Each moment has a timestamp in seconds since 1970 plus heart-rate and SpO2 values with range
 * codes. DateTime wrappers convert the raw seconds both ways, and ElapsedTime subtracts two of
 * them. The range enums are raw casts, and the treatment-summary flag uses the same rule as
 * AnnotationEvent.
 */
using System;

namespace Domain
{
    public class NoBreath : DomainEventRecord
    {
        public const UInt16 CurrentRecordVersion = 1;

        [OptionalMember]
        public UInt32 DeviceEventCode { get; set; }

        public UInt16 AccessLevel { get; set; }

        [OptionalMember]
        public UInt16 TreatmentSummary { get; set; }

        [RequiredMember]
        public UInt32 LastBreathTime { get; set; }

        [RequiredMember]
        public UInt32 LastBreathTimeValid { get; set; }

        [RequiredMember]
        public Int16 LastBreathHrValue { get; set; }

        [RequiredMember]
        public Int16 LastBreathHrRange { get; set; }

        [RequiredMember]
        public Int16 LastBreathSpo2Value { get; set; }

        [RequiredMember]
        public Int16 LastBreathSpo2Range { get; set; }

        [RequiredMember]
        public UInt32 AlarmBreathTime { get; set; }

        [RequiredMember]
        public Int16 AlarmBreathHrValue { get; set; }

        [RequiredMember]
        public Int16 AlarmBreathHrRange { get; set; }

        [RequiredMember]
        public Int16 AlarmBreathSpo2Value { get; set; }

        [RequiredMember]
        public Int16 AlarmBreathSpo2Range { get; set; }

        [RequiredMember]
        public uint ResumeBreathTime { get; set; }

        [RequiredMember]
        public Int16 ResumeBreathHrValue { get; set; }

        [RequiredMember]
        public Int16 ResumeBreathHrRange { get; set; }

        [RequiredMember]
        public Int16 ResumeBreathSpo2Value { get; set; }

        [RequiredMember]
        public Int16 ResumeBreathSpo2Range { get; set; }

        public NoBreath() : base()
        {
        }

        // Passed as Unix time stamp (seconds since Jan 1 1970).
        public DateTime LastBreathDateTime
        {
            get
            {
                // The epoch is built with DateTimeKind.Unspecified and no time-zone conversion is
                // applied; 86400 gives 2 Jan 1970 00:00.
                DateTime t = new DateTime(1970, 1, 1, 0, 0, 0);
                t = t.AddSeconds(this.LastBreathTime);
                return t;
            }
            set
            {
                TimeSpan t = value - new DateTime(1970, 1, 1, 0, 0, 0);
                // The cast truncates fractional seconds, so a value 1.9 s past the epoch stores 1.
                LastBreathTime = (UInt32)t.TotalSeconds;
            }
        }

        // Passed as Unix time stamp (seconds since Jan 1 1970).
        public DateTime AlarmBreathDateTime
        {
            get
            {
                // Same conversion as LastBreathDateTime, applied to AlarmBreathTime.
                DateTime t = new DateTime(1970, 1, 1, 0, 0, 0);
                t = t.AddSeconds(this.AlarmBreathTime);
                return t;
            }
            set
            {
                TimeSpan t = value - new DateTime(1970, 1, 1, 0, 0, 0);
                // Fractional seconds are dropped by the UInt32 cast.
                AlarmBreathTime = (UInt32)t.TotalSeconds;
            }
        }

        // Passed as Unix time stamp (seconds since Jan 1 1970).
        public DateTime ResumeBreathDateTime
        {
            get
            {
                // Same conversion, applied to ResumeBreathTime, which is declared as uint, the
                // same type as UInt32.
                DateTime t = new DateTime(1970, 1, 1, 0, 0, 0);
                t = t.AddSeconds(this.ResumeBreathTime);
                return t;
            }
            set
            {
                TimeSpan t = value - new DateTime(1970, 1, 1, 0, 0, 0);
                ResumeBreathTime = (UInt32)t.TotalSeconds;
            }

        }
       /// <returns>
        /// Timespan elapsed between the last breath time stamp and the 
        /// resume breath time stamp.
        /// </returns>
        public TimeSpan ElapsedTime
        {
            get
            {
                // Example: last breath at 1000 and resume at 1090 give 90 seconds; a resume time
                // earlier than the last breath gives a negative TimeSpan.
                return ResumeBreathDateTime - LastBreathDateTime;
            }
        }

        public Boolean IsLastBreathTimeValid 
        {
            get
            {
                // Only 1 marks the time valid; any other stored value reads as invalid.
                return LastBreathTimeValid == 1;
            }
        }


        public NumericRangeEnum LastBreathHrRangeEnum
        {
            get
            {
                // A plain cast, so a code with no NumericRangeEnum member passes through as an
                // unnamed enum value; the five range properties below behave the same way.
                return (NumericRangeEnum)LastBreathHrRange;
            }
        }

        public NumericRangeEnum LastBreathSpo2RangeEnum
        {
            get
            {
                return (NumericRangeEnum)LastBreathSpo2Range;
            }
        }


        public NumericRangeEnum AlarmBreathHrRangeEnum
        {
            get
            {
                return (NumericRangeEnum)AlarmBreathHrRange;
            }
        }

        public NumericRangeEnum AlarmBreathSpo2RangeEnum
        {
            get
            {
                return (NumericRangeEnum)AlarmBreathSpo2Range;
            }
        }


        public NumericRangeEnum ResumeBreathHrRangeEnum
        {
            get
            {
                return (NumericRangeEnum)ResumeBreathHrRange;
            }
        }

        public NumericRangeEnum ResumeBreathSpo2RangeEnum
        {
            get
            {
                return (NumericRangeEnum)ResumeBreathSpo2Range;
            }
        }

        public override bool InTreatementSummary
        {
            // Only a stored 1 places the event in the treatment summary.
            get { return TreatmentSummary == 1;  }
        }
    } 
}
