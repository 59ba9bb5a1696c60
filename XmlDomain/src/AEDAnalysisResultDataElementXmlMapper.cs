/*
 * Converts an AED analysis-result data element to and from an AnalysisResult XML element with
 * fourteen named children. ToXml writes the report id, then the start and end times converted from
 * Unix milliseconds to XML date-time text, then eleven further fields, in a fixed order. FromXml
 * creates a new element for the given container record and fills each field through an XmlBase
 * getter. Each getter receives mediaInfo and a fallback: 0 for numbers, and the 1970 epoch text
 * for the times. Neither method has a try/catch of its own, so anything these calls throw reaches
 * the caller.
 */
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
    public class AEDAnalysisResultDataElementXmlMapper : XmlBase
    {
        public const string XNameAnalysisResult_v1 = "AnalysisResult";
        /// <summary>
        /// Returns the v1 name. Ecg12LeadAnalysisXmlMapper uses the same string for its root
        /// element, so the two kinds cannot be told apart by the element name alone.
        /// </summary>
        public static string XNameAnalysisResult
        {
            get { return XNameAnalysisResult_v1; }
        }
        
        public static XElement ToXml(AEDAnalysisResultDataElement dobj)
        {
            var xml = new XElement(XNameAnalysisResult);
            xml.Add(new XElement(XNameReportId, dobj.ReportId));
            // StartTime and EndTime hold Unix milliseconds. FromXml reads them back with
            // GetUnixMsDateTime, which is the matching millisecond reader.
            xml.Add(new XElement(XNameStartTime, ConversionUtil.UnixMsToXmlDateTime(dobj.StartTime)));
            xml.Add(new XElement(XNameEndTime, ConversionUtil.UnixMsToXmlDateTime(dobj.EndTime)));
            xml.Add(new XElement(XNameSegNum, dobj.SegNum));
            xml.Add(new XElement(XNameIntervalCode, dobj.IntervalCode));
            xml.Add(new XElement(XNameNoisyEcgCnt, dobj.NoisyEcgCnt));
            xml.Add(new XElement(XNameEcgPegCnt, dobj.EcgPegCnt));
            xml.Add(new XElement(XNameShockResult, dobj.ShockResult));
            xml.Add(new XElement(XNameReadyFlag, dobj.ReadyFlag));
            xml.Add(new XElement(XNameSamCnt, dobj.SamCnt));
            xml.Add(new XElement(XNameSceThreshold, dobj.SceThreshold));
            xml.Add(new XElement(XNameSpiVal, dobj.SpiVal));
            xml.Add(new XElement(XNameSceShockAnalysis, dobj.SceShockAnalysis));
            xml.Add(new XElement(XNameSceDecisionFlag, dobj.SceDecisionFlag));
            return xml;
        }

        public static AEDAnalysisResultDataElement FromXml(XElement xml, DomainDataRecord container, IMediaInfo mediaInfo)
        {
            // The container record is passed to the constructor. Every field below then overwrites
            // whatever that constructor set.
            var dobj = new AEDAnalysisResultDataElement(container);
            // ReportId is read as an unsigned integer and every later numeric field as a short.
            // Each call passes 0 as its fallback, and the two time fields pass the epoch text
            // 1970-01-01T00:00:00.00.
            dobj.ReportId = XmlBase.GetUintValue(xml, XNameReportId, 0, mediaInfo);
            dobj.StartTime = XmlBase.GetUnixMsDateTime(xml, XNameStartTime, "1970-01-01T00:00:00.00", mediaInfo);
            dobj.EndTime = XmlBase.GetUnixMsDateTime(xml, XNameEndTime, "1970-01-01T00:00:00.00", mediaInfo);
            dobj.SegNum = XmlBase.GetShortValue(xml, XNameSegNum, 0, mediaInfo);
            dobj.IntervalCode = XmlBase.GetShortValue(xml, XNameIntervalCode, 0, mediaInfo);
            dobj.NoisyEcgCnt = XmlBase.GetShortValue(xml, XNameNoisyEcgCnt, 0, mediaInfo);
            dobj.EcgPegCnt = XmlBase.GetShortValue(xml, XNameEcgPegCnt, 0, mediaInfo);
            dobj.ShockResult = XmlBase.GetShortValue(xml, XNameShockResult, 0, mediaInfo);
            dobj.ReadyFlag = XmlBase.GetShortValue(xml, XNameReadyFlag, 0, mediaInfo);
            dobj.SamCnt = XmlBase.GetShortValue(xml, XNameSamCnt, 0, mediaInfo);
            dobj.SceThreshold = XmlBase.GetShortValue(xml, XNameSceThreshold, 0, mediaInfo);
            dobj.SpiVal = XmlBase.GetShortValue(xml, XNameSpiVal, 0, mediaInfo);
            dobj.SceShockAnalysis = XmlBase.GetShortValue(xml, XNameSceShockAnalysis, 0, mediaInfo);
            dobj.SceDecisionFlag = XmlBase.GetShortValue(xml, XNameSceDecisionFlag, 0, mediaInfo);
            return dobj;
        }

        /// <summary>
        /// These child names are used by both ToXml and FromXml, so renaming one changes the
        /// element name written and read on both sides together.
        /// </summary>
        public const string XNameReportId = "ReportId";
        public const string XNameStartTime = "StartTime";
        public const string XNameEndTime = "EndTime";
        public const string XNameSegNum = "SegNum";
        public const string XNameIntervalCode = "IntervalCode";
        public const string XNameNoisyEcgCnt = "NoisyEcgCnt";
        public const string XNameEcgPegCnt = "EcgPegCnt";
        public const string XNameShockResult = "ShockResult";
        public const string XNameReadyFlag = "ReadyFlag";
        public const string XNameSamCnt = "SamCnt";
        public const string XNameSceThreshold = "SceThreshold";
        public const string XNameSpiVal = "SpiVal";
        public const string XNameSceShockAnalysis = "SceShockAnalysis";
        public const string XNameSceDecisionFlag = "SceDecisionFlag";
    }
}
