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
    public class TraceConfigurationDto : DtoDataRecord
    {
        /// <summary>
        /// Left empty, so lookups fall through to TraceConfigurationDataDto's map.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TraceConfigurationDto() { }

        /// <summary>
        /// Constructor that allows a TraceConfiguration to be passed in.
        /// </summary>
        /// <param name="traceConfiguration"></param>
        public TraceConfigurationDto(TraceConfiguration traceConfiguration) : this() { TraceConfiguration = traceConfiguration; }

        /// <summary>
        /// Constructor to take an xml element. Sets the public Xml property.
        /// </summary>
        /// <param name="xe"></param>
        public TraceConfigurationDto(XElement xe) : this() { Xml = xe; }

        /// <summary>
        /// Constructor to take a byte array. Sets the public Binary property.
        /// </summary>
        /// <param name="buf"></param>
        public TraceConfigurationDto(byte[] buf) : this() { Binary = buf; }

        /// <summary>
        /// Constructor to take a byte array, and an offset. Does not set the public Binary property,
        /// but instead sets the TraceConfiguration
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        public TraceConfigurationDto(byte[] buf, int offset) : this() { TraceConfiguration = TraceConfigurationTdrMapper.FromBinary(buf, offset); }

        /// <summary>
        /// Constructor for XML data, that's set from a StandardHeaderDto, and a binary buffer.
        /// </summary>
        /// <param name="header"></param>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        /// <param name="fileOffset"></param>
        /// <param name="mediaRecord"></param>
        public TraceConfigurationDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this() {
            FileOffset = fileOffset;
            TraceConfiguration = TraceConfigurationTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }


        /// <summary>
        ///  Helper method to return the corresponding title for a non-duplicate header tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public override string GetTitleForTag(string tag)
        {
            // Looks up this record's own map first, then the per-trace data map, since trace
            // fields are displayed under this record; a null result means neither map has the tag.
            var title = GetTitleForTag(TagTitleDictionary, tag);
            if (title == null)
                title = GetTitleForTag(TraceConfigurationDataDto.TagTitleDictionary, tag);

            return title;
        }

        /// <summary>
        /// Helper method to return the corresponding tag for a non-duplicate header title
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public override string GetTagForTitle(string title)
        {
            // Same two-step fallback as the title lookup above.
            var tag = GetTagForTitle(TagTitleDictionary, title);
            if (tag == null)
                tag = GetTagForTitle(TraceConfigurationDataDto.TagTitleDictionary, title);

            return tag;
        }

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

        // return the original underlying binary for this object
        public override byte[] OriginalBinary
        {
            get { return TraceConfiguration.OriginalBinary; }
            set { TraceConfiguration.OriginalBinary = value; }
        }


        /// <summary>
        /// Xml representation of the data
        /// </summary>
        public override XElement Xml
        {
            get
            {
                return TraceConfigurationXmlMapper.ToXml(TraceConfiguration, MediaRecord);
            }
            set
            {
                TraceConfiguration = TraceConfigurationXmlMapper.FromXml(value, MediaRecord);
            }
        }

        /// <summary>
        /// Binary representation of the data (not including any headers)
        /// </summary>
        public override byte[] Binary
        {
            get { return TraceConfigurationTdrMapper.ToBinary(TraceConfiguration); }
            set { TraceConfiguration = TraceConfigurationTdrMapper.FromBinary(value, 0); }
        }

        /// <summary>
        /// List of BinaryDescriptors
        /// </summary>
        public override List<BinaryDescriptor> Tdr
        {
            get { return TraceConfigurationTdrMapper.GetBinaryDescriptor(TraceConfiguration); }
        }

        /// <summary>
        /// Number of bytes composed of for the object.
        /// This has nothing to do with the bytes it originated from.
        /// </summary>
        public override int TotalByteCount
        {
            // Size is taken from the configuration itself because it changes with the number of
            // traces.
            get { return TraceConfigurationTdrMapper.TotalByteCount(TraceConfiguration); }
        }

        /// <summary>
        /// List of display attributes
        /// </summary>
        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                var list = new List<DisplayAttribute>();

                list.Add(new DisplayAttribute("Trace Configuration", 1, "Trace Count", TraceConfiguration.TraceCount.ToString()));

                // One set of display rows is added per trace entry, in the dictionary's
                // enumeration order.
                foreach (var data in TraceConfiguration.TraceConfigurationData.Values)
                {
                    list.AddRange(new TraceConfigurationDataDto(data).DisplayAttributes);
                }

                return list;
            }
        }

        public TraceConfiguration TraceConfiguration { get; set; }
        public override DomainDataRecord DataRecord { get { return TraceConfiguration; } }
    }
}
