/*
 * Wraps one AEDContinuousAnalysis domain record so it can be built from XML or binary, written
 * back to either form, and flattened into display attributes. Constructors set the domain object
 * directly or through the Xml and Binary setters, which pass the input to the XML or TDR mapper.
 * The getters call the same mappers on the current object each time, so no converted form is
 * cached. Tag/title lookups search this type's table first, then the segment and analysis-result
 * tables.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
	public class AEDContinuousAnalysisDto : DtoDataRecord 
	{
		/// <summary>
		/// Backing field for the lazily created tag/title table; it is static, so every instance
		/// shares one table.
		/// </summary>
		private static Dictionary<string, string> sTagTitleDictionary = null;
		public AEDContinuousAnalysis AEDContinuousAnalysis { get; set; }

		public override DomainDataRecord DataRecord { get { return AEDContinuousAnalysis; } }

		protected static Dictionary<string, string> TagTitleDictionary
		{
			get
			{
				if (sTagTitleDictionary == null)
				{
					sTagTitleDictionary = new Dictionary<string, string>();
				}
				return sTagTitleDictionary;
			}
		}

		public AEDContinuousAnalysisDto() { }

		public AEDContinuousAnalysisDto(AEDContinuousAnalysis aedContinuousAnalysis) : this() { AEDContinuousAnalysis = aedContinuousAnalysis; }

		public AEDContinuousAnalysisDto(XElement xe) : this() { Xml = xe; }

		public AEDContinuousAnalysisDto(byte[] buf) : this() { Binary = buf; }

		/// <summary>
		/// Unlike the single-argument byte constructor, this one decodes from the given offset
		/// rather than from 0.
		/// </summary>
		public AEDContinuousAnalysisDto(byte[] buf, int offset) : this() { AEDContinuousAnalysis = AEDContinuousAnalysisTdrMapper.FromBinary(buf, offset); }

		/// <summary>
		/// Decoding here uses the already parsed standard header and the media record, and keeps
		/// the record's position in its file.
		/// </summary>
		public AEDContinuousAnalysisDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord) : this()
		{
			FileOffset = fileOffset;
			AEDContinuousAnalysis = AEDContinuousAnalysisTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
		}

		/// <summary>
		/// Lookup falls through three tables in order: this type's own, then the segment table,
		/// then the analysis-result table. A null from one table means not found and moves on to
		/// the next, and null is returned if no table matches.
		/// </summary>
		public override string GetTitleForTag(string tag)
		{
			string title = GetTitleForTag(TagTitleDictionary, tag);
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


		/// <summary>
		/// Reverse lookup, using the same three-table order as GetTitleForTag.
		/// </summary>
		public override string GetTagForTitle(string title)
		{
			string tag = GetTagForTitle(TagTitleDictionary, title);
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

		public override byte[] OriginalBinary
		{
			get
			{
				return AEDContinuousAnalysis.OriginalBinary;
			}
			set
			{
				AEDContinuousAnalysis.OriginalBinary = value;
			}
		}

		public override XElement Xml
		{
			get
			{
				return AEDContinuousAnalysisXmlMapper.ToXml(AEDContinuousAnalysis, this.MediaRecord);
			}
			set
			{
				AEDContinuousAnalysis = AEDContinuousAnalysisXmlMapper.FromXml(value, this.MediaRecord);
			}
		}

		public override byte[] Binary
		{
			get
			{
				return AEDContinuousAnalysisTdrMapper.ToBinary(AEDContinuousAnalysis);
			}
			set
			{
				AEDContinuousAnalysis = AEDContinuousAnalysisTdrMapper.FromBinary(value, 0);
			}
		}

		public override List<BinaryDescriptor> Tdr
		{
			get
			{
				return AEDContinuousAnalysisTdrMapper.GetBinaryDescriptor(AEDContinuousAnalysis);
			}
		}

		public override int TotalByteCount
		{
			get
			{
				return AEDContinuousAnalysisTdrMapper.TotalByteCount(AEDContinuousAnalysis);
			}
		}

		/// <summary>
		/// Segment attributes come first, in Segments order, followed by the analysis-result
		/// attributes; a segment whose child DTO yields no attributes adds nothing.
		/// </summary>
		public override List<DisplayAttribute> DisplayAttributes
		{
			get
			{
				List<DisplayAttribute> displayAttributes = new List<DisplayAttribute>();

				foreach (AEDSegmentDataElement seg in AEDContinuousAnalysis.Segments)
				{
					displayAttributes.AddRange(new AEDSegmentDataElementDto(seg).DisplayAttributes);
				}
				displayAttributes.AddRange(new AEDAnalysisResultDataElementDto(AEDContinuousAnalysis.AnalysisResult).DisplayAttributes);

				return displayAttributes;
			}
		}

	}
}
