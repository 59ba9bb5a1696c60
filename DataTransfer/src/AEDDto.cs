using System.Collections.Generic;
using System.Xml.Linq;

using Domain;
using XmlDomain;
using TdrDomain;
using DataTransfer;

namespace DataTransfer
{
    /// <summary>
    /// The AEDDTo represents the AED record defined for TDR.
    /// </summary>
    public class AEDDto : DtoDataRecord
    {
        /// <summary>
        /// Gets or sets a reference to the AED describing this record.
        /// </summary>
        public AED AED { get; set; }

        /// <summary>
        /// Gets a reference to the AED describing this record.
        /// </summary>
        public override DomainDataRecord DataRecord
        {
            get { return AED; }
        }

        /// <summary>
        /// Left empty, so tag and title lookups have no entries to find for AED records.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary = null;

        /// <summary>
        /// Utility dictionary for tag names from XML and corresponding titles.
        /// </summary>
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

        public AEDDto() : base()
        { }

        public AEDDto(AED aed) : this()
        {
            AED = aed;
        }

        public AEDDto(XElement xe) : this()
        {
            Xml = xe;
        }

        public AEDDto(byte[] buf) : this()
        {
            Binary = buf;
        }

        public AEDDto(byte[] buf, int offset) : this()
        {
            // The result of this call is not used; the AED mapper decodes from the same offset by
            // itself.
            StandardHeaderTdrMapper.FromBinary(buf, offset);
            AED = AEDTdrMapper.FromBinary(buf, offset);
        }

        public AEDDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord) : this()
        {
            FileOffset = fileOffset;
            AED = AEDTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }

        /// <summary>
        /// Part of the IDtoObject interface.
        /// </summary>
        public override string GetTitleForTag(string tag)
        {
            // The second lookup uses the same dictionary and arguments as the first, so it gives
            // the same result.
            string title = GetTitleForTag(TagTitleDictionary, tag); if (title == null) { title = GetTitleForTag(TagTitleDictionary, tag); } return title;
        }

        /// <summary>
        /// Part of the IDtoObject interface.
        /// </summary>
        public override string GetTagForTitle(string title)
        {
            string tag = GetTagForTitle(TagTitleDictionary, title); if (tag == null) { tag = GetTagForTitle(TagTitleDictionary, title); } return tag;
        }

        /// <summary>
        /// Returns the byte array from which the embedded domain object was deserialized from.
        /// </summary>
        public override byte[] OriginalBinary
        {
            get { return AED.OriginalBinary; }
            set { AED.OriginalBinary = value; }
        }

        /// <summary>
        /// Gets and sets an XML projection of the underlying data element.
        /// </summary>
        public override XElement Xml
        {
            get { return AEDXmlMapper.ToXml(AED, MediaRecord); }
            set { AED = AEDXmlMapper.FromXml(value, MediaRecord); }
        }

        /// <summary>
        /// Gets and sets a byte[] projection of the underlying data element.
        /// </summary>
        public override byte[] Binary
        {
            get { return AEDTdrMapper.ToBinary(AED); }
            set { AED = AEDTdrMapper.FromBinary(value, 0); }
        }

        /// <summary>
        /// Gets and sets an projection of the underlying data element as a list of binary fragments.
        /// </summary>
        public override List<BinaryDescriptor> Tdr
        {
            get { return AEDTdrMapper.GetBinaryDescriptor(AED); }
        }

        /// <summary>
        /// Gets the total number of bytes for this TDR binary data record.<br/>
        /// Includes the header and all parts of this record.
        /// </summary>
        public override int TotalByteCount
        {
            // Unlike the fixed-size defib record, the AED body length comes from the mapper for
            // this instance, so it can vary between records.
            get { return StandardHeaderTdrMapper.TotalByteCount() + AEDTdrMapper.ByteCount(AED); }
        }

        /// <summary>
        /// Gets a list of data structures with attributes, names and values for this DTO.
        /// </summary>
        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                // Each coded field shows its raw value next to its text; the event and result bit
                // fields are shown as two hex digits, for example 5 as 0x05.
                return new List<DisplayAttribute> {
                    new DisplayAttribute("AED", 1, "Mode", string.Format("{0} ({1})", AED.Mode, AED.ModeString)),
                    new DisplayAttribute("AED", 2, "Protocol", string.Format("{0} ({1})", AED.Protocol, AED.ProtocolString)),
                    new DisplayAttribute("AED", 3, "State", string.Format("{0} ({1})", AED.State, AED.StateString)),
                    new DisplayAttribute("AED", 4, "Mode Events", string.Format("0x{0:X2} ({1})", AED.ModeEvents, AED.ModeEventsString)),
                    new DisplayAttribute("AED", 5, "CPR Events", string.Format("0x{0:X2} ({1})", AED.CprEvents, AED.CprEventsString)),
                    new DisplayAttribute("AED", 6, "Defib Events", string.Format("0x{0:X2} ({1})", AED.DefibEvents, AED.DefibEventsString)),
                    new DisplayAttribute("AED", 7, "Defib Energy", AED.DefibEnergy.ToString()),
                    new DisplayAttribute("AED", 8, "Analysis Events", string.Format("0x{0:X2} ({1})", AED.AnalysisEvents, AED.AnalysisEventsString)),
                    new DisplayAttribute("AED", 9, "Analysis Results", string.Format("0x{0:X2} ({1})", AED.AnalysisResults, AED.AnalysisResultsString)),
                };
            }
        }
    }
}
