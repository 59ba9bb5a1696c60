/*
 * Wraps one Domain.AlarmLimits record and exposes it through the DtoDataRecord members as binary,
 * XML, a binary layout description, a byte count and grouped display rows. Binary conversions go
 * to AlarmLimitsTdrMapper and XML conversions to AlarmLimitsXmlMapper. The Binary and Xml setters
 * replace the wrapped record with whatever the mapper returns, so the AlarmLimits property is the
 * one piece of state that all the conversion getters read. Constructors fill that property from a
 * domain object, an XElement, a whole buffer, or a buffer slice with an optional header, media
 * record and file offset. Tag and title lookups use a static dictionary built on first use and
 * shared by all instances, and DisplayAttributes picks which rows to emit from the record header's
 * version.
 */
namespace DataTransfer
{
	/// <summary>
	/// OriginalBinary and DisplayAttributes dereference AlarmLimits directly, so they throw
	/// NullReferenceException while it is null. It is null after the parameterless constructor
	/// until something assigns it.
	/// </summary>
	public class AlarmLimitsDto : DtoDataRecord
	{
		/// <summary>
		/// The wrapped record that every serialised and displayed view is computed from; the Binary
		/// and Xml setters also assign it.
		/// </summary>
		public Domain.AlarmLimits AlarmLimits { get; set; }

		/// <summary>
		/// Backing field for TagTitleDictionary, shared by all instances; null means the table has
		/// not been built yet.
		/// </summary>
		private static System.Collections.Generic.Dictionary<string, string> sTagTitleDictionary = null;

		/// <summary>
		/// Hands the wrapped record to base-class code as the common domain type, and returns null
		/// until AlarmLimits is set.
		/// </summary>
		public override Domain.DomainDataRecord DataRecord
		{
			get { return AlarmLimits; }
		}

		/// <summary>
		/// Built once on first read as a copy of LeadDataDto.TagTitleDictionary plus the
		/// alarm-limit tags, so one lookup resolves both sets. Dictionary.Add throws
		/// ArgumentException on a duplicate key. None of the keys added below may already exist in
		/// the LeadDataDto table or appear twice here, or the first read throws.
		/// </summary>
		protected static System.Collections.Generic.Dictionary<string, string> TagTitleDictionary
		{
			get
			{
				if (sTagTitleDictionary == null)
				{
					// Copying into a new dictionary keeps the additions below out of LeadDataDto's
					// own table.
					sTagTitleDictionary = new System.Collections.Generic.Dictionary<string,string>(LeadDataDto.TagTitleDictionary);

					// Each measurement contributes four tags in a fixed pattern: an upper and a
					// lower limit, each with an Enabled and a Changed flag.
					sTagTitleDictionary.Add("HeartRateULimEnabled", "Heart Rate Upper Limit Enabled");
					sTagTitleDictionary.Add("HeartRateULimChanged", "Heart Rate Upper Limit Changed");

					sTagTitleDictionary.Add("HeartRateLLimEnabled", "Heart Rate Lower Limit Enabled");
					sTagTitleDictionary.Add("HeartRateLLimChanged", "Heart Rate Lower Limit Changed");

					// NIBP is split into Systolic, Diastolic and MAP, and each gets the full
					// four-tag set.
					sTagTitleDictionary.Add("NibpSysULimEnabled", "Nibp Systolic Upper Limit Enabled");
					sTagTitleDictionary.Add("NibpSysULimChanged", "Nibp Systolic Upper Limit Changed");

					sTagTitleDictionary.Add("NibpSysLLimEnabled", "Nibp Systolic Lower Limit Enabled");
					sTagTitleDictionary.Add("NibpSysLLimChanged", "Nibp Systolic Lower Limit Changed");

					sTagTitleDictionary.Add("NibpDiaULimEnabled", "Nibp Diastolic Upper Limit Enabled");
					sTagTitleDictionary.Add("NibpDiaULimChanged", "Nibp Diastolic Upper Limit Changed");

					sTagTitleDictionary.Add("NibpDiaLLimEnabled", "Nibp Diastolic Lower Limit Enabled");
					sTagTitleDictionary.Add("NibpDiaLLimChanged", "Nibp Diastolic Lower Limit Changed");

					sTagTitleDictionary.Add("NibpMapULimEnabled", "Nibp MAP Upper Limit Enabled");
					sTagTitleDictionary.Add("NibpMapULimChanged", "Nibp MAP Upper Limit Changed");

					sTagTitleDictionary.Add("NibpMapLLimEnabled", "Nibp MAP Lower Limit Enabled");
					sTagTitleDictionary.Add("NibpMapLLimChanged", "Nibp MAP Lower Limit Changed");

					// Resp, the two CO2 values and SpO2 each follow the same four-tag pattern.
					sTagTitleDictionary.Add("RespULimEnabled", "Resp Upper Limit Enabled");
					sTagTitleDictionary.Add("RespULimChanged", "Resp Upper Limit Changed");

					sTagTitleDictionary.Add("RespLLimEnabled", "Resp Lower Limit Enabled");
					sTagTitleDictionary.Add("RespLLimChanged", "Resp Lower Limit Changed");

					sTagTitleDictionary.Add("Etco2ULimEnabled", "Etco2 Upper Limit Enabled");
					sTagTitleDictionary.Add("Etco2ULimChanged", "Etco2 Upper Limit Changed");

					sTagTitleDictionary.Add("Etco2LLimEnabled", "Etco2 Lower Limit Enabled");
					sTagTitleDictionary.Add("Etco2LLimChanged", "Etco2 Lower Limit Changed");

					sTagTitleDictionary.Add("Fico2ULimEnabled", "Fico2 Upper Limit Enabled");
					sTagTitleDictionary.Add("Fico2ULimChanged", "Fico2 Upper Limit Changed");

					sTagTitleDictionary.Add("Fico2LLimEnabled", "Fico2 Lower Limit Enabled");
					sTagTitleDictionary.Add("Fico2LLimChanged", "Fico2 Lower Limit Changed");

					sTagTitleDictionary.Add("Spo2ULimEnabled", "Spo2 Upper Limit Enabled");
					sTagTitleDictionary.Add("Spo2ULimChanged", "Spo2 Upper Limit Changed");

					sTagTitleDictionary.Add("Spo2LLimEnabled", "Spo2 Lower Limit Enabled");
					sTagTitleDictionary.Add("Spo2LLimChanged", "Spo2 Lower Limit Changed");

					// The three IBP channels each repeat the Systolic, Diastolic and MAP sets,
					// twelve tags per channel.
					sTagTitleDictionary.Add("Ibp1SysULimEnabled", "Ibp 1 Systolic Upper Limit Enabled");
					sTagTitleDictionary.Add("Ibp1SysULimChanged", "Ibp 1 Systolic Upper Limit Changed");

					sTagTitleDictionary.Add("Ibp1SysLLimEnabled", "Ibp 1 Systolic Lower Limit Enabled");
					sTagTitleDictionary.Add("Ibp1SysLLimChanged", "Ibp 1 Systolic Lower Limit Changed");

					sTagTitleDictionary.Add("Ibp1DiaULimEnabled", "Ibp 1 Diastolic Upper Limit Enabled");
					sTagTitleDictionary.Add("Ibp1DiaULimChanged", "Ibp 1 Diastolic Upper Limit Changed");

					sTagTitleDictionary.Add("Ibp1DiaLLimEnabled", "Ibp 1 Diastolic Lower Limit Enabled");
					sTagTitleDictionary.Add("Ibp1DiaLLimChanged", "Ibp 1 Diastolic Lower Limit Changed");

					sTagTitleDictionary.Add("Ibp1MapULimEnabled", "Ibp 1 MAP Upper Limit Enabled");
					sTagTitleDictionary.Add("Ibp1MapULimChanged", "Ibp 1 MAP Upper Limit Changed");

					sTagTitleDictionary.Add("Ibp1MapLLimEnabled", "Ibp 1 MAP Lower Limit Enabled");
					sTagTitleDictionary.Add("Ibp1MapLLimChanged", "Ibp 1 MAP Lower Limit Changed");

					sTagTitleDictionary.Add("Ibp2SysULimEnabled", "Ibp 2 Systolic Upper Limit Enabled");
					sTagTitleDictionary.Add("Ibp2SysULimChanged", "Ibp 2 Systolic Upper Limit Changed");

					sTagTitleDictionary.Add("Ibp2SysLLimEnabled", "Ibp 2 Systolic Lower Limit Enabled");
					sTagTitleDictionary.Add("Ibp2SysLLimChanged", "Ibp 2 Systolic Lower Limit Changed");

					sTagTitleDictionary.Add("Ibp2DiaULimEnabled", "Ibp 2 Diastolic Upper Limit Enabled");
					sTagTitleDictionary.Add("Ibp2DiaULimChanged", "Ibp 2 Diastolic Upper Limit Changed");

					sTagTitleDictionary.Add("Ibp2DiaLLimEnabled", "Ibp 2 Diastolic Lower Limit Enabled");
					sTagTitleDictionary.Add("Ibp2DiaLLimChanged", "Ibp 2 Diastolic Lower Limit Changed");

					sTagTitleDictionary.Add("Ibp2MapULimEnabled", "Ibp 2 MAP Upper Limit Enabled");
					sTagTitleDictionary.Add("Ibp2MapULimChanged", "Ibp 2 MAP Upper Limit Changed");

					sTagTitleDictionary.Add("Ibp2MapLLimEnabled", "Ibp 2 MAP Lower Limit Enabled");
					sTagTitleDictionary.Add("Ibp2MapLLimChanged", "Ibp 2 MAP Lower Limit Changed");

					sTagTitleDictionary.Add("Ibp3SysULimEnabled", "Ibp 3 Systolic Upper Limit Enabled");
					sTagTitleDictionary.Add("Ibp3SysULimChanged", "Ibp 3 Systolic Upper Limit Changed");

					sTagTitleDictionary.Add("Ibp3SysLLimEnabled", "Ibp 3 Systolic Lower Limit Enabled");
					sTagTitleDictionary.Add("Ibp3SysLLimChanged", "Ibp 3 Systolic Lower Limit Changed");

					sTagTitleDictionary.Add("Ibp3DiaULimEnabled", "Ibp 3 Diastolic Upper Limit Enabled");
					sTagTitleDictionary.Add("Ibp3DiaULimChanged", "Ibp 3 Diastolic Upper Limit Changed");

					sTagTitleDictionary.Add("Ibp3DiaLLimEnabled", "Ibp 3 Diastolic Lower Limit Enabled");
					sTagTitleDictionary.Add("Ibp3DiaLLimChanged", "Ibp 3 Diastolic Lower Limit Changed");

					sTagTitleDictionary.Add("Ibp3MapULimEnabled", "Ibp 3 MAP Upper Limit Enabled");
					sTagTitleDictionary.Add("Ibp3MapULimChanged", "Ibp 3 MAP Upper Limit Changed");

					sTagTitleDictionary.Add("Ibp3MapLLimEnabled", "Ibp 3 MAP Lower Limit Enabled");
					sTagTitleDictionary.Add("Ibp3MapLLimChanged", "Ibp 3 MAP Lower Limit Changed");

					// Temp 1, Temp 2 and Temp Delta follow the same four-tag pattern.
					sTagTitleDictionary.Add("Temp1ULimEnabled", "Temp 1 Upper Limit Enabled");
					sTagTitleDictionary.Add("Temp1ULimChanged", "Temp 1 Upper Limit Changed");

					sTagTitleDictionary.Add("Temp1LLimEnabled", "Temp 1 Lower Limit Enabled");
					sTagTitleDictionary.Add("Temp1LLimChanged", "Temp 1 Lower Limit Changed");

					sTagTitleDictionary.Add("Temp2ULimEnabled", "Temp 2 Upper Limit Enabled");
					sTagTitleDictionary.Add("Temp2ULimChanged", "Temp 2 Upper Limit Changed");

					sTagTitleDictionary.Add("Temp2LLimEnabled", "Temp 2 Lower Limit Enabled");
					sTagTitleDictionary.Add("Temp2LLimChanged", "Temp 2 Lower Limit Changed");

					sTagTitleDictionary.Add("TempDeltaULimEnabled", "Temp Delta Upper Limit Enabled");
					sTagTitleDictionary.Add("TempDeltaULimChanged", "Temp Delta Upper Limit Changed");

					sTagTitleDictionary.Add("TempDeltaLLimEnabled", "Temp Delta Lower Limit Enabled");
					sTagTitleDictionary.Add("TempDeltaLLimChanged", "Temp Delta Lower Limit Changed");

					// Source-label tags have no Enabled or Changed pair, and DisplayAttributes
					// shows them only for record versions above 1.
					sTagTitleDictionary.Add("Ibp1SourceLabel", "IBP 1 Source Label");
					sTagTitleDictionary.Add("Ibp2SourceLabel", "IBP 2 Source Label");
					sTagTitleDictionary.Add("Ibp3SourceLabel", "IBP 3 Source Label");

					sTagTitleDictionary.Add("Temp1SourceLabel", "Temp 1 Source Label");
					sTagTitleDictionary.Add("Temp2SourceLabel", "Temp 2 Source Label");
				}
				// Every later read returns this same instance, so all callers share one mutable
				// table.
				return sTagTitleDictionary;
			}
		}

		/// <summary>
		/// Leaves AlarmLimits null; every other constructor chains here before assigning it.
		/// </summary>
		public AlarmLimitsDto()
		{
		}

		/// <summary>
		/// Wraps an existing domain record as is, with no conversion.
		/// </summary>
		public AlarmLimitsDto(Domain.AlarmLimits alarmLimits)
			: this()
		{
			AlarmLimits = alarmLimits;
		}

		/// <summary>
		/// Goes through the Xml setter, so AlarmLimitsXmlMapper.FromXml builds the record using
		/// whatever MediaRecord the base class holds at this point.
		/// </summary>
		public AlarmLimitsDto(System.Xml.Linq.XElement xe)
			: this()
		{
			Xml = xe;
		}

		/// <summary>
		/// Goes through the Binary setter, which parses the buffer starting at offset 0.
		/// </summary>
		public AlarmLimitsDto(byte[] buf)
			: this()
		{
			Binary = buf;
		}

		/// <summary>
		/// Parses from the given offset, for a record embedded in a larger buffer; unlike the
		/// overload below, it passes no header or media record.
		/// </summary>
		public AlarmLimitsDto(byte[] buf, int offset)
			: this()
		{
			AlarmLimits = TdrDomain.AlarmLimitsTdrMapper.FromBinary(buf, offset);
		}

		/// <summary>
		/// Parses using an already decoded standard header and a media record, and stores in
		/// FileOffset where the record sits in its file. header must be non-null, since its
		/// StandardHeader is read.
		/// </summary>
		public AlarmLimitsDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, Domain.MediaRecord mediaRecord)
			: this()
		{
			FileOffset = fileOffset;
			AlarmLimits = TdrDomain.AlarmLimitsTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
		}

		/// <summary>
		/// Resolves through the base-class helper against the combined table, so tags inherited
		/// from LeadDataDto resolve here as well as the alarm-limit tags.
		/// </summary>
		public override string GetTitleForTag(string tag)
		{
			return GetTitleForTag(TagTitleDictionary, tag);
		}

		/// <summary>
		/// Reverse lookup over the same combined table used by GetTitleForTag.
		/// </summary>
		public override string GetTagForTitle(string title)
		{
			return GetTagForTitle(TagTitleDictionary, title);
		}

		/// <summary>
		/// Reads and writes go straight to the wrapped record, so both need AlarmLimits to be
		/// non-null.
		/// </summary>
		public override byte[] OriginalBinary
		{
			get { return AlarmLimits.OriginalBinary; }
			set { AlarmLimits.OriginalBinary = value; }
		}

		/// <summary>
		/// Both directions pass the base-class MediaRecord to the mapper. The setter assigns
		/// AlarmLimits the record the mapper returns, replacing the previous instance.
		/// </summary>
		public override System.Xml.Linq.XElement Xml
		{
			get { return XmlDomain.AlarmLimitsXmlMapper.ToXml(AlarmLimits, MediaRecord); }
			set { AlarmLimits = XmlDomain.AlarmLimitsXmlMapper.FromXml(value, MediaRecord); }
		}

		/// <summary>
		/// Makes the same mapper call as the Xml getter, with the same record and MediaRecord.
		/// </summary>
		public override System.Xml.Linq.XElement XmlDisplay
		{
			get { return XmlDomain.AlarmLimitsXmlMapper.ToXml(AlarmLimits, MediaRecord); }
		}

		/// <summary>
		/// The getter encodes the current record on every read and does not return OriginalBinary.
		/// The setter always parses from offset 0, so a record that starts later in a buffer needs
		/// the (buf, offset) constructor instead.
		/// </summary>
		public override byte[] Binary
		{
			get { return TdrDomain.AlarmLimitsTdrMapper.ToBinary(AlarmLimits); }
			set { AlarmLimits = TdrDomain.AlarmLimitsTdrMapper.FromBinary(value, 0); }
		}

		/// <summary>
		/// Makes the same encoding call as the Binary getter.
		/// </summary>
		public override byte[] BinaryDisplay
		{
			get { return TdrDomain.AlarmLimitsTdrMapper.ToBinary(AlarmLimits); }
		}

		/// <summary>
		/// Field-by-field description of the binary layout, computed by the TDR mapper from the
		/// current record.
		/// </summary>
		public override System.Collections.Generic.List<Domain.BinaryDescriptor> Tdr
		{
			get { return TdrDomain.AlarmLimitsTdrMapper.GetBinaryDescriptor(AlarmLimits); }
		}

		/// <summary>
		/// Byte length computed by the mapper for the current record.
		/// </summary>
		public override int TotalByteCount
		{
			get { return TdrDomain.AlarmLimitsTdrMapper.TotalByteCount(AlarmLimits); }
		}

		/// <summary>
		/// Builds a new list of display rows on each read. Each row carries a group name, a
		/// sequence number within that group, a title and the value's ToString text. Sequence
		/// numbers restart at 1 in every group, and rows are appended in a different order from
		/// their numbers, so list order and sequence order differ.
		/// </summary>
		public override System.Collections.Generic.List<DisplayAttribute> DisplayAttributes
		{
			get
			{
				System.Collections.Generic.List<DisplayAttribute> displayItems = new System.Collections.Generic.List<DisplayAttribute>();
				// Every group name is this prefix plus a measurement suffix. The SpCO and SpMet
				// groups are used only when the record version is above 2.
				const string sGroup = "Alarm Limits";
				const string sGroupHeartRate = sGroup + " - Heart Rate";
				const string sGroupNIBP = sGroup + " - NIBP";
				const string sGroupResp = sGroup + " - Resp";
				const string sGroupCO2 = sGroup + " - CO2";
				const string sGroupSpO2 = sGroup + " - SpO2";
				const string sGroupIbp1 = sGroup + " - IBP 1";
				const string sGroupIbp2 = sGroup + " - IBP 2";
				const string sGroupIbp3 = sGroup + " - IBP 3";
				const string sGroupTemp = sGroup + " - Temp";
				const string sGroupSpCO = sGroup + " - SpCO";
				const string sGroupSpMet = sGroup + " - SpMet";
				// In each four-row block, the start number holds Upper Enabled, +1 Lower Enabled,
				// +2 Upper Changed and +3 Lower Changed, so both Enabled rows number before both
				// Changed rows. Blocks in one group start at 1, 7, 13 and 19, with a blank row at
				// start minus 2 (5, 11, 17) and start minus 1 left unused.
				int iSeq = 1;

				// heart rate
				displayItems.Add(new DisplayAttribute(sGroupHeartRate, iSeq, "Heart Rate Upper Limit Enabled", AlarmLimits.HeartRateULimEnabled.ToString()));
				// Added second but numbered 3, which places it after the Lower Enabled row
				// numbered 2.
				displayItems.Add(new DisplayAttribute(sGroupHeartRate, iSeq + 2, "Heart Rate Upper Limit Changed", AlarmLimits.HeartRateULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupHeartRate, iSeq + 1, "Heart Rate Lower Limit Enabled", AlarmLimits.HeartRateLLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupHeartRate, iSeq + 3, "Heart Rate Lower Limit Changed", AlarmLimits.HeartRateLLimChanged.ToString()));

				// NIBP
				iSeq = 1;
				// NIBP holds three blocks: Systolic at 1 to 4, Diastolic at 7 to 10 and MAP at 13
				// to 16.
				displayItems.Add(new DisplayAttribute(sGroupNIBP, iSeq, "NIBP Systolic Upper Limit Enabled", AlarmLimits.NibpSysULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupNIBP, iSeq + 2, "NIBP Systolic Upper Limit Changed", AlarmLimits.NibpSysULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupNIBP, iSeq + 1, "NIBP Systolic Lower Limit Enabled", AlarmLimits.NibpSysLLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupNIBP, iSeq + 3, "NIBP Systolic Lower Limit Changed", AlarmLimits.NibpSysLLimChanged.ToString()));

				// Worked example: with iSeq = 7 the blank row gets 5 and the Diastolic rows get 7
				// to 10, leaving 6 unused.
				iSeq = 7;

				// empty row
				displayItems.Add(new DisplayAttribute(sGroupNIBP, iSeq - 2, "", ""));

				displayItems.Add(new DisplayAttribute(sGroupNIBP, iSeq, "NIBP Diastolic Upper Limit Enabled", AlarmLimits.NibpDiaULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupNIBP, iSeq + 2, "NIBP Diastolic Upper Limit Changed", AlarmLimits.NibpDiaULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupNIBP, iSeq + 1, "NIBP Diastolic Lower Limit Enabled", AlarmLimits.NibpDiaLLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupNIBP, iSeq + 3, "NIBP Diastolic Lower Limit Changed", AlarmLimits.NibpDiaLLimChanged.ToString()));

				// The next block follows the same steps: blank row 11, then MAP rows 13 to 16.
				iSeq = 13;

				// empty row
				displayItems.Add(new DisplayAttribute(sGroupNIBP, iSeq - 2, "", ""));

				displayItems.Add(new DisplayAttribute(sGroupNIBP, iSeq, "NIBP MAP Upper Limit Enabled", AlarmLimits.NibpMapULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupNIBP, iSeq + 2, "NIBP MAP Upper Limit Changed", AlarmLimits.NibpMapULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupNIBP, iSeq + 1, "NIBP MAP Lower Limit Enabled", AlarmLimits.NibpMapLLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupNIBP, iSeq + 3, "NIBP MAP Lower Limit Changed", AlarmLimits.NibpMapLLimChanged.ToString()));

				// resp
				iSeq = 1;
				// Resp, like Heart Rate and SpO2, is a single block numbered 1 to 4 with no blank
				// row.
				displayItems.Add(new DisplayAttribute(sGroupResp, iSeq, "Resp Upper Limit Enabled", AlarmLimits.RespULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupResp, iSeq + 2, "Resp Upper Limit Changed", AlarmLimits.RespULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupResp, iSeq + 1, "Resp Lower Limit Enabled", AlarmLimits.RespLLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupResp, iSeq + 3, "Resp Lower Limit Changed", AlarmLimits.RespLLimChanged.ToString()));

				// co2
				iSeq = 1;
				// CO2 puts two measurements in one group: ETCO2 at 1 to 4, then a blank row 5,
				// then FICO2 at 7 to 10.
				displayItems.Add(new DisplayAttribute(sGroupCO2, iSeq, "ETCO2 Upper Limit Enabled", AlarmLimits.Etco2ULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupCO2, iSeq + 2, "ETCO2 Upper Limit Changed", AlarmLimits.Etco2ULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupCO2, iSeq + 1, "ETCO2 Lower Limit Enabled", AlarmLimits.Etco2LLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupCO2, iSeq + 3, "ETCO2 Lower Limit Changed", AlarmLimits.Etco2LLimChanged.ToString()));

				iSeq = 7;

				// empty row
				displayItems.Add(new DisplayAttribute(sGroupCO2, iSeq - 2, "", ""));

				displayItems.Add(new DisplayAttribute(sGroupCO2, iSeq, "FICO2 Upper Limit Enabled", AlarmLimits.Fico2ULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupCO2, iSeq + 2, "FICO2 Upper Limit Changed", AlarmLimits.Fico2ULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupCO2, iSeq + 1, "FICO2 Lower Limit Enabled", AlarmLimits.Fico2LLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupCO2, iSeq + 3, "FICO2 Lower Limit Changed", AlarmLimits.Fico2LLimChanged.ToString()));

				// spo2
				iSeq = 1;
				displayItems.Add(new DisplayAttribute(sGroupSpO2, iSeq, "SpO2 Upper Limit Enabled", AlarmLimits.Spo2ULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupSpO2, iSeq + 2, "SpO2 Upper Limit Changed", AlarmLimits.Spo2ULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupSpO2, iSeq + 1, "SpO2 Lower Limit Enabled", AlarmLimits.Spo2LLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupSpO2, iSeq + 3, "SpO2 Lower Limit Changed", AlarmLimits.Spo2LLimChanged.ToString()));

				// IBP 1
				iSeq = 1;
				// Each IBP channel uses the three-block pattern of NIBP inside its own group, plus
				// an optional source-label row.
				displayItems.Add(new DisplayAttribute(sGroupIbp1, iSeq, "IBP 1 Systolic Upper Limit Enabled", AlarmLimits.Ibp1SysULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp1, iSeq + 2, "IBP 1 Systolic Upper Limit Changed", AlarmLimits.Ibp1SysULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp1, iSeq + 1, "IBP 1 Systolic Lower Limit Enabled", AlarmLimits.Ibp1SysLLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp1, iSeq + 3, "IBP 1 Systolic Lower Limit Changed", AlarmLimits.Ibp1SysLLimChanged.ToString()));

				iSeq = 7;

				// empty row
				displayItems.Add(new DisplayAttribute(sGroupIbp1, iSeq - 2, "", ""));

				displayItems.Add(new DisplayAttribute(sGroupIbp1, iSeq, "IBP 1 Diastolic Upper Limit Enabled", AlarmLimits.Ibp1DiaULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp1, iSeq + 2, "IBP 1 Diastolic Upper Limit Changed", AlarmLimits.Ibp1DiaULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp1, iSeq + 1, "IBP 1 Diastolic Lower Limit Enabled", AlarmLimits.Ibp1DiaLLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp1, iSeq + 3, "IBP 1 Diastolic Lower Limit Changed", AlarmLimits.Ibp1DiaLLimChanged.ToString()));

				iSeq = 13;

				// empty row
				displayItems.Add(new DisplayAttribute(sGroupIbp1, iSeq - 2, "", ""));

				displayItems.Add(new DisplayAttribute(sGroupIbp1, iSeq, "IBP 1 MAP Upper Limit Enabled", AlarmLimits.Ibp1MapULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp1, iSeq + 2, "IBP 1 MAP Upper Limit Changed", AlarmLimits.Ibp1MapULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp1, iSeq + 1, "IBP 1 MAP Lower Limit Enabled", AlarmLimits.Ibp1MapLLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp1, iSeq + 3, "IBP 1 MAP Lower Limit Changed", AlarmLimits.Ibp1MapLLimChanged.ToString()));

				// Start of the fourth slot, used only by the source label.
				iSeq = 19;

				// Source labels appear only for record versions above 1; older records get no
				// blank row 17 and no label row. AlarmLimits.Header must be non-null here.
				if (AlarmLimits.Header.RecordVersion > 1)
				{
					// empty row
					displayItems.Add(new DisplayAttribute(sGroupIbp1, iSeq - 2, "", ""));

					// ibp source label
					displayItems.Add(new DisplayAttribute(sGroupIbp1, iSeq, "IBP 1 Source Label", IbpSourceLabel(AlarmLimits.Ibp1SourceLabel, "P1")));
				}

				// ibp 2
				iSeq = 1;
				// IBP 2 has its own group name, so it reuses sequence numbers 1 to 16 for the same
				// layout as IBP 1.
				displayItems.Add(new DisplayAttribute(sGroupIbp2, iSeq, "IBP 2 Systolic Upper Limit Enabled", AlarmLimits.Ibp2SysULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp2, iSeq + 2, "IBP 2 Systolic Upper Limit Changed", AlarmLimits.Ibp2SysULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp2, iSeq + 1, "IBP 2 Systolic Lower Limit Enabled", AlarmLimits.Ibp2SysLLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp2, iSeq + 3, "IBP 2 Systolic Lower Limit Changed", AlarmLimits.Ibp2SysLLimChanged.ToString()));

				iSeq = 7;

				// empty row
				displayItems.Add(new DisplayAttribute(sGroupIbp2, iSeq - 2, "", ""));

				displayItems.Add(new DisplayAttribute(sGroupIbp2, iSeq, "IBP 2 Diastolic Upper Limit Enabled", AlarmLimits.Ibp2DiaULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp2, iSeq + 2, "IBP 2 Diastolic Upper Limit Changed", AlarmLimits.Ibp2DiaULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp2, iSeq + 1, "IBP 2 Diastolic Lower Limit Enabled", AlarmLimits.Ibp2DiaLLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp2, iSeq + 3, "IBP 2 Diastolic Lower Limit Changed", AlarmLimits.Ibp2DiaLLimChanged.ToString()));

				iSeq = 13;

				// empty row
				displayItems.Add(new DisplayAttribute(sGroupIbp2, iSeq - 2, "", ""));

				displayItems.Add(new DisplayAttribute(sGroupIbp2, iSeq, "IBP 2 MAP Upper Limit Enabled", AlarmLimits.Ibp2MapULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp2, iSeq + 2, "IBP 2 MAP Upper Limit Changed", AlarmLimits.Ibp2MapULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp2, iSeq + 1, "IBP 2 MAP Lower Limit Enabled", AlarmLimits.Ibp2MapLLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp2, iSeq + 3, "IBP 2 MAP Lower Limit Changed", AlarmLimits.Ibp2MapLLimChanged.ToString()));

				iSeq = 19;

				// The blank row stays at 17, but this label row is numbered iSeq + 2 = 21 rather
				// than 19. Its value comes from IbpSourceLabel with the channel code P2.
				if (AlarmLimits.Header.RecordVersion > 1)
				{
					// empty row
					displayItems.Add(new DisplayAttribute(sGroupIbp2, iSeq - 2, "", ""));
					// ibp source label
					displayItems.Add(new DisplayAttribute(sGroupIbp2, iSeq + 2, "IBP 2 Source Label", IbpSourceLabel(AlarmLimits.Ibp2SourceLabel, "P2")));
				}

				// ibp 3
				iSeq = 1;
				displayItems.Add(new DisplayAttribute(sGroupIbp3, iSeq, "IBP 3 Systolic Upper Limit Enabled", AlarmLimits.Ibp3SysULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp3, iSeq + 2, "IBP 3 Systolic Upper Limit Changed", AlarmLimits.Ibp3SysULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp3, iSeq + 1, "IBP 3 Systolic Lower Limit Enabled", AlarmLimits.Ibp3SysLLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp3, iSeq + 3, "IBP 3 Systolic Lower Limit Changed", AlarmLimits.Ibp3SysLLimChanged.ToString()));

				iSeq = 7;

				// empty row
				displayItems.Add(new DisplayAttribute(sGroupIbp3, iSeq - 2, "", ""));

				displayItems.Add(new DisplayAttribute(sGroupIbp3, iSeq, "IBP 3 Diastolic Upper Limit Enabled", AlarmLimits.Ibp3DiaULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp3, iSeq + 2, "IBP 3 Diastolic Upper Limit Changed", AlarmLimits.Ibp3DiaULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp3, iSeq + 1, "IBP 3 Diastolic Lower Limit Enabled", AlarmLimits.Ibp3DiaLLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp3, iSeq + 3, "IBP 3 Diastolic Lower Limit Changed", AlarmLimits.Ibp3DiaLLimChanged.ToString()));

				iSeq = 13;

				// empty row
				displayItems.Add(new DisplayAttribute(sGroupIbp3, iSeq - 2, "", ""));

				displayItems.Add(new DisplayAttribute(sGroupIbp3, iSeq, "IBP 3 MAP Upper Limit Enabled", AlarmLimits.Ibp3MapULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp3, iSeq + 2, "IBP 3 MAP Upper Limit Changed", AlarmLimits.Ibp3MapULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp3, iSeq + 1, "IBP 3 MAP Lower Limit Enabled", AlarmLimits.Ibp3MapLLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupIbp3, iSeq + 3, "IBP 3 MAP Lower Limit Changed", AlarmLimits.Ibp3MapLLimChanged.ToString()));

				iSeq = 19;

				// The IBP 3 label row is numbered iSeq + 4 = 23, again after blank row 17, and
				// uses channel code P3.
				if (AlarmLimits.Header.RecordVersion > 1)
				{
					// empty row
					displayItems.Add(new DisplayAttribute(sGroupIbp3, iSeq - 2, "", ""));
					// ibp source label
					displayItems.Add(new DisplayAttribute(sGroupIbp3, iSeq + 4, "IBP 3 Source Label", IbpSourceLabel(AlarmLimits.Ibp3SourceLabel, "P3")));
				}

				// temp
				iSeq = 1;
				// Temp has three blocks: Temp 1 at 1 to 4, Temp 2 at 7 to 10 and Temp Delta at 13
				// to 16.
				displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq, "Temp 1 Upper Limit Enabled", AlarmLimits.Temp1ULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq + 2, "Temp 1 Upper Limit Changed", AlarmLimits.Temp1ULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq + 1, "Temp 1 Lower Limit Enabled", AlarmLimits.Temp1LLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq + 3, "Temp 1 Lower Limit Changed", AlarmLimits.Temp1LLimChanged.ToString()));

				iSeq = 7;

				// empty row
				displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq - 2, "", ""));

				displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq, "Temp 2 Upper Limit Enabled", AlarmLimits.Temp2ULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq + 2, "Temp 2 Upper Limit Changed", AlarmLimits.Temp2ULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq + 1, "Temp 2 Lower Limit Enabled", AlarmLimits.Temp2LLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq + 3, "Temp 2 Lower Limit Changed", AlarmLimits.Temp2LLimChanged.ToString()));

				iSeq = 13;

				// empty row
				displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq - 2, "", ""));

				displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq, "Temp Delta Upper Limit Enabled", AlarmLimits.TempDeltaULimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq + 2, "Temp Delta Upper Limit Changed", AlarmLimits.TempDeltaULimChanged.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq + 1, "Temp Delta Lower Limit Enabled", AlarmLimits.TempDeltaLLimEnabled.ToString()));
				displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq + 3, "Temp Delta Lower Limit Changed", AlarmLimits.TempDeltaLLimChanged.ToString()));

				// Both temperature label rows use this slot: Temp 1 at 19 and Temp 2 at 20.
				iSeq = 19;

				// Like the IBP labels, these rows appear only for versions above 1. Their values
				// are formatted by TemperatureSourceLabel with codes T1 and T2.
				if (AlarmLimits.Header.RecordVersion > 1)
				{
					// empty row
					displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq - 2, "", ""));
					// Temp1 source label
					displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq + 0, "Temp 1 Source Label", TemperatureSourceLabel(AlarmLimits.Temp1SourceLabel, "T1")));
					// Temp 2 source label
					displayItems.Add(new DisplayAttribute(sGroupTemp, iSeq + 1, "Temp 2 Source Label", TemperatureSourceLabel(AlarmLimits.Temp2SourceLabel, "T2")));
				}

				// SpCO and SpMet rows are read only for versions above 2. Each forms its own group
				// with a single block numbered 1 to 4 and no blank row.
				if (AlarmLimits.Header.RecordVersion > 2)
				{
					iSeq = 1;
					displayItems.Add(new DisplayAttribute(sGroupSpCO, iSeq, "SpCO Upper Limit Enabled", AlarmLimits.SpCoULimEnabled.ToString()));
					displayItems.Add(new DisplayAttribute(sGroupSpCO, iSeq + 2, "SpCO Upper Limit Changed", AlarmLimits.SpCoULimChanged.ToString()));
					displayItems.Add(new DisplayAttribute(sGroupSpCO, iSeq + 1, "SpCO Lower Limit Enabled", AlarmLimits.SpCoLLimEnabled.ToString()));
					displayItems.Add(new DisplayAttribute(sGroupSpCO, iSeq + 3, "SpCO Lower Limit Changed", AlarmLimits.SpCoLLimChanged.ToString()));

					iSeq = 1;
					displayItems.Add(new DisplayAttribute(sGroupSpMet, iSeq, "SpMet Upper Limit Enabled", AlarmLimits.SpMetULimEnabled.ToString()));
					displayItems.Add(new DisplayAttribute(sGroupSpMet, iSeq + 2, "SpMet Upper Limit Changed", AlarmLimits.SpMetULimChanged.ToString()));
					displayItems.Add(new DisplayAttribute(sGroupSpMet, iSeq + 1, "SpMet Lower Limit Enabled", AlarmLimits.SpMetLLimEnabled.ToString()));
					displayItems.Add(new DisplayAttribute(sGroupSpMet, iSeq + 3, "SpMet Lower Limit Changed", AlarmLimits.SpMetLLimChanged.ToString()));
				}

				// The list is new on every read, so changing it affects neither the record nor
				// later reads.
				return displayItems;
			}
		}

	}
}
