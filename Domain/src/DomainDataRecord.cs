// file DomainDataRecord.cs
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Domain
{
    /// <summary>
    /// A record that belongs to a Case. Its elapsed time is measured from the system-on event that
    /// precedes it in that case.
    /// </summary>
    public class DomainDataRecord : DomainBase
    {
        public DomainDataRecord()
        {
        }

        public DomainDataRecord(Case caseInfo)
        {
            Case = caseInfo;
        }

        public Case Case { get; set; }

        public StandardHeader Header;

        /// <summary>
        /// UInt64.MaxValue marks "not yet computed". The getter caches its first result and never
        /// recomputes it.
        /// </summary>
        private ulong mElapsedMilliseconds = UInt64.MaxValue;

        /// <summary>
        /// returns the elapsed milliseconds of this record, based on the system on event prior to it when one is found.
        /// </summary>
        public ulong ElapsedMilliseconds
        {
            get
            {
                if (mElapsedMilliseconds == UInt64.MaxValue)
                {
                    // Without a Case or a preceding system-on event, this header's whole seconds
                    // are the result, so millisecond precision is lost.
                    mElapsedMilliseconds = Header.ElapsedTime * 1000;
                    if (Case != null)   // may be no case loaded.  This is to ensure no exception.
                    {
                        AnnotationEvent systemOn = Case.GetSystemOnFor(this);  // finds the system on event prior to this record 
                        if (systemOn != null)
                        {
                            SetElapsedMilliseconds(systemOn);
                        }
                    }
                }

                return mElapsedMilliseconds;
            }
        }

        /// <summary>
        /// Uses the system-on event's seconds plus how far this record's millisecond marker is past
        /// the system-on marker. For example, system-on ElapsedTime 120 and marker 5000, with this
        /// marker 7250, gives 120000 + 2250 = 122250. A marker that is not above the system-on
        /// marker adds 0.
        /// </summary>
        private void SetElapsedMilliseconds(DomainDataRecord systemOn)
        {
            // calculate and set the mElapsed milliseconds value as a combination of the elapsed time in the standard header
            // and the millisecond mark value.

            mElapsedMilliseconds = (systemOn.Header.ElapsedTime * 1000) +
                                   (Header.MillisecondMarker > systemOn.Header.MillisecondMarker ?
                                    Header.MillisecondMarker - systemOn.Header.MillisecondMarker : 0);
        }

        public string DisplayElapsedMilliseconds
        {
            get
            {
                return DisplayMilliseconds(ElapsedMilliseconds);
            }
        }

        private List<String> mMissingOptionalMembers;

        /// <summary>
        /// Null until AddMissingOptional is first called, so callers must handle null rather than
        /// an empty sequence.
        /// </summary>
        public IEnumerable<String> MissingOptionalMembers
        {
            get
            {
                return mMissingOptionalMembers;
            }
        }

        /// <summary>
        /// Throws if the concrete type has no member with this name, so only real member names get
        /// recorded. Duplicates are kept.
        /// </summary>
        public void AddMissingOptional(String name)
        {
            if (GetType().GetMember(name).Count() == 0)
            {
                throw new ApplicationException(String.Format("DomainDataRecord {0} does not have a member named {1}", GetType().Name, name));
            }

            if (mMissingOptionalMembers == null)
            {
                mMissingOptionalMembers = new List<string>();
            }

            mMissingOptionalMembers.Add(name);
        }

        /// <summary>
        /// Subclasses opt in to the treatment summary by overriding this.
        /// </summary>
        public virtual bool InTreatementSummary { get { return false; } }
    }
}
