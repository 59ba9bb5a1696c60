using System;
using System.Globalization;
using System.Xml.Linq;

namespace Domain {
    /// <summary>
    /// One event of the event table: an XSD enumeration whose value is the event name, whose
    /// documentation is the display name and whose appinfo holds the XID code (hex) and the
    /// category.
    /// </summary>
    public class EventType {
        public UInt32 XidCode { get; set; }

        public string EventName { get; set; }

        public string DisplayName { get; set; }

        public string Category { get; set; }

        /// <summary>
        /// True for an XID code that the event table does not hold.
        /// </summary>
        public bool Unknown { get; set; }

        /// <summary>
        /// Reads an enumeration element of the event table.
        /// </summary>
        public EventType(XElement xml) {
            EventName = (string)xml.Attribute("value");
            XElement annotation = xml.Element(EventTable.Xns + "annotation");
            XElement appInfo = annotation != null ? annotation.Element(EventTable.Xns + "appinfo") : null;
            string documentation = annotation != null ? (string)annotation.Element(EventTable.Xns + "documentation") : null;
            DisplayName = String.IsNullOrEmpty(documentation) ? EventName : documentation.Trim();
            if (appInfo != null) {
                string xid = ((string)appInfo.Element("XidCode") ?? "0").Trim();
                if (xid.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) {
                    xid = xid.Substring(2);
                }
                XidCode = UInt32.Parse(xid, NumberStyles.HexNumber);
                Category = ((string)appInfo.Element("Category") ?? String.Empty).Trim();
            } else {
                Category = String.Empty;
            }
        }

        /// <summary>
        /// An event known only by its XID code.
        /// </summary>
        public EventType(UInt32 xidCode, bool unknown) {
            XidCode = xidCode;
            Unknown = unknown;
            EventName = String.Format("{0:X8}", xidCode);
            DisplayName = String.Format("Unknown Event {0:X8}", xidCode);
            Category = String.Empty;
        }
    }
}
