/*
 * Holds one respiration-rate reading: the rate, its alarm state and its source, on top of the time
 * kept by the Vital base. A rate of -1 marks a missing reading. Time-insensitive equality, hashing
 * and display text all derive from the three fields.
 */
namespace RALBEREN.EvmeFen.Parser
{
    using System;
    using System.Runtime.InteropServices;
    using Resource;

    [ComVisible(false)]
    class VitalRespirationRate : Vital, IVitalRespirationRate
    {
        /// <summary>
        /// The source defaults to Unspecified when the caller omits it.
        /// </summary>
        public VitalRespirationRate(int seconds, int milliseconds, short rate, VitalAlarm alarm, RespirationSource source = RespirationSource.Unspecified)
            : base(seconds, milliseconds, VitalType.RespirationRate)
        {
            Source = source;
            Alarm = alarm;
            Rate = rate;
        }

        public short Rate { get; private set; }

        /// <summary>
        /// Only -1 is invalid, so a rate of 0 is still a valid reading.
        /// </summary>
        public override bool Valid { get { return Rate != -1; } }

        public override bool TimeInsensitiveEquals(IVital other)
        {
            if (!base.TimeInsensitiveEquals(other))
            {
                return false;
            }
            if (!(other is IVitalRespirationRate realOther))
            {
                return false;
            }
            return (Alarm.Equals(realOther.Alarm) &&
                    Rate.Equals(realOther.Rate) &&
                    Source.Equals(realOther.Source));
        }

        public VitalAlarm Alarm { get; private set; }

        /// <summary>
        /// Source has no setter at all, so only the constructor can assign it.
        /// </summary>
        public RespirationSource Source { get; }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            // Each field is folded in by multiplying the running hash by 397 and XOR-ing the
            // field. Alarm and Source go in as their short values.
            hashCode = (hashCode * 397) ^ Rate.GetHashCode();
            hashCode = (hashCode * 397) ^ (short)Alarm;
            hashCode = (hashCode * 397) ^ (short)Source;
            return hashCode;
        }

        public override string ToString()
        {
            // Only High and Low alarms use the alarmed template, and an invalid rate shows the
            // invalid resource instead.
            var value = Alarm == VitalAlarm.High || Alarm == VitalAlarm.Low ?
                string.Format(Resources.ValueAlarmed, Rate) :
                string.Format(Resources.ValueRegular, Rate);
            return string.Format(Resources.VitalRespirationRate, Valid ? value : Resources.Invalid);
        }
    }
}
