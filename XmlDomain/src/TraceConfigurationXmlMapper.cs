/*
 * Maps a TraceConfiguration record, made of a header and a dictionary of TraceConfigurationData
 * keyed by DataChannelUnitType, to and from XML. The root name and the reading rules depend on
 * TdrProperties.XmlFileVersion, with the split between versions 3 and 4. Both directions catch
 * exceptions, pass them to mediaInfo and return whatever was built before the failure.
 */
using System;
using System.Linq;
using Domain;
using System.Xml.Linq;

namespace XmlDomain
{
    public class TraceConfigurationXmlMapper : XmlBase
    {
        public const string XNameTraceConfiguration_v4 = "TraceConfigs";
        public const string XNameTraceConfiguration_v3 = "TraceConfiguration";
        public const string XNameTraceCount_v3 = "TraceCount";
        
        public static string XNameTraceConfiguration
        {
            get
            {
                if (TdrProperties.XmlFileVersion <= 3)
                {
                    return XNameTraceConfiguration_v3;
                }
                return XNameTraceConfiguration_v4;
            }
        }

        public static XElement ToXml(TraceConfiguration dobj, IMediaInfo mediaInfo)
        {
            var xml = new XElement(XNameTraceConfiguration);
            try
            {
                if (TdrProperties.OptionalXml)
                {
                    xml.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                }
                xml.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                // Writes one child per dictionary entry, in the dictionary's enumeration order;
                // the keys are not written separately.
                foreach (var tc in dobj.TraceConfigurationData.Values)
                {
                    xml.Add(TraceConfigurationDataXmlMapper.ToXml(tc));
                }
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }
            return xml;
        }

        public static TraceConfiguration FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            var dobj = new TraceConfiguration();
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

        /// <summary>
        /// In v4 the record id is fixed, and the version defaults to 1 when TdrRecVer is absent.
        /// TraceCount is derived from the number of child elements, e.g. three
        /// TraceConfigurationData children give 3.
        /// </summary>
        private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, TraceConfiguration dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
            dobj.Header.RecordId = (ushort)RecordId.TraceConfiguration;
            dobj.Header.RecordVersion = (ushort)byte.Parse(GetAttr(xml, "TdrRecVer", "1"));
            // The dictionary starts empty, so only the entries read from the elements below are in
            // it.
            dobj.TraceConfigurationData = new System.Collections.Generic.Dictionary<ushort, TraceConfigurationData>();

            var data = xml.Elements(TraceConfigurationDataXmlMapper.XNameTraceConfigurationData);
            dobj.TraceCount = (ushort)data.Count();

            foreach (var element in data)
            {
                var tdr = TraceConfigurationDataXmlMapper.FromXml(element, dobj);
                // Dictionary.Add throws on a repeated DataChannelUnitType; the catch in FromXml
                // records that exception and the remaining elements are not read.
                dobj.TraceConfigurationData.Add(tdr.DataChannelUnitType, tdr);
            }
        }
        /// <summary>
        /// The v3 layout stores TraceCount explicitly, so it is taken as written and not checked
        /// against the number of data elements. Record id and version are required attributes with
        /// no default.
        /// </summary>
        private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, TraceConfiguration dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
            dobj.Header.RecordId = (ushort)byte.Parse(xml.Attribute("RecordId").Value);
            dobj.Header.RecordVersion = (ushort)byte.Parse(xml.Attribute("RecordVersion").Value);
            dobj.TraceCount = ushort.Parse(GetValue(xml, XNameTraceCount_v3, "0"));
            dobj.TraceConfigurationData = new System.Collections.Generic.Dictionary<ushort, TraceConfigurationData>();

            var data = xml.Elements("TraceConfigurationData");
            foreach (var element in data)
            {
                var tdr = TraceConfigurationDataXmlMapper.FromXml(element, dobj);
                dobj.TraceConfigurationData.Add(tdr.DataChannelUnitType, tdr);
            }
        }
    }
}
