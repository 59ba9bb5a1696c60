/*
 * Wraps one case list index record so it can be read from and written to XML or a binary (TDR)
 * layout, and shown as labelled display rows. Every Xml or Binary setter replaces the wrapped
 * record with one freshly parsed by CaseListIndexXmlMapper or CaseListIndexTdrMapper. Every getter
 * serializes the current record again on each read, so the record itself is the only state kept.
 * Tag and title lookups share one static dictionary, built on first use from LeadDataDto's entries
 * plus two of its own. WaveformDisplay is a separate helper that copies eight consecutive samples
 * out of a short buffer.
 */
using System;
using System.Collections.Generic;
using Domain;
using TdrDomain;
using System.Xml.Linq;
using XmlDomain;

namespace DataTransfer
{
    public class CaseListIndexDto : DtoDataRecord
    {
        /// <summary>
        /// Shared by all instances and stays null until the TagTitleDictionary getter first runs.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;

        public CaseListIndex CaseListIndex { get; set; }

        #region inherited
        public override DomainDataRecord DataRecord { get { return CaseListIndex; } }
        #endregion

        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    // Copies LeadDataDto's entries, so the additions below do not change that
                    // dictionary; Dictionary.Add throws if the copied set already holds "CaseID"
                    // or "Location".
                    sTagTitleDictionary = new Dictionary<string, string>(LeadDataDto.TagTitleDictionary);
                    sTagTitleDictionary.Add("CaseID", "Unique Case ID");
                    sTagTitleDictionary.Add("Location", "Location");
                }
                return sTagTitleDictionary;
            }
        }

        #region constructors
        public CaseListIndexDto()
        {
        }

        public CaseListIndexDto(CaseListIndex caseListIndex)
            : this()
        {
            CaseListIndex = caseListIndex;
        }

        public CaseListIndexDto(XElement xe)
            : this()
        {
            // Goes through the Xml setter, which parses with whatever MediaRecord the instance
            // holds at this point, since this constructor does not assign one.
            Xml = xe;
        }

        public CaseListIndexDto(byte[] buf)
            : this()
        {
            // The Binary setter always parses from offset 0 of buf.
            Binary = buf;
        }

        public CaseListIndexDto(byte[] buf, int offset)
            : this()
        {
            CaseListIndex = CaseListIndexTdrMapper.FromBinary(buf, offset);
        }

        /// <summary>
        /// Only FileOffset is stored here; mediaRecord goes to the mapper but is not kept on this
        /// DTO.
        /// </summary>
        public CaseListIndexDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            CaseListIndex = CaseListIndexTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }
        #endregion

        public override bool IsPartOfCase { get { return false; } }        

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
            // Both accessors go through CaseListIndex, so they throw NullReferenceException if no
            // record has been assigned yet.
            get { return CaseListIndex.OriginalBinary; }
            set { CaseListIndex.OriginalBinary = value; }
        }
        #endregion

        #region xml
        public override XElement Xml
        {
            // Builds a new element on every read, so edits to the returned XElement reach the
            // record only if it is assigned back through the setter.
            get { return CaseListIndexXmlMapper.ToXml(CaseListIndex, MediaRecord); }
            set { CaseListIndex = CaseListIndexXmlMapper.FromXml(value, MediaRecord); }
        }

        public override XElement XmlDisplay
        {
            get { return CaseListIndexXmlMapper.ToXml(CaseListIndex, MediaRecord); }
        }
        #endregion

        #region byte
        public override byte[] Binary
        {
            // Serialized anew on each call; BinaryDisplay below returns the same serialization.
            get { return CaseListIndexTdrMapper.ToBinary(CaseListIndex); }
            set { CaseListIndex = CaseListIndexTdrMapper.FromBinary(value, 0); }
        }

        public override byte[] BinaryDisplay
        {
            get
            {
                return CaseListIndexTdrMapper.ToBinary(CaseListIndex);
            }
        }

        #endregion

        public override List<BinaryDescriptor> Tdr
        {
            get
            {
                List<BinaryDescriptor> bdList = null;
                // A mapper failure is caught and recorded on MediaRecord, and the caller gets an
                // empty descriptor list instead of an exception.
                try
                {
                    bdList = CaseListIndexTdrMapper.GetBinaryDescriptor(CaseListIndex);
                }
                catch (Exception ex)
                {
                    bdList = new List<BinaryDescriptor>();
                    MediaRecord.AddException(ex);
                }
                return bdList;
            }
        }

        public override int TotalByteCount
        {
            get { return CaseListIndexTdrMapper.TotalByteCount(CaseListIndex); }
        }

        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                List<DisplayAttribute> dal = new List<DisplayAttribute>();
                dal.Add(new DisplayAttribute("Case List Index", 1, "Unique Case ID", this.CaseListIndex.UniqueCaseId));
                // Location is shown as eight hex digits, for example 0x200 becomes "00000200".
                dal.Add(new DisplayAttribute("Case List Index", 2, "Location", this.CaseListIndex.Location.ToString("X8")));
                // The absolute location adds Location to the start of the "DisclosureLog"
                // partition: a start of 0x00010000 plus 0x200 shows "00010200". The uint sum wraps
                // on overflow, and "---" is shown when there is no FileDescriptor.
                uint baseLocation = FileDescriptor == null? 0: this.FileDescriptor.Partitions["DisclosureLog"].PartitionStart;
                string absoluteLocation = FileDescriptor == null ? "---": string.Format("{0:X8}", baseLocation + this.CaseListIndex.Location);
                dal.Add(new DisplayAttribute("Case List Index", 4, "Absolute Location", absoluteLocation));
                return dal;
            }
        }
        #endregion
    }

    public class WaveformDisplay
    {
        public int Data1 { get; set; }
        public int Data2 { get; set; }
        public int Data3 { get; set; }
        public int Data4 { get; set; }
        public int Data5 { get; set; }
        public int Data6 { get; set; }
        public int Data7 { get; set; }
        public int Data8 { get; set; }

        /// <summary>
        /// Reads buf[offset] through buf[offset + 7] and widens each value to int; offset + 7 must
        /// be inside the array or an IndexOutOfRangeException is thrown.
        /// </summary>
        public WaveformDisplay(short[] buf, int offset)
        {
            Data1 = buf[offset];
            Data2 = buf[offset + 1];
            Data3 = buf[offset + 2];
            Data4 = buf[offset + 3];
            Data5 = buf[offset + 4];
            Data6 = buf[offset + 5];
            Data7 = buf[offset + 6];
            Data8 = buf[offset + 7];
        }
    }
}
