using System;
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser {
    /// <summary>
    /// This is an inspired CO2 reading. Its structure mirrors VitalEtco2, but equality uses the
    /// truncated value.
    /// </summary>
    [ComVisible(false)]
    internal class VitalFico2 : Vital, IVitalFico2 {
        #region CONSTRUCTORS

        /// <summary>
        /// The Constructor.
        /// </summary>
        /// <param name="seconds">
        /// The seconds value for the VitalFico2.
        /// </param>
        /// <param name="milliseconds">
        /// The milliseconds value for the VitalFico2.
        /// </param>
        /// <param name="value">
        /// The value alarmed of VitalFico2.
        /// </param>
        /// <param name="units">
        /// The units of Co2.
        /// </param>
        /// <param name="alarm">
        /// The VitalAlarm associated with the VitalFico2.
        /// </param>
        public VitalFico2(int seconds, int milliseconds, double value, Co2Units units, VitalAlarm alarm)
            : base(seconds, milliseconds, VitalType.Fico2) {
            Alarm = alarm;
            // This truncates toward zero in the same way as the end-tidal reading. Any value from
            // -1.99 to -1.0 becomes the invalid -1.
            CO2 = (short) value;
            Value = value;
            Units = units;
        }

        #endregion CONSTRUCTORS

        #region PROPERTIES

        /// <summary>
        /// Gets the Co2 value of VitalFico2.
        /// </summary>
        public double Value { get; private set; }

        /// <summary>
        /// Gets the Valid condition of the VitalFico2.
        /// </summary>
        /// <returns>
        /// The Valid condition of the VitalFico2.
        /// </returns>
        public override bool Valid {
            // The -1 sentinel applies to the truncated copy, not to Value.
            get { return CO2 != -1; }
        }

        /// <summary>
        /// Gets the CO2 from the VitalFico2.
        /// </summary>
        public short CO2 { get; private set; }

        /// <summary>
        /// Gets the Units of Co2.
        /// </summary>
        public Co2Units Units { get; private set; }

        /// <summary>
        /// Gets the VitalAlarm value of VitalFico2.
        /// </summary>
        public VitalAlarm Alarm { get; private set; }

        #endregion PROPERTIES

        #region METHODS

        /// <summary>
        /// Determines whether this <see cref="VitalFico2"/> is equal to the other <see cref="VitalFico2"/>, excluding the timestamp and type.
        /// </summary>
        /// <param name="other">
        /// The <see cref="VitalFico2"/> to compare with.
        /// </param>
        /// <returns>
        /// <c>true</c> if equal; otherwise, <c>false</c>.
        /// </returns>
        public override bool TimeInsensitiveEquals(IVital other) {
            // A mismatch in type or validity returns before the cast.
            if (!base.TimeInsensitiveEquals(other)) {
                return false;
            }

            var vitalFico = other as IVitalFico2;

            if (vitalFico != null) {
                // CO2 is compared, not Value, so 0.3 and 0.7 both truncate to 0 and count as equal
                // even though they display differently.
                if (Alarm.Equals(vitalFico.Alarm) &&
                    CO2.Equals(vitalFico.CO2) &&
                    Units.Equals(vitalFico.Units)) {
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
            // CO2 is used here so the hash agrees with the truncated comparison above.
            return ((((base.GetHashCode() * 397 ^ Alarm.GetHashCode()) * 397 ^ CO2.GetHashCode()) * 397 ^ Units.GetHashCode()));
        }

        /// <summary>
        /// Gets the user presentable string representation of the VitalFico2.
        /// </summary>
        /// <returns>
        /// The user presentable string representation of the VitalFico2.
        /// </returns>
        public override string ToString() {
            if (!Valid) {
                return string.Format(Resources.VitalInvalid, Resources.VitalTypeFico2);
            }

            // The displayed text uses the untruncated Value, so two readings that compare equal
            // can still display differently.
            string value = string.Format(Units == Co2Units.Mmhg ? Resources.ValueRegular : Resources.ValueRegularFixed,
                                         Value);

            // The alarm marker is added only for High or Low.
            if (Alarm == VitalAlarm.High || Alarm == VitalAlarm.Low) {
                value = string.Format(Resources.ValueAlarmed, value);
            }

            return string.Format(Resources.VitalFico2, value, Units.Description());
        }

        #endregion METHODS
    }
}
