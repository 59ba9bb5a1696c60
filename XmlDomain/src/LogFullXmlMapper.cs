/*
 * Converts a LogFull record to and from an XML element that carries only the standard header and,
 * optionally, a record-version attribute. Both directions read the static TdrProperties settings,
 * so OptionalXml and XmlFileVersion must be set before calling. Exceptions go to
 * mediaInfo.AddException rather than being thrown, and the partly built result is returned.
 */
using System;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
    public class LogFullXmlMapper : XmlBase
    {
        #region XName Constants
        public const string XNameLogFull = "LogFull";
        #endregion

        public static XElement ToXml(LogFull dobj, IMediaInfo mediaInfo)
        {
            XElement root = new XElement(XNameLogFull);
            try
            {
                if (TdrProperties.OptionalXml)
                {
                    root.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                }
                root.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }

            return root;
        }

        public static LogFull FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            LogFull dobj = new LogFull();
            try
            {
                // Versions above 3 read the header from its named element and the version from
                // TdrRecVer. Version 3 and below read the RecordId and RecordVersion attributes
                // instead.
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

        private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, LogFull dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
            dobj.Header.RecordId = RecordId.LogFull;
            dobj.Header.RecordVersion = byte.Parse(GetAttr(xml, "TdrRecVer", "1"));
        }

        private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, LogFull dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
            // If either attribute is missing, Attribute returns null and .Value throws; FromXml
            // records that exception and leaves the header partly set.
            dobj.Header.RecordId = byte.Parse(xml.Attribute("RecordId").Value);
            dobj.Header.RecordVersion = byte.Parse(xml.Attribute("RecordVersion").Value);
        }
    }
}
