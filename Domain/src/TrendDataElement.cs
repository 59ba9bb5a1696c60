/*
 * Holds one trend sample of vital-sign values as settable properties: patient mode, EtCO2 and
 * FiCO2, NIBP, three IBP channels, SpO2 with SpCO, SpMet and SpHb, respiration, heart rate and two
 * temperatures plus their delta. Each measurement group repeats one pattern: a channel state,
 * per-value data flags and alarming bytes, then one or more signed 16-bit values. Almost every
 * member is a plain auto-property marked RequiredMember or OptionalMember, and the padding members
 * carry neither mark. The only logic is in the NIBP section, which converts NibpTime between
 * seconds and DateTime and exposes three single bits of NibpStatus as booleans. The constructor
 * links the element to its owning record and allocates the padding array.
 */
using System;
using System.ComponentModel;

namespace Domain
{
    /// <summary>
    /// Derives from DomainBase; the Container it sets in the constructor is not declared in this
    /// class, so it comes from that base.
    /// </summary>
    public class TrendDataElement : DomainBase
    {
        // ----- Const values ----- //
        public const UInt16 CurrentRecordVersion = 7;

        // Bit Fields for the NIBP Status field:
        //		New:	Bit 0 indicates that the data is new.  This can only be updated
        //				when applying incremental trend updates.
        //		Suspect:	Bit 1 indicates that the NIBP data is suspect.
        //		In Progress: Bit 2 indicates whether NIBP is in progress or not
        //			Values for this field:
        //				TRUE = 1			FALSE = 0
        private const UInt16 NibpIsNewBit = 1;		// New(X) and Suspect(0)	(Bit 0)
        /// <summary>
        /// 65534 is 0xFFFE, which is NibpIsNewBit with all sixteen bits inverted; ANDing with it
        /// clears bit 0 and keeps the rest, so a status of 0x0007 becomes 0x0006.
        /// </summary>
        private const UInt16 NibpIsNewBitComp = 65534;
        private const UInt16 NibpIsSplatBit = 2;		// Suspect(1)				(Bit 1)
        /// <summary>
        /// 65533 is 0xFFFD, the 16-bit complement of NibpIsSplatBit; ANDing with it clears only bit
        /// 1, so 0x0007 becomes 0x0005.
        /// </summary>
        private const UInt16 NibpIsSplatBitComp = 65533;
        private const UInt16 NibpInProgressBit = 4;	// In Progress (On)			(Bit 2)
        /// <summary>
        /// 65531 is 0xFFFB, the 16-bit complement of NibpInProgressBit; ANDing with it clears only
        /// bit 2, so 0x0007 becomes 0x0003.
        /// </summary>
        private const UInt16 NibpInProgressBitComp = 65531;
        // ----- Record Structure Variables ----- //

        #region Properties

        #region Waveform Specific Trend Elements

        #region Patient Mode

        [RequiredMember]
        public Byte PatientMode { get; set; } // Defib/Monitor/Pacer

        /// <summary>
        /// Unlike PatientMode, this byte is marked optional, so a record can carry a patient mode
        /// without a long-term analysis state.
        /// </summary>
        [OptionalMember]
        public Byte LtaState { get; set; } // Long-term Analysis

        /// <summary>
        /// Byte array used to pad remainder of PatientMode to 4 bytes. 
        /// </summary>
        public Byte[] PatientModePadding { get; set; }

        #endregion Patient Mode

        #region Etco2

        [RequiredMember]
        public UInt16 Co2OriginalDisplayUnits { get; set; }

        [RequiredMember]
        public UInt16 Etco2ChannelState { get; set; }

        [RequiredMember]
        public Byte Etco2DataFlags { get; set; }

        [RequiredMember]
        public Byte Etco2Alarming { get; set; }

        /// <summary>
        /// Only the first EtCO2 value is required; Value2 and Value3 below are optional, and the
        /// FiCO2, NIBP, IBP and temperature groups follow the same required-first, optional-rest
        /// pattern.
        /// </summary>
        [RequiredMember]
        public Int16 Etco2Value1 { get; set; }

        [OptionalMember]
        public Int16 Etco2Value2 { get; set; }

        [OptionalMember]
        public Int16 Etco2Value3 { get; set; }

        [RequiredMember]
        public UInt16 Fico2ChannelState { get; set; }

        [RequiredMember]
        public Byte Fico2DataFlags { get; set; }

        [RequiredMember]
        public Byte Fico2Alarming { get; set; }

        [RequiredMember]
        public Int16 Fico2Value1 { get; set; }

        [OptionalMember]
        public Int16 Fico2Value2 { get; set; }

        [OptionalMember]
        public Int16 Fico2Value3 { get; set; }

        [OptionalMember]
        public UInt16 Fico2Display { get; set; }

        /// <summary>
        /// Padding members hold no measurement and carry no member attribute, unlike the data
        /// properties around them.
        /// </summary>
        public UInt16 Fico2Padding1 { get; set; }

        #endregion

        #region NIBP

        [RequiredMember]
        public UInt16 NibpOriginalDisplayUnits { get; set; }

        [OptionalMember]
        public UInt16 NibpDisplayFormat { get; set; }

        public UInt16 NibpPadding1 { get; set; }

        [RequiredMember]
        public UInt16 NibpChannelState { get; set; }

        [RequiredMember]
        public UInt32 NibpTime { get; set; }

        /// <summary>
        /// Carries no member attribute itself; its bits 0, 1 and 2 are read and written through
        /// NibpIsNew, NibpIsSuspect and NibpInProgress below, and any other bits are left as
        /// stored.
        /// </summary>
        public UInt16 NibpStatus { get; set; }

        [RequiredMember]
        public Byte NibpSystolicDataFlags { get; set; }

        [RequiredMember]
        public Byte NibpSystolicAlarming { get; set; }

        [RequiredMember]
        public Byte NibpDiastolicDataFlags { get; set; }

        [RequiredMember]
        public Byte NibpDiastolicAlarming { get; set; }

        [RequiredMember]
        public Byte NibpMapDataFlags { get; set; }

        [RequiredMember]
        public Byte NibpMapAlarming { get; set; }

        [RequiredMember]
        public Int16 NibpSystolicValue1 { get; set; }

        [RequiredMember]
        public Int16 NibpDiastolicValue1 { get; set; }

        [RequiredMember]
        public Int16 NibpMapValue1 { get; set; }

        [OptionalMember]
        public Int16 NibpSystolicValue2 { get; set; }

        [OptionalMember]
        public Int16 NibpDiastolicValue2 { get; set; }

        [OptionalMember]
        public Int16 NibpMapValue2 { get; set; }

        /// <summary>
        /// NibpTime is treated as a count of whole seconds from 1970-01-01 00:00; for example,
        /// 86400 reads back as 1970-01-02 00:00.
        /// </summary>
        public DateTime LocalNibpTime
        {
            get
            {
                // This DateTime has Kind Unspecified, so the result of the getter is also
                // Unspecified, which matters for the UTC conversion in UtcNibpTime.
                DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0);
                // The UInt32 is widened to double for AddSeconds, so any stored value up to
                // UInt32.MaxValue yields a valid date.
                DateTime localTime = baseTime.AddSeconds(NibpTime);
                return localTime;
            }
            set
            {
                TimeSpan timeSpan = value - new DateTime(1970, 1, 1, 0, 0, 0);
                // The cast drops the fractional part of TotalSeconds, so a time 90.7 seconds after
                // the base stores 90 and reads back one whole second earlier than 90.7 would.
                NibpTime = (UInt32)timeSpan.TotalSeconds;
            }
        }

        /// <summary>
        /// Wraps LocalNibpTime: the getter converts it to UTC and the setter converts a UTC value
        /// back to local time before storing it, so NibpTime itself always holds the local-time
        /// seconds.
        /// </summary>
        public DateTime UtcNibpTime
        {
            get
            {
                // LocalNibpTime returns Kind Unspecified, which ToUniversalTime treats as local
                // time, so the result is shifted by the machine's current UTC offset.
                return LocalNibpTime.ToUniversalTime();
            }
            set
            {
                // A value of Kind Local is returned unchanged by ToLocalTime, while Utc and
                // Unspecified values are both converted as if they were UTC.
                DateTime localTime = value.ToLocalTime();
                LocalNibpTime = localTime;
            }
        }

        /// <summary>
        /// Reads and writes bit 0 of NibpStatus without disturbing the other bits.
        /// </summary>
        [OptionalMember]
        public Boolean NibpIsNew
        {
            get
            {
                return ((this.NibpStatus & NibpIsNewBit) == NibpIsNewBit);
            }
            set
            {
                // Setting true ORs the bit in and setting false ANDs with the complement mask;
                // with NibpStatus 0x0004, true gives 0x0005 and false leaves 0x0004. The UInt16
                // cast is needed because the bitwise operators on UInt16 produce an int.
                NibpStatus = (UInt16)(value ? NibpStatus | NibpIsNewBit : NibpStatus & NibpIsNewBitComp);
            }
        }

        /// <summary>
        /// Reads and writes bit 1 of NibpStatus through NibpIsSplatBit and its complement; setting
        /// true on 0x0001 gives 0x0003.
        /// </summary>
        [OptionalMember]
        public Boolean NibpIsSuspect
        {
            get
            {
                return ((this.NibpStatus & NibpIsSplatBit) == NibpIsSplatBit);
            }
            set
            {
                NibpStatus = (UInt16)(value ? NibpStatus | NibpIsSplatBit : NibpStatus & NibpIsSplatBitComp);
            }
        }

        /// <summary>
        /// Reads and writes bit 2 of NibpStatus through NibpInProgressBit and its complement;
        /// setting false on 0x0007 gives 0x0003.
        /// </summary>
        [OptionalMember]
        public Boolean NibpInProgress
        {
            get
            {
                return ((this.NibpStatus & NibpInProgressBit) == NibpInProgressBit);
            }
            set
            {
                NibpStatus = (UInt16)(value ? NibpStatus | NibpInProgressBit : NibpStatus & NibpInProgressBitComp);
            }
        }

        #endregion NIBP

        #region IBP

        /// <summary>
        /// A single display-units value covers all three IBP channels, while each channel below has
        /// its own state, source label and display format.
        /// </summary>
        [RequiredMember]
        public UInt16 IbpOriginalDisplayUnits { get; set; }

        [RequiredMember]
        public UInt16 Ibp1ChannelState { get; set; }

        /// <summary>
        /// Source labels are signed 16-bit values, unlike the unsigned channel states, here and in
        /// the respiration, heart rate and temperature groups.
        /// </summary>
        [RequiredMember]
        public Int16 Ibp1SourceLabel { get; set; }

        [OptionalMember]
        public UInt16 Ibp1DisplayFormat { get; set; }

        public UInt16 Ibp1Padding1 { get; set; } 

        [RequiredMember]
        public Byte Ibp1SystolicDataFlags { get; set; }

        [RequiredMember]
        public Byte Ibp1SystolicAlarming { get; set; }

        [RequiredMember]
        public Byte Ibp1DiastolicDataFlags { get; set; }

        [RequiredMember]
        public Byte Ibp1DiastolicAlarming { get; set; }

        [RequiredMember]
        public Byte Ibp1MapDataFlags { get; set; }

        [RequiredMember]
        public Byte Ibp1MapAlarming { get; set; }

        [RequiredMember]
        public Int16 Ibp1SystolicValue1 { get; set; }

        [RequiredMember]
        public Int16 Ibp1DiastolicValue1 { get; set; }

        [RequiredMember]
        public Int16 Ibp1MapValue1 { get; set; }

        [OptionalMember]
        public Int16 Ibp1SystolicValue2 { get; set; }

        [OptionalMember]
        public Int16 Ibp1DiastolicValue2 { get; set; }

        [OptionalMember]
        public Int16 Ibp1MapValue2 { get; set; }

        [RequiredMember]
        public UInt16 Ibp2ChannelState { get; set; }

        [RequiredMember]
        public Int16 Ibp2SourceLabel { get; set; }

        [OptionalMember]
        public UInt16 Ibp2DisplayFormat { get; set; }

        public UInt16 Ibp2Padding1 { get; set; } 

        [RequiredMember]
        public Byte Ibp2SystolicDataFlags { get; set; }

        [RequiredMember]
        public Byte Ibp2SystolicAlarming { get; set; }

        [RequiredMember]
        public Byte Ibp2DiastolicDataFlags { get; set; }

        [RequiredMember]
        public Byte Ibp2DiastolicAlarming { get; set; }

        [RequiredMember]
        public Byte Ibp2MapDataFlags { get; set; }

        [RequiredMember]
        public Byte Ibp2MapAlarming { get; set; }

        [RequiredMember]
        public Int16 Ibp2SystolicValue1 { get; set; }

        [RequiredMember]
        public Int16 Ibp2DiastolicValue1 { get; set; }

        [RequiredMember]
        public Int16 Ibp2MapValue1 { get; set; }

        [OptionalMember]
        public Int16 Ibp2SystolicValue2 { get; set; }

        [OptionalMember]
        public Int16 Ibp2DiastolicValue2 { get; set; }

        [OptionalMember]
        public Int16 Ibp2MapValue2 { get; set; }

        [RequiredMember]
        public UInt16 Ibp3ChannelState { get; set; }

        [RequiredMember]
        public Int16 Ibp3SourceLabel { get; set; }

        [OptionalMember]
        public UInt16 Ibp3DisplayFormat { get; set; }

        public UInt16 Ibp3Padding1 { get; set; }

        [RequiredMember]
        public Byte Ibp3SystolicDataFlags { get; set; }

        [RequiredMember]
        public Byte Ibp3SystolicAlarming { get; set; }

        [RequiredMember]
        public Byte Ibp3DiastolicDataFlags { get; set; }

        [RequiredMember]
        public Byte Ibp3DiastolicAlarming { get; set; }

        [RequiredMember]
        public Byte Ibp3MapDataFlags { get; set; }

        [RequiredMember]
        public Byte Ibp3MapAlarming { get; set; }

        [RequiredMember]
        public Int16 Ibp3SystolicValue1 { get; set; }

        [RequiredMember]
        public Int16 Ibp3DiastolicValue1 { get; set; }

        [RequiredMember]
        public Int16 Ibp3MapValue1 { get; set; }

        [OptionalMember]
        public Int16 Ibp3SystolicValue2 { get; set; }

        [OptionalMember]
        public Int16 Ibp3DiastolicValue2 { get; set; }

        [OptionalMember]
        public Int16 Ibp3MapValue2 { get; set; }

        #endregion IBP

        #region SpO2 & SpCo

        [RequiredMember]
        public UInt16 Spo2ChannelState { get; set; }

        [RequiredMember]
        public Byte Spo2DataFlags { get; set; }

        [RequiredMember]
        public Byte Spo2Alarming { get; set; }

        [RequiredMember]
        public Int16 Spo2SaturationValue { get; set; }

        public UInt16 Spo2Padding1 { get; set; }

        #region SpCo

        /// <summary>
        /// SpCO and SpMet each start with a Monitoring byte before their flags, alarming and value.
        /// </summary>
        [RequiredMember]
        public Byte SpCoMonitoring { get; set; }

        [RequiredMember]
        public Byte SpCoDataFlags { get; set; }

        [RequiredMember]
        public Byte SpCoAlarming { get; set; }

        [RequiredMember]
        public Int16 SpCoValue { get; set; }

        #endregion SpCo

        #region SpMet

        [RequiredMember]
        public Byte SpMetMonitoring { get; set; }

        [RequiredMember]
        public Byte SpMetDataFlags { get; set; }

        [RequiredMember]
        public Byte SpMetAlarming { get; set; }

        [RequiredMember]
        public Int16 SpMetValue { get; set; }

        #endregion SpMet




        /// <summary>
        /// The SpHb group has no Monitoring byte or channel state of its own, only flags, alarming
        /// and a single value.
        /// </summary>
        [RequiredMember]
        public Byte SpHbDataFlags { get; set; }
        [RequiredMember]
        public Byte SpHbAlarming { get; set; }
        [RequiredMember]
        public Int16 SpHbValue { get; set; }

        #endregion SpO2 & SpCO + SpMet + SpCO

        #region Respiration

        [RequiredMember]
        public UInt16 RespChannelState { get; set; }


        [RequiredMember]
        public Int16 RespSourceLabel { get; set; }

        /// <summary>
        /// Held as a 16-bit field even though the other per-value state in this group is carried in
        /// single bytes.
        /// </summary>
        [RequiredMember]
        public UInt16 RespNoBreathAlarmActive { get; set; }

        [RequiredMember]
        public Byte RespDataFlags { get; set; }

        [RequiredMember]
        public Byte RespAlarming { get; set; }

        [RequiredMember]
        public Int16 RespValue { get; set; }

        public UInt16 RespPadding1 { get; set; } 

        #endregion Respiration

        #region Heart Rate
        
        [RequiredMember]
        public UInt16 HeartRateChannelState { get; set; }

        [RequiredMember]
        public Int16 HeartRateSourceLabel { get; set; }

        [RequiredMember]
        public Byte HeartRateDataFlags { get; set; }

        [RequiredMember]
        public Byte HeartRateAlarming { get; set; }

        [RequiredMember]
        public Int16 HeartRateValue { get; set; }

        public UInt16 HeartRatePadding1 { get; set; } 

        #endregion

        #region Temperature

        [RequiredMember]
        public UInt16 TemperatureOriginalDisplayUnits { get; set; }

        [RequiredMember]
        public UInt16 Temperature1ChannelState { get; set; }

        [RequiredMember]
        public Int16 Temperature1SourceLabel { get; set; }

        [RequiredMember]
        public Byte Temperature1DataFlags { get; set; }

        [RequiredMember]
        public Byte Temperature1Alarming { get; set; }

        [RequiredMember]
        public Int16 Temperature1Value1 { get; set; }

        [OptionalMember]
        public Int16 Temperature1Value2 { get; set; }

        [RequiredMember]
        public UInt16 Temperature2ChannelState { get; set; }

        [RequiredMember]
        public Int16 Temperature2SourceLabel { get; set; }

        [RequiredMember]
        public Byte Temperature2DataFlags { get; set; }

        [RequiredMember]
        public Byte Temperature2Alarming { get; set; }

        [RequiredMember]
        public Int16 Temperature2Value1 { get; set; }

        [OptionalMember]
        public Int16 Temperature2Value2 { get; set; }

        /// <summary>
        /// The delta channel has no source label and, unlike the two temperature channels, no
        /// display-units field is repeated for it.
        /// </summary>
        [RequiredMember]
        public UInt16 TemperatureDeltaChannelState { get; set; }

        [RequiredMember]
        public Byte TemperatureDeltaDataFlags { get; set; }

        [RequiredMember]
        public Byte TemperatureDeltaAlarming { get; set; }

        [RequiredMember]
        public Int16 TemperatureDeltaValue1 { get; set; }

        [OptionalMember]
        public Int16 TemperatureDeltaValue2 { get; set; }

        #endregion Temperature

        #endregion Waveform Specific Trend Elements

        #region End Padding

        public UInt16 EndPadding { get; set; }

        #endregion End Padding
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Stores the container exactly as passed; every other property starts at its type default,
        /// so all values, flags and NibpStatus are zero until set.
        /// </summary>
        public TrendDataElement(DomainDataRecord container)
        {
            Container = container;

            // Allocating the array here means PatientModePadding is never null on a freshly built
            // element, and it starts as three zero bytes.
            PatientModePadding = new Byte[3];
        }
 
        #endregion Constructor
    }
}
