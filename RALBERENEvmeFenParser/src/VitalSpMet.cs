/*
 * Holds one SpMet reading as a double percentage with its alarm state; both setters are private,
 * so it is fixed after construction. The base supplies position and type, and this class adds
 * validity, equality, hashing and display text.
 */
using System;
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class VitalSpMet : Vital, IVitalSpMet
    {
        private double _percentage;
        private VitalAlarm _alarm;

        public VitalSpMet(int xPosition, int yPosition, VitalAlarm alarm, double percentage) : base(xPosition, yPosition, VitalType.SpMet)
        {
            Alarm = alarm;
            Percentage = percentage;
        }

        public double Percentage
        {
            get { return _percentage; }
            private set { _percentage = value; }
        }

        public override bool Valid
        {
            // A percentage of exactly -1.0 means no reading, so 1.5 or 0 is valid and -1.0 is not.
            get { return Math.Abs(Percentage - (-1.0)) > 0.0; }
        }

        public override bool TimeInsensitiveEquals(IVital other)
        {
            return base.TimeInsensitiveEquals(other) && other is IVitalSpMet vitalSpMet && Alarm.Equals(vitalSpMet.Alarm) && Percentage.Equals(vitalSpMet.Percentage);
        }

        public override int GetHashCode()
        {
            return ((base.GetHashCode() * 397) ^ Percentage.GetHashCode()) * 397 ^ (short)Alarm;
        }

        public VitalAlarm Alarm
        {
            get { return _alarm; }
            private set { _alarm = value; }
        }

        public override string ToString()
        {
            // A High or Low alarm picks the alarmed format, and any other alarm value picks the
            // regular one. The formatted value is replaced by Resources.Invalid when the reading
            // is invalid.
            var value = string.Format(Alarm == VitalAlarm.High || Alarm == VitalAlarm.Low ? Resources.ValueAlarmed : Resources.ValueRegular, Percentage);

            return string.Format(Resources.VitalSpMet, Valid ? value : Resources.Invalid);
        }
    }
}
