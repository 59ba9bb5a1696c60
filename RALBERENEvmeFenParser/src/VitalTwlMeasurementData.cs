/*
 * Holds per-lead readings as an array of IVitalTwlReadings and gives the container value equality.
 * Two instances are equal when both Leads arrays are null, or when they hold equal readings in the
 * same order. GetHashCode folds the same elements from a seed of 17. Equals(object) and the == and
 * != operators all end in the typed Equals.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class VitalTwlMeasurementData : IEquatable<IVitalTwlMeasurementData>, IVitalTwlMeasurementData
    {
        public bool Equals(IVitalTwlMeasurementData other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Null on both sides is equal; a null other.Leads with non-null Leads is
            // unequal.
            return (Leads == null && other.Leads == null) || (Leads != null && other.Leads != null && Leads.SequenceEqual<IVitalTwlReadings>(other.Leads));
        }

        /// <summary>
        /// Stays null until set. A null array equals only another null array and hashes to 0.
        /// </summary>
        public IVitalTwlReadings[] Leads { get; set; }

        public override int GetHashCode()
        {
            // Combines the lead hashes in order, so content-equal data hash alike.
            return Leads == null ? 0 : Leads.Aggregate(17, (h, l) => unchecked(h * 31 + (l == null ? 0 : l.GetHashCode())));
        }

        public static bool operator ==(VitalTwlMeasurementData left, VitalTwlMeasurementData right)
        {
            // object.Equals checks for nulls before calling the override, so comparing against
            // null never throws.
            return Equals(left, right);
        }

        public static bool operator !=(VitalTwlMeasurementData left, VitalTwlMeasurementData right)
        {
            return !Equals(left, right);
        }

        public override bool Equals(object obj)
        {
            return obj is IVitalTwlMeasurementData && Equals((IVitalTwlMeasurementData) obj);
        }
    }
}
