/*
 * Wraps an AEDSingleAnalysis domain record so it can be built from, and written back to, XML and
 * its binary TDR layout, and can be shown as display rows. Each conversion property passes the
 * wrapped record to AEDSingleAnalysisXmlMapper or AEDSingleAnalysisTdrMapper. A record must
 * therefore be assigned, by a constructor or a setter, before any getter runs. Tag and title
 * lookups check this class's own dictionary first, then the segment element dictionary, then the
 * analysis-result element dictionary.
 */
using DataTransfer;
using Domain;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;

namespace DataTransfer
{
    public class AEDSingleAnalysisDto : DtoDataRecord
    {
        public AEDSingleAnalysis AEDSingleAnalysis
        {
            get;
            set;
        }

        public override DomainDataRecord DataRecord
        {
            get { return AEDSingleAnalysis; }
        }

        /// <summary>
        /// Created on the first read of TagTitleDictionary and shared by every instance. No entries
        /// are added in this class, so AED lookups fall through to the element dictionaries.
        /// </summary>
        private static Dictionary<String, String> sTagTitleDictionary = null;
        /// <summary>
        /// The 'new' modifier hides the base class's static dictionary rather than overriding it.
        /// Code that reads the base member directly gets the base dictionary, not this one.
        /// </summary>
        protected new static Dictionary<String, String> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<String, String>();
                }
                return sTagTitleDictionary;
            }
        }

        public AEDSingleAnalysisDto()
        {
        }

        public AEDSingleAnalysisDto(AEDSingleAnalysis aedSingleAnalysis)
            : this()
        {
            AEDSingleAnalysis = aedSingleAnalysis;
        }

        /// <summary>
        /// The Xml setter reads MediaRecord, which this constructor never sets, so FromXml receives
        /// whatever the base already holds.
        /// </summary>
        public AEDSingleAnalysisDto(XElement xe)
            : this()
        {
            Xml = xe;
        }

        /// <summary>
        /// The Binary setter decodes from offset 0, so this constructor gives the same result as
        /// the (buf, 0) overload.
        /// </summary>
        public AEDSingleAnalysisDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }

        public AEDSingleAnalysisDto(byte[] buf, int offset)
            : this()
        {
            AEDSingleAnalysis = TdrDomain.AEDSingleAnalysisTdrMapper.FromBinary(buf, offset);
        }

        /// <summary>
        /// FileOffset is only stored on the DTO. Decoding uses the already parsed standard header
        /// and the media record.
        /// </summary>
        public AEDSingleAnalysisDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            AEDSingleAnalysis = TdrDomain.AEDSingleAnalysisTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }

        public override String GetTitleForTag(String tag)
        {
            // The first non-null title wins: this class, then segments, then the analysis result.
            // The result is null when no dictionary has the tag. A tag present in several
            // dictionaries resolves to the earliest one.
            String title = GetTitleForTag(TagTitleDictionary, tag);
            if (title == null)
            {
                title = GetTitleForTag(AEDSegmentDataElementDto.TagTitleDictionary, tag);
                if (title == null)
                {
                    title = GetTitleForTag(AEDAnalysisResultDataElementDto.TagTitleDictionary, tag);
                }
            }
            return title;
        }

        public override String GetTagForTitle(String title)
        {
            // This is the reverse lookup, and it uses the same precedence order as GetTitleForTag.
            String tag = GetTagForTitle(TagTitleDictionary, title);
            if (tag == null)
            {
                tag = GetTagForTitle(AEDSegmentDataElementDto.TagTitleDictionary, title);
                if (tag == null)
                {
                    tag = GetTagForTitle(AEDAnalysisResultDataElementDto.TagTitleDictionary, title);
                }
            }
            return tag;
        }

        #region DisplayAttributes

        #region TdrMapper

        /// <summary>
        /// Reads and writes go straight to the domain record, so AEDSingleAnalysis must be set
        /// first.
        /// </summary>
        public override byte[] OriginalBinary
        {
            get { return AEDSingleAnalysis.OriginalBinary; }
            set { AEDSingleAnalysis.OriginalBinary = value; }
        }

        public override XElement Xml
        {
            // The XML is rebuilt by the mapper on every read, and nothing is cached.
            get { return XmlDomain.AEDSingleAnalysisXmlMapper.ToXml(AEDSingleAnalysis, MediaRecord); }
            set { AEDSingleAnalysis = XmlDomain.AEDSingleAnalysisXmlMapper.FromXml(value, MediaRecord); }
        }

        public override byte[] Binary
        {
            // This encodes afresh on each call. Unlike ContinuousWaveformDto, it doesn't collect
            // mapper exceptions into DataExceptions.
            get { return TdrDomain.AEDSingleAnalysisTdrMapper.ToBinary(this.AEDSingleAnalysis); }
            set { AEDSingleAnalysis = TdrDomain.AEDSingleAnalysisTdrMapper.FromBinary(value, 0); }
        }

        public override List<BinaryDescriptor> Tdr
        {
            get { return TdrDomain.AEDSingleAnalysisTdrMapper.GetBinaryDescriptor(this.AEDSingleAnalysis); }
        }

        public override int TotalByteCount
        {
            get { return TdrDomain.AEDSingleAnalysisTdrMapper.TotalByteCount(this.AEDSingleAnalysis);  }
        }
        #endregion

        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                List<DisplayAttribute> daList = new List<DisplayAttribute>();

                // Rows come in this order: every segment in list order, then the one analysis
                // result. Each element DTO supplies its own line numbers.
                foreach(AEDSegmentDataElement segment in AEDSingleAnalysis.Segments)
                {
                    daList.AddRange(new AEDSegmentDataElementDto(segment).DisplayAttributes);
                }

                daList.AddRange(new AEDAnalysisResultDataElementDto(AEDSingleAnalysis.AnalysisResult).DisplayAttributes);

                return daList;
            }
        }
        #endregion DisplayAttributes
    }
}
