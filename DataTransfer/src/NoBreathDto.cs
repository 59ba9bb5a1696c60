/*
 * Wraps one no-breath event record so it can be read from and written to XML or a binary (TDR)
 * layout, and turned into labelled display rows. Setters replace the wrapped NoBreath with one
 * parsed by NoBreathXmlMapper or NoBreathTdrMapper, and getters serialize it again on each read.
 * Its tag and title dictionary is built from scratch rather than from LeadDataDto's entries. The
 * reported size adds the standard header's fixed byte count to the record body's. Display rows
 * mark out-of-range or invalid readings with symbols, and hide last-breath readings when the
 * last-breath time is flagged invalid.
 */
using System.Collections.Generic;
using Domain;
using TdrDomain;
using XmlDomain;
using System.Xml.Linq;

namespace DataTransfer
{
    public class NoBreathDto : DtoDataRecord
    {
        /// <summary>
        /// Stays null until the TagTitleDictionary getter first fills it; all instances share it
        /// afterwards.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;

        public NoBreath NoBreath { get; set; }

        #region inherited
        public override DomainDataRecord DataRecord { get { return NoBreath; } }
        #endregion

        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    // Starts empty instead of copying LeadDataDto's entries, so only the four tags
                    // added below resolve to titles.
                    sTagTitleDictionary = new Dictionary<string, string>();
                    sTagTitleDictionary.Add("XidCode", "XID Code");
                    sTagTitleDictionary.Add("DevEvtCode", "Device Event Code");
                    sTagTitleDictionary.Add("TreatmentSummary", "Treatment Summary");
                    sTagTitleDictionary.Add("LastBreathTimeValid", "Last Breath Time Valid");
                }
                return sTagTitleDictionary;
            }
        }

        #region constructors
        public NoBreathDto()
        {
        }

        public NoBreathDto(NoBreath noBreath)
            : this()
        {
            NoBreath = noBreath;
        }

        public NoBreathDto(XElement xe)
            : this()
        {
            // Parses with the MediaRecord already on the instance; this constructor sets none
            // first.
            Xml = xe;
        }

        public NoBreathDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }

        public NoBreathDto(byte[] buf, int offset)
            : this()
        {
            NoBreath = NoBreathTdrMapper.FromBinary(buf, offset);
        }

        public NoBreathDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            // Only FileOffset is stored; header and mediaRecord are used only to parse the record.
            FileOffset = fileOffset;
            NoBreath = NoBreathTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }
        #endregion

        public override string DisplayName
        {
            // Taken from the wrapped record, so it throws if NoBreath has not been assigned.
            get { return NoBreath.DisplayName; }
        }

        public override string GetTitleForTag(string tag)
        {
            return GetTitleForTag(TagTitleDictionary, tag);
        }

        public override string GetTagForTitle(string title)
        {
            return GetTagForTitle(TagTitleDictionary, title);
        }

        #region inherited virtuals
        #region binary
        public override byte[] OriginalBinary
        {
            get { return NoBreath.OriginalBinary; }
            set { NoBreath.OriginalBinary = value; }
        }
        #endregion

        #region xml
        public override XElement Xml
        {
            get { return NoBreathXmlMapper.ToXml(NoBreath, MediaRecord); }
            set { NoBreath = NoBreathXmlMapper.FromXml(value, MediaRecord); }
        }
        #endregion

        public override byte[] Binary
        {
            get { return NoBreathTdrMapper.ToBinary(NoBreath); }
            // Parsing always starts at offset 0 of the array.
            set { NoBreath = NoBreathTdrMapper.FromBinary(value, 0); }
        }

        public override List<BinaryDescriptor> Tdr
        {
            get { return NoBreathTdrMapper.GetBinaryDescriptor(NoBreath); }
        }

        public override int TotalByteCount
        {
            // The size is the header's fixed length plus the body's length for this record; a
            // 16-byte header with a 40-byte body would give 56.
            get { return StandardHeaderTdrMapper.TotalByteCount() + NoBreathTdrMapper.ByteCount(NoBreath); }
        }

        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                // The numbers passed second run 1 to 7, then 9, 11, 8, 10, 12, so they do not
                // follow the list order. The last-breath date is shown even when the last-breath
                // time is invalid, and the resume-breath rows are not checked against that flag.
                List<DisplayAttribute> displayAttributes = new List<DisplayAttribute>
                    { 
                        new DisplayAttribute("No Breath", 1, "Device Event Code", NoBreath.DeviceEventCode.ToString()),
                        new DisplayAttribute("No Breath", 2, "XID Code", string.Format("{0} (0x{1:X8})",  NoBreath.RecordEventType.DisplayName, NoBreath.XidCode)),
                        new DisplayAttribute("No Breath", 3, "Access Level", NoBreath.AccessLevel.ToString()),
                        new DisplayAttribute("No Breath", 4, "Treatment Summary", NoBreath.TreatmentSummary.ToString()),
                        new DisplayAttribute("No Breath", 5, "Last Breath Date", NoBreath.LastBreathDateTime.ToShortDateString()),
                        new DisplayAttribute("No Breath", 6, "Elapsed Time", NoBreath.ElapsedTime.ToString()),
                        new DisplayAttribute("No Breath", 7, "Last Breath Time", (NoBreath.IsLastBreathTimeValid) ? NoBreath.LastBreathDateTime.ToLongTimeString():"???"),
                        new DisplayAttribute("No Breath", 9, "Last Breath HR/PR", displayLastBreathField(NoBreath.LastBreathHrValue, NoBreath.LastBreathHrRangeEnum, "BPM",NoBreath.IsLastBreathTimeValid)),
                        new DisplayAttribute("No Breath", 11, "Last Breath SPO2", displayLastBreathField(NoBreath.LastBreathSpo2Value, NoBreath.LastBreathSpo2RangeEnum, "%",NoBreath.IsLastBreathTimeValid)),
                        new DisplayAttribute("No Breath", 8, "Resume Breath Time", NoBreath.ResumeBreathDateTime.ToLongTimeString()),
                        new DisplayAttribute("No Breath", 10, "Resume Breath HR/PR", displayValueRange(NoBreath.ResumeBreathHrValue, NoBreath.ResumeBreathHrRangeEnum, "BPM")),
                        new DisplayAttribute("No Breath", 12, "Resume Breath SPO2", displayValueRange(NoBreath.ResumeBreathSpo2Value, NoBreath.ResumeBreathSpo2RangeEnum, "%"))                        
                    };
                return displayAttributes;
            }
        }
        #endregion
        /// <summary>
        /// Shows "???" whenever the last-breath time is invalid, whatever the reading's own range
        /// state; otherwise it formats the value with displayValueRange.
        /// </summary>
        private string displayLastBreathField(short breathValue, NumericRangeEnum breathRange, string units, bool timeValid)
        {
            if (!timeValid)
                return "???";
            return displayValueRange(breathValue, breathRange, units);
        }

        /// <summary>
        /// Turns a reading and its range state into display text: 72 with Valid and "BPM" gives "72
        /// BPM", OverRange gives "+++", UnderRange gives "- - -", and Invalid gives "???". Any
        /// other enum value leaves the empty string.
        /// </summary>
        private string displayValueRange(short breathValue, NumericRangeEnum breathRange, string units)
        {
            string displayString = "";
            switch (breathRange)
            {
                case NumericRangeEnum.Valid:
                    displayString = string.Format("{0} {1}", breathValue.ToString(), units);
                    break;
                case NumericRangeEnum.Invalid:
                    displayString = "???";
                    break;
                case NumericRangeEnum.OverRange:
                    displayString = "+++";
                    break;
                case NumericRangeEnum.UnderRange:
                    displayString = "- - -";
                    break;
            }
            return displayString;
        }
    }
}
