/*
 * Maps one AED segment to and from an XML element with one child per field: a report id, start and
 * end times, and twenty numeric analysis values. ToXml writes them in a fixed order and converts
 * the Unix-millisecond times with ConversionUtil. FromXml reads each child by name through the
 * XmlBase getters, passing a default and mediaInfo to each, and attaches the segment to the
 * containing record. Neither method catches exceptions itself; AEDContinuousAnalysisXmlMapper
 * calls both inside its own try blocks.
 */
using System.Linq;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
    /// <summary>
    /// Custom mapper for Domain object.
    /// </summary>
    public class AEDSegmentDataElementXmlMapper : XmlBase
    {
        #region V1 XML element names.
        /// <summary>
        /// These names are what stored files contain, so after a rename FromXml no longer finds
        /// that element in files written under the old name.
        /// </summary>
        public const string XNameSegment_v1 = "Segment";
        public const string XNameReportId = "ReportId";
        public const string XNameStartTime = "StartTime";
        public const string XNameEndTime = "EndTime";
        public const string XNameMode = "Mode";
        public const string XNameSegNum = "SegNum";
        public const string XNameShockResult = "ShockResult";
        public const string XNameShockCase = "ShockCase";
        public const string XNameNa = "Na";
        public const string XNameQrsr = "Qrsr";
        public const string XNameQrsv = "Qrsv";
        public const string XNamePmax = "Pmax";
        public const string XNamePavg = "Pavg";
        public const string XNamePercentWidth = "PercentWidth";
        public const string XNameNsr = "Nsr";
        public const string XNameAvar = "Avar";
        public const string XNameAveWidth = "AveWidth";
        public const string XNameNpks = "Npks";
        public const string XNameCprFlags = "CprFlags";
        public const string XNameAdcAmsa = "AdcAmsa";
        public const string XNameAdcEfv = "AdcEfv";
        public const string XNameAdcFlatness = "AdcFlatness";
        public const string XNameAdcNoiseCnt = "AdcNoiseCnt";
        public const string XNameAdcDecision = "AdcDecision";
        #endregion
        /// <summary>
        /// Only the v1 name is defined, so this always returns "Segment";
        /// AEDContinuousAnalysisXmlMapper selects the segment children of Segments by it.
        /// </summary>
        public static string XNameSegment
        {
            get { return XNameSegment_v1; }
        }


        /// <summary>
        /// Map from the domain object to an xml file element.
        /// Do error handling inside this method.
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static XElement ToXml(AEDSegmentDataElement dobj)
        {
            // The field order here matches the order FromXml reads them, though reading does not
            // depend on it because each child is looked up by name.
            XElement xml = new XElement(XNameSegment);
            xml.Add(new XElement(XNameReportId, dobj.ReportId));
            // Times are held as Unix milliseconds and written in XML date-time form; FromXml turns
            // them back with GetUnixMsDateTime.
            xml.Add(new XElement(XNameStartTime, ConversionUtil.UnixMsToXmlDateTime(dobj.StartTime)));
            xml.Add(new XElement(XNameEndTime, ConversionUtil.UnixMsToXmlDateTime(dobj.EndTime)));
            xml.Add(new XElement(XNameMode, dobj.Mode));
            xml.Add(new XElement(XNameSegNum, dobj.SegNum));
            xml.Add(new XElement(XNameShockResult, dobj.ShockResult));
            xml.Add(new XElement(XNameShockCase, dobj.ShockCase));
            xml.Add(new XElement(XNameNa, dobj.Na));
            xml.Add(new XElement(XNameQrsr, dobj.Qrsr));
            xml.Add(new XElement(XNameQrsv, dobj.Qrsv));
            xml.Add(new XElement(XNamePmax, dobj.Pmax));
            xml.Add(new XElement(XNamePavg, dobj.Pavg));
            xml.Add(new XElement(XNamePercentWidth, dobj.PercentWidth));
            xml.Add(new XElement(XNameNsr, dobj.Nsr));
            xml.Add(new XElement(XNameAvar, dobj.Avar));
            xml.Add(new XElement(XNameAveWidth, dobj.AveWidth));
            xml.Add(new XElement(XNameNpks, dobj.Npks));
            xml.Add(new XElement(XNameCprFlags, dobj.CprFlags));
            xml.Add(new XElement(XNameAdcAmsa, dobj.AdcAmsa));
            xml.Add(new XElement(XNameAdcEfv, dobj.AdcEfv));
            xml.Add(new XElement(XNameAdcFlatness, dobj.AdcFlatness));
            xml.Add(new XElement(XNameAdcNoiseCnt, dobj.AdcNoiseCnt));
            xml.Add(new XElement(XNameAdcDecision, dobj.AdcDecision));
            return xml;
        }


        /// <summary>
        /// Map from an xml file element to a domain object.
        /// Do error handling inside this method.
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static AEDSegmentDataElement FromXml(XElement xml, DomainDataRecord container, 
            IMediaInfo mediaInfo)
        {
            // The container is the owning record; AEDContinuousAnalysisXmlMapper passes the
            // analysis it is building.
            AEDSegmentDataElement dobj = new AEDSegmentDataElement(container);
            // ReportId is read as an int, Mode through CprFlags as short and the Adc fields as
            // ushort, each with a default of 0 and with mediaInfo passed along.
            dobj.ReportId = GetIntValue(xml, XNameReportId, 0, mediaInfo);
            // The default text is the Unix epoch, which is 0 in Unix milliseconds.
            dobj.StartTime = GetUnixMsDateTime(xml, XNameStartTime, "1970-01-01T00:00:00.00", mediaInfo);
            dobj.EndTime = GetUnixMsDateTime(xml, XNameEndTime, "1970-01-01T00:00:00.00", mediaInfo);
            dobj.Mode = GetShortValue(xml, XNameMode, 0, mediaInfo);
            dobj.SegNum = GetShortValue(xml, XNameSegNum, 0, mediaInfo);
            dobj.ShockResult = GetShortValue(xml, XNameShockResult, 0, mediaInfo);
            dobj.ShockCase = GetShortValue(xml, XNameShockCase, 0, mediaInfo);
            dobj.Na = GetShortValue(xml, XNameNa, 0, mediaInfo);
            dobj.Qrsr = GetShortValue(xml, XNameQrsr, 0, mediaInfo);
            dobj.Qrsv = GetShortValue(xml, XNameQrsv, 0, mediaInfo);
            dobj.Pmax = GetShortValue(xml, XNamePmax, 0, mediaInfo);
            dobj.Pavg = GetShortValue(xml, XNamePavg, 0, mediaInfo);
            dobj.PercentWidth = GetShortValue(xml, XNamePercentWidth, 0, mediaInfo);
            dobj.Nsr = GetShortValue(xml, XNameNsr, 0, mediaInfo);
            dobj.Avar = GetShortValue(xml, XNameAvar, 0, mediaInfo);
            dobj.AveWidth = GetShortValue(xml, XNameAveWidth, 0, mediaInfo);
            dobj.Npks = GetShortValue(xml, XNameNpks, 0, mediaInfo);
            dobj.CprFlags = GetShortValue(xml, XNameCprFlags, 0, mediaInfo);
            dobj.AdcAmsa = GetUshortValue(xml, XNameAdcAmsa, 0, mediaInfo);
            dobj.AdcEfv = GetUshortValue(xml, XNameAdcEfv, 0, mediaInfo);
            dobj.AdcFlatness = GetUshortValue(xml, XNameAdcFlatness, 0, mediaInfo);
            dobj.AdcNoiseCnt = GetUshortValue(xml, XNameAdcNoiseCnt, 0, mediaInfo);
            dobj.AdcDecision = GetUshortValue(xml, XNameAdcDecision, 0, mediaInfo);
            return dobj;
        }
    }
}
