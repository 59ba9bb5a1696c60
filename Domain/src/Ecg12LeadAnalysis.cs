/*
 * Holds the measurements of one 12-lead ECG analysis for the owning DomainDataRecord. It also
 * holds up to 15 analysis statements, a 12-entry ST value array and a start time stored as a Unix
 * timestamp. Wrapper properties present the start time as local or UTC DateTime and text, and the
 * gender as text. Compare blanks unused statement slots before delegating to the base comparison.
 */
using System;

namespace Domain
{
    public class Ecg12LeadAnalysis : DomainBase
    {
        public const UInt16 CurrentRecordVersion = 3;
        public const int    StValuesCount = 12;
        public const int    MaxStatements = 15;
        public const int    StatementLengthLimit = 256;

        public Ecg12LeadAnalysis(DomainDataRecord container)
        {
            // Arrays are allocated at their fixed sizes, 12 ST values and 15 statement slots,
            // regardless of AnalysisStatementCount.
            this.StValues = new Int32[Ecg12LeadAnalysis.StValuesCount];
            this.AnalysisStatementIndex = new UInt32[Ecg12LeadAnalysis.MaxStatements];
            this.AnalysisStatements = new string[Ecg12LeadAnalysis.MaxStatements];
            this.Container = container;
            // The character limit defaults to 4096 and the byte limit to twice that, 8192;
            // StatementLengthLimit is a separate constant.
            this.MaxStatementCharLength = 4096;
            this.MaxStatementByteCount = MaxStatementCharLength*2;
        }

        [RequiredMember]
        public Int32 HeartRate{ get; set;}

        [RequiredMember]
        public Int32 HeartBeats{ get; set;}

        [RequiredMember]
        public Int32 Age{ get; set;}

        [RequiredMember]
        public Int32 Gender{ get; set;}

        [RequiredMember]
        public Int32 PrInterval{ get; set;}

        [RequiredMember]
        public Int32 RrInterval{ get; set;}

        [RequiredMember]
        public Int32 QtInterval{ get; set;}

        [RequiredMember]
        public Int32 QrsDuration{ get; set;}

        [RequiredMember]
        public Int32 PpDuration{ get; set;}

        [RequiredMember]
        public Int32 PAxis{ get; set;}

        [RequiredMember]
        public Int32 QrsAxis{ get; set;}

        [RequiredMember]
        public Int32 TAxis{ get; set;}

        [RequiredMember]
        public Int32 Qtc{ get; set;}

        [RequiredMember]
        public UInt32 StartOfCase{ get; set;}

        [RequiredMember]
        public Int32[] StValues {get; set;}

        [RequiredMember]
        public UInt16 AnalysisStatementCount { get; set; }

        public UInt16 AnalysisStatementLength { get; set; }

        public UInt16 Padding{ get; set; }

        public UInt32[] AnalysisStatementIndex { get; set; }

        [RequiredMember]
        public String[] AnalysisStatements { get; set; }

        public DateTime StartOfCaseLocal
        {
            // StartOfCase is converted to and from DateTime by ConversionUtil.
            get { return ConversionUtil.UnixToDateTime(this.StartOfCase); }
            set { StartOfCase = ConversionUtil.DateTimeToUnix(value); }
        }

        public DateTime StartOfCaseUtc
        {
            get { return StartOfCaseLocal.ToUniversalTime();  }
            // A UTC value is turned into local time and stored through the local setter, so both
            // views share the one StartOfCase field.
            set { StartOfCaseLocal = value.ToLocalTime(); }
        }

        public String StartOfCaseDisplay
        {
            get 
            {
                // TdrProperties.UseLocalTime chooses plain local text; otherwise the UTC time is
                // shown with a " UTC" suffix.
                if (TdrProperties.UseLocalTime)
                {
                    DateTime localTime = StartOfCaseLocal;
                    return localTime.ToString();
                }
                DateTime displayTime = StartOfCaseUtc;
                return displayTime.ToString() + " UTC";
            }
         }

        public String GenderDisplay
        {
            get
            {
                // The signed Gender is cast to UInt32, so a negative value becomes a large
                // unsigned code.
                return PatientGenderDisplay((UInt32)this.Gender);
            }
        }

        private int MaxStatementCharLength;
        public int MaxStatementLength
        {
            get { return this.MaxStatementCharLength; }
            set
            {
                // Setting the character limit also resets the byte limit to twice it, e.g. 1000
                // gives 2000; MaxStatementBytes has no setter of its own.
                MaxStatementCharLength = value;
                MaxStatementByteCount = MaxStatementCharLength*2;
            }
        }

        private int MaxStatementByteCount;
        public int MaxStatementBytes
        {
            get { return this.MaxStatementByteCount; }
        }

        public override bool Compare(DomainBase ddr)
        {
            Ecg12LeadAnalysis a = ddr as Ecg12LeadAnalysis;
            
            // Ignore statements beyond the count
            for (int i = this.AnalysisStatementCount; i < this.AnalysisStatements.Length; i++)
            {
                this.AnalysisStatements[i] = "";
                a.AnalysisStatements[i] = "";
            }
            return base.Compare(ddr);
        }
    }
}
