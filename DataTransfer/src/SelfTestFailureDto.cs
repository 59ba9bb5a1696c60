/*
 * Wraps one SelfTestFailure domain record for conversion to and from XML and binary, for display,
 * and for CSV export. As with the other record DTOs, constructors fill the domain object directly
 * or through the Xml and Binary setters, which call the XML and TDR mappers. The getters call the
 * same mappers on the current object each time. Tag/title lookups try this type's table and then
 * the self-test element table. The CSV header and rows describe one line per self-test element,
 * and each row repeats the record's standard-header fields before the element's own values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
	public class SelfTestFailureDto : DtoDataRecord
	{
		/// <summary>
		/// Shared by all instances and filled with its single entry on first access.
		/// </summary>
		private static Dictionary<string, string> sTagTitleDictionary = null;
		public SelfTestFailure SelfTestFailure { get; set; }
		public override DomainDataRecord DataRecord { get { return SelfTestFailure; } }

		protected static Dictionary<string, string> TagTitleDictionary
		{
			get
			{
				if (sTagTitleDictionary == null)
				{
					sTagTitleDictionary = new Dictionary<string, string>();
					// This goes through the property while still inside its getter. Because the
					// field was assigned on the line before, the nested get returns the new table
					// instead of recursing again, so the entry is added only once.
					TagTitleDictionary.Add("DevCnt", "Device Count");
				}
				return sTagTitleDictionary;
			}
		}

		public SelfTestFailureDto() { }

		public SelfTestFailureDto(SelfTestFailure selfTestFailure) : this() { SelfTestFailure = selfTestFailure; }

		public SelfTestFailureDto(XElement xe) : this() { Xml = xe; }

		public SelfTestFailureDto(byte[] buf) : this() { Binary = buf; }

		public SelfTestFailureDto(byte[] buf, int offset) : this() { SelfTestFailure = SelfTestFailureTdrMapper.FromBinary(buf, offset); }

		public SelfTestFailureDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord) : this()
		{
			FileOffset = fileOffset;
			SelfTestFailure = SelfTestFailureTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
		}

		/// <summary>
		/// A null from this type's table falls back to the self-test element table.
		/// </summary>
		public override string GetTitleForTag(string tag)
		{
			string title = GetTitleForTag(TagTitleDictionary, tag);
			if (title == null)
			{
				title = GetTitleForTag(SelfTestDataElementDto.TagTitleDictionary, tag);
			}
			return title;
		}

		public override string GetTagForTitle(string title)
		{
			string tag = GetTagForTitle(TagTitleDictionary, title);
			if (tag == null)
			{
				tag = GetTagForTitle(SelfTestDataElementDto.TagTitleDictionary, title);
			}
			return tag;
		}
		public override bool IsPartOfCase
		{
			get { return base.IsPartOfCase && this.MediaRecord.Partition.PartitionName != "MaintenanceLog"; /* Ignore self-test failure in maintenance log*/ }
		}
		public override byte[] OriginalBinary
		{
			get
			{
				return SelfTestFailure.OriginalBinary;
			}
			set
			{
				SelfTestFailure.OriginalBinary = value;
			}
		}

		public override XElement Xml
		{
			get
			{
				return SelfTestFailureXmlMapper.ToXml(SelfTestFailure, this.MediaRecord);
			}
			set
			{
				SelfTestFailure = SelfTestFailureXmlMapper.FromXml(value, this.MediaRecord);
			}
		}

		public override byte[] Binary
		{
			get
			{
				return SelfTestFailureTdrMapper.ToBinary(SelfTestFailure);
			}
			set
			{
				SelfTestFailure = SelfTestFailureTdrMapper.FromBinary(value, 0);
			}
		}

		public override List<BinaryDescriptor> Tdr
		{
			get
			{
				return SelfTestFailureTdrMapper.GetBinaryDescriptor(SelfTestFailure);
			}
		}

		public override int TotalByteCount
		{
			get
			{
				return SelfTestFailureTdrMapper.TotalByteCount(SelfTestFailure);
			}
		}

		/// <summary>
		/// The device count line comes first at position 1, followed by each element's attributes
		/// in SelfTestList order.
		/// </summary>
		public override List<DisplayAttribute> DisplayAttributes
		{
			get
			{
				List<DisplayAttribute> displayAttributes = new List<DisplayAttribute>();
				displayAttributes.Add(new DisplayAttribute("Self Test Failure", 1, "Device Count", SelfTestFailure.DeviceCount.ToString()));
				foreach (SelfTestDataElement ste in SelfTestFailure.SelfTestList)
				{
					displayAttributes.AddRange(new SelfTestDataElementDto(ste).DisplayAttributes);
				}
				return displayAttributes;
			}
		}

		/// <summary>
		/// Seventeen column names: the second-placeholder format on the TestType line produces
		/// "TestTypeDescription", and the last four become "TestData 1" to "TestData 4". The header
		/// is the same for every record, whatever its data.
		/// </summary>
		public override string CsvHeader
		{
			get
			{
				StringBuilder csvHeader = new StringBuilder();
				csvHeader.Append(String.Format("{0},", "RecordId"));
				csvHeader.Append(String.Format("{0},", "TdrRecVer"));
				csvHeader.Append(String.Format("{0},", "DevDateTime"));
				csvHeader.Append(String.Format("{0},", "ElapsedTime"));
				csvHeader.Append(String.Format("{0},", "MsecTime"));
				csvHeader.Append(String.Format("{0},", "TestType"));
				csvHeader.Append(String.Format("{0}Description,", "TestType"));
				csvHeader.Append(String.Format("{0},", "TestStat"));
				csvHeader.Append(String.Format("{0},", "DevStatCode"));
				csvHeader.Append(String.Format("{0},", "XidCode"));
				csvHeader.Append(String.Format("{0},", "TestSet"));
				csvHeader.Append(String.Format("{0},", "TestsPassed"));
				csvHeader.Append(String.Format("{0},", "TestsFailed"));
				csvHeader.Append(String.Format("{0} 1,", "TestData"));
				csvHeader.Append(String.Format("{0} 2,", "TestData"));
				csvHeader.Append(String.Format("{0} 3,", "TestData"));
				csvHeader.Append(String.Format("{0} 4", "TestData"));
				csvHeader.Append(Environment.NewLine);

				return csvHeader.ToString();
			}
		}

		/// <summary>
		/// Produces one line per self-test element, or an empty string when the list is empty. For
		/// example, a record with three elements gives three lines, each starting with the same
		/// RecordId, version and times.
		/// </summary>
		public override string Csv
		{
			get
			{
				StringBuilder csv = new StringBuilder();

				for (int i = 0; i < SelfTestFailure.SelfTestList.Count(); i++)
				{
					csv.Append(String.Format("{0},", SelfTestFailure.Header.RecordId));
					csv.Append(String.Format("{0},", SelfTestFailure.Header.RecordVersion));
					csv.Append(String.Format("{0},", SelfTestFailure.Header.LocalDateTime));
					csv.Append(String.Format("{0},", SelfTestFailure.Header.ElapsedTime));
					csv.Append(String.Format("{0},", SelfTestFailure.Header.MillisecondMarker));
					csv.Append(String.Format("{0},", SelfTestFailure.SelfTestList.ElementAt(i).TestId));
					// The test name is wrapped in double quotes so that a comma inside it stays
					// within one CSV field.
					csv.Append(String.Format("\"{0}\",", SelfTestDataElement.GetTestName(SelfTestFailure.SelfTestList.ElementAt(i))));
					csv.Append(String.Format("{0},", SelfTestFailure.SelfTestList.ElementAt(i).TestStatus));
					csv.Append(String.Format("{0},", SelfTestFailure.SelfTestList.ElementAt(i).DeviceStatusCode));
					csv.Append(String.Format("{0},", SelfTestFailure.SelfTestList.ElementAt(i).XidCode));
					csv.Append(String.Format("{0},", SelfTestFailure.SelfTestList.ElementAt(i).TestSet));
					csv.Append(String.Format("{0},", SelfTestFailure.SelfTestList.ElementAt(i).TestsPassed));
					csv.Append(String.Format("{0},", SelfTestFailure.SelfTestList.ElementAt(i).TestsFailed));
					csv.Append(String.Format("{0},", SelfTestFailure.SelfTestList.ElementAt(i).TestData1));
					csv.Append(String.Format("{0},", SelfTestFailure.SelfTestList.ElementAt(i).TestData2));
					csv.Append(String.Format("{0},", SelfTestFailure.SelfTestList.ElementAt(i).TestData3));
					csv.Append(String.Format("{0},", SelfTestFailure.SelfTestList.ElementAt(i).TestData4));
					csv.Append(Environment.NewLine);
				}

				return csv.ToString();
			}
		}
		
	}
	
}
