// file Domain/Event/AED.cs
using System;

namespace Domain
{
    /// <summary>
    /// Record class for AED data. Mode, Protocol and State are stored as raw UInt32 codes, and five
    /// single-byte fields (ModeEvents, CprEvents, DefibEvents, AnalysisEvents, AnalysisResults)
    /// pack event flags. The Boolean properties below read or write single bits of those bytes, and
    /// each *String property turns the current bits into text for display.
    /// </summary>
    public class AED : DomainDataRecord
    {
        /// <summary>
        /// Version number this class declares for its record layout; other record classes declare
        /// their own CurrentRecordVersion.
        /// </summary>
        public const UInt16 CurrentRecordVersion = 1;

        /// <summary>
        /// Each member's value is the code held in Mode, so ModeString can turn a code into this
        /// member's name.
        /// </summary>
        public enum AEDMode
        {
            NoMode = 0,
            BLSMonitorMode = 1,
            BLSDefibMode = 2,
            ALSMonitorMode = 3,
            ALSDefibMode = 4,
            BLSPausedDefibMode = 5,
            BLSPausedMontorMode = 6,
        }

        /// <summary>
        /// Codes held in Protocol; ProtocolString resolves them against this enum.
        /// </summary>
        public enum AEDProtocol
        {
            NoProtocol = 0,
            CA = 1,
            SA = 2,
            LTA = 3,
            RP = 4,
            RPCPR = 5,
        }

        /// <summary>
        /// Codes held in State; StateString resolves them against this enum.
        /// </summary>
        public enum AEDState
        {
            NoState = 0,
            InitCPR = 1,
            Settling = 2,
            Analyze = 3,
            Charging = 4,
            WaitForShock = 5,
            CPRPeriod = 6,
            CheckPatient = 7,
            Error = 8,
        }

        /// <summary>
        /// Held as UInt32 rather than as AEDMode, so a code with no matching enum member is kept
        /// unchanged instead of being rejected.
        /// </summary>
        [RequiredMember]
        public UInt32 Mode { get; set; }
        [RequiredMember]
        public UInt32 Protocol { get; set; }
        [RequiredMember]
        public UInt32 State { get; set; }
        /// <summary>
        /// Bit field behind the five ModeEvent* properties. Only bits 0x01 through 0x10 have
        /// properties; the top three bits are kept but never read here.
        /// </summary>
        public Byte ModeEvents { get; set; }
        public Byte CprEvents { get; set; }
        public Byte DefibEvents { get; set; }
        [RequiredMember]
        public Byte DefibEnergy { get; set; }
        public Byte AnalysisEvents { get; set; }
        public Byte AnalysisResults { get; set; }
        public UInt16 Padding { get; set; }

        /// <summary>
        /// Enum.GetName looks the numeric code up in the enum. For example, Mode 2 gives
        /// "BLSDefibMode", while a code with no member, such as 7, gives null rather than text.
        /// </summary>
        public String ModeString        { get { return Enum.GetName(typeof(AEDMode),     Mode); } }
        public String ProtocolString    { get { return Enum.GetName(typeof(AEDProtocol), Protocol); } }
        public String StateString       { get { return Enum.GetName(typeof(AEDState),    State); } }

        /// <summary>
        /// Single-bit masks for ModeEvents. The getters AND with a mask and compare the result to
        /// the mask, so the property is true only when that bit is set.
        /// </summary>
        private const Byte ModeEventsBits_CableFault   = 1;
        private const Byte ModeEventsBits_UsePads      = 2;
        private const Byte ModeEventsBits_CheckPads    = 4;
        private const Byte ModeEventsBits_AttPads      = 8;
        private const Byte ModeEventsBits_Settling     = 0x10;
        /// <summary>
        /// Each *Comp value is its mask inverted within one byte (0xFF ^ 0x01 = 0xFE). ANDing with
        /// it clears that one bit and leaves the other seven unchanged.
        /// </summary>
        private const Byte ModeEventsBits_CableFaultComp   = 0xFE;
        private const Byte ModeEventsBits_UsePadsComp      = 0xFD;
        private const Byte ModeEventsBits_CheckPadsComp    = 0xFB;
        private const Byte ModeEventsBits_AttPadsComp      = 0xF7;
        private const Byte ModeEventsBits_SettlingComp     = 0xEF;

        [RequiredMember]
        public Boolean ModeEventCableFault
        {
            // True only when bit 0x01 is set, whatever the other bits hold.
            get { return (ModeEvents & ModeEventsBits_CableFault) == ModeEventsBits_CableFault; }
            // Setting true ORs in the bit; setting false ANDs with 0xFE. For example, ModeEvents
            // 0x13 set to false becomes 0x12. The Byte cast is needed because C# widens byte |
            // byte to int.
            set { ModeEvents = (Byte)(value == true ? ModeEvents | ModeEventsBits_CableFault : ModeEvents & ModeEventsBits_CableFaultComp); }
        }

        [RequiredMember]
        public Boolean ModeEventUsePads
        {
            get { return (ModeEvents & ModeEventsBits_UsePads) == ModeEventsBits_UsePads; }
            set { ModeEvents = (Byte)(value == true ? ModeEvents | ModeEventsBits_UsePads : ModeEvents & ModeEventsBits_UsePadsComp); }
        }

        [RequiredMember]
        public Boolean ModeEventCheckPads
        {
            get { return (ModeEvents & ModeEventsBits_CheckPads) == ModeEventsBits_CheckPads; }
            set { ModeEvents = (Byte)(value == true ? ModeEvents | ModeEventsBits_CheckPads : ModeEvents & ModeEventsBits_CheckPadsComp); }
        }

        [RequiredMember]
        public Boolean ModeEventAttPads
        {
            get { return (ModeEvents & ModeEventsBits_AttPads) == ModeEventsBits_AttPads; }
            set { ModeEvents = (Byte)(value == true ? ModeEvents | ModeEventsBits_AttPads : ModeEvents & ModeEventsBits_AttPadsComp); }
        }

        [RequiredMember]
        public Boolean ModeEventSettling
        {
            get { return (ModeEvents & ModeEventsBits_Settling) == ModeEventsBits_Settling; }
            set { ModeEvents = (Byte)(value == true ? ModeEvents | ModeEventsBits_Settling : ModeEvents & ModeEventsBits_SettlingComp); }
        }

        /// <summary>
        /// Lists the set ModeEvents flags in fixed bit order, from 0x01 up to 0x10.
        /// </summary>
        public String ModeEventsString
        {
            get
            {
                // Every set flag adds its name plus ", ". With CableFault and Settling set this
                // builds "CableFault, Settling, ".
                String result = (ModeEventCableFault ? "CableFault, " : "") + (ModeEventUsePads ? "UsePads, " : "") + (ModeEventCheckPads ? "CheckPads, " : "") + (ModeEventAttPads ? "AttPads, " : "") + (ModeEventSettling ? "Settling, " : "");

                // Removes the trailing ", " left by the last name. If no flag was set the string
                // is empty, and "None" is returned instead of an empty string.
                if (result.Length > 0) result = result.Substring(0, result.Length - 2); else result = "None";

                return result;
            }
        }

        /// <summary>
        /// CprEvents uses only the two low bits; bits 0x04 to 0x80 have no property.
        /// </summary>
        private const Byte CprEventsBits_Begining   = 1;
        private const Byte CprEventsBits_End        = 2;
        private const Byte CprEventsBits_BeginingComp   = 0xFE;
        private const Byte CprEventsBits_EndComp        = 0xFD;

        [RequiredMember]
        public Boolean CprEventBegining
        {
            get { return (CprEvents & CprEventsBits_Begining) == CprEventsBits_Begining; }
            // Same set/clear pattern as the mode flags: OR with 0x01, or AND with 0xFE.
            set { CprEvents = (Byte)(value == true ? CprEvents | CprEventsBits_Begining : CprEvents & CprEventsBits_BeginingComp); }
        }

        [RequiredMember]
        public Boolean CprEventEnd
        {
            get { return (CprEvents & CprEventsBits_End) == CprEventsBits_End; }
            set { CprEvents = (Byte)(value == true ? CprEvents | CprEventsBits_End : CprEvents & CprEventsBits_EndComp); }
        }

        public String CprEventsString
        {
            get
            {
                // The display label is spelled "Beginning", while the property and constant names
                // use "Begining". Anything that parses this text must match the label.
                String result = (CprEventBegining ? "Beginning, " : "") + (CprEventEnd ? "End, " : "");

                // Same trimming as ModeEventsString: the trailing ", " is dropped, and "None" is
                // returned when neither bit is set.
                if (result.Length > 0) result = result.Substring(0, result.Length - 2); else result = "None";

                return result;
            }
        }

        /// <summary>
        /// DefibEvents holds three flag bits (0x01, 0x02, 0x04) and a three-bit number in bits 3 to
        /// 5 (mask 0x38). Bits 6 and 7 are not covered by any mask here.
        /// </summary>
        private const Byte DefibEventsBits_Start   = 1;
        private const Byte DefibEventsBits_Charge  = 2;
        private const Byte DefibEventsBits_DumpSilent   = 4;
        private const Byte DefibEventsBits_EeSequence   = 0x38;
        private const Byte DefibEventsBits_StartComp        = 0xFE;
        private const Byte DefibEventsBits_ChargeComp       = 0xFD;
        private const Byte DefibEventsBits_DumpSilentComp   = 0xFB;
        /// <summary>
        /// 0xC7 is 0x38 inverted within one byte, so ANDing with it clears all three sequence bits
        /// at once.
        /// </summary>
        private const Byte DefibEventsBits_EeSequenceComp   = 0xC7;

        [RequiredMember]
        public Boolean DefibEventStart
        {
            get { return (DefibEvents & DefibEventsBits_Start) == DefibEventsBits_Start; }
            set { DefibEvents = (Byte)(value == true ? DefibEvents | DefibEventsBits_Start : DefibEvents & DefibEventsBits_StartComp); }
        }

        [RequiredMember]
        public Boolean DefibEventCharge
        {
            get { return (DefibEvents & DefibEventsBits_Charge) == DefibEventsBits_Charge; }
            set { DefibEvents = (Byte)(value == true ? DefibEvents | DefibEventsBits_Charge : DefibEvents & DefibEventsBits_ChargeComp); }
        }

        [RequiredMember]
        public Boolean DefibEventDumpSilent
        {
            get { return (DefibEvents & DefibEventsBits_DumpSilent) == DefibEventsBits_DumpSilent; }
            set { DefibEvents = (Byte)(value == true ? DefibEvents | DefibEventsBits_DumpSilent : DefibEvents & DefibEventsBits_DumpSilentComp); }
        }

        [RequiredMember]
        public Byte DefibEventEeSequence
        {
            // Masks out bits 3 to 5 and shifts them down, giving 0 to 7. For example, DefibEvents
            // 0x2B gives (0x2B & 0x38) = 0x28, and 0x28 >> 3 = 5.
            get { return (Byte)((DefibEvents & DefibEventsBits_EeSequence) >> 3); }
            // Clears the three-bit field, then ORs in value shifted up by 3. The value is not
            // masked first, so it lands only inside the field when it is 0 to 7. For example, 5
            // becomes 0x28.
            set { DefibEvents = (Byte)((DefibEvents & DefibEventsBits_EeSequenceComp) | (value << 3)); }
        }

        public String DefibEventsString
        {
            get
            {
                // Unlike the other *String properties, this one always ends with "EeSeq=" and the
                // number. There is no trailing comma to remove, and "None" is never returned, e.g.
                // "Start, EeSeq=0".
                String result = (DefibEventStart ? "Start, " : "") + (DefibEventCharge ? "Charge, " : "") + (DefibEventDumpSilent ? "DumpSilent, " : "") + "EeSeq=" + DefibEventEeSequence.ToString();

                return result;
            }
        }

        /// <summary>
        /// AnalysisEvents uses bits 0x01 to 0x04; the upper five bits have no property.
        /// </summary>
        private const Byte AnalysisEventsBits_StartSingle     = 1;
        private const Byte AnalysisEventsBits_StartContinuous = 2;
        private const Byte AnalysisEventsBits_Halt            = 4;

        private const Byte AnalysisEventsBits_StartSingleComp     = 0xFE;
        private const Byte AnalysisEventsBits_StartContinuousComp = 0xFD;
        /// <summary>
        /// Byte inverses of the three masks above, used by the setters to clear one bit.
        /// </summary>
        private const Byte AnalysisEventsBits_HaltComp            = 0xFB;


        [RequiredMember]
        public Boolean AnalysisEventStartSingle
        {
            get { return (AnalysisEvents & AnalysisEventsBits_StartSingle) == AnalysisEventsBits_StartSingle; }
            // OR with 0x01 to set the bit, AND with 0xFE to clear it; the other analysis-event
            // bits are kept.
            set { AnalysisEvents = (Byte)(value == true ? AnalysisEvents | AnalysisEventsBits_StartSingle : AnalysisEvents & AnalysisEventsBits_StartSingleComp); }
        }

        [RequiredMember]
        public Boolean AnalysisEventStartContinuous
        {
            get { return (AnalysisEvents & AnalysisEventsBits_StartContinuous) == AnalysisEventsBits_StartContinuous; }
            set { AnalysisEvents = (Byte)(value == true ? AnalysisEvents | AnalysisEventsBits_StartContinuous : AnalysisEvents & AnalysisEventsBits_StartContinuousComp); }
        }

        [RequiredMember]
        public Boolean AnalysisEventHalt
        {
            get { return (AnalysisEvents & AnalysisEventsBits_Halt) == AnalysisEventsBits_Halt; }
            set { AnalysisEvents = (Byte)(value == true ? AnalysisEvents | AnalysisEventsBits_Halt : AnalysisEvents & AnalysisEventsBits_HaltComp); }
        }

        public String AnalysisEventsString
        {
            get
            {
                // Names appear in bit order, each followed by ", ", until the trim below.
                String result = (AnalysisEventStartSingle ? "StartSingle, " : "") + (AnalysisEventStartContinuous ? "StartContinuous, " : "") + (AnalysisEventHalt ? "Halt, " : "");

                // Drops the last ", ", or returns "None" when no analysis-event bit is set.
                if (result.Length > 0) result = result.Substring(0, result.Length - 2); else result = "None";

                return result;
            }
        }

        /// <summary>
        /// AnalysisResults uses seven single bits, 0x01 to 0x40; bit 0x80 has no property. Several
        /// result bits can be set at the same time, since each one is read and written separately.
        /// </summary>
        private const Byte AnalysisResultsBits_CheckPatient       = 1;
        private const Byte AnalysisResultsBits_ShockAdvised       = 2;
        private const Byte AnalysisResultsBits_NoShockAdvised     = 4;
        private const Byte AnalysisResultsBits_AnalysisFaulty     = 8;
        private const Byte AnalysisResultsBits_AnalysisTimeout    = 0x10;
        private const Byte AnalysisResultsBits_AnalysisMaxSegments = 0x20;
        private const Byte AnalysisResultsBits_SceOverride        = 0x40;

        /// <summary>
        /// Each value is its mask XOR 0xFF, so a setter given false clears only its own bit.
        /// </summary>
        private const Byte AnalysisResultsBits_CheckPatientComp       = 0xFE;
        private const Byte AnalysisResultsBits_ShockAdvisedComp       = 0xFD;
        private const Byte AnalysisResultsBits_NoShockAdvisedComp     = 0xFB;
        private const Byte AnalysisResultsBits_AnalysisFaultyComp     = 0xF7;
        private const Byte AnalysisResultsBits_AnalysisTimeoutComp    = 0xEF;
        private const Byte AnalysisResultsBits_AnalysisMaxSegmentsComp = 0xDF;
        private const Byte AnalysisResultsBits_SceOverrideComp        = 0xBF;

        [RequiredMember]
        public Boolean AnalysisResultsCheckPatient
        {
            get { return (AnalysisResults & AnalysisResultsBits_CheckPatient) == AnalysisResultsBits_CheckPatient; }
            // The same pattern as all the flags in this class: OR to set, AND with the complement
            // to clear, then cast back to Byte.
            set { AnalysisResults = (Byte)(value == true ? AnalysisResults | AnalysisResultsBits_CheckPatient : AnalysisResults & AnalysisResultsBits_CheckPatientComp); }
        }

        [RequiredMember]
        public Boolean AnalysisResultsShockAdvised
        {
            get { return (AnalysisResults & AnalysisResultsBits_ShockAdvised) == AnalysisResultsBits_ShockAdvised; }
            set { AnalysisResults = (Byte)(value == true ? AnalysisResults | AnalysisResultsBits_ShockAdvised : AnalysisResults & AnalysisResultsBits_ShockAdvisedComp); }
        }

        [RequiredMember]
        public Boolean AnalysisResultsNoShockAdvised
        {
            get { return (AnalysisResults & AnalysisResultsBits_NoShockAdvised) == AnalysisResultsBits_NoShockAdvised; }
            set { AnalysisResults = (Byte)(value == true ? AnalysisResults | AnalysisResultsBits_NoShockAdvised : AnalysisResults & AnalysisResultsBits_NoShockAdvisedComp); }
        }

        [RequiredMember]
        public Boolean AnalysisResultsAnalysisFaulty
        {
            get { return (AnalysisResults & AnalysisResultsBits_AnalysisFaulty) == AnalysisResultsBits_AnalysisFaulty; }
            set { AnalysisResults = (Byte)(value == true ? AnalysisResults | AnalysisResultsBits_AnalysisFaulty : AnalysisResults & AnalysisResultsBits_AnalysisFaultyComp); }
        }

        [RequiredMember]
        public Boolean AnalysisResultsAnalysisTimeout
        {
            get { return (AnalysisResults & AnalysisResultsBits_AnalysisTimeout) == AnalysisResultsBits_AnalysisTimeout; }
            set { AnalysisResults = (Byte)(value == true ? AnalysisResults | AnalysisResultsBits_AnalysisTimeout : AnalysisResults & AnalysisResultsBits_AnalysisTimeoutComp); }
        }

        [RequiredMember]
        public Boolean AnalysisResultsAnalysisMaxSegments
        {
            get { return (AnalysisResults & AnalysisResultsBits_AnalysisMaxSegments) == AnalysisResultsBits_AnalysisMaxSegments; }
            set { AnalysisResults = (Byte)(value == true ? AnalysisResults | AnalysisResultsBits_AnalysisMaxSegments : AnalysisResults & AnalysisResultsBits_AnalysisMaxSegmentsComp); }
        }

        [RequiredMember]
        public Boolean AnalysisResultsSceOverride
        {
            get { return (AnalysisResults & AnalysisResultsBits_SceOverride) == AnalysisResultsBits_SceOverride; }
            set { AnalysisResults = (Byte)(value == true ? AnalysisResults | AnalysisResultsBits_SceOverride : AnalysisResults & AnalysisResultsBits_SceOverrideComp); }
        }

        public String AnalysisResultsString
        {
            get
            {
                // Labels follow bit order. "MaxSegments" is shorter than its property name, and
                // the other labels drop the "AnalysisResults" prefix.
                String result = (AnalysisResultsCheckPatient ? "CheckPatient, " : "") + (AnalysisResultsShockAdvised ? "ShockAdvised, " : "") + (AnalysisResultsNoShockAdvised ? "NoShockAdvised, " : "") + (AnalysisResultsAnalysisFaulty ? "AnalysisFaulty, " : "") + (AnalysisResultsAnalysisTimeout ? "AnalysisTimeout, " : "") + (AnalysisResultsAnalysisMaxSegments ? "MaxSegments, " : "") + (AnalysisResultsSceOverride ? "SceOverride, " : "");

                // With no result bits set this returns "None"; otherwise it returns the names with
                // the final separator removed.
                if (result.Length > 0) result = result.Substring(0, result.Length - 2); else result = "None";

                return result;
            }
        }
    }
}
