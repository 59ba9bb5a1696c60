using System;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
    /// <summary>
    /// This class is used to convert a CprAccelerationWave object into an XML string, and conversely, to convert a CprAccelerationWave XML
    /// string into a CprAccelerationWave object.
    /// </summary>
    public class CprAccelerationWaveXmlMapper : XmlBase
    {
        #region XML Element names

        public const string XNameCprAccelerationWave = "CprAccelWaveRec";
        public const string XNameTimestamp = "TimeStamp";
        public const string XNameWaveformData = "WaveData";
        #endregion

        // Methods
        /// <summary>
        /// Convert this Domain object to XML &lt;CprAccelerationWave&gt; element
        /// </summary>
        public static XElement ToXml(CprAccelerationWave dobj, IMediaInfo mediaInfo)
        {
            var result = new XElement(XNameCprAccelerationWave);
            try
            {
                if (TdrProperties.OptionalXml)
                {
                    result.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                }
                result.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                result.Add(new XElement(XNameTimestamp, dobj.Timestamp));
                UInt32 n = dobj.SampleCount;
                // The run time is scaled before dividing by the sample rate, so partial units are
                // kept.
                UInt32 runTime = (UInt32)((UInt64)n * 1000000 * 100 / dobj.WaveSampleRate(0));
                // Wave type 30 marks CPR acceleration, which FromXml checks on read. The cast to
                // UInt16 wraps sample counts above 65535.
                result.Add(WaveRecXmlMapper.ToXml(dobj.WaveformData, 30, runTime, (UInt16) dobj.SampleCount));
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }
            return result;
        }
        /// <summary>
        /// Create from XML &lt;CprAccelerationWave&gt; element
        /// </summary>
        public static CprAccelerationWave FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            var result = new CprAccelerationWave();
            try
            {
                result.Header = StandardHeaderXmlMapper.FromXml(
                    xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
                // The record id is not stored in XML, so the read always assigns 32 to this record
                // type.
                result.Header.RecordId = RecordId.CprAccelerationWave;
                result.Header.RecordVersion = Byte.Parse(XmlBase.GetAttr(xml, "TdrRecVer", "5"));
                result.Timestamp = XmlBase.GetUlongValue(xml, XNameTimestamp, 0, mediaInfo);
                var wave = xml.Element("WaveRec");
                // Without a WaveRec child, WaveformData and SampleCount keep their defaults and no
                // error is recorded.
                if (wave != null)
                {
                    UInt32 duration;
                    int type;
                    UInt16 sampleCount;
                    result.WaveformData = WaveRecXmlMapper.FromXmlToUshortArray(wave, result, out type, out duration, out sampleCount);
                    result.SampleCount = sampleCount;
                    // The type is checked only after the data has been assigned. A wrong type
                    // therefore leaves the data in place and also records an exception.
                    if (type != 30)
                    {
                        throw new ApplicationException(String.Format("Expected wave type {0} (CPR Acceleration); found wave type {1}",
                            (UInt16)30, type));
                    }
                }
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }
            return result;
        }
    }
}
