/*
 * Represents a record whose type is not recognised, keeping its raw bytes and standard header so
 * it can still be listed, exported and sized. Every constructor runs the default one, which
 * attaches a media record carrying an "Unknown record type" exception. The MediaRecord override
 * then carries those exceptions over to any media record assigned later. Binary and OriginalBinary
 * are the same bytes, and the XML and TDR views show only the standard header.
 */
using System;
using System.Collections.Generic;
using Domain;
using XmlDomain;
using System.Xml.Linq;
using TdrDomain;

namespace DataTransfer
{
	public class UnknownRecordDto : DtoDataRecord
	{
		private static Dictionary<string, string> sTagTitleDictionary = null;
		public UnknownRecord UnknownRecord { get; set; }

		public override DomainDataRecord DataRecord { get { return UnknownRecord; } }
		protected static Dictionary<string, string> TagTitleDictionary
		{
			get
			{
				if (sTagTitleDictionary == null)
				{
					// Built on first access as a copy of the LeadDataDto table, so later changes
					// to this copy do not reach that table.
					sTagTitleDictionary = new Dictionary<string, string>(LeadDataDto.TagTitleDictionary);
				}
				return sTagTitleDictionary;
			}
		}
		public override MediaRecordDto MediaRecord
		{
			get
			{
				return base.MediaRecord;
			}
			set
			{
				// A null assignment is ignored and the current media record is kept.
				if (value != null)
				{
					// Exceptions already recorded, such as the one added by the default
					// constructor, are copied to the incoming media record before it replaces the
					// current one.
					if (MediaRecord != null) { value.AddExceptions(MediaRecord.Exceptions); }
					base.MediaRecord = value;
				}
			}
		}
		public UnknownRecordDto() 
		{
			UnknownRecord = new UnknownRecord();
			MediaRecord = new MediaRecordDto(new MediaRecord());
			MediaRecord.AddException(new ApplicationException("Unknown record type"));
		}

		public UnknownRecordDto(long fileOffset) : this()
		{
			FileOffset = fileOffset;
		}

		public UnknownRecordDto(Domain.UnknownRecord unknownRecord) : this() { UnknownRecord = unknownRecord; }

		public UnknownRecordDto(XElement xe) : this() { Xml = xe; }

		public UnknownRecordDto(byte[] buf) : this() { Binary = buf; }

		public UnknownRecordDto(byte[] buf, int offset) : this(buf) { }

		/// <summary>
		/// The whole buffer is stored as the raw bytes first; the header the caller already decoded
		/// then replaces the record's header.
		/// </summary>
		public UnknownRecordDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset) : this(buf)
		{
			FileOffset = fileOffset;
			UnknownRecord.Header = header.StandardHeader;
		}

		public override string GetTitleForTag(string tag)
		{
			return GetTitleForTag(TagTitleDictionary, tag);
		}


		public override string GetTagForTitle(string title)
		{
			return GetTagForTitle(TagTitleDictionary, title);
		}

		public override string DisplayName
		{
			get
			{
				return "Unknown Record ID " + UnknownRecord.Header.RecordId.ToString();
			}
		}

		public override byte[] OriginalBinary
		{
			get
			{
				return UnknownRecord.OriginalBinary;
			}
			set
			{
				UnknownRecord.OriginalBinary = value;
			}
		}

		public override XElement Xml
		{
			get
			{
				XElement unknownRecord = new XElement("UnknownRecord");
				unknownRecord.Add(StandardHeaderXmlMapper.ToXml(UnknownRecord.Header, null, MediaRecord));
				return unknownRecord;
			}
			set
			{
				UnknownRecord = new UnknownRecord();
			}
		}

		public override XElement XmlDisplay
		{
			get
			{
				return new XElement("UnknownRecord");
			}
		}

		public override byte[] Binary
		{
			get
			{
				return this.OriginalBinary;
			}
			set { this.OriginalBinary = value; }
		}

		public override byte[] BinaryDisplay
		{
			get
			{
				return this.OriginalBinary;
			}
		}
		

		public override List<BinaryDescriptor> Tdr
		{
			get
			{
				return StandardHeaderTdrMapper.GetBinaryDescriptor(UnknownRecord.Header);
			}
		}

		/// <summary>
		/// The size is the length of the stored raw bytes.
		/// </summary>
		public override int TotalByteCount
		{
			get
			{
				return OriginalBinary.Length;
			}
		}

		public override List<DisplayAttribute> DisplayAttributes
		{
			get 
			{
				List<DisplayAttribute> displayAttributes = new List<DisplayAttribute>();
				return displayAttributes;
			}
		}
	}
}
