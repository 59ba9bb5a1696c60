/*
 * Wraps an array of sample sets and gives it value equality. Two instances are equal when both
 * arrays are null, or when they hold equal sets in the same order. GetHashCode folds the same
 * elements so that equal objects hash alike. Equals(object) and the == and != operators all end in
 * the interface Equals.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class VitalTwlEcgData : IEquatable<IVitalTwlEcgData>, IVitalTwlEcgData
    {
        public bool Equals(IVitalTwlEcgData other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Both null counts as equal; one null against one non-null is unequal.
            return (SampleSets == null && other.SampleSets == null) || (SampleSets != null && other.SampleSets != null && SampleSets.SequenceEqual(other.SampleSets));
        }

        public IVitalTwlEcgDataSampleSet[] SampleSets { get; set; }

        public override int GetHashCode()
        {
            // Hashes the array contents element by element, matching Equals.
            if (SampleSets == null)
            {
                // A null array hashes to 0, which matches Equals treating two null arrays as
                // equal.
                return 0;
            }
            unchecked
            {
                int hash = 17;
                foreach (var sampleSet in SampleSets)
                {
                    // Null elements add 0. For example, the array [null, null] hashes to
                    // (17*31+0)*31+0 = 16337.
                    hash = hash * 31 + (sampleSet == null ? 0 : sampleSet.GetHashCode());
                }
                return hash;
            }
        }

        public static bool operator ==(VitalTwlEcgData left, VitalTwlEcgData right)
        {
            // object.Equals(left, right) returns true for two nulls and false for one null.
            // Otherwise it calls the Equals(object) override, so the operator never throws on
            // null.
            return Equals(left, right);
        }

        public static bool operator !=(VitalTwlEcgData left, VitalTwlEcgData right)
        {
            return !Equals(left, right);
        }

        public override bool Equals(object obj)
        {
            return obj is IVitalTwlEcgData && Equals((IVitalTwlEcgData) obj);
        }
    }
}
