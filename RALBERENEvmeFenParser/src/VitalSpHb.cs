/*
 * Holds one SpHb reading, a double value with its alarm state, at an x/y position passed to the
 * Vital base. Validity, time-insensitive equality, the hash and the display text are all derived
 * from these two fields together with what the base contributes.
 */
using System;
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class VitalSpHb : Vital, IVitalSpHb
    {
        private double _percentage;
        private VitalAlarm _alarm;

        public VitalSpHb(int xPosition, int yPosition, VitalAlarm alarm, double percentage) : base(xPosition, yPosition, VitalType.SpHb)
        {
            Alarm = alarm;
            Value = percentage;
        }

        /// <summary>
        /// The setter is public, so unlike Value this alias lets outside code change the reading
        /// after construction.
        /// </summary>
        [Obsolete("Defer to Value")]
        public double Percentage
        {
            get { return Value; }
            set { Value = value; }
        }

        public double Value
        {
            get { return _percentage; }
            private set { _percentage = value; }
        }

        public override bool Valid
        {
            // Only exactly -1.0 marks the reading as missing. NaN also counts as invalid, because
            // any comparison with NaN is false.
            get { return Math.Abs(Value - (-1.0)) > 0.0; }
        }

        public override bool TimeInsensitiveEquals(IVital other)
        {
            return base.TimeInsensitiveEquals(other) && other is IVitalSpHb vitalSpHb && Alarm.Equals(vitalSpHb.Alarm) && Value.Equals(vitalSpHb.Value);
        }

        public override int GetHashCode()
        {
            return ((base.GetHashCode() * 397) ^ Value.GetHashCode()) * 397 ^ (short)Alarm;
        }

        public VitalAlarm Alarm
        {
            get { return _alarm; }
            private set { _alarm = value; }
        }

        public override string ToString()
        {
            var value = string.Format(Alarm == VitalAlarm.High || Alarm == VitalAlarm.Low ? Resources.ValueAlarmed : Resources.ValueRegular, Value);

            return string.Format(Resources.VitalSpHb, Valid ? value : Resources.Invalid);
        }
    }
}
