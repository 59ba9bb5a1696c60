/*
 * Reads a case list index record from XML into a CaseListIndex, choosing the v4 or the v3 layout
 * from the global TdrProperties.XmlFileVersion. Both paths fill the standard header through
 * StandardHeaderXmlMapper, then the case id and a hexadecimal location. Any exception is recorded
 * on mediaInfo, and the partly filled object is still returned.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
	public class CaseListIndexXmlMapper : XmlBase
	{
		// v4 and after names:
		public const string XNameCaseListIndex_v4 = "CaseListIndex";
		public const string XNameUniqueCaseId = "CaseID";
		public const string XNameLocation = "Location";

		// v3 and prior names:
		public const string XNameCaseListIndex_v3 = "CaseListIndex";
		public const string XNameUniqueCaseId_v3 = "UniqueCaseId";
		public const string XNameLocation_v3 = "Location";

		/// <summary>
		/// The name depends on the file version, though both constants currently hold the same
		/// text.
		/// </summary>
		public static string XNameCaseListIndex
		{
			get { return TdrProperties.XmlFileVersion > 3 ? XNameCaseListIndex_v4 : XNameCaseListIndex_v3; }
		}
		public static XElement ToXml(CaseListIndex dobj, IMediaInfo mediaInfo)
		{
			return null;
		}

		public static CaseListIndex FromXml(XElement xml, IMediaInfo mediaInfo)
		{
			var dobj = new CaseListIndex();
			try
			{
				if (TdrProperties.XmlFileVersion > 3)
				{
					FromXmlV4Plus(xml, mediaInfo, dobj);
				}
				else
				{
					FromXmlV3Minus(xml, mediaInfo, dobj);
				}
			}
			catch (Exception ex)
			{
				mediaInfo.AddException(ex);
			}
			return dobj;
		}

		private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, CaseListIndex dobj)
		{
			var recordVersion = (ushort)1;
			dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
			dobj.Header.RecordId = (ushort)RecordId.CaseListIndex;
			// The record version comes from the optional TdrRecVer attribute and defaults to "1".
			// Because byte.Parse is used, a value above 255 throws, and FromXml catches it.
			dobj.Header.RecordVersion = (ushort)byte.Parse(GetAttr(xml, "TdrRecVer", recordVersion.ToString()));

			// CaseListIndex
			dobj.UniqueCaseId = GetValue(xml, XNameUniqueCaseId, "0");
			// The location is read as hex with no "0x" prefix, so "1A" gives 26; a missing element
			// gives 0.
			dobj.Location = uint.Parse(GetValue(xml, "Location", "0"), NumberStyles.HexNumber);
		}

		private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, CaseListIndex dobj)
		{
			dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
			// The v3 layout needs both the RecordId and RecordVersion attributes. If either is
			// missing, .Value on null throws, and FromXml catches it.
			dobj.Header.RecordId = (ushort)byte.Parse(xml.Attribute("RecordId").Value);
			dobj.Header.RecordVersion = (ushort)byte.Parse(xml.Attribute("RecordVersion").Value);


			//UniqueCaseId
			dobj.UniqueCaseId = GetValue(xml, XNameUniqueCaseId_v3, "0");

			//Location
			dobj.Location = uint.Parse(GetValue(xml, "Location", "0"), NumberStyles.HexNumber);
		}
	}
}
