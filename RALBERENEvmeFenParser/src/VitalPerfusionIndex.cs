/*
 * Holds one perfusion index reading, a percentage with its alarm state, on top of the time kept by
 * the Vital base. A percentage of -1 marks a missing reading. Validity, time-insensitive equality,
 * hashing and display text all come from these two fields.
 */
namespace RALBEREN.EvmeFen.Parser
{
    using System;
    using System.Runtime.InteropServices;
    using Resource;

    [ComVisible(false)]
    class VitalPerfusionIndex : Vital, IVitalPerfusionIndex
    {
        public VitalPerfusionIndex(int seconds, int milliseconds, VitalAlarm alarm, double percentage)
            : base(seconds, milliseconds, VitalType.PerfusionIndex)
        {
            Alarm = alarm;
            Percentage = percentage;
        }

        public double Percentage { get; private set; }

        /// <summary>
        /// True for any percentage except exactly -1. A NaN percentage also counts as invalid,
        /// because NaN compared with 0 by &gt; is false.
        /// </summary>
        public override bool Valid { get { return Math.Abs(Percentage - -1) > 0; } }

        public override bool TimeInsensitiveEquals(IVital other)
        {
            if (!base.TimeInsensitiveEquals(other))
            {
                return false;
            }
            if (!(other is IVitalPerfusionIndex realOther))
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
            // Only High and Low alarms use the alarmed template, and an invalid reading shows the
            // invalid resource instead.
            var value = Alarm == VitalAlarm.High || Alarm == VitalAlarm.Low ?
                string.Format(Resources.ValueAlarmed, Percentage) :
                string.Format(Resources.ValueRegular, Percentage);
            return string.Format(Resources.VitalPerfusionIndex, Valid ? value : Resources.Invalid);
        }
    }
}
