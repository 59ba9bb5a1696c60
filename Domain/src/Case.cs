/*
 * Groups one case's records under its NewCase and optional CaseSummary, and links both back to
 * this Case. Records go in through AddEvent, keyed by record number. AddEvent also indexes
 * annotation events with XidCode 1 or 24 by elapsed time, so GetSystemOnFor can find the latest
 * such event at or before any record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Domain
{
    public class Case
    {
        public NewCase NewCase { get; set;}
        public CaseSummary CaseSummary { get; set; }
        public UInt32 NextTrendCountId { get; set; }
        /// <summary>
        /// A sorted dictionary, so DataRecords and iteration come out in ascending record-number
        /// order.
        /// </summary>
        protected SortedDictionary<UInt32, DomainDataRecord> mDataRecords = new SortedDictionary<UInt32, DomainDataRecord>();
        /// <summary>
        /// Sorted ascending by elapsed time; GetSystemOnFor's early break depends on that order.
        /// </summary>
        protected SortedDictionary<UInt32, AnnotationEvent> mSystemOn = new SortedDictionary<UInt32, AnnotationEvent>();
        private ObjectComparison mComparison = null;

        public Case(NewCase caseInfo)
        {
            this.NewCase = caseInfo;
            if (null != caseInfo)
            {
                caseInfo.Case = this;
            }
            this.NextTrendCountId = 1;
        }

        public Case(NewCase caseInfo, CaseSummary caseSummary)
        {
            this.NewCase = caseInfo;
            this.CaseSummary = caseSummary;
            // Unlike the first constructor, this one dereferences caseInfo unconditionally, so
            // caseInfo must not be null; only caseSummary is checked.
            caseInfo.Case = this;
            if (null != caseSummary)
            {
                caseSummary.Case = this;
            }
            this.NextTrendCountId = 1;
        }

        public ObjectComparison Comparison 
        { 
            get {
                if (null == mComparison)
                {
                    // Created lazily on first read, comparing this case against null, unless a
                    // comparison was assigned first.
                    mComparison = new ObjectComparison(this, null);
                }
                return mComparison;
            }
            set {
                mComparison = value;
            }
        }

        public DomainDataRecord this[UInt16 index]
        {
            get
            {
                // The UInt16 index widens to the UInt32 key; an absent record number throws
                // KeyNotFoundException, so check ContainsEvent first.
                return mDataRecords[index];
            }
        }

        public UInt16 CaseListId
        {
            // Reads and writes go straight through to NewCase.Header, so NewCase must be set.
            get { return NewCase.Header.CaseListId; }
            set { NewCase.Header.CaseListId = value; }
        }
        public String UniqueCaseId 
        { 
            get 
            {
                return NewCase.UniqueCaseId;
            }
        }


        public void AddEvent(UInt32 recordNumber, DomainDataRecord dataRecord)
        {
            // Dictionary.Add throws ArgumentException on a duplicate record number, before the
            // event can reach the system-on index.
            mDataRecords.Add(recordNumber, dataRecord);
            if (dataRecord.Header.RecordId == RecordId.AnnotationEvent)
            {
                AnnotationEvent ann = dataRecord as AnnotationEvent;
                if (1 == ann.XidCode ||
                        24 == ann.XidCode)
                {
                    // Relies on system on and mode switch events to have unique
                    // elapsed times
                    if (!mSystemOn.ContainsKey(dataRecord.Header.ElapsedTime))
                    {
                        // When two qualifying events share an elapsed time, the first one added is
                        // kept and later ones are ignored.
                        mSystemOn.Add(dataRecord.Header.ElapsedTime, ann);
                    }
                }

            }
        }

        public AnnotationEvent GetSystemOnFor(DomainDataRecord dataRecord)
        {
           AnnotationEvent systemOn = null;
           // Keeps the last key not above the record's time. Example: keys 100 and 500; a record
           // at 300 gets the event at 100, one at 500 gets 500, and one at 50 gets null.
           foreach (UInt32 elapsedTime in mSystemOn.Keys)
           {
               if (elapsedTime > dataRecord.Header.ElapsedTime)
               {
                   break;
               }
               systemOn = mSystemOn[elapsedTime];
           }
           return systemOn;
        }

        public List<DomainDataRecord> DataRecords 
        {
            // Builds a new list on each call, so changing it does not change the case.
            get { return mDataRecords.Values.ToList();}
        }

        public UInt16 EventCount
        {
            get
            {
                // The cast wraps counts above 65535.
                return (UInt16)mDataRecords.Count;
            }
        }

        public Boolean ContainsEvent(UInt16 index)
        {
            return mDataRecords.ContainsKey(index);
        }

    }
}
