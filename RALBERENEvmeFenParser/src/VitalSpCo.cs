/*
 * Holds one SpCo reading, a percentage with its alarm state, on top of the Vital base's time. A
 * percentage of -1 marks a missing value. Validity, time-insensitive equality, hashing and display
 * text all derive from these two fields.
 */
namespace RALBEREN.EvmeFen.Parser
{
    using System;
    using System.Runtime.InteropServices;
    using Resource;

    [ComVisible(false)]
    class VitalSpCo : Vital, IVitalSpCo
    {
        public VitalSpCo(int seconds, int milliseconds, VitalAlarm alarm, double percentage)
            : base(seconds, milliseconds, VitalType.SpCo)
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
            // Matching on the interface lets any IVitalSpCo implementation compare equal when
            // alarm and percentage agree.
            if (!(other is IVitalSpCo realOther))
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
            // invalid resource in place of the value.
            var value = Alarm == VitalAlarm.High || Alarm == VitalAlarm.Low ?
                string.Format(Resources.ValueAlarmed, Percentage) :
                string.Format(Resources.ValueRegular, Percentage);
            return string.Format(Resources.VitalSpCo, Valid ? value : Resources.Invalid);
        }
    }
}
