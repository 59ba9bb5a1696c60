using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    /// <summary>
    /// This class is used to move data between the client code and the domain model. This
    /// particular class is designed to hold a Case Summary data record.
    /// </summary>
    /// <remarks>
    /// See the documentation in <see cref="ClientCommands">ClientCommands</see> for
    /// more information.
    /// </remarks>
    public class CaseSummaryDto : DtoDataRecord
    {
        /// <summary>
        /// Built lazily on first read and shared by every instance. It extends a copy of the lead
        /// data titles, and Add throws on a duplicate tag.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary = null;

        /// <summary>
        /// This property is used by the <see cref="DataBindStreamDestination">DataBindStreamDestination</see>
        /// to get access to the associated 'domain' object.
        /// </summary>
        public CaseSummary CaseSummary { get; set; }

        /// <summary>
        /// This provides the caller with the underlying domain object.
        /// </summary>
        public override DomainDataRecord DataRecord
        {
            get
            {
                return CaseSummary;
            }
        }

        /// <summary>
        /// This provides the caller with the lookup for tags.
        /// </summary>
        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<string, string>(LeadDataDto.TagTitleDictionary);
                    sTagTitleDictionary.Add("StartTime", "Case Start Time");
                    sTagTitleDictionary.Add("ShockCnt", "Shock Counter");
                    sTagTitleDictionary.Add("TrendCnt", "Number Of Trend Events");
                    sTagTitleDictionary.Add("TreatmentSummEvtCnt", "TreatmentSummary Event Count");
                    sTagTitleDictionary.Add("TwelveLeadCnt", "TwelveLeadEventCount");
                    sTagTitleDictionary.Add("ElapsedTime", "Elapsed Time For Case");
                    sTagTitleDictionary.Add("TotalPacerTime", "Total Pacer Time");
                    sTagTitleDictionary.Add("SerialNumber", "Serial Number");
                    sTagTitleDictionary.Add("SwVer", "Software Version");
                    sTagTitleDictionary.Add("DeptId", "Department ID");
                    sTagTitleDictionary.Add("UnitId", "Unit ID");
                    sTagTitleDictionary.Add("LastTreatmentTimeStamp", "Last Treatment Time Stamp");
                }
                return sTagTitleDictionary;
            }
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        public CaseSummaryDto()
        {
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        /// <param name="caseSummary">
        /// This is a reference to the Case Summary.
        /// </param>
        /// <seealso cref="CaseSummary">CaseSummary</seealso>
        public CaseSummaryDto(CaseSummary caseSummary)
            : this()
        {
            CaseSummary = caseSummary;
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        /// <param name="xe">
        /// This is the XML element that describes this class.
        /// </param>
        /// <seealso cref="CaseSummary">CaseSummary</seealso>
        /// <seealso cref="Xml">Xml</seealso>
        public CaseSummaryDto(XElement xe)
            : this()
        {
            Xml = xe;
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        /// <param name="buf">
        /// This is a byte array that holds the binary data.
        /// </param>
        /// <seealso cref="Binary">Binary</seealso>
        public CaseSummaryDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        /// <param name="buf">
        /// This is a byte array that holds the binary data.
        /// </param>
        /// <param name="offset">
        /// This is the offset into the byte array where the binary data
        /// is located.
        /// </param>
        public CaseSummaryDto(Case caseInfo, byte[] buf, int offset)
            : this()
        {
            // The header is parsed from buf here only to pass into encryption, which in this code
            // does not read it. The mapper reads the same bytes again from offset.
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            // The encryption setting comes from the owning case when one is given, and otherwise
            // from the global setting.
            CaseSummary = CaseSummaryTdrMapper.FromBinary(buf, offset, encryption(header, caseInfo));
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        /// <param name="header">
        /// This is an object that holds the header information.
        /// </param>
        /// <param name="buf">
        /// This is a byte array that holds the binary data.
        /// </param>
        /// <param name="offset">
        /// This is the offset into the byte array where the binary data
        /// is located.
        /// </param>
        public CaseSummaryDto(StandardHeaderDto header, Case caseInfo, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            CaseSummary = CaseSummaryTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord, encryption(header, caseInfo));
        }

        private bool encryption(StandardHeader header, Case caseInfo)
        {
            // A null caseInfo falls back to TdrProperties.DataEncryption. Otherwise
            // caseInfo.NewCase must be non-null, and any EncryptionType other than 0 means
            // encrypted.
            bool encryption = (caseInfo == null) ? TdrProperties.DataEncryption : caseInfo.NewCase.EncryptionType != 0;
            return encryption;
        }

        /// <summary>
        /// This overload unwraps the DTO header so that both constructors share a single rule.
        /// </summary>
        private bool encryption(StandardHeaderDto header, Case caseInfo)
        {
            return encryption(header.StandardHeader, caseInfo);
        }

        /// <summary>
        /// This method returns a description for a particular tag.
        /// </summary>
        /// <param name="tag">
        /// This is the tag to interpret.
        /// </param>
        /// <returns>
        /// The tag is turned into the description.
        /// </returns>
        public override string GetTitleForTag(string tag)
        {
            string title = GetTitleForTag(TagTitleDictionary, tag);
            // Patient data titles are shown under the case summary, so a miss here falls back to
            // the patient element dictionary.
            if (title == null)
            {
                title = GetTitleForTag(PatientDataElementDto.TagTitleDictionary, tag);
            }
            return title;
        }

        /// <summary>
        /// This method returns a tag for a particular title.
        /// </summary>
        /// <param name="title">
        /// This is the title to interpret.
        /// </param>
        /// <returns>
        /// The title is turned into a tag.
        /// </returns>
        public override string GetTagForTitle(string title)
        {
            string tag = GetTagForTitle(TagTitleDictionary, title);
            if (tag == null)
            {
                tag = GetTagForTitle(PatientDataElementDto.TagTitleDictionary, title);
            }
            return tag;
        }

        /// <summary>
        /// This property provides access to the original binary.
        /// </summary>
        public override byte[] OriginalBinary
        {
            get
            {
                return CaseSummary.OriginalBinary;
            }

            set
            {
                CaseSummary.OriginalBinary = value;
            }
        }

        /// <summary>
        /// This property provides access to the XML representation for this instance.
        /// </summary>
        public override XElement Xml
        {
            get
            {
                return CaseSummaryXmlMapper.ToXml(CaseSummary, MediaRecord);
            }

            set
            {
                CaseSummary = CaseSummaryXmlMapper.FromXml(value, MediaRecord);
            }
        }

        /// <summary>
        /// This property provides access to an XML representation for this instance suitable only
        /// for display.
        /// </summary>
        public override XElement XmlDisplay
        {
            get
            {
                return CaseSummaryXmlMapper.ToXml(CaseSummary, MediaRecord);
            }
        }

        /// <summary>
        /// This property provides access to a binary representation for this instance.
        /// </summary>
        public override byte[] Binary
        {
            get
            {
                // Binary round-trips using only the global encryption setting, whereas
                // BinaryDisplay and Tdr follow the record's own case. The two can differ for the
                // same record.
                return CaseSummaryTdrMapper.ToBinary(CaseSummary, TdrProperties.DataEncryption);
            }

            set
            {
                CaseSummary = CaseSummaryTdrMapper.FromBinary(value, 0, TdrProperties.DataEncryption);
            }
        }

        /// <summary>
        /// This property provides access to a binary representation for this instance.
        /// </summary>
        public override byte[] BinaryDisplay
        {
            get
            {
                // Encodes with the setting of the case the record belongs to, so the displayed
                // bytes match the way the case was stored.
                return CaseSummaryTdrMapper.ToBinary(CaseSummary, encryption(CaseSummary.Header, CaseSummary.Case));
            }
        }

        /// <summary>
        /// This method retrieves the binary descriptor list for this instance.
        /// </summary>
        public override List<BinaryDescriptor> Tdr
        {
            get
            {
                return CaseSummaryTdrMapper.GetBinaryDescriptor(CaseSummary, encryption(CaseSummary.Header, CaseSummary.Case));
            }
        }

        /// <summary>
        /// This property retrieves the total byte count for this instance.
        /// </summary>
        public override int TotalByteCount
        {
            get
            {
                return CaseSummaryTdrMapper.TotalByteCount(CaseSummary);
            }
        }

        /// <summary>
        /// This method retrieves the display attributes object list for this instance.
        /// </summary>
        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                List<DisplayAttribute> recordEntries = new List<DisplayAttribute>();

                // A missing summary yields a single placeholder row rather than an exception.
                if (CaseSummary != null)
                {
                    // Times show in local time or as UTC with a " UTC" suffix. Both times follow
                    // the same setting so that they stay comparable.
                    if (TdrProperties.UseLocalTime)
                    {
                        recordEntries.Add(new DisplayAttribute("Case Summary", 1, "Case Start Time", CaseSummary.LocalCaseStartTime.ToString()));
                    }
                    else
                    {
                        recordEntries.Add(new DisplayAttribute("Case Summary", 1, "Case Start Time", CaseSummary.UtcCaseStartTime.ToString() + " UTC"));
                    }
                    // Row 2 is never used in this group, so numbering continues from 3.
                    recordEntries.Add(new DisplayAttribute("Case Summary", 3, "Shock Counter", CaseSummary.ShockCounter.ToString()));
                    recordEntries.Add(new DisplayAttribute("Case Summary", 4, "Number Of Trend Events", CaseSummary.NumberOfTrendEvents.ToString()));
                    recordEntries.Add(new DisplayAttribute("Case Summary", 5, "Event Count Access Level 1", CaseSummary.EventCountAccessLevel1.ToString()));
                    recordEntries.Add(new DisplayAttribute("Case Summary", 6, "Event Count Access Level 2", CaseSummary.EventCountAccessLevel2.ToString()));
                    recordEntries.Add(new DisplayAttribute("Case Summary", 7, "Event Count Access Level 3", CaseSummary.EventCountAccessLevel3.ToString()));
                    recordEntries.Add(new DisplayAttribute("Case Summary", 8, "Event Count Access Level 4", CaseSummary.EventCountAccessLevel4.ToString()));
                    recordEntries.Add(new DisplayAttribute("Case Summary", 9, "Treatment Summary Count", CaseSummary.TreatmentSummaryEventCount.ToString()));
                    recordEntries.Add(new DisplayAttribute("Case Summary", 10, "Twelve Lead Event Count", CaseSummary.TwelveLeadEventCount.ToString()));
                    recordEntries.Add(new DisplayAttribute("Case Summary", 11, "Local Treatment Summary Count", CaseSummary.LocalTreatmentSummaryCnt.ToString()));
                    recordEntries.Add(new DisplayAttribute("Case Summary", 12, "Total Pacer Time", string.Format("{0} s", CaseSummary.TotalPacerTime)));
                    recordEntries.Add(new DisplayAttribute("Case Summary", 13, "Elapsed Time For Case", string.Format("{0} s", CaseSummary.ElapsedTimeForCase)));

                    // Device identity fields and the last treatment time exist only in record
                    // versions 2 and later.
                    if (CaseSummary.Header.RecordVersion > 1)
                    {
                        recordEntries.Add(new DisplayAttribute("Case Summary", 14, "Software Version", CaseSummary.SoftwareVersion));
                        recordEntries.Add(new DisplayAttribute("Case Summary", 15, "Serial Number", CaseSummary.SerialNumber));
                        recordEntries.Add(new DisplayAttribute("Case Summary", 16, "Unit ID", CaseSummary.UnitId));
                        if (TdrProperties.UseLocalTime)
                        {
                            recordEntries.Add(new DisplayAttribute("Case Summary", 17, "Last Treatment Time Stamp", CaseSummary.LocalLastTreatmentTimeStamp.ToString()));
                        }
                        else
                        {
                            recordEntries.Add(new DisplayAttribute("Case Summary", 17, "Last Treatment Time Stamp", CaseSummary.UtcLastTreatmentTimeStamp.ToString() + " UTC"));
                        }
                        recordEntries.Add(new DisplayAttribute("Case Summary", 18, "Department ID", CaseSummary.DepartmentId));
                    }
                    recordEntries.AddRange(new PatientDataElementDto(CaseSummary.Patient).DisplayAttributes);
                }
                else
                {
                    recordEntries.Add(new DisplayAttribute("Case Summary", 1, "", "Case Summary not available"));
                }

                return recordEntries;
            }
        }
    }
}
