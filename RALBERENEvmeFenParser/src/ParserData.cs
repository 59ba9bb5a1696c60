using System;
using System.Linq;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Sample of data in channel
    /// </summary>
    public abstract class DataSample<T> : Data
    {
        /// <summary>
        /// Status Field
        /// </summary>
        protected enum StatusField : byte { 
            /// <summary>
            /// Valid sample
            /// </summary>
            Valid = 0x01, 
            /// <summary>
            /// Missing sample
            /// </summary>
            Missing = 0x02 };
            
        /// <summary>
        /// Value of sample in channel
        /// </summary>
        private T _value;
        /// <summary>
        /// Value of sample in channel
        /// </summary>
        public T Value { get { return _value; } }
        /// <summary>
        /// Set value of sample
        /// </summary>
        /// <param name="value">Value of sample in channel</param>
        protected void SetValue(T value) { _value = value; }

        /// <summary>
        /// Status byte, usually set to appropriate bit in <see cref="StatusField"/>
        /// for specialized derived classes.
        /// </summary>
        private byte _status;
        /// <summary>
        /// Valid sample in channel
        /// </summary>
        public bool Valid { get { return (_status & (byte)StatusField.Valid) != 0; } }
        /// <summary>
        /// Missing sample in channel
        /// </summary>
        public bool Missing { get { return (_status & (byte)StatusField.Missing) != 0; } }
        /// <summary>
        /// Access Status byte, usually set to appropriate bit in <see cref="StatusField"/>
        /// for specialized derived classes.
        /// </summary>
        protected byte Status { get { return _status; } set { _status = value; } }
 
        /// <summary>
        /// Create sample
        /// </summary>
        /// <param name="second">Second data sample taken.</param>
        /// <param name="millisecond">Millisecond data sample within second.</param>
        /// <param name="value">Sample value for channel.</param>
        /// <param name="valid">Valid sample.</param>
        protected DataSample(int second, int millisecond, T value, bool valid)
            : base(second, millisecond)
        {
            // Status is assigned outright, not OR'ed, so it wipes any bits the base may have set;
            // derived constructors must add their own flags after this base call has run.
            Status = valid ? (byte)StatusField.Valid : (byte)0;
            // The value is stored as given; each derived class decides how to scale it for display
            // or conversion.
            SetValue(value);
        }

        /// <summary>
        /// <see cref="Object.ToString()"/> override
        /// </summary>
        public override string ToString()
        {
            // Valid and Missing are independent bits, so a sample can print both ", Invalid" and
            // ", Missing" at once.
            return string.Format(@"Timestamp= {0:00}.{1:000}, Value= {2}{3}{4}",
                Second, Millisecond, Value,
                Valid ? string.Empty : @", Invalid",
                Missing ? @", Missing" : string.Empty);
        }

        /// <summary>
        /// Equals IDataStatus
        /// </summary>
        /// <param name="other">Object to compare against.</param>
        /// <returns>True if equal, else False.</returns>
        public bool Equals(IDataStatus other)
        {
            // Only the status bits are compared: timestamps and values are ignored, so two samples
            // at different times with different values still count as equal here.
            return other != null &&
                Valid == other.Valid &&
                Missing == other.Missing;
        }
    }

    /// <summary>
    /// Cpr sample of data in channel
    /// </summary>
    class DataSampleCpr : DataSample<double>, IDataSampleCpr
    {
        /// <summary>
        /// Create Cpr sample
        /// </summary>
        /// <param name="second">Second data sample taken.</param>
        /// <param name="millisecond">Millisecond data sample within second.</param>
        /// <param name="value">Sample value for channel.</param>
        /// <param name="valid">Valid sample.</param>
        public DataSampleCpr(int second, int millisecond, double value, bool valid)
            : base(second, millisecond, value, valid) { }

        /// <summary>
        /// <see cref="Object.ToString()"/> override
        /// </summary>
        public override string ToString()
        {
            // An invalid sample prints no value at all; a valid one is rounded to a whole percent,
            // for example 47.6 shows as "48%".
            return string.Format(@"Timestamp= {0:00}.{1:000},{2}",
                Second, Millisecond, Valid ? string.Format(@" Value= {0:0}%", Value) : @" Invalid");
        }
    }

    /// <summary>
    /// ECG sample of data in channel.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    class DataSampleEcg : DataSample<short>, IEcgData
    {
        /// <summary>
        /// Private variable to hold PacerDetectionType
        /// </summary>
        private PacerDetectionTypes _pacerDetectionType;
        /// <summary>
        /// Property LeadType in channel
        /// </summary>
        private LeadType _leadType;
        /// <summary>
        /// Private variable to hold Gain
        /// </summary>
        private GainSetting _gain;

        #region Constructors
        /// <summary>
        /// "Empty" sample ECG Sample Constructor
        /// </summary>
        /// <param name="second">Second data sample taken.</param>
        /// <param name="millisecond">Millisecond data sample within second.</param>
        /// <param name="leadType">ECG Lead Type.</param>
        /// <param name="gain">ECG Gain</param>
        internal DataSampleEcg(int second, int millisecond,
            LeadType leadType = LeadType.Pads, GainSetting gain = GainSetting.One)
            : this(second, millisecond, default(short), leadType, gain)
        {
            // This runs after the chained constructor, which passed valid=true, so an empty sample
            // ends up both Valid and Missing; ToString checks Missing first to print it as
            // missing.
            Status |= (byte)StatusField.Missing;
        }

        /// <summary>
        /// Basic ECG Sample Constructor
        /// </summary>
        /// <param name="second">Second data sample taken.</param>
        /// <param name="millisecond">Millisecond data sample within second.</param>
        /// <param name="value">Sample value for channel.</param>
        /// <param name="leadType">ECG Lead Type.</param>
        /// <param name="gain">ECG Gain</param>
        internal DataSampleEcg(int second, int millisecond, short value,
            LeadType leadType = LeadType.Pads, GainSetting gain = GainSetting.One)
            : base(second, millisecond, value, true)
        {
            SetLeadType(leadType);
            SetGain(gain);
            // Pacer type is forced to zero so a basic sample never carries a pacer flag left over
            // from elsewhere.
            SetPacerDetectionType((PacerDetectionTypes)(short)0);  // Insure Blanked Pacer is not set.
        }

        /// <summary>
        /// Full ECG Sample Constructor
        /// </summary>
        /// <param name="second">Second data sample taken.</param>
        /// <param name="millisecond">Millisecond data sample within second.</param>
        /// <param name="value">Sample value for channel.</param>
        /// <param name="hasHeader">Sample has ECG header.</param>
        /// <param name="qrs">QRS event detected?</param>
        /// <param name="highSlew">High slew detected?</param>
        /// <param name="highSlewNoisy">High slew noisy detected?</param>
        /// <param name="pacerDetectionType">Pacer detection type.</param>
        /// <param name="leadType">ECG Lead Type.</param>
        /// <param name="gain">ECG Gain</param>
        internal DataSampleEcg(int second, int millisecond, short value, bool hasHeader, bool qrs,
            bool highSlew, bool highSlewNoisy, PacerDetectionTypes pacerDetectionType, LeadType leadType = LeadType.Pads,
            GainSetting gain = GainSetting.One)
            : base(second, millisecond, value, hasHeader)
        {
            // StatusFlags bits are OR'ed into the same byte as Valid/Missing, so their values must
            // not overlap bits 0x01 and 0x02, or QRS would read back as Valid or Missing.
            if (qrs)
            {
                Status |= (byte)StatusFlags.QrsDetected;
            }

            if (highSlew)
            {
                Status |= (byte)StatusFlags.HighSlewNoted;
            }

            if (highSlewNoisy)
            {
                Status |= (byte)StatusFlags.HighSlewNoisyNoted;
            }

            SetLeadType(leadType);
            SetGain(gain);
            // Lead type, gain and pacer type live in their own fields, not in the Status byte, so
            // Equals(IEcgStatus) compares only lead type among them.
            SetPacerDetectionType(pacerDetectionType);
        }
        #endregion

        /// <summary>
        /// Value of sample in channel in millivolts
        /// </summary>
        public double Value { get { return base.Value * 0.00015259; } }

        /// <summary>
        /// Calculates the short value from a millivolts parameter.
        /// </summary>
        /// <remarks>Rounds down to the nearest ADC Value.</remarks>
        public static short MillivoltsToSample(double mv)
        {
            // The cast truncates toward zero, so negative values round up in magnitude terms; for
            // example 1.0 mV / 0.00015259 = 6553.5, stored as 6553. Inputs beyond about ±5 mV fall
            // outside short range and the unchecked cast wraps them.
            return (short)(mv / 0.00015259);
        }

        /// <summary>
        /// Value of sample in channel in millivolts
        /// </summary>
        public double Millivolts { get { return Value; } }

        /// <summary>
        /// Gets a value indicating if the sample was detected as containing the beginning of a QRS.
        /// </summary>
        public bool QRS { get { return (Status & (byte)StatusFlags.QrsDetected) != 0; } }

        /// <summary>
        /// Gets a value inidicating if the sample was detected as containing high slew rate.
        /// </summary>
        public bool HighSlew { get { return (Status & (byte)StatusFlags.HighSlewNoted) != 0; } }

        /// <summary>
        /// Gets a value inidicating if the sample was detected as containing high slew rate and had been determined to be high slew noisy.
        /// </summary>
        public bool HighSlewNoisy { get { return (Status & (byte)StatusFlags.HighSlewNoisyNoted) != 0; } }

        /// <summary>
        /// Gets the pacer detection type of the sample.
        /// </summary>
        public PacerDetectionTypes PacerDetectionType { get { return _pacerDetectionType; } }
        /// <summary>
        /// Set _pacerDetectionType to value
        /// </summary>
        /// <param name="pacerDetectionType">PacerDetectionType Value</param>
        private void SetPacerDetectionType(PacerDetectionTypes pacerDetectionType) { _pacerDetectionType = pacerDetectionType; }

        /// <summary>
        /// Type of Lead Placement.
        /// </summary>
        public LeadType LeadType { get { return _leadType; } }
        /// <summary>
        /// Set _leadType to value
        /// </summary>
        /// <param name="leadType">LeadType Value</param>
        private void SetLeadType(LeadType leadType) { _leadType = leadType; }

        /// <summary>
        /// ECG Gain.
        /// </summary>
        public GainSetting Gain { get { return _gain; } }
        /// <summary>
        /// Set _gain to value
        /// </summary>
        /// <param name="gain">Gain Value</param>
        private void SetGain(GainSetting gain) { _gain = gain; }

        /// <summary>
        /// Override ToString()
        /// </summary>
        public override string ToString()
        {
            // Missing samples print only their timestamp; gain, lead and flags are skipped even if
            // they were set.
            if (!Missing)
                return string.Format(@"Second= {0}, Millisecond= {1}, Gain= {2}, LeadType= {3},{4} {5}{6}{7}{8}",
                    Second, Millisecond,
                    string.Format(Resources.EventGain, EnumUtils.Description(Gain)),
                    EnumUtils.Description(LeadType),
                    Valid ? string.Format(@" Value= {0:0.0}mV", Millivolts) : @" Invalid",
                    PacerDetectionType.ToString(),
                    QRS ? @", QRS" : string.Empty,
                    HighSlew ? @", HighSlew" : string.Empty,
                    HighSlewNoisy ? @", HighSlewNoisy" : string.Empty);
            else
                return string.Format(@"Second= {0}, Millisecond= {1}, Missing",
                    Second, Millisecond);
        }

        /// <summary>
        /// Equals IEcgStatus
        /// </summary>
        /// <param name="other">Object to compare against.</param>
        /// <returns>True if equal, else False.</returns>
        public bool Equals(IEcgStatus other)
        {
            // The lead type takes part only when the other object is also an IEcgData; a plain
            // IEcgStatus is matched on flags alone.
            var otherEcg = other as IEcgData;

            return other != null &&
                Valid == other.Valid && Missing == other.Missing && QRS == other.QRS &&
                    HighSlew == other.HighSlew && HighSlewNoisy == other.HighSlewNoisy &&
                        (otherEcg == null || LeadType == otherEcg.LeadType);
        }
    }

    /// <summary>
    /// ETCO2 sample of data in channel.
    /// </summary>
    class DataSampleEtco2 : DataSample<double>, IDataSampleEtco2
    {
        /// <summary>
        /// Private variable to hold the CO2 units
        /// </summary>
        private Co2Units _units;
        /// <summary>
        /// Private variable to hold whether or not it was auto breath
        /// </summary>
        private bool _breathDetected;

        /// <summary>
        /// Create ETCO2 sample
        /// </summary>
        /// <param name="second">Second data sample taken.</param>
        /// <param name="millisecond">Millisecond data sample within second.</param>
        /// <param name="value">Sample value for channel.</param>
        /// <param name="valid">Valid sample.</param>
        /// <param name="units"><see cref="Co2Units"/></param>
        /// <param name="breathDetected">True if breath detected.</param>
        public DataSampleEtco2(int second, int millisecond, double value,
            bool valid, Co2Units units, bool breathDetected = false)
            : base(second, millisecond, value, valid)
        {
            SetUnits(units);
            SetBreathDetected(breathDetected);
        }
        /// <summary>
        /// Units property on ETCO2
        /// </summary>
        public Co2Units Units { get { return _units; } }
        /// <summary>
        /// Internal mutator for the private _units member variable.
        /// </summary>
        /// <param name="value">Value to set _units to.</param>
        private void SetUnits(Co2Units value) { _units = value; }
        /// <summary>
        /// BreathDetected property on ETCO2
        /// </summary>
        public bool BreathDetected { get { return _breathDetected; } }
        /// <summary>
        /// Internal mutator for the private _breathDetected member variable.
        /// </summary>
        /// <param name="value">Value to set _breathDetected to.</param>
        private void SetBreathDetected(bool value) { _breathDetected = value; }

        /// <summary>
        /// Gets the converted value of the Etco2 value.
        /// </summary>
        /// <param name="convertTo">To Co2Units to convert the Etco2 value to.</param>
        /// <returns>The converted value.</returns>
        public double ValueAs(Co2Units convertTo)
        {
            // Determing what units we convert it to (if not the same as current).
            switch (Units)
            {
                // Kpa and Percent are treated as the same scale, so converting mmHg to either
                // applies the same factor.
                case Co2Units.Mmhg:
                    // Handle this units conversion
                    switch (convertTo)
                    {
                        case Co2Units.Kpa:
                        case Co2Units.Percent:
                            return Value * ConversionConstants.MmhgToKpa;
                    }
                    // Any conversion not listed, including to the same unit, falls through to the
                    // raw value below.
                    break;

                case Co2Units.Kpa:
                case Co2Units.Percent:
                    // Handle this units conversion
                    switch (convertTo)
                    {
                        case Co2Units.Mmhg:
                            // This is the exact inverse of the mmHg-to-kPa branch, so a round trip
                            // returns the original value apart from floating-point rounding.
                            return Value / ConversionConstants.MmhgToKpa;
                    }
                    break;
            }

            // No change, return raw value.
            return Value;
        }

        /// <summary>
        /// Display in a readable way for logs.
        /// </summary>
        public override string ToString()
        {
            // The base text already carries the Invalid and Missing markers; only the breath flag
            // is added here.
            return string.Format(@"{0}{1}", base.ToString(),
                BreathDetected ? @", BreathDetected" : string.Empty);
        }
    }

    /// <summary>
    /// IBP sample of data in channel.
    /// </summary>
    class DataSampleIbp : DataSample<double>, IDataSampleIbp
    {
        /// <summary>
        /// Private member variable to hold the IbpLabel.
        /// </summary>
        private IbpLabel _label;
        /// <summary>
        /// Private member variable to hold the PressureUnits.
        /// </summary>
        private PressureUnits _units;

        /// <summary>
        /// Create IBP sample
        /// </summary>
        /// <param name="second">Second data sample taken.</param>
        /// <param name="millisecond">Millisecond data sample within second.</param>
        /// <param name="value">Sample value for channel.</param>
        /// <param name="valid">Valid sample.</param>
        /// <param name="label">IBP Label type, default is <see cref="IbpLabel.None"/>.</param>
        /// <param name="units">Units for IBP channel, default is <see cref="PressureUnits.Mmhg"/>.</param>
        public DataSampleIbp(
            int second, int millisecond, double value, bool valid,
            IbpLabel label = IbpLabel.None, PressureUnits units = PressureUnits.Mmhg)
            : base(second, millisecond, value, valid)
        {
            SetLabel(label);
            SetUnits(units);
        }
        /// <summary>
        /// Label property on IBP.
        /// </summary>
        public IbpLabel Label { get { return _label; } }
        /// <summary>
        /// Set label on IBP.
        /// </summary>
        private void SetLabel(IbpLabel value) { _label = value; }

        /// <summary>
        /// Units property on IBP.
        /// </summary>
        public PressureUnits Units { get { return _units; } }
        /// <summary>
        /// Set units on IBP.
        /// </summary>
        private void SetUnits(PressureUnits value) { _units = value; }

        /// <summary>
        /// <see cref="Object.ToString()"/> override.
        /// </summary>
        public override string ToString()
        {
            // Invalid values show the localized Invalid text in place of the number, but the units
            // are still printed after it.
            return string.Format(
                @"Timestamp= {0:00}.{1:000}{2}, Value= {3} {4}{5}",
                Second, Millisecond,
                Label != IbpLabel.None ? @" " + EnumUtils.Description(Label) : string.Empty,
                Valid ? Value.ToString(@"F0") : Resources.Invalid,
                EnumUtils.Description(Units),
                Missing ? @", Missing" : string.Empty);
        }
    }

    /// <summary>
    /// Impedance sample of data in channel.
    /// </summary>
    class DataSampleImpedance : DataSample<double>, IDataSampleImpedance
    {
        /// <summary>
        /// Private variable to hold whether or not it was auto breath.
        /// </summary>
        private bool _breathDetected;

        /// <summary>
        /// Create Impedance Sample
        /// </summary>
        /// <param name="second">Second data sample taken.</param>
        /// <param name="millisecond">Millisecond data sample within second.</param>
        /// <param name="value">Sample value for channel.</param>
        /// <param name="valid">Valid sample.</param>
        /// <param name="breathDetected">Breath Detected.</param>
        public DataSampleImpedance(
            int second, int millisecond, double value, bool valid, bool breathDetected)
            : base(second, millisecond, value, valid)
        {
            SetBreathDetected(breathDetected);
        }
        /// <summary>
        /// BreathDetected property.
        /// </summary>
        public bool BreathDetected { get { return _breathDetected; } }
        /// <summary>
        /// BreathDetected property.
        /// </summary>
        private void SetBreathDetected(bool value) { _breathDetected = value; }

        /// <summary>
        /// <see cref="Object.ToString()"/> override.
        /// </summary>
        public override string ToString()
        {
            // Impedance is shown with one decimal even when the sample is invalid; validity only
            // adds a marker.
            return string.Format(@"Timestamp= {0:00}.{1:000}, Value= {2 :0.0}{3}{4}{5}",
                Second, Millisecond, Value,
                Valid ? string.Empty : @", Invalid", Missing ? @", Missing" : string.Empty,
                BreathDetected ? @", BreathDetected" : string.Empty);
        }
    }

    /// <summary>
    /// Spo2 sample of data in channel.
    /// </summary>
    class DataSampleSpo2 : DataSample<double>, IDataSampleSpo2
    {
        /// <summary>
        /// Create Spo2 sample.
        /// </summary>
        /// <param name="second">Second data sample taken.</param>
        /// <param name="millisecond">Millisecond data sample within second.</param>
        /// <param name="value">Sample value for channel.</param>
        /// <param name="valid">Valid sample.</param>
        public DataSampleSpo2(int second, int millisecond, double value, bool valid)
            : base(second, millisecond, value, valid) { }
    }
}
