/*
 * Maps NewCase domain objects to and from XML elements, with element names and parsing rules
 * chosen by TdrProperties.XmlFileVersion. ToXml writes the standard header, id and label, plus a
 * record-version attribute and the encryption type when TdrProperties.OptionalXml is set. FromXml
 * hands off to a version-4-and-up reader or a version-3-and-below reader. Both public methods
 * catch any exception, record it on mediaInfo and return what was built so far, so a partly filled
 * result can come back.
 */
using System;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
    public class NewCaseXmlMapper : XmlBase
    {
        public const string XNameNewCase_v4 = "NewCase";
        /// <summary>
        /// Both constants hold "NewCase", so either branch yields the same element name.
        /// </summary>
        public static string XNameNewCase
        {
            get
            {
                if (TdrProperties.XmlFileVersion > 3) return XNameNewCase_v4;

                return XNameNewCase_v3;
            }
        }
        /// <summary>
        /// Aliases the v3 name, so the unique case id element is named the same in both formats.
        /// </summary>
        public const string XNameUniqueCaseId = XNameUniqueCaseId_v3;
        public const string XNameCaseLabel = "CaseLabel";
        public const string XNameEncryptionType = "EncryptType";

        public const string XNameNewCase_v3 = "NewCase";
        public const string XNameUniqueCaseId_v3 = "UniqueCaseId";
        public const string XNameCaseIdLabel_v3 = "CaseIdLabel";
        public const string XNameEncryptionType_v3 = "EncryptionType";
        public const string XNameEncryptionKeyLength_v3 = "EncryptionKeyLength";
        public const string XNameEncryptionBitLength_v3 = "EncryptionBitLength";
        public const string XNameEncryptionKey_v3 = "EncryptionKey";

        public static XElement ToXml(NewCase dobj, IMediaInfo mediaInfo)
        {
            var retval = new XElement(XNameNewCase);
            try
            {
                if (TdrProperties.OptionalXml) retval.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                retval.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                retval.Add(ValidXmlString(XNameUniqueCaseId, dobj.UniqueCaseId));
                retval.Add(ValidXmlString(XNameCaseLabel, dobj.CaseLabel));
                // Only the current name "EncryptType" is written, never the v3 "EncryptionType".
                if (TdrProperties.OptionalXml) retval.Add(new XElement(XNameEncryptionType, dobj.EncryptionType.ToString()));
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }

            return retval;
        }
        public static NewCase FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            var retval = new NewCase();
            try
            {
                if (TdrProperties.XmlFileVersion > 3) FromXmlV4Plus(xml, mediaInfo, retval);
                else FromXmlV3Minus(xml, mediaInfo, retval);
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }
            return retval;
        }

        private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, NewCase dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
            // RecordId is set to NewCase rather than read from the XML.
            dobj.Header.RecordId = RecordId.NewCase;
            // A missing TdrRecVer attribute gives record version 5.
            dobj.Header.RecordVersion = byte.Parse(GetAttr(xml, "TdrRecVer", "5"));
            dobj.UniqueCaseId = GetValue(xml, XNameUniqueCaseId, "");	// 1
            dobj.CaseLabel = GetValue(xml, XNameCaseLabel, "");	// 2
            // The v3 element name is passed alongside the current one, and "0" is the default.
            dobj.EncryptionType = uint.Parse(GetOptionalValue(xml, XNameEncryptionType, "0", dobj, XNameEncryptionType_v3)); // 3
        }

        private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, NewCase dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
            // Attribute(...).Value throws when the attribute is absent; FromXml catches that and
            // returns the partly filled object.
            dobj.Header.RecordId = byte.Parse(xml.Attribute("RecordId").Value);
            dobj.Header.RecordVersion = byte.Parse(xml.Attribute("RecordVersion").Value);
            dobj.UniqueCaseId = GetValue(xml, XNameUniqueCaseId, "");	// 1
            dobj.CaseLabel = GetValue(xml, XNameCaseIdLabel_v3, "");	// 2
            // Record versions above 2 carry only an encryption type, while versions 0 to 2 carry
            // two lengths and a hex key.
            if (dobj.Header.RecordVersion > 2)
            {
                dobj.EncryptionType = uint.Parse(GetValue(xml, XNameEncryptionType_v3, "0"));				// 3
            }
            else
            {
                dobj.EncryptionKeyLength = ushort.Parse(GetValue(xml, XNameEncryptionKeyLength_v3, "0"));	// 3
                dobj.EncryptionBitLength = ushort.Parse(GetValue(xml, XNameEncryptionBitLength_v3, "0"));	// 4
                var s = GetValue(xml, XNameEncryptionKey_v3, "");
                // Each byte takes two hex characters, so "0A1B" gives a two-byte key of 0x0A and
                // 0x1B.
                dobj.EncryptionKey = new byte[s.Length / 2];
                for (int i = 0; i * 2 < s.Length; i++)
                {
                    var s1 = s.Substring(2 * i, 2);
                    dobj.EncryptionKey[i] = byte.Parse(s1, System.Globalization.NumberStyles.HexNumber);
                }
            }
        }
    }
}
