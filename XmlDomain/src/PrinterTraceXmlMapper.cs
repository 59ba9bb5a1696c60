/*
 * Converts PrinterTrace records to and from XML: a standard header, four unsigned fields, and a
 * Data array written as space-separated decimal numbers. ToXml uses the root name for the current
 * TdrProperties.XmlFileVersion, and FromXml picks the version 4+ or version 3 reader by the same
 * setting. The two readers differ only in how the header's RecordId and RecordVersion are obtained
 * and in the name of the printer-function element. Exceptions in either direction are recorded
 * through mediaInfo.AddException, and the partly filled result is returned.
 */
using System;
using System.Xml.Linq;
using System.Text;
using Domain;
using XmlDomain;


namespace XmlDomain
{
    /// <summary>
    /// Contains the methods the convert between Event TDR element and XML element
    /// </summary>
    public class PrinterTraceXmlMapper : XmlBase
    {
        /// <summary>
        /// Only the root and printer-function names differ between versions; the other child names
        /// are identical in both sets.
        /// </summary>
        public const string XNamePrinterTrace_v4 = "PrtTrace";

        public const string XNamePrinterFunction = "PrtFunction";
        public const string XNameFront = "Front";					//Not changed in v4
        public const string XNameBack = "Back";						//Not changed in v4
        public const string XNameSpare1 = "Spare1";					//Not changed in v4
        public const string XNameData = "Data";						//Not changed in v4

        public const string XNamePrinterTrace_v3 = "PrinterTrace";
        public const string XNamePrinterFunction_v3 = "PrinterFunction";
        public const string XNameFront_v3 = "Front";
        public const string XNameBack_v3 = "Back";
        public const string XNameSpare1_v3 = "Spare1";
        public const string XNameData_v3 = "Data";

        /// <summary>
        /// Creates the XML Element name
        /// </summary>
        public static string XNamePrinterTrace
        {
            get
            {
                // Versions 3 and below use PrinterTrace and higher versions use PrtTrace, the same
                // split FromXml applies when reading.
                if (TdrProperties.XmlFileVersion <= 3)
                {
                    return XNamePrinterTrace_v3;
                }
                
                return XNamePrinterTrace_v4;
            }
        }

        /// <summary>
        /// Return an XML Element Populated from the data in the PrintTrace Object
        /// </summary>
        /// <param name="dobj">The PrintTrace Data Object</param>
        /// <returns></returns>
        public static XElement ToXml(PrinterTrace dobj, IMediaInfo mediaInfo)
        {
            // Created before the try block, so the caller gets an element even if filling it fails
            // midway.
            XElement xml = new XElement(XNamePrinterTrace);

            try
            {
                if( TdrProperties.OptionalXml )
				{
                    xml.Add( new XAttribute( "TdrRecVer", dobj.Header.RecordVersion ) );
				}
                xml.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                xml.Add(new XElement(XNamePrinterFunction, dobj.PrinterFunction.ToString()));
                xml.Add(new XElement(XNameFront, dobj.Front.ToString()));
                xml.Add(new XElement(XNameBack, dobj.Back.ToString()));
                xml.Add(new XElement(XNameSpare1, dobj.Spare1.ToString()));

                StringBuilder sb = new StringBuilder();
                // Each value is followed by a space and the trailing one is trimmed, so {4, 0, 12}
                // becomes "4 0 12" and an empty array gives an empty element.
                for (int i = 0; i < dobj.Data.Length; i++)
                {
                    sb.Append(dobj.Data[i].ToString());
                    sb.Append(" ");
                }
                xml.Add(new XElement(XNameData, sb.ToString().Trim()));
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }

            return xml;
        }

        /// <summary>
        /// Creates a new Data Object based on the values in an XML Element
        /// </summary>
        /// <param name="xml">A XML Element</param>
        /// <returns>An Data Object</returns>
        public static PrinterTrace FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            PrinterTrace dobj = new PrinterTrace();

			// Any parse failure, including a missing attribute in the version 3 layout, lands here
			// and leaves dobj holding what was read before it.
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

        static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, PrinterTrace dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
            dobj.Header.RecordId = (ushort)RecordId.PrinterTrace; // Must set this so IsEventNameLegal works
            // Defaults to 1 when TdrRecVer is absent; values above 255 fail Byte.Parse.
            dobj.Header.RecordVersion = (UInt16)Byte.Parse( GetAttr( xml, "TdrRecVer", ( (ushort)1 ).ToString() ) );

            dobj.PrinterFunction = UInt32.Parse(GetValue(xml, XNamePrinterFunction, "0"));
            dobj.Front = UInt32.Parse(GetValue(xml, XNameFront, "0"));
            dobj.Back = UInt32.Parse(GetValue(xml, XNameBack, "0"));
            dobj.Spare1 = UInt32.Parse(GetValue(xml, XNameSpare1, "0"));

            // Tokens are split on single spaces and written by index, so Data must already exist
            // with at least as many slots as there are tokens. Split keeps empty tokens, so an
            // empty element or doubled spaces yield an empty string that UInt32.Parse rejects, and
            // FromXml then reports it.
            string[] values = GetValue(xml, XNameData, "").Split(' ');
            for (int i = 0; i < values.Length; i++)
            {
                dobj.Data[i] = UInt32.Parse(values[i]);
            }
        }

        static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, PrinterTrace dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
            // RecordId and RecordVersion come from required attributes on the element instead of
            // being fixed by the reader.
            dobj.Header.RecordId = (UInt16)Byte.Parse(xml.Attribute("RecordId").Value);
            dobj.Header.RecordVersion = (UInt16)Byte.Parse(xml.Attribute("RecordVersion").Value);

            // Only this element name differs from the version 4+ reader; the Front, Back, Spare1
            // and Data names are the same in both.
            dobj.PrinterFunction = UInt32.Parse(GetValue(xml, XNamePrinterFunction_v3, "0"));
            dobj.Front = UInt32.Parse(GetValue(xml, XNameFront, "0"));
            dobj.Back = UInt32.Parse(GetValue(xml, XNameBack, "0"));
            dobj.Spare1 = UInt32.Parse(GetValue(xml, XNameSpare1, "0"));

            string[] values = GetValue( xml, XNameData, "" ).Split( ' ' );
            for( int i = 0; i < values.Length; i++ )
            {
                dobj.Data[i] = UInt32.Parse( values[i] );
            }
        }
    }
}
