/*
 * Converts an AEDContinuousAnalysis record to and from an XML element that holds an optional
 * record-version attribute, the standard header, a Segments list and the analysis result. Both
 * directions hand each part to StandardHeaderXmlMapper, AEDSegmentDataElementXmlMapper or
 * AEDAnalysisResultDataElementXmlMapper. Any exception is caught and recorded in mediaInfo, so the
 * caller always gets an object back, possibly only partly filled.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
    /// <summary>
    /// Custom mapper for Domain AEDContinuousAnalysis to xml.
    /// </summary>
    public class AEDContinuousAnalysisXmlMapper : XmlBase
    {
        #region V1 XML element names.
        public const string XNameAEDContinuousAnalysis_v1 = "AedContinAnalysis";
        public const string XNameSegments = "Segments";
        #endregion
        /// <summary>
        /// Only the v1 name is defined, so this always yields "AedContinAnalysis".
        /// </summary>
        public static string XNameAEDContinuousAnalysis
        {
            get { return XNameAEDContinuousAnalysis_v1; }
        }


        /// <summary>
        /// Map from the domain object to an xml file element.
        /// Do error handling inside this method.
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static XElement ToXml(AEDContinuousAnalysis dobj, IMediaInfo mediaInfo)
        {
            XElement xml = new XElement(XNameAEDContinuousAnalysis);
            // On an exception the partly built element is still returned; for example, if header
            // mapping throws, the element holds at most the TdrRecVer attribute and has no
            // segments or result.
            try
            {
                if (TdrProperties.OptionalXml)
                {
                    xml.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                }

                xml.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                XElement segs = new XElement(XNameSegments);
                foreach (AEDSegmentDataElement seg in dobj.Segments)
                {
                    segs.Add(AEDSegmentDataElementXmlMapper.ToXml(seg));
                }                
                xml.Add(segs);
                // Children go in header, Segments, result order, but FromXml finds each one by
                // name.
                xml.Add(AEDAnalysisResultDataElementXmlMapper.ToXml(dobj.AnalysisResult));
            }
            catch (Exception e)
            {
                mediaInfo.AddException(e);
            }
            return xml;
        }


        /// <summary>
        /// Map from an xml file element to a domain object.
        /// Do error handling inside this method.
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static AEDContinuousAnalysis FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            AEDContinuousAnalysis dobj = new AEDContinuousAnalysis();

            try
            {
                // The header has to be read first, because the next two lines overwrite fields on
                // the object it returns.
                dobj.Header = StandardHeaderXmlMapper.FromXml(
                    xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
                // The record id is fixed on read and is not taken from the XML.
                dobj.Header.RecordId = RecordId.AEDContinuousAnalysis;
                // Byte.Parse throws for text outside 0 to 255, such as "256"; the catch records
                // it, and the segments and result are then left unread.
                dobj.Header.RecordVersion = Byte.Parse(GetAttr(xml, "TdrRecVer", "1"));

                XElement segs = xml.Element(XNameSegments);
                // If the Segments element is absent, segs is null, so this call throws into the
                // catch below and neither segments nor result is read.
                var segments = segs.Elements(AEDSegmentDataElementXmlMapper.XNameSegment);
                for (int i = 0; i < segments.Count(); i++)
                {
                    AEDSegmentDataElement seg =
                        AEDSegmentDataElementXmlMapper.FromXml(segments.ElementAt(i), dobj,
                        mediaInfo);
                    // Only index 0 is stored, and every further segment is still parsed but only
                    // reported; for three segments, one is kept and two messages each give the
                    // count 3.
                    if (i < 1)
                    {
                        dobj.Segments[i] = seg;
                    }
                    else
                    {
                        mediaInfo.AddException(new ApplicationException(
                            String.Format(
                            "The number of AED segments ({0}) is greater than the 1 maximum allowed for AED Continuous Analysis",
                            segments.Count())));
                    }
                }

                XElement analysisResultNd = xml.Element(AEDAnalysisResultDataElementXmlMapper.XNameAnalysisResult);
                // A missing result is reported rather than thrown, so the segments already read
                // are kept.
                if (analysisResultNd != null)
                {
                    dobj.AnalysisResult =
                        AEDAnalysisResultDataElementXmlMapper.FromXml(analysisResultNd, dobj, mediaInfo);
                }
                else
                {
                    mediaInfo.AddException(new Exception("No Analysis Result was found"));
                }

            }
            catch (Exception e)
            {
                mediaInfo.AddException(e);
            }
            return dobj;
        }
    }
}
