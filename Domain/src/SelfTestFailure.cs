/*
 * Record collecting the individual self-test results of a failure; AddSelfTest appends each one
 * and numbers reserved entries as they arrive.
 */
using System;
using System.Collections.Generic;

namespace Domain
{
    public class SelfTestFailure : DomainDataRecord
    {
        public const UInt16 CurrentRecordVersion = 1;

        [OptionalMember]
        public UInt16 DeviceCount { get; set; }

        public UInt16 Padding { get; set; }

        public UInt16 ReservedTestCount { get; set; }

        List<SelfTestDataElement> mSelfTestList;

        [RequiredMember]
        public IEnumerable<SelfTestDataElement> SelfTestList { get {return mSelfTestList;} }

        public SelfTestFailure() : base()
        {
            mSelfTestList = new List<SelfTestDataElement>();
            ReservedTestCount = 0;
        }

        public void AddSelfTest(SelfTestDataElement selfTest)
        {
            // The Reserved tests don't have a fixed name, so I add a number to
            // the name to make it unique.
            if (selfTest.TestId == SelfTestDataElement.IdReserved)
            {
                // Pre-increment numbers reserved tests from 1: the first gets 1, the second 2, and
                // ReservedTestCount ends equal to how many were added; the passed element itself
                // is modified.
                selfTest.ReservedTestNumber = ++ReservedTestCount;
            }
            mSelfTestList.Add(selfTest);
        }
        /// <summary>
        /// Self-test failures are always in the treatment summary.
        /// </summary>
        public override bool InTreatementSummary { get { return true; } }
    }
}
