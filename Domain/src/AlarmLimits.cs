/*
 * Holds one stored set of alarm-limit settings as a flat record of plain auto-properties that
 * nothing here checks or converts. For each monitored parameter it keeps four byte flags: the
 * upper limit's Enabled and Changed flags, then the lower limit's Enabled and Changed flags. The
 * Ibp, Temp and TempDelta groups come before five Int16 source labels, an unmarked Padding word,
 * and then the SpCo and SpMet flag groups. The record always reports itself as part of the
 * treatment summary, and its layout version is 3.
 */
using System;
using System.Xml.Serialization;

namespace Domain
{
    /// <summary>
    /// Every flag is a full Byte rather than a bool, so any value from 0 to 255 is kept exactly as
    /// set. Callers decide what a nonzero value means.
    /// </summary>
    public class AlarmLimits : DomainDataRecord
    {
        /// <summary>
        /// Version number of this record layout. It sits beside the RecordVersion carried in a
        /// record header.
        /// </summary>
        public const UInt16 CurrentRecordVersion = 3;

        /// <summary>
        /// Each parameter's four flags run in the order: upper Enabled, upper Changed, lower
        /// Enabled, lower Changed. Any code that walks the properties in order depends on this
        /// pattern.
        /// </summary>
        [RequiredMember]
		public Byte HeartRateULimEnabled { get; set; }
        [RequiredMember]
		public Byte HeartRateULimChanged { get; set; }
        [RequiredMember]
		public Byte HeartRateLLimEnabled { get; set; }
        [RequiredMember]
		public Byte HeartRateLLimChanged { get; set; }
        /// <summary>
        /// The Nibp parameter has three sub-values, Sys, Dia and Map, and each has its own full set
        /// of four flags. That gives twelve properties for Nibp.
        /// </summary>
        [RequiredMember]
		public Byte NibpSysULimEnabled { get; set; }
        [RequiredMember]
        public Byte NibpSysULimChanged { get; set; }
        [RequiredMember]
        public Byte NibpSysLLimEnabled { get; set; }
        [RequiredMember]
        public Byte NibpSysLLimChanged { get; set; }
        [RequiredMember]
        public Byte NibpDiaULimEnabled { get; set; }
        [RequiredMember]
        public Byte NibpDiaULimChanged { get; set; }
        [RequiredMember]
        public Byte NibpDiaLLimEnabled { get; set; }
        [RequiredMember]
        public Byte NibpDiaLLimChanged { get; set; }
        [RequiredMember]
        public Byte NibpMapULimEnabled { get; set; }
        [RequiredMember]
        public Byte NibpMapULimChanged { get; set; }
        [RequiredMember]
        public Byte NibpMapLLimEnabled { get; set; }
        [RequiredMember]
        public Byte NibpMapLLimChanged { get; set; }
        /// <summary>
        /// Resp follows the same four-flag pattern, with one upper and one lower limit.
        /// </summary>
        [RequiredMember]
        public Byte RespULimEnabled { get; set; }
        [RequiredMember]
        public Byte RespULimChanged { get; set; }
        [RequiredMember]
        public Byte RespLLimEnabled { get; set; }
        [RequiredMember]
        public Byte RespLLimChanged { get; set; }
        /// <summary>
        /// Etco2 and Fico2 are two separate parameters, and each has its own four flags.
        /// </summary>
        [RequiredMember]
        public Byte Etco2ULimEnabled { get; set; }
        [RequiredMember]
        public Byte Etco2ULimChanged { get; set; }
        [RequiredMember]
        public Byte Etco2LLimEnabled { get; set; }
        [RequiredMember]
        public Byte Etco2LLimChanged { get; set; }
        [RequiredMember]
        public Byte Fico2ULimEnabled { get; set; }
        [RequiredMember]
        public Byte Fico2ULimChanged { get; set; }
        [RequiredMember]
        public Byte Fico2LLimEnabled { get; set; }
        [RequiredMember]
        public Byte Fico2LLimChanged { get; set; }
        /// <summary>
        /// Spo2 flags. These are separate from the SpCo and SpMet groups that come after the source
        /// labels.
        /// </summary>
        [RequiredMember]
        public Byte Spo2ULimEnabled { get; set; }
        [RequiredMember]
        public Byte Spo2ULimChanged { get; set; }
        [RequiredMember]
        public Byte Spo2LLimEnabled { get; set; }
        [RequiredMember]
        public Byte Spo2LLimChanged { get; set; }
        /// <summary>
        /// Ibp1, Ibp2 and Ibp3 each repeat the Sys/Dia/Map block of twelve flags, so the three
        /// channels use thirty-six properties together. Each channel also has a label further down.
        /// </summary>
        [RequiredMember]
        public Byte Ibp1SysULimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp1SysULimChanged { get; set; }
        [RequiredMember]
        public Byte Ibp1SysLLimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp1SysLLimChanged { get; set; }
        [RequiredMember]
        public Byte Ibp1DiaULimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp1DiaULimChanged { get; set; }
        [RequiredMember]
        public Byte Ibp1DiaLLimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp1DiaLLimChanged { get; set; }
        [RequiredMember]
        public Byte Ibp1MapULimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp1MapULimChanged { get; set; }
        [RequiredMember]
        public Byte Ibp1MapLLimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp1MapLLimChanged { get; set; }
        /// <summary>
        /// The second Ibp channel's block. It has the same shape as Ibp1's.
        /// </summary>
        [RequiredMember]
        public Byte Ibp2SysULimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp2SysULimChanged { get; set; }
        [RequiredMember]
        public Byte Ibp2SysLLimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp2SysLLimChanged { get; set; }
        [RequiredMember]
        public Byte Ibp2DiaULimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp2DiaULimChanged { get; set; }
        [RequiredMember]
        public Byte Ibp2DiaLLimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp2DiaLLimChanged { get; set; }
        [RequiredMember]
        public Byte Ibp2MapULimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp2MapULimChanged { get; set; }
        [RequiredMember]
        public Byte Ibp2MapLLimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp2MapLLimChanged { get; set; }
        /// <summary>
        /// The third Ibp channel's block. It has the same shape as Ibp1's.
        /// </summary>
        [RequiredMember]
        public Byte Ibp3SysULimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp3SysULimChanged { get; set; }
        [RequiredMember]
        public Byte Ibp3SysLLimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp3SysLLimChanged { get; set; }
        [RequiredMember]
        public Byte Ibp3DiaULimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp3DiaULimChanged { get; set; }
        [RequiredMember]
        public Byte Ibp3DiaLLimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp3DiaLLimChanged { get; set; }
        [RequiredMember]
        public Byte Ibp3MapULimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp3MapULimChanged { get; set; }
        [RequiredMember]
        public Byte Ibp3MapLLimEnabled { get; set; }
        [RequiredMember]
        public Byte Ibp3MapLLimChanged { get; set; }
        /// <summary>
        /// Temp1 and Temp2 have their own flags, and each is paired with a source label below.
        /// </summary>
        [RequiredMember]
        public Byte Temp1ULimEnabled { get; set; }
        [RequiredMember]
        public Byte Temp1ULimChanged { get; set; }
        [RequiredMember]
        public Byte Temp1LLimEnabled { get; set; }
        [RequiredMember]
        public Byte Temp1LLimChanged { get; set; }
        [RequiredMember]
        public Byte Temp2ULimEnabled { get; set; }
        [RequiredMember]
        public Byte Temp2ULimChanged { get; set; }
        [RequiredMember]
        public Byte Temp2LLimEnabled { get; set; }
        [RequiredMember]
        public Byte Temp2LLimChanged { get; set; }
        /// <summary>
        /// TempDelta has flags but no source label of its own.
        /// </summary>
        [RequiredMember]
        public Byte TempDeltaULimEnabled { get; set; }
        [RequiredMember]
        public Byte TempDeltaULimChanged { get; set; }
        [RequiredMember]
        public Byte TempDeltaLLimEnabled { get; set; }
        [RequiredMember]
        public Byte TempDeltaLLimChanged { get; set; }
        /// <summary>
        /// Five Int16 labels, one for each Ibp channel and each Temp channel, kept as signed
        /// numbers with no mapping applied here.
        /// </summary>
        [RequiredMember]
        public Int16 Ibp1SourceLabel { get; set; }
        [RequiredMember]
        public Int16 Ibp2SourceLabel { get; set; }
        [RequiredMember]
        public Int16 Ibp3SourceLabel { get; set; }
        [RequiredMember]
        public Int16 Temp1SourceLabel { get; set; }
        [RequiredMember]
        public Int16 Temp2SourceLabel { get; set; }
		/// <summary>
		/// Unlike the members around it, Padding carries no RequiredMember mark.
		/// </summary>
		public UInt16 Padding { get; set; }
        /// <summary>
        /// SpCo flags come after the labels and Padding, not with the other saturation groups near
        /// the top.
        /// </summary>
        [RequiredMember]
        public Byte SpCoULimEnabled { get; set; }
        [RequiredMember]
        public Byte SpCoULimChanged { get; set; }
        [RequiredMember]
        public Byte SpCoLLimEnabled { get; set; }
        [RequiredMember]
        public Byte SpCoLLimChanged { get; set; }
        /// <summary>
        /// SpMet flags are the last members of the record and use the same four-flag order.
        /// </summary>
        [RequiredMember]
        public Byte SpMetULimEnabled { get; set; }
        [RequiredMember]
        public Byte SpMetULimChanged { get; set; }
        [RequiredMember]
        public Byte SpMetLLimEnabled { get; set; }
        [RequiredMember]
        public Byte SpMetLLimChanged { get; set; }

        /// <summary>
        /// Fixed at true, so every AlarmLimits record counts toward the treatment summary whatever
        /// its flags hold.
        /// </summary>
        public override bool InTreatementSummary
        {
            get { return true; }
        }
    }
}
