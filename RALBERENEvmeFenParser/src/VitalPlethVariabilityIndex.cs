/*
 * Holds one pleth variability index reading, a percentage with its alarm state, on top of the
 * Vital base's time. Validity treats -1 as a missing percentage. Time-insensitive equality
 * compares alarm and percentage, and hashing and display text use the same two fields.
 */
namespace RALBEREN.EvmeFen.Parser
{
    using System;
    using System.Runtime.InteropServices;
    using Resource;

    [ComVisible(false)]
    class VitalPlethVariabilityIndex : Vital, IVitalPlethVariabilityIndex
    {
        public VitalPlethVariabilityIndex(int seconds, int milliseconds, VitalAlarm alarm, double percentage)
            : base(seconds, milliseconds, VitalType.PlethVariabilityIndex)
        {
            Alarm = alarm;
            Percentage = percentage;
        }

        public double Percentage { get; private set; }

        /// <summary>
        /// True for any percentage except exactly -1. NaN is also invalid, because NaN compared
        /// with 0 by &gt; is false.
        /// </summary>
        public override bool Valid { get { return Math.Abs(Percentage - -1) > 0; } }

        public override bool TimeInsensitiveEquals(IVital other)
        {
            if (!base.TimeInsensitiveEquals(other))
            {
                return false;
            }
            // Matching on the interface lets any IVitalPlethVariabilityIndex implementation
            // compare equal when alarm and percentage agree.
            if (!(other is IVitalPlethVariabilityIndex realOther))
            {
                return false;
            }
            return (Alarm.Equals(realOther.Alarm) && Percentage.Equals(realOther.Percentage));
        }

        public VitalAlarm Alarm { get; private set; }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            hashCode = (hashCode * 397) ^ Percentage.GetHashCode();
            hashCode = (hashCode * 397) ^ (short)Alarm;
            return hashCode;
        }

        public override string ToString()
        {
            // Only High and Low alarms use the alarmed template. The formatted value is discarded
            // for an invalid reading.
            var value = Alarm == VitalAlarm.High || Alarm == VitalAlarm.Low ?
                string.Format(Resources.ValueAlarmed, Percentage) :
                string.Format(Resources.ValueRegular, Percentage);
            return string.Format(Resources.VitalPlethVariabilityIndex, Valid ? value : Resources.Invalid);
        }
    }
}
