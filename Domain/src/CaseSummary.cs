/*
 * Summarises one case: the counters, optional device identity strings, the patient data and two
 * timestamps stored as whole seconds since 1970-01-01. Four DateTime wrapper properties turn these
 * counts into local and UTC DateTime values and back. The constructor starts each summary as
 * closed, with the local treatment count at -1.
 */
using System;
using System.Xml.Serialization;

namespace Domain
{
    public class CaseSummary : DomainDataRecord
    {
        /// <summary>
        /// Version number of this summary layout.
        /// </summary>
        public const UInt16 CurrentRecordVersion = 4;

        /// <summary>
        /// Whole seconds counted from 1970-01-01 00:00. It is read and written through
        /// LocalCaseStartTime and UtcCaseStartTime.
        /// </summary>
        [RequiredMember]
        public UInt32 CaseStartTime { get; set; }
        [RequiredMember]
        public UInt16 ShockCounter { get; set; }
        [RequiredMember]
        public UInt16 NumberOfTrendEvents { get; set; }
        /// <summary>
        /// These four per-level event counts carry no RequiredMember or OptionalMember mark.
        /// </summary>
        public UInt16 EventCountAccessLevel1 { get; set; }
        public UInt16 EventCountAccessLevel2 { get; set; }
        public UInt16 EventCountAccessLevel3 { get; set; }
        public UInt16 EventCountAccessLevel4 { get; set; }
        [RequiredMember]
        public UInt16 TreatmentSummaryEventCount { get; set; }
        /// <summary>
        /// Signed, unlike the other counters, so that the -1 set by the constructor can stand apart
        /// from any real count.
        /// </summary>
        public int LocalTreatmentSummaryCnt { get; set; }
        [RequiredMember]
        public UInt16 TwelveLeadEventCount { get; set; }
        [OptionalMember]
        public UInt32 ElapsedTimeForCase { get; set; }
        [OptionalMember]
        public UInt32 TotalPacerTime { get; set; }
        [RequiredMember]
        public PatientDataElement Patient { get; set; }
        [OptionalMember]
        public String SerialNumber { get; set; }
        [OptionalMember]
        public String SoftwareVersion { get; set; }
        [OptionalMember]
        public String DepartmentId { get; set; }
        [OptionalMember]
        public String UnitId { get; set; }
        [OptionalMember]
        public UInt32 LastTreatmentTimeStamp { get; set; }
        public Boolean CaseClosed { get; set; }

        /// <summary>
        /// Starts with CaseClosed set to true and LocalTreatmentSummaryCnt set to -1. Every other
        /// member keeps its type default.
        /// </summary>
        public CaseSummary()
        {
            CaseClosed = true;
            LocalTreatmentSummaryCnt = -1;
        }
        
        /// <summary>
        /// Adds the stored seconds to 1970-01-01 and returns a DateTime whose kind is Unspecified.
        /// For example, 86400 gives 1970-01-02 00:00. The setter subtracts the same epoch, and the
        /// cast to UInt32 drops any fraction, so 90.7 seconds is stored as 90.
        /// </summary>
        public DateTime LocalCaseStartTime
        {
            get
            {
                return new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(CaseStartTime);
            }
            set
            {
                TimeSpan diff = value - new DateTime(1970, 1, 1, 0, 0, 0);
                CaseStartTime = (UInt32)diff.TotalSeconds;
            }
        }

        /// <summary>
        /// Treats the stored count as local wall-clock time: the getter converts the local value to
        /// UTC. The setter converts the incoming value to local time before storing it. A value of
        /// kind Local is kept as it is, while a value of kind Unspecified is treated as UTC.
        /// </summary>
        public DateTime UtcCaseStartTime
        {
            get
            {
                return this.LocalCaseStartTime.ToUniversalTime();
            }
            set
            {
                LocalCaseStartTime = value.ToLocalTime();
            }
        }

        /// <summary>
        /// Uses the same epoch arithmetic as LocalCaseStartTime, applied to LastTreatmentTimeStamp.
        /// Fractional seconds are truncated on set.
        /// </summary>
        public DateTime LocalLastTreatmentTimeStamp
        {
            get
            {
                return new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(LastTreatmentTimeStamp);
            }
            set
            {
                TimeSpan diff = value - new DateTime(1970, 1, 1, 0, 0, 0);
                LastTreatmentTimeStamp = (UInt32)diff.TotalSeconds;
            }
        }

        /// <summary>
        /// Works like UtcCaseStartTime: the stored seconds are taken as local time and converted to
        /// UTC on read, and input is converted to local time on write.
        /// </summary>
        public DateTime UtcLastTreatmentTimeStamp
        {
            get
            {
                return this.LocalLastTreatmentTimeStamp.ToUniversalTime();
            }
            set
            {
                LocalLastTreatmentTimeStamp = value.ToLocalTime();
            }
        }

    }

}
