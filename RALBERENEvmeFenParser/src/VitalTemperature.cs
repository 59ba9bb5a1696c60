/*
 * Holds two temperature channels, one alarm for each channel, one alarm for their difference, and
 * the unit they are in. Each channel is judged on its own: -1 marks it missing, the difference
 * exists only when both channels are present, and the vital is valid when either one is. ToString
 * builds its text from these flags, emitting only the parts that are present, each followed by a
 * comma and a space, and then the unit's description.
 */
using System;
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class VitalTemperature : Vital, IVitalTemperature
    {
        private float _temperature0;
        private float _temperature1;
        private VitalAlarm _temperature0Alarm;
        private VitalAlarm _temperature1Alarm;
        private VitalAlarm _DTalarm;
        private TemperatureUnit _units;

        public VitalTemperature(int xPosition, int yPosition, float temperature0, float temperature1, VitalAlarm temperature0Alarm,
            VitalAlarm temperature1Alarm, VitalAlarm DTalarm, TemperatureUnit units) : base(xPosition, yPosition, VitalType.Temperature)
        {
            Temperature0 = temperature0;
            Temperature1 = temperature1;
            Temperature0Alarm = temperature0Alarm;
            Temperature1Alarm = temperature1Alarm;
            DeltaAlarm = DTalarm;
            Units = units;
        }

        public float TemperatureDelta
        {
            // The difference is absolute, so channel order doesn't matter: 36.5 and 37.25 give
            // 0.75 either way. When either channel is missing it returns -1, the same marker the
            // channels use.
            get { return TemperatureDeltaValid ? Math.Abs(Temperature1 - Temperature0) : -1; }
        }

        public float Temperature0
        {
            get { return _temperature0; }
            private set { _temperature0 = value; }
        }

        public float Temperature1
        {
            get { return _temperature1; }
            private set { _temperature1 = value; }
        }

        public VitalAlarm Temperature0Alarm
        {
            get { return _temperature0Alarm; }
            private set { _temperature0Alarm = value; }
        }

        public VitalAlarm Temperature1Alarm
        {
            get { return _temperature1Alarm; }
            private set { _temperature1Alarm = value; }
        }

        public VitalAlarm DeltaAlarm
        {
            get { return _DTalarm; }
            private set { _DTalarm = value; }
        }

        public TemperatureUnit Units
        {
            get { return _units; }
            private set { _units = value; }
        }

        public bool Temperature0Valid
        {
            // The float widens to double before the comparison, and -1 converts exactly, so only a
            // stored -1 fails; NaN fails too.
            get { return Math.Abs(Temperature0 - (-1.0)) > 0.0; }
        }

        public bool Temperature1Valid
        {
            get { return Math.Abs(Temperature1 - (-1.0)) > 0.0; }
        }

        public bool TemperatureDeltaValid
        {
            // The difference needs both channels, while Valid below needs only one.
            get { return Temperature0Valid && Temperature1Valid; }
        }

        public override bool Valid
        {
            get { return Temperature0Valid || Temperature1Valid; }
        }

        public override bool TimeInsensitiveEquals(IVital other)
        {
            return base.TimeInsensitiveEquals(other) && other is IVitalTemperature vitalTemperature && Temperature0.Equals(vitalTemperature.Temperature0) &&
                Temperature1.Equals(vitalTemperature.Temperature1) && Temperature0Alarm.Equals(vitalTemperature.Temperature0Alarm) &&
                Temperature1Alarm.Equals(vitalTemperature.Temperature1Alarm) && DeltaAlarm.Equals(vitalTemperature.DeltaAlarm) &&
                Units.Equals(vitalTemperature.Units);
        }

        public override int GetHashCode()
        {
            // This is the same multiply-by-397 and XOR chain as the other vitals, adding fields in
            // the order TimeInsensitiveEquals compares them. Alarms and units enter as enum values
            // cast to short.
            return ((((((base.GetHashCode() * 397) ^ Temperature0.GetHashCode()) * 397 ^ Temperature1.GetHashCode()) * 397 ^ (short)Temperature0Alarm) *
                397 ^ (short)Temperature1Alarm) * 397 ^ (short)DeltaAlarm) * 397 ^ (short)Units;
        }

        public override string ToString()
        {
            // With neither channel present, the text collapses to the generic invalid message
            // named for temperature, and all the formatting below is skipped.
            if (!Temperature0Valid && !Temperature1Valid)
            {
                return string.Format(Resources.VitalInvalid, Resources.VitalTypeTemperature);
            }

            var temperature0Valid = Temperature0Valid;
            var temperature1Valid = Temperature1Valid;
            var temperatureDtValid = TemperatureDeltaValid;

            var temp0Alarmed = Temperature0Alarm == VitalAlarm.High || Temperature0Alarm == VitalAlarm.Low;
            var temp1Alarmed = Temperature1Alarm == VitalAlarm.High || Temperature1Alarm == VitalAlarm.Low;
            var tempDtAlarmed = DeltaAlarm == VitalAlarm.High || DeltaAlarm == VitalAlarm.Low;

            // F2 always prints two decimals, so 37 becomes "37.00", and the decimal separator
            // follows the current culture. A string is built for every part, including "-1.00" for
            // a missing delta, but only the valid parts are used below.
            var temp0 = string.Format(temp0Alarmed ? Resources.ValueAlarmed : Resources.ValueRegular, Temperature0.ToString("F2"));
            var temp1 = string.Format(temp1Alarmed ? Resources.ValueAlarmed : Resources.ValueRegular, Temperature1.ToString("F2"));
            var deltaT = string.Format(tempDtAlarmed ? Resources.ValueAlarmed : Resources.ValueRegular, TemperatureDelta.ToString("F2"));

            // Trace with T0 = 37.00 and T1 missing: the T0 part plus ", ", two empty parts, then
            // the unit description. Past the early return at least one channel is valid, so the
            // unit is always included.
            return string.Format(Resources.VitalTemperature, temperature0Valid ? string.Format(Resources.VitalTemperatureT0, temp0) + ", " : string.Empty,
                temperature1Valid ? string.Format(Resources.VitalTemperatureT1, temp1) + ", " : string.Empty,
                temperatureDtValid ? string.Format(Resources.VitalTemperatureDT, deltaT) + ", " : string.Empty,
                temperature0Valid || temperature1Valid || temperatureDtValid ? EnumUtils.Description(Units) : string.Empty);
        }
    }
}
