/*
 * Maps an AED record to and from an Aed XML element. ToXml writes the standard header, four scalar
 * settings and five grouped sections. In those groups a true flag becomes an empty child element
 * and a false flag is left out; FromXml reads each flag back with GetXmlFlag. FromXml rebuilds the
 * header, forces the record id, takes the version from an attribute, parses the scalars, and reads
 * a group only when its element exists. Both methods catch any exception, hand it to
 * mediaInfo.AddException and still return the partly built result, so failures show up in
 * mediaInfo rather than as a throw.
 */
using System;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
    public class AEDXmlMapper : XmlBase
    {
        /// <summary>
        /// Root element name. XNameAED returns it with no switch on the file version.
        /// </summary>
        public const string XNameAED_v4 = "Aed";
        public static string XNameAED
        {
            get { return XNameAED_v4; }
        }

        public static XElement ToXml(AED dobj, IMediaInfo mediaInfo)
        {
            var xml = new XElement(XNameAED);
            try
            {
                // The record version attribute is written only when optional XML is on. Without
                // it, FromXml falls back to version 01.
                if (TdrProperties.OptionalXml)
                {
                    xml.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                }
                // The header mapper receives the record's Case as well as its header.
                xml.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                xml.Add(new XElement(XNameMode, dobj.Mode));
                xml.Add(new XElement(XNameProtocol, dobj.Protocol));
                xml.Add(new XElement(XNameState, dobj.State));
                xml.Add(new XElement(XNameDefibEnergy, dobj.DefibEnergy));
                // Each group element is added even when none of its flags is set, which produces
                // an empty element such as <ModeEvts />.
                var xml_ModeEvents = new XElement(XNameModeEvents);
                if(dobj.ModeEventCableFault)
                {
                    xml_ModeEvents.Add(new XElement(XNameCableFault));
                }
                if (dobj.ModeEventUsePads)
                {
                    xml_ModeEvents.Add(new XElement(XNameUsePads));
                }
                if (dobj.ModeEventCheckPads)
                {
                    xml_ModeEvents.Add(new XElement(XNameCheckPads));
                }
                if (dobj.ModeEventAttPads)
                {
                    xml_ModeEvents.Add(new XElement(XNameAttPads));
                }
                if (dobj.ModeEventSettling)
                {
                    xml_ModeEvents.Add(new XElement(XNameSettling));
                }
                xml.Add(xml_ModeEvents);
                var xml_CprEvents = new XElement(XNameCprEvents);
                if(dobj.CprEventBegining)
                {
                    xml_CprEvents.Add(new XElement(XNameBegin));
                }
                if(dobj.CprEventEnd)
                {
                    xml_CprEvents.Add(new XElement(XNameEnd));
                }
                xml.Add(xml_CprEvents);
                var xml_DefibEvents = new XElement(XNameDefibEvts);
                if (dobj.DefibEventStart)
                {
                    xml_DefibEvents.Add(new XElement(XNameStart));
                }
                if (dobj.DefibEventCharge)
                {
                    xml_DefibEvents.Add(new XElement(XNameCharge));
                }
                if (dobj.DefibEventDumpSilent)
                {
                    xml_DefibEvents.Add(new XElement(XNameDumpSilent));
                }
                // Unlike the flag children, EeSeq is always written and carries the
                // DefibEventEeSequence value, so DefibEvts is never empty.
                xml_DefibEvents.Add(new XElement(XNameEeSeq, dobj.DefibEventEeSequence));
                xml.Add(xml_DefibEvents);
                var xml_AnalysisEvents = new XElement(XNameAnalysisEvts);
                if(dobj.AnalysisEventStartSingle)
                {
                    xml_AnalysisEvents.Add(new XElement(XNameStartSingle));
                }
                if(dobj.AnalysisEventStartContinuous)
                {
                    xml_AnalysisEvents.Add(new XElement(XNameStartContin));
                }
                if(dobj.AnalysisEventHalt)
                {
                    xml_AnalysisEvents.Add(new XElement(XNameHalt));
                }
                xml.Add(xml_AnalysisEvents);
                var xml_AnalysisResults = new XElement(XNameAnalysisResults);
                if(dobj.AnalysisResultsCheckPatient)
                {
                    xml_AnalysisResults.Add(new XElement(XNameCheckPatient));
                }
                if (dobj.AnalysisResultsShockAdvised)
                {
                    xml_AnalysisResults.Add(new XElement(XNameShockAdvised));
                }
                if (dobj.AnalysisResultsNoShockAdvised)
                {
                    xml_AnalysisResults.Add(new XElement(XNameNoShockAdvised));
                }
                if (dobj.AnalysisResultsAnalysisFaulty)
                {
                    xml_AnalysisResults.Add(new XElement(XNameAnalysisFaulty));
                }
                if (dobj.AnalysisResultsAnalysisTimeout)
                {
                    xml_AnalysisResults.Add(new XElement(XNameAnalysisTimeout));
                }
                if (dobj.AnalysisResultsAnalysisMaxSegments)
                {
                    xml_AnalysisResults.Add(new XElement(XNameAnalysisMaxSegments));
                }
                if (dobj.AnalysisResultsSceOverride)
                {
                    xml_AnalysisResults.Add(new XElement(XNameSceOverride));
                }
                xml.Add(xml_AnalysisResults);
            }
            catch (Exception exception)
            {
                // A failure, such as a null Header, is recorded instead of thrown. Children added
                // before the failure stay in the returned element, so the output can stop partway
                // through.
                mediaInfo.AddException(exception);
            }
            return xml;
        }
        
        public static AED FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            // Fields start at the AED constructor's values. A group missing from the XML, or
            // anything skipped after an exception, keeps that value.
            var dobj = new AED();
            try
            {
                // The header is parsed first because the next two lines overwrite its RecordId and
                // RecordVersion with values that do not come from the header element.
                dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
                // The record id is fixed to RecordId.AED whatever the XML contains.
                dobj.Header.RecordId = (ushort)RecordId.AED;
                // The version comes from the TdrRecVer attribute, falling back to "01" (1
                // formatted with two digits). byte.Parse limits it to 0..255, so "04" gives 4,
                // while "300" throws an OverflowException that the catch records.
                dobj.Header.RecordVersion = (ushort)byte.Parse(GetAttr(xml, "TdrRecVer", 1.ToString("00")));
                // Mode, Protocol and State are parsed as unsigned 32-bit values, so negative or
                // non-numeric text throws. DefibEnergy must fit a byte.
                dobj.Mode = UInt32.Parse(GetValue(xml, XNameMode, "0"));
                dobj.Protocol = UInt32.Parse(GetValue(xml, XNameProtocol, "0"));
                dobj.State = UInt32.Parse(GetValue(xml, XNameState, "0"));
                dobj.DefibEnergy = Byte.Parse(GetValue(xml, XNameDefibEnergy, "0"));
                // A missing ModeEvts element leaves all five mode flags as constructed; they are
                // not explicitly set false.
                var xml_ModeEvents = xml.Element(XNameModeEvents);
                if(xml_ModeEvents != null)
                {
                    dobj.ModeEventCableFault = GetXmlFlag(xml_ModeEvents, XNameCableFault);
                    dobj.ModeEventUsePads = GetXmlFlag(xml_ModeEvents, XNameUsePads);
                    dobj.ModeEventCheckPads = GetXmlFlag(xml_ModeEvents, XNameCheckPads);
                    dobj.ModeEventAttPads = GetXmlFlag(xml_ModeEvents, XNameAttPads);
                    dobj.ModeEventSettling = GetXmlFlag(xml_ModeEvents, XNameSettling);
                }
                var xml_CprEvents = xml.Element(XNameCprEvents);
                if(xml_CprEvents != null)
                {
                    dobj.CprEventBegining = GetXmlFlag(xml_CprEvents, XNameBegin);
                    dobj.CprEventEnd = GetXmlFlag(xml_CprEvents, XNameEnd);
                }
                var xml_DefibEvents = xml.Element(XNameDefibEvts);
                if(xml_DefibEvents != null)
                {
                    dobj.DefibEventStart = GetXmlFlag(xml_DefibEvents, XNameStart);
                    dobj.DefibEventCharge = GetXmlFlag(xml_DefibEvents, XNameCharge);
                    dobj.DefibEventDumpSilent = GetXmlFlag(xml_DefibEvents, XNameDumpSilent);
                    // EeSeq goes through Byte.Parse, so a value above 255 throws. That ends the
                    // read here, and the analysis events and results below are never assigned.
                    dobj.DefibEventEeSequence = Byte.Parse(GetValue(xml_DefibEvents, XNameEeSeq, "0"));
                }
                var xml_AnalysisEvents = xml.Element(XNameAnalysisEvts);
                if(xml_AnalysisEvents != null)
                {
                    dobj.AnalysisEventStartSingle = GetXmlFlag(xml_AnalysisEvents, XNameStartSingle);
                    dobj.AnalysisEventStartContinuous = GetXmlFlag(xml_AnalysisEvents, XNameStartContin);
                    dobj.AnalysisEventHalt = GetXmlFlag(xml_AnalysisEvents, XNameHalt);
                }
                var xml_AnalysisResults = xml.Element(XNameAnalysisResults);
                if(xml_AnalysisResults != null)
                {
                    // The check-patient flag is looked up under ChkPatient, the same abbreviated
                    // name ToXml writes.
                    dobj.AnalysisResultsCheckPatient = GetXmlFlag(xml_AnalysisResults, XNameCheckPatient);
                    dobj.AnalysisResultsShockAdvised = GetXmlFlag(xml_AnalysisResults, XNameShockAdvised);
                    dobj.AnalysisResultsNoShockAdvised = GetXmlFlag(xml_AnalysisResults, XNameNoShockAdvised);
                    dobj.AnalysisResultsAnalysisFaulty = GetXmlFlag(xml_AnalysisResults, XNameAnalysisFaulty);
                    dobj.AnalysisResultsAnalysisTimeout = GetXmlFlag(xml_AnalysisResults, XNameAnalysisTimeout);
                    dobj.AnalysisResultsAnalysisMaxSegments = GetXmlFlag(xml_AnalysisResults, XNameAnalysisMaxSegments);
                    dobj.AnalysisResultsSceOverride = GetXmlFlag(xml_AnalysisResults, XNameSceOverride);
                }
            }
            catch (Exception exception)
            {
                // An error ends the read early. The partly filled AED is still returned, with
                // every field after the failure point left as constructed.
                mediaInfo.AddException(exception);
            }
            return dobj;
        }

        public const string XNameMode = "Mode";
        public const string XNameProtocol = "Protocol";
        public const string XNameState = "State";
        public const string XNameDefibEnergy = "DefibEnergy";

        /// <summary>
        /// Child names are looked up only inside their own group element, so each one needs to be
        /// unique within its group only.
        /// </summary>
        public const string XNameModeEvents = "ModeEvts";
        public const string XNameCableFault = "CableFault";
        public const string XNameUsePads = "UsePads";
        public const string XNameCheckPads = "CheckPads";
        public const string XNameAttPads = "AttPads";
        public const string XNameSettling = "Settling";

        public const string XNameCprEvents = "CprEvts";
        public const string XNameBegin = "Begin";
        public const string XNameEnd = "End";
        
        public const string XNameDefibEvts = "DefibEvts";
        public const string XNameStart = "Start";
        public const string XNameCharge = "Charge";
        public const string XNameDumpSilent = "DumpSilent";
        public const string XNameEeSeq = "EeSeq";

        public const string XNameAnalysisEvts = "AnalysisEvts";
        public const string XNameStartSingle = "StartSingle";
        public const string XNameStartContin = "StartContin";
        public const string XNameHalt = "Halt";

        public const string XNameAnalysisResults = "AnalysisResults";
        public const string XNameCheckPatient = "ChkPatient";
        public const string XNameShockAdvised = "ShockAdvised";
        public const string XNameNoShockAdvised = "NoShockAdvised";
        public const string XNameAnalysisFaulty = "AnalysisFaulty";
        public const string XNameAnalysisTimeout = "AnalysisTimeout";
        public const string XNameAnalysisMaxSegments = "AnalysisMaxSegments";
        public const string XNameSceOverride = "SceOverride";
    }
}
