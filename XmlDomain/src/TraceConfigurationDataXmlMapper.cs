/*
 * Converts a TraceConfigurationData object to and from an XML element. The root element's name
 * comes from the global TdrProperties.XmlFileVersion. ToXml writes the channel type, then exactly
 * one scale child: AutoScale, Range, or Multiplier. FromXml uses the same global version to pick
 * its reader. Versions above 3 read that child layout, and lower versions read flat
 * DisplayScaleLow and DisplayScaleHigh elements. The version is read at each call, so it must be
 * set before writing or reading, and it must match between the two.
 */
using System;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
    /// <summary>
    /// see SCP_ECG_Research_Review_Data_Format.doc
    /// </summary>
    public class TraceConfigurationDataXmlMapper : XmlBase
    {
        public const string XNameTraceConfigurationData_v4 = "TraceConfig";
        public const string XNameDataChannelUnitType = "AssignedChan";
        public const string XNameRange = "Range";
        public const string XNameDisplayScaleLow = "Low";
        public const string XNameDisplayScaleHigh = "High";
        public const string XNameMultiplier = "Multiplier";
        public const string XNameValue = "Value";
        public const string XNameAutoScale = "AutoScale";

        public const string XNameTraceConfigurationData_v3 = "TraceConfigurationData";
        public const string XNameDataChannelUnitType_v3 = "DataChannelUnitType";
        public const string XNameDisplayScaleLow_v3= "DisplayScaleLow";
        public const string XNameDisplayScaleHigh_v3 = "DisplayScaleHigh";

        /// <summary>
        /// The name is chosen from the global TdrProperties.XmlFileVersion each time it is read.
        /// Versions 3 and below give "TraceConfigurationData", and anything higher gives
        /// "TraceConfig".
        /// </summary>
        public static string XNameTraceConfigurationData
        {
            get
            {
                return TdrProperties.XmlFileVersion <= 3
                    ? XNameTraceConfigurationData_v3
                    : XNameTraceConfigurationData_v4;
            }
        }


        public static XElement ToXml(TraceConfigurationData dobj)
        {
            XElement element = new XElement(XNameTraceConfigurationData);
            element.Add(new XElement(XNameDataChannelUnitType, dobj.DataChannelUnitType));
            // A DisplayScaleLow of -1 marks auto scaling. For any channel type, only an empty
            // AutoScale element is written and DisplayScaleHigh is not written.
            if (dobj.DisplayScaleLow == -1)
            {
                element.Add(new XElement(XNameAutoScale));
            }
            // if Channel has a Min/Max trace range, report it; else it's the Multiplier
            else if (DataChannelUnitType.ChannelHasTraceRange(dobj.DataChannelUnitType))
            {
                XElement range = new XElement(XNameRange);
                range.Add(new XAttribute(XNameDisplayScaleLow, dobj.DisplayScaleLow)); 
                range.Add(new XAttribute(XNameDisplayScaleHigh, dobj.DisplayScaleHigh )); 
                element.Add(range);
            }
            else
            {
                // Only DisplayScaleLow is kept as the multiplier value. DisplayScaleHigh is not
                // written, and FromXmlV4Plus sets it back to -1.
                XElement multiplier = new XElement(XNameMultiplier);
                multiplier.Add(new XAttribute(XNameValue, dobj.DisplayScaleLow)); 
                element.Add(multiplier);
            }
            return element;
        }

        /// <summary>
        /// Import from XML
        /// </summary>
        /// <param name="xml"></param>
        public static TraceConfigurationData FromXml(XElement xml, DomainDataRecord container) 
        {
            TraceConfigurationData dobj = new TraceConfigurationData(container);
            // This test uses the same global version as XNameTraceConfigurationData, so a document
            // must be read under the version setting it was written with.
            if (TdrProperties.XmlFileVersion > 3)
            {
                FromXmlV4Plus(xml, dobj);
            }
            else
            {
                FromXmlV3Minus(xml, dobj);
            }
            return dobj;
        }

        /// <summary>
        /// The three checks are independent and run in order. If more than one of AutoScale, Range
        /// and Multiplier is present, the last one wins: Multiplier over Range over AutoScale. If
        /// none is present, both scale values stay as the constructor left them.
        /// </summary>
        private static void FromXmlV4Plus(XElement xml, TraceConfigurationData dobj)
        {
            dobj.DataChannelUnitType = ushort.Parse(GetValue(xml, XNameDataChannelUnitType, "0"));
            XElement autoScaleElement = xml.Element(XNameAutoScale);
            if (autoScaleElement != null)
            {
                dobj.DisplayScaleLow = -1;
                dobj.DisplayScaleHigh = -1;
            }
            XElement rangeElem = xml.Element(XNameRange);
            if (rangeElem != null)
            {
                dobj.DisplayScaleLow = short.Parse(GetAttr(rangeElem, XNameDisplayScaleLow, "0"));
                dobj.DisplayScaleHigh = short.Parse(GetAttr(rangeElem, XNameDisplayScaleHigh, "0"));
            }
            XElement multiplierElem = xml.Element(XNameMultiplier);
            if (multiplierElem != null)
            {
                // A missing Value attribute defaults to "1", so an empty Multiplier element gives
                // DisplayScaleLow 1 and DisplayScaleHigh -1.
                dobj.DisplayScaleLow = short.Parse(GetAttr(multiplierElem, XNameValue, "1"));
                dobj.DisplayScaleHigh = -1;
            }
        }

        /// <summary>
        /// Versions 3 and lower store the three fields as flat child elements. short.Parse and
        /// ushort.Parse throw on text outside their range, and this method does not catch that.
        /// </summary>
        private static void FromXmlV3Minus(XElement xml, TraceConfigurationData dobj)
        {
            dobj.DataChannelUnitType = ushort.Parse(GetValue(xml, XNameDataChannelUnitType_v3, "0"));
            dobj.DisplayScaleLow = short.Parse(GetValue(xml, XNameDisplayScaleLow_v3, "0"));
            dobj.DisplayScaleHigh = short.Parse(GetValue(xml, XNameDisplayScaleHigh_v3, "0"));
        }
    }

}
