/*
 * Converts TrendEvent records to and from XML. Each record is made of a standard header,
 * trend-interval and alarm flags, an XID code, and a nested trend block handled by
 * TrendDataElementXmlMapper. ToXml writes each true flag as an empty child of TrendStatus. FromXml
 * chooses the version 4+ or version 3 reader from TdrProperties.XmlFileVersion; only the version
 * 4+ reader reads the flags, and it reads the count id unconditionally. Exceptions are recorded
 * through mediaInfo.AddException, and the partly filled object or element is returned.
 */
using System;
using System.Xml.Linq;
using Domain;
using XmlDomain;

namespace XmlDomain
{
    /// <summary>
    /// Contains the methods the convert between Event TDR element and XML element
    /// </summary>
    public class TrendEventXmlMapper : XmlBase
    {
        /// <summary>
        /// Version 4+ names; the version 3 set below renames only the root, the device event code
        /// and the count id.
        /// </summary>
        public const string XNameTrendEvent_v4 = "TrendRpt";

        public const string XNameDeviceEventCode = "DevEvtCode";
        public const string XNameTrendStatus = "TrendStatus";
        public const string XNameTrendCountId = "CntId";
        public const string XNameTrend30Sec = "Trend30Sec";
        public const string XNameTrend1Min = "Trend1Min";
        public const string XNameTrend5Min = "Trend5Min";
        public const string XNameTrend10Min = "Trend10Min";
        public const string XNameTrend15Min = "Trend15Min";
        public const string XNameTrend30Min = "Trend30Min";
        public const string XNameTrend60Min = "Trend60Min";
        public const string XNameTrendAlarm = "TrendAlarm";
        public const string XNameTrendNibp = "TrendNibp";

        public const string XNameTrendEvent_v3 = "TrendEvent";
        public const string XNameDeviceEventCode_v3 = "DeviceEventCode";	// In v3 it is ushort, but we can write it as uint
        public const string XNameTrendCountId_v3 = "TrendCountId";			// In v3 it was ushort
        /// <summary>
        /// Creates the XML Element name
        /// </summary>
        public static string XNameTrendEvent
        {
            get
            {
                // Versions 3 and below give TrendEvent and higher versions give TrendRpt, the same
                // boundary FromXml uses.
                if (TdrProperties.XmlFileVersion <= 3)
                {
                    return XNameTrendEvent_v3;
                }
                
                return XNameTrendEvent_v4;
            }
        }

        /// <summary>
        /// Return an XML Element Populated from the data in the TrendEvent Object
        /// </summary>
        /// <param name="dobj">The TrendEvent Data Object</param>
        /// <returns></returns>
        public static XElement ToXml(TrendEvent dobj, IMediaInfo mediaInfo)
        {
            XElement xml = new XElement(XNameTrendEvent);

            try
            {
                if( TdrProperties.OptionalXml )
				{
                    xml.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
				}
                xml.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case,mediaInfo));
                // CntId and DevEvtCode are written only when optional XML is on; when they are
                // absent, the version 4+ reader falls back to 0 for both.
                if( TdrProperties.OptionalXml )
				{
                    xml.Add(new XElement(XNameTrendCountId, dobj.TrendCountId));
                    xml.Add(new XElement(XNameDeviceEventCode, dobj.DeviceEventCode));
				}

                // Added even when no flag is set, giving an empty TrendStatus element. Children
                // follow a fixed order from 30 seconds to NIBP: with only the 1-minute and alarm
                // flags set, it holds Trend1Min then TrendAlarm.
                XElement trendstatus = new XElement(XNameTrendStatus);
                if (dobj.TrendBitStatus30Sec) { trendstatus.Add(new XElement(XNameTrend30Sec)); }
                if (dobj.TrendBitStatus1Min) { trendstatus.Add(new XElement(XNameTrend1Min)); }
                if (dobj.TrendBitStatus5Min) { trendstatus.Add(new XElement(XNameTrend5Min)); }
                if (dobj.TrendBitStatus10Min) { trendstatus.Add(new XElement(XNameTrend10Min)); }
                if (dobj.TrendBitStatus15Min) { trendstatus.Add(new XElement(XNameTrend15Min)); }
                if (dobj.TrendBitStatus30Min) { trendstatus.Add(new XElement(XNameTrend30Min)); }
                if (dobj.TrendBitStatus60Min) { trendstatus.Add(new XElement(XNameTrend60Min)); }
                if (dobj.TrendBitStatusAlarm) { trendstatus.Add(new XElement(XNameTrendAlarm)); }
                if (dobj.TrendBitStatusNibp) { trendstatus.Add(new XElement(XNameTrendNibp)); }
                xml.Add(trendstatus);

                // Eight uppercase hex digits, parsed back with HexNumber by both readers.
                xml.Add(new XElement("XidCode", dobj.XidCode.ToString("X8")));
                xml.Add(TrendDataElementXmlMapper.ToXml(dobj.Trend));
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }

            return xml;
        }

        /// <summary>
        /// Creates a new TrendEvent Data Object based on the values in an XML Element
        /// </summary>
        /// <param name="xml">TrendEvent XML Element</param>
        /// <returns>TrendEvent Data Object</returns>
        public static TrendEvent FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            TrendEvent dobj = new TrendEvent();

			try
			{
				if( TdrProperties.XmlFileVersion > 3 )
				{
					FromXmlV4Plus( xml, mediaInfo, dobj );
				}
				else
				{
					FromXmlV3Minus( xml, mediaInfo, dobj );
				}
			}
			catch( Exception ex )
			{
				mediaInfo.AddException( ex );
			}

            return dobj;
        }

		static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, TrendEvent dobj)
		{
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
            dobj.Header.RecordId = (ushort)(RecordId.TrendEvent); // Must set this so IsEventNameLegal works
            // A missing TdrRecVer defaults to 7 here, unlike the default of 1 in the annotation
            // and printer readers; Byte.Parse limits it to 0..255.
            dobj.Header.RecordVersion = (UInt16)Byte.Parse( GetAttr( xml, "TdrRecVer", ( (ushort)7 ).ToString() ) );

            dobj.TrendCountId = UInt32.Parse(GetValue(xml, XNameTrendCountId, "0"));
            // Read as UInt16, so a value above 65535 throws even though TrendCountId is read as
            // UInt32.
            dobj.DeviceEventCode = UInt16.Parse(GetValue(xml, XNameDeviceEventCode, "0"));

            XElement trendstatus = xml.Element(XNameTrendStatus);
            // Without a TrendStatus element, every flag keeps its value from the new TrendEvent.
            if (trendstatus != null)
            {
                dobj.TrendBitStatus30Sec = GetXmlFlag(trendstatus, XNameTrend30Sec);
                dobj.TrendBitStatus1Min = GetXmlFlag(trendstatus, XNameTrend1Min);
                dobj.TrendBitStatus5Min = GetXmlFlag(trendstatus, XNameTrend5Min);
                dobj.TrendBitStatus10Min = GetXmlFlag(trendstatus, XNameTrend10Min);
                dobj.TrendBitStatus15Min = GetXmlFlag(trendstatus, XNameTrend15Min);
                dobj.TrendBitStatus30Min = GetXmlFlag(trendstatus, XNameTrend30Min);
                dobj.TrendBitStatus60Min = GetXmlFlag(trendstatus, XNameTrend60Min);
                dobj.TrendBitStatusAlarm = GetXmlFlag(trendstatus, XNameTrendAlarm);
                dobj.TrendBitStatusNibp = GetXmlFlag(trendstatus, XNameTrendNibp);
            }

            dobj.XidCode = UInt32.Parse(GetValue(xml, "XidCode", "0"), System.Globalization.NumberStyles.HexNumber);
            // The trend reader receives the partly filled event, so the header, flags, count id
            // and XidCode set above are already in place when it runs.
            dobj.Trend = TrendDataElementXmlMapper.FromXml(xml.Element("Trend"), mediaInfo, dobj);
        }

		static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, TrendEvent dobj)
		{
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
            dobj.Header.RecordId = (UInt16)Byte.Parse(xml.Attribute("RecordId").Value);
            dobj.Header.RecordVersion = (UInt16)Byte.Parse(xml.Attribute("RecordVersion").Value);

            dobj.XidCode = UInt32.Parse(GetValue(xml, "XidCode", "0"), System.Globalization.NumberStyles.HexNumber);
            // TrendCountId is read only for record versions 3 and later; for version 1 or 2 it
            // keeps its default. It is parsed as UInt16 and widened, so text above 65535 throws.
            if (dobj.Header.RecordVersion > 2)
            {
                dobj.TrendCountId = (UInt32)UInt16.Parse( GetValue( xml, XNameTrendCountId_v3, "0" ) );
            }
            dobj.DeviceEventCode = UInt16.Parse(GetValue(xml, XNameDeviceEventCode_v3, "0"));
            // This reader sets no TrendStatus flags, so they keep the TrendEvent defaults when the
            // trend block is read.
            dobj.Trend = TrendDataElementXmlMapper.FromXml(xml.Element("Trend"), mediaInfo, dobj);
        }
    }
}
