/*
 * Wraps one 12-lead ECG disclosure record so it can be read from and written to XML or a binary
 * (TDR) layout through Ecg12LeadDisclosureXmlMapper and Ecg12LeadDisclosureTdrMapper. Setters
 * replace the wrapped record with a freshly parsed one, and getters serialize it again on each
 * read. Tag and title lookups use a lazily built static dictionary that extends LeadDataDto's
 * entries. The display row says whether linked 12-lead data is present, based on LinkDataRecord.
 */
using System.Collections.Generic;
using Domain;
using TdrDomain;
using System.Xml.Linq;
using XmlDomain;

namespace DataTransfer
{
    public class Ecg12LeadDisclosureDto : DtoDataRecord
    {
        /// <summary>
        /// Stays null until the TagTitleDictionary getter first builds it; all instances then share
        /// it.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;

        public Ecg12LeadDisclosure Ecg12LeadDisclosure { get; set; }

        #region inherited
        public override DomainDataRecord DataRecord { get { return Ecg12LeadDisclosure; } }
        #endregion

        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    // Starts from a copy of LeadDataDto's entries; Add throws if that copy already
                    // contains "TwelveLeadId".
                    sTagTitleDictionary = new Dictionary<string, string>(LeadDataDto.TagTitleDictionary);
                    sTagTitleDictionary.Add("TwelveLeadId", "12-Lead Id");
                }
                return sTagTitleDictionary;
            }
        }

        #region constructors
        public Ecg12LeadDisclosureDto()
        {
        }

        public Ecg12LeadDisclosureDto(Ecg12LeadDisclosure ecg12LeadDisclosure)
            : this()
        {
            Ecg12LeadDisclosure = ecg12LeadDisclosure;
        }

        public Ecg12LeadDisclosureDto(XElement xe)
            : this()
        {
            // Parsing uses the MediaRecord already on the instance, because this constructor
            // assigns none before the setter runs.
            Xml = xe;
        }

        public Ecg12LeadDisclosureDto(byte[] buf)
            : this()
        {
            // The Binary setter parses from offset 0.
            Binary = buf;
        }

        public Ecg12LeadDisclosureDto(byte[] buf, int offset)
            : this()
        {
            Ecg12LeadDisclosure = Ecg12LeadDisclosureTdrMapper.FromBinary(buf, offset);
        }

        public Ecg12LeadDisclosureDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            // Only the file offset is kept; the header and mediaRecord are used only for this one
            // parse.
            FileOffset = fileOffset;
            Ecg12LeadDisclosure = Ecg12LeadDisclosureTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }
        #endregion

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
            get { return Ecg12LeadDisclosure.OriginalBinary; }
            set { Ecg12LeadDisclosure.OriginalBinary = value; }
        }
        #endregion

        #region xml
        public override XElement Xml
        {
            // Rebuilt on every read, so changes to the returned element are lost unless it is
            // assigned back.
            get { return Ecg12LeadDisclosureXmlMapper.ToXml(Ecg12LeadDisclosure, MediaRecord); }
            set { Ecg12LeadDisclosure = Ecg12LeadDisclosureXmlMapper.FromXml(value, MediaRecord); }
        }

        public override XElement XmlDisplay
        {
            get { return Ecg12LeadDisclosureXmlMapper.ToXml(Ecg12LeadDisclosure, MediaRecord); }
        }
        #endregion

        #region byte
        public override byte[] Binary
        {
            // Serializes the current record on each call; BinaryDisplay gives the same bytes.
            get { return Ecg12LeadDisclosureTdrMapper.ToBinary(Ecg12LeadDisclosure); }
            set { Ecg12LeadDisclosure = Ecg12LeadDisclosureTdrMapper.FromBinary(value, 0); }
        }

        public override byte[] BinaryDisplay
        {
            get
            {
                return Ecg12LeadDisclosureTdrMapper.ToBinary(Ecg12LeadDisclosure);
            }
        }

        #endregion

        public override List<BinaryDescriptor> Tdr
        {
            // Mapper exceptions reach the caller here, because this getter does not catch them.
            get { return Ecg12LeadDisclosureTdrMapper.GetBinaryDescriptor(Ecg12LeadDisclosure); }
        }

        public override int TotalByteCount
        {
            get { return Ecg12LeadDisclosureTdrMapper.TotalByteCount(Ecg12LeadDisclosure); }
        }

        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                List<DisplayAttribute> dal = new List<DisplayAttribute>();
                // With no linked record, a suffix is added to the id: id 5 displays as "5 -- ECG
                // 12 Lead data not available".
                string dataAvailable = (LinkDataRecord == null) ? " -- ECG 12 Lead data not available" : "";
                dal.Add(new DisplayAttribute("12 Lead ECG Disclosure", 1, "12-LeadId", Ecg12LeadDisclosure.TwelveLeadId + dataAvailable));
                return dal;
            }
        }
        #endregion
    }
}
