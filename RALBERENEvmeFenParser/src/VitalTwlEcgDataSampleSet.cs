/*
 * Holds one array of lead samples and gives it value equality. Equals compares Leads element by
 * element in order, and GetHashCode folds the same elements from a seed of 17. Equals(object) and
 * the == and != operators all funnel into the typed Equals. VitalTwlEcgData compares arrays of
 * these sets with SequenceEqual, which relies on these overrides.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class VitalTwlEcgDataSampleSet : IEquatable<IVitalTwlEcgDataSampleSet>, IVitalTwlEcgDataSampleSet
    {
        /// <summary>
        /// Order matters: the same samples in a different order are unequal.
        /// </summary>
        public IVitalTwlEcgDataSample[] Leads { get; set; }

        public bool Equals(IVitalTwlEcgDataSampleSet other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Null on both sides is equal; a null other.Leads with non-null Leads is unequal.
            return (Leads == null && other.Leads == null) || (Leads != null && other.Leads != null && Leads.SequenceEqual<IVitalTwlEcgDataSample>(other.Leads));
        }

        public override int GetHashCode()
        {
            // Combines the lead hashes in order, so content-equal sets hash alike.
            return Leads == null ? 0 : Leads.Aggregate(17, (h, l) => unchecked(h * 31 + (l == null ? 0 : l.GetHashCode())));
        }

        public static bool operator ==(VitalTwlEcgDataSampleSet left, VitalTwlEcgDataSampleSet right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(VitalTwlEcgDataSampleSet left, VitalTwlEcgDataSampleSet right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Rejects null and any object not implementing the interface before the typed comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is IVitalTwlEcgDataSampleSet && Equals((IVitalTwlEcgDataSampleSet) obj);
        }
    }
}
