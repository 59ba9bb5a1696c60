using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    /// <summary>
    /// This is a data transfer object and should be used only for advanced data transformation.
    /// i.e. XML, to and from objects, binary to and from objects, DataRecord to and from objects, TDR to and from
    /// to and from objects, etc.
    /// </summary>
    public class DataChannelDto : DtoBase
    {
        /// <summary>
        /// Shared, lazily built tag-to-title map, exposed publicly so containing records can look
        /// up channel tags too.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;

        public static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<string, string>();

                    // These calls go back through the property getter, which is safe because the
                    // field was already assigned just above; moving the assignment after them
                    // would cause endless recursion.
                    TagTitleDictionary.Add("ChanType", "Data Channel Unit Type");
                    TagTitleDictionary.Add("Scalar", "Scalar");
                    TagTitleDictionary.Add("ScalarType", "Scalar Type");
                    TagTitleDictionary.Add("ValueDataType", "Data Type");
                }
                return sTagTitleDictionary;
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DataChannelDto() { }

        /// <summary>
        /// Constructor that allows a DataChannel to be passed in.
        /// </summary>
        /// <param name="dataChannel"></param>
        public DataChannelDto(DataChannel dataChannel) : this() { DataChannel = dataChannel; }

        /// <summary>
        /// Constructor to take a byte array, and an offset. Does not set the public Binary property,
        /// but instead sets the DataChannel.
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="mediaRecord"></param>
        /// <param name="offset"></param>
        /// <param name="container"></param>
        public DataChannelDto(byte[] buf, int offset, DomainDataRecord container, MediaRecord mediaRecord) : this() { DataChannel = DataChannelTdrMapper.FromBinary(buf, offset, container, mediaRecord); }


        // return the original underlying binary for this object
        public byte[] OriginalBinary
        {
            get { return DataChannel.OriginalBinary; }
            set { DataChannel.OriginalBinary = value; }
        }

        /// <summary>
        /// Xml representation of the data
        /// </summary>
        public XElement Xml { get { return DataChannelXmlMapper.ToXml(DataChannel); } }

        /// <summary>
        /// Binary representation of the data (not including any headers)
        /// </summary>
        public byte[] Binary { get { return DataChannelTdrMapper.ToBinary(DataChannel); } }

        /// <summary>
        /// List of BinaryDescriptors
        /// </summary>
        public List<BinaryDescriptor> Tdr { get { return DataChannelTdrMapper.GetBinaryDescriptor(DataChannel); } }

        /// <summary>
        /// Number of bytes composed of for the object.
        /// This has nothing to do with the bytes it originated from.
        /// </summary>
        public int TotalByteCount { get { return 8; } }

        /// <summary>
        /// List of display attributes
        /// </summary>
        public List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                var list = new List<DisplayAttribute>();
                // The section title carries the channel's unit description, so several channels
                // listed together show up as separate groups.
                var title = "Data Channel: " + DataChannelUnitType.GetDescription(DataChannel.DataChannelUnitType);

                list.Add(new DisplayAttribute(title, 1, "Data Channel Unit Type", DataChannel.DataChannelUnitType.ToString()));
                list.Add(new DisplayAttribute(title, 2, "Scalar", DataChannel.Scalar.ToString()));
                list.Add(new DisplayAttribute(title, 3, "ScalarType", String.Format("{0} ({1})", DataChannel.ScalarType, DataChannel.ScalarTypeString)));
                list.Add(new DisplayAttribute(title, 4, "DataType", String.Format("{0} ({1})", DataChannel.DataType, DataChannel.DataTypeString)));

                return list;
            }
        }

        public DataChannel DataChannel { get; set; }
    }
}
