using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.IO;
namespace Domain {
    #region Class EventTable
    /// <summary>
    /// This object represents the event table that's embedded in the BM2 file. This is a tree
    /// of the EventRecords that were written to the bm2 file.
    /// </summary>
    public class EventTable {
        #region Public Class Constants
        /// <summary>NameSpace for XML objects for event table file</summary>
        public static XNamespace Xns = "http://www.w3.org/2001/XMLSchema";

        /// <summary>
        /// Constant representing event table XML element name
        /// </summary>
        public const string XsdNameEventTable = "schema";

        /// <summary>
        /// Constant representing simple type XML element name
        /// </summary>
        public const string XsdNameSimpleType = "simpleType";

        /// <summary>
        /// Constant representing restriction XML element name
        /// </summary>
        public const string XsdNameRestriction = "restriction";
        #endregion

        #region Class Properties
        /// <summary>
        /// Gets or sets of array of event type information from the whole event table file.
        /// </summary>
        public Dictionary<UInt32, EventType> EventTypes { get; set; }
        #endregion

        #region Class Methods
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="EventTable"/> class.
        /// </summary>
        public EventTable() {
            this.EventTypes = new Dictionary<uint, EventType>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventTable"/> class.
        /// </summary>
        /// <param name="xml">XML element with node information about event records</param>
        public EventTable(XElement xml) : this() {
            // Expects the root schema to contain a simpleType with a restriction. If either is
            // absent, Element returns null and the next step throws.
            Xml = xml.Element(Xns + XsdNameSimpleType).Element(Xns + XsdNameRestriction);
        }
        #endregion

        #region Class Method Get
        /// <summary>
        /// Sets the XML element that is the root node of the XML
        /// </summary>
        public XElement Xml {
            set {
                EventType eventRecord;
                // Each enumeration child becomes one event type keyed by XidCode.
                foreach (XElement childEventRecord in value.Elements(Xns + "enumeration")) {
                    eventRecord = new EventType(childEventRecord);
                    try {
                        // A duplicate XidCode makes Add throw. It is rethrown with the event's
                        // name and an 8-digit hex code, and entries added earlier stay in the
                        // dictionary.
                        EventTypes.Add(eventRecord.XidCode, eventRecord);
                    } catch (Exception ex) {
                        throw new ApplicationException(string.Format("Error adding Event {0} ({1:X8})", eventRecord.EventName, eventRecord.XidCode), ex);
                    }
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Loads the table from an XSD file. The reader is closed only on success, so a parse error
        /// leaves it open.
        /// </summary>
        public static EventTable LoadXml(string path) {
            XmlReader xmlReader = XmlReader.Create(path);
            XElement xmlFile = XElement.Load(xmlReader);
            EventTable eventTable = new EventTable(xmlFile);
            xmlReader.Close();
            return eventTable;
        }
    }
    #endregion
}
