/*
 * Converts an AED single analysis record between its domain object and an XML element, in both
 * directions. ToXml writes an optional record-version attribute, then the standard header, then a
 * Segments element with one child per segment, then the analysis result. FromXml reads that same
 * layout back. It keeps at most the first three segments and fills any slot that is still null
 * with an empty segment. Both methods pass any exception to mediaInfo.AddException and return the
 * object built so far, so a bad record yields a partial result rather than a throw.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace XmlDomain
{
    public class AEDSingleAnalysisXmlMapper : XmlBase
    {
        /// <summary>
        /// Root element name. It has a single form and does not depend on
        /// TdrProperties.XmlFileVersion.
        /// </summary>
        public static string XNameAEDSingleAnalysis
        {
            get { return XNameAEDSingleAnalysis_v1; }
        }

        public const string XNameAEDSingleAnalysis_v1 = "AedSingleAnalysis";
        public const string XNameSegments = "Segments";

        /// <summary>
        /// Maps from a Domain Layer AEDAnalysis object to an XElement
        /// </summary>
        /// <param name="dobj">Domain Layer AED Single Analysis instance.</param>
        /// <param name="mediaInfo">Media information.</param>
        /// <returns>An XElement instance for this object.</returns>
        public static XElement ToXml(Domain.AEDSingleAnalysis dobj, Domain.IMediaInfo mediaInfo)
        {
            XElement xmlObj = new XElement(XNameAEDSingleAnalysis);

            // If any step throws, the caller still gets the element with every child added before
            // the failure.
            try
            {
                //Optional Xml stuff.
                if (Domain.TdrProperties.OptionalXml)
                {
                    // TdrRecVer is written only when OptionalXml is set; FromXml falls back to 1
                    // when the attribute is absent.
                    xmlObj.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                }

                //Standard header
                xmlObj.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));

                XElement segments = new XElement(XNameSegments);
                // Every entry of Segments is written in array order, so a record read by FromXml,
                // which fills null slots, writes back the full slot count.
                foreach (var segment in dobj.Segments)
                {
                    segments.Add(AEDSegmentDataElementXmlMapper.ToXml(segment));
                }

                xmlObj.Add(segments);

                xmlObj.Add(AEDAnalysisResultDataElementXmlMapper.ToXml(dobj.AnalysisResult));
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }

            return xmlObj;
        }

        /// <summary>
        /// Maps an XElement object to a boundary model AED Single Analysis record.
        /// </summary>
        /// <param name="xml">xml element of AED Single Analysis type.</param>
        /// <param name="mediaInfo">Media info.</param>
        /// <returns></returns>
        public static Domain.AEDSingleAnalysis FromXml(XElement xml, Domain.IMediaInfo mediaInfo)
        {
            Domain.AEDSingleAnalysis dobj = new Domain.AEDSingleAnalysis();

            try
            {
                //Load the standard header.
                dobj.Header = StandardHeaderXmlMapper.FromXml(
                    xml.Element(StandardHeaderXmlMapper.XNameStandardHeader),
                    mediaInfo);

                // The record id comes from the record type and is not read from the XML.
                dobj.Header.RecordId = Domain.RecordId.AEDSingleAnalysis;
                // A missing TdrRecVer gives "1". Non-numeric text or a value above 255 makes
                // byte.Parse throw, and the outer catch then leaves the segments and result
                // unread.
                dobj.Header.RecordVersion = byte.Parse(GetAttr(xml, "TdrRecVer", 1.ToString()));

                //AED Segments
                var segments = xml.Element(XNameSegments);
                // Without a Segments element no segment is parsed, and the loop below gives every
                // slot an empty segment.
                if (segments != null)
                {
                    var segmentXmls = segments.Elements(AEDSegmentDataElementXmlMapper.XNameSegment);
                    for (int i = 0; i < segmentXmls.Count(); i++)
                    {
                        var segmentData = AEDSegmentDataElementXmlMapper.FromXml(segmentXmls.ElementAt(i), dobj,
                                                                                 mediaInfo);
                        // Segments past index 2 are still mapped but then dropped, with one
                        // exception reported per extra. For example, five segments fill slots 0 to
                        // 2 and report two exceptions, each quoting 5.
                        if (i < 3)
                        {
                            dobj.Segments[i] = segmentData;
                        }
                        else
                        {
                            mediaInfo.AddException(new ApplicationException(
                                string.Format(
                                    "The number of AED segments ({0}) is greater than the 3 maximum allowed for AED Single Analysis",
                                    segmentXmls.Count())));
                        }
                    }
                }

                // Slots not filled above, because there were fewer segments or none, get an empty
                // segment tied to this record, so no slot stays null.
                for (int j = 0; j < dobj.Segments.Length; j++)
                {
                    if (dobj.Segments[j] == null)
                    {
                        //Create an 'empty' segment
                        dobj.Segments[j] = new Domain.AEDSegmentDataElement(dobj);
                    }
                }

                // Analysis Result
                var analysisResult = xml.Element(AEDAnalysisResultDataElementXmlMapper.XNameAnalysisResult);
                // A missing AnalysisResult element is reported, and AnalysisResult keeps whatever
                // value the constructor gave it.
                if (analysisResult != null)
                {
                    dobj.AnalysisResult = AEDAnalysisResultDataElementXmlMapper.FromXml(analysisResult, dobj,
                                                                                         mediaInfo);
                }
                else
                {
                    mediaInfo.AddException(new Exception("No Analysis Result was found"));
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the header, segments or result are recorded rather than
                // rethrown, and the partly filled dobj is still returned.
                mediaInfo.AddException(ex);
            }

            return dobj;
        }
    }
}
