/*
 * Wraps a StandardHeader and converts it to and from binary through StandardHeaderTdrMapper, and
 * to and from XML through StandardHeaderXmlMapper. The constructors accept a domain header, an XML
 * element, or a byte buffer with or without an offset. The XML and whole-buffer forms go through
 * the same setters that callers can use later.
 */
using System;
using System.Collections.Generic;
using TdrDomain;
using XmlDomain;
using Newtonsoft.Json;
using System.Xml.Linq;
using Domain;

namespace DataTransfer
{
    public class StandardHeaderDto : DtoBase, DtoInterface
    {
        public StandardHeader StandardHeader { get; set; }

        public MediaRecordDto MediaRecord { get; set; }

        static private Dictionary<string, string> sTagTitleDictionary;

        static public Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<string, string>();
                    sTagTitleDictionary.Add("Length", "Length");
                    sTagTitleDictionary.Add("HdrVer", "Header Version");
                    sTagTitleDictionary.Add("CaseListId", "Case List ID");
                    sTagTitleDictionary.Add("DevDateTime", "Date/Time");
                    sTagTitleDictionary.Add("ElapsedTime", "Elapsed Time (s)");
                    sTagTitleDictionary.Add("MsecTime", "Millisecond Marker");
                }
                return sTagTitleDictionary;
            }
        }

        public StandardHeaderDto()
            : base()
        {
        }

        public StandardHeaderDto(StandardHeader standardHeader)
            : this()
        {
            // The DTO holds a new StandardHeader built from the argument, not the argument itself.
            StandardHeader = new StandardHeader(standardHeader);
        }

        public StandardHeaderDto(XElement xe)
            : this()
        {
            this.Xml = xe;
        }

        public StandardHeaderDto(byte[] buf)
            : this()
        {
            // Goes through the Binary setter, so decoding starts at offset 0; the (buf, offset)
            // constructor handles a header inside a larger buffer.
            this.Binary = buf;
        }

        public StandardHeaderDto(byte[] buf, int offset)
            : this()
        {
            this.StandardHeader = StandardHeaderTdrMapper.FromBinary(buf, offset);
        }

        #region Methods

        public string GetTitleForTag(string tag)
        {
            // Looks the tag up in this class's dictionary; for example, "HdrVer" gives "Header
            // Version".
            return base.GetTitleForTag(StandardHeaderDto.TagTitleDictionary, tag);
        }

        public string GetTagForTitle(string title)
        {
            return base.GetTagForTitle(StandardHeaderDto.TagTitleDictionary, title);
        }

        #endregion Methods

        #region DtoInterface Members

        public byte[] OriginalBinary { get { return StandardHeader.OriginalBinary; } set { StandardHeader.OriginalBinary = value; } }

        /// <summary>
        /// Both directions pass null for the mapper's extra arguments.
        /// </summary>
        public XElement Xml { get { return StandardHeaderXmlMapper.ToXml(StandardHeader, null, null); } set { StandardHeader = StandardHeaderXmlMapper.FromXml(value, null); } }

        /// <summary>
        /// The display forms equal Xml and Binary and are rebuilt on every read.
        /// </summary>
        public XElement XmlDisplay { get { return Xml; } }

        public byte[] Binary { get { return StandardHeaderTdrMapper.ToBinary(StandardHeader); } set { StandardHeader = StandardHeaderTdrMapper.FromBinary(value, 0); } }

        public byte[] BinaryDisplay { get { return Binary; } }

        public List<BinaryDescriptor> Tdr { get { return StandardHeaderTdrMapper.GetBinaryDescriptor(StandardHeader); } }

        public int TotalByteCount
        {
            // Comes from the mapper alone, with nothing from this instance, so every header
            // reports the same count.
            get { return StandardHeaderTdrMapper.TotalByteCount(); }
        }

        public List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                List<DisplayAttribute> displayAttributes = new List<DisplayAttribute>();

                // Always empty: headers add no display rows.
                return displayAttributes;
            }
        }

        #endregion
    }
}
