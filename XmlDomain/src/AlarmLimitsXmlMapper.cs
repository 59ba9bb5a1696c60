/*
 * Converts an AlarmLimits record to and from XML, with each alarm carried as four byte flags:
 * upper limit enabled, upper limit changed, lower limit enabled and lower limit changed. ToXml
 * writes one nested layout: a header, one element per parameter, Nibp and three Seq-numbered Ibp
 * groups with Sys, Dia and Map children, and three Temp elements told apart by Type. FromXml reads
 * the static TdrProperties.XmlFileVersion and hands versions above 3 to FromXmlV4Plus for that
 * layout and older ones to FromXmlV3Minus for a flat layout. Both directions record exceptions in
 * the IMediaInfo and return what was built so far.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
    /// <summary>
    /// Every member is static and the class keeps no state of its own, so results depend only on
    /// the arguments and on the TdrProperties settings read during the call. GetAttr and GetValue
    /// are not declared here, so they come from the base type.
    /// </summary>
    public class AlarmLimitsXmlMapper : XmlBase
    {
        /// <summary>
        /// Holds the same text as XNameAlarmLimits_v3, so the XNameAlarmLimits property gives the
        /// same root name for every file version.
        /// </summary>
        private const String XNameAlarmLimits_v4 = "AlarmLimits";
        /// <summary>
        /// Element names for the nested layout, one per parameter group. ToXml writes them and
        /// FromXmlV4Plus finds each by name, so the order of siblings in the document does not
        /// matter when reading.
        /// </summary>
        public const String XNameHr = "Hr";
        public const String XNameNibp = "Nibp";
        public const String XNameResp = "Resp";
        public const String XNameEtco2 = "Etco2";
        public const String XNameFico2 = "Fico2";
        public const String XNameSpo2 = "Spo2";
        public const String XNameIbp = "Ibp";
        public const String XNameTemp = "Temp";
        public const String XNameSpCo = "SpCo";
        public const String XNameSpMet = "SpMet";
        
        /// <summary>
        /// Sys, Dia and Map name the three children inside each Nibp and Ibp element. Seq is an
        /// attribute, not an element, and it holds 1, 2 or 3 to tell apart the three Ibp elements
        /// that share one name.
        /// </summary>
        public const String XNameSys = "Sys";
        public const String XNameDia = "Dia";
        public const String XNameMap = "Map";
        public const String XNameSeq = "Seq";                                                              
        
        /// <summary>
        /// Attribute on each Temp element with the value "1", "2" or "delta". The reader's switch
        /// compares these strings exactly, so "Delta" or "01" matches no case and that element is
        /// ignored.
        /// </summary>
        public const String XNameType = "Type";

        //Version 3 elements
        public const String XNameAlarmLimits_v3 = "AlarmLimits";

        /// <summary>
        /// Flat element names, each holding a single flag directly under the root. Only
        /// FromXmlV3Minus reads them, and ToXml never writes them.
        /// </summary>
        public const String XNameHeartRateULimEnabled = "HeartRateULimEnabled";
        public const String XNameHeartRateULimChanged = "HeartRateULimChanged";
        public const String XNameHeartRateLLimEnabled = "HeartRateLLimEnabled";
        public const String XNameHeartRateLLimChanged = "HeartRateLLimChanged";
        public const String XNameNibpSysULimEnabled = "NibpSysULimEnabled";
        public const String XNameNibpSysULimChanged = "NibpSysULimChanged";
        public const String XNameNibpSysLLimEnabled = "NibpSysLLimEnabled";
        public const String XNameNibpSysLLimChanged = "NibpSysLLimChanged";
        public const String XNameNibpDiaULimEnabled = "NibpDiaULimEnabled";
        public const String XNameNibpDiaULimChanged = "NibpDiaULimChanged";
        public const String XNameNibpDiaLLimEnabled = "NibpDiaLLimEnabled";
        public const String XNameNibpDiaLLimChanged = "NibpDiaLLimChanged";
        public const String XNameNibpMapULimEnabled = "NibpMapULimEnabled";
        public const String XNameNibpMapULimChanged = "NibpMapULimChanged";
        public const String XNameNibpMapLLimEnabled = "NibpMapLLimEnabled";
        public const String XNameNibpMapLLimChanged = "NibpMapLLimChanged";
        public const String XNameRespULimEnabled = "RespULimEnabled";
        public const String XNameRespULimChanged = "RespULimChanged";
        public const String XNameRespLLimEnabled = "RespLLimEnabled";
        public const String XNameRespLLimChanged = "RespLLimChanged";
        public const String XNameEtco2ULimEnabled = "Etco2ULimEnabled";
        public const String XNameEtco2ULimChanged = "Etco2ULimChanged";
        public const String XNameEtco2LLimEnabled = "Etco2LLimEnabled";
        public const String XNameEtco2LLimChanged = "Etco2LLimChanged";
        public const String XNameFico2ULimEnabled = "Fico2ULimEnabled";
        public const String XNameFico2ULimChanged = "Fico2ULimChanged";
        public const String XNameFico2LLimEnabled = "Fico2LLimEnabled";
        public const String XNameFico2LLimChanged = "Fico2LLimChanged";
        public const String XNameSpo2ULimEnabled = "Spo2ULimEnabled";
        public const String XNameSpo2ULimChanged = "Spo2ULimChanged";
        public const String XNameSpo2LLimEnabled = "Spo2LLimEnabled";
        public const String XNameSpo2LLimChanged = "Spo2LLimChanged";
        public const String XNameIbp1SysULimEnabled = "Ibp1SysULimEnabled";
        public const String XNameIbp1SysULimChanged = "Ibp1SysULimChanged";
        public const String XNameIbp1SysLLimEnabled = "Ibp1SysLLimEnabled";
        public const String XNameIbp1SysLLimChanged = "Ibp1SysLLimChanged";
        public const String XNameIbp1DiaULimEnabled = "Ibp1DiaULimEnabled";
        public const String XNameIbp1DiaULimChanged = "Ibp1DiaULimChanged";
        public const String XNameIbp1DiaLLimEnabled = "Ibp1DiaLLimEnabled";
        public const String XNameIbp1DiaLLimChanged = "Ibp1DiaLLimChanged";
        public const String XNameIbp1MapULimEnabled = "Ibp1MapULimEnabled";
        public const String XNameIbp1MapULimChanged = "Ibp1MapULimChanged";
        public const String XNameIbp1MapLLimEnabled = "Ibp1MapLLimEnabled";
        public const String XNameIbp1MapLLimChanged = "Ibp1MapLLimChanged";
        
        public const String XNameIbp2SysULimEnabled = "Ibp2SysULimEnabled";
        public const String XNameIbp2SysULimChanged = "Ibp2SysULimChanged";
        public const String XNameIbp2SysLLimEnabled = "Ibp2SysLLimEnabled";
        public const String XNameIbp2SysLLimChanged = "Ibp2SysLLimChanged";
        public const String XNameIbp2DiaULimEnabled = "Ibp2DiaULimEnabled";
        public const String XNameIbp2DiaULimChanged = "Ibp2DiaULimChanged";
        public const String XNameIbp2DiaLLimEnabled = "Ibp2DiaLLimEnabled";
        public const String XNameIbp2DiaLLimChanged = "Ibp2DiaLLimChanged";
        public const String XNameIbp2MapULimEnabled = "Ibp2MapULimEnabled";
        public const String XNameIbp2MapULimChanged = "Ibp2MapULimChanged";
        public const String XNameIbp2MapLLimEnabled = "Ibp2MapLLimEnabled";
        public const String XNameIbp2MapLLimChanged = "Ibp2MapLLimChanged";
        
        public const String XNameIbp3SysULimEnabled = "Ibp3SysULimEnabled";
        public const String XNameIbp3SysULimChanged = "Ibp3SysULimChanged";
        public const String XNameIbp3SysLLimEnabled = "Ibp3SysLLimEnabled";
        public const String XNameIbp3SysLLimChanged = "Ibp3SysLLimChanged";
        public const String XNameIbp3DiaULimEnabled = "Ibp3DiaULimEnabled";
        public const String XNameIbp3DiaULimChanged = "Ibp3DiaULimChanged";
        public const String XNameIbp3DiaLLimEnabled = "Ibp3DiaLLimEnabled";
        public const String XNameIbp3DiaLLimChanged = "Ibp3DiaLLimChanged";
        public const String XNameIbp3MapULimEnabled = "Ibp3MapULimEnabled";
        public const String XNameIbp3MapULimChanged = "Ibp3MapULimChanged";
        public const String XNameIbp3MapLLimEnabled = "Ibp3MapLLimEnabled";
        public const String XNameIbp3MapLLimChanged = "Ibp3MapLLimChanged";

        /// <summary>
        /// In the flat layout Temp1, Temp2 and TempDelta each have their own four names. In the
        /// nested layout they become the three Temp elements separated by the Type attribute.
        /// </summary>
        public const String XNameTemp1ULimEnabled = "Temp1ULimEnabled";
        public const String XNameTemp1ULimChanged = "Temp1ULimChanged";
        public const String XNameTemp1LLimEnabled = "Temp1LLimEnabled";
        public const String XNameTemp1LLimChanged = "Temp1LLimChanged";
        public const String XNameTemp2ULimEnabled = "Temp2ULimEnabled";
        public const String XNameTemp2ULimChanged = "Temp2ULimChanged";
        public const String XNameTemp2LLimEnabled = "Temp2LLimEnabled";
        public const String XNameTemp2LLimChanged = "Temp2LLimChanged";
        public const String XNameTempDeltaULimEnabled = "TempDeltaULimEnabled";
        public const String XNameTempDeltaULimChanged = "TempDeltaULimChanged";
        public const String XNameTempDeltaLLimEnabled = "TempDeltaLLimEnabled";
        public const String XNameTempDeltaLLimChanged = "TempDeltaLLimChanged";
        
        /// <summary>
        /// Source label names for the flat layout. FromXmlV3Minus parses them as short, and only
        /// when the record version is above 1.
        /// </summary>
        public const String XNameIbp1SourceLabel = "Ibp1SourceLabel";
        public const String XNameIbp2SourceLabel = "Ibp2SourceLabel";
        public const String XNameIbp3SourceLabel = "Ibp3SourceLabel";
        public const String XNameTemp1SourceLabel = "Temp1SourceLabel";
        public const String XNameTemp2SourceLabel = "Temp2SourceLabel";

        /// <summary>
        /// The root name is chosen again on every access from the static XmlFileVersion, so ToXml
        /// picks it up at the moment of the call.
        /// </summary>
        public static String XNameAlarmLimits
        {
            get
            {
                // The boundary is the same one FromXml uses: version 3 and below counts as old,
                // and 4 and above as new.
                if (TdrProperties.XmlFileVersion <= 3)
                {
                    return XNameAlarmLimits_v3;
                }
                else
                {
                    return XNameAlarmLimits_v4;
                }
            }
        }

        /// <summary>
        /// Builds the nested layout whatever XmlFileVersion says; only the root name comes from
        /// that setting. The children are added in this order: header, Hr, Nibp, Resp, Etco2,
        /// Fico2, Spo2, three Ibp, three Temp, and then SpCo and SpMet when the record version
        /// allows. Any exception is recorded in mediaInfo rather than thrown.
        /// </summary>
        public static XElement ToXml(AlarmLimits dobj, IMediaInfo mediaInfo)
        {
            // The root is created before the try block, so the method still returns an element
            // when a later step fails.
            XElement xml = new XElement(XNameAlarmLimits);

            try
            {
                // TdrRecVer is written only when OptionalXml is set. FromXmlV4Plus passes "3" to
                // GetAttr as the default for this attribute, which matters for the SpCo and SpMet
                // check on reading.
                if (TdrProperties.OptionalXml)
                {
                    xml.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                }

                // The header is built from both dobj.Header and dobj.Case, and it shares the same
                // mediaInfo for its own error reporting.
                xml.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));

                // Each AlarmConfigXml.ToXml call takes a name and then four flags in a fixed
                // order: upper enabled, upper changed, lower enabled, lower changed.
                // AlarmConfigXml.FromXml returns them by ref in the same order, so any change to
                // the order must be made on both sides.
                xml.Add(AlarmConfigXml.ToXml(XNameHr,
                    dobj.HeartRateULimEnabled, dobj.HeartRateULimChanged,
                    dobj.HeartRateLLimEnabled, dobj.HeartRateLLimChanged));

                // Nibp has no flags of its own. It only wraps the Sys, Dia and Map elements, each
                // made by AlarmConfigXml.
                XElement nibp = new XElement(XNameNibp);
                nibp.Add(AlarmConfigXml.ToXml(XNameSys,
                    dobj.NibpSysULimEnabled, dobj.NibpSysULimChanged,
                    dobj.NibpSysLLimEnabled, dobj.NibpSysLLimChanged));
                nibp.Add(AlarmConfigXml.ToXml(XNameDia,
                    dobj.NibpDiaULimEnabled, dobj.NibpDiaULimChanged,
                    dobj.NibpDiaLLimEnabled, dobj.NibpDiaLLimChanged));
                nibp.Add(AlarmConfigXml.ToXml(XNameMap,
                    dobj.NibpMapULimEnabled, dobj.NibpMapULimChanged,
                    dobj.NibpMapLLimEnabled, dobj.NibpMapLLimChanged));

                // Nibp is attached only after all three children are built. If one of them throws,
                // the Nibp element is missing from the output altogether instead of being half
                // filled.
                xml.Add(nibp);

                xml.Add(AlarmConfigXml.ToXml(XNameResp,
                    dobj.RespULimEnabled, dobj.RespULimChanged,
                    dobj.RespLLimEnabled, dobj.RespLLimChanged));
                xml.Add(AlarmConfigXml.ToXml(XNameEtco2,
                    dobj.Etco2ULimEnabled, dobj.Etco2ULimChanged,
                    dobj.Etco2LLimEnabled, dobj.Etco2LLimChanged));
                xml.Add(AlarmConfigXml.ToXml(XNameFico2,
                    dobj.Fico2ULimEnabled, dobj.Fico2ULimChanged,
                    dobj.Fico2LLimEnabled, dobj.Fico2LLimChanged));
                xml.Add(AlarmConfigXml.ToXml(XNameSpo2,
                    dobj.Spo2ULimEnabled, dobj.Spo2ULimChanged,
                    dobj.Spo2LLimEnabled, dobj.Spo2LLimChanged));

                // The three Ibp elements share one name. The Seq attribute set here is the only
                // thing FromXmlV4Plus switches on to choose which set of fields an element fills.
                XElement ibp1 = new XElement(XNameIbp);
                ibp1.Add(new XAttribute(XNameSeq, 1));
                ibp1.Add(AlarmConfigXml.ToXml(XNameSys,
                    dobj.Ibp1SysULimEnabled, dobj.Ibp1SysULimChanged,
                    dobj.Ibp1SysLLimEnabled, dobj.Ibp1SysLLimChanged));
                ibp1.Add(AlarmConfigXml.ToXml(XNameDia,
                    dobj.Ibp1DiaULimEnabled, dobj.Ibp1DiaULimChanged,
                    dobj.Ibp1DiaLLimEnabled, dobj.Ibp1DiaLLimChanged));
                ibp1.Add(AlarmConfigXml.ToXml(XNameMap,
                    dobj.Ibp1MapULimEnabled, dobj.Ibp1MapULimChanged,
                    dobj.Ibp1MapLLimEnabled, dobj.Ibp1MapLLimChanged));
                // The stored source label goes through SourceLabel.GetIbpEnum and is cast to short
                // before it is written under IbpDataSrc. On reading, GetIbp1Xml stores whatever
                // DataSourceXml.FromXml returns and does not apply that conversion in reverse.
                ibp1.Add(DataSourceXml.ToXml("IbpDataSrc", (short)SourceLabel.GetIbpEnum(dobj.Ibp1SourceLabel)));
                
                // It is added after its data source child. So if GetIbpEnum throws for this
                // channel, Ibp1 is absent and everything before it is kept.
                xml.Add(ibp1);

                // Same structure as Ibp1, with Seq 2 and the Ibp2 fields.
                XElement ibp2 = new XElement(XNameIbp);
                ibp2.Add(new XAttribute(XNameSeq, 2));
                ibp2.Add(AlarmConfigXml.ToXml(XNameSys,
                    dobj.Ibp2SysULimEnabled, dobj.Ibp2SysULimChanged,
                    dobj.Ibp2SysLLimEnabled, dobj.Ibp2SysLLimChanged));
                ibp2.Add(AlarmConfigXml.ToXml(XNameDia,
                    dobj.Ibp2DiaULimEnabled, dobj.Ibp2DiaULimChanged,
                    dobj.Ibp2DiaLLimEnabled, dobj.Ibp2DiaLLimChanged));
                ibp2.Add(AlarmConfigXml.ToXml(XNameMap,
                    dobj.Ibp2MapULimEnabled, dobj.Ibp2MapULimChanged,
                    dobj.Ibp2MapLLimEnabled, dobj.Ibp2MapLLimChanged));
                ibp2.Add(DataSourceXml.ToXml("IbpDataSrc", (short)SourceLabel.GetIbpEnum(dobj.Ibp2SourceLabel)));
                
                xml.Add(ibp2);

                // Same structure as Ibp1, with Seq 3 and the Ibp3 fields.
                XElement ibp3 = new XElement(XNameIbp);
                ibp3.Add(new XAttribute(XNameSeq, 3));
                ibp3.Add(AlarmConfigXml.ToXml(XNameSys,
                    dobj.Ibp3SysULimEnabled, dobj.Ibp3SysULimChanged,
                    dobj.Ibp3SysLLimEnabled, dobj.Ibp3SysLLimChanged));
                ibp3.Add(AlarmConfigXml.ToXml(XNameDia,
                    dobj.Ibp3DiaULimEnabled, dobj.Ibp3DiaULimChanged,
                    dobj.Ibp3DiaLLimEnabled, dobj.Ibp3DiaLLimChanged));
                ibp3.Add(AlarmConfigXml.ToXml(XNameMap,
                    dobj.Ibp3MapULimEnabled, dobj.Ibp3MapULimChanged,
                    dobj.Ibp3MapLLimEnabled, dobj.Ibp3MapLLimChanged));
                ibp3.Add(DataSourceXml.ToXml("IbpDataSrc", (short)SourceLabel.GetIbpEnum(dobj.Ibp3SourceLabel)));
                
                xml.Add(ibp3);

                // Unlike Ibp, the element returned by AlarmConfigXml.ToXml becomes the Temp
                // element itself, and the Type attribute and data source are added onto it. This
                // is why GetTemp1Xml passes the Temp element straight to AlarmConfigXml.FromXml.
                XElement temp1 = AlarmConfigXml.ToXml(XNameTemp,
                    dobj.Temp1ULimEnabled, dobj.Temp1ULimChanged,
                    dobj.Temp1LLimEnabled, dobj.Temp1LLimChanged);
                // Type "1" is the value the reader's switch sends to GetTemp1Xml.
                temp1.Add(new XAttribute(XNameType, "1"));
                temp1.Add(DataSourceXml.ToXml("TempDataSrc", (short)SourceLabel.GetTempEnum(dobj.Temp1SourceLabel)));
                
                xml.Add(temp1);

                XElement temp2 = AlarmConfigXml.ToXml(XNameTemp,
                    dobj.Temp2ULimEnabled, dobj.Temp2ULimChanged,
                    dobj.Temp2LLimEnabled, dobj.Temp2LLimChanged);
                // Type "2" is the value the reader's switch sends to GetTemp2Xml.
                temp2.Add(new XAttribute(XNameType, "2"));
                temp2.Add(DataSourceXml.ToXml("TempDataSrc", (short)SourceLabel.GetTempEnum(dobj.Temp2SourceLabel)));
                
                xml.Add(temp2);

                XElement tempDelta = AlarmConfigXml.ToXml(XNameTemp,
                    dobj.TempDeltaULimEnabled, dobj.TempDeltaULimChanged,
                    dobj.TempDeltaLLimEnabled, dobj.TempDeltaLLimChanged);
                // The Type value "delta" is a word, not a number, and the reader matches it as an
                // exact string.
                tempDelta.Add(new XAttribute(XNameType, "delta"));
                // The delta entry is written with a fixed -2 instead of a stored label.
                // GetTempDeltaXml does not read this child back, so no field receives it.
                tempDelta.Add(DataSourceXml.ToXml("TempDataSrc", -2));
                
                xml.Add(tempDelta);

                // SpCo and SpMet are written only for record versions above 2. FromXmlV4Plus reads
                // them back under the same condition.
                if (dobj.Header.RecordVersion > 2)
                {
                    xml.Add(AlarmConfigXml.ToXml(XNameSpCo,
                        dobj.SpCoULimEnabled, dobj.SpCoULimChanged,
                        dobj.SpCoLLimEnabled, dobj.SpCoLLimChanged));
                    xml.Add(AlarmConfigXml.ToXml(XNameSpMet,
                        dobj.SpMetULimEnabled, dobj.SpMetULimChanged,
                        dobj.SpMetLLimEnabled, dobj.SpMetLLimChanged));
                }
                
            }
            catch (Exception e)
            {
                // The exception is recorded and not rethrown, so the caller gets back a partial
                // element. For example, a failure while building Ibp2 yields the header through
                // Ibp1, with no Ibp2, Temp, SpCo or SpMet.
                mediaInfo.AddException(e);
            }
            // Callers have no return flag to check, so a failed mapping can only be detected
            // through the entries added to mediaInfo.
            return xml;
        }

        /// <summary>
        /// Chooses a reader from the static XmlFileVersion and not from anything in the element, so
        /// that setting must match the document before this is called. The method returns an object
        /// even on failure: fields assigned before the exception keep their values, and the rest
        /// keep whatever new AlarmLimits() gave them.
        /// </summary>
        public static AlarmLimits FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            // Created outside the try block so the catch path can still return it.
            AlarmLimits dobj = new AlarmLimits();

            try
            {
                // Version 4 and above go to the nested reader; 3, 2, 1 and 0 go to the flat
                // reader.
                if (TdrProperties.XmlFileVersion > (ushort)3)
                {
                    FromXmlV4Plus(xml, mediaInfo, dobj);
                }
                else
                {
                    FromXmlV3Minus(xml, mediaInfo, dobj);
                }
                
            }
            catch (Exception e)
            {
                // Either reader's exceptions end up here. The header may already be set while the
                // limit fields are not.
                mediaInfo.AddException(e);
            }

            return dobj;
        }

        /// <summary>
        /// Fills dobj from the nested layout by looking up children by name. Parameter elements
        /// that are absent are passed to AlarmConfigXml.FromXml as null, and missing Ibp or Temp
        /// elements are simply never visited.
        /// </summary>
        private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, AlarmLimits dobj)
        {
            // The header is read first because the RecordVersion set on it below decides whether
            // SpCo and SpMet are read at the end.
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);

            // RecordId is set to the fixed AlarmLimits value whatever the document holds, whereas
            // FromXmlV3Minus takes it from a RecordId attribute.
            dobj.Header.RecordId = RecordId.AlarmLimits;
            // Parsed as a byte and then widened. A value like "256" or "x" throws at this point,
            // leaving the header set and every limit at its constructor value. With the "3"
            // default the SpCo and SpMet block runs, since 3 > 2.
            dobj.Header.RecordVersion = (ushort) byte.Parse(GetAttr(xml, "TdrRecVer", "3"));

            // The same four variables are passed by ref to every AlarmConfigXml.FromXml call in
            // this method. Each block copies them into dobj right after its own call, before the
            // next call receives them.
            byte ulimEn = 0, ulimChng = 0, llimEn = 0, llimChng = 0;
            
            // Hr sits directly under the root, not inside a group.
            AlarmConfigXml.FromXml(xml.Element(XNameHr),
                ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.HeartRateULimEnabled = ulimEn;
            dobj.HeartRateULimChanged = ulimChng;
            dobj.HeartRateLLimEnabled = llimEn;
            dobj.HeartRateLLimChanged = llimChng;

            // Nibp may be missing. The null checks below keep nibp.Element from throwing a
            // NullReferenceException that would abort every later field, so the three children are
            // handed over as null instead.
            var nibp = xml.Element(XNameNibp);

            XElement sys = nibp == null ? null : nibp.Element(XNameSys);
            AlarmConfigXml.FromXml(sys, ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.NibpSysULimEnabled = ulimEn;
            dobj.NibpSysULimChanged = ulimChng;
            dobj.NibpSysLLimEnabled = llimEn;
            dobj.NibpSysLLimChanged = llimChng;
       
            XElement dia = nibp == null ? null : nibp.Element(XNameDia);
            AlarmConfigXml.FromXml(dia, ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.NibpDiaULimEnabled = ulimEn;
            dobj.NibpDiaULimChanged = ulimChng;
            dobj.NibpDiaLLimEnabled = llimEn;
            dobj.NibpDiaLLimChanged = llimChng;

            XElement map = nibp == null ? null : nibp.Element(XNameMap);
            AlarmConfigXml.FromXml(map,
                ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.NibpMapULimEnabled = ulimEn;
            dobj.NibpMapULimChanged = ulimChng;
            dobj.NibpMapLLimEnabled = llimEn;
            dobj.NibpMapLLimChanged = llimChng;

            // Resp, Etco2, Fico2 and Spo2 follow the same pattern as Hr: one direct child of the
            // root each.
            AlarmConfigXml.FromXml(xml.Element(XNameResp),
                ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.RespULimEnabled = ulimEn;
            dobj.RespULimChanged = ulimChng;
            dobj.RespLLimEnabled = llimEn;
            dobj.RespLLimChanged = llimChng;

            AlarmConfigXml.FromXml(xml.Element(XNameEtco2),
                ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.Etco2ULimEnabled = ulimEn;
            dobj.Etco2ULimChanged = ulimChng;
            dobj.Etco2LLimEnabled = llimEn;
            dobj.Etco2LLimChanged = llimChng;
            
            AlarmConfigXml.FromXml(xml.Element(XNameFico2),
                ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.Fico2ULimEnabled = ulimEn;
            dobj.Fico2ULimChanged = ulimChng;
            dobj.Fico2LLimEnabled = llimEn;
            dobj.Fico2LLimChanged = llimChng;
            
            AlarmConfigXml.FromXml(xml.Element(XNameSpo2),
                ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.Spo2ULimEnabled = ulimEn;
            dobj.Spo2ULimChanged = ulimChng;
            dobj.Spo2LLimEnabled = llimEn;
            dobj.Spo2LLimChanged = llimChng;

            // Each Ibp element is sent to a helper by its Seq text, and a missing Seq gets "0",
            // which matches no case. Values such as "4" or "01" are also skipped. If two elements
            // share a Seq, the later one wins because the helper assigns every field again.
            IEnumerable<XElement> ibps = xml.Elements(XNameIbp);
            foreach (XElement xmlIbp in ibps)
            {
                // The comparison is on strings, not numbers, so the Seq text must be exactly "1",
                // "2" or "3".
                string seq = GetAttr(xmlIbp, XNameSeq, "0");
                switch (seq)
                {
                    case "1":
                        GetIbp1Xml(dobj, xmlIbp);
                        break;
                    case "2":
                        GetIbp2Xml(dobj, xmlIbp);
                        break;
                    case "3":
                        GetIbp3Xml(dobj, xmlIbp);
                        break;
                }
            }

            // Temp elements are sent to helpers by their Type text in the same way. A Temp with no
            // Type gets "0" and is skipped.
            IEnumerable<XElement> temps = xml.Elements(XNameTemp);
            foreach (XElement xmlTemp in temps)
            {
                string type = GetAttr(xmlTemp, XNameType, "0");
                switch (type)
                {
                    case "1":
                        GetTemp1Xml(dobj, xmlTemp);
                        break;
                    case "2":
                        GetTemp2Xml(dobj, xmlTemp);
                        break;
                    // This matches the "delta" value written by ToXml; GetTempDeltaXml then reads
                    // only the four flags.
                    case "delta":
                        GetTempDeltaXml(dobj, xmlTemp);
                        break;
                }
            }

            // This is the same check ToXml uses when writing. For record version 1 or 2, SpCo and
            // SpMet keep their constructor values even if the elements are present.
            if (dobj.Header.RecordVersion > 2)
            {
                AlarmConfigXml.FromXml(xml.Element(XNameSpCo),
                    ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
                dobj.SpCoULimEnabled = ulimEn;
                dobj.SpCoULimChanged = ulimChng;
                dobj.SpCoLLimEnabled = llimEn;
                dobj.SpCoLLimChanged = llimChng;

                AlarmConfigXml.FromXml(xml.Element(XNameSpMet),
                    ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
                dobj.SpMetULimEnabled = ulimEn;
                dobj.SpMetULimChanged = ulimChng;
                dobj.SpMetLLimEnabled = llimEn;
                dobj.SpMetLLimChanged = llimChng;
            }
        }

        /// <summary>
        /// The Temp element itself carries the four flags, with no Sys, Dia or Map children in
        /// between. The locals start at 0 in each helper and are not shared with FromXmlV4Plus.
        /// </summary>
        private static void GetTemp1Xml(AlarmLimits dobj, XElement temp)
        {
            byte ulimEn = 0, ulimChng = 0, llimEn = 0, llimChng = 0;
            AlarmConfigXml.FromXml(temp,
                ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.Temp1ULimEnabled = ulimEn;
            dobj.Temp1ULimChanged = ulimChng;
            dobj.Temp1LLimEnabled = llimEn;
            dobj.Temp1LLimChanged = llimChng;

            // Reads the TempDataSrc child that ToXml added directly onto this Temp element.
            dobj.Temp1SourceLabel = DataSourceXml.FromXml(temp, "TempDataSrc");
        }

        private static void GetTemp2Xml(AlarmLimits dobj, XElement temp)
        {
            byte ulimEn = 0, ulimChng = 0, llimEn = 0, llimChng = 0;
            AlarmConfigXml.FromXml(temp,
                ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.Temp2ULimEnabled = ulimEn;
            dobj.Temp2ULimChanged = ulimChng;
            dobj.Temp2LLimEnabled = llimEn;
            dobj.Temp2LLimChanged = llimChng;

            dobj.Temp2SourceLabel = DataSourceXml.FromXml(temp, "TempDataSrc");
        }

        /// <summary>
        /// Reads only the flags. No delta source field is set, in line with the fixed -2 that ToXml
        /// writes.
        /// </summary>
        private static void GetTempDeltaXml(AlarmLimits dobj, XElement temp)
        {
            byte ulimEn = 0, ulimChng = 0, llimEn = 0, llimChng = 0;
            AlarmConfigXml.FromXml(temp,
                ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.TempDeltaULimEnabled = ulimEn;
            dobj.TempDeltaULimChanged = ulimChng;
            dobj.TempDeltaLLimEnabled = llimEn;
            dobj.TempDeltaLLimChanged = llimChng;
        }

        /// <summary>
        /// Reads the Sys, Dia and Map children of one Ibp element into the Ibp1 fields, and then
        /// its IbpDataSrc. A child that is missing is passed on as null, just as in the Nibp block.
        /// </summary>
        private static void GetIbp1Xml(AlarmLimits dobj, XElement ibp)
        {
            byte ulimEn = 0, ulimChng = 0, llimEn = 0, llimChng = 0;
            XElement sys = ibp.Element(XNameSys);
            AlarmConfigXml.FromXml(sys, ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.Ibp1SysULimEnabled = ulimEn;
            dobj.Ibp1SysULimChanged = ulimChng;
            dobj.Ibp1SysLLimEnabled = llimEn;
            dobj.Ibp1SysLLimChanged = llimChng;

            XElement dia = ibp.Element(XNameDia);
            AlarmConfigXml.FromXml(dia, ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.Ibp1DiaULimEnabled = ulimEn;
            dobj.Ibp1DiaULimChanged = ulimChng;
            dobj.Ibp1DiaLLimEnabled = llimEn;
            dobj.Ibp1DiaLLimChanged = llimChng;

            XElement map = ibp.Element(XNameMap);
            AlarmConfigXml.FromXml(map, ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.Ibp1MapULimEnabled = ulimEn;
            dobj.Ibp1MapULimChanged = ulimChng;
            dobj.Ibp1MapLLimEnabled = llimEn;
            dobj.Ibp1MapLLimChanged = llimChng;

            dobj.Ibp1SourceLabel = DataSourceXml.FromXml(ibp, "IbpDataSrc");
        }

        /// <summary>
        /// Same as GetIbp1Xml, but it writes the Ibp2 fields; the switch on Seq decides which of
        /// the three helpers runs.
        /// </summary>
        private static void GetIbp2Xml(AlarmLimits dobj, XElement ibp)
        {
            byte ulimEn = 0, ulimChng = 0, llimEn = 0, llimChng = 0;
            XElement sys = ibp.Element(XNameSys);
            AlarmConfigXml.FromXml(sys, ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.Ibp2SysULimEnabled = ulimEn;
            dobj.Ibp2SysULimChanged = ulimChng;
            dobj.Ibp2SysLLimEnabled = llimEn;
            dobj.Ibp2SysLLimChanged = llimChng;

            XElement dia = ibp.Element(XNameDia);
            AlarmConfigXml.FromXml(dia, ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.Ibp2DiaULimEnabled = ulimEn;
            dobj.Ibp2DiaULimChanged = ulimChng;
            dobj.Ibp2DiaLLimEnabled = llimEn;
            dobj.Ibp2DiaLLimChanged = llimChng;

            XElement map = ibp.Element(XNameMap);
            AlarmConfigXml.FromXml(map, ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.Ibp2MapULimEnabled = ulimEn;
            dobj.Ibp2MapULimChanged = ulimChng;
            dobj.Ibp2MapLLimEnabled = llimEn;
            dobj.Ibp2MapLLimChanged = llimChng;

            dobj.Ibp2SourceLabel = DataSourceXml.FromXml(ibp, "IbpDataSrc");
        }

        /// <summary>
        /// Same as GetIbp1Xml, but it writes the Ibp3 fields.
        /// </summary>
        private static void GetIbp3Xml(AlarmLimits dobj, XElement ibp)
        {
            byte ulimEn = 0, ulimChng = 0, llimEn = 0, llimChng = 0;
            XElement sys = ibp.Element(XNameSys);
            AlarmConfigXml.FromXml(sys, ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.Ibp3SysULimEnabled = ulimEn;
            dobj.Ibp3SysULimChanged = ulimChng;
            dobj.Ibp3SysLLimEnabled = llimEn;
            dobj.Ibp3SysLLimChanged = llimChng;

            XElement dia = ibp.Element(XNameDia);
            AlarmConfigXml.FromXml(dia, ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.Ibp3DiaULimEnabled = ulimEn;
            dobj.Ibp3DiaULimChanged = ulimChng;
            dobj.Ibp3DiaLLimEnabled = llimEn;
            dobj.Ibp3DiaLLimChanged = llimChng;

            XElement map = ibp.Element(XNameMap);
            AlarmConfigXml.FromXml(map, ref ulimEn, ref ulimChng, ref llimEn, ref llimChng);
            dobj.Ibp3MapULimEnabled = ulimEn;
            dobj.Ibp3MapULimChanged = ulimChng;
            dobj.Ibp3MapLLimEnabled = llimEn;
            dobj.Ibp3MapLLimChanged = llimChng;

            dobj.Ibp3SourceLabel = DataSourceXml.FromXml(ibp, "IbpDataSrc");
        }
        
        /// <summary>
        /// Reads the flat layout, where every flag is its own element directly under the root,
        /// named by the XName…Enabled and XName…Changed constants. The assignments run in order, so
        /// the first parse failure stops all later fields. SpCo and SpMet are not read here and
        /// keep their constructor values.
        /// </summary>
        private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, AlarmLimits dobj)
        {
            // The header comes first, so it survives even when the mandatory attributes below are
            // missing.
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);

            // Unlike the nested reader, RecordId and TdrRecVer are mandatory. XElement.Attribute
            // returns null when an attribute is absent, so .Value then throws and FromXml records
            // the failure.
            dobj.Header.RecordId = (ushort) byte.Parse(xml.Attribute("RecordId").Value);
            // A value outside 0 to 255 makes byte.Parse throw, which leaves every flag at its
            // constructor value.
            dobj.Header.RecordVersion = (ushort) byte.Parse(xml.Attribute("TdrRecVer").Value);

            // Each value gets "0" from GetValue as its default and must parse as a byte. "1" gives
            // 1, while "-1" or "300" throws, and every assignment after that one is skipped.
            dobj.HeartRateULimEnabled = byte.Parse(GetValue(xml, XNameHeartRateULimEnabled, "0"));
            dobj.HeartRateULimChanged = byte.Parse(GetValue(xml, XNameHeartRateULimChanged, "0"));
            dobj.HeartRateLLimEnabled = byte.Parse(GetValue(xml, XNameHeartRateLLimEnabled, "0"));
            dobj.HeartRateLLimChanged = byte.Parse(GetValue(xml, XNameHeartRateLLimChanged, "0"));
            dobj.NibpSysULimEnabled = byte.Parse(GetValue(xml, XNameNibpSysULimEnabled, "0"));
            dobj.NibpSysULimChanged = byte.Parse(GetValue(xml, XNameNibpSysULimChanged, "0"));
            dobj.NibpSysLLimEnabled = byte.Parse(GetValue(xml, XNameNibpSysLLimEnabled, "0"));
            dobj.NibpSysLLimChanged = byte.Parse(GetValue(xml, XNameNibpSysLLimChanged, "0"));
            dobj.NibpDiaULimEnabled = byte.Parse(GetValue(xml, XNameNibpDiaULimEnabled, "0"));
            dobj.NibpDiaULimChanged = byte.Parse(GetValue(xml, XNameNibpDiaULimChanged, "0"));
            dobj.NibpDiaLLimEnabled = byte.Parse(GetValue(xml, XNameNibpDiaLLimEnabled, "0"));
            dobj.NibpDiaLLimChanged = byte.Parse(GetValue(xml, XNameNibpDiaLLimChanged, "0"));
            dobj.NibpMapULimEnabled = byte.Parse(GetValue(xml, XNameNibpMapULimEnabled, "0"));
            dobj.NibpMapULimChanged = byte.Parse(GetValue(xml, XNameNibpMapULimChanged, "0"));
            dobj.NibpMapLLimEnabled = byte.Parse(GetValue(xml, XNameNibpMapLLimEnabled, "0"));
            dobj.NibpMapLLimChanged = byte.Parse(GetValue(xml, XNameNibpMapLLimChanged, "0"));
            dobj.RespULimEnabled = byte.Parse(GetValue(xml, XNameRespULimEnabled, "0"));
            dobj.RespULimChanged = byte.Parse(GetValue(xml, XNameRespULimChanged, "0"));
            dobj.RespLLimEnabled = byte.Parse(GetValue(xml, XNameRespLLimEnabled, "0"));
            dobj.RespLLimChanged = byte.Parse(GetValue(xml, XNameRespLLimChanged, "0"));
            dobj.Etco2ULimEnabled = byte.Parse(GetValue(xml, XNameEtco2ULimEnabled, "0"));
            dobj.Etco2ULimChanged = byte.Parse(GetValue(xml, XNameEtco2ULimChanged, "0"));
            dobj.Etco2LLimEnabled = byte.Parse(GetValue(xml, XNameEtco2LLimEnabled, "0"));
            dobj.Etco2LLimChanged = byte.Parse(GetValue(xml, XNameEtco2LLimChanged, "0"));
            dobj.Fico2ULimEnabled = byte.Parse(GetValue(xml, XNameFico2ULimEnabled, "0"));
            dobj.Fico2ULimChanged = byte.Parse(GetValue(xml, XNameFico2ULimChanged, "0"));
            dobj.Fico2LLimEnabled = byte.Parse(GetValue(xml, XNameFico2LLimEnabled, "0"));
            dobj.Fico2LLimChanged = byte.Parse(GetValue(xml, XNameFico2LLimChanged, "0"));
            dobj.Spo2ULimEnabled = byte.Parse(GetValue(xml, XNameSpo2ULimEnabled, "0"));
            dobj.Spo2ULimChanged = byte.Parse(GetValue(xml, XNameSpo2ULimChanged, "0"));
            dobj.Spo2LLimEnabled = byte.Parse(GetValue(xml, XNameSpo2LLimEnabled, "0"));
            dobj.Spo2LLimChanged = byte.Parse(GetValue(xml, XNameSpo2LLimChanged, "0"));
            // The three Ibp channels in turn, each with its Sys, Dia and Map flags spelled out as
            // separate elements.
            dobj.Ibp1SysULimEnabled = byte.Parse(GetValue(xml, XNameIbp1SysULimEnabled, "0"));
            dobj.Ibp1SysULimChanged = byte.Parse(GetValue(xml, XNameIbp1SysULimChanged, "0"));
            dobj.Ibp1SysLLimEnabled = byte.Parse(GetValue(xml, XNameIbp1SysLLimEnabled, "0"));
            dobj.Ibp1SysLLimChanged = byte.Parse(GetValue(xml, XNameIbp1SysLLimChanged, "0"));
            dobj.Ibp1DiaULimEnabled = byte.Parse(GetValue(xml, XNameIbp1DiaULimEnabled, "0"));
            dobj.Ibp1DiaULimChanged = byte.Parse(GetValue(xml, XNameIbp1DiaULimChanged, "0"));
            dobj.Ibp1DiaLLimEnabled = byte.Parse(GetValue(xml, XNameIbp1DiaLLimEnabled, "0"));
            dobj.Ibp1DiaLLimChanged = byte.Parse(GetValue(xml, XNameIbp1DiaLLimChanged, "0"));
            dobj.Ibp1MapULimEnabled = byte.Parse(GetValue(xml, XNameIbp1MapULimEnabled, "0"));
            dobj.Ibp1MapULimChanged = byte.Parse(GetValue(xml, XNameIbp1MapULimChanged, "0"));
            dobj.Ibp1MapLLimEnabled = byte.Parse(GetValue(xml, XNameIbp1MapLLimEnabled, "0"));
            dobj.Ibp1MapLLimChanged = byte.Parse(GetValue(xml, XNameIbp1MapLLimChanged, "0"));
            dobj.Ibp2SysULimEnabled = byte.Parse(GetValue(xml, XNameIbp2SysULimEnabled, "0"));
            dobj.Ibp2SysULimChanged = byte.Parse(GetValue(xml, XNameIbp2SysULimChanged, "0"));
            dobj.Ibp2SysLLimEnabled = byte.Parse(GetValue(xml, XNameIbp2SysLLimEnabled, "0"));
            dobj.Ibp2SysLLimChanged = byte.Parse(GetValue(xml, XNameIbp2SysLLimChanged, "0"));
            dobj.Ibp2DiaULimEnabled = byte.Parse(GetValue(xml, XNameIbp2DiaULimEnabled, "0"));
            dobj.Ibp2DiaULimChanged = byte.Parse(GetValue(xml, XNameIbp2DiaULimChanged, "0"));
            dobj.Ibp2DiaLLimEnabled = byte.Parse(GetValue(xml, XNameIbp2DiaLLimEnabled, "0"));
            dobj.Ibp2DiaLLimChanged = byte.Parse(GetValue(xml, XNameIbp2DiaLLimChanged, "0"));
            dobj.Ibp2MapULimEnabled = byte.Parse(GetValue(xml, XNameIbp2MapULimEnabled, "0"));
            dobj.Ibp2MapULimChanged = byte.Parse(GetValue(xml, XNameIbp2MapULimChanged, "0"));
            dobj.Ibp2MapLLimEnabled = byte.Parse(GetValue(xml, XNameIbp2MapLLimEnabled, "0"));
            dobj.Ibp2MapLLimChanged = byte.Parse(GetValue(xml, XNameIbp2MapLLimChanged, "0"));
            dobj.Ibp3SysULimEnabled = byte.Parse(GetValue(xml, XNameIbp3SysULimEnabled, "0"));
            dobj.Ibp3SysULimChanged = byte.Parse(GetValue(xml, XNameIbp3SysULimChanged, "0"));
            dobj.Ibp3SysLLimEnabled = byte.Parse(GetValue(xml, XNameIbp3SysLLimEnabled, "0"));
            dobj.Ibp3SysLLimChanged = byte.Parse(GetValue(xml, XNameIbp3SysLLimChanged, "0"));
            dobj.Ibp3DiaULimEnabled = byte.Parse(GetValue(xml, XNameIbp3DiaULimEnabled, "0"));
            dobj.Ibp3DiaULimChanged = byte.Parse(GetValue(xml, XNameIbp3DiaULimChanged, "0"));
            dobj.Ibp3DiaLLimEnabled = byte.Parse(GetValue(xml, XNameIbp3DiaLLimEnabled, "0"));
            dobj.Ibp3DiaLLimChanged = byte.Parse(GetValue(xml, XNameIbp3DiaLLimChanged, "0"));
            dobj.Ibp3MapULimEnabled = byte.Parse(GetValue(xml, XNameIbp3MapULimEnabled, "0"));
            dobj.Ibp3MapULimChanged = byte.Parse(GetValue(xml, XNameIbp3MapULimChanged, "0"));
            dobj.Ibp3MapLLimEnabled = byte.Parse(GetValue(xml, XNameIbp3MapLLimEnabled, "0"));
            dobj.Ibp3MapLLimChanged = byte.Parse(GetValue(xml, XNameIbp3MapLLimChanged, "0"));
            // Temp1, Temp2 and the delta come last among the flags; no source labels are read for
            // them here.
            dobj.Temp1ULimEnabled = byte.Parse(GetValue(xml, XNameTemp1ULimEnabled, "0"));
            dobj.Temp1ULimChanged = byte.Parse(GetValue(xml, XNameTemp1ULimChanged, "0"));
            dobj.Temp1LLimEnabled = byte.Parse(GetValue(xml, XNameTemp1LLimEnabled, "0"));
            dobj.Temp1LLimChanged = byte.Parse(GetValue(xml, XNameTemp1LLimChanged, "0"));
            dobj.Temp2ULimEnabled = byte.Parse(GetValue(xml, XNameTemp2ULimEnabled, "0"));
            dobj.Temp2ULimChanged = byte.Parse(GetValue(xml, XNameTemp2ULimChanged, "0"));
            dobj.Temp2LLimEnabled = byte.Parse(GetValue(xml, XNameTemp2LLimEnabled, "0"));
            dobj.Temp2LLimChanged = byte.Parse(GetValue(xml, XNameTemp2LLimChanged, "0"));
            dobj.TempDeltaULimEnabled = byte.Parse(GetValue(xml, XNameTempDeltaULimEnabled, "0"));
            dobj.TempDeltaULimChanged = byte.Parse(GetValue(xml, XNameTempDeltaULimChanged, "0"));
            dobj.TempDeltaLLimEnabled = byte.Parse(GetValue(xml, XNameTempDeltaLLimEnabled, "0"));
            dobj.TempDeltaLLimChanged = byte.Parse(GetValue(xml, XNameTempDeltaLLimChanged, "0"));
            
            // Source labels exist only for record versions above 1. A version 1 record leaves all
            // five at their constructor values.
            if (dobj.Header.RecordVersion > 1)
            {
                // Parsed as short, so the text must be an integer from -32768 to 32767. These
                // values are stored as they are, with no SourceLabel conversion.
                dobj.Ibp1SourceLabel = short.Parse(GetValue(xml, XNameIbp1SourceLabel, "0"));
                dobj.Ibp2SourceLabel = short.Parse(GetValue(xml, XNameIbp2SourceLabel, "0"));
                dobj.Ibp3SourceLabel = short.Parse(GetValue(xml, XNameIbp3SourceLabel, "0"));
                dobj.Temp1SourceLabel = short.Parse(GetValue(xml, XNameTemp1SourceLabel, "0"));
                dobj.Temp2SourceLabel = short.Parse(GetValue(xml, XNameTemp2SourceLabel, "0"));
            }
            
        }
    }
}
