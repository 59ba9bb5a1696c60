/*
 * Holds one pressure reading: systolic, diastolic and mean values with their alarms, plus pulse,
 * channel, label, zeroing flag, units and display format. Each pressure is kept twice, as a short
 * in mmHg and as a double in the reading's own units. FromMmhg or ToMmhg fills whichever side the
 * chosen constructor did not receive. Valid and ToString share one rule for when only the mean is
 * required and shown. TimeInsensitiveEquals compares the mmHg shorts, while the hash code also
 * folds in the actual-unit doubles.
 */
namespace RALBEREN.EvmeFen.Parser
{
    using System.Runtime.InteropServices;
    using Resource;
    using Utils;

    [ComVisible(false)]
    class VitalIbp : Vital, IVitalIbp
    {
        /// <summary>
        /// Takes pressures already in mmHg and derives the actual-unit doubles with FromMmhg. For
        /// example, 100 with non-mmHg units stores Systolic 100 and SystolicInActualUnits 13.322.
        /// </summary>
        public VitalIbp(int seconds, int milliseconds, short systolic, short diastolic, short mean, short pulse, VitalAlarm systolicAlarm,
                        VitalAlarm diastolicAlarm, VitalAlarm meanAlarm, IbpLabel label, short channel, bool zeroed, PressureUnits units,
                        IbpDisplayFormat displayFormat = IbpDisplayFormat.None)
            : base(seconds, milliseconds, VitalType.Ibp)
        {
            Systolic = systolic;
            Diastolic = diastolic;
            Mean = mean;
            SystolicInActualUnits = VitalIbp.FromMmhg(systolic, units);
            DiastolicInActualUnits = VitalIbp.FromMmhg(diastolic, units);
            MeanInActualUnits = VitalIbp.FromMmhg(mean, units);
            Pulse = pulse;
            SystolicAlarm = systolicAlarm;
            DiastolicAlarm = diastolicAlarm;
            MeanAlarm = meanAlarm;
            Label = label;
            Channel = channel;
            Zeroed = zeroed;
            Units = units;
            DisplayFormat = displayFormat;
        }

        /// <summary>
        /// Takes pressures in the given units and derives the mmHg shorts with ToMmhg. For example,
        /// 13.3 in non-mmHg units gives 99.83, which truncates to Systolic 99, while
        /// SystolicInActualUnits keeps 13.3.
        /// </summary>
        public VitalIbp(int seconds, int milliseconds, double systolic, double diastolic, double mean, short pulse, VitalAlarm systolicAlarm,
                        VitalAlarm diastolicAlarm, VitalAlarm meanAlarm, IbpLabel label, short channel, bool zeroed, PressureUnits units,
                        IbpDisplayFormat displayFormat = IbpDisplayFormat.None)
            : base(seconds, milliseconds, VitalType.Ibp)
        {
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
            Label = label;
            Channel = channel;
            Zeroed = zeroed;
            Units = units;
            DisplayFormat = displayFormat;
        }

        /// <summary>
        /// Decides whether the reading is mean-only. An explicit display format wins, and only Mean
        /// returns true. With format None the label decides, and Cvp, LACVP and P2 return true.
        /// </summary>
        private bool IsPVC()
        {
            var format = DisplayFormat;
            if (format != IbpDisplayFormat.None)
            {
                if (format == IbpDisplayFormat.Mean)
                {
                    return true;
                }
            }
            else
            {
                var label = Label;
                if (label == IbpLabel.Cvp || label == IbpLabel.LACVP || label == IbpLabel.P2)
                {
                    return true;
                }
            }
            return false;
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

        public short Channel { get; private set; }

        public IbpLabel Label { get; private set; }

        public bool Zeroed { get; private set; }

        /// <summary>
        /// Requires a zeroed channel and a mean other than -1. Systolic and diastolic must also
        /// differ from -1 unless IsPVC reports a mean-only reading.
        /// </summary>
        public override bool Valid
        {
            get
            {
                // The mean is always present for a valid IBP vital, but it may or may not be displayed.
                return Zeroed && Mean != -1 &&
                       (IsPVC() || (Systolic != -1 && Diastolic != -1));
            }
        }

        public override bool TimeInsensitiveEquals(IVital other)
        {
            if (!base.TimeInsensitiveEquals(other))
            {
                return false;
            }
            // Matching on the interface lets another IVitalIbp implementation compare equal when
            // every listed field matches.
            if (!(other is IVitalIbp realOther))
            {
                return false;
            }
            return (Systolic.Equals(realOther.Systolic) &&
                    Diastolic.Equals(realOther.Diastolic) &&
                    Mean.Equals(realOther.Mean) &&
                    SystolicAlarm.Equals(realOther.SystolicAlarm) &&
                    DiastolicAlarm.Equals(realOther.DiastolicAlarm) &&
                    MeanAlarm.Equals(realOther.MeanAlarm) &&
                    Pulse.Equals(realOther.Pulse) &&
                    Channel.Equals(realOther.Channel) &&
                    Label.Equals(realOther.Label) &&
                    Zeroed.Equals(realOther.Zeroed) &&
                    DisplayFormat.Equals(realOther.DisplayFormat) &&
                    Units.Equals(realOther.Units));
        }

        /// <summary>
        /// This is the only property with a public setter. Changing it after construction alters
        /// IsPVC, Valid, ToString and the hash code.
        /// </summary>
        public IbpDisplayFormat DisplayFormat { get; set; }

        public PressureUnits Units { get; private set; }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            // Each step multiplies the running value by 397 and XORs in one field. Enums are cast
            // to short, so their numeric value is mixed in directly.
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
            hashCode = (hashCode * 397) ^ Channel.GetHashCode();
            hashCode = (hashCode * 397) ^ (short)Label;
            hashCode = (hashCode * 397) ^ Zeroed.GetHashCode();
            hashCode = (hashCode * 397) ^ (short)DisplayFormat;
            hashCode = (hashCode * 397) ^ (short)Units;
            return hashCode;
        }

        /// <summary>
        /// For mmHg the value passes through unchanged. Any other unit multiplies by 0.13322,
        /// except the -1 marker, which is kept so a missing value stays missing.
        /// </summary>
        public static double FromMmhg(short value, PressureUnits units)
        {
            switch (units)
            {
                case PressureUnits.Mmhg:
                    return value;
                default:
                    return value != -1 ? value * 0.13322 : value;
            }
        }

        /// <summary>
        /// For mmHg the double is cast to short, which truncates toward zero. Other units multiply
        /// by 7.506380423359856, roughly the reciprocal of the 0.13322 in FromMmhg, and truncate
        /// the same way.
        /// </summary>
        public static short ToMmhg(double value, PressureUnits units)
        {
            switch (units)
            {
                case PressureUnits.Mmhg:
                    return (short)value;
                default:
                    // The -1 missing marker is kept as is. 0 is excluded too, but it would convert
                    // to 0 either way.
                    return value != -1 && value != 0 ? (short)(value * 7.506380423359856) : (short)value;
            }
        }

        public override string ToString()
        {
            if (!Valid)
            {
                return string.Format(Resources.VitalInvalid, GetLabelString(Label, Channel));
            }
            // mmHg values use the regular template, and other units use the fixed template.
            var template = Units == PressureUnits.Mmhg ? Resources.ValueRegular : Resources.ValueRegularFixed;
            var systolicValue = string.Format(template, SystolicInActualUnits);
            var diastolicValue = string.Format(template, DiastolicInActualUnits);
            var meanValue = string.Format(template, MeanInActualUnits);
            // Alarm wrapping is applied to the number that is already formatted, so a High or Low
            // alarm nests the regular or fixed text inside the alarmed template. Other alarm
            // values leave it plain.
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
            // Each format picks its own resource template. All of them receive the label string
            // and the units' description, and all but Mean also get the three values in systolic,
            // diastolic, mean order.
            switch (DisplayFormat)
            {
                case IbpDisplayFormat.SystolicDiastolicMean:
                    return string.Format(Resources.VitalPressure, GetLabelString(Label, Channel), systolicValue, diastolicValue, meanValue, EnumUtils.Description(Units, null));
                case IbpDisplayFormat.SystolicDiastolic:
                    return string.Format(Resources.VitalPressureNoMean, GetLabelString(Label, Channel), systolicValue, diastolicValue, meanValue, EnumUtils.Description(Units, null));
                case IbpDisplayFormat.MeanSystolicDiastolic:
                    return string.Format(Resources.VitalPressureMeanFirst, GetLabelString(Label, Channel), systolicValue, diastolicValue, meanValue, EnumUtils.Description(Units, null));
                case IbpDisplayFormat.Mean:
                    return string.Format(Resources.VitalPressureMeanOnly, GetLabelString(Label, Channel), meanValue, EnumUtils.Description(Units, null));
                // With no explicit format, the labels that IsPVC treats as mean-only get the
                // mean-only template. All other labels get the full systolic, diastolic and mean
                // template.
                case IbpDisplayFormat.None:
                    var label = Label;
                    if (label == IbpLabel.Cvp || label == IbpLabel.LACVP || label == IbpLabel.P2)
                    {
                        return string.Format(Resources.VitalPressureMeanOnly, GetLabelString(Label, Channel), meanValue, EnumUtils.Description(Units, null));
                    }
                    return string.Format(Resources.VitalPressure, GetLabelString(Label, Channel), systolicValue, diastolicValue, meanValue, EnumUtils.Description(Units, null));
                // Any format value not listed above yields an empty string.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// A None label is shown as the IBP waveform resource text, a space and the channel number,
        /// so channel 2 ends in " 2". Any other label uses its enum description.
        /// </summary>
        static string GetLabelString(IbpLabel label, int channel)
        {
            if (label == IbpLabel.None)
            {
                return string.Format(Resources.WaveformTypeIBP + @" {0}", channel);
            }
            return EnumUtils.Description(label, null);
        }
    }
}
