/*
 * DTO for system log records. It wraps a SystemLog and converts it on every access: to and from
 * binary with SystemLogTdrMapper, and to and from XML with SystemLogXmlMapper. Nothing is cached,
 * so each getter rebuilds its output from the current SystemLog, and each setter replaces the
 * whole SystemLog. It extends the lead data tag/title table with the system log fields. It also
 * supplies display attributes and a CSV header and row, whose sixteen columns must stay in the
 * same order.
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
    public class SystemLogDto : DtoDataRecord
    {
        public SystemLog SystemLog { get; set; }

        public override DomainDataRecord DataRecord
        {
            get { return SystemLog; }
        }



        /// <summary>
        /// Built on first use from a copy of LeadDataDto's table plus the system log tags.
        /// Dictionary.Add throws if one of these tags already exists in the copied table.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;
        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    // The copy means the additions below do not change LeadDataDto's shared
                    // dictionary.
                    sTagTitleDictionary = new Dictionary<string, string>(LeadDataDto.TagTitleDictionary);
                    sTagTitleDictionary.Add("TaskOfExecution", "Task Of Execution");
                    // CodeVal and CodeCat share one title, and so do the four version parts. A
                    // title lookup for these returns only one of the tags.
                    sTagTitleDictionary.Add("CodeVal", "Error Code");
                    sTagTitleDictionary.Add("CodeCat", "Error Code");
                    sTagTitleDictionary.Add("Data", "Error Data 1");
                    sTagTitleDictionary.Add("File", "File");
                    sTagTitleDictionary.Add("Line", "Line");
                    sTagTitleDictionary.Add("Major", "Software Version Number");
                    sTagTitleDictionary.Add("Minor", "Software Version Number");
                    sTagTitleDictionary.Add("Rev", "Software Version Number");
                    sTagTitleDictionary.Add("Bld", "Software Version Number");
                    sTagTitleDictionary.Add("Debug", "Debug 1");
                }
                return sTagTitleDictionary;
            }
        }

        public SystemLogDto()
        {
        }

        public SystemLogDto(SystemLog systemLog)
            : this()
        {
            this.SystemLog = systemLog;
        }

        public SystemLogDto(XElement xe)
            : this()
        {
            Xml = xe;
        }

        /// <summary>
        /// Parses from offset 0, through the Binary setter.
        /// </summary>
        public SystemLogDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }

        /// <summary>
        /// This overload parses without a standard header or media record.
        /// </summary>
        public SystemLogDto(byte[] buf, int offset)
            : this()
        {
            SystemLog = SystemLogTdrMapper.FromBinary(buf, offset);
        }

        /// <summary>
        /// Uses the header already decoded from the file, and records where the record sits in the
        /// file.
        /// </summary>
        public SystemLogDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            SystemLog = SystemLogTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }

        /// <summary>
        /// Overrides the base default of true.
        /// </summary>
        public override bool IsPartOfCase { get { return false; } }

        public override string GetTitleForTag(string tag)
        {
            return GetTitleForTag(TagTitleDictionary, tag);
        }

        public override string GetTagForTitle(string title)
        {
            return GetTagForTitle(TagTitleDictionary, title);
        }
        public override string DisplayName
        {
            get
            {
                // For example, a task "TaskA" with error code 12 gives "TaskA - Error 12".
                return SystemLog.TaskOfExecution + " - Error " + SystemLog.ErrorCodeValue;
            }
        }

        public override byte[] OriginalBinary
        {
            get { return SystemLog.OriginalBinary; }
            set { SystemLog.OriginalBinary = value; }
        }

        public override XElement Xml
        {
            get
            {
                return SystemLogXmlMapper.ToXml(SystemLog, MediaRecord);
            }
            set
            {
                // Replaces the whole SystemLog. Passing MediaRecord creates an empty media record
                // if none was set.
                SystemLog = SystemLogXmlMapper.FromXml(value, MediaRecord);
            }
        }

        public override XElement XmlDisplay
        {
            get
            {
                return SystemLogXmlMapper.ToXml(SystemLog, MediaRecord);
            }
        }

        public override byte[] Binary
        {
            get
            {
                return SystemLogTdrMapper.ToBinary(SystemLog);
            }
            set
            {
                // Parses from offset 0 with no header or media record, unlike the header-based
                // constructor.
                SystemLog = SystemLogTdrMapper.FromBinary(value, 0);
            }
        }
        public override byte[] BinaryDisplay
        {
            get
            {
                return SystemLogTdrMapper.ToBinary(SystemLog);
            }
        }

        public override List<BinaryDescriptor> Tdr
        {
            get
            {
                return SystemLogTdrMapper.GetBinaryDescriptor(SystemLog);
            }
        }

        public override int TotalByteCount
        {
            get { return SystemLogTdrMapper.TotalByteCount(SystemLog); }
        }

        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                // Each attribute carries its own index, and they are added out of index order.
                // Index 7 appears only for newer records.
                List<DisplayAttribute> displayAttributes = new List<DisplayAttribute>();
                displayAttributes.Add(new DisplayAttribute("System Log", 1, "Task Of Execution", SystemLog.TaskOfExecution));
                displayAttributes.Add(new DisplayAttribute("System Log", 2, "Error Code Value/Category", String.Format("{0} / {1}", SystemLog.ErrorCodeValue, SystemLog.ErrorCodeCategory)));
                displayAttributes.Add(new DisplayAttribute("System Log", 4, "Error Data 1", SystemLog.ErrorData1.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Log", 6, "Error Data 2", SystemLog.ErrorData2.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Log", 8, "Debug 1", SystemLog.Debug1.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Log", 10, "Debug 2", SystemLog.Debug2.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Log", 3, "File", SystemLog.File));
                displayAttributes.Add(new DisplayAttribute("System Log", 5, "Line", SystemLog.Line.ToString()));

                ConversionUtil.GetBytes(SystemLog.SoftwareVersionNumber);
                // The split software version appears only when the record version is 2 or higher.
                if (SystemLog.Header.RecordVersion > 1)
                {
                    displayAttributes.Add(new DisplayAttribute("System Log", 7, "Software Version Number", 
                        String.Format("{0:D2}.{1:D2}.{2:D2}.{3:D2}",
                        SystemLog.SoftwareVersionMajor, SystemLog.SoftwareVersionMinor, SystemLog.SoftwareVersionRevision, SystemLog.SoftwareVersionBuild)));
                }
                return displayAttributes;
            }
        }

        /// <summary>
        /// Sixteen comma-terminated columns, each matching a field written by Csv in the same
        /// order. Every line therefore ends with a trailing comma before the newline.
        /// </summary>
        public override string CsvHeader
        {
            get
            {
                StringBuilder header = new StringBuilder();
                header.Append("EventName,");
                header.Append(String.Format("{0},", "RecordId"));
                header.Append(String.Format("{0},", "TdrRecVer"));
                header.Append(String.Format("{0},", "DevDateTime"));
                header.Append(String.Format("{0},", "ElapsedTime"));
                header.Append(String.Format("{0},", "MsecTime"));
                header.Append(String.Format("{0},", "TaskOfExecution"));
                header.Append(String.Format("{0},", "CodeVal"));
                header.Append(String.Format("{0},", "CodeCat"));
                header.Append(String.Format("{0} 1,", "Data"));
                header.Append(String.Format("{0} 2,", "Data"));
                header.Append(String.Format("{0},", "File"));
                header.Append(String.Format("{0},", "Line"));
                header.Append(String.Format("{0} 1,", "Debug"));
                header.Append(String.Format("{0} 2,", "Debug"));
                header.Append(String.Format("{0},", "SwVer"));
                header.Append(Environment.NewLine);

                return header.ToString();
            }
        }
        public override string Csv
        {
            get 
            {
                StringBuilder o = new StringBuilder();
                // The first column uses the domain record's DisplayName, not this DTO's
                // task-and-error override.
                o.Append(String.Format("{0},", SystemLog.DisplayName));
                o.Append(String.Format("{0},", SystemLog.Header.RecordId));
                o.Append(String.Format("{0},", SystemLog.Header.RecordVersion));
                o.Append(String.Format("{0},", SystemLog.Header.LocalDateTime));
                o.Append(String.Format("{0},", SystemLog.Header.ElapsedTime));
                o.Append(String.Format("{0},", SystemLog.Header.MillisecondMarker));
                // Quoted so that commas inside the task text stay in one field. File is quoted for
                // the same reason.
                o.Append(String.Format("\"{0}\",", SystemLog.TaskOfExecution));
                o.Append(String.Format("{0},", SystemLog.ErrorCodeValue));
                o.Append(String.Format("{0},", SystemLog.ErrorCodeCategory));
                o.Append(String.Format("{0},", SystemLog.ErrorData1));
                o.Append(String.Format("{0},", SystemLog.ErrorData2));
                o.Append(String.Format("\"{0}\",", SystemLog.File));
                o.Append(String.Format("{0},", SystemLog.Line));
                o.Append(String.Format("{0},", SystemLog.Debug1));
                o.Append(String.Format("{0},", SystemLog.Debug2));
                o.Append(String.Format("{0}.{1}.{2}.{3},", SystemLog.SoftwareVersionMajor, SystemLog.SoftwareVersionMinor, SystemLog.SoftwareVersionRevision, SystemLog.SoftwareVersionBuild));
                o.Append(Environment.NewLine);

                return o.ToString();

            }

        }

    }
}
