using System.Collections.Generic;
using System.Xml.Linq;
using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    /// <summary>
    /// This class is used to move data between the client code and the domain model.
    /// </summary>
    /// <remarks>
    /// See the documentation in <see cref="ClientCommands">ClientCommands</see> for
    /// more information.
    /// </remarks>
    public class FRAMDto : DtoDataRecord
    {
        /// <summary>
        /// Built lazily on first read of TagTitleDictionary and then shared by every instance of
        /// this class for the life of the process.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary = null;

        /// <summary>
        /// This property is used by the <see cref="DataBindStreamDestination">DataBindStreamDestination</see>
        /// to get access to the associated 'domain' object.
        /// </summary>
        public FRAM FRAM { get; set; }

        /// <summary>
        /// This provides the caller with the underlying domain object.
        /// </summary>
        public override DomainDataRecord DataRecord
        {
            get
            {
                return FRAM;
            }
        }

        /// <summary>
        /// This provides the caller with the lookup for tags.
        /// </summary>
        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                // Each entry is added with Add, which throws on a duplicate key, so none of these
                // tags may already be in the LeadDataDto dictionary that is copied first.
                if (sTagTitleDictionary == null)
                {
                    // Copies the lead data titles rather than wrapping them, so the entries added
                    // here never change the LeadDataDto dictionary.
                    sTagTitleDictionary = new Dictionary<string, string>(LeadDataDto.TagTitleDictionary);
                    sTagTitleDictionary.Add("RecordVersion", "Record Version");
                    sTagTitleDictionary.Add("RecordCnt", "Record Count");
                    sTagTitleDictionary.Add("StartOfOpenSpace", "Start Of Open Space");
                    sTagTitleDictionary.Add("Crc", "CRC");
                }
                return sTagTitleDictionary;
            }
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        public FRAMDto()
        {
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        /// <param name="fram">
        /// This is a reference to the FRAM.
        /// </param>
        /// <seealso cref="FRAM">FRAM</seealso>
        public FRAMDto(FRAM fram)
            : this()
        {
            FRAM = fram;
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        /// <param name="xe">
        /// This is the XML element that describes this class.
        /// </param>
        /// <seealso cref="FRAM">FRAM</seealso>
        /// <seealso cref="Xml">Xml</seealso>
        public FRAMDto(XElement xe)
            : this()
        {
            Xml = xe;
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        /// <param name="buf">
        /// This is a byte array that holds the binary data.
        /// </param>
        /// <seealso cref="Binary">Binary</seealso>
        public FRAMDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        /// <param name="buf">
        /// This is a byte array that holds the binary data.
        /// </param>
        /// <param name="offset">
        /// This is the offset into the byte array where the binary data
        /// is located.
        /// </param>
        public FRAMDto(byte[] buf, int offset)
            : this()
        {
            FRAM = FRAMTdrMapper.FromBinary(buf, offset);
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        /// <param name="header">
        /// This is an object that holds the header information.
        /// </param>
        /// <param name="buf">
        /// This is a byte array that holds the binary data.
        /// </param>
        /// <param name="offset">
        /// This is the offset into the byte array where the binary data
        /// is located.
        /// </param>
        public FRAMDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            // The fileOffset argument is stored as FileOffset by this
            // constructor.
            FileOffset = fileOffset;
            // The header has already been parsed by the caller, so the mapper reads only the body
            // from buf starting at offset.
            FRAM = FRAMTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }

        /// <summary>
        /// This property indicates whether this instance is part of a case or standalone.
        /// </summary>
        public override bool IsPartOfCase
        {
            get
            {
                // A FRAM record is always treated as standalone, never as part of a case.
                return false;
            }
        }

        /// <summary>
        /// This method returns a description for a particular tag.
        /// </summary>
        /// <param name="tag">
        /// This is the tag to interpret.
        /// </param>
        /// <returns>
        /// The tag is turned into the description.
        /// </returns>
        public override string GetTitleForTag(string tag)
        {
            return GetTitleForTag(TagTitleDictionary, tag);
        }

        /// <summary>
        /// This method returns a tag for a particular title.
        /// </summary>
        /// <param name="title">
        /// This is the title to interpret.
        /// </param>
        /// <returns>
        /// The title is turned into a tag.
        /// </returns>
        public override string GetTagForTitle(string title)
        {
            return GetTagForTitle(TagTitleDictionary, title);
        }

        /// <summary>
        /// This property provides access to the original binary.
        /// </summary>
        public override byte[] OriginalBinary
        {
            get
            {
                return FRAM.OriginalBinary;
            }

            set
            {
                FRAM.OriginalBinary = value;
            }
        }

        /// <summary>
        /// This property provides access to the XML representation for this instance.
        /// </summary>
        public override XElement Xml
        {
            get
            {
                // Both the editable and display XML come from the same full mapping, with no
                // record limit as the ECG class applies.
                return FRAMXmlMapper.ToXml(FRAM, MediaRecord);
            }

            set
            {
                // Assigning Xml replaces the whole domain object. MediaRecord must be set before
                // this runs, because the mapper reads it during parsing.
                FRAM = FRAMXmlMapper.FromXml(value, MediaRecord);
            }
        }

        /// <summary>
        /// This property provides access to an XML representation for this instance suitable only
        /// for display.
        /// </summary>
        public override XElement XmlDisplay
        {
            get
            {
                return FRAMXmlMapper.ToXml(FRAM, MediaRecord);
            }
        }

        /// <summary>
        /// This property provides access to a binary representation for this instance.
        /// </summary>
        public override byte[] Binary
        {
            get
            {
                return FRAMTdrMapper.ToBinary(FRAM);
            }

            set
            {
                // The setter always parses from the start of the array; use the (buf, offset)
                // constructor when the record starts part way into a buffer.
                FRAM = FRAMTdrMapper.FromBinary(value, 0);
            }
        }

        /// <summary>
        /// This property provides access to a binary representation for this instance.
        /// </summary>
        public override byte[] BinaryDisplay
        {
            get
            {
                return FRAMTdrMapper.ToBinary(FRAM);
            }
        }

        /// <summary>
        /// This method retrieves the binary descriptor list for this instance.
        /// </summary>
        public override List<BinaryDescriptor> Tdr
        {
            get
            {
                return FRAMTdrMapper.GetBinaryDescriptor(FRAM);
            }
        }

        /// <summary>
        /// This property retrieves the total byte count for this instance.
        /// </summary>
        public override int TotalByteCount
        {
            get
            {
                return FRAMTdrMapper.TotalByteCount(FRAM);
            }
        }

        /// <summary>
        /// This method retrieves the display attributes object list for this instance.
        /// </summary>
        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                List<DisplayAttribute> recordEntries = new List<DisplayAttribute>();
                // Row numbers start at 1 within each group. Every group restarts its own
                // numbering.
                int row = 1;

                recordEntries.Add(new DisplayAttribute("FRAM", row++, "Record Version", FRAM.RecordVersion.ToString()));
                recordEntries.Add(new DisplayAttribute("FRAM", row++, "Record Count", FRAM.RecordCount.ToString()));
                recordEntries.Add(new DisplayAttribute("FRAM", row++, "Start Of Open Space", FRAM.StartOfOpenSpace.ToString()));
                recordEntries.Add(new DisplayAttribute("FRAM", row++, "CRC", FRAM.CRC.ToString()));
                // RecordCount drives the loop, so FRAMRecordPreambles must hold at least
                // RecordCount entries or the indexer throws.
                for (int i = 0; i < FRAM.RecordCount; i++)
                {
                    // Each preamble is shown as its own group, named with its zero-based index, so
                    // row numbering restarts at 1.
                    row = 1;
                    recordEntries.Add(new DisplayAttribute("FRAM Preamble " + i.ToString(), row++, "Record ID", FRAM.FRAMRecordPreambles[i].RecordID.ToString()));
                    recordEntries.Add(new DisplayAttribute("FRAM Preamble " + i.ToString(), row++, "Parameter Count", FRAM.FRAMRecordPreambles[i].ParameterCount.ToString()));
                    recordEntries.Add(new DisplayAttribute("FRAM Preamble " + i.ToString(), row++, "Data Set Count", FRAM.FRAMRecordPreambles[i].DataSetCount.ToString()));
                    recordEntries.Add(new DisplayAttribute("FRAM Preamble " + i.ToString(), row++, "Data Set Size", FRAM.FRAMRecordPreambles[i].DataSetSize.ToString()));
                    recordEntries.Add(new DisplayAttribute("FRAM Preamble " + i.ToString(), row++, "CRC", FRAM.FRAMRecordPreambles[i].CRC.ToString()));
                }

                return recordEntries;
            }
        }
    }
}
