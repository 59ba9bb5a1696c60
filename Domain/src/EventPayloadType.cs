/*
 * Describes one event payload: its internal name, display name and DataTypeEnum. It can be built
 * directly or loaded from an XML element whose PayloadName, DisplayName and DataTypeName children
 * set those values. ByteCount turns the data type into a field width.
 */
using System;
using System.Xml.Linq;

namespace Domain
{
    public class EventPayloadType
    {
        public const String XNameEventPayloadType   = "EventPayloadType";
        /// <summary>
        /// Names of the child elements that the Xml setter reads.
        /// </summary>
        public const String XNameEventPayloadName   = "PayloadName";
        public const String XNameEventDisplayName   = "DisplayName";
        public const String XNameEventDataTypeName  = "DataTypeName";


        public String PayloadName
        {
            get;
            set;
        }
        
        public String DisplayName
        {
            get;
            set;
        }
        
        public DataTypeEnum DataType
        {
            get;
            set;
        }

        public EventPayloadType() : base()
        {
        }

        public EventPayloadType(XElement xml): this()
        {
            this.Xml = xml;
        }
        
        public EventPayloadType(String payloadName, DataTypeEnum dataType) : this()
        {
            this.PayloadName = payloadName;
            this.DataType = dataType;
        }

        public String DataTypeName
        {
            get{return Enum.GetName(typeof(DataTypeEnum), this.DataType);}
            // Parsing ignores case; a name that matches no DataTypeEnum member makes Enum.Parse
            // throw ArgumentException.
            set{this.DataType = (DataTypeEnum)Enum.Parse(typeof(DataTypeEnum), value, /* ignoreCase */true);}
        }

        public UInt16 ByteCount
        {
            get
            {
                UInt16 byteCount = 0;

                // Example: uint24Data gives 3; any data type not listed leaves the width at 0.
                switch (this.DataType)
                {
                    case DataTypeEnum.int16Data:
                    case DataTypeEnum.uint16Data:
                        byteCount = 2;
                        break;
                    case DataTypeEnum.int24Data:
                    case DataTypeEnum.uint24Data:
                        byteCount = 3;
                        break;
                    case DataTypeEnum.int32Data:
                    case DataTypeEnum.uint32Data:
                        byteCount = 4;
                        break;
                }

                return byteCount;
            }
        }

        public XElement Xml
        {
            // Write-only. Each named child must exist, otherwise Element returns null and reading
            // Value throws.
            set
            {
                this.PayloadName = value.Element(XNameEventPayloadName).Value;
                this.DisplayName = value.Element(XNameEventDisplayName).Value;
                // Goes through the DataTypeName setter, so the XML text is parsed into DataType
                // case-insensitively.
                this.DataTypeName = value.Element(XNameEventDataTypeName).Value;
            }
        }
    }
}
