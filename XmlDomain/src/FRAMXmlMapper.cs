/*
 * Converts a FRAM record to and from an XML element that holds a standard header plus record
 * version, record count, start-of-open-space and CRC children. Writing happens only when
 * TdrProperties.OptionalXml is set. Reading picks one of two layouts based on
 * TdrProperties.XmlFileVersion. In both directions exceptions are reported to the IMediaInfo
 * instead of thrown, so on failure the caller gets a partly built result.
 */
using System;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
	public class FRAMXmlMapper : XmlBase
	{
		public const string XNameFRAM = "Fram";
		public const string XNameRecordVersion = "RecordVersion";
		public const string XNameRecordCount = "RecordCnt";
		public const string XNameStartOfOpenSpace = "StartOfOpenSpace";
		public const string XNameCRC = "Crc";

		#region ToXml method
		/// <summary>
		/// Returns null when OptionalXml is off, so callers must allow for a missing element.
		/// </summary>
		public static XElement ToXml ( FRAM dobj, IMediaInfo mediaInfo)
		{
			XElement xml = null;
			if(TdrProperties.OptionalXml)
			{
				xml = new XElement(XNameFRAM);
				try
				{
					if ( TdrProperties.OptionalXml )
					{
						// The record version is written as an attribute as well as inside the
						// header, so the v4 reader can restore Header.RecordVersion from it.
						xml.Add ( new XAttribute ( "TdrRecVer", dobj.Header.RecordVersion ) );
					}
					xml.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
					xml.Add(new XElement(XNameRecordVersion, dobj.RecordVersion.ToString()));
					xml.Add(new XElement(XNameRecordCount, dobj.RecordCount.ToString()));
					xml.Add(new XElement(XNameStartOfOpenSpace, dobj.StartOfOpenSpace.ToString()));
					xml.Add(new XElement(XNameCRC, dobj.CRC.ToString()));
				}
				catch ( Exception e )
				{
					// Children added before the failure stay in the element, which is still
					// returned.
					mediaInfo.AddException ( e );
				}
			}
			return xml;
		}
		#endregion


		#region FromXml method
		public static FRAM FromXml ( XElement xml, IMediaInfo mediaInfo )
		{
			FRAM dobj = new FRAM();

			try
			{
				// Versions 4 and up use the layout ToXml writes; versions 3 and below need
				// RecordId and TdrRecVer attributes to be present.
				if ( TdrProperties.XmlFileVersion > 3 )
				{
					FromXmlV4Plus ( xml, mediaInfo, dobj );
				}
				else
				{
					FromXmlV3Minus ( xml, mediaInfo, dobj );
				}
			}
			catch ( Exception e )
			{
				mediaInfo.AddException ( e );
			}

			return dobj;
		}

		private static void FromXmlV4Plus( XElement xml, IMediaInfo mediaInfo, FRAM dobj )
		{
		dobj.Header						= StandardHeaderXmlMapper.FromXml( xml.Element ( StandardHeaderXmlMapper.XNameStandardHeader ), mediaInfo );
        // The id is set from the enum, not read from the XML.
        dobj.Header.RecordId            = (ushort)RecordId.FRAM;
		// Parsed as a byte and then widened: a missing attribute gives 1, and a value above 255
		// throws, which FromXml catches.
		dobj.Header.RecordVersion		= (ushort) byte.Parse ( GetAttr ( xml, "TdrRecVer", "1" ) );
		
		dobj.RecordVersion				= GetUshortValue(xml, XNameRecordVersion, 0, mediaInfo);
		dobj.RecordCount				= GetUshortValue(xml, XNameRecordCount, 0, mediaInfo);
		dobj.StartOfOpenSpace			= GetUshortValue(xml, XNameStartOfOpenSpace, 0, mediaInfo);
		dobj.CRC						= GetShortValue(xml, XNameCRC, 0, mediaInfo);
		}

		private static void FromXmlV3Minus( XElement xml, IMediaInfo mediaInfo, FRAM dobj )
		{
		dobj.Header						= StandardHeaderXmlMapper.FromXml( xml.Element ( "StandardHeader" ), mediaInfo );
		// Attribute returns null when the attribute is absent, so a v3 element without RecordId or
		// TdrRecVer throws here and leaves the rest of dobj unset.
		dobj.Header.RecordId			= (ushort) byte.Parse ( xml.Attribute ( "RecordId" ).Value );
		dobj.Header.RecordVersion		= (ushort) byte.Parse ( xml.Attribute ( "TdrRecVer" ).Value );

		dobj.RecordVersion				= ushort.Parse ( GetValue ( xml, XNameRecordVersion, "0" ) );
		dobj.RecordCount				= ushort.Parse ( GetValue ( xml, XNameRecordCount, "0" ) );
		dobj.StartOfOpenSpace			= ushort.Parse ( GetValue ( xml, XNameStartOfOpenSpace, "0" ) );
		// CRC is signed, so text above 32767 fails to parse, while ToXml writes it with ToString
		// and can produce a negative number.
		dobj.CRC						= short.Parse ( GetValue ( xml, XNameCRC, "0" ) );
		}


		#endregion
	}
}
