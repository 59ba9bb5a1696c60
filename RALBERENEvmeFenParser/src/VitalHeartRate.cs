/*
 * Holds one heart-rate reading as an immutable value: the rate, its alarm state and its source, on
 * top of the time that the Vital base keeps. Validity, time-insensitive equality, hashing and
 * display text all come from these three fields, and a rate of -1 marks a missing reading.
 */
namespace RALBEREN.EvmeFen.Parser
{
    using System;
    using System.Runtime.InteropServices;
    using Resource;

    [ComVisible(false)]
    class VitalHeartRate : Vital, IVitalHeartRate
    {
        public VitalHeartRate(int seconds, int milliseconds, short rate, VitalAlarm alarm, HeartRateSource source = HeartRateSource.Unspecified)
            : base(seconds, milliseconds, VitalType.HeartRate)
        {
            Source = source;
            Rate = rate;
            Alarm = alarm;
        }

        public VitalAlarm Alarm { get; private set; }

        public HeartRateSource Source { get; private set; }

        public short Rate { get; private set; }

        /// <summary>
        /// Only -1 marks an absent reading, so any other value, including 0, counts as valid.
        /// </summary>
        public override bool Valid { get { return Rate != -1; } }

        public override bool TimeInsensitiveEquals(IVital other)
        {
            if (!base.TimeInsensitiveEquals(other))
            {
                return false;
            }
            // Matching on the interface rather than this class lets any IVitalHeartRate
            // implementation compare equal when alarm, rate and source agree.
            if (!(other is IVitalHeartRate realOther))
            {
                return false;
            }
            return (Alarm.Equals(realOther.Alarm) &&
                    Rate.Equals(realOther.Rate) &&
                    Source.Equals(realOther.Source));
        }

        public override string ToString()
        {
            // Only High and Low alarms use the alarmed template. The text is built even for an
            // invalid reading, but then the invalid resource replaces it.
            var value = Alarm == VitalAlarm.High || Alarm == VitalAlarm.Low ?
                string.Format(Resources.ValueAlarmed, Rate) :
                string.Format(Resources.ValueRegular, Rate);
            return string.Format(Resources.VitalHeartRate, Valid ? value : Resources.Invalid);
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            hashCode = (hashCode * 397) ^ Alarm.GetHashCode();
            hashCode = (hashCode * 397) ^ Rate.GetHashCode();
            hashCode = (hashCode * 397) ^ Source.GetHashCode();
            return hashCode;
        }
    }
}
