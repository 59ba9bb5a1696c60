/*
 * Represents one non-invasive blood pressure reading, stored both as whole mmHg shorts and as
 * doubles in the recorded units. Whichever side the caller does not supply is filled by the static
 * VitalIbp.FromMmhg or VitalIbp.ToMmhg conversion. Every property has a private setter and is set
 * only in a constructor, so a reading does not change after it is built. Valid rejects the reading
 * when any of the three mmHg values is the -1 sentinel. ToString checks Valid before it formats
 * the doubles, marks alarmed values and appends the unit description.
 */
namespace RALBEREN.EvmeFen.Parser
{
    using System.Runtime.InteropServices;
    using Resource;
    using Utils;

    /// <summary>
    /// A non-invasive pressure reading, with conversion rules the same as VitalIbp. Hour and Minute
    /// are stored and compared, but they are separate from the base timestamp.
    /// </summary>
    [ComVisible(false)]
    class VitalNibp : Vital, IVitalNibp
    {
        /// <summary>
        /// This overload treats its pressures as mmHg. For example, systolic 120 with non-mmHg
        /// units keeps Systolic at 120 and sets SystolicInActualUnits to about 15.99.
        /// </summary>
        public VitalNibp(int seconds, int milliseconds, short systolic, short diastolic, short mean, short pulse,
                         VitalAlarm systolicAlarm, VitalAlarm diastolicAlarm, VitalAlarm meanAlarm, bool artifact,
                         short hour, short minute, PressureUnits units)
            : base(seconds, milliseconds, VitalType.Nibp)
        {
            Systolic = systolic;
            Diastolic = diastolic;
            Mean = mean;
            // Converts from mmHg to the recorded units. Sentinel values of -1 are kept so that
            // Valid can detect them.
            SystolicInActualUnits = VitalIbp.FromMmhg(systolic, units);
            DiastolicInActualUnits = VitalIbp.FromMmhg(diastolic, units);
            MeanInActualUnits = VitalIbp.FromMmhg(mean, units);
            Pulse = pulse;
            SystolicAlarm = systolicAlarm;
            DiastolicAlarm = diastolicAlarm;
            MeanAlarm = meanAlarm;
            Artifact = artifact;
            Hour = hour;
            Minute = minute;
            Units = units;
        }

        /// <summary>
        /// This overload treats its pressures as recorded-unit values. For example, 16.0 in
        /// non-mmHg units keeps SystolicInActualUnits at 16.0 and gives Systolic 120. A -1 input
        /// comes out as -1 under either unit, so Valid behaves the same for both overloads.
        /// </summary>
        public VitalNibp(int seconds, int milliseconds, double systolic, double diastolic, double mean, short pulse,
                         VitalAlarm systolicAlarm, VitalAlarm diastolicAlarm, VitalAlarm meanAlarm, bool artifact,
                         short hour, short minute, PressureUnits units)
            : base(seconds, milliseconds, VitalType.Nibp)
        {
            // Truncating to short can turn a fractional reading into a slightly lower mmHg value.
            // An input of 0 stays 0.
            Systolic = VitalIbp.ToMmhg(systolic, units);
            Diastolic = VitalIbp.ToMmhg(diastolic, units);
            Mean = VitalIbp.ToMmhg(mean, units);
            SystolicInActualUnits = systolic;
            DiastolicInActualUnits = diastolic;
            MeanInActualUnits = mean;
            Pulse = pulse;
            SystolicAlarm = systolicAlarm;
            DiastolicAlarm = diastolicAlarm;
            MeanAlarm = meanAlarm;
            Artifact = artifact;
            Hour = hour;
            Minute = minute;
            Units = units;
        }

        public short Systolic { get; private set; }

        public double SystolicInActualUnits { get; private set; }

        public VitalAlarm SystolicAlarm { get; private set; }

        public short Diastolic { get; private set; }

        public double DiastolicInActualUnits { get; private set; }

        public VitalAlarm DiastolicAlarm { get; private set; }

        public short Mean { get; private set; }

        public double MeanInActualUnits { get; private set; }

        public VitalAlarm MeanAlarm { get; private set; }

        public short Pulse { get; private set; }

        /// <summary>
        /// Artifact is stored, compared and hashed, but neither Valid nor ToString reads it.
        /// </summary>
        public bool Artifact { get; private set; }

        /// <summary>
        /// Hour and Minute take part in equality and hashing, but ToString does not show them.
        /// </summary>
        public short Hour { get; private set; }

        public short Minute { get; private set; }

        public PressureUnits Units { get; private set; }

        /// <summary>
        /// All three pressures must be present. Unlike IBP, there is no zeroing flag and no
        /// mean-only case.
        /// </summary>
        public override bool Valid { get { return Systolic != -1 && Diastolic != -1 && Mean != -1; } }

        public override bool TimeInsensitiveEquals(IVital other)
        {
            if (!base.TimeInsensitiveEquals(other))
            {
                return false;
            }
            // The base check runs first, and this check then rejects any vital that does not
            // implement IVitalNibp. The pattern variable gives typed access to the NIBP fields
            // compared below.
            if (!(other is IVitalNibp realOther))
            {
                return false;
            }
            // Hour and Minute take part in the comparison, so the result is insensitive only to
            // the base timestamp.
            return (Systolic.Equals(realOther.Systolic) &&
                    Diastolic.Equals(realOther.Diastolic) &&
                    Mean.Equals(realOther.Mean) &&
                    SystolicAlarm.Equals(realOther.SystolicAlarm) &&
                    DiastolicAlarm.Equals(realOther.DiastolicAlarm) &&
                    MeanAlarm.Equals(realOther.MeanAlarm) &&
                    Pulse.Equals(realOther.Pulse) &&
                    Artifact.Equals(realOther.Artifact) &&
                    Hour.Equals(realOther.Hour) &&
                    Minute.Equals(realOther.Minute) &&
                    Units.Equals(realOther.Units));
        }

        /// <summary>
        /// Includes the converted doubles, which equality does not compare.
        /// </summary>
        public override int GetHashCode()
        {
            // Each step multiplies by 397 and XORs in the next field, so the field order affects
            // the result. Enums are cast to short before they are mixed in. The multiplication
            // wraps on overflow unless the build turns on checked arithmetic.
            var hashCode = base.GetHashCode();
            hashCode = (hashCode * 397) ^ Systolic.GetHashCode();
            hashCode = (hashCode * 397) ^ SystolicInActualUnits.GetHashCode();
            hashCode = (hashCode * 397) ^ (short)SystolicAlarm;
            hashCode = (hashCode * 397) ^ Diastolic.GetHashCode();
            hashCode = (hashCode * 397) ^ DiastolicInActualUnits.GetHashCode();
            hashCode = (hashCode * 397) ^ (short)DiastolicAlarm;
            hashCode = (hashCode * 397) ^ Mean.GetHashCode();
            hashCode = (hashCode * 397) ^ MeanInActualUnits.GetHashCode();
            hashCode = (hashCode * 397) ^ (short)MeanAlarm;
            hashCode = (hashCode * 397) ^ Pulse.GetHashCode();
            hashCode = (hashCode * 397) ^ Artifact.GetHashCode();
            hashCode = (hashCode * 397) ^ Hour.GetHashCode();
            hashCode = (hashCode * 397) ^ Minute.GetHashCode();
            hashCode = (hashCode * 397) ^ (short)Units;
            return hashCode;
        }

        public override string ToString()
        {
            // An invalid reading prints only the NIBP type name and no values, so -1 sentinels
            // never reach the value templates below.
            if (!Valid)
            {
                return string.Format(Resources.VitalInvalid, Resources.VitalTypeNibp);
            }
            // The template follows the units, so non-mmHg values are formatted with the fixed
            // template.
            var template = Units == PressureUnits.Mmhg ? Resources.ValueRegular : Resources.ValueRegularFixed;
            var systolicValue = string.Format(template, SystolicInActualUnits);
            var diastolicValue = string.Format(template, DiastolicInActualUnits);
            var meanValue = string.Format(template, MeanInActualUnits);
            // Only High and Low wrap a value in the alarm template, and any other alarm state
            // leaves it plain. Each of the three pressures is checked on its own, so one alarmed
            // value does not mark the others.
            if (SystolicAlarm == VitalAlarm.High || SystolicAlarm == VitalAlarm.Low)
            {
                systolicValue = string.Format(Resources.ValueAlarmed, systolicValue);
            }
            if (DiastolicAlarm == VitalAlarm.High || DiastolicAlarm == VitalAlarm.Low)
            {
                diastolicValue = string.Format(Resources.ValueAlarmed, diastolicValue);
            }
            if (MeanAlarm == VitalAlarm.High || MeanAlarm == VitalAlarm.Low)
            {
                meanValue = string.Format(Resources.ValueAlarmed, meanValue);
            }
            // NIBP has no display-format choice, so every valid reading uses the full pressure
            // template. The template receives the type name, all three values and the unit
            // description in the same argument order as IBP's systolic-diastolic-mean case.
            return string.Format(Resources.VitalPressure, Resources.VitalTypeNibp, systolicValue, diastolicValue, meanValue, EnumUtils.Description(Units, null));
        }
    }
}
