/*
 * Wraps a domain Case so that callers can read and edit it through DTO objects. On first read, the
 * NewCaseDto, the CaseSummaryDto and the record dictionary are built lazily from mCase. Each
 * setter writes its new value back into mCase, so both views stay in step. Records are keyed by a
 * uint record number that starts at 1. The indexer, ContainsEvent and AddEvent all go through the
 * DataRecords getter, so any of them can trigger that first build. The parameterless constructor
 * leaves mCase null, and most members then fail.
 */
namespace DataTransfer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Domain;
    using XmlDomain;
    using System.Xml.Linq;

    public class CaseDto
    {
        protected Case                                 mCase;
        protected NewCaseDto                           mNewCaseDto;
        protected CaseSummaryDto                       mCaseSummaryDto;
        /// <summary>
        /// Record DTOs keyed by record number; null until DataRecords is first read or one of the
        /// setters fills it.
        /// </summary>
        protected SortedDictionary<uint, DtoDataRecord> mDataRecords;
        
        // The format may not match so use this to verify and export the XML
        //
        protected XElement                             mOriginalXml;

        public bool Populated { get; set; }
        
        public NewCaseDto NewCaseDto
        {
            get
            {
                if (mNewCaseDto == null)
                {
                    // The first read wraps mCase.NewCase, so it needs a Case; after the
                    // parameterless constructor this raises NullReferenceException.
                    mNewCaseDto = new NewCaseDto(mCase.NewCase);
                }
                return mNewCaseDto;
            }
            set
            {
                mNewCaseDto = value;
                // Unlike the CaseSummaryDto setter there is no null check: a null value throws
                // when value.NewCase is read, and by then the field has already been overwritten.
                mCase.NewCase = value.NewCase;
            }
        }

        public CaseSummaryDto CaseSummaryDto
        {
            get
            {
                if (mCaseSummaryDto == null)
                {
                    mCaseSummaryDto = new CaseSummaryDto(mCase.CaseSummary);
                }
                return mCaseSummaryDto;
            }
            set
            {
                // A null summary is ignored, which leaves both the cached DTO and
                // mCase.CaseSummary unchanged.
                if (value != null)
                {
                    mCaseSummaryDto = value;
                    mCase.CaseSummary = value.CaseSummary;
                }
            }
        }

        public SortedDictionary<uint, DtoDataRecord> DataRecords
        {
            get
            {
                if (mDataRecords == null)
                {
                    // Numbers follow the enumeration order of mCase.DataRecords. Three records get
                    // keys 1, 2 and 3, and each DTO's RecordNumber is set to match its key.
                    uint recordNumber = 1;
                    mDataRecords = new SortedDictionary<uint, DtoDataRecord>();
                    foreach (DomainDataRecord dr in mCase.DataRecords)
                    {
                        DtoDataRecord dto = DtoObjectFactory.GetDtoObject(dr);
                        dto.RecordNumber = recordNumber;
                        mDataRecords.Add(recordNumber++, dto);
                    }
                }
                return mDataRecords;
            }
            set
            {
                mDataRecords = value;
                // mCase is rebuilt from each record's own RecordNumber, not from the dictionary
                // keys.
                mCase.DataRecords.Clear();
                foreach (DtoDataRecord dr in value.Values)
                {
                    mCase.AddEvent(dr.RecordNumber, dr.DataRecord);
                }
            }
        }

        public List<DtoDataRecord> DataRecordsList
        {
            get
            {
                return DataRecords.Values.ToList();
            }
            set
            {
                mDataRecords = new SortedDictionary<uint, DtoDataRecord>();
                mCase.DataRecords.Clear();
                foreach (DtoDataRecord dr in value)
                {
                    // A repeated RecordNumber makes Add throw ArgumentException partway through,
                    // and mCase then holds only the records added before it.
                    mDataRecords.Add(dr.RecordNumber, dr);
                    mCase.AddEvent(dr.RecordNumber, dr.DataRecord);
                }
            }
        }

        public void AddEvent(uint recordNumber, DtoDataRecord dto)
        {
            // Reading DataRecords builds the dictionary first if needed. Add throws on a duplicate
            // number before mCase is changed, so a rejected record reaches neither collection.
            DataRecords.Add(recordNumber, dto);
            mCase.AddEvent(recordNumber, dto.DataRecord);
        }

        public XElement OriginalXml
        {
            get
            {
                // When nothing is stored, a fresh element carrying an explanatory comment is
                // returned, so this getter never returns null.
                if (mOriginalXml == null)
                {
                    return new XElement("NotAvailable",
                        new XComment("Original XML is not available. Turn on the 'Keep Original XML' option and reload"));
                }
                return mOriginalXml;
            }
            set
            {
                // The value is discarded unless the KeepOriginalXml option is on; in that case the
                // getter keeps returning the NotAvailable element.
                if (TdrProperties.KeepOriginalXml)
                {
                    mOriginalXml = value;
                }
            }
        }

        /// <summary>
        /// Builds a case for an id that has no case data. A caseId of 7 gives the unique id "7
        /// (Unknown Case ID)" and a header stamped with the current local time. CaseListId is set
        /// in the initializer, after the NewCaseDto constructor has created mCase, so its setter
        /// does not throw.
        /// </summary>
        public static CaseDto GenerateUnknownCase(ushort caseId)
        {
            NewCaseDto newCase = new NewCaseDto();
            newCase.NewCase = new NewCase();
            newCase.NewCase.Header = new StandardHeader();
            newCase.NewCase.Header.LocalDateTime = DateTime.Now;
            newCase.NewCase.UniqueCaseId = string.Format("{0} (Unknown Case ID)", caseId);
            CaseDto caseDto = new CaseDto(newCase) { CaseListId = caseId };
            return caseDto;
        }

        public CaseDto()
        {
            this.Populated = false;
        }

        public CaseDto(Case caseInfo)
            : this()
        {
            mCase = caseInfo;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, but Populated still starts false as the
        /// bool default. newCaseDto must be non-null; otherwise the NewCaseDto getter takes its
        /// lazy path while mCase is still null.
        /// </summary>
        public CaseDto(NewCaseDto newCaseDto)
        {
            mNewCaseDto = newCaseDto;
            mCase = new Case(NewCaseDto.NewCase);
        }

        public CaseDto(NewCaseDto newCaseDto, CaseSummaryDto caseSummaryDto)
            : this(newCaseDto)
        {
            // use property assignment to cause mCase to be set
            CaseSummaryDto = caseSummaryDto;
        }

        public Case Case { get { return mCase; } }

        public ushort CaseListId
        {
            get
            {
                // Returns 0 rather than throwing when there is no Case; the setter throws
                // ApplicationException in that situation.
                return mCase == null ? (ushort)0 : mCase.CaseListId;
            }
            set
            {
                if (mCase != null)
                {
                    mCase.CaseListId = value;
                }
                else
                { 
                    throw new ApplicationException("There is no Case object in this case");
                }
            }
        }

        public string UniqueCaseId { get { return (mCase == null ? "" : mCase.UniqueCaseId); } }

        public string CaseIdLabel { get { return (mCase == null || mCase.NewCase == null ? "" : mCase.NewCase.CaseLabel); } }

        public XElement Xml { get { return CaseXml.ToXml(Case); } }

        public DtoDataRecord this [uint recordIndex] 
        { 
            get 
            {
                // Returns null for an unknown record number instead of throwing.
                return (DataRecords.ContainsKey(recordIndex) ? DataRecords[recordIndex] : null);
            }
        }

        public bool ContainsEvent(uint index) { return DataRecords.ContainsKey(index); }
    }
}
