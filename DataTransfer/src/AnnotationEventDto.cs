/*
 * Wraps one AnnotationEvent domain record so it can be moved between the binary TDR layout, XML,
 * on-screen display attributes and CSV rows. Every constructor other than the parameterless one
 * fills the AnnotationEvent property, either directly or through the Xml or Binary setters, and
 * every other override reads that property, so it must be set before any of them is used. Binary
 * and Xml are not stored: each read rebuilds the output from AnnotationEvent through
 * AnnotationEventTdrMapper or AnnotationEventXmlMapper, and each write replaces AnnotationEvent
 * with a newly parsed record. CSV text depends on PartitionName and is produced only for the
 * MaintenanceLog and SystemLog partitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    /// <summary>
    /// Derived from the class DtoDataRecord
    /// </summary>
    public class AnnotationEventDto : DtoDataRecord
    {
        #region Dictionaries
        /// <summary>
        /// Backing store for TagTitleDictionary, shared by every instance of this class; it stays
        /// null until that property getter is first read.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;
        #endregion Dictionaries

        #region Properties
        /// <summary>
        /// The record every override reads; it is null after the parameterless constructor until a
        /// setter or mapper assigns it, and overrides such as DisplayName throw
        /// NullReferenceException until then.
        /// </summary>
        public AnnotationEvent AnnotationEvent { get; set; }
        #endregion Properties

        #region Overrides
        /// <summary>
        /// All DataRecord derived classes must return a valid DataRecord.
        /// </summary>
        public override DomainDataRecord DataRecord { get { return AnnotationEvent; } }
        /// <summary>
        /// Returns the data record class derived TagTitleDictionary
        /// </summary>
        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                // Built once on first use and reused afterwards; keys are tags and values are
                // their titles, and this map is what GetTitleForTag and GetTagForTitle hand to the
                // overloads that take a dictionary.
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<string, string>();
                    sTagTitleDictionary.Add("XidCode", "XID Code");
                    sTagTitleDictionary.Add("DevEvtCode", "Device Event Code");
                    sTagTitleDictionary.Add("TreatmentSummary", "Treatment Summary");
                    // The Payload tag maps to the title Payload 1, the same label
                    // DisplayAttributes uses for Payload1.
                    sTagTitleDictionary.Add("Payload", "Payload 1");
                }
                return sTagTitleDictionary;
            }
        }
        #endregion Overrides

        #region Ctor
        public AnnotationEventDto()
            : base()
        {

        }
        public AnnotationEventDto(AnnotationEvent annotationEvent)
            : this()
        {
            AnnotationEvent = annotationEvent;
        }
        /// <summary>
        /// Parses through the Xml setter, which reads MediaRecord as it stands at this point, since
        /// this constructor assigns none before the setter runs.
        /// </summary>
        public AnnotationEventDto(XElement xe)
            : this()
        {
            Xml = xe;
        }
        /// <summary>
        /// Parses through the Binary setter, which always starts at index 0 of buf.
        /// </summary>
        public AnnotationEventDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }
        /// <summary>
        /// Parses straight from the given offset, with no standard header object or MediaRecord,
        /// unlike the five-argument constructor.
        /// </summary>
        public AnnotationEventDto(byte[] buf, int offset)
            : this()
        {
            AnnotationEvent = AnnotationEventTdrMapper.FromBinary(buf, offset);
        }
        /// <summary>
        /// Used when the standard header has already been read: its StandardHeader and the
        /// MediaRecord go to the mapper together with buf and offset. FileOffset is stored first
        /// and is not passed to the mapper.
        /// </summary>
        public AnnotationEventDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            AnnotationEvent = AnnotationEventTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }
        #endregion Ctor

        #region Overrides
        public override string DisplayName { get { return AnnotationEvent.DisplayName; } }
        public override string GetTitleForTag(string tag)
        {
            return this.GetTitleForTag(TagTitleDictionary, tag);
        }
        public override string GetTagForTitle(string title)
        {
            return this.GetTagForTitle(TagTitleDictionary, title);
        }
        public override bool IsPartOfCase
        {
            get
            {
                // Narrows the base rule: an annotation counts toward a case only when the base
                // check passes and its partition is neither MaintenanceLog nor SystemLog. Because
                // && stops early, MediaRecord is read only when the base check is true, and it and
                // its Partition must then be non-null or this throws.
                return base.IsPartOfCase && MediaRecord.Partition.PartitionName != "MaintenanceLog" && MediaRecord.Partition.PartitionName != "SystemLog";
            }
        }
        public override byte[] OriginalBinary
        {
            get
            {
                return AnnotationEvent.OriginalBinary;
            }
            set
            {
                AnnotationEvent.OriginalBinary = value;
            }
        }
        public override XElement Xml
        {
            get
            {
                // Built fresh on every read from the current record and MediaRecord, so a change
                // to AnnotationEvent shows up in the next call.
                return AnnotationEventXmlMapper.ToXml(AnnotationEvent, MediaRecord);
            }
            set
            {
                // Replaces the whole AnnotationEvent instead of updating its fields, so a
                // reference held to the old record no longer follows this object.
                AnnotationEvent = AnnotationEventXmlMapper.FromXml(value, MediaRecord);
            }
        }
        public override byte[] Binary
        {
            get
            {
                return AnnotationEventTdrMapper.ToBinary(AnnotationEvent);
            }
            set
            {
                // Parsing always starts at index 0 of value; the offset constructor is the way to
                // read a record that sits inside a larger buffer.
                AnnotationEvent = AnnotationEventTdrMapper.FromBinary(value, 0);
            }
        }
        public override List<BinaryDescriptor> Tdr
        {
            get
            {
                return AnnotationEventTdrMapper.GetBinaryDescriptor(AnnotationEvent);
            }
        }
        public override int TotalByteCount
        {
            get
            {
                // The size is the standard header size plus a fixed 28 bytes and does not look at
                // AnnotationEvent, unlike DeviceConfigurationDto and NewCaseDto, which ask their
                // mapper for a per-record count.
                return StandardHeaderTdrMapper.TotalByteCount() + 28;
            }
        }
        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                // The second argument sets each entry's position within the Annotation Event
                // group, 1 to 8. The XID Code entry joins the event type's display name with the
                // raw code as eight uppercase hex digits, so a code of 255 shows as the name
                // followed by (0x000000FF).
                List<DisplayAttribute> retVal = new List<DisplayAttribute>()
                {
                    new DisplayAttribute("Annotation Event", 1, "Device Event Code", AnnotationEvent.DeviceEventCode.ToString()),
                    new DisplayAttribute("Annotation Event", 2, "XID Code", string.Format("{0} (0x{1:X8})", AnnotationEvent.RecordEventType.DisplayName, AnnotationEvent.XidCode)),

                    new DisplayAttribute("Annotation Event", 3, "Access Level", AnnotationEvent.AccessLevel.ToString()),
                    new DisplayAttribute("Annotation Event", 4, "Treatment Summary", AnnotationEvent.TreatmentSummary.ToString()),
                    new DisplayAttribute("Annotation Event", 5, "Payload 1", AnnotationEvent.Payload1.ToString()),
                    new DisplayAttribute("Annotation Event", 6, "Payload 2", AnnotationEvent.Payload2.ToString()),
                    new DisplayAttribute("Annotation Event", 7, "Payload 3", AnnotationEvent.Payload3.ToString()),
                    new DisplayAttribute("Annotation Event", 8, "Payload 4", AnnotationEvent.Payload4.ToString()),
                };
                return retVal;

            }
        }
        public override string CsvHeader
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Any other partition gets an empty header, matching the empty string Csv returns
                // for it; each non-empty header ends with a newline.
                if (PartitionName == "MaintenanceLog")
                {
                    sb.Append(string.Format("{0},", "TdrRecVer"));
                    sb.Append(string.Format("{0},", "DevDateTime"));
                    sb.Append(string.Format("{0},", "ElapsedTime"));
                    sb.Append(string.Format("{0},", "MsecTime"));
                    sb.Append(string.Format("{0},", "TestType"));
                    // Gives the column TestTypeDescription, placed directly after TestType.
                    sb.Append(string.Format("{0}Description,", "TestType"));
                    sb.Append(string.Format("{0},", "TestStat"));
                    sb.Append(string.Format("{0},", "DevStatCode"));
                    sb.Append(string.Format("{0},", "XidCode"));
                    sb.Append(string.Format("{0},", "TestSet"));
                    sb.Append(string.Format("{0},", "TestsPassed"));
                    sb.Append(string.Format("{0},", "TestsFailed"));
                    sb.Append(string.Format("{0} 1,", "TestData"));
                    sb.Append(string.Format("{0} 2,", "TestData"));
                    sb.Append(string.Format("{0} 3,", "TestData"));
                    // The last column is written without a trailing comma.
                    sb.Append(string.Format("{0} 4", "TestData"));
                    sb.Append(Environment.NewLine);
                }
                else if (PartitionName == "SystemLog")
                {
                    // SystemLog rows start with the event name before the timestamp columns that
                    // both layouts share.
                    sb.Append(string.Format("EventName,"));
                    sb.Append(string.Format("{0},", "TdrRecVer"));
                    sb.Append(string.Format("{0},", "DevDateTime"));
                    sb.Append(string.Format("{0},", "ElapsedTime"));
                    sb.Append(string.Format("{0},", "MsecTime"));
                    sb.Append(string.Format("{0},", "TaskOfExecution"));
                    sb.Append(string.Format("{0},", "CodeVal"));
                    sb.Append(string.Format("{0},", "CodeCat"));
                    sb.Append(string.Format("{0} 1,", "Data"));
                    sb.Append(string.Format("{0} 2,", "Data"));
                    sb.Append(string.Format("{0},", "File"));
                    sb.Append(string.Format("{0},", "Line"));
                    sb.Append(string.Format("{0},", "SwVer"));
                    sb.Append(Environment.NewLine);
                }

                return sb.ToString();
            }
        }
        public override string Csv
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                // Values are written in the same order as the MaintenanceLog header, and columns
                // this record has no data for are written as empty fields.
                if (PartitionName == "MaintenanceLog")
                {
                    sb.Append(string.Format("{0},", AnnotationEvent.Header.RecordVersion));                                 // TdrRecVer
                    sb.Append(string.Format("{0},", AnnotationEvent.Header.LocalDateTime));                                 // DevDateTime
                    sb.Append(string.Format("{0},", AnnotationEvent.Header.ElapsedTime));                                   // ElapsedTime
                    sb.Append(string.Format("{0},", AnnotationEvent.Header.MillisecondMarker));                             // MsecTime
                    // Each comma closes one empty field, which keeps the XidCode and payload
                    // values under their header columns.
                    sb.Append(string.Format(",,,,"));                                                                       // TestType, Description, TestStat, DevStatCode
                    sb.Append(string.Format("{0},", AnnotationEvent.XidCode));                                              // XidCode
                    sb.Append(string.Format(",,,"));                                                                        // TestSet, TestsPassed, TestsFailed
                    sb.Append(string.Format("{0},", AnnotationEvent.Payload1));                                             // TestData 1
                    sb.Append(string.Format("{0},", AnnotationEvent.Payload2));                                             // TestData 2
                    sb.Append(string.Format("{0},", AnnotationEvent.Payload3));                                             // TestData 3
                    sb.Append(string.Format("{0},", AnnotationEvent.Payload4));                                             // TestData 4
                    sb.Append(Environment.NewLine);
                }
                else if (PartitionName == "SystemLog")
                {
                    // DisplayName here is the override above, so the value comes from
                    // AnnotationEvent.DisplayName.
                    sb.Append(string.Format("{0},", DisplayName));                                 // EventName,
                    sb.Append(string.Format("{0},", AnnotationEvent.Header.RecordVersion));                                 // TdrRecVer
                    sb.Append(string.Format("{0},", AnnotationEvent.Header.LocalDateTime));                                 // DevDateTime
                    sb.Append(string.Format("{0},", AnnotationEvent.Header.ElapsedTime));                                   // ElapsedTime
                    sb.Append(string.Format("{0},", AnnotationEvent.Header.MillisecondMarker));                             // MsecTime
                    sb.Append(string.Format(",,,,,,,,,,,,"));                                                               // TaskOfExecution, CodeVal, CodeCat
                    // Data 1, Data 2, File, Line, SwVer
                    sb.Append(Environment.NewLine);
                }
                // Empty for any partition other than MaintenanceLog and SystemLog.
                return sb.ToString();
            }
        }
        #endregion Overrides
    }
}
