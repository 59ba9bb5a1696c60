/*
 * Converts a CprCompression record to an XML element and back. ToXml writes the standard header, a
 * timestamp, the compression rate, displacement and release velocity, and five flag elements as
 * children of a CprCompression root. FromXml reads the same element names and parses each text
 * value into the numeric type of its property. Both methods catch any exception, pass it to
 * IMediaInfo.AddException and return the partly built result, so a failure stops processing at the
 * field that threw.
 */
using System;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
    /// <summary>
    /// This class is used to convert a CprCompression object into an XML string, and conversely, to convert a CprCompression XML
    /// string into a CprCompression object.
    /// </summary>
    public class CprCompressionXmlMapper : XmlBase
    {
        #region XML Element names

        public const string XNameCprCompression = "CprCompression";
        public const string XNameTimeStamp = "Timestamp";
        public const string XNameCompressionRate = "CompRate";
        public const string XNameCompressionDisplacement = "CompDisp";
        public const string XNameReleaseVelocity = "RelVelocity";
        public const string XNameHiRateFlag = "HiRateFlag";
        public const string XNameLoRateFlag = "LoRateFlag";
        public const string XNameHiDepthFlag = "HiDepthFlag";
        public const string XNameLoDepthFlag = "LoDepthFlag";
        public const string XNameDetectionFlag = "DetectionFlag";
        #endregion

        // Methods
        /// <summary>
        /// Convert this Domain object to XML &lt;CprCompression&gt; element
        /// </summary>
        public static XElement ToXml(CprCompression dobj, IMediaInfo mediaInfo)
        {
            // Created outside the try block so an element is returned even if a child fails to
            // serialize, keeping the children added before the failure.
            var result = new XElement(XNameCprCompression);
            try
            {
                // The record version attribute is written only when the global OptionalXml setting
                // is on; FromXml passes "5" to GetAttr as the fallback for that attribute.
                if (TdrProperties.OptionalXml)
                {
                    result.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                }
                result.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                result.Add(new XElement(XNameTimeStamp, dobj.Timestamp));
                result.Add(new XElement(XNameCompressionRate, dobj.CompressionRate));
                result.Add(new XElement(XNameCompressionDisplacement, dobj.CompressionDisplacement));
                result.Add(new XElement(XNameReleaseVelocity, dobj.ReleaseVelocity));
                result.Add(new XElement(XNameHiRateFlag, dobj.HiRateFlag));
                result.Add(new XElement(XNameLoRateFlag, dobj.LoRateFlag));
                result.Add(new XElement(XNameHiDepthFlag, dobj.HiDepthFlag));
                result.Add(new XElement(XNameLoDepthFlag, dobj.LoDepthFlag));
                result.Add(new XElement(XNameDetectionFlag, dobj.DetectionFlag));
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }
            return result;
        }
        /// <summary>
        /// Create from XML &lt;CprCompression&gt; element
        /// </summary>
        public static CprCompression FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            var result = new CprCompression();
            try
            {
                result.Header = StandardHeaderXmlMapper.FromXml(
                    xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
                // RecordId is set after the header is read, so the record is tagged as
                // CprCompression whatever the header element contained.
                result.Header.RecordId = RecordId.CprCompression;
                result.Header.RecordVersion = Byte.Parse(XmlBase.GetAttr(xml, "TdrRecVer", "5"));
                // Each value is parsed with the Parse method of its property's type, so
                // non-numeric text throws FormatException and out-of-range text throws
                // OverflowException, ending the read at that field.
                result.Timestamp = UInt64.Parse(XmlBase.GetValue(xml, XNameTimeStamp, "0"));
                result.CompressionRate = UInt16.Parse(XmlBase.GetValue(xml, XNameCompressionRate, "0"));
                result.CompressionDisplacement = UInt16.Parse(XmlBase.GetValue(xml, XNameCompressionDisplacement, "0"));
                result.ReleaseVelocity = Byte.Parse(XmlBase.GetValue(xml, XNameReleaseVelocity, "0"));
                result.HiRateFlag = Byte.Parse(XmlBase.GetValue(xml, XNameHiRateFlag, "0"));
                result.LoRateFlag = Byte.Parse(XmlBase.GetValue(xml, XNameLoRateFlag, "0"));
                result.HiDepthFlag = Byte.Parse(XmlBase.GetValue(xml, XNameHiDepthFlag, "0"));
                result.LoDepthFlag = Byte.Parse(XmlBase.GetValue(xml, XNameLoDepthFlag, "0"));
                // DetectionFlag is a UInt16 property but its text is parsed as a Byte and then
                // widened, so text above 255 throws OverflowException here.
                result.DetectionFlag = (UInt16)Byte.Parse(XmlBase.GetValue(xml, XNameDetectionFlag, "0"));
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }
            return result;
        }
    }
}
