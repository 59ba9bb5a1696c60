/*
 * Converts a data channel configuration record to and from XML, with the element name and the
 * parsing rules chosen by TdrProperties.XmlFileVersion. Writing emits an optional TdrRecVer
 * attribute, then the standard header, then one child per data channel. Reading builds the header
 * and fills the channel collection, keying each channel by its DataChannelUnitType. It then checks
 * the channel count against DataChannelUnitCount. Both directions catch every exception, record it
 * on the IMediaInfo and still return the object built so far, so callers must inspect the media
 * info rather than expect a throw.
 */
namespace XmlDomain
{
    using System;
    using System.Linq;
    using System.Xml.Linq;

    using Domain;

    /// <summary>
    /// Provides methods to map instances of <see cref="DataChannelConfiguration"/> to XML 
    /// and XML to instances of <see cref="DataChannelConfiguration"/>.
    /// </summary>
    public class DataChannelConfigurationXmlMapper : XmlBase
    {
        public const string XNameDataChannelConfiguration_v3 = "DataChannelConfiguration";
        public const string XNameDataChannelUnitCount_v3 = "DataChannelUnitCount";
        public const string XNameDataChannelConfiguration_v4 = "DataChannels";

        /// <summary>
        /// Root element name for the current file version: versions 3 and below use
        /// "DataChannelConfiguration" and later ones use "DataChannels". The writer and any reader
        /// of this element share this one name.
        /// </summary>
        public static string XNameDataChannelConfiguration
        {
            get
            {
                if (TdrProperties.XmlFileVersion <= 3)
                {
                    return DataChannelConfigurationXmlMapper.XNameDataChannelConfiguration_v3;
                }
                else
                {
                    return DataChannelConfigurationXmlMapper.XNameDataChannelConfiguration_v4;
                }
            }
        }

        public static XElement ToXml(DataChannelConfiguration dobj, IMediaInfo mediaInfo)
        {
            XElement xDataChannelConfiguration = new XElement(DataChannelConfigurationXmlMapper.XNameDataChannelConfiguration);

            try
            {
                // TdrRecVer is written only with optional XML on; when it is absent, the version 4
                // reader falls back to record version 1.
                if (TdrProperties.OptionalXml)
                {
                    xDataChannelConfiguration.Add(
                        new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                }
                xDataChannelConfiguration.Add(
                    StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                // Channels are written in the enumeration order of the collection's values, each
                // one through DataChannelXmlMapper.
                foreach (DataChannel channel in dobj.DataChannels.Values)
                {
                   xDataChannelConfiguration.Add(
                        DataChannelXmlMapper.ToXml(channel));
                }
            }
            catch (Exception exc)
            {
                mediaInfo.AddException(exc);
            }
            return xDataChannelConfiguration;
        }

        public static DataChannelConfiguration FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            DataChannelConfiguration dChanConfig = new DataChannelConfiguration();

            try
            {
                if (TdrProperties.XmlFileVersion > 3)
                {
                    DataChannelConfigurationXmlMapper.FromXmlV4Plus(xml, mediaInfo, dChanConfig);
                }
                else
                {
                    DataChannelConfigurationXmlMapper.FromXmlV3Minus(xml, mediaInfo, dChanConfig);
                }
                // For version 4 the count was taken from the channel elements themselves. For
                // version 3 it comes from a separate DataChannelUnitCount element and can
                // disagree, e.g. a count of 3 with two channel elements. The exception is caught
                // just below, so the partly filled object is still returned.
                if (dChanConfig.DataChannels.Count != dChanConfig.DataChannelUnitCount)
                {
                    throw new System.ApplicationException(
                        string.Format("Number of data channels ({0}) does not equal DataChannelUnitCount ({1}) for DataChannelConfiguration",
                        dChanConfig.DataChannels.Count,
                        dChanConfig.DataChannelUnitCount));
                }
            }
            catch (Exception exc)
            {
                mediaInfo.AddException(exc);
            }
            return dChanConfig;
        }

        private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, DataChannelConfiguration dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
            // The record id is fixed here rather than read from the XML. The record version is
            // parsed as a byte, so a TdrRecVer above 255 fails.
            dobj.Header.RecordId = RecordId.DataChannelConfiguration;
            dobj.Header.RecordVersion = (ushort)byte.Parse(GetAttr(xml, "TdrRecVer", 1.ToString()));

            var xDataChannels = xml.Elements(DataChannelXmlMapper.XNameDataChannel);
            dobj.DataChannelUnitCount = (ushort)xDataChannels.Count();
            foreach (var xDataChannel in xDataChannels)
            {
                DataChannel dataChannel = DataChannelXmlMapper.FromXml(xDataChannel, dobj);
                dobj.DataChannels.Add(dataChannel.DataChannelUnitType, dataChannel);
            }

        }

        private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, DataChannelConfiguration dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
            // Both attributes are required on this path: a missing one makes Attribute return
            // null, the .Value access throws, and FromXml catches and logs that.
            dobj.Header.RecordId = byte.Parse(xml.Attribute("RecordId").Value);
            dobj.Header.RecordVersion = byte.Parse(xml.Attribute("TdrRecVer").Value);
            // Parsed as a byte, so the count ranges from 0 to 255; it is 0 when the element is
            // absent.
            dobj.DataChannelUnitCount = byte.Parse(GetValue(xml, XNameDataChannelUnitCount_v3, "0"));

            var xDataChannels = xml.Elements(DataChannelXmlMapper.XNameDataChannel);
            foreach (var xDataChannel in xDataChannels)
            {
                // Each channel receives this configuration as its container before it is stored
                // under its unit type.
                DataChannel dataChannel = DataChannelXmlMapper.FromXml(xDataChannel, dobj);
                dobj.DataChannels.Add(dataChannel.DataChannelUnitType, dataChannel);
            }

        }


    }
}
