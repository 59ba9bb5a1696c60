using System;
using System.Collections.Generic;
using Domain;
using TdrDomain;
using XmlDomain;
using System.Xml.Linq;

namespace DataTransfer
{
    /// <summary>
    /// This is a data transfer object and should be used only for advanced data transformation.
    /// i.e. XML, to and from objects, binary to and from objects, DataRecord to and from objects, TDR to and from
    /// to and from objects, etc.
    /// </summary>
    public class CprCompressionDto : DtoDataRecord
    {
        /// <summary>
        /// Built lazily by TagTitleDictionary and shared by every instance; the lazy check is not
        /// locked, so two threads reaching it first may each build a dictionary.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CprCompressionDto() { }

        /// <summary>
        /// Constructor that allows a CprCompression to be passed in.
        /// </summary>
        /// <param name="cprCompression"></param>
        public CprCompressionDto(CprCompression cprCompression) : this() { CprCompression = cprCompression; }

        /// <summary>
        /// Constructor to take an xml element. Sets the public Xml property.
        /// </summary>
        /// <param name="xe"></param>
        public CprCompressionDto(XElement xe) : this() { Xml = xe; }

        /// <summary>
        /// Constructor to take a byte array. Sets the public Binary property.
        /// </summary>
        /// <param name="buf"></param>
        public CprCompressionDto(byte[] buf) : this() { Binary = buf; }

        /// <summary>
        /// Constructor to take a byte array, and an offset. Does not set the public Binary property,
        /// but instead sets the CprCompression
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        public CprCompressionDto(byte[] buf, int offset) : this() { CprCompression = CprCompressionTdrMapper.FromBinary(buf, offset); }

        /// <summary>
        /// Constructor for XML data, that's set from a StandardHeaderDto, and a binary buffer.
        /// </summary>
        /// <param name="header"></param>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        /// <param name="fileOffset"></param>
        /// <param name="mediaRecord"></param>
        public CprCompressionDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this() {
            // FileOffset records where the record sat in the source file; it is set before the
            // body is mapped so it is in place whatever the mapper does with the buffer.
            FileOffset = fileOffset;
            // The standard header is handed to the mapper with the buffer, so the body is read in
            // the context of that header and media record rather than standalone.
            CprCompression = CprCompressionTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }

        /// <summary>
        /// Helper method to return the corresponding title for a non-duplicate header tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public override string GetTitleForTag(string tag) { return GetTitleForTag(TagTitleDictionary, tag); }

        /// <summary>
        /// Helper method to return the corresponding tag for a non-duplicate header title
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public override string GetTagForTitle(string title) { return GetTagForTitle(TagTitleDictionary, title); }

        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                // Filled only on first use; later calls return the same instance, so callers that
                // modify it change it for every instance of this class.
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<string, string>();
                    // Keys are the tags used in the data file and values are display titles; both
                    // must be unique, because a duplicate key makes Add throw and a duplicate
                    // title makes the reverse lookup ambiguous.
                    sTagTitleDictionary.Add("Timestamp", "TimeStamp");
                    sTagTitleDictionary.Add("CompRate", "Compression Rate");
                    sTagTitleDictionary.Add("CompDisp", "Compression Displacement");
                    sTagTitleDictionary.Add("RelVelocity", "Release Velocity");
                    sTagTitleDictionary.Add("HiRateFlag", "High Rate Flag");
                    sTagTitleDictionary.Add("LoRateFlag", "Low Rate Flag");
                    sTagTitleDictionary.Add("HiDepthFlag", "High Depth Flag");
                    sTagTitleDictionary.Add("LoDepthFlag", "Low Depth Flag");
                    sTagTitleDictionary.Add("DetectionFlag", "Detection Flag");
                }
                return sTagTitleDictionary;
            }
        }

        // return the original underlying binary for this object
        public override byte[] OriginalBinary
        {
            // Reads through to the domain object, so CprCompression must be set first or this
            // throws a null reference.
            get { return CprCompression.OriginalBinary; }
            set { CprCompression.OriginalBinary = value; }
        }


        /// <summary>
        /// Xml representation of the data
        /// </summary>
        public override XElement Xml
        {
            get
            {
                // MediaRecord is passed on both read and write so the XML mapping uses the same
                // media context in each direction.
                return CprCompressionXmlMapper.ToXml(CprCompression, MediaRecord);
            }
            set
            {
                CprCompression = CprCompressionXmlMapper.FromXml(value, MediaRecord);
            }
        }

        /// <summary>
        /// Binary representation of the data (not including any headers)
        /// </summary>
        public override byte[] Binary
        {
            // Builds bytes from the current field values, so it can differ from OriginalBinary
            // once any field has been edited.
            get { return CprCompressionTdrMapper.ToBinary(CprCompression); }
            set { CprCompression = CprCompressionTdrMapper.FromBinary(value, 0); }
        }

        /// <summary>
        /// List of BinaryDescriptors
        /// </summary>
        public override List<BinaryDescriptor> Tdr
        {
            get { return CprCompressionTdrMapper.GetBinaryDescriptor(CprCompression); }
        }

        /// <summary>
        /// Number of bytes composed of for the object.
        /// This has nothing to do with the bytes it originated from.
        /// </summary>
        public override int TotalByteCount
        {
            // The header size is added here because Binary covers only the body and leaves the
            // header out.
            get { return StandardHeaderTdrMapper.TotalByteCount() + CprCompressionTdrMapper.ByteCount(CprCompression); }
        }

        /// <summary>
        /// List of display attributes
        /// </summary>
        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                // The ordinals are deliberately not in list order: odd numbers hold the
                // measurements and even numbers the flags, so a two-column display can pair them;
                // timestamp 1 sits beside flag 2, rate 3 beside flag 4, and so on.
                return new List<DisplayAttribute>
                {
                    new DisplayAttribute("Cpr Compression", 1, "TimeStamp", String.Format("{0} ms", CprCompression.Timestamp)),
                    new DisplayAttribute("Cpr Compression", 3, "Compression Rate", String.Format("{0} cpm", CprCompression.CompressionRate)),
                    new DisplayAttribute("Cpr Compression", 5, "Compression Displacement", String.Format("{0:F3} in/lsb", CprCompression.CompressionDisplacement / 1000.0f)),
                    new DisplayAttribute("Cpr Compression", 7, "Release Velocity", CprCompression.ReleaseVelocity.ToString()),
                    new DisplayAttribute("Cpr Compression", 2, "High Rate Flag", CprCompression.HiRateFlag.ToString()),
                    new DisplayAttribute("Cpr Compression", 4, "Low Rate Flag", CprCompression.LoRateFlag.ToString()),
                    new DisplayAttribute("Cpr Compression", 6, "High Depth Flag", CprCompression.HiDepthFlag.ToString()),
                    new DisplayAttribute("Cpr Compression", 8, "Low Depth Flag", CprCompression.LoDepthFlag.ToString()),
                    new DisplayAttribute("Cpr Compression", 10, "Detection Flag", CprCompression.DetectionFlag.ToString()),
                };
            }
        }

        /// <summary>
        /// Every other member reads through this property, so it must be set before they are used.
        /// </summary>
        public CprCompression CprCompression { get; set; }

        public override DomainDataRecord DataRecord { get { return CprCompression; } }
    }
}
