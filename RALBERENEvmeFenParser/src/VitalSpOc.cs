/*
 * Holds one SpOc reading as a double value with its alarm, and it can't be changed after
 * construction. Equality first checks the base's time-insensitive equality, then the type, the
 * alarm and the value; the hash mixes the same fields.
 */
using System;
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class VitalSpOc : Vital, IVitalSpOc
    {
        private double _value;
        private VitalAlarm _alarm;

        public VitalSpOc(int xPosition, int yPosition, VitalAlarm alarm, double value) : base(xPosition, yPosition, VitalType.SpOc)
        {
            Alarm = alarm;
            Value = value;
        }

        public double Value
        {
            get { return _value; }
            private set { _value = value; }
        }

        public override bool Valid
        {
            // -1.0 is the marker for no value; any other number, including 0, is valid.
            get { return Math.Abs(Value - (-1.0)) > 0.0; }
        }

        public override bool TimeInsensitiveEquals(IVital other)
        {
            return base.TimeInsensitiveEquals(other) && other is IVitalSpOc vitalSpOc && Alarm.Equals(vitalSpOc.Alarm) && Value.Equals(vitalSpOc.Value);
        }

        public VitalAlarm Alarm
        {
            get { return _alarm; }
            private set { _alarm = value; }
        }

        public override int GetHashCode()
        {
            // Each step multiplies the running hash by 397 and XORs in the next field. The alarm
            // enters as its enum value cast to short.
            return ((base.GetHashCode() * 397) ^ Value.GetHashCode()) * 397 ^ (short)Alarm;
        }

        public override string ToString()
        {
            var value = string.Format(Alarm == VitalAlarm.High || Alarm == VitalAlarm.Low ? Resources.ValueAlarmed : Resources.ValueRegular, Value);

            return string.Format(Resources.VitalSpOc, Valid ? value : Resources.Invalid);
        }
    }
}
