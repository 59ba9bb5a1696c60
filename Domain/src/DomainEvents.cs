// file Event/DomainEvents.cs
using System;

namespace Domain
{
    /// <summary>
    /// Base for event records. An event is identified by its XidCode, and RecordEventType, when
    /// set, supplies the event's display name.
    /// </summary>
    public class DomainEventRecord : DomainDataRecord
    {
        public EventType RecordEventType { get; set; }
        [RequiredMember]
        public UInt32 XidCode { get; set; }

        /// <summary>
        /// Joins the class name from DomainBase with the event name, e.g. "TrendEvent: &lt;event
        /// name&gt;".
        /// </summary>
        public override String DisplayName
        {
            get
            {
                return String.Format("{0}: {1}", base.DisplayName, EventName);
            }
        }

        public String EventName
        {
            get
            {
                // With no RecordEventType set, the code is shown as eight uppercase hex digits,
                // e.g. XidCode 108 gives "Unknown Event 0000006C".
                return RecordEventType != null ? RecordEventType.DisplayName : String.Format("Unknown Event {0:X8}", XidCode);
            }
        }

        /// <summary>
        /// Hex view of XidCode that can be used in both directions: 108 reads as "0000006C", and
        /// setting "0000006C" stores 108.
        /// </summary>
        public String XidCodeHex
        {
            get
            {
                return XidCode.ToString("X8");
            }

            set
            {
                // NumberStyles.HexNumber takes bare hex digits with no "0x" prefix. Text that is
                // not hex throws a FormatException, and a value above FFFFFFFF throws an
                // OverflowException.
                XidCode = UInt32.Parse(value, System.Globalization.NumberStyles.HexNumber);
            }
        }
    }

    /// <summary>
    /// Trend event record. TrendBitStatus packs nine status flags into bits 0x0001 to 0x0100, and
    /// each flag has its own Boolean property.
    /// </summary>
    public class TrendEvent : DomainEventRecord
    {
        public const UInt16 CurrentRecordVersion = 7;

          /**** **************************** ****/
         /****  TrendBitStatus Bit Definitions ****/
        /**** **************************** ****/
        private const UInt16 TrendBitStatus_30Sec  = 0x0001;
        private const UInt16 TrendBitStatus_1Min   = 0x0002;
        private const UInt16 TrendBitStatus_5Min   = 0x0004;
        private const UInt16 TrendBitStatus_10Min  = 0x0008;
        private const UInt16 TrendBitStatus_15Min  = 0x0010;
        private const UInt16 TrendBitStatus_30Min  = 0x0020;
        private const UInt16 TrendBitStatus_60Min  = 0x0040;
        private const UInt16 TrendBitStatus_Alarm  = 0x0080;
        private const UInt16 TrendBitStatus_Nibp   = 0x0100;

        /// <summary>
        /// Each value is its mask XOR 0xFFFF, e.g. 0x0100 gives 0xFEFF, so clearing one status bit
        /// keeps the other fifteen.
        /// </summary>
        private const UInt16 TrendBitStatusComp_30Sec  = 0xFFFE;
        private const UInt16 TrendBitStatusComp_1Min   = 0xFFFD;
        private const UInt16 TrendBitStatusComp_5Min   = 0xFFFB;
        private const UInt16 TrendBitStatusComp_10Min  = 0xFFF7;
        private const UInt16 TrendBitStatusComp_15Min  = 0xFFEF;
        private const UInt16 TrendBitStatusComp_30Min  = 0xFFDF;
        private const UInt16 TrendBitStatusComp_60Min  = 0xFFBF;
        private const UInt16 TrendBitStatusComp_Alarm  = 0xFF7F;
        private const UInt16 TrendBitStatusComp_Nibp   = 0xFEFF;

        [OptionalMember]
        public UInt16 DeviceEventCode { get; set; }
        public EventType TriggerEventType { get; set; }
        public UInt16 TrendBitStatus { get; set; }
        public UInt16 Padding { get; set; }
        [RequiredMember]
        public TrendDataElement Trend { get; set; }
        [RequiredMember]
        public UInt32 TrendCountId { get; set; }
        public Boolean TrendCountIdGap { get; set; }

          /**** ************************************ ****/
         /****  TrendBitStatus Bits Values Functions ****/
        /**** ************************************ ****/
        [RequiredMember]
        public Boolean TrendBitStatus30Sec
        {
            get { return (TrendBitStatus & TrendBitStatus_30Sec) == TrendBitStatus_30Sec; }
            // OR sets the bit and AND with the complement clears it. The cast to UInt16 is needed
            // because the operations produce an int.
            set { TrendBitStatus = (UInt16)(value == true ? (TrendBitStatus | TrendBitStatus_30Sec) : (TrendBitStatus & TrendBitStatusComp_30Sec)); }
        }

        [RequiredMember]
        public Boolean TrendBitStatus1Min
        {
            get { return (TrendBitStatus & TrendBitStatus_1Min) == TrendBitStatus_1Min; }
            set { TrendBitStatus = (UInt16)(value == true ? (TrendBitStatus | TrendBitStatus_1Min) : (TrendBitStatus & TrendBitStatusComp_1Min)); }
        }

        [RequiredMember]
        public Boolean TrendBitStatus5Min
        {
            get { return (TrendBitStatus & TrendBitStatus_5Min) == TrendBitStatus_5Min; }
            set { TrendBitStatus = (UInt16)(value == true ? (TrendBitStatus | TrendBitStatus_5Min) : (TrendBitStatus & TrendBitStatusComp_5Min)); }
        }

        [RequiredMember]
        public Boolean TrendBitStatus10Min
        {
            get { return (TrendBitStatus & TrendBitStatus_10Min) == TrendBitStatus_10Min; }
            set { TrendBitStatus = (UInt16)(value == true ? (TrendBitStatus | TrendBitStatus_10Min) : (TrendBitStatus & TrendBitStatusComp_10Min)); }
        }

        [RequiredMember]
        public Boolean TrendBitStatus15Min
        {
            get { return (TrendBitStatus & TrendBitStatus_15Min) == TrendBitStatus_15Min; }
            set { TrendBitStatus = (UInt16)(value == true ? (TrendBitStatus | TrendBitStatus_15Min) : (TrendBitStatus & TrendBitStatusComp_15Min)); }
        }

        [RequiredMember]
        public Boolean TrendBitStatus30Min
        {
            get { return (TrendBitStatus & TrendBitStatus_30Min) == TrendBitStatus_30Min; }
            set { TrendBitStatus = (UInt16)(value == true ? (TrendBitStatus | TrendBitStatus_30Min) : (TrendBitStatus & TrendBitStatusComp_30Min)); }
        }

        [RequiredMember]
        public Boolean TrendBitStatus60Min
        {
            get { return (TrendBitStatus & TrendBitStatus_60Min) == TrendBitStatus_60Min; }
            set { TrendBitStatus = (UInt16)(value == true ? (TrendBitStatus | TrendBitStatus_60Min) : (TrendBitStatus & TrendBitStatusComp_60Min)); }
        }

        [RequiredMember]
        public Boolean TrendBitStatusAlarm
        {
            get { return (TrendBitStatus & TrendBitStatus_Alarm) == TrendBitStatus_Alarm; }
            set { TrendBitStatus = (UInt16)(value == true ? (TrendBitStatus | TrendBitStatus_Alarm) : (TrendBitStatus & TrendBitStatusComp_Alarm)); }
        }

        [RequiredMember]
        public Boolean TrendBitStatusNibp
        {
            // Bit 0x0100 is the only flag above the low byte, so its complement, 0xFEFF, is the
            // only one that differs from 0xFF in the low byte.
            get { return (TrendBitStatus & TrendBitStatus_Nibp) == TrendBitStatus_Nibp; }
            set { TrendBitStatus = (UInt16)(value == true ? (TrendBitStatus | TrendBitStatus_Nibp) : (TrendBitStatus & TrendBitStatusComp_Nibp)); }
        }

        public override bool InTreatementSummary
        {
            get
            {
                // A trend event counts toward the treatment summary only when XidCode is 108
                // (0x6C); any other code returns false.
                return XidCode == 108 ? true : false;
            }
        }
    }

    /// <summary>
    /// Pacer event record. Its current, rate and mode values are required members, and unlike
    /// TrendEvent it is always counted in the treatment summary.
    /// </summary>
    public class PacerEvent : DomainEventRecord
    {
        public const UInt16 CurrentRecordVersion = 1;
        [OptionalMember]
        public UInt32 DeviceEventCode { get; set; }
        public UInt16 AccessLevel { get; set; }
        [OptionalMember]
        public UInt16 TreatmentSummary { get; set; }
        [RequiredMember]
        public UInt16 CurrentValue { get; set; }
        [RequiredMember]
        public UInt16 RateValue { get; set; }
        [RequiredMember]
        public UInt16 PacerMode { get; set; }
        public UInt16 Padding { get; set; }

        public String PacerModeDisplay
        {
            get
            {
                // Only 0 gives "Fixed"; any non-zero mode value gives "Demand".
                return PacerMode == 0 ? "Fixed" : "Demand";
            }
        }

        public override bool InTreatementSummary
        {
            get
            {
                // Returns true whatever XidCode or PacerMode hold.
                return true;
            }
        }
    }
}
