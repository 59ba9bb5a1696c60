using System;
using System.Globalization;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
    /// <summary>
    /// Maps TrendDataElement to and from the Trend XML element. It writes only the current nested
    /// layout, and reads that layout as well as the two older flat layouts, chosen by
    /// TdrProperties.XmlFileVersion.
    /// </summary>
    public class TrendDataElementXmlMapper : XmlBase
    {
        /// <summary>
        /// Element names of the nested layout that ToXml writes and FromXmlV4Plus reads. Changing
        /// any of these texts changes the file format: the reader looks children up by name, and
        /// XElement.Element returns null for a name it cannot find, so older files would no longer
        /// be matched.
        /// </summary>
        public const string XNameTrend             = "Trend";
        /// <summary>
        /// FromXmlV3 also reads the patient mode under this constant, because the abbreviated name
        /// has the same text, PatMode.
        /// </summary>
        public const string XNamePatientMode       = "PatMode";
        /// <summary>
        /// LtaState is written only when OptionalXml is on, and the V4 reader falls back to "0" for
        /// it, so files written without it read as state 0.
        /// </summary>
        public const string XNameLtaState          = "LtaState";

        /// <summary>
        /// ChanNum and Type are attribute names, not element names. ChanNum sits on each Ibp
        /// element and Type on each Temp element, and FromXmlV4Plus dispatches on them to pick the
        /// channel.
        /// </summary>
        public const string XNameChanNum           = "ChanNum";
        public const string XNameType              = "Type";
        public const string XNameChanState         = "ChanState";
        /// <summary>
        /// TrendData groups DataStatus, Alarm, Val and the optional Val2 and Val3 for one
        /// measurement. NIBP and each IBP channel carry three of them, one each under Sys, Dia and
        /// Map.
        /// </summary>
        public const string XNameTrendData         = "TrendData";
        public const string XNameDataStatus        = "DataStatus";
        public const string XNameAlarm             = "Alarm";
        /// <summary>
        /// Units is used as an attribute on the Val element, not as a child element, so the readers
        /// fetch it with GetUshortAttr on tdata.Element(Val).
        /// </summary>
        public const string XNameUnits             = "Units";
        public const string XNameVal               = "Val";
        /// <summary>
        /// Val2 and Val3 are written only when OptionalXml is on, and Val3 only for Etco2 and
        /// Fico2. A reader that finds neither stores 0.
        /// </summary>
        public const string XNameVal2              = "Val2";
        public const string XNameVal3              = "Val3";

        /// <summary>
        /// Monitor element names. Each of these appears once directly under Trend, except Ibp and
        /// Temp, which ToXml writes three times each with a distinguishing attribute.
        /// </summary>
        public const string XNameEtco2             = "Etco2";
        public const string XNameFico2             = "Fico2";
        public const string XNameNibp              = "Nibp";
        public const string XNameIbp               = "Ibp";
        public const string XNameSpo2              = "Spo2";
        /// <summary>
        /// SpCo, SpMet and SpHb are not children of Trend; ToXml nests them inside the Spo2
        /// element, and the reader looks for them there.
        /// </summary>
        public const string XNameSpCo              = "SpCo";
        public const string XNameSpMet             = "SpMet";
        public const string XNameSpHb              = "SpHb";
        public const string XNameResp              = "Resp";
        public const string XNameHr                = "Hr";
        public const string XNameTemp              = "Temp";
        /// <summary>
        /// Sys, Dia and Map are the three measurement children of the Nibp element and of each Ibp
        /// element.
        /// </summary>
        public const string XNameSys               = "Sys";
        public const string XNameDia               = "Dia";
        public const string XNameMap               = "Map";

        /// <summary>
        /// Monitoring is a child of SpCo and SpMet only; SpHb is written without it.
        /// </summary>
        public const string XNameMonitoring        = "Monitoring";
        /// <summary>
        /// DispForm appears on Nibp and on each Ibp element, while DispFlag appears only on Fico2.
        /// All of them are written only when OptionalXml is on.
        /// </summary>
        public const string XNameDispForm          = "DispForm";
        public const string XNameDispFlag          = "DispFlag";
        /// <summary>
        /// SrcLabel is written on each Ibp element, on Resp, on Hr and on each Temp element. For
        /// Temp it holds the integer of SourceLabel.GetTempEnum, or a fixed -2 for the delta
        /// channel.
        /// </summary>
        public const string XNameSrcLabel          = "SrcLabel";
        public const string XNameNoBreathAlarmActive = "NoBreathAlarmActive";
        /// <summary>
        /// Time, IsNew, IsSuspect and InProg are used only on the Nibp element. Time is always
        /// written; the three booleans only when OptionalXml is on.
        /// </summary>
        public const string XNameTime              = "Time";
        public const string XNameIsNew             = "IsNew";
        public const string XNameIsSuspect         = "IsSuspect";
        public const string XNameInProg            = "InProg";

        //
        // TempType 
        public const ushort TempTypeChannel1         = 1; 
        /// <summary>
        /// With TempTypeChannel1, these are the only Type values that FromXmlV4Plus acts on; a Temp
        /// element with any other Type is skipped. They are ushort while the reader switches on an
        /// int, which compiles because the constants convert implicitly.
        /// </summary>
        public const ushort TempTypeChannel2         = 2; 
        public const ushort TempTypeChannelDelta     = 3; 

        //
        // DataStatus Values
        // DataStatusMin .. DataStatusMax
        public const byte DataStatusMin                 = 0;
        public const byte DataStatusValid               = 0;
        /// <summary>
        /// DataStatusInvalid is also the value that ToXmlDataStatus writes in place of any status
        /// outside the range.
        /// </summary>
        public const byte DataStatusInvalid             = 1;
        public const byte DataStatusUnder               = 2;
        public const byte DataStatusOver                = 3;

        /// <summary>
        /// DataStatusMin equals DataStatusValid (0) and DataStatusMax equals DataStatusOver (3), so
        /// the range check in ToXmlDataStatus covers exactly the four named statuses. A new status
        /// above 3 would be written as Invalid unless DataStatusMax is raised with it.
        /// </summary>
        public const byte DataStatusMax                 = 3;


        //
        // Old XML Names
        //
        public const string XNameTrend_v3             = "Trend";
        /// <summary>
        /// Abbreviated flat names, read only by FromXmlV3, where each field is a direct child of
        /// the Trend element. This constant and XNameTrend_v3 have the same text as their
        /// nested-layout counterparts, and the V3 reader uses XNamePatientMode itself.
        /// </summary>
        public const string XNamePatientMode_v3       = "PatMode";
        /// <summary>
        /// In both flat layouts, one units value covers Etco2 and Fico2 together, unlike the nested
        /// layout, where a copy rides on each Val.
        /// </summary>
        public const string XNameCo2OriginalDisplayUnits_v3 = "Co2OrigDispUnits";
        public const string XNameEtco2ChannelState_v3 = "Etco2ChanState";
        /// <summary>
        /// The Flags names feed the DataFlags fields. The flat readers store them with byte.Parse
        /// and no range check, whereas ToXml clamps the same fields through ToXmlDataStatus.
        /// </summary>
        public const string XNameEtco2DataFlags_v3    = "Etco2Flags"; 
        public const string XNameEtco2Alarming_v3     = "Etco2Alarm";
        public const string XNameEtco2Value1_v3       = "Etco2Val1";
        public const string XNameEtco2Value2_v3       = "Etco2Val2";
        public const string XNameEtco2Value3_v3       = "Etco2Val3";
        public const string XNameFico2ChannelState_v3 = "Fico2ChanState";
        public const string XNameFico2DataFlags_v3    = "Fico2Flags";
        public const string XNameFico2Alarming_v3     = "Fico2Alarm";
        public const string XNameFico2Value1_v3       = "Fico2Val1";
        public const string XNameFico2Value2_v3       = "Fico2Val2";
        public const string XNameFico2Value3_v3       = "Fico2Val3";
        public const string XNameNibpOriginalDisplayUnits_v3 = "NibpOrigDispUnits";
        public const string XNameNibpDisplayFormat_v3 = "NibpDispForm";
        /// <summary>
        /// NibpTime has the same text in the abbreviated list and in the verbose list below.
        /// </summary>
        public const string XNameNibpTime_v3          = "NibpTime";
        public const string XNameNibpChannelState_v3  = "NibpChanState";
        public const string XNameNibpStatus_v3        = "NibpStat";
        public const string XNameNibpSystolicDataFlags_v3 = "NibpSysFlags";
        public const string XNameNibpSystolicAlarming_v3  = "NibpSysAlarm";
        public const string XNameNibpDiastolicDataFlags_v3 = "NibpDiaFlags";
        public const string XNameNibpDiastolicAlarming_v3  = "NibpDiaAlarm";
        public const string XNameNibpMapDataFlags_v3  = "NibpMapFlags";
        public const string XNameNibpMapAlarming_v3   = "NibpMapAlarm";
        public const string XNameNibpSystolicValue1_v3 = "NibpSysVal1";
        public const string XNameNibpDiastolicValue1_v3 = "NibpDiaVal1";
        public const string XNameNibpMapValue1_v3     = "NibpMapVal1";
        public const string XNameNibpSystolicValue2_v3 = "NibpSysVal2";
        public const string XNameNibpDiastolicValue2_v3 = "NibpDiaVal2";
        public const string XNameNibpMapValue2_v3     = "NibpMapVal2";
        public const string XNameIbpOriginalDisplayUnits_v3 = "IbpOrigDispUnits";
        /// <summary>
        /// In the flat layouts, each IBP channel has its own prefixed set of names, whereas the
        /// nested layout reuses one set and tells the channels apart by the ChanNum attribute.
        /// </summary>
        public const string XNameIbp1ChannelState_v3  = "Ibp1ChanState"; 
        public const string XNameIbp1SourceLabel_v3   = "Ibp1SrcLabel";
        public const string XNameIbp1DisplayFormat_v3 = "Ibp1DispForm";
        public const string XNameIbp1SystolicDataFlags_v3 = "Ibp1SysFlags";
        public const string XNameIbp1SystolicAlarming_v3  = "Ibp1SysAlarm";
        public const string XNameIbp1DiastolicDataFlags_v3 = "Ibp1DiaFlags";
        public const string XNameIbp1DiastolicAlarming_v3  = "Ibp1DiaAlarm";
        public const string XNameIbp1MapDataFlags_v3  = "Ibp1MapFlags";
        public const string XNameIbp1MapAlarming_v3   = "Ibp1MapAlarm";
        public const string XNameIbp1SystolicValue1_v3 = "Ibp1SysVal1";
        public const string XNameIbp1DiastolicValue1_v3 = "Ibp1DiaVal1";
        public const string XNameIbp1MapValue1_v3     = "Ibp1MapVal1";
        public const string XNameIbp1SystolicValue2_v3 = "Ibp1SysVal2";
        public const string XNameIbp1DiastolicValue2_v3 = "Ibp1DiaVal2";
        public const string XNameIbp1MapValue2_v3     = "Ibp1MapVal2";
        public const string XNameIbp2ChannelState_v3  = "Ibp2ChanState";
        public const string XNameIbp2SourceLabel_v3   = "Ibp2SrcLabel";
        public const string XNameIbp2DisplayFormat_v3 = "Ibp2DispForm";
        public const string XNameIbp2SystolicDataFlags_v3 = "Ibp2SysFlags";
        public const string XNameIbp2SystolicAlarming_v3  = "Ibp2SysAlarm";
        public const string XNameIbp2DiastolicDataFlags_v3 = "Ibp2DiaFlags";
        public const string XNameIbp2DiastolicAlarming_v3  = "Ibp2DiaAlarm";
        public const string XNameIbp2MapDataFlags_v3  = "Ibp2MapFlags";
        public const string XNameIbp2MapAlarming_v3   = "Ibp2MapAlarm";
        public const string XNameIbp2SystolicValue1_v3 = "Ibp2SysVal1";
        public const string XNameIbp2DiastolicValue1_v3 = "Ibp2DiaVal1";
        public const string XNameIbp2MapValue1_v3     = "Ibp2MapVal1";
        public const string XNameIbp2SystolicValue2_v3 = "Ibp2SysVal2";
        public const string XNameIbp2DiastolicValue2_v3 = "Ibp2DiaVal2";
        public const string XNameIbp2MapValue2_v3     = "Ibp2MapVal2";
        public const string XNameIbp3ChannelState_v3  = "Ibp3ChanState";
        public const string XNameIbp3SourceLabel_v3   = "Ibp3SrcLabel";
        public const string XNameIbp3DisplayFormat_v3 = "Ibp3DispForm";
        public const string XNameIbp3SystolicDataFlags_v3 = "Ibp3SysFlags";
        public const string XNameIbp3SystolicAlarming_v3  = "Ibp3SysAlarm";
        public const string XNameIbp3DiastolicDataFlags_v3 = "Ibp3DiaFlags";
        public const string XNameIbp3DiastolicAlarming_v3  = "Ibp3DiaAlarm";
        public const string XNameIbp3MapDataFlags_v3  = "Ibp3MapFlags";
        public const string XNameIbp3MapAlarming_v3   = "Ibp3MapAlarm";
        public const string XNameIbp3SystolicValue1_v3 = "Ibp3SysVal1";
        public const string XNameIbp3DiastolicValue1_v3 = "Ibp3DiaVal1";
        public const string XNameIbp3MapValue1_v3     = "Ibp3MapVal1";
        public const string XNameIbp3SystolicValue2_v3 = "Ibp3SysVal2";
        public const string XNameIbp3DiastolicValue2_v3 = "Ibp3DiaVal2";
        public const string XNameIbp3MapValue2_v3     = "Ibp3MapVal2";
        public const string XNameSpo2ChannelState_v3  = "Spo2ChanState";
        public const string XNameSpo2DataFlags_v3     = "Spo2Flags";
        public const string XNameSpo2Alarming_v3      = "Spo2Alarm";
        /// <summary>
        /// The flat layouts have no names for SpCo, SpMet or SpHb, so the old readers leave those
        /// fields at their constructor defaults.
        /// </summary>
        public const string XNameSpo2SaturationValue_v3 = "Spo2SatVal";
        public const string XNameRespChannelState_v3  = "RespChanState";
        public const string XNameRespSourceLabel_v3   = "RespSrcLabel";
        /// <summary>
        /// This name has the same text in the abbreviated and verbose lists, and both flat readers
        /// pass it as a string literal.
        /// </summary>
        public const string XNameRespNoBreathAlarmActive_v3 = "RespNoBreathAlarmActive";
        public const string XNameRespDataFlags_v3     = "RespFlags";
        public const string XNameRespAlarming_v3      = "RespAlarm";
        public const string XNameRespValue_v3         = "RespVal";
        public const string XNameHeartRateChannelState_v3 = "HRChanState";
        public const string XNameHeartRateSourceLabel_v3  = "HRSrcLabel";
        public const string XNameHeartRateDataFlags_v3    = "HRFlags";
        public const string XNameHeartRateAlarming_v3     = "HRAlarm";
        public const string XNameHeartRateValue_v3        =  "HRVal";
        /// <summary>
        /// One temperature units value covers channel 1, channel 2 and the delta channel.
        /// </summary>
        public const string XNameTemperatureOriginalDisplayUnits_v3 = "TempOrigDispUnits";
        public const string XNameTemperature1ChannelState_v3 = "Temp1ChanState";
        public const string XNameTemperature1SourceLabel_v3 = "Temp1SrcLabel";
        public const string XNameTemperature1DataFlags_v3   = "Temp1Flags";
        public const string XNameTemperature1Alarming_v3    = "Temp1Alarm";
        public const string XNameTemperature1Value1_v3      = "Temp1Val1";
        public const string XNameTemperature1Value2_v3      = "Temp1Val2";
        public const string XNameTemperature2ChannelState_v3 = "Temp2ChanState";
        public const string XNameTemperature2SourceLabel_v3 = "Temp2SrcLabel";
        public const string XNameTemperature2DataFlags_v3 = "Temp2Flags";
        public const string XNameTemperature2Alarming_v3  = "Temp2Alarm";
        public const string XNameTemperature2Value1_v3    = "Temp2Val1";
        public const string XNameTemperature2Value2_v3    = "Temp2Val2";
        /// <summary>
        /// The delta channel has no source label name here, matching the absence of a delta source
        /// label field in the readers.
        /// </summary>
        public const string XNameTemperatureDeltaChannelState_v3 = "TempDeltaChanState";
        public const string XNameTemperatureDeltaDataFlags_v3 = "TempDeltaFlags";
        public const string XNameTemperatureDeltaAlarming_v3  = "TempDeltaAlarm";
        public const string XNameTemperatureDeltaValue1_v3    = "TempDeltaVal1";
        public const string XNameTemperatureDeltaValue2_v3    = "TempDeltaVal2";


        //
        // Old, old XML Names
        //
        public const string XNamePatientMode_v2          = "PatientMode";
        /// <summary>
        /// Verbose flat names, read only by FromXmlV2Minus when XmlFileVersion is 2 or lower. This
        /// list has no Trend name of its own, and its patient mode name differs from the one used
        /// by the other two layouts.
        /// </summary>
        public const string XNameCo2OriginalDisplayUnits_v2 = "Co2OriginalDisplayUnits";
        public const string XNameEtco2ChannelState_v2    = "Etco2ChannelState";
        public const string XNameEtco2DataFlags_v2       = "Etco2DataFlags"; 
        public const string XNameEtco2Alarming_v2        = "Etco2Alarming";
        public const string XNameEtco2Value1_v2          = "Etco2Value1";
        public const string XNameEtco2Value2_v2          = "Etco2Value2";
        public const string XNameEtco2Value3_v2          = "Etco2Value3";
        public const string XNameFico2ChannelState_v2    = "Fico2ChannelState";
        public const string XNameFico2DataFlags_v2       = "Fico2DataFlags";
        public const string XNameFico2Alarming_v2        = "Fico2Alarming";
        public const string XNameFico2Value1_v2          = "Fico2Value1";
        public const string XNameFico2Value2_v2          = "Fico2Value2";
        public const string XNameFico2Value3_v2          = "Fico2Value3";
        public const string XNameNibpOriginalDisplayUnits_v2 = "NibpOriginalDisplayUnits";
        public const string XNameNibpDisplayFormat_v2    = "NibpDisplayFormat";
        /// <summary>
        /// Same text as XNameNibpTime_v3; FromXmlV2Minus reads it through a literal rather than
        /// through this constant.
        /// </summary>
        public const string XNameNibpTime_v2             = "NibpTime";
        public const string XNameNibpChannelState_v2     = "NibpChannelState";
        /// <summary>
        /// NibpStatus is parsed as hexadecimal by FromXmlV2Minus, as in the abbreviated layout.
        /// </summary>
        public const string XNameNibpStatus_v2           = "NibpStatus";
        public const string XNameNibpSystolicDataFlags_v2 = "NibpSystolicDataFlags";
        public const string XNameNibpSystolicAlarming_v2  = "NibpSystolicAlarming";
        public const string XNameNibpDiastolicDataFlags_v2 = "NibpDiastolicDataFlags";
        public const string XNameNibpDiastolicAlarming_v2  = "NibpDiastolicAlarming";
        public const string XNameNibpMapDataFlags_v2     = "NibpMapDataFlags";
        public const string XNameNibpMapAlarming_v2      = "NibpMapAlarming";
        public const string XNameNibpSystolicValue1_v2   = "NibpSystolicValue1";
        public const string XNameNibpDiastolicValue1_v2  = "NibpDiastolicValue1";
        public const string XNameNibpMapValue1_v2        = "NibpMapValue1";
        public const string XNameNibpSystolicValue2_v2   = "NibpSystolicValue2";
        public const string XNameNibpDiastolicValue2_v2  = "NibpDiastolicValue2";
        public const string XNameNibpMapValue2_v2        = "NibpMapValue2";
        public const string XNameIbpOriginalDisplayUnits_v2 = "IbpOriginalDisplayUnits";
        /// <summary>
        /// Each IBP channel has a full set of verbose names, mirroring the abbreviated Ibp names
        /// one for one.
        /// </summary>
        public const string XNameIbp1ChannelState_v2     = "Ibp1ChannelState"; 
        public const string XNameIbp1SourceLabel_v2      = "Ibp1SourceLabel";
        public const string XNameIbp1DisplayFormat_v2    = "Ibp1DisplayFormat";
        public const string XNameIbp1SystolicDataFlags_v2 = "Ibp1SystolicDataFlags";
        public const string XNameIbp1SystolicAlarming_v2  = "Ibp1SystolicAlarming";
        public const string XNameIbp1DiastolicDataFlags_v2 = "Ibp1DiastolicDataFlags";
        public const string XNameIbp1DiastolicAlarming_v2  = "Ibp1DiastolicAlarming";
        public const string XNameIbp1MapDataFlags_v2     = "Ibp1MapDataFlags";
        public const string XNameIbp1MapAlarming_v2      = "Ibp1MapAlarming";
        public const string XNameIbp1SystolicValue1_v2   = "Ibp1SystolicValue1";
        public const string XNameIbp1DiastolicValue1_v2  = "Ibp1DiastolicValue1";
        public const string XNameIbp1MapValue1_v2        = "Ibp1MapValue1";
        public const string XNameIbp1SystolicValue2_v2   = "Ibp1SystolicValue2";
        public const string XNameIbp1DiastolicValue2_v2  = "Ibp1DiastolicValue2";
        public const string XNameIbp1MapValue2_v2        = "Ibp1MapValue2";
        public const string XNameIbp2ChannelState_v2     = "Ibp2ChannelState";
        public const string XNameIbp2SourceLabel_v2      = "Ibp2SourceLabel";
        public const string XNameIbp2DisplayFormat_v2    = "Ibp2DisplayFormat";
        public const string XNameIbp2SystolicDataFlags_v2 = "Ibp2SystolicDataFlags";
        public const string XNameIbp2SystolicAlarming_v2  = "Ibp2SystolicAlarming";
        public const string XNameIbp2DiastolicDataFlags_v2 = "Ibp2DiastolicDataFlags";
        public const string XNameIbp2DiastolicAlarming_v2  = "Ibp2DiastolicAlarming";
        public const string XNameIbp2MapDataFlags_v2     = "Ibp2MapDataFlags";
        public const string XNameIbp2MapAlarming_v2      = "Ibp2MapAlarming";
        public const string XNameIbp2SystolicValue1_v2   = "Ibp2SystolicValue1";
        public const string XNameIbp2DiastolicValue1_v2  = "Ibp2DiastolicValue1";
        public const string XNameIbp2MapValue1_v2        = "Ibp2MapValue1";
        public const string XNameIbp2SystolicValue2_v2   = "Ibp2SystolicValue2";
        public const string XNameIbp2DiastolicValue2_v2  = "Ibp2DiastolicValue2";
        public const string XNameIbp2MapValue2_v2        = "Ibp2MapValue2";
        public const string XNameIbp3ChannelState_v2     = "Ibp3ChannelState";
        public const string XNameIbp3SourceLabel_v2      = "Ibp3SourceLabel";
        public const string XNameIbp3DisplayFormat_v2    = "Ibp3DisplayFormat";
        public const string XNameIbp3SystolicDataFlags_v2 = "Ibp3SystolicDataFlags";
        public const string XNameIbp3SystolicAlarming_v2  = "Ibp3SystolicAlarming";
        public const string XNameIbp3DiastolicDataFlags_v2 = "Ibp3DiastolicDataFlags";
        public const string XNameIbp3DiastolicAlarming_v2  = "Ibp3DiastolicAlarming";
        public const string XNameIbp3MapDataFlags_v2     = "Ibp3MapDataFlags";
        public const string XNameIbp3MapAlarming_v2      = "Ibp3MapAlarming";
        public const string XNameIbp3SystolicValue1_v2   = "Ibp3SystolicValue1";
        public const string XNameIbp3DiastolicValue1_v2  = "Ibp3DiastolicValue1";
        public const string XNameIbp3MapValue1_v2        = "Ibp3MapValue1";
        public const string XNameIbp3SystolicValue2_v2   = "Ibp3SystolicValue2";
        public const string XNameIbp3DiastolicValue2_v2  = "Ibp3DiastolicValue2";
        public const string XNameIbp3MapValue2_v2        = "Ibp3MapValue2";
        /// <summary>
        /// SpO2 in the verbose layout holds only the saturation reading.
        /// </summary>
        public const string XNameSpo2ChannelState_v2     = "Spo2ChannelState";
        public const string XNameSpo2DataFlags_v2        = "Spo2DataFlags";
        public const string XNameSpo2Alarming_v2         = "Spo2Alarming";
        public const string XNameSpo2SaturationValue_v2  = "Spo2SaturationValue";
        public const string XNameRespChannelState_v2     = "RespChannelState";
        public const string XNameRespSourceLabel_v2      = "RespSourceLabel";
        public const string XNameRespNoBreathAlarmActive_v2 = "RespNoBreathAlarmActive";
        public const string XNameRespDataFlags_v2        = "RespDataFlags";
        public const string XNameRespAlarming_v2         = "RespAlarming";
        public const string XNameRespValue_v2            = "RespValue";
        public const string XNameHeartRateChannelState_v2 = "HeartRateChannelState";
        public const string XNameHeartRateSourceLabel_v2  = "HeartRateSourceLabel";
        public const string XNameHeartRateDataFlags_v2    = "HeartRateDataFlags";
        public const string XNameHeartRateAlarming_v2     = "HeartRateAlarming";
        public const string XNameHeartRateValue_v2        =  "HeartRateValue";
        public const string XNameTemperatureOriginalDisplayUnits_v2 = "TemperatureOriginalDisplayUnits";
        /// <summary>
        /// The temperature channels follow the same per-channel pattern, with one shared units name
        /// above.
        /// </summary>
        public const string XNameTemperature1ChannelState_v2   = "Temperature1ChannelState";
        public const string XNameTemperature1SourceLabel_v2    = "Temperature1SourceLabel";
        public const string XNameTemperature1DataFlags_v2      = "Temperature1DataFlags";
       public const string XNameTemperature1Alarming_v2        = "Temperature1Alarming";
        public const string XNameTemperature1Value1_v2          = "Temperature1Value1";
        public const string XNameTemperature1Value2_v2          = "Temperature1Value2";
        public const string XNameTemperature2ChannelState_v2    = "Temperature2ChannelState";
        public const string XNameTemperature2SourceLabel_v2     = "Temperature2SourceLabel";
        public const string XNameTemperature2DataFlags_v2       = "Temperature2DataFlags";
        public const string XNameTemperature2Alarming_v2        = "Temperature2Alarming";
        public const string XNameTemperature2Value1_v2          = "Temperature2Value1";
        public const string XNameTemperature2Value2_v2          = "Temperature2Value2";
        public const string XNameTemperatureDeltaChannelState_v2 = "TemperatureDeltaChannelState";
        public const string XNameTemperatureDeltaDataFlags_v2   = "TemperatureDeltaDataFlags";
        public const string XNameTemperatureDeltaAlarming_v2    = "TemperatureDeltaAlarming";
        public const string XNameTemperatureDeltaValue1_v2      = "TemperatureDeltaValue1";
        public const string XNameTemperatureDeltaValue2_v2      = "TemperatureDeltaValue2";


        //
        // ChannelState Values
        // ChannelStateOn .. ChannelStateMax
        public const ushort ChannelStateOn            = 0;
        /// <summary>
        /// ChannelStateOff serves as the fallback in three ways: ToXmlChannelState writes it for
        /// any out-of-range state, the V4 reader passes it as the default for a missing ChanState,
        /// and the null-xml path sets every channel to it.
        /// </summary>
        public const ushort ChannelStateOff           = 1;
        /// <summary>
        /// ChannelStateOffString is the text form of ChannelStateOff and must be kept equal to it
        /// if that value changes.
        /// </summary>
        public const string ChannelStateOffString    = "1";
        public const ushort ChannelStateError         = 2;
        public const ushort ChannelStateSelfTest      = 3;
        public const ushort ChannelStateServiceMode   = 4;

        /// <summary>
        /// ChannelStateMax has the same value as ChannelStateServiceMode; ToXmlChannelState tests
        /// against ServiceMode.
        /// </summary>
        public const ushort ChannelStateMax           = 4;

        //
        // ToXml: maps TrendDataElement to XML
        //
        public static XElement ToXml(TrendDataElement dobj)
        {
            // Builds a detached tree that the caller attaches or saves. dobj is dereferenced
            // without a check, so a null dobj throws NullReferenceException on the next line. LINQ
            // to XML turns numeric and bool content into invariant text such as 12 or true.
            XElement xml = new XElement(XNameTrend);
            // PatientMode is always written as stored. When FromXmlV4Plus reads it back, any value
            // other than 0, 1 or 2 becomes 99.
            xml.Add(new XElement(XNamePatientMode, dobj.PatientMode));
            // Every element guarded by OptionalXml is read back with a default (0 or false) when
            // absent. Turning the flag off therefore loses those values on a round trip; it does
            // not break the reader.
            if (TdrProperties.OptionalXml) 
                xml.Add(new XElement(XNameLtaState, dobj.LtaState));

            // These four locals are reassigned for every section. Each new element is added to its
            // parent before the variable is pointed at the next one, so a reused name never drops
            // an element.
            XElement mon, val, tdata, ibp;

            // ETCO2
            mon = new XElement(XNameEtco2);
            // ChanState is written before TrendData, but the V4 reader finds every child by name,
            // so it does not depend on the order of children within a monitor element.
            mon.Add(new XElement(XNameChanState, ToXmlChannelState(dobj.Etco2ChannelState)));
            tdata = new XElement(XNameTrendData); 
            // The value stored as Etco2DataFlags is written under the DataStatus name after
            // clamping, and the reader does not clamp. A stored 9 is written as 1, so it reads
            // back as 1.
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.Etco2DataFlags)));
            // Alarm values are written raw, with no range check, unlike channel state and data
            // status.
            tdata.Add(new XElement(XNameAlarm, dobj.Etco2Alarming));
            // Value1 becomes the text of Val, and the Units attribute is then added to that same
            // Val element.
            val = new XElement(XNameVal, dobj.Etco2Value1);
            // Co2 units are written on both Etco2 and Fico2. On reading, Fico2's copy is applied
            // last.
            val.Add(new XAttribute(XNameUnits, dobj.Co2OriginalDisplayUnits));
            tdata.Add(val);
            // Without OptionalXml, Val2 and Val3 are omitted and read back as 0, so Etco2Value2
            // and Etco2Value3 do not survive a round trip.
            if (TdrProperties.OptionalXml)
            {
                tdata.Add(new XElement(XNameVal2, dobj.Etco2Value2));
                tdata.Add(new XElement(XNameVal3, dobj.Etco2Value3));
            }
            mon.Add(tdata);
            xml.Add(mon);

            // FICO2
            mon = new XElement(XNameFico2);
            mon.Add(new XElement(XNameChanState, ToXmlChannelState(dobj.Fico2ChannelState)));
            if (TdrProperties.OptionalXml) 
                mon.Add(ValidXmlBool(XNameDispFlag, dobj.Fico2Display, false));
            tdata = new XElement(XNameTrendData); 
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.Fico2DataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.Fico2Alarming));
            val = new XElement(XNameVal, dobj.Fico2Value1);
            val.Add(new XAttribute(XNameUnits, dobj.Co2OriginalDisplayUnits));
            tdata.Add(val);
            if (TdrProperties.OptionalXml)
            {
                tdata.Add(new XElement(XNameVal2, dobj.Fico2Value2));
                tdata.Add(new XElement(XNameVal3, dobj.Fico2Value3));
            }
            mon.Add(tdata);
            xml.Add(mon);

            // NIBP
            mon = new XElement(XNameNibp);
            if (TdrProperties.OptionalXml)
                mon.Add(new XElement(XNameDispForm, dobj.NibpDisplayFormat));
            mon.Add(new XElement(XNameChanState, ToXmlChannelState(dobj.NibpChannelState)));

            // The pattern gives two fractional-second digits. For example, 14:03:07.456 is written
            // as "14:03:07.45", so a round trip loses below a hundredth of a second. The same
            // pattern is parsed by the older readers.
            mon.Add(new XElement(XNameTime, dobj.LocalNibpTime.ToString(@"yyyy-MM-ddTHH:mm:ss.ff", CultureInfo.InvariantCulture)));
            if (TdrProperties.OptionalXml)
            {
                // IsNew, IsSuspect and InProg are written as booleans and read back as false when
                // absent.
                mon.Add(new XElement(XNameIsNew, dobj.NibpIsNew));
                mon.Add(new XElement(XNameIsSuspect, dobj.NibpIsSuspect));
                mon.Add(new XElement(XNameInProg, dobj.NibpInProgress));
            }

            // Systolic
            ibp = new XElement(XNameSys);
            tdata = new XElement(XNameTrendData);
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.NibpSystolicDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.NibpSystolicAlarming));
            val = new XElement(XNameVal, dobj.NibpSystolicValue1);
            // Sys, Dia and Map each carry the same NIBP units. On reading, the last one present
            // wins.
            val.Add(new XAttribute(XNameUnits, dobj.NibpOriginalDisplayUnits));
            tdata.Add(val);
            if (TdrProperties.OptionalXml)
                tdata.Add(new XElement(XNameVal2, dobj.NibpSystolicValue2));
            ibp.Add(tdata);
            mon.Add(ibp);
            // Diastolic
            ibp = new XElement(XNameDia);
            tdata = new XElement(XNameTrendData);
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.NibpDiastolicDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.NibpDiastolicAlarming));
            val = new XElement(XNameVal, dobj.NibpDiastolicValue1);
            val.Add(new XAttribute(XNameUnits, dobj.NibpOriginalDisplayUnits));
            tdata.Add(val);
            if (TdrProperties.OptionalXml)
                tdata.Add(new XElement(XNameVal2, dobj.NibpDiastolicValue2));
            ibp.Add(tdata);
            mon.Add(ibp);
            // Mean Artierial Pressure
            ibp = new XElement(XNameMap);
            tdata = new XElement(XNameTrendData);
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.NibpMapDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.NibpMapAlarming));
            val = new XElement(XNameVal, dobj.NibpMapValue1);
            val.Add(new XAttribute(XNameUnits, dobj.NibpOriginalDisplayUnits));
            tdata.Add(val);
            if (TdrProperties.OptionalXml)
                tdata.Add(new XElement(XNameVal2, dobj.NibpMapValue2));
            ibp.Add(tdata);
            mon.Add(ibp);

            // The Nibp element is attached only after all three measurement children have been
            // added to it.
            xml.Add(mon);

            // IBP
            mon = new XElement(XNameIbp);
            // The channel number goes on the Ibp element itself. FromXmlV4Plus dispatches on it,
            // and a number outside 1 to 3 would be ignored there.
            mon.Add(new XAttribute(XNameChanNum, 1));
            if (TdrProperties.OptionalXml)
                mon.Add(new XElement(XNameDispForm, dobj.Ibp1DisplayFormat));
            mon.Add(new XElement(XNameChanState, ToXmlChannelState(dobj.Ibp1ChannelState)));
            // The IBP source label is written as the raw stored number and read back with
            // GetShortValue, without the enum conversion used for temperature labels.
            mon.Add(new XElement(XNameSrcLabel, dobj.Ibp1SourceLabel));
            // Systolic
            ibp = new XElement(XNameSys);
            tdata = new XElement(XNameTrendData);
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.Ibp1SystolicDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.Ibp1SystolicAlarming));
            val = new XElement(XNameVal, dobj.Ibp1SystolicValue1);
            val.Add(new XAttribute(XNameUnits, dobj.IbpOriginalDisplayUnits));
            tdata.Add(val);
            if (TdrProperties.OptionalXml)
                tdata.Add(new XElement(XNameVal2, dobj.Ibp1SystolicValue2));
            ibp.Add(tdata);
            mon.Add(ibp);
            // Diastolic
            ibp = new XElement(XNameDia);
            tdata = new XElement(XNameTrendData);
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.Ibp1DiastolicDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.Ibp1DiastolicAlarming));
            val = new XElement(XNameVal, dobj.Ibp1DiastolicValue1);
            val.Add(new XAttribute(XNameUnits, dobj.IbpOriginalDisplayUnits));
            tdata.Add(val);
            if (TdrProperties.OptionalXml)
                tdata.Add(new XElement(XNameVal2, dobj.Ibp1DiastolicValue2));
            ibp.Add(tdata);
            mon.Add(ibp);
            // Mean Artierial Pressure
            ibp = new XElement(XNameMap);
            tdata = new XElement(XNameTrendData);
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.Ibp1MapDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.Ibp1MapAlarming));
            val = new XElement(XNameVal, dobj.Ibp1MapValue1);
            val.Add(new XAttribute(XNameUnits, dobj.IbpOriginalDisplayUnits));
            tdata.Add(val);
            if (TdrProperties.OptionalXml)
                tdata.Add(new XElement(XNameVal2, dobj.Ibp1MapValue2));
            ibp.Add(tdata);
            mon.Add(ibp);

            xml.Add(mon);

            mon = new XElement(XNameIbp);
            // Second IBP channel, the same shape as channel 1 with ChanNum 2 and the channel 2
            // fields.
            mon.Add(new XAttribute(XNameChanNum, 2));
            if (TdrProperties.OptionalXml)
                mon.Add(new XElement(XNameDispForm, dobj.Ibp2DisplayFormat));

            mon.Add(new XElement(XNameChanState, ToXmlChannelState(dobj.Ibp2ChannelState)));
            mon.Add(new XElement(XNameSrcLabel, dobj.Ibp2SourceLabel)); 
            // Systolic
            ibp = new XElement(XNameSys);
            tdata = new XElement(XNameTrendData);
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.Ibp2SystolicDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.Ibp2SystolicAlarming));
            val = new XElement(XNameVal, dobj.Ibp2SystolicValue1);
            val.Add(new XAttribute(XNameUnits, dobj.IbpOriginalDisplayUnits));
            tdata.Add(val);
            if (TdrProperties.OptionalXml)
                tdata.Add(new XElement(XNameVal2, dobj.Ibp2SystolicValue2));
            ibp.Add(tdata);
            mon.Add(ibp);
            // Diastolic
            ibp = new XElement(XNameDia);
            tdata = new XElement(XNameTrendData);
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.Ibp2DiastolicDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.Ibp2DiastolicAlarming));
            val = new XElement(XNameVal, dobj.Ibp2DiastolicValue1);
            val.Add(new XAttribute(XNameUnits, dobj.IbpOriginalDisplayUnits));
            tdata.Add(val);
            if (TdrProperties.OptionalXml)
                tdata.Add(new XElement(XNameVal2, dobj.Ibp2DiastolicValue2));
            ibp.Add(tdata);
            mon.Add(ibp);
            // Mean Artierial Pressure
            ibp = new XElement(XNameMap);
            tdata = new XElement(XNameTrendData);
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.Ibp2MapDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.Ibp2MapAlarming));
            val = new XElement(XNameVal, dobj.Ibp2MapValue1);
            val.Add(new XAttribute(XNameUnits, dobj.IbpOriginalDisplayUnits));
            tdata.Add(val);
            if (TdrProperties.OptionalXml)
                tdata.Add(new XElement(XNameVal2, dobj.Ibp2MapValue2));
            ibp.Add(tdata);
            mon.Add(ibp);

            xml.Add(mon);

            mon = new XElement(XNameIbp);
            // Third IBP channel, with ChanNum 3. Because all three Ibp elements carry the same
            // IbpOriginalDisplayUnits, the reader gets the same value whichever one it applies
            // last.
            mon.Add(new XAttribute(XNameChanNum, 3));
            if (TdrProperties.OptionalXml)
                mon.Add(new XElement(XNameDispForm, dobj.Ibp3DisplayFormat));

            mon.Add(new XElement(XNameChanState, ToXmlChannelState(dobj.Ibp3ChannelState)));
            mon.Add(new XElement(XNameSrcLabel, dobj.Ibp3SourceLabel)); 
            // Systolic
            ibp = new XElement(XNameSys);
            tdata = new XElement(XNameTrendData);
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.Ibp3SystolicDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.Ibp3SystolicAlarming));
            val = new XElement(XNameVal, dobj.Ibp3SystolicValue1);
            val.Add(new XAttribute(XNameUnits, dobj.IbpOriginalDisplayUnits));
            tdata.Add(val);
            if (TdrProperties.OptionalXml)
                tdata.Add(new XElement(XNameVal2, dobj.Ibp3SystolicValue2));
            ibp.Add(tdata);
            mon.Add(ibp);
            // Diastolic
            ibp = new XElement(XNameDia);
            tdata = new XElement(XNameTrendData);
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.Ibp3DiastolicDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.Ibp3DiastolicAlarming));
            val = new XElement(XNameVal, dobj.Ibp3DiastolicValue1);
            val.Add(new XAttribute(XNameUnits, dobj.IbpOriginalDisplayUnits));
            tdata.Add(val);
            if (TdrProperties.OptionalXml)
                tdata.Add(new XElement(XNameVal2, dobj.Ibp3DiastolicValue2));
            ibp.Add(tdata);
            mon.Add(ibp);
            // Mean Artierial Pressure
            ibp = new XElement(XNameMap);
            tdata = new XElement(XNameTrendData);
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.Ibp3MapDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.Ibp3MapAlarming));
            val = new XElement(XNameVal, dobj.Ibp3MapValue1);
            val.Add(new XAttribute(XNameUnits, dobj.IbpOriginalDisplayUnits));
            tdata.Add(val);
            if (TdrProperties.OptionalXml)
                tdata.Add(new XElement(XNameVal2, dobj.Ibp3MapValue2));
            ibp.Add(tdata);
            mon.Add(ibp);

            xml.Add(mon);

            // SPO2
            mon = new XElement(XNameSpo2);
            // The SpO2 saturation TrendData is a direct child of Spo2, while SpCo, SpMet and SpHb
            // each wrap their own TrendData in a child element.
            mon.Add(new XElement(XNameChanState, ToXmlChannelState(dobj.Spo2ChannelState)));
            tdata = new XElement(XNameTrendData); 
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.Spo2DataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.Spo2Alarming));
            val = new XElement(XNameVal, dobj.Spo2SaturationValue);
            // The SpO2-family units are a fixed constant rather than a record field, and the
            // reader does not read them back.
            val.Add(new XAttribute(XNameUnits, 5));
            tdata.Add(val);
            mon.Add(tdata);

            tdata = new XElement(XNameTrendData);
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.SpCoDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.SpCoAlarming));
            val = new XElement(XNameVal, dobj.SpCoValue);
            val.Add(new XAttribute(XNameUnits, 5));
            tdata.Add(val);
            // SpCo and SpMet carry a Monitoring child. SpHb below has none, and the reader does
            // not look for one.
            mon.Add(new XElement(XNameSpCo, new XElement(XNameMonitoring, dobj.SpCoMonitoring), tdata));

            tdata = new XElement(XNameTrendData);
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.SpMetDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.SpMetAlarming));
            val = new XElement(XNameVal, dobj.SpMetValue);
            val.Add(new XAttribute(XNameUnits, 5));
            tdata.Add(val);
            // SpMet has the same shape as SpCo: a Monitoring child, then its TrendData.
            mon.Add(new XElement(XNameSpMet, new XElement(XNameMonitoring, dobj.SpMetMonitoring), tdata));

            tdata = new XElement(XNameTrendData);
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.SpHbDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.SpHbAlarming));
            val = new XElement(XNameVal, dobj.SpHbValue);
            val.Add(new XAttribute(XNameUnits, 5));
            tdata.Add(val);
            // SpHb gets only a TrendData, with no Monitoring element.
            mon.Add(new XElement(XNameSpHb, tdata));	

            xml.Add(mon);

            // Resp
            mon = new XElement(XNameResp);
            mon.Add(new XElement(XNameChanState, ToXmlChannelState(dobj.RespChannelState)));
            mon.Add(new XElement(XNameSrcLabel, dobj.RespSourceLabel));
            // NoBreathAlarmActive is written unconditionally, not behind OptionalXml, and read
            // back as a ushort with default 0.
            mon.Add(new XElement(XNameNoBreathAlarmActive, dobj.RespNoBreathAlarmActive));
            tdata = new XElement(XNameTrendData); 
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.RespDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.RespAlarming));
            val = new XElement(XNameVal, dobj.RespValue);
            // The Resp units are a fixed constant. They are not read back.
            val.Add(new XAttribute(XNameUnits, 11));
            tdata.Add(val);
            mon.Add(tdata);
            xml.Add(mon);

            // HR
            mon = new XElement(XNameHr);
            mon.Add(new XElement(XNameChanState, ToXmlChannelState(dobj.HeartRateChannelState)));
            // The HR source label is written raw and read back as a short.
            mon.Add(new XElement(XNameSrcLabel, dobj.HeartRateSourceLabel));
            tdata = new XElement(XNameTrendData); 
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.HeartRateDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.HeartRateAlarming));
            val = new XElement(XNameVal, dobj.HeartRateValue);
            // The HR units are a fixed constant. They are not read back.
            val.Add(new XAttribute(XNameUnits, 10));
            tdata.Add(val);
            mon.Add(tdata);	
            xml.Add(mon);

            // Temperature Channel 1 
            mon = new XElement(XNameTemp);
            // The Type values 1, 2 and 3 must match the TempType constants that FromXmlV4Plus
            // switches on.
            mon.Add(new XAttribute(XNameType, TempTypeChannel1));
            mon.Add(new XElement(XNameChanState, ToXmlChannelState(dobj.Temperature1ChannelState)));
            // The source label is written as the integer of SourceLabel.GetTempEnum's result. It
            // is read back as a raw short.
            mon.Add(new XElement(XNameSrcLabel, (int)(SourceLabel.GetTempEnum(dobj.Temperature1SourceLabel))));
            tdata = new XElement(XNameTrendData); 
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.Temperature1DataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.Temperature1Alarming));
            val = new XElement(XNameVal, dobj.Temperature1Value1);
            val.Add(new XAttribute(XNameUnits, dobj.TemperatureOriginalDisplayUnits));
            tdata.Add(val);
            if (TdrProperties.OptionalXml)
                tdata.Add(new XElement(XNameVal2, dobj.Temperature1Value2));
            mon.Add(tdata);
            xml.Add(mon);

            // Temperature Channel 2
            mon = new XElement(XNameTemp);
            // Channel 2 uses Type 2. Its source label goes through the same GetTempEnum conversion
            // as channel 1.
            mon.Add(new XAttribute(XNameType, TempTypeChannel2));
            mon.Add(new XElement(XNameChanState, ToXmlChannelState(dobj.Temperature2ChannelState)));
            mon.Add(new XElement(XNameSrcLabel, (int)(SourceLabel.GetTempEnum(dobj.Temperature2SourceLabel))));
            tdata = new XElement(XNameTrendData); 
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.Temperature2DataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.Temperature2Alarming));
            val = new XElement(XNameVal, dobj.Temperature2Value1);
            val.Add(new XAttribute(XNameUnits, dobj.TemperatureOriginalDisplayUnits));
            tdata.Add(val);
            if (TdrProperties.OptionalXml)
                tdata.Add(new XElement(XNameVal2, dobj.Temperature2Value2));
            mon.Add(tdata);
            xml.Add(mon);

            // Temperature Delta
            mon = new XElement(XNameTemp);
            // The delta channel uses Type 3. It shares TemperatureOriginalDisplayUnits with the
            // other two temperature channels.
            mon.Add(new XAttribute(XNameType, TempTypeChannelDelta));
            mon.Add(new XElement(XNameChanState, ToXmlChannelState(dobj.TemperatureDeltaChannelState)));
            // The delta channel has no source label of its own, so a fixed -2 is written. It is
            // not read back.
            mon.Add(new XElement(XNameSrcLabel, (short)(-2)));
            tdata = new XElement(XNameTrendData); 
            tdata.Add(new XElement(XNameDataStatus, ToXmlDataStatus(dobj.TemperatureDeltaDataFlags)));
            tdata.Add(new XElement(XNameAlarm, dobj.TemperatureDeltaAlarming));
            val = new XElement(XNameVal, dobj.TemperatureDeltaValue1);
            val.Add(new XAttribute(XNameUnits, dobj.TemperatureOriginalDisplayUnits));
            tdata.Add(val);
            if (TdrProperties.OptionalXml)
                tdata.Add(new XElement(XNameVal2, dobj.TemperatureDeltaValue2));
            mon.Add(tdata);
            xml.Add(mon);

            // The result holds PatMode, the optional LtaState, and then Etco2, Fico2, Nibp, three
            // Ibp, Spo2, Resp, Hr and three Temp elements, in that order.
            return xml;
        }

        /// <summary>
        /// Passes states 0 to 4 through unchanged and turns any other state into Off. For example,
        /// 7 is written as 1. The range check relies on the On through ServiceMode constants being
        /// contiguous.
        /// </summary>
        private static ushort ToXmlChannelState(ushort channelState)
        {
            // channelState is a ushort, so the lower bound test against 0 always holds; only the
            // upper bound decides. For example, a state of 3 passes through as 3.
            if (channelState >= ChannelStateOn &&
                channelState <= ChannelStateServiceMode)
            {
                return channelState;
            }
            else
            {
                // If not ON, OFF, ERROR, SELF TEST, or SERVICE MODE, make it OFF
                return ChannelStateOff;
            }
        }

        /// <summary>
        /// Passes statuses 0 to 3 through unchanged and writes anything else as Invalid. For
        /// example, 9 is written as 1. The byte type keeps the lower bound check at or above 0
        /// always true.
        /// </summary>
        private static byte ToXmlDataStatus(byte dataStatus)
        {
            // With DataStatusMin at 0 and a byte argument, only the upper test can fail. For
            // example, 2 passes through as 2, while 4 becomes 1.
            if (dataStatus >= DataStatusMin && dataStatus <= DataStatusMax)
            {
                return dataStatus;
            }
            else
            {
                // If out of range, mark Invalid
                return DataStatusInvalid;
            }
        }

        //
        // FromXml: maps XML to TrendDataElement
        //
        public static TrendDataElement FromXml(XElement xml, IMediaInfo mediaInfo, DomainDataRecord container)
        {
            // The element is created with the container first, because the older readers pass
            // dobj.Container to DataElementVersion. Fields that the chosen reader never sets keep
            // whatever the TrendDataElement constructor gives them.
            TrendDataElement dobj = new TrendDataElement(container);
            // The reader is chosen by the file-wide XmlFileVersion, not by the record. Versions 4
            // and up use the nested layout, 3 uses the abbreviated flat names, and 2 or lower uses
            // the verbose flat names.
            if (TdrProperties.XmlFileVersion > 3) // V4
            {
                // The nested reader is the only one that takes mediaInfo, which it passes to each
                // XmlBase getter.
                FromXmlV4Plus(xml, mediaInfo, dobj);
            }
            else if (TdrProperties.XmlFileVersion > 2) // V3
            {
                // The V3 and V2 readers take no mediaInfo and parse text directly with the .NET
                // Parse methods.
                FromXmlV3(xml, dobj);
            }
            else
            {
                // Version 2, and any lower or negative value, falls to the verbose-name reader.
                FromXmlV2Minus(xml,dobj);
            }

            // No reader catches exceptions, so a malformed value or a required element that is not
            // there makes FromXml throw instead of returning a partly filled element.
            return dobj;
        } // FromXml


        // From V4+ XML file
        private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, TrendDataElement dobj)
        {
            // mon holds the current monitor element, temp the Sys, Dia or Map child of Nibp, and
            // tdata the TrendData being read.
            XElement mon, temp, tdata;

            // Read optional patient mode
            int mode = int.Parse(GetValue(xml, XNamePatientMode, "0"));
            // Patient modes 0, 1 and 2 are kept as read, and any other integer becomes 99. For
            // example, "5" gives 99. A value that is not an integer makes int.Parse throw before
            // this switch runs.
            switch (mode)
            {
                case 0:
                    dobj.PatientMode = 0;
                    break;

                case 1:
                    dobj.PatientMode = 1;
                    break;

                case 2:
                    dobj.PatientMode = 2;
                    break;

                default:
                    dobj.PatientMode = 99;
                    break;
            }

            // Read optional LTA state, default = OFF
            dobj.LtaState = byte.Parse(GetValue(xml, XNameLtaState, "0"));

            // If no Trend file set default values
            if (xml == null)
            {
                dobj.Etco2ChannelState =  ChannelStateOff; //  default = OFF,
                dobj.Fico2ChannelState =  ChannelStateOff; //  default = OFF,
                dobj.HeartRateChannelState = ChannelStateOff; //  default = OFF,
                dobj.Ibp1ChannelState =  ChannelStateOff; //  default = OFF,
                dobj.Ibp2ChannelState =  ChannelStateOff; //  default = OFF,
                dobj.Ibp3ChannelState =  ChannelStateOff; //  default = OFF,
                dobj.NibpChannelState =  ChannelStateOff; //  default = OFF,
                dobj.RespChannelState =  ChannelStateOff; //  default = OFF,
                dobj.Spo2ChannelState =  ChannelStateOff; //  default = OFF,
                dobj.Temperature1ChannelState =  ChannelStateOff; //  default = OFF,
                dobj.Temperature2ChannelState =  ChannelStateOff; //  default = OFF,
                dobj.TemperatureDeltaChannelState =  ChannelStateOff; //  default = OFF,
                return;
            }
  
            //
            // ETCO2
            //
            mon = xml.Element(XNameEtco2);
            // Etco2 must be present in a V4 file: if xml.Element returns null, the mon.Element
            // call on the next line throws NullReferenceException. The same holds for Fico2, Nibp,
            // Spo2, Resp and Hr, each with its TrendData.
            dobj.Etco2ChannelState = GetUshortValue(mon, XNameChanState, ChannelStateOff, mediaInfo); 
            tdata = mon.Element(XNameTrendData); 
            dobj.Etco2DataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.Etco2Alarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            // The Val text becomes Etco2Value1; the Units attribute on that same Val is read
            // separately just below.
            dobj.Etco2Value1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            // The Co2 units come from the Units attribute on Etco2's Val, with 0 if the attribute
            // is absent. Fico2 below uses this value as its default. So if both carry units,
            // Fico2's wins, and if only Etco2 does, Etco2's is kept.
            dobj.Co2OriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, 0, mediaInfo);
            // Files written without OptionalXml have no Val2 or Val3, so these become 0.
            dobj.Etco2Value2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);
            dobj.Etco2Value3 = GetShortValue(tdata, XNameVal3, 0, mediaInfo);
            //
            // FICO2
            //
            mon = xml.Element(XNameFico2);
            dobj.Fico2ChannelState = GetUshortValue(mon, XNameChanState, ChannelStateOff, mediaInfo); 
            // DispFlag is stored as a bool in the XML but as a ushort on the element. true becomes
            // 1 and false or missing becomes 0.
            dobj.Fico2Display = (ushort)(GetBoolValue(mon, XNameDispFlag, false, mediaInfo) ? 1 : 0);
            tdata = mon.Element(XNameTrendData);
            dobj.Fico2DataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.Fico2Alarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.Fico2Value1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            dobj.Co2OriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, dobj.Co2OriginalDisplayUnits, mediaInfo);
            dobj.Fico2Value2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);
            dobj.Fico2Value3 = GetShortValue(tdata, XNameVal3, 0, mediaInfo);

            //
            // NIBP
            //
            dobj.NibpOriginalDisplayUnits = 2;
            mon = xml.Element(XNameNibp);

            // DispForm is optional in the writer, so a file written without OptionalXml gives 0
            // here.
            dobj.NibpDisplayFormat = GetUshortValue(mon, XNameDispForm, 0, mediaInfo);
            dobj.NibpChannelState = GetUshortValue(mon, XNameChanState, ChannelStateOff, mediaInfo); 
            // A missing Time falls back to the Unix epoch string. The string has the same pattern
            // ToXml writes, which ends in two fractional digits (hundredths of a second).
            string time = GetValue(mon, XNameTime, "1970-01-01T00:00:00.00");
            // Unlike the flat readers, this path hands the text to ConversionUtil.XmlToDateTime
            // and does not gate the time on DataElementVersion.
            dobj.LocalNibpTime = ConversionUtil.XmlToDateTime(time, true);

            // These three booleans are written only with OptionalXml, so without it they read back
            // as false.
            dobj.NibpIsNew = GetBoolValue(mon, XNameIsNew, false, mediaInfo);
            dobj.NibpIsSuspect = GetBoolValue(mon, XNameIsSuspect, false, mediaInfo);
            dobj.NibpInProgress = GetBoolValue(mon, XNameInProg, false, mediaInfo);

            // Systolic
            temp = mon.Element(XNameSys);
            tdata = temp.Element(XNameTrendData); 
            dobj.NibpSystolicDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.NibpSystolicAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.NibpSystolicValue1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            // Each of Sys, Dia and Map passes the current units as its default, so the value
            // carries forward until a later Val has its own Units.
            dobj.NibpOriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, dobj.NibpOriginalDisplayUnits, mediaInfo);
            dobj.NibpSystolicValue2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);
            // Diastolic
            temp = mon.Element(XNameDia);
            tdata = temp.Element(XNameTrendData); 
            dobj.NibpDiastolicDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.NibpDiastolicAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.NibpDiastolicValue1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            dobj.NibpOriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, dobj.NibpOriginalDisplayUnits, mediaInfo);
            dobj.NibpDiastolicValue2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);
            // Mean Artierial Pressure
            temp = mon.Element(XNameMap);
            tdata = temp.Element(XNameTrendData); 
            dobj.NibpMapDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.NibpMapAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.NibpMapValue1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            dobj.NibpOriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, dobj.NibpOriginalDisplayUnits, mediaInfo);
            dobj.NibpMapValue2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);

            //
            // IBP
            //
            // IBP is complicated because the channel number is part of the IBP
            // "Trend" element, unlike in all other sections where the channel
            // number is part of the "TrendData" element.
            // Also, 4a units were mistakenly not put in the IBP default, so
            // preserve any value as the default.
            dobj.IbpOriginalDisplayUnits = 2;
            // Elements returns only the direct Ibp children of Trend, in document order. Zero Ibp
            // elements leave IbpOriginalDisplayUnits at 2, and with ToXml's order 1, 2, 3 the
            // units applied last come from channel 3's Map.
            foreach (XElement ibpx in xml.Elements(XNameIbp))
            {
                // A missing ChanNum reads as 0 and, like any number other than 1 to 3, matches no
                // case, so that Ibp element is ignored. If two elements carry the same ChanNum,
                // the later one overwrites the earlier. If a channel is missing, its fields keep
                // their constructor defaults and its channel state is not forced to Off.
                int chanNum = GetIntAttr(ibpx, XNameChanNum, 0, mediaInfo);
                switch (chanNum)
                {
                    case 1:
                        SetIbp1(dobj, ibpx, mediaInfo);
                        break;

                    case 2:
                        SetIbp2(dobj, ibpx, mediaInfo);
                        break;

                    case 3:
                        SetIbp3(dobj, ibpx, mediaInfo);
                        break;
                }
            }

            //
            // SPO2
            //
            mon = xml.Element(XNameSpo2);
            dobj.Spo2ChannelState = GetUshortValue(mon, XNameChanState, ChannelStateOff, mediaInfo); 
            // mon.Element(TrendData) returns the first direct TrendData child of Spo2, which is
            // the saturation block; the TrendData elements nested in SpCo, SpMet and SpHb are not
            // direct children and are never picked up here.
            tdata = mon.Element(XNameTrendData);
            dobj.Spo2DataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.Spo2Alarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            // No Units attribute is read for SpO2, SpCo, SpMet, SpHb, Resp or HR. ToXml writes
            // fixed constants for these, so there is no record field to restore.
            dobj.Spo2SaturationValue = GetShortValue(tdata, XNameVal, 0, mediaInfo);

            // SpO2 Carbon Monoxide
            XElement mon1 = mon.Element(XNameSpCo);
            // Monitoring is read as a byte with default 0.
            dobj.SpCoMonitoring = GetByteValue(mon1, XNameMonitoring, 0, mediaInfo);

            tdata = mon1.Element(XNameTrendData);
            dobj.SpCoDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.SpCoAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.SpCoValue = GetShortValue(tdata, XNameVal, 0, mediaInfo);

            // SpO2 Met
            XElement mon2 = mon.Element(XNameSpMet);
            // SpMet has the same shape as SpCo, with its own Monitoring byte and TrendData.
            dobj.SpMetMonitoring = GetByteValue(mon2, XNameMonitoring, 0, mediaInfo);

            tdata = mon2.Element(XNameTrendData);
            dobj.SpMetDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.SpMetAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.SpMetValue = GetShortValue(tdata, XNameVal, 0, mediaInfo);

           // SpO2 Hb
            XElement mon3 = mon.Element(XNameSpHb);
            // SpHb is read without a Monitoring value, matching what ToXml writes.
            tdata = mon3.Element(XNameTrendData);
            dobj.SpHbDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.SpHbAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.SpHbValue = GetShortValue(tdata, XNameVal, 0, mediaInfo);

            //
            // RESP
            //
            mon = xml.Element(XNameResp);
            // The Resp element is required; only its channel state, source label and no-breath
            // flag sit outside TrendData.
            dobj.RespChannelState = GetUshortValue(mon, XNameChanState, ChannelStateOff, mediaInfo); 
            // RespSourceLabel is read as a raw short, the same way ToXml writes it.
            dobj.RespSourceLabel = GetShortValue(mon, XNameSrcLabel, 0, mediaInfo);
            // The no-breath flag falls back to 0 when it is missing.
            dobj.RespNoBreathAlarmActive = GetUshortValue(mon, XNameNoBreathAlarmActive, 0, mediaInfo);
            tdata = mon.Element(XNameTrendData);
            dobj.RespDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.RespAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.RespValue = GetShortValue(tdata, XNameVal, 0, mediaInfo);

            //
            // HR
            //
            mon = xml.Element(XNameHr);
            // The HR section has the same shape as Resp, without the no-breath flag.
            dobj.HeartRateChannelState = GetUshortValue(mon, XNameChanState, ChannelStateOff, mediaInfo); 
            dobj.HeartRateSourceLabel = GetShortValue(mon, XNameSrcLabel, 0, mediaInfo);
            tdata = mon.Element(XNameTrendData);
            dobj.HeartRateDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.HeartRateAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.HeartRateValue = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            //
            // Temperature
            //
            dobj.TemperatureOriginalDisplayUnits = 4;

            // Temp elements are optional here; with none present, every temperature field keeps
            // its constructor default apart from the units set to 4 just above.
            foreach (XElement tempx in xml.Elements(XNameTemp))
            {
                // The Type attribute selects the channel: 1 is channel 1, 2 is channel 2 and 3 is
                // the delta. A missing or other value reads as 0 or is ignored. A duplicate Type
                // overwrites the earlier one, and a missing Temp channel keeps its constructor
                // defaults.
                int chanType = GetIntAttr(tempx, XNameType, 0, mediaInfo);
                switch (chanType)
                {
                    case TempTypeChannel1:
                        SetTemp1(dobj, tempx, mediaInfo);
                        break;

                    case TempTypeChannel2:
                        SetTemp2(dobj, tempx, mediaInfo);
                        break;

                    case TempTypeChannelDelta:
                        SetTempDelta(dobj, tempx, mediaInfo);
                        break;
                }
            }
        } // FromXmlV4Pus

        /// <summary>
        /// Reads one Ibp element into channel 1's fields. Sys, Dia and Map must all be present.
        /// Each of them can replace the shared IbpOriginalDisplayUnits, which is carried in and out
        /// through dobj.
        /// </summary>
        private static void SetIbp1(TrendDataElement dobj, XElement ibp, IMediaInfo mediaInfo)
        {
            // Sys, Dia and Map are looked up by name and must all exist under this Ibp element.
            XElement tdata, sys, dia, map;

            // DispForm is written only with OptionalXml, so a file without it gives 0 here.
            dobj.Ibp1DisplayFormat = GetUshortValue(ibp, XNameDispForm, 0, mediaInfo);
            // A missing ChanState gives Off, but only for an Ibp element that exists; a channel
            // with no element is never touched.
            dobj.Ibp1ChannelState = GetUshortValue(ibp, XNameChanState, ChannelStateOff, mediaInfo); 
            // The source label is read as a raw short, matching the raw value ToXml writes for
            // IBP.
            dobj.Ibp1SourceLabel = GetShortValue(ibp, XNameSrcLabel, 0, mediaInfo);
            // Systolic
            sys = ibp.Element(XNameSys);
            tdata = sys.Element(XNameTrendData); 
            dobj.Ibp1SystolicDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.Ibp1SystolicAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.Ibp1SystolicValue1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            // The current IbpOriginalDisplayUnits is passed as the default, so the value from an
            // earlier Val or channel stays unless this Val has its own Units.
            dobj.IbpOriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, dobj.IbpOriginalDisplayUnits, mediaInfo);
            dobj.Ibp1SystolicValue2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);
            // Diastolic
            dia = ibp.Element(XNameDia);
            tdata = dia.Element(XNameTrendData); 
            dobj.Ibp1DiastolicDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.Ibp1DiastolicAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.Ibp1DiastolicValue1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            dobj.IbpOriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, dobj.IbpOriginalDisplayUnits, mediaInfo);
            dobj.Ibp1DiastolicValue2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);
            // Mean Artierial Pressure
            map = ibp.Element(XNameMap);
            tdata = map.Element(XNameTrendData); 
            dobj.Ibp1MapDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.Ibp1MapAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.Ibp1MapValue1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            dobj.IbpOriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, dobj.IbpOriginalDisplayUnits, mediaInfo);
            dobj.Ibp1MapValue2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);
        }

        /// <summary>
        /// Same as SetIbp1 for channel 2. It shares IbpOriginalDisplayUnits with the other
        /// channels, so the order of the Ibp elements decides which Units value is kept.
        /// </summary>
        private static void SetIbp2(TrendDataElement dobj, XElement ibp, IMediaInfo mediaInfo)
        {
            XElement tdata, sys, dia, map;

            // Channel 2 reads the same children as channel 1 into the Ibp2 fields.
            dobj.Ibp2DisplayFormat = GetUshortValue(ibp, XNameDispForm, 0, mediaInfo);
            dobj.Ibp2ChannelState = GetUshortValue(ibp, XNameChanState, ChannelStateOff, mediaInfo); 
            dobj.Ibp2SourceLabel = GetShortValue(ibp, XNameSrcLabel, 0, mediaInfo);
            // Systolic
            sys = ibp.Element(XNameSys);
            tdata = sys.Element(XNameTrendData); 
            dobj.Ibp2SystolicDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.Ibp2SystolicAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.Ibp2SystolicValue1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            // A Units value here replaces any value left by channel 1 if channel 1's element came
            // first in the document.
            dobj.IbpOriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, dobj.IbpOriginalDisplayUnits, mediaInfo);
            dobj.Ibp2SystolicValue2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);
            // Diastolic
            dia = ibp.Element(XNameDia);
            tdata = dia.Element(XNameTrendData); 
            dobj.Ibp2DiastolicDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.Ibp2DiastolicAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.Ibp2DiastolicValue1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            dobj.IbpOriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, dobj.IbpOriginalDisplayUnits, mediaInfo);
            dobj.Ibp2DiastolicValue2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);
            // Mean Artierial Pressure
            map = ibp.Element(XNameMap);
            tdata = map.Element(XNameTrendData); 
            dobj.Ibp2MapDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.Ibp2MapAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.Ibp2MapValue1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            dobj.IbpOriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, dobj.IbpOriginalDisplayUnits, mediaInfo);
            dobj.Ibp2MapValue2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);
        }

        /// <summary>
        /// Same as SetIbp1 for channel 3, with the same sharing of IbpOriginalDisplayUnits.
        /// </summary>
        private static void SetIbp3(TrendDataElement dobj, XElement ibp, IMediaInfo mediaInfo)
        {
            XElement tdata, sys, dia, map;

            // Channel 3 reads the same children into the Ibp3 fields.
            dobj.Ibp3DisplayFormat = GetUshortValue(ibp, XNameDispForm, 0, mediaInfo);
            dobj.Ibp3ChannelState = GetUshortValue(ibp, XNameChanState, ChannelStateOff, mediaInfo); 
            dobj.Ibp3SourceLabel = GetShortValue(ibp, XNameSrcLabel, 0, mediaInfo);
            // Systolic
            sys = ibp.Element(XNameSys);
            tdata = sys.Element(XNameTrendData); 
            dobj.Ibp3SystolicDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.Ibp3SystolicAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.Ibp3SystolicValue1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            // The same carry-forward of the shared units applies here as for channels 1 and 2.
            dobj.IbpOriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, dobj.IbpOriginalDisplayUnits, mediaInfo);
            dobj.Ibp3SystolicValue2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);
            // Diastolic
            dia = ibp.Element(XNameDia);
            tdata = dia.Element(XNameTrendData); 
            dobj.Ibp3DiastolicDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.Ibp3DiastolicAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.Ibp3DiastolicValue1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            dobj.IbpOriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, dobj.IbpOriginalDisplayUnits, mediaInfo);
            dobj.Ibp3DiastolicValue2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);
            // Mean Artierial Pressure
            map = ibp.Element(XNameMap);
            tdata = map.Element(XNameTrendData); 
            dobj.Ibp3MapDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.Ibp3MapAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.Ibp3MapValue1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            dobj.IbpOriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, dobj.IbpOriginalDisplayUnits, mediaInfo);
            dobj.Ibp3MapValue2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);
        }

        /// <summary>
        /// Reads temperature channel 1. SrcLabel is taken as a raw short, while ToXml writes it as
        /// an integer from SourceLabel.GetTempEnum. TemperatureOriginalDisplayUnits is shared with
        /// the other temperature channels.
        /// </summary>
        private static void SetTemp1(TrendDataElement dobj, XElement temp, IMediaInfo mediaInfo)
        {
            XElement tdata;

            // A missing ChanState gives Off for this channel only when its Temp element exists.
            dobj.Temperature1ChannelState = GetUshortValue(temp, XNameChanState, ChannelStateOff, mediaInfo); 
            // ToXml writes the GetTempEnum integer here, so this field holds that integer after a
            // round trip, whatever the stored label was before.
            dobj.Temperature1SourceLabel = GetShortValue(temp, XNameSrcLabel, 0, mediaInfo);
            // TrendData is required: tdata.Element on the units line dereferences it.
            tdata = temp.Element(XNameTrendData); 
            dobj.Temperature1DataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.Temperature1Alarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.Temperature1Value1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            // The shared temperature units carry forward from the default 4 or from an earlier
            // Temp element when this Val has no Units.
            dobj.TemperatureOriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, dobj.TemperatureOriginalDisplayUnits, mediaInfo);
            dobj.Temperature1Value2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);
        }

        /// <summary>
        /// Same as SetTemp1 for channel 2.
        /// </summary>
        private static void SetTemp2(TrendDataElement dobj, XElement temp, IMediaInfo mediaInfo)
        {
            XElement tdata;

            // Channel 2 reads the same children into the Temperature2 fields.
            dobj.Temperature2ChannelState = GetUshortValue(temp, XNameChanState, ChannelStateOff, mediaInfo); 
            dobj.Temperature2SourceLabel = GetShortValue(temp, XNameSrcLabel, 0, mediaInfo);
            tdata = temp.Element(XNameTrendData); 
            dobj.Temperature2DataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.Temperature2Alarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.Temperature2Value1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            // The channel 2 Units, if present, replaces the shared value set by any earlier Temp
            // element.
            dobj.TemperatureOriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, dobj.TemperatureOriginalDisplayUnits, mediaInfo);
            dobj.Temperature2Value2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);
        }

        /// <summary>
        /// The delta channel has no source label field, so the SrcLabel that ToXml writes for it is
        /// not read back.
        /// </summary>
        private static void SetTempDelta(TrendDataElement dobj, XElement temp, IMediaInfo mediaInfo)
        {
            XElement tdata;

            // The delta channel reads no SrcLabel; only its state and TrendData are used.
            dobj.TemperatureDeltaChannelState = GetUshortValue(temp, XNameChanState, ChannelStateOff, mediaInfo); 
            tdata = temp.Element(XNameTrendData); 
            dobj.TemperatureDeltaDataFlags = GetByteValue(tdata, XNameDataStatus, 0, mediaInfo);
            dobj.TemperatureDeltaAlarming = GetByteValue(tdata, XNameAlarm, 0, mediaInfo);
            dobj.TemperatureDeltaValue1 = GetShortValue(tdata, XNameVal, 0, mediaInfo);
            // The delta's Units joins the same carry-forward of the shared temperature units.
            dobj.TemperatureOriginalDisplayUnits = GetUshortAttr(tdata.Element(XNameVal), XNameUnits, dobj.TemperatureOriginalDisplayUnits, mediaInfo);
            dobj.TemperatureDeltaValue2 = GetShortValue(tdata, XNameVal2, 0, mediaInfo);
        }


        // From V3 XML file
        private static void FromXmlV3(XElement xml, TrendDataElement dobj)
        {
            // Unlike the V4 reader, there is no mapping to 99 here; any byte is kept, so "5" stays
            // 5. Each flat field is parsed with the current culture and a "0" fallback, and text
            // outside a type's range, such as "256" for a byte or "-1" for a ushort, throws
            // OverflowException.
            dobj.PatientMode = byte.Parse(GetValue(xml, XNamePatientMode, "0"));

            // A missing units element gives 0, not a default such as the 2 used by the V4 reader
            // for NIBP and IBP.
            dobj.Co2OriginalDisplayUnits = ushort.Parse(GetValue(xml, XNameCo2OriginalDisplayUnits_v3, "0"));
            // A missing channel state gives "0", which is ChannelStateOn, whereas the V4 reader
            // gives Off for a missing ChanState.
            dobj.Etco2ChannelState = ushort.Parse(GetValue(xml, XNameEtco2ChannelState_v3, "0"));
            // The data flags are stored exactly as parsed; no clamping to 0 through 3 happens on
            // this path.
            dobj.Etco2DataFlags = byte.Parse(GetValue(xml, XNameEtco2DataFlags_v3, "0"));
            dobj.Etco2Alarming = byte.Parse(GetValue(xml, XNameEtco2Alarming_v3, "0"));
            dobj.Etco2Value1 = short.Parse(GetValue(xml, XNameEtco2Value1_v3, "0"));
            // Value2 and Value3 are read without any gate; a missing one simply gives 0.
            dobj.Etco2Value2 = short.Parse(GetValue(xml,XNameEtco2Value2_v3, "0"));
            dobj.Etco2Value3 = short.Parse(GetValue(xml, XNameEtco2Value3_v3, "0"));
            // The flat layouts have no Fico2 display flag, so Fico2Display keeps its constructor
            // default.
            dobj.Fico2ChannelState = ushort.Parse(GetValue(xml, XNameFico2ChannelState_v3, "0"));
            dobj.Fico2DataFlags = byte.Parse(GetValue(xml, XNameFico2DataFlags_v3, "0"));
            dobj.Fico2Alarming = byte.Parse(GetValue(xml, XNameFico2Alarming_v3, "0"));
            dobj.Fico2Value1 = short.Parse(GetValue(xml, XNameFico2Value1_v3, "0"));
            dobj.Fico2Value2 = short.Parse(GetValue(xml, XNameFico2Value2_v3, "0"));
            dobj.Fico2Value3 = short.Parse(GetValue(xml, XNameFico2Value3_v3, "0"));

            // NIBP units come from one flat element and give 0 when it is missing.
            dobj.NibpOriginalDisplayUnits = ushort.Parse(GetValue(xml, XNameNibpOriginalDisplayUnits_v3, "0"));
            // Display formats exist only from data element version 4 on. For older records,
            // NibpDisplayFormat and the IBP display formats keep their constructor defaults.
            if (DataElementVersion(dobj.Container) > 3)
            {
                // When DataElementVersion is 3 or lower, the NibpDisp element is not read even if
                // present.
                dobj.NibpDisplayFormat = ushort.Parse(GetValue(xml, XNameNibpDisplayFormat_v3, "0"));
            }

            // FromXml calls this reader only when XmlFileVersion is above 2 and not above 3, so
            // this block reads the NIBP channel state on that path.
            if (TdrProperties.XmlFileVersion > 2)
            {
                dobj.NibpChannelState = ushort.Parse(GetValue(xml, XNameNibpChannelState_v3, "0"));
            }
            // NIBP time exists only from data element version 2 on. It is parsed with en-US
            // culture and the exact writer pattern, so text in any other shape makes ParseExact
            // throw FormatException.
            if (DataElementVersion(dobj.Container) > 1)
            {
                string time = GetValue(xml, XNameNibpTime_v3, "1970-01-01T00:00:00.00");
                // The colon in the pattern is the culture's time separator, which en-US defines as
                // a colon, so a fixed culture keeps parsing independent of the machine's settings.
                IFormatProvider ifp = new CultureInfo("en-US");
                // The "ff" specifier needs exactly two fraction digits, so a time ending in ".5"
                // throws FormatException. The fallback text fits the pattern, so a missing element
                // parses without error, and the result has DateTimeKind.Unspecified.
                dobj.LocalNibpTime = DateTime.ParseExact(time, @"yyyy-MM-ddTHH:mm:ss.ff", ifp);
            }
            if (TdrProperties.XmlFileVersion < 3)
            {
                dobj.NibpChannelState = ushort.Parse(GetValue(xml, XNameNibpChannelState_v3, "0"));
            }
            // NIBP status is stored in hexadecimal. For example, "1A" gives 26. Neither ToXml nor
            // the V4 reader handles this field.
            dobj.NibpStatus = ushort.Parse(GetValue(xml, XNameNibpStatus_v3, "0"), NumberStyles.HexNumber);
            // The six NIBP flag and alarm fields are parsed as bytes with no range check.
            dobj.NibpSystolicDataFlags = byte.Parse(GetValue(xml, XNameNibpSystolicDataFlags_v3, "0"));
            dobj.NibpSystolicAlarming = byte.Parse(GetValue(xml, XNameNibpSystolicAlarming_v3, "0"));
            dobj.NibpDiastolicDataFlags = byte.Parse(GetValue(xml, XNameNibpDiastolicDataFlags_v3, "0"));
            dobj.NibpDiastolicAlarming = byte.Parse(GetValue(xml, XNameNibpDiastolicAlarming_v3, "0"));
            dobj.NibpMapDataFlags = byte.Parse(GetValue(xml, XNameNibpMapDataFlags_v3, "0"));
            dobj.NibpMapAlarming = byte.Parse(GetValue(xml, XNameNibpMapAlarming_v3, "0"));
            // Value1 and Value2 for Sys, Dia and Map are parsed as shorts, so text such as "40000"
            // throws OverflowException.
            dobj.NibpSystolicValue1 = short.Parse(GetValue(xml, XNameNibpSystolicValue1_v3, "0"));
            dobj.NibpDiastolicValue1 = short.Parse(GetValue(xml, XNameNibpDiastolicValue1_v3, "0"));
            dobj.NibpMapValue1 = short.Parse(GetValue(xml, XNameNibpMapValue1_v3, "0"));
            dobj.NibpSystolicValue2 = short.Parse(GetValue(xml, XNameNibpSystolicValue2_v3, "0"));
            dobj.NibpDiastolicValue2 = short.Parse(GetValue(xml,XNameNibpDiastolicValue2_v3, "0"));
            dobj.NibpMapValue2 = short.Parse(GetValue(xml, XNameNibpMapValue2_v3, "0"));

            // One flat units value covers all three IBP channels and gives 0 when missing.
            dobj.IbpOriginalDisplayUnits = ushort.Parse(GetValue(xml, XNameIbpOriginalDisplayUnits_v3, "0"));
            // A missing channel state gives 0, which is On, as with the other flat channel states.
            dobj.Ibp1ChannelState = ushort.Parse(GetValue(xml, XNameIbp1ChannelState_v3, "0"));
            dobj.Ibp1SourceLabel = short.Parse(GetValue(xml, XNameIbp1SourceLabel_v3, "0"));
            // The same version gate as for NIBP: display formats are read only when
            // DataElementVersion exceeds 3.
            if (DataElementVersion(dobj.Container) > 3)
            {
                dobj.Ibp1DisplayFormat = ushort.Parse(GetValue(xml, XNameIbp1DisplayFormat_v3, "0"));
            }
            dobj.Ibp1SystolicDataFlags = byte.Parse(GetValue(xml, XNameIbp1SystolicDataFlags_v3, "0"));
            dobj.Ibp1SystolicAlarming = byte.Parse(GetValue(xml, XNameIbp1SystolicAlarming_v3, "0"));
            dobj.Ibp1DiastolicDataFlags = byte.Parse(GetValue(xml, XNameIbp1DiastolicDataFlags_v3, "0"));
            dobj.Ibp1DiastolicAlarming = byte.Parse(GetValue(xml, XNameIbp1DiastolicAlarming_v3, "0"));
            dobj.Ibp1MapDataFlags = byte.Parse(GetValue(xml, XNameIbp1MapDataFlags_v3, "0"));
            dobj.Ibp1MapAlarming = byte.Parse(GetValue(xml, XNameIbp1MapAlarming_v3, "0"));
            dobj.Ibp1SystolicValue1 = short.Parse(GetValue(xml, XNameIbp1SystolicValue1_v3, "0"));
            dobj.Ibp1DiastolicValue1 = short.Parse(GetValue(xml, XNameIbp1DiastolicValue1_v3, "0"));
            dobj.Ibp1MapValue1 = short.Parse(GetValue(xml, XNameIbp1MapValue1_v3, "0"));
            dobj.Ibp1SystolicValue2 = short.Parse(GetValue(xml, XNameIbp1SystolicValue2_v3, "0"));
            dobj.Ibp1DiastolicValue2 = short.Parse(GetValue(xml,XNameIbp1DiastolicValue2_v3, "0"));
            dobj.Ibp1MapValue2 = short.Parse(GetValue(xml, XNameIbp1MapValue2_v3, "0"));

            // Channel 2 follows the same steps as channel 1, with the Ibp2 names.
            dobj.Ibp2ChannelState = ushort.Parse(GetValue(xml, XNameIbp2ChannelState_v3, "0"));
            dobj.Ibp2SourceLabel = short.Parse(GetValue(xml, XNameIbp2SourceLabel_v3, "0"));
            if (DataElementVersion(dobj.Container) > 3)
            {
                dobj.Ibp2DisplayFormat = ushort.Parse(GetValue(xml, XNameIbp2DisplayFormat_v3, "0"));
            }
            dobj.Ibp2SystolicDataFlags = byte.Parse(GetValue(xml, XNameIbp2SystolicDataFlags_v3, "0"));
            dobj.Ibp2SystolicAlarming = byte.Parse(GetValue(xml, XNameIbp2SystolicAlarming_v3, "0"));
            dobj.Ibp2DiastolicDataFlags = byte.Parse(GetValue(xml, XNameIbp2DiastolicDataFlags_v3, "0"));
            dobj.Ibp2DiastolicAlarming = byte.Parse(GetValue(xml, XNameIbp2DiastolicAlarming_v3, "0"));
            dobj.Ibp2MapDataFlags = byte.Parse(GetValue(xml, XNameIbp2MapDataFlags_v3, "0"));
            dobj.Ibp2MapAlarming = byte.Parse(GetValue(xml, XNameIbp2MapAlarming_v3, "0"));
            dobj.Ibp2SystolicValue1 = short.Parse(GetValue(xml, XNameIbp2SystolicValue1_v3, "0"));
            dobj.Ibp2DiastolicValue1 = short.Parse(GetValue(xml, XNameIbp2DiastolicValue1_v3, "0"));
            dobj.Ibp2MapValue1 = short.Parse(GetValue(xml, XNameIbp2MapValue1_v3, "0"));
            dobj.Ibp2SystolicValue2 = short.Parse(GetValue(xml, XNameIbp2SystolicValue2_v3, "0"));
            dobj.Ibp2DiastolicValue2 = short.Parse(GetValue(xml,XNameIbp2DiastolicValue2_v3, "0"));
            dobj.Ibp2MapValue2 = short.Parse(GetValue(xml,XNameIbp2MapValue2_v3, "0"));

            // Channel 3 follows the same steps, with the Ibp3 names.
            dobj.Ibp3ChannelState = ushort.Parse(GetValue(xml, XNameIbp3ChannelState_v3, "0"));
            dobj.Ibp3SourceLabel = short.Parse(GetValue(xml, XNameIbp3SourceLabel_v3, "0"));
            if (DataElementVersion(dobj.Container) > 3)
            {
                dobj.Ibp3DisplayFormat = ushort.Parse(GetValue(xml, XNameIbp3DisplayFormat_v3, "0"));
            }
            dobj.Ibp3SystolicDataFlags = byte.Parse(GetValue(xml, XNameIbp3SystolicDataFlags_v3, "0"));
            dobj.Ibp3SystolicAlarming = byte.Parse(GetValue(xml, XNameIbp3SystolicAlarming_v3, "0"));
            dobj.Ibp3DiastolicDataFlags = byte.Parse(GetValue(xml, XNameIbp3DiastolicDataFlags_v3, "0"));
            dobj.Ibp3DiastolicAlarming = byte.Parse(GetValue(xml, XNameIbp3DiastolicAlarming_v3, "0"));
            dobj.Ibp3MapDataFlags = byte.Parse(GetValue(xml, XNameIbp3MapDataFlags_v3, "0"));
            dobj.Ibp3MapAlarming = byte.Parse(GetValue(xml, XNameIbp3MapAlarming_v3, "0"));
            dobj.Ibp3SystolicValue1 = short.Parse(GetValue(xml, XNameIbp3SystolicValue1_v3, "0"));
            dobj.Ibp3DiastolicValue1 = short.Parse(GetValue(xml, XNameIbp3DiastolicValue1_v3, "0"));
            dobj.Ibp3MapValue1 = short.Parse(GetValue(xml, XNameIbp3MapValue1_v3, "0"));
            dobj.Ibp3SystolicValue2 = short.Parse(GetValue(xml, XNameIbp3SystolicValue2_v3, "0"));
            dobj.Ibp3DiastolicValue2 = short.Parse(GetValue(xml,XNameIbp3DiastolicValue2_v3, "0"));
            dobj.Ibp3MapValue2 = short.Parse(GetValue(xml,XNameIbp3MapValue2_v3, "0"));

            // Only the saturation reading exists in this layout; SpCo, SpMet and SpHb keep their
            // constructor defaults.
            dobj.Spo2ChannelState = ushort.Parse(GetValue(xml, XNameSpo2ChannelState_v3, "0"));
            dobj.Spo2DataFlags = byte.Parse(GetValue(xml, XNameSpo2DataFlags_v3, "0"));
            dobj.Spo2Alarming = byte.Parse(GetValue(xml, XNameSpo2Alarming_v3, "0"));
            dobj.Spo2SaturationValue = short.Parse(GetValue(xml, XNameSpo2SaturationValue_v3, "0"));

            // Resp reads its channel state, source label, flag and alarm values with the same "0"
            // fallback.
            dobj.RespChannelState = ushort.Parse(GetValue(xml, XNameRespChannelState_v3, "0"));
            dobj.RespSourceLabel = short.Parse(GetValue(xml, XNameRespSourceLabel_v3, "0"));
            // A string literal is used here, and it is equal to the value of
            // XNameRespNoBreathAlarmActive_v3.
            dobj.RespNoBreathAlarmActive = ushort.Parse(GetValue(xml, "RespNoBreathAlarmActive", "0"));
            dobj.RespDataFlags = byte.Parse(GetValue(xml, XNameRespDataFlags_v3, "0"));
            dobj.RespAlarming = byte.Parse(GetValue(xml, XNameRespAlarming_v3, "0"));
            dobj.RespValue = short.Parse(GetValue(xml, XNameRespValue_v3, "0"));

            // HR is read the same way, without a no-breath flag.
            dobj.HeartRateChannelState = ushort.Parse(GetValue(xml, XNameHeartRateChannelState_v3, "0"));
            dobj.HeartRateSourceLabel = short.Parse(GetValue(xml, XNameHeartRateSourceLabel_v3, "0"));
            dobj.HeartRateDataFlags = byte.Parse(GetValue(xml, XNameHeartRateDataFlags_v3, "0"));
            dobj.HeartRateAlarming = byte.Parse(GetValue(xml, XNameHeartRateAlarming_v3, "0"));
            dobj.HeartRateValue = short.Parse(GetValue(xml, XNameHeartRateValue_v3, "0"));

            // One flat units value covers all temperature channels and gives 0 when missing, where
            // the V4 reader starts from 4.
            dobj.TemperatureOriginalDisplayUnits = ushort.Parse(GetValue(xml, XNameTemperatureOriginalDisplayUnits_v3, "0"));

            // The temperature source label is stored as read, with no enum conversion.
            dobj.Temperature1ChannelState = ushort.Parse(GetValue(xml, XNameTemperature1ChannelState_v3, "0"));
            dobj.Temperature1SourceLabel = short.Parse(GetValue(xml, XNameTemperature1SourceLabel_v3, "0"));
            dobj.Temperature1DataFlags = byte.Parse(GetValue(xml, XNameTemperature1DataFlags_v3, "0"));
            dobj.Temperature1Alarming = byte.Parse(GetValue(xml, XNameTemperature1Alarming_v3, "0"));
            dobj.Temperature1Value1 = short.Parse(GetValue(xml, XNameTemperature1Value1_v3, "0"));
            dobj.Temperature1Value2 = short.Parse(GetValue(xml,XNameTemperature1Value2_v3, "0"));

            dobj.Temperature2ChannelState = ushort.Parse(GetValue(xml, XNameTemperature2ChannelState_v3, "0"));
            dobj.Temperature2SourceLabel = short.Parse(GetValue(xml, XNameTemperature2SourceLabel_v3, "0"));
            dobj.Temperature2DataFlags = byte.Parse(GetValue(xml, XNameTemperature2DataFlags_v3, "0"));
            dobj.Temperature2Alarming = byte.Parse(GetValue(xml, XNameTemperature2Alarming_v3, "0"));
            dobj.Temperature2Value1 = short.Parse(GetValue(xml, XNameTemperature2Value1_v3, "0"));
            dobj.Temperature2Value2 = short.Parse(GetValue(xml,XNameTemperature2Value2_v3, "0"));

            // The delta channel has no source label in this layout.
            dobj.TemperatureDeltaChannelState = ushort.Parse(GetValue(xml, XNameTemperatureDeltaChannelState_v3, "0"));
            dobj.TemperatureDeltaDataFlags = byte.Parse(GetValue(xml, XNameTemperatureDeltaDataFlags_v3, "0"));
            dobj.TemperatureDeltaAlarming = byte.Parse(GetValue(xml, XNameTemperatureDeltaAlarming_v3, "0"));
            dobj.TemperatureDeltaValue1 = short.Parse(GetValue(xml, XNameTemperatureDeltaValue1_v3, "0"));
            dobj.TemperatureDeltaValue2 = short.Parse(GetValue(xml,XNameTemperatureDeltaValue2_v3, "0"));
        }

        // From V2 and earler XML file
        private static void FromXmlV2Minus(XElement xml, TrendDataElement dobj)
        {
            // This reader repeats FromXmlV3 with the verbose names. Unlike FromXmlV3, it never
            // consults XmlFileVersion and reads the NIBP channel state unconditionally.
            dobj.PatientMode = byte.Parse(GetValue(xml, XNamePatientMode_v2, "0"));

            // As in FromXmlV3, a missing units element gives 0.
            dobj.Co2OriginalDisplayUnits = ushort.Parse(GetValue(xml, XNameCo2OriginalDisplayUnits_v2, "0"));
            // Missing channel states give 0, which is On.
            dobj.Etco2ChannelState = ushort.Parse(GetValue(xml, XNameEtco2ChannelState_v2, "0"));
            dobj.Etco2DataFlags = byte.Parse(GetValue(xml, XNameEtco2DataFlags_v2, "0"));
            dobj.Etco2Alarming = byte.Parse(GetValue(xml, XNameEtco2Alarming_v2, "0"));
            dobj.Etco2Value1 = short.Parse(GetValue(xml, XNameEtco2Value1_v2, "0"));
            dobj.Etco2Value2 = short.Parse(GetValue(xml,XNameEtco2Value2_v2, "0"));
            dobj.Etco2Value3 = short.Parse(GetValue(xml, XNameEtco2Value3_v2, "0"));
            dobj.Fico2ChannelState = ushort.Parse(GetValue(xml, XNameFico2ChannelState_v2, "0"));
            dobj.Fico2DataFlags = byte.Parse(GetValue(xml, XNameFico2DataFlags_v2, "0"));
            dobj.Fico2Alarming = byte.Parse(GetValue(xml, XNameFico2Alarming_v2, "0"));
            dobj.Fico2Value1 = short.Parse(GetValue(xml, XNameFico2Value1_v2, "0"));
            dobj.Fico2Value2 = short.Parse(GetValue(xml,XNameFico2Value2_v2, "0"));
            dobj.Fico2Value3 = short.Parse(GetValue(xml, XNameFico2Value3_v2, "0"));

            dobj.NibpOriginalDisplayUnits = ushort.Parse(GetValue(xml, XNameNibpOriginalDisplayUnits_v2, "0"));
            // Display formats are read only when DataElementVersion exceeds 3.
            if (DataElementVersion(dobj.Container) > 3)
            {
                dobj.NibpDisplayFormat = ushort.Parse(GetValue(xml, XNameNibpDisplayFormat_v2, "0"));
            }
            // NIBP time is read only when DataElementVersion exceeds 1.
            if (DataElementVersion(dobj.Container) > 1)
            {
                // A string literal is used here, and it is equal to the value of XNameNibpTime_v2.
                string time = GetValue(xml, "NibpTime", "1970-01-01T00:00:00.00");
                IFormatProvider ifp = new CultureInfo("en-US");
                // The same exact pattern and culture as in FromXmlV3, so text with other than two
                // fraction digits throws FormatException.
                dobj.LocalNibpTime = DateTime.ParseExact(time, @"yyyy-MM-ddTHH:mm:ss.ff", ifp);

            }
            // The channel state is read after the time, with no version gate.
            dobj.NibpChannelState = ushort.Parse(GetValue(xml, XNameNibpChannelState_v2, "0"));
            // NumberStyles.HexNumber accepts plain hex digits with no "0x" prefix, so "1A" gives
            // 26 while "0x1A" throws FormatException.
            dobj.NibpStatus = ushort.Parse(GetValue(xml, XNameNibpStatus_v2, "0"), NumberStyles.HexNumber);
            // The flags are stored as parsed, with no clamping.
            dobj.NibpSystolicDataFlags = byte.Parse(GetValue(xml, XNameNibpSystolicDataFlags_v2, "0"));
            dobj.NibpSystolicAlarming = byte.Parse(GetValue(xml, XNameNibpSystolicAlarming_v2, "0"));
            dobj.NibpDiastolicDataFlags = byte.Parse(GetValue(xml, XNameNibpDiastolicDataFlags_v2, "0"));
            dobj.NibpDiastolicAlarming = byte.Parse(GetValue(xml, XNameNibpDiastolicAlarming_v2, "0"));
            dobj.NibpMapDataFlags = byte.Parse(GetValue(xml, XNameNibpMapDataFlags_v2, "0"));
            dobj.NibpMapAlarming = byte.Parse(GetValue(xml, XNameNibpMapAlarming_v2, "0"));
            dobj.NibpSystolicValue1 = short.Parse(GetValue(xml, XNameNibpSystolicValue1_v2, "0"));
            dobj.NibpDiastolicValue1 = short.Parse(GetValue(xml, XNameNibpDiastolicValue1_v2, "0"));
            dobj.NibpMapValue1 = short.Parse(GetValue(xml, XNameNibpMapValue1_v2, "0"));
            dobj.NibpSystolicValue2 = short.Parse(GetValue(xml, XNameNibpSystolicValue2_v2, "0"));
            dobj.NibpDiastolicValue2 = short.Parse(GetValue(xml,XNameNibpDiastolicValue2_v2, "0"));
            dobj.NibpMapValue2 = short.Parse(GetValue(xml, XNameNibpMapValue2_v2, "0"));

            // One units value covers all three IBP channels, as in the abbreviated layout.
            dobj.IbpOriginalDisplayUnits = ushort.Parse(GetValue(xml, XNameIbpOriginalDisplayUnits_v2, "0"));
            dobj.Ibp1ChannelState = ushort.Parse(GetValue(xml, XNameIbp1ChannelState_v2, "0"));
            dobj.Ibp1SourceLabel = short.Parse(GetValue(xml, XNameIbp1SourceLabel_v2, "0"));
            // Channel 1's display format is gated on DataElementVersion exceeding 3.
            if (DataElementVersion(dobj.Container) > 3)
            {
                dobj.Ibp1DisplayFormat = ushort.Parse(GetValue(xml, XNameIbp1DisplayFormat_v2, "0"));
            }
            dobj.Ibp1SystolicDataFlags = byte.Parse(GetValue(xml, XNameIbp1SystolicDataFlags_v2, "0"));
            dobj.Ibp1SystolicAlarming = byte.Parse(GetValue(xml, XNameIbp1SystolicAlarming_v2, "0"));
            dobj.Ibp1DiastolicDataFlags = byte.Parse(GetValue(xml, XNameIbp1DiastolicDataFlags_v2, "0"));
            dobj.Ibp1DiastolicAlarming = byte.Parse(GetValue(xml, XNameIbp1DiastolicAlarming_v2, "0"));
            dobj.Ibp1MapDataFlags = byte.Parse(GetValue(xml, XNameIbp1MapDataFlags_v2, "0"));
            dobj.Ibp1MapAlarming = byte.Parse(GetValue(xml, XNameIbp1MapAlarming_v2, "0"));
            dobj.Ibp1SystolicValue1 = short.Parse(GetValue(xml, XNameIbp1SystolicValue1_v2, "0"));
            dobj.Ibp1DiastolicValue1 = short.Parse(GetValue(xml, XNameIbp1DiastolicValue1_v2, "0"));
            dobj.Ibp1MapValue1 = short.Parse(GetValue(xml, XNameIbp1MapValue1_v2, "0"));
            dobj.Ibp1SystolicValue2 = short.Parse(GetValue(xml, XNameIbp1SystolicValue2_v2, "0"));
            dobj.Ibp1DiastolicValue2 = short.Parse(GetValue(xml,XNameIbp1DiastolicValue2_v2, "0"));
            dobj.Ibp1MapValue2 = short.Parse(GetValue(xml, XNameIbp1MapValue2_v2, "0"));

            // Channel 2 repeats the channel 1 steps with the verbose Ibp2 names.
            dobj.Ibp2ChannelState = ushort.Parse(GetValue(xml, XNameIbp2ChannelState_v2, "0"));
            dobj.Ibp2SourceLabel = short.Parse(GetValue(xml, XNameIbp2SourceLabel_v2, "0"));
            if (DataElementVersion(dobj.Container) > 3)
            {
                dobj.Ibp2DisplayFormat = ushort.Parse(GetValue(xml, XNameIbp2DisplayFormat_v2, "0"));
            }
            dobj.Ibp2SystolicDataFlags = byte.Parse(GetValue(xml, XNameIbp2SystolicDataFlags_v2, "0"));
            dobj.Ibp2SystolicAlarming = byte.Parse(GetValue(xml, XNameIbp2SystolicAlarming_v2, "0"));
            dobj.Ibp2DiastolicDataFlags = byte.Parse(GetValue(xml, XNameIbp2DiastolicDataFlags_v2, "0"));
            dobj.Ibp2DiastolicAlarming = byte.Parse(GetValue(xml, XNameIbp2DiastolicAlarming_v2, "0"));
            dobj.Ibp2MapDataFlags = byte.Parse(GetValue(xml, XNameIbp2MapDataFlags_v2, "0"));
            dobj.Ibp2MapAlarming = byte.Parse(GetValue(xml, XNameIbp2MapAlarming_v2, "0"));
            dobj.Ibp2SystolicValue1 = short.Parse(GetValue(xml, XNameIbp2SystolicValue1_v2, "0"));
            dobj.Ibp2DiastolicValue1 = short.Parse(GetValue(xml, XNameIbp2DiastolicValue1_v2, "0"));
            dobj.Ibp2MapValue1 = short.Parse(GetValue(xml, XNameIbp2MapValue1_v2, "0"));
            dobj.Ibp2SystolicValue2 = short.Parse(GetValue(xml, XNameIbp2SystolicValue2_v2, "0"));
            dobj.Ibp2DiastolicValue2 = short.Parse(GetValue(xml,XNameIbp2DiastolicValue2_v2, "0"));
            dobj.Ibp2MapValue2 = short.Parse(GetValue(xml,XNameIbp2MapValue2_v2, "0"));

            // Channel 3 repeats the same steps with the Ibp3 names.
            dobj.Ibp3ChannelState = ushort.Parse(GetValue(xml, XNameIbp3ChannelState_v2, "0"));
            dobj.Ibp3SourceLabel = short.Parse(GetValue(xml, XNameIbp3SourceLabel_v2, "0"));
            if (DataElementVersion(dobj.Container) > 3)
            {
                dobj.Ibp3DisplayFormat = ushort.Parse(GetValue(xml, XNameIbp3DisplayFormat_v2, "0"));
            }
            dobj.Ibp3SystolicDataFlags = byte.Parse(GetValue(xml, XNameIbp3SystolicDataFlags_v2, "0"));
            dobj.Ibp3SystolicAlarming = byte.Parse(GetValue(xml, XNameIbp3SystolicAlarming_v2, "0"));
            dobj.Ibp3DiastolicDataFlags = byte.Parse(GetValue(xml, XNameIbp3DiastolicDataFlags_v2, "0"));
            dobj.Ibp3DiastolicAlarming = byte.Parse(GetValue(xml, XNameIbp3DiastolicAlarming_v2, "0"));
            dobj.Ibp3MapDataFlags = byte.Parse(GetValue(xml, XNameIbp3MapDataFlags_v2, "0"));
            dobj.Ibp3MapAlarming = byte.Parse(GetValue(xml, XNameIbp3MapAlarming_v2, "0"));
            dobj.Ibp3SystolicValue1 = short.Parse(GetValue(xml, XNameIbp3SystolicValue1_v2, "0"));
            dobj.Ibp3DiastolicValue1 = short.Parse(GetValue(xml, XNameIbp3DiastolicValue1_v2, "0"));
            dobj.Ibp3MapValue1 = short.Parse(GetValue(xml, XNameIbp3MapValue1_v2, "0"));
            dobj.Ibp3SystolicValue2 = short.Parse(GetValue(xml, XNameIbp3SystolicValue2_v2, "0"));
            dobj.Ibp3DiastolicValue2 = short.Parse(GetValue(xml,XNameIbp3DiastolicValue2_v2, "0"));
            dobj.Ibp3MapValue2 = short.Parse(GetValue(xml,XNameIbp3MapValue2_v2, "0"));

            // Only the saturation reading exists here as well.
            dobj.Spo2ChannelState = ushort.Parse(GetValue(xml, XNameSpo2ChannelState_v2, "0"));
            dobj.Spo2DataFlags = byte.Parse(GetValue(xml, XNameSpo2DataFlags_v2, "0"));
            dobj.Spo2Alarming = byte.Parse(GetValue(xml, XNameSpo2Alarming_v2, "0"));
            dobj.Spo2SaturationValue = short.Parse(GetValue(xml, XNameSpo2SaturationValue_v2, "0"));

            dobj.RespChannelState = ushort.Parse(GetValue(xml, XNameRespChannelState_v2, "0"));
            dobj.RespSourceLabel = short.Parse(GetValue(xml, XNameRespSourceLabel_v2, "0"));
            // The same literal as in FromXmlV3; its text equals XNameRespNoBreathAlarmActive_v2.
            dobj.RespNoBreathAlarmActive = ushort.Parse(GetValue(xml, "RespNoBreathAlarmActive", "0"));
            dobj.RespDataFlags = byte.Parse(GetValue(xml, XNameRespDataFlags_v2, "0"));
            dobj.RespAlarming = byte.Parse(GetValue(xml, XNameRespAlarming_v2, "0"));
            dobj.RespValue = short.Parse(GetValue(xml, XNameRespValue_v2, "0"));

            // HR follows the same pattern with the verbose names.
            dobj.HeartRateChannelState = ushort.Parse(GetValue(xml, XNameHeartRateChannelState_v2, "0"));
            dobj.HeartRateSourceLabel = short.Parse(GetValue(xml, XNameHeartRateSourceLabel_v2, "0"));
            dobj.HeartRateDataFlags = byte.Parse(GetValue(xml, XNameHeartRateDataFlags_v2, "0"));
            dobj.HeartRateAlarming = byte.Parse(GetValue(xml, XNameHeartRateAlarming_v2, "0"));
            dobj.HeartRateValue = short.Parse(GetValue(xml, XNameHeartRateValue_v2, "0"));

            // The shared temperature units give 0 when missing.
            dobj.TemperatureOriginalDisplayUnits = ushort.Parse(GetValue(xml, XNameTemperatureOriginalDisplayUnits_v2, "0"));

            // Temperature channel 1 stores its source label as read.
            dobj.Temperature1ChannelState = ushort.Parse(GetValue(xml, XNameTemperature1ChannelState_v2, "0"));
            dobj.Temperature1SourceLabel = short.Parse(GetValue(xml, XNameTemperature1SourceLabel_v2, "0"));
            dobj.Temperature1DataFlags = byte.Parse(GetValue(xml, XNameTemperature1DataFlags_v2, "0"));
            dobj.Temperature1Alarming = byte.Parse(GetValue(xml, XNameTemperature1Alarming_v2, "0"));
            dobj.Temperature1Value1 = short.Parse(GetValue(xml, XNameTemperature1Value1_v2, "0"));
            dobj.Temperature1Value2 = short.Parse(GetValue(xml,XNameTemperature1Value2_v2, "0"));

            // Channel 2 follows the same pattern.
            dobj.Temperature2ChannelState = ushort.Parse(GetValue(xml, XNameTemperature2ChannelState_v2, "0"));
            dobj.Temperature2SourceLabel = short.Parse(GetValue(xml, XNameTemperature2SourceLabel_v2, "0"));
            dobj.Temperature2DataFlags = byte.Parse(GetValue(xml, XNameTemperature2DataFlags_v2, "0"));
            dobj.Temperature2Alarming = byte.Parse(GetValue(xml, XNameTemperature2Alarming_v2, "0"));
            dobj.Temperature2Value1 = short.Parse(GetValue(xml, XNameTemperature2Value1_v2, "0"));
            dobj.Temperature2Value2 = short.Parse(GetValue(xml,XNameTemperature2Value2_v2, "0"));

            // The delta channel has no source label to read.
            dobj.TemperatureDeltaChannelState = ushort.Parse(GetValue(xml, XNameTemperatureDeltaChannelState_v2, "0"));
            dobj.TemperatureDeltaDataFlags = byte.Parse(GetValue(xml, XNameTemperatureDeltaDataFlags_v2, "0"));
            dobj.TemperatureDeltaAlarming = byte.Parse(GetValue(xml, XNameTemperatureDeltaAlarming_v2, "0"));
            dobj.TemperatureDeltaValue1 = short.Parse(GetValue(xml, XNameTemperatureDeltaValue1_v2, "0"));
            dobj.TemperatureDeltaValue2 = short.Parse(GetValue(xml,XNameTemperatureDeltaValue2_v2, "0"));
        }


        /// <summary>
        /// Maps a record's header RecordVersion to the data element version that gates optional
        /// fields in the V3 and older readers. Only TrendEvent and SnapshotReport have their own
        /// tables; any other record type gets 7, which passes both the "&gt; 1" and "&gt; 3" gates.
        /// </summary>
        public static ushort DataElementVersion(DomainDataRecord dobj)
        {
            // version is assigned on every branch below before it is returned.
            ushort version;
            // The is tests are false for a null dobj, so a null container skips both branches
            // without being dereferenced and gets 7.
            if (dobj is TrendEvent)
            {
                // A TrendEvent outside 2..8 counts as version 1, so its old readers skip both the
                // NIBP time and the display formats. For example, RecordVersion 0 or 9 gives 1.
                if (dobj.Header.RecordVersion < 2 || dobj.Header.RecordVersion > 8)
                {
                    version = 1;
                }
                else if (dobj.Header.RecordVersion == 8)
                {
                    // RecordVersion 8 maps to 7, the same result the switch below gives for 5, 6
                    // and 7, so TrendEvent versions 5 through 8 all read every gated field.
                    version = 7;
                }
                else
                {
                    // TrendEvent RecordVersions 2, 3 and 4 keep their own number. RecordVersions
                    // 5, 6 and 7 fall to the default and map to 7. For example, 4 gives 4, which
                    // passes the "> 3" display-format gate, while 3 gives 3, which does not.
                    switch (dobj.Header.RecordVersion)
                    {
                        case 4:
                            version = 4;
                            break;
                        case 3:
                            version = 3;
                            break;
                        case 2:
                            version = 2;
                            break;
                        default:
                            version = 7;
                            break;
                    }
                }
            }
            else if (dobj is SnapshotReport)
            {
                // A SnapshotReport outside 2..12 counts as version 1. For example, 13 gives 1, so
                // the NIBP time and display formats are not read.
                if (dobj.Header.RecordVersion < 2 || dobj.Header.RecordVersion > 12)
                {
                    version = 1;
                }
                else if (dobj.Header.RecordVersion == 12)
                {
                    // RecordVersion 12 gives 7, as do 7 through 11 in the switch below, so all of
                    // these read both the NIBP time and the display formats.
                    version = 7;
                }
                else
                {
                    // SnapshotReport numbering runs ahead of the element version. RecordVersions 5
                    // and 6 give 4, 3 and 4 give 3, and 2 gives 2. RecordVersions 7 to 11 reach
                    // the default and give 7. So a snapshot at RecordVersion 4 still reads no
                    // display formats, because 3 does not pass "> 3".
                    switch (dobj.Header.RecordVersion)
                    {
                        case 5:
                        case 6:
                            version = 4;
                            break;
                        case 3:
                        case 4:
                            version = 3;
                            break;
                        case 2:
                            version = 2;
                            break;
                        default:
                            version = 7;
                            break;
                    }
                }
            }
            else
            {
                // Any other record type gets 7, which passes both gates, so the old readers read
                // every gated field for it.
                version = 7;
            }

            // The callers only compare this with 1 and 3, so the exact number matters less than
            // where it falls: 1 reads neither gated field, 2 and 3 read the NIBP time but no
            // display formats, and 4 or 7 read both.
            return version;
        }
    }
}
