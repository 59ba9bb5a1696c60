// file DomainBase.cs
using System;
using System.Collections.Generic;

namespace Domain
{
    /// <summary>
    /// Base class for the data records. It provides a lazily created comparison object, the
    /// record's original binary and loaded size, a list of optional fields that were not supplied,
    /// and text helpers for genders and durations.
    /// </summary>
    public class DomainBase
    {
        /// <summary>
        /// Created on first read of Comparison, and replaced each time Compare runs.
        /// </summary>
        ObjectComparison mComparison;
        /// <summary>
        /// Stays null until the first call to AddOptionalNotSupplied.
        /// </summary>
        List<String> mOptionalsNotSupplied;

        public DomainDataRecord Container { get; set; }

        public ObjectComparison Comparison
        {
            get
            {
                // On first read, and until Compare runs, the comparison is built with null as its
                // second object.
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

        /// <summary>
        /// The bytes of the record as it was loaded. The field is null for a record that was not
        /// loaded from binary.
        /// </summary>
        protected Byte[] mOriginalBinary;  // original binary of record as loaded

        public Byte[] OriginalBinary
        {
            get { return mOriginalBinary; }
            set { mOriginalBinary = value; }
        }

        protected int mOriginalBinarySize;

        public int OriginalBinarySize
        {
            get { return mOriginalBinarySize; }
            set { mOriginalBinarySize = value; }
        }

        /// <summary>
        /// Returns the stored loaded size when it is non-zero; otherwise returns the caller's
        /// calculated size. For example, OriginalBinarySize 0 with calculatedSize 48 returns 48,
        /// while 64 with 48 returns 64.
        /// </summary>
        public int GetBinarySize(int calculatedSize)
        {
            return OriginalBinarySize != 0 ? OriginalBinarySize : calculatedSize;
        }

        public string Name
        {
            // Uses the runtime class name, so a subclass reports its own name, e.g. an AED record
            // returns "AED".
            get { return this.GetType().Name; }
        }

        public virtual string DisplayName
        {
            get { return Name; }
        }

        /// <summary>
        /// Only codes 0 to 3 have a label; any other value returns "Invalid Patient Gender".
        /// </summary>
        public string PatientGenderDisplay(uint gender)
        {
            switch (gender)
            {
                case 0: return "Male";
                case 1: return "Female";
                case 2: return "Other";
                case 3: return "Unknown";
            }

            return "Invalid Patient Gender";
        }

        public string DisplayMilliseconds(ulong msCount)
        {
            // Splits the count into parts. For example, 3723004 gives 4 ms, 3 s, 2 min and 1 h,
            // formatted as "1:02:03.004 (3723004 ms)". Hours do not wrap at 24.
            ushort milliseconds = (ushort)(msCount % 1000);
            ushort seconds = (ushort)((msCount / 1000) % 60);
            ushort minutes = (ushort)((msCount / (60 * 1000)) % 60);
            uint hours = (uint)(msCount / (60 * 60 * 1000));

            return String.Format("{0}:{1:D2}:{2:D2}.{3:D3} ({4} ms)", hours, minutes, seconds, milliseconds, msCount);
        }

        public string DisplaySeconds(uint secCount)
        {
            // For example, 3725 seconds gives 5 s, 2 min and 1 h, formatted as "1:02:05 (3725
            // sec)".
            ushort seconds = (ushort)(secCount % 60);
            ushort minutes = (ushort)((secCount / 60) % 60);
            uint hours = secCount / (60 * 60);

            return String.Format("{0}:{1:D2}:{2:D2} ({3} sec)", hours, minutes, seconds, secCount);
        }

        /// <summary>
        /// Adds the field name to the list, creating the list on first use. Repeated names are not
        /// filtered out, so a name can appear more than once.
        /// </summary>
        public void AddOptionalNotSupplied(String fieldName)
        {
            if(mOptionalsNotSupplied == null)
            {
                mOptionalsNotSupplied = new List<string>();
            }

            mOptionalsNotSupplied.Add(fieldName);
        }

        /// <summary>
        /// Replaces Comparison with a new comparison between this object and ddr, then runs it.
        /// Later reads of Comparison return the result of the most recent call.
        /// </summary>
        public virtual bool Compare(DomainBase ddr)
        {
            Comparison = new ObjectComparison(this, ddr);
            return Comparison.Compare();
        }
    }
}
