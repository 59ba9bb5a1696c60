using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;

using Domain;
using XmlDomain;
using TdrDomain;
using DataTransfer;

namespace DataTransfer
{
    /// <summary>
    /// The DefibEventDto represents the DefibEvent record defined for TDR.
    /// </summary>
    public class DefibEventDto : DtoDataRecord
    {
        /// <summary>
        /// Gets or sets a reference to the DefibEvent describing this record.
        /// </summary>
        public DefibEvent DefibEvent { get; set; }

        /// <summary>
        /// Gets a reference to the DefibEvent describing this record.
        /// </summary>
        public override DomainDataRecord DataRecord
        {
            get { return DefibEvent; }
        }

        /// <summary>
        /// Built lazily on first use and shared by all instances; the null check is not
        /// synchronized, so two threads may both build it and one copy is discarded.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary = null;

        /// <summary>
        /// Utility dictionary for tag names from XML and corresponding titles.
        /// </summary>
        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    // Keys are the XML tag names and values are the display titles, which must
                    // match the titles used in DisplayAttributes for tag/title lookups to
                    // round-trip.
                    sTagTitleDictionary = new Dictionary<string, string>();
                    sTagTitleDictionary.Add("State", "State");
                    sTagTitleDictionary.Add("NotificationCode", "Notification Code");
                    sTagTitleDictionary.Add("StatCode", "Status Code");
                    sTagTitleDictionary.Add("CurrEnergy", "Current Energy");
                    sTagTitleDictionary.Add("SelEnergy", "Selected Energy");
                    sTagTitleDictionary.Add("ModeFlags", "Mode Flags");
                    sTagTitleDictionary.Add("PaddleType", "Paddle Type");
                    sTagTitleDictionary.Add("PacerRate", "Pacer Rate");
                    sTagTitleDictionary.Add("PacerCurrent", "Pacer Current");
                    sTagTitleDictionary.Add("Impedance", "Impedance");
                }
                return sTagTitleDictionary;
            }
        }

        public DefibEventDto() : base()
        { }

        public DefibEventDto(DefibEvent defibEvent) : this()
        {
            DefibEvent = defibEvent;
        }

        /// <summary>
        /// Assigning Xml runs the XML mapper setter, so construction from XML replaces DefibEvent
        /// with the parsed record.
        /// </summary>
        public DefibEventDto(XElement xe) : this()
        {
            Xml = xe;
        }

        public DefibEventDto(byte[] buf) : this()
        {
            Binary = buf;
        }

        /// <summary>
        /// This overload decodes header and body from the same offset and records no file offset or
        /// media record.
        /// </summary>
        public DefibEventDto(byte[] buf, int offset) : this()
        {
            DefibEvent = DefibEventTdrMapper.FromBinary(buf, offset);
        }

        public DefibEventDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord) : this()
        {
            FileOffset = fileOffset;
            DefibEvent = DefibEventTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }

        public override bool IsPartOfCase
        {
            // Defib events are reported as not belonging to a case, even though the factory
            // attaches a case to them.
            get { return false; }
        }

        public override string DisplayName
        {
            // Throws if DefibEvent is null, for example when the DTO was made with the
            // parameterless constructor.
            get { return "Defib Event Notification " + DefibEvent.NotificationCode; }
        }

        /// <summary>
        /// Part of the IDtoObject interface.
        /// </summary>
        public override string GetTitleForTag(string tag)
        {
            return GetTitleForTag(TagTitleDictionary, tag);
        }

        /// <summary>
        /// Part of the IDtoObject interface.
        /// </summary>
        public override string GetTagForTitle(string title)
        {
            return GetTagForTitle(TagTitleDictionary, title);
        }

        /// <summary>
        /// Returns the byte array from which the embedded domain object was deserialized from.
        /// </summary>
        public override byte[] OriginalBinary
        {
            get { return DefibEvent.OriginalBinary; }
            set { DefibEvent.OriginalBinary = value; }
        }

        /// <summary>
        /// Gets and sets an XML projection of the underlying data element.
        /// </summary>
        public override XElement Xml
        {
            get { return DefibEventXmlMapper.ToXml(DefibEvent, MediaRecord); }
            // MediaRecord is read at the time of assignment; in the XElement constructor it is
            // whatever the base constructor left.
            set { DefibEvent = DefibEventXmlMapper.FromXml(value, MediaRecord); }
        }

        /// <summary>
        /// Gets and sets a byte[] projection of the underlying data element.
        /// </summary>
        public override byte[] Binary
        {
            get { return DefibEventTdrMapper.ToBinary(DefibEvent); }
            // Binary input is always decoded from offset 0, so the array must start with the
            // standard header.
            set { DefibEvent = DefibEventTdrMapper.FromBinary(value, 0); }
        }

        /// <summary>
        /// Gets and sets an projection of the underlying data element as a list of binary fragments.
        /// </summary>
        public override List<BinaryDescriptor> Tdr
        {
            get { return DefibEventTdrMapper.GetBinaryDescriptor(DefibEvent); }
        }

        /// <summary>
        /// Gets the total number of bytes for this TDR binary data record.<br/>
        /// Includes the header and all parts of this record.
        /// </summary>
        public override int TotalByteCount
        {
            // The defib body has a fixed size of 20 bytes after the standard header, so
            // TotalByteCount does not depend on field values.
            get { return StandardHeaderTdrMapper.TotalByteCount() + 20; }
        }

        /// <summary>
        /// Gets a list of data structures with attributes, names and values for this DTO.
        /// </summary>
        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                // The order numbers set display order independently of list order, so Current
                // Energy (2) shows before Notification Code (3).
                return new List<DisplayAttribute> {
                    new DisplayAttribute("Defib Event", 1, "State", DefibEvent.State.ToString()),
                    new DisplayAttribute("Defib Event", 3, "Notification Code", DefibEvent.NotificationCode.ToString()),
                    new DisplayAttribute("Defib Event", 5, "Status Code", DefibEvent.StatusCode.ToString()),
                    new DisplayAttribute("Defib Event", 2, "Current Energy", string.Format("{0} J", DefibEvent.CurrentEnergy)),
                    new DisplayAttribute("Defib Event", 4, "Selected Energy", string.Format("{0} J", DefibEvent.SelectedEnergy)),
                    new DisplayAttribute("Defib Event", 7, "Mode Flags", string.Format("{0:X4}", DefibEvent.ModeFlags)),
                    new DisplayAttribute("Defib Event", 9, "Paddle Type", string.Format("{0} ({1})", DefibEvent.PaddleType, Ecg12Lead.CableIdString(DefibEvent.PaddleType))),
                    new DisplayAttribute("Defib Event", 6, "Pacer Rate", string.Format("{0} ppm", DefibEvent.PacerRate)),
                    new DisplayAttribute("Defib Event", 8, "Pacer Current", string.Format("{0} mA", DefibEvent.PacerCurrent)),
                    new DisplayAttribute("Defib Event", 10, "Impedance", string.Format("{0} Ω", DefibEvent.Impedance)),
                };
            }
        }

        /// <summary>
        /// Gets the header line corresponding to the CSV content this DTO provides.
        /// </summary>
        public override string CsvHeader
        {
            get
            {
                // Column order must match Csv exactly; both end every field, including the last,
                // with a comma before the newline.
                StringBuilder buf = new StringBuilder();
                buf.Append(string.Format("{0},", "RecordId"));
                buf.Append(string.Format("{0},", "TdrRecVer"));
                buf.Append(string.Format("{0},", "DevDateTime"));
                buf.Append(string.Format("{0},", "ElapsedTime"));
                buf.Append(string.Format("{0},", "MsecTime"));
                
                buf.Append(string.Format("{0},", "State"));
                buf.Append(string.Format("{0},", "NotificationCode"));
                buf.Append(string.Format("{0},", "StatCode"));
                buf.Append(string.Format("{0},", "CurrEnergy"));
                buf.Append(string.Format("{0},", "SelEnergy"));
                buf.Append(string.Format("{0},", "ModeFlags"));
                buf.Append(string.Format("{0},", "PaddleType"));
                // Produces the column name PaddleTypeDescription for the quoted cable text in each
                // row.
                buf.Append(string.Format("{0}Description,", "PaddleType"));
                buf.Append(string.Format("{0},", "PacerRate"));
                buf.Append(string.Format("{0},", "PacerCurrent"));
                buf.Append(string.Format("{0},", "Impedance"));
                buf.Append(Environment.NewLine);
                return buf.ToString();
            }
        }
        
        /// <summary>
        /// Gets the CSV content this DTO provides.
        /// </summary>
        public override string Csv
        {
            get
            {
                StringBuilder buf = new StringBuilder();
                buf.Append(string.Format("{0},", DefibEvent.Header.RecordId));
                buf.Append(string.Format("{0},", DefibEvent.Header.RecordVersion));
                // The header fields make up the five columns RecordId to MsecTime; the CSV header
                // names them TdrRecVer and DevDateTime rather than by property name.
                buf.Append(string.Format("{0},", DefibEvent.Header.LocalDateTime));
                buf.Append(string.Format("{0},", DefibEvent.Header.ElapsedTime));
                buf.Append(string.Format("{0},", DefibEvent.Header.MillisecondMarker));
                
                buf.Append(string.Format("{0},", DefibEvent.State));
                buf.Append(string.Format("{0},", DefibEvent.NotificationCode));
                buf.Append(string.Format("{0},", DefibEvent.StatusCode));
                buf.Append(string.Format("{0},", DefibEvent.CurrentEnergy));
                buf.Append(string.Format("{0},", DefibEvent.SelectedEnergy));
                buf.Append(string.Format("{0},", DefibEvent.ModeFlags));
                buf.Append(string.Format("{0},", DefibEvent.PaddleType));
                // The description is quoted because its text may contain commas; the other fields
                // are written unquoted.
                buf.Append(string.Format("\"{0}\",", Ecg12Lead.CableIdString(DefibEvent.PaddleType)));
                buf.Append(string.Format("{0},", DefibEvent.PacerRate));
                buf.Append(string.Format("{0},", DefibEvent.PacerCurrent));
                buf.Append(string.Format("{0},", DefibEvent.Impedance));
                buf.Append(Environment.NewLine);
                return buf.ToString();
            }
        }
    }
}
