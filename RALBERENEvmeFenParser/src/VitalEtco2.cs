using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser {
    using Resource = RALBEREN.EvmeFen.Resource.Resources;
    /// <summary>
    /// This is an end-tidal CO2 reading. It keeps both the exact value and a truncated short copy.
    /// </summary>
    [ComVisible(false)]
    internal class VitalEtco2 : Vital, IVitalEtco2 {
        #region CONSTRUCTORS

        /// <summary>
        /// The Constructor.
        /// </summary>
        /// <param name="seconds">
        /// The seconds value for the VitalEtco2.
        /// </param>
        /// <param name="milliseconds">
        /// The milliseconds value for the VitalEtco2.
        /// </param>
        /// <param name="value">
        /// The alarmed value for the VitalEtco2.
        /// </param>
        /// <param name="units">
        /// The units of Co2.
        /// </param>
        /// <param name="alarm">
        /// The VitalAlarm associated with the VitalEtco2.
        /// </param>
        public VitalEtco2(int seconds, int milliseconds, double value, Co2Units units, VitalAlarm alarm)
            : base(seconds, milliseconds, VitalType.Etco2) {
            Alarm = alarm;
            // The cast truncates toward zero: 35.9 gives 35, -1.0 and -1.5 both give -1 (invalid),
            // and -0.5 gives 0 (valid).
            CO2 = (short) value;
            Value = value;
            Units = units;
        }

        #endregion CONSTRUCTORS

        #region PROPERTIES

        /// <summary>
        /// Gets the Valid condition of the VitalEtco2.
        /// </summary>
        /// <returns>
        /// The Valid condition of the VitalEtco2.
        /// </returns>
        public override bool Valid {
            // Only the truncated copy decides validity, and -1 is the sentinel.
            get { return CO2 != -1; }
        }

        /// <summary>
        /// Gets the CO2 from the VitalEtco2.
        /// </summary>
        public short CO2 { get; private set; }

        /// <summary>
        /// Gets the Co2 value of the VitalEtco2.
        /// </summary>
        public double Value { get; private set; }

        /// <summary>
        /// Gets the co2Units value of the VitalEtco2.
        /// </summary>
        public Co2Units Units { get; private set; }

        /// <summary>
        /// Gets the Vital Alarm of VitalEtco2
        /// </summary>
        public VitalAlarm Alarm { get; private set; }

        #endregion PROPERTIES

        #region METHODS

        /// <summary>
        /// Determines whether this <see cref="VitalEtco2"/> is equal to the other <see cref="VitalEtco2"/>, excluding the timestamp and type.
        /// </summary>
        /// <param name="other">
        /// The <see cref="VitalEtco2"/> to compare with.
        /// </param>
        /// <returns>
        /// <c>true</c> if equal; otherwise, <c>false</c>.
        /// </returns>
        public override bool TimeInsensitiveEquals(IVital other) {
            // Because the base check includes Valid, an invalid reading never equals a valid one.
            if (!base.TimeInsensitiveEquals(other)) {
                return false;
            }

            var otherVital = other as IVitalEtco2;

            if (otherVital != null) {
                // The double Value is compared, not the truncated CO2, so 35.2 and 35.8 are
                // unequal here.
                if (Alarm.Equals(otherVital.Alarm) &&
                    Value.Equals(otherVital.Value) &&
                    Units.Equals(otherVital.Units)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode() {
            // This hashes the same fields that TimeInsensitiveEquals compares, so equal readings
            // hash alike.
            return ((((base.GetHashCode() * 397 ^ Alarm.GetHashCode()) * 397 ^ Value.GetHashCode()) * 397 ^ Units.GetHashCode()));
        }

        /// <summary>
        /// Gets the user presentable string representation of the VitalEtco2.
        /// </summary>
        /// <returns>
        /// The user presentable string representation of the VitalEtco2.
        /// </returns>
        public override string ToString() {
            if (!Valid) {
                return string.Format(Resource.VitalInvalid, Resource.VitalTypeEtco2);
            }

            // MmHg uses the regular format, and every other unit uses the fixed-point one.
            string value = string.Format(Units == Co2Units.Mmhg ? Resource.ValueRegular : Resource.ValueRegularFixed,
                                         Value);

            // Only High and Low add the alarm marker. Any other alarm value shows the plain
            // number.
            if (Alarm == VitalAlarm.High || Alarm == VitalAlarm.Low) {
                value = string.Format(Resource.ValueAlarmed, value);
            }

            return string.Format(Resource.VitalEtco2, value, Units.Description());
        }

        #endregion METHODS
    }
}
