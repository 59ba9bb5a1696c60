/*
 * Converts AnnotationEvent records to and from XML. On output the element layout is chosen by the
 * XID code; on input it is chosen by TdrProperties.XmlFileVersion. ToXml writes a time-update
 * element for code 0x13, a cable-change element for 0x23 and 0x24, and a generic annotation
 * element for every other code. FromXml picks the version 4+ reader or the version 3 reader, and
 * the version 4+ reader then branches on the element name so that each of the three shapes reads
 * back into the same object. Both directions catch exceptions, report them through
 * mediaInfo.AddException and return whatever was built so far.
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
    public class AnnotationEventXmlMapper : XmlBase
    {
        /// <summary>
        /// These three XID codes get their own element shapes in ToXml and FromXmlV4Plus instead of
        /// the generic annotation layout with four payload numbers.
        /// </summary>
        public const uint EventTimeChange = 0x00000013;				// New in V4
        public const uint EventDefibCableChange = 0x00000023;		// New in V4
        public const uint EventEcgCableChange = 0x00000024;		// New in V4

        /// <summary>
        /// Version 4+ root name, reached only through XNameAnnotationEvent, which picks between
        /// this and the version 3 name.
        /// </summary>
        private const string XNameAnnotationEvent_v4 = "AnnotationEvt";
        public const string XNameEventName = "EvtName";
        public const string XNameDeviceEventCode = "DevEvtCode";
        public const string XNameTreatmentSummary = "TreatmentSummary";
        public const string XNamePayload = "Payload";
        public const string XNameTimeUpdateEvt = "TimeUpdateEvt";
        public const string XNameUpdatedTime = "UpdatedTime";
        public const string XNameCableChangeEvent = "CableChangeEvt";
        public const string XNameCableId = "CableId";
        public const string XNameName = "Name";

        /// <summary>
        /// Version 3 names are read only by FromXmlV3Minus, where each payload is its own element
        /// and AccessLevel is present.
        /// </summary>
        public const string XNameAnnotationEvent_v3 = "AnnotationEvent";
        public const string XNameEventName_v3 = "EventName";
        public const string XNameDeviceEventCode_v3 = "DeviceEventCode";
        public const string XNameAccessLevel_v3 = "AccessLevel";
        public const string XNameTreatmentSummary_v3 = "TreatmentSummary";
        public const string XNamePayload1_v3 = "Payload1";
        public const string XNamePayload2_v3 = "Payload2";
        public const string XNamePayload3_v3 = "Payload3";
        public const string XNamePayload4_v3 = "Payload4";

        /// <summary>
        /// Creates the XML Element name
        /// </summary>
        public static string XNameAnnotationEvent
        {
            get
            {
                // Versions 3 and below get AnnotationEvent and anything higher gets AnnotationEvt;
                // FromXml uses the same boundary. The value is recomputed on every access, so it
                // follows later changes to XmlFileVersion.
                if (TdrProperties.XmlFileVersion <= 3)
                {
                    return XNameAnnotationEvent_v3;
                }
                
                return XNameAnnotationEvent_v4;
            }
        }


        /// <summary>
        /// Return an XML Element Populated from the data in the EventData Object
        /// </summary>
        /// <param name="dobj">The Data Object</param>
        /// <returns></returns>
        public static XElement ToXml(AnnotationEvent dobj, IMediaInfo mediaInfo)
        {
            // Stays null if an exception is thrown before a branch creates the element, for
            // example when dobj is null, so callers can receive null; after that point a partly
            // built element is returned instead.
            XElement xml = null;

            try
            {
				// Only this branch omits the EvtName attribute and the XidCode element; the code
				// is implied by the element name and is restored as 0x13 on read.
				if( dobj.XidCode == EventTimeChange )
				{
					xml = new XElement( XNameTimeUpdateEvt );
					if( TdrProperties.OptionalXml )
					{
						xml.Add( new XAttribute( "TdrRecVer", dobj.Header.RecordVersion ) );
					}
					xml.Add( StandardHeaderXmlMapper.ToXml( dobj.Header, dobj.Case, mediaInfo ) );
					// Payload1 is taken as Unix time and written with two fractional-second
					// digits, the text FromXmlV4Plus turns back into Unix time with
					// XmlToUnixDateTime.
					xml.Add( new XElement( XNameUpdatedTime, ConversionUtil.UnixToDateTime( dobj.Payload1 ).ToString( "yyyy-MM-ddTHH:mm:ss.ff" ) ) );
				}
				else if( dobj.XidCode == EventDefibCableChange || dobj.XidCode == EventEcgCableChange )
				{
					xml = new XElement( XNameCableChangeEvent );
					xml.Add( new XAttribute( XNameEventName, dobj.EventName ) );
					if( TdrProperties.OptionalXml )
					{
						xml.Add( new XAttribute( "TdrRecVer", dobj.Header.RecordVersion ) );
					}
					xml.Add( StandardHeaderXmlMapper.ToXml( dobj.Header, dobj.Case, mediaInfo ) );
					// Written as eight uppercase hex digits, so 0x23 becomes 00000023, matching
					// the HexNumber parse on read.
					xml.Add( new XElement( "XidCode", dobj.XidCode.ToString( "X8" ) ) );
					if( TdrProperties.OptionalXml )
					{
						xml.Add( new XElement( XNameDeviceEventCode, dobj.DeviceEventCode ) );
						xml.Add( ValidXmlBool( XNameTreatmentSummary, dobj.TreatmentSummary, false ) );
					}
					XElement el = new XElement( XNameCableId, dobj.Payload1 );
					if( TdrProperties.OptionalXml )
					{
						// The cast keeps only the low 16 bits for the name lookup, so Payload1
						// 0x10005 is looked up as 5, while the CableId element text keeps the full
						// value.
						el.Add( new XAttribute( XNameName, Ecg12Lead.CableIdString( (ushort)dobj.Payload1 ) ) );
					}
					xml.Add( el );
				}
				else
				{
					xml = new XElement( XNameAnnotationEvent );
					xml.Add( new XAttribute( XNameEventName, dobj.EventName ) );
					if( TdrProperties.OptionalXml )
					{
						xml.Add( new XAttribute( "TdrRecVer", dobj.Header.RecordVersion ) );
					}
					xml.Add( StandardHeaderXmlMapper.ToXml( dobj.Header, dobj.Case, mediaInfo ) );
					xml.Add( new XElement( "XidCode", dobj.XidCode.ToString( "X8" ) ) );
					if( TdrProperties.OptionalXml )
					{
						xml.Add( new XElement( XNameDeviceEventCode, dobj.DeviceEventCode ) );
						xml.Add( ValidXmlBool( XNameTreatmentSummary, dobj.TreatmentSummary, false ) );
					}
					// Four decimal values joined by single spaces, so payloads 1, 0, 300, 2 give
					// "1 0 300 2"; FromXmlV4Plus splits this back by position.
					xml.Add( new XElement( XNamePayload, string.Format( "{0} {1} {2} {3}", dobj.Payload1, dobj.Payload2, dobj.Payload3, dobj.Payload4 ) ) );
				}
            }
            catch (Exception ex)
            {
                // The exception is recorded on mediaInfo instead of propagating, and the caller
                // gets null or the partial element.
                mediaInfo.AddException(ex);
            }

            return xml;
        }

        /// <summary>
        /// Fills in the Data Object with values from an XML Element
        /// </summary>
        /// <param name="xml">XML Element</param>
        /// <param name="dobj">Data Object to fill with values</param>        
        public static AnnotationEvent FromXml(XElement xml, AnnotationEvent dobj, IMediaInfo mediaInfo)
        {
			try
			{
				// The layout is decided only by the static XmlFileVersion setting; the element's
				// own name and attributes are not inspected for this choice.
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

            // Returns the same dobj that was passed in, filled up to the point of any failure, so
            // fields parsed before an exception keep their new values.
            return dobj;
        }

        static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, AnnotationEvent dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
            dobj.Header.RecordId = (ushort)RecordId.AnnotationEvent; // Must set this so IsEventNameLegal works
            // A missing TdrRecVer defaults to 1; Byte.Parse means any value outside 0..255 throws
            // and is reported by FromXml.
            dobj.Header.RecordVersion = (UInt16)Byte.Parse( GetAttr( xml, "TdrRecVer", ( (ushort)1 ).ToString() ) );

			// The element name, not XidCode, decides the layout here. These two branches return
			// early and leave fields they do not read, such as Payload2 to Payload4, at their
			// prior values.
			if( xml.Name == XNameTimeUpdateEvt )
			{
				dobj.XidCode = EventTimeChange;
				string s = GetValue( xml, XNameUpdatedTime, "1970-01-01T00:00:00.00" );
				dobj.Payload1 = ConversionUtil.XmlToUnixDateTime( s );
				return;
			}
			else if( xml.Name == XNameCableChangeEvent )
			{
				// XidCode is hex text, while DeviceEventCode and CableId are decimal, mirroring
				// how ToXml writes them.
				dobj.XidCode = UInt32.Parse( GetValue( xml, "XidCode", "0" ), System.Globalization.NumberStyles.HexNumber );
				dobj.DeviceEventCode = UInt32.Parse( GetValue( xml, XNameDeviceEventCode, "0" ) );
				dobj.TreatmentSummary = (ushort)( GetBoolValue( xml, XNameTreatmentSummary, false ) ? 1 : 0 );
				dobj.Payload1 = UInt32.Parse( GetValue( xml, XNameCableId, "0" ) );
				return;
			}

			// Generic layout. A special code found here is reported as an exception on mediaInfo,
			// but parsing continues and the record is still filled in the generic way.
			dobj.XidCode = UInt32.Parse( GetValue( xml, "XidCode", "0" ), System.Globalization.NumberStyles.HexNumber );
			if( dobj.XidCode == EventTimeChange )
			{
				mediaInfo.AddException( new ApplicationException( String.Format( "An AnnotationEvent with XID Code 0x{0:X8} shoule be coded as a {1} element", dobj.XidCode, XNameTimeUpdateEvt ) ) );
			}
			else if( dobj.XidCode == EventDefibCableChange || dobj.XidCode == EventEcgCableChange )
			{
				mediaInfo.AddException( new ApplicationException( String.Format( "An AnnotationEvent with XID Code 0x{0:X8} shoule be coded as a {1} element", dobj.XidCode, XNameCableChangeEvent ) ) );
			}

            dobj.DeviceEventCode = UInt32.Parse(GetValue(xml, XNameDeviceEventCode, "0"));
            dobj.TreatmentSummary = (ushort)(GetBoolValue(xml, XNameTreatmentSummary, false) ? 1 : 0);

            string[] delimeters = { " " };
            // RemoveEmptyEntries tolerates repeated spaces. Fewer than four tokens leave the
            // remaining payloads untouched: "5 7" sets only Payload1=5 and Payload2=7. Tokens
            // beyond the fourth are ignored.
            string[] values = GetValue(xml, XNamePayload, "0 0 0 0").Split(delimeters, StringSplitOptions.RemoveEmptyEntries);
            if (values.Length > 0)
            {
                dobj.Payload1 = UInt32.Parse(values[0]);
            }
            if (values.Length > 1)
            {
                dobj.Payload2 = UInt32.Parse(values[1]);
            }
            if (values.Length > 2)
            {
                dobj.Payload3 = UInt32.Parse(values[2]);
            }
            if (values.Length > 3)
            {
                dobj.Payload4 = UInt32.Parse(values[3]);
            }
        }

        static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, AnnotationEvent dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
            // The version 3 layout carries RecordId and RecordVersion as required attributes; a
            // missing one throws, and FromXml reports it.
            dobj.Header.RecordId = (UInt16)Byte.Parse(xml.Attribute("RecordId").Value);
            dobj.Header.RecordVersion = (UInt16)Byte.Parse(xml.Attribute("RecordVersion").Value);

            // Unlike the version 4+ reader, DeviceEventCode is hex here, so "10" reads as 16.
            // TreatmentSummary is a plain number rather than a boolean.
            dobj.DeviceEventCode = UInt32.Parse(GetValue(xml, XNameDeviceEventCode_v3, "0"), System.Globalization.NumberStyles.HexNumber);
            dobj.XidCode = UInt32.Parse(GetValue(xml, "XidCode", "0"), System.Globalization.NumberStyles.HexNumber);
            dobj.AccessLevel = UInt16.Parse(GetValue(xml, XNameAccessLevel_v3, "0"));
            dobj.TreatmentSummary = UInt16.Parse(GetValue(xml, XNameTreatmentSummary_v3, "0"));
            dobj.Payload1 = UInt32.Parse(GetValue(xml, XNamePayload1_v3, "0"));
            dobj.Payload2 = UInt32.Parse(GetValue(xml, XNamePayload2_v3, "0"));
            dobj.Payload3 = UInt32.Parse(GetValue(xml, XNamePayload3_v3, "0"));
            dobj.Payload4 = UInt32.Parse(GetValue(xml, XNamePayload4_v3, "0"));
        }

        /// <summary>
        /// Creates a new Data Object based on the values in an XML Element
        /// </summary>
        /// <param name="xml">XML Element</param>
        /// <returns>Data Object</returns>
        public static AnnotationEvent FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            // A fresh object means this overload returns constructor defaults for anything the XML
            // does not supply.
            AnnotationEvent dobj = new AnnotationEvent();

            return FromXml(xml, dobj, mediaInfo);
        }
    }
}
