/*
 * Holds one Spo2 reading as a whole-number short percentage with its alarm, where the SpHb, SpMet
 * and SpOc vitals use doubles. It otherwise follows their pattern: fields that can't change after
 * construction, -1 as the no-reading marker, and equality, hash and display text built from the
 * alarm and the percentage.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class VitalSpo2 : Vital, IVitalSpo2
    {
        private short _percentage;
        private VitalAlarm _alarm;

        public VitalSpo2(int xPosition, int yPosition, VitalAlarm alarm, short percentage) : base(xPosition, yPosition, VitalType.Spo2)
        {
            Alarm = alarm;
            Percentage = percentage;
        }

        public short Percentage
        {
            get { return _percentage; }
            private set { _percentage = value; }
        }

        public override bool Valid
        {
            // This is an integer comparison, so only -1 is invalid; 0 and every other short value
            // pass.
            get { return Percentage != -1; }
        }

        public override bool TimeInsensitiveEquals(IVital other)
        {
            return base.TimeInsensitiveEquals(other) && other is IVitalSpo2 vitalSpo2 && Alarm.Equals(vitalSpo2.Alarm) && Percentage.Equals(vitalSpo2.Percentage);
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
            // The value string is built even when the reading is invalid. The outer format then
            // uses Resources.Invalid in its place.
            var value = string.Format(Alarm == VitalAlarm.High || Alarm == VitalAlarm.Low ? Resources.ValueAlarmed : Resources.ValueRegular, Percentage);

            return string.Format(Resources.VitalSpo2, Valid ? value : Resources.Invalid);
        }
    }
}
