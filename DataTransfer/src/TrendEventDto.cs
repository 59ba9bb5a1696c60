/*
 * Wraps one TrendEvent domain record and converts it between binary and XML forms through
 * TrendEventTdrMapper and TrendEventXmlMapper. Tag and title lookups search a three-entry event
 * dictionary first and then fall back to TrendDataElementDto's dictionary. The display name adds
 * the event type's name to the base name. The display list shows some fields only for newer record
 * versions, then appends the trend data element's own attributes.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using Domain;
using TdrDomain;
using XmlDomain;
using DataTransfer;

namespace DataTransfer
{
    /* Trend Event record DTO */
    public class TrendEventDto : DtoDataRecord
    {
        private static Dictionary<string, string> sTagTitleDictionary;

        protected new static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (TrendEventDto.sTagTitleDictionary == null)
                {
                    TrendEventDto.sTagTitleDictionary = new Dictionary<string, string>();
                    // These calls go through the property, not the field. This works only because
                    // the field is assigned first, so the getter returns the same dictionary
                    // instead of starting the build again.
                    TrendEventDto.TagTitleDictionary.Add("XidCode", "XID Code");
                    TrendEventDto.TagTitleDictionary.Add("CntId", "Trend Count ID");
                    TrendEventDto.TagTitleDictionary.Add("DevEvtCode", "Device Event Code");
                }
                return TrendEventDto.sTagTitleDictionary;
            }
        }

        public TrendEventDto()
            : base()
        {
        }

        public TrendEventDto(TrendEvent trendEvent)
            : this()
        {
            TrendEvent = trendEvent;
        }
        
        public TrendEventDto(XElement xe)
            : this()
        {
            Xml = xe;
        }

        public TrendEventDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }

        public TrendEventDto(byte[] buf, int offset)
            : this()
        {
            TrendEvent = TrendEventTdrMapper.FromBinary(buf, offset);
        }

        public TrendEventDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            TrendEvent = TrendEventTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }

        public TrendEvent TrendEvent
        {
            get;
            set;
        }

        public override DomainDataRecord DataRecord
        {
            get { return TrendEvent; }
        }

        /// <summary>
        /// A null result from the event dictionary sends the lookup on to the trend data element
        /// tags.
        /// </summary>
        public override string GetTitleForTag(string tag)
        {
            string title = GetTitleForTag(TrendEventDto.TagTitleDictionary, tag);

            if (title == null)
            {
                title = GetTitleForTag(TrendDataElementDto.TagTitleDictionary, tag);
            }

            return title;
        }

        public override string GetTagForTitle(string title)
        {
            string tag = GetTagForTitle(TrendEventDto.TagTitleDictionary, title);

            if (tag == null)
            {
                tag = GetTagForTitle(TrendDataElementDto.TagTitleDictionary, title);
            }

            return tag;
        }

        public override string DisplayName
        {
            get
            {
                // The result reads as the base name followed by the event type's display name in
                // parentheses.
                return string.Format("{0} ({1})", base.DisplayName, TrendEvent.RecordEventType.DisplayName);
            }
        }

        public override byte[] OriginalBinary
        {
            get
            {
                return TrendEvent.OriginalBinary;
            }
            set
            {
                TrendEvent.OriginalBinary = value;
            }
        }

        public override XElement Xml
        {
            get
            {
                return TrendEventXmlMapper.ToXml(TrendEvent, MediaRecord);
            }
            set
            {
                TrendEvent = TrendEventXmlMapper.FromXml(value, MediaRecord);
            }
        }

        /// <summary>
        /// The getter and setter go through the same mapper, and the setter parses from index 0, so
        /// the assigned array must start with the record.
        /// </summary>
        public override byte[] Binary
        {
            get
            {
                return TrendEventTdrMapper.ToBinary(TrendEvent);
            }
            set
            {
                TrendEvent = TrendEventTdrMapper.FromBinary(value, 0);
            }
        }

        public override List<BinaryDescriptor> Tdr
        {
            get { return TrendEventTdrMapper.GetBinaryDescriptor(TrendEvent); }
        }

        public override int TotalByteCount
        {
            get
            {
                // The byte count comes from the mapper for this particular event, so it can differ
                // from one event to another.
                return TrendEventTdrMapper.TotalByteCount(TrendEvent);
            }
        }

        public override List<DataTransfer.DisplayAttribute> DisplayAttributes
        {
            get
            {
                List<DataTransfer.DisplayAttribute> lRet = new List<DataTransfer.DisplayAttribute>();
                // The code is shown as eight uppercase hex digits after the type name. For
                // example, an XidCode of 26 is shown as (0x0000001A).
                lRet.Add(new DataTransfer.DisplayAttribute("Trend Event", 1, "XID Code", string.Format("{0} (0x{1:X8})", TrendEvent.RecordEventType.DisplayName, TrendEvent.XidCode)));
                // Trend Count ID is added only for record version 3 and above, and Trend Bit
                // Status only for version 6 and above. When a field is left out, its position
                // number is skipped, not reused.
                if (TrendEvent.Header.RecordVersion > 2)
                {
                    lRet.Add(new DataTransfer.DisplayAttribute("Trend Event", 2, "Trend Count ID", TrendEvent.TrendCountId.ToString()));
                }
                lRet.Add(new DataTransfer.DisplayAttribute("Trend Event", 3, "Device Event Code", TrendEvent.DeviceEventCode.ToString()));
                if (TrendEvent.Header.RecordVersion > 5)
                {
                    lRet.Add(new DataTransfer.DisplayAttribute("Trend Event", 4, "Trend Bit Status", string.Format("0x{0:X8}", TrendEvent.TrendBitStatus)));
                }

                // The trend element's attributes are appended after the event fields.
                lRet.AddRange(new TrendDataElementDto(TrendEvent.Trend).DisplayAttributes);

                return lRet;
            }
        }
    }
}
