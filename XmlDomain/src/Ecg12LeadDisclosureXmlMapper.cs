using System;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
	// Defines XML element names and methods to convert a tdr header domain object
	// into an XML element, or a tdr header XML element into a domain object.

	public class Ecg12LeadDisclosureXmlMapper : XmlBase
	{
		/* Version 4 and above. */

		// Root XML element.
		public const string XNameEcg12LeadDisclosure_v4 = "Ecg12LeadDisc"; // "Ecg12LeadDisclosure"
		// Child elements
		public const string XNameTwelveLeadId = "TwelveLeadId";
		// XML elements not taken from v3 file which should be ignored.
		public const string XNameRecordId = "RecordId";

		/* Deprecated in version 4. */

		// Root XML elements.
		public const string XNameEcg12LeadDisclosure_v3 = "Ecg12LeadDisclosure"; // "Ecg12LeadDisc"
		public const string XNameTwelveLeadId_v3 = "TwelveLeadId";

		public static string XNameEcg12LeadDisclosure
		{
			// Files of version 3 or lower use the long root name; every later version uses the
			// short one, so writer and reader must agree on TdrProperties.XmlFileVersion.
			get { return (TdrProperties.XmlFileVersion <= 3) ? XNameEcg12LeadDisclosure_v3 : XNameEcg12LeadDisclosure_v4; }
		}

		public static XElement ToXml(Ecg12LeadDisclosure dobj, IMediaInfo mediaInfo)
		{
			XElement xml = new XElement(XNameEcg12LeadDisclosure);
			try
			{
				// The record version attribute is written only when optional XML is enabled; on
				// read, a missing attribute falls back to "3".
				if (TdrProperties.OptionalXml)
				{
					xml.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
				}

				xml.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
				xml.Add(ValidXmlString(XNameTwelveLeadId, dobj.TwelveLeadId));
				// An empty RecordId element is written as a placeholder; the version 4 reader
				// never reads it back.
				if (TdrProperties.OptionalXml) xml.Add(new XElement(XNameRecordId));
			}
			catch(Exception e)
			{
				mediaInfo.AddException(e);
			}
			return xml;
		}

		public static Ecg12LeadDisclosure FromXml(XElement xml, IMediaInfo mediaInfo)
		{
			Ecg12LeadDisclosure dobj = new Ecg12LeadDisclosure();
			try
			{
				// The layout is chosen by the global file version, not by anything inside the
				// element.
				if (TdrProperties.XmlFileVersion > 3)
				{
					FromXmlV4Plus(xml, mediaInfo, dobj);
				}
				else
				{
					FromXmlV3Minus(xml, mediaInfo, dobj);
				}
			}
			catch(Exception e)
			{
				mediaInfo.AddException(e);
			}
			return dobj;
		}

		private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, Ecg12LeadDisclosure dobj)
		{
			// WARNING: Don't use "dobj.Header.Case" as we already have our own Case property.
			dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
			// Version 4 files carry no record id, so it is fixed to 18 for this record type.
			dobj.Header.RecordId = RecordId.Ecg12LeadDisclosure;

			// Parsed as a byte, so a value above 255 or a non-number throws and is reported
			// through mediaInfo.
			dobj.Header.RecordVersion = (ushort)byte.Parse(GetAttr(xml, "TdrRecVer", "3"));
			dobj.TwelveLeadId = GetValue(xml, XNameTwelveLeadId, "");
		}

		private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, Ecg12LeadDisclosure dobj)
		{
			// WARNING: Don't use "dobj.Header.Case" as we already have our own Case property.
			dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
			// Version 3 files keep the id and version as attributes on the root; a missing
			// attribute throws and the rest of the object is left at its defaults.
			dobj.Header.RecordId = (ushort)byte.Parse(xml.Attribute(XNameRecordId).Value);
			dobj.Header.RecordVersion = (ushort)byte.Parse(xml.Attribute("RecordVersion").Value);
			// The default here is "0", whereas the version 4 reader defaults to an empty string.
			dobj.TwelveLeadId = GetValue(xml, XNameTwelveLeadId_v3, "0");
		}
	}
}
