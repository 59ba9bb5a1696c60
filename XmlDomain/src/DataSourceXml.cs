/*
 * Writes and reads a single 16-bit data source value. When writing, the value sits inside a
 * DataSrc wrapper; when reading, it is looked for directly under the given parent first.
 */
using System;
using System.Xml.Linq;

namespace XmlDomain
{
    public class DataSourceXml : XmlBase
    {
        public const string XNameDataSrc = "DataSrc";
        public const string XNameIbpDataSrc = "IbpDataSrc";
        public const string XNameRespDataSrc = "RespDataSrc";
        public const string XNameHrDataSrc = "HrDataSrc";
        public const string XNameTempDataSrc = "TempDataSrc";
        public const string XNameRawDataSrc = "RawDataSrc";

        /// <summary>
        /// An empty DataSrc wrapper, for channels that carry no source value.
        /// </summary>
        public static XElement ToXml()
        {
            return ToXml(null, 0);
        }

        /// <summary>
        /// With a null name, the DataSrc element is left empty. Otherwise it holds one child named
        /// dataSrcName whose text is the value, e.g. ("HrDataSrc", 5) gives DataSrc containing
        /// HrDataSrc with text 5.
        /// </summary>
        public static XElement ToXml(XName dataSrcName, Int16 dataSrc)
        {
            XElement xDataSrc = new XElement(DataSourceXml.XNameDataSrc);
            if (dataSrcName != null)
            {
                xDataSrc.Add(new XElement(dataSrcName, dataSrc));
            }
            
            return xDataSrc;
        }

        public static short FromXml(XElement xml, string dataSrcName)
        {
            Int16 dataSrc = 0;

            // if this data source is packed into SI_DATA_SOURCE_RECORD_t
            XElement xDataSrc = xml.Element(dataSrcName);
            // A direct child wins over the DataSrc wrapper. Unparsable text in that child is
            // ignored and 0 is returned, while on the wrapper path Int16.Parse exceptions reach
            // the caller.
            if (xDataSrc != null)
            {
                try
                {
                    dataSrc = Int16.Parse(xDataSrc.Value);
                }
                catch
                {
                }
            }
            else 
            {
                xDataSrc = xml.Element(DataSourceXml.XNameDataSrc);
                dataSrc = Int16.Parse(DataSourceXml.GetValue(xDataSrc, dataSrcName, "0"));
            }

            return dataSrc;
        }
    }
}
