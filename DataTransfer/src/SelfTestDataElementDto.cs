using System;
using System.Collections.Generic;
using System.Linq;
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
    public class SelfTestDataElementDto : DtoBase
    {
        /// <summary>
        /// Shared, lazily built map; it is public so containing records can look up self-test tags.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;

        public static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    // The Add calls below go back through the property, which depends on this
                    // assignment coming first to avoid recursion.
                    sTagTitleDictionary = new Dictionary<string, string>();

                    TagTitleDictionary.Add("TestType", "Test ID");
                    TagTitleDictionary.Add("TestStat", "Test Status");
                    TagTitleDictionary.Add("DevStatCode", "Device Status Code");
                    TagTitleDictionary.Add("XidCode", "XID Code");
                    TagTitleDictionary.Add("TestSet", "Test Set");
                    // Here the titles equal the tags with no spaces, unlike the "Tests Passed"
                    // labels used in DisplayAttributes.
                    TagTitleDictionary.Add("TestsPassed", "TestsPassed");
                    TagTitleDictionary.Add("TestsFailed", "TestsFailed");
                    // Only the first test data field has a tag entry.
                    TagTitleDictionary.Add("TestData", "Test Data 1");
                }
                return sTagTitleDictionary;
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SelfTestDataElementDto() { }

        /// <summary>
        /// Constructor that allows a SelfTestDataElement to be passed in.
        /// </summary>
        /// <param name="selfTestDataElement"></param>
        public SelfTestDataElementDto(SelfTestDataElement selfTestDataElement) : this() { SelfTestDataElement = selfTestDataElement; }

        /// <summary>
        /// Constructor to take a byte array, and an offset. Does not set the public Binary property,
        /// but instead sets the SelfTestDataElement.
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="mediaRecord"></param>
        /// <param name="offset"></param>
        /// <param name="container"></param>
        public SelfTestDataElementDto(byte[] buf, int offset, DomainDataRecord container, MediaRecord mediaRecord) : this() { SelfTestDataElement = SelfTestDataElementTdrMapper.FromBinary(buf, offset, container, mediaRecord); }


        // return the original underlying binary for this object
        public byte[] OriginalBinary
        {
            get { return SelfTestDataElement.OriginalBinary; }
            set { SelfTestDataElement.OriginalBinary = value; }
        }

        /// <summary>
        /// Xml representation of the data
        /// </summary>
        public XElement Xml { get { return SelfTestDataElementXmlMapper.ToXml(SelfTestDataElement); } }

        /// <summary>
        /// Binary representation of the data (not including any headers)
        /// </summary>
        public byte[] Binary { get { return SelfTestDataElementTdrMapper.ToBinary(SelfTestDataElement); } }

        /// <summary>
        /// List of BinaryDescriptors
        /// </summary>
        public List<BinaryDescriptor> Tdr { get { return SelfTestDataElementTdrMapper.GetBinaryDescriptor(SelfTestDataElement); } }

        /// <summary>
        /// Number of bytes composed of for the object.
        /// This has nothing to do with the bytes it originated from.
        /// </summary>
        public int TotalByteCount { get { return SelfTestDataElementTdrMapper.ByteCount(SelfTestDataElement.Container); } }

        /// <summary>
        /// List of display attributes
        /// </summary>
        public List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                var list = new List<DisplayAttribute>();

                // set up some string titles for display attribute list
                var indent = "Self Test for " + SelfTestDataElement.GetTestName(SelfTestDataElement);

                // display attributes
                list.Add(new DisplayAttribute(indent, 1, "Test ID", SelfTestDataElement.TestId.ToString()));
                list.Add(new DisplayAttribute(indent, 3, "Test Status", SelfTestDataElement.TestStatus.ToString()));
                list.Add(new DisplayAttribute(indent, 4, "Device Status Code", SelfTestDataElement.DeviceStatusCode.ToString()));
                // Code and bitmask fields are printed as 8-digit hex, e.g. 5 becomes 0x00000005.
                list.Add(new DisplayAttribute(indent, 5, "XID Code", String.Format("0x{0:X8}", SelfTestDataElement.XidCode)));
                list.Add(new DisplayAttribute(indent, 7, "Test Set", String.Format("0x{0:X8}", SelfTestDataElement.TestSet)));
                list.Add(new DisplayAttribute(indent, 9, "Tests Passed", String.Format("0x{0:X8}", SelfTestDataElement.TestsPassed)));
                list.Add(new DisplayAttribute(indent, 11, "Tests Failed", String.Format("0x{0:X8}", SelfTestDataElement.TestsFailed)));
                // The test data rows take the even ordinals so they form a second column beside
                // the hex fields; ordinal 2 is left unused.
                list.Add(new DisplayAttribute(indent, 6, "Test Data 1", SelfTestDataElement.TestData1.ToString()));
                list.Add(new DisplayAttribute(indent, 8, "Test Data 2", SelfTestDataElement.TestData2.ToString()));
                list.Add(new DisplayAttribute(indent, 10, "Test Data 3", SelfTestDataElement.TestData3.ToString()));
                list.Add(new DisplayAttribute(indent, 12, "Test Data 4", SelfTestDataElement.TestData4.ToString()));

                return list;
            }
        }

        public SelfTestDataElement SelfTestDataElement { get; set; }
    }
}
