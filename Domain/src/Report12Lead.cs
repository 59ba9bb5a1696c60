/*
 * Groups the case, patient and 12-lead ECG parts of one report and exposes case identifiers read
 * through NewCase.
 */
using System;

namespace Domain
{
    public class Report12Lead
    {
        private ObjectComparison mComparison = null;

        public NewCase NewCase
        {
            get;
            set;
        }

        public PatientData PatientData
        {
            get;
            set;
        }

        public Ecg12Lead Ecg12Lead
        {
            get;
            set;
        }

        public Report12Lead()
        {
        }


        public ushort CaseListId
        {
            // Both identifier properties dereference NewCase, so it must be set first or a
            // NullReferenceException follows.
            get
            {
                return (NewCase.Header.CaseListId);
            }
            set
            {
                NewCase.Header.CaseListId = value;
            }
        }

        public string UniqueCaseId
        {
            get
            {
                return (NewCase.UniqueCaseId);
            }
        }


        public ObjectComparison Comparison
        {
            get
            {
                // Created lazily from this report with a null second argument; assigning null
                // makes the next read build a fresh one.
                if (mComparison == null)
                {
                    mComparison = new ObjectComparison(this, null);
                }
                return mComparison;
            }
            set
            {
                mComparison = value;
            }
        }

    }
}
