/*
 * Wraps one AEDSegmentDataElement, a child element of a containing record. Its XML, binary form,
 * TDR descriptors and byte count come from passing the element to the XML and TDR mappers on each
 * access. Unlike the record DTOs it is read-only in those forms: XML and binary have getters but
 * no setters. The binary constructor needs the container and media record so the mapper can decode
 * the element in context. Its public static tag/title table is read by the AED continuous analysis
 * DTO as a lookup fallback, and the display list turns each field into a labelled string under a
 * section named after the segment number.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
	public class AEDSegmentDataElementDto : DtoBase
	{
		/// <summary>
		/// Shared, lazily created table; nothing in this class adds entries, so lookups against it
		/// find nothing from here.
		/// </summary>
		private static Dictionary<string, string> sTagTitleDictionary = null;
		public AEDSegmentDataElement AEDSegmentDataElement { get; set; }

		public static Dictionary<string, string> TagTitleDictionary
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

		public AEDSegmentDataElementDto() { }

		public AEDSegmentDataElementDto(AEDSegmentDataElement aedSegmentDataElement) : this() { AEDSegmentDataElement = aedSegmentDataElement; }

		public AEDSegmentDataElementDto(byte[] buf, int offset, Domain.DomainDataRecord container, MediaRecord mediaRecord) : this() 
		{
			AEDSegmentDataElement = AEDSegmentDataElementTdrMapper.FromBinary(buf, offset, container, mediaRecord);
		}

		public byte[] OriginalBinary
		{
			get
			{
				return AEDSegmentDataElement.OriginalBinary;
			}
			set
			{
				AEDSegmentDataElement.OriginalBinary = value;
			}
		}

		public XElement Xml
		{
			get
			{
				return AEDSegmentDataElementXmlMapper.ToXml(AEDSegmentDataElement);
			}
		}

		public byte[] Binary
		{
			get
			{
				return AEDSegmentDataElementTdrMapper.ToBinary(AEDSegmentDataElement);
			}
		}

		public List<BinaryDescriptor> Tdr
		{
			get
			{
				return AEDSegmentDataElementTdrMapper.GetBinaryDescriptor(AEDSegmentDataElement);
			}
		}

		/// <summary>
		/// The count is taken from the containing record reached through the segment, not from the
		/// segment alone.
		/// </summary>
		public int TotalByteCount
		{
			get
			{
				return AEDSegmentDataElementTdrMapper.ByteCount(AEDSegmentDataElement.Container);
			}
		}

		public List<DisplayAttribute> DisplayAttributes
		{
			get
			{
				List<DisplayAttribute> displayAttributes = new List<DisplayAttribute>();

				// A Mode of 0 yields an empty list, so such a segment adds no attributes to its
				// parent's display.
				if (AEDSegmentDataElement.Mode != 0)
				{
					// For example, SegNum 3 gives the section "AED Segment 3", which every
					// attribute of this segment shares.
					string section = "AED Segment " + AEDSegmentDataElement.SegNum.ToString();
					// Position numbers do not follow the order in which attributes are added:
					// Start Time is 2 and Segment Number 3, and the ADC fields take the even
					// numbers 14 to 22 between the odd ones. Anything that orders by Position
					// therefore shows a different sequence than this list.
					displayAttributes.Add(new DisplayAttribute(section,  1, "Report ID", AEDSegmentDataElement.ReportId.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  3, "Segment Number", AEDSegmentDataElement.SegNum.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  2, "Start Time", AEDSegmentDataElement.StartTime.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  4, "End Time", AEDSegmentDataElement.EndTime.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  5, "Mode", AEDSegmentDataElement.Mode.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  7, "NA", AEDSegmentDataElement.Na.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  6, "Shock Result", AEDSegmentDataElement.ShockResult.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  8, "Shock Case", AEDSegmentDataElement.ShockCase.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  9, "QRSR", AEDSegmentDataElement.Qrsr.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  11, "QRSV", AEDSegmentDataElement.Qrsv.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  10, "PMAX", AEDSegmentDataElement.Pmax.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  12, "PAVG", AEDSegmentDataElement.Pavg.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  13, "% Width", AEDSegmentDataElement.PercentWidth.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  15, "NSR", AEDSegmentDataElement.Nsr.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  17, "AVAR", AEDSegmentDataElement.Avar.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  19, "AVE Width", AEDSegmentDataElement.AveWidth.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  21, "NPKS", AEDSegmentDataElement.Npks.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  23, "CPR Flags", AEDSegmentDataElement.CprFlags.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  14, "ADC AMSA", AEDSegmentDataElement.AdcAmsa.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  16, "ADC EFV", AEDSegmentDataElement.AdcEfv.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  18, "ADC Flatness", AEDSegmentDataElement.AdcFlatness.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  20, "ADC Noise Count", AEDSegmentDataElement.AdcNoiseCnt.ToString()));
					displayAttributes.Add(new DisplayAttribute(section,  22, "ADC Decision", AEDSegmentDataElement.AdcDecision.ToString()));
				}

				return displayAttributes;
			}
		}

	}
}
