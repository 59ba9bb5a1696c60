/*
 * Wraps one PacerEvent domain record, converting it to and from XML and its binary layout through
 * the pacer mappers and exposing the same record as display rows with units. Each constructor
 * fills PacerEvent from one source, and the Xml and Binary setters replace the record as a whole.
 * The static tag-title table links six XML tag names to the titles the display rows use, so title
 * lookups go both ways through the base helpers. The record's size is fixed, independent of its
 * contents, so it can be skipped over without parsing.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Domain;

namespace DataTransfer
{
    public class PacerEventDto : DtoDataRecord
    {
        private static Dictionary<string, string> sTagTitleDictionary;
        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                // Filled once on first access; every later call, from any instance, gets the same
                // table back. Fields without an entry here, such as access level, find no title
                // through the lookups.
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<string, string>();
                    sTagTitleDictionary.Add("XidCode", "XID Code");
                    sTagTitleDictionary.Add("DevEvtCode", "Device Event Code");
                    sTagTitleDictionary.Add("TreatmentSummary", "Treatment Summary");
                    sTagTitleDictionary.Add("Current", "Current Value");
                    sTagTitleDictionary.Add("PacerRate", "Rate Value");
                    sTagTitleDictionary.Add("PacerMode", "Pacer Mode");
                }
                return sTagTitleDictionary;
            }
        }

        public PacerEvent PacerEvent { get; set; }
        public override DomainDataRecord DataRecord { get { return PacerEvent; } }


        public PacerEventDto()
        {
        }
        public PacerEventDto(PacerEvent pacerEvent)
            : this()
        {
            PacerEvent = pacerEvent;
        }
        public PacerEventDto(XElement xe)
            : this()
        {
            Xml = xe;
        }
        public PacerEventDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }
        /// <summary>
        /// Parses from the given offset, whereas the Binary setter always starts at index zero.
        /// </summary>
        public PacerEventDto(byte[] buf, int offset)
            : this()
        {
            PacerEvent = TdrDomain.PacerEventTdrMapper.FromBinary(buf, offset);
        }
        public PacerEventDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            // The caller's standard header and media record go to the mapper with the buffer
            // position; fileOffset is only stored on the base.
            PacerEvent = TdrDomain.PacerEventTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }


        /// <summary>
        /// Comes from the domain record itself rather than from the base class.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return PacerEvent.DisplayName;
            }
        }

        public override string GetTitleForTag(string tag)
        {
            return GetTitleForTag(TagTitleDictionary, tag);
        }

        public override string GetTagForTitle(string title)
        {
            return GetTagForTitle(TagTitleDictionary, title);
        }

        public override byte[] OriginalBinary
        {
            get
            {
                return PacerEvent.OriginalBinary;
            }
            set
            {
                PacerEvent.OriginalBinary = value;
            }
        }

        public override XElement Xml
        {
            get
            {
                // Rebuilt on every read from the current record and MediaRecord.
                return XmlDomain.PacerEventXmlMapper.ToXml(PacerEvent, MediaRecord);
            }
            set
            {
                PacerEvent = XmlDomain.PacerEventXmlMapper.FromXml(value, MediaRecord);
            }
        }

        public override byte[] Binary
        {
            get
            {
                return TdrDomain.PacerEventTdrMapper.ToBinary(PacerEvent);
            }
            set
            {
                PacerEvent = TdrDomain.PacerEventTdrMapper.FromBinary(value, 0);
            }
        }

        public override List<BinaryDescriptor> Tdr
        {
            get
            {
                return TdrDomain.PacerEventTdrMapper.GetBinaryDescriptor(PacerEvent);
            }
        }

        public override int TotalByteCount
        {
            get
            {
                // The body is a fixed 20 bytes after the standard header.
                return TdrDomain.StandardHeaderTdrMapper.TotalByteCount() + 20;
            }
        }

        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                // Rows are rebuilt on every read. The XID row shows the event type's display name
                // and then the raw code as eight uppercase hex digits, so a code of 42 ends in
                // "(0x0000002A)"; current and rate get mA and ppm suffixes.
                return new List<DisplayAttribute>() 
                    { 
                        new DisplayAttribute("Pacer Event", 1, "Device Event Code", PacerEvent.DeviceEventCode.ToString()),
                        new DisplayAttribute("Pacer Event", 2, "XID Code", string.Format("{0} (0x{1:X8})", PacerEvent.RecordEventType.DisplayName, PacerEvent.XidCode)),
                        new DisplayAttribute("Pacer Event", 3, "Access Level", PacerEvent.AccessLevel.ToString()),
                        new DisplayAttribute("Pacer Event", 4, "Treatment Summary", PacerEvent.TreatmentSummary.ToString()),
                        new DisplayAttribute("Pacer Event", 4, "Current Value", string.Format("{0} mA", PacerEvent.CurrentValue)),
                        new DisplayAttribute("Pacer Event", 5, "Rate Value", string.Format("{0} ppm", PacerEvent.RateValue)),
                        new DisplayAttribute("Pacer Event", 6, "Pacer Mode", PacerEvent.PacerModeDisplay)
                   };
            }
        }
               
    }
}
