/*
 * Wraps one TreatmentSnapshotEvent domain record, converting it to and from XML and its binary
 * layout through the matching mappers and exposing it as nine display rows. Each constructor fills
 * the record from one source: a domain object, an XML element, a whole buffer, a buffer position,
 * or a parsed header plus buffer. The Xml and Binary setters replace the record as a whole, so a
 * reference held from before a set still points at the old record. The static tag-title table
 * serves title and tag lookups for five of the fields, and the record's size is fixed at the
 * standard header plus a set body length.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Domain;

namespace DataTransfer
{
    public class TreatmentSnapshotEventDto : DtoDataRecord
    {
        private static Dictionary<string, string> sTagTitleDictionary;
        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                // Filled once on first access and shared by every instance afterwards. Only the
                // Payload tag is listed, and it maps to "Payload 1"; the titles for payloads 2 to
                // 4 and for access level have no tag, so lookups on them find nothing.
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<string, string>();
                    sTagTitleDictionary.Add("XidCode", "XID Code");
                    sTagTitleDictionary.Add("DevEvtCode", "Device Event Code");
                    sTagTitleDictionary.Add("TreatmentSummary", "Treatment Summary");
                    sTagTitleDictionary.Add("Payload", "Payload 1");
                    sTagTitleDictionary.Add("TreatmentLbl", "Snapshot String");
                }
                return sTagTitleDictionary;
            }
        }

        public TreatmentSnapshotEvent TreatmentSnapshotEvent { get; set; }
        public override DomainDataRecord DataRecord { get { return TreatmentSnapshotEvent; } }


        public TreatmentSnapshotEventDto()
        {
        }
        public TreatmentSnapshotEventDto(TreatmentSnapshotEvent treatmentSnapshotEvent)
            : this()
        {
            TreatmentSnapshotEvent = treatmentSnapshotEvent;
        }
        public TreatmentSnapshotEventDto(XElement xe)
            : this()
        {
            Xml = xe;
        }
        public TreatmentSnapshotEventDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }
        /// <summary>
        /// Parses from the given offset, whereas the Binary setter always starts at index zero.
        /// </summary>
        public TreatmentSnapshotEventDto(byte[] buf, int offset)
            : this()
        {
            TreatmentSnapshotEvent = TdrDomain.TreatmentSnapshotEventTdrMapper.FromBinary(buf, offset);
        }
        public TreatmentSnapshotEventDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            // The caller's standard header and media record go to the mapper with the buffer
            // position; fileOffset is only stored on the base.
            TreatmentSnapshotEvent = TdrDomain.TreatmentSnapshotEventTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }


        /// <summary>
        /// Comes from the domain record rather than from the base class.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return TreatmentSnapshotEvent.DisplayName;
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
                return TreatmentSnapshotEvent.OriginalBinary;
            }
            set
            {
                TreatmentSnapshotEvent.OriginalBinary = value;
            }
        }

        public override XElement Xml
        {
            get
            {
                // Rebuilt on every read from the current record and MediaRecord.
                return XmlDomain.TreatmentSnapshotEventXmlMapper.ToXml(TreatmentSnapshotEvent, MediaRecord);
            }
            set
            {
                TreatmentSnapshotEvent = XmlDomain.TreatmentSnapshotEventXmlMapper.FromXml(value, MediaRecord);
            }
        }

        public override byte[] Binary
        {
            get
            {
                return TdrDomain.TreatmentSnapshotEventTdrMapper.ToBinary(TreatmentSnapshotEvent);
            }
            set
            {
                TreatmentSnapshotEvent = TdrDomain.TreatmentSnapshotEventTdrMapper.FromBinary(value, 0);
            }
        }

        public override List<BinaryDescriptor> Tdr
        {
            get
            {
                return TdrDomain.TreatmentSnapshotEventTdrMapper.GetBinaryDescriptor(TreatmentSnapshotEvent);
            }
        }

        public override int TotalByteCount
        {
            get
            {
                // The body is a fixed 48 bytes after the standard header, whatever the record
                // holds.
                return TdrDomain.StandardHeaderTdrMapper.TotalByteCount() + 48;
            }
        }

        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                // Rows are rebuilt on every read with orders 1 to 9. The XID row shows the event
                // type's display name and then the code as eight uppercase hex digits, so a code
                // of 42 ends in "(0x0000002A)". The last row takes its text from TreatmentLabel,
                // which the tag table lists as TreatmentLbl.
                return new List<DisplayAttribute>() 
                    { 
                        new DisplayAttribute("Treatment Snapshot Event", 1, "Device Event Code", TreatmentSnapshotEvent.DeviceEventCode.ToString()),
                        new DisplayAttribute("Treatment Snapshot Event", 2, "XID Code", string.Format("{0} (0x{1:X8})", TreatmentSnapshotEvent.RecordEventType.DisplayName, TreatmentSnapshotEvent.XidCode)),
                        new DisplayAttribute("Treatment Snapshot Event", 3, "Access Level", TreatmentSnapshotEvent.AccessLevel.ToString()),
                        new DisplayAttribute("Treatment Snapshot Event", 4, "Treatment Summary", TreatmentSnapshotEvent.TreatmentSummary.ToString()),
                        new DisplayAttribute("Treatment Snapshot Event", 5, "Payload 1", TreatmentSnapshotEvent.Payload1.ToString()),
                        new DisplayAttribute("Treatment Snapshot Event", 6, "Payload 2", TreatmentSnapshotEvent.Payload2.ToString()),
                        new DisplayAttribute("Treatment Snapshot Event", 7, "Payload 3", TreatmentSnapshotEvent.Payload3.ToString()),
                        new DisplayAttribute("Treatment Snapshot Event", 8, "Payload 4", TreatmentSnapshotEvent.Payload4.ToString()),
                        new DisplayAttribute("Treatment Snapshot Event", 9, "Snapshot String", TreatmentSnapshotEvent.TreatmentLabel)
                   };
            }
        }
               
    }
}
