/*
 * Holds one timed record of vital-sign readings and turns it into one readable line of text. Most
 * readings come with a TrendValueStatus, and most groups of readings also have an installed flag.
 * The constructor sets every numeric reading to -1 with status Invalid, so a caller only fills in
 * what it parsed. ToString goes through the groups in a fixed order and skips groups that are not
 * installed and readings marked Invalid. Each reading it keeps goes through ValueStatusMessage and
 * AddVitalSignStatus, which append labelled text with a separator between items. Equals and
 * GetHashCode use the same list of fields, while CompareTo orders by TimeStamp alone.
 */
using System;
using System.Text;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Compares and orders against any ITrend. Equality reads the other side only through the
    /// interface, so an instance of another ITrend class with the same values can count as equal.
    /// </summary>
    internal class Trend : IComparable<ITrend>, IEquatable<ITrend>, ITrend
    {
        #region Properties

        /// <summary>
        /// Starts at -1 and is the starting value for GetHashCode.
        /// </summary>
        public int RunNumber { get; set; }

        /// <summary>
        /// The only key CompareTo uses. It starts at DateTime.MinValue, which sorts before any time
        /// that has been set.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// ToString prints this with the invariant culture whenever HeartRateStatus is not Invalid.
        /// Unlike most other readings, no installed flag controls it.
        /// </summary>
        public short HeartRate { get; set; }

        /// <summary>
        /// Each status property decides how its reading shows in ToString: Invalid hides it,
        /// AlarmHigh and AlarmLow put an arrow after the value, and any other status prints the
        /// value plainly.
        /// </summary>
        public TrendValueStatus HeartRateStatus { get; set; }

        /// <summary>
        /// Controls the whole NIBP entry in ToString; while this is false, nothing for NIBP is
        /// printed even if its statuses are valid.
        /// </summary>
        public bool NibpInstalled { get; set; }

        /// <summary>
        /// Any unit other than Mmhg makes ToString print all three NIBP values with one decimal
        /// place.
        /// </summary>
        public PressureUnits NibpUnits { get; set; }

        public double NibpSystolic { get; set; }

        public TrendValueStatus NibpSystolicStatus { get; set; }

        public double NibpDiastolic { get; set; }

        public TrendValueStatus NibpDiastolicStatus { get; set; }

        public double NibpMean { get; set; }

        public TrendValueStatus NibpMeanStatus { get; set; }

        /// <summary>
        /// When true, ToString adds the artifact indicator resource text and a warning sign to the
        /// NIBP entry.
        /// </summary>
        public bool NibpArtifact { get; set; }

        /// <summary>
        /// Controls EtCO2, FiCO2 and respiration rate together in ToString.
        /// </summary>
        public bool CapnoInstalled { get; set; }

        public Co2Units Etco2Units { get; set; }

        public double Etco2 { get; set; }

        public TrendValueStatus Etco2Status { get; set; }

        public Co2Units Fico2Units { get; set; }

        public double Fico2 { get; set; }

        public TrendValueStatus Fico2Status { get; set; }

        public short RespirationRate { get; set; }

        public TrendValueStatus RespirationRateStatus { get; set; }

        public bool Spo2Installed { get; set; }

        public short Spo2 { get; set; }

        public bool SpCoInstalled { get; set; }

        public TrendValueStatus Spo2Status { get; set; }

        public double SpCo { get; set; }

        public TrendValueStatus SpCoStatus { get; set; }

        public bool SpMetInstalled { get; set; }

        public double SpMet { get; set; }

        public TrendValueStatus SpMetStatus { get; set; }

        public bool SpHbInstalled { get; set; }

        public double SpHb { get; set; }

        public TrendValueStatus SpHbStatus { get; set; }

        public bool SpOcInstalled { get; set; }

        public double SpOc { get; set; }

        public TrendValueStatus SpOcStatus { get; set; }

        public bool PerfusionIndexInstalled { get; set; }

        public double PerfusionIndex { get; set; }

        public TrendValueStatus PerfusionIndexStatus { get; set; }

        public bool PlethVariabilityIndexiInstalled { get; set; }

        public double PlethVariabilityIndex { get; set; }

        public TrendValueStatus PlethVariabilityIndexStatus { get; set; }

        public TrendOrigin TrendOrigin { get; set; }

        public bool TemperatureInstalled { get; set; }

        /// <summary>
        /// Defaults to Fahrenheit. Its description is appended to each temperature channel that is
        /// printed.
        /// </summary>
        public TemperatureUnit TemperatureUnits { get; set; }

        public double Temperature1 { get; set; }

        public double Temperature2 { get; set; }

        public double TemperatureDelta { get; set; }

        public TrendValueStatus Temperature1Status { get; set; }

        public TrendValueStatus Temperature2Status { get; set; }

        public TrendValueStatus TemperatureDeltaStatus { get; set; }

        public bool IbpInstalled { get; set; }

        public PressureUnits IbpUnits { get; set; }

        public double Ibp1Systolic { get; set; }

        public TrendValueStatus Ibp1SystolicStatus { get; set; }

        public double Ibp1Diastolic { get; set; }

        public TrendValueStatus Ibp1DiastolicStatus { get; set; }

        public double Ibp1Mean { get; set; }

        public TrendValueStatus Ibp1MeanStatus { get; set; }

        /// <summary>
        /// IbpLabel.None makes ToString use a generic IBP name numbered by channel instead of a
        /// label description; the same applies to Ibp2Label and Ibp3Label.
        /// </summary>
        public IbpLabel Ibp1Label { get; set; }

        public double Ibp2Systolic { get; set; }

        public TrendValueStatus Ibp2SystolicStatus { get; set; }

        public double Ibp2Diastolic { get; set; }

        public TrendValueStatus Ibp2DiastolicStatus { get; set; }

        public double Ibp2Mean { get; set; }

        public TrendValueStatus Ibp2MeanStatus { get; set; }

        public IbpLabel Ibp2Label { get; set; }

        public double Ibp3Systolic { get; set; }

        public TrendValueStatus Ibp3SystolicStatus { get; set; }

        public double Ibp3Diastolic { get; set; }

        public TrendValueStatus Ibp3DiastolicStatus { get; set; }

        public double Ibp3Mean { get; set; }

        /// <summary>
        /// Nullable. When it is null, the time slot of the NIBP entry is empty, because a null
        /// format argument prints as nothing.
        /// </summary>
        public DateTime? NibpTimeStamp { get; set; }

        /// <summary>
        /// Compared and hashed, but ToString does not print it.
        /// </summary>
        public HeartRateSource HeartRateSource { get; set; }

        public RespirationSource RespirationSource { get; set; }

        public TrendValueStatus Ibp3MeanStatus { get; set; }

        public IbpLabel Ibp3Label { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Sets every reading to -1 with status Invalid and every installed flag to false. As a
        /// result, ToString on a new instance returns an empty string: heart rate fails its status
        /// check and every other group is either not installed or invalid.
        /// </summary>
        public Trend()
        {
            RunNumber = -1;
            TimeStamp = DateTime.MinValue;
            HeartRate = -1;
            HeartRateStatus = TrendValueStatus.Invalid;
            HeartRateSource = HeartRateSource.Unspecified;

            NibpInstalled = false;
            // Unit defaults only matter once a group is installed. Mmhg here means NIBP values
            // print without forced decimals.
            NibpUnits = PressureUnits.Mmhg;
            NibpSystolic = -1;
            NibpSystolicStatus = TrendValueStatus.Invalid;
            NibpDiastolic = -1;
            NibpDiastolicStatus = TrendValueStatus.Invalid;
            NibpMean = -1;
            NibpMeanStatus = TrendValueStatus.Invalid;
            NibpArtifact = false;
            // Null keeps the NIBP time out of the text until a caller sets it.
            NibpTimeStamp = null;

            CapnoInstalled = false;
            Etco2Units = Co2Units.Mmhg;
            Etco2 = -1;
            Etco2Status = TrendValueStatus.Invalid;
            Fico2Units = Co2Units.Mmhg;
            Fico2 = -1;
            Fico2Status = TrendValueStatus.Invalid;
            RespirationRate = -1;
            RespirationRateStatus = TrendValueStatus.Invalid;
            RespirationSource = RespirationSource.Unspecified;

            Spo2Installed = false;
            Spo2 = -1;
            Spo2Status = TrendValueStatus.Invalid;

            SpCoInstalled = false;
            SpCo = -1;
            SpCoStatus = TrendValueStatus.Invalid;

            SpMetInstalled = false;
            SpMet = -1;
            SpMetStatus = TrendValueStatus.Invalid;

            SpHbInstalled = false;
            SpHb = -1;
            SpHbStatus = TrendValueStatus.Invalid;

            SpOcInstalled = false;
            SpOc = -1;
            SpOcStatus = TrendValueStatus.Invalid;

            PerfusionIndexInstalled = false;
            PerfusionIndex = -1;
            PerfusionIndexStatus = TrendValueStatus.Invalid;

            PlethVariabilityIndexiInstalled = false;
            PlethVariabilityIndex = -1;
            PlethVariabilityIndexStatus = TrendValueStatus.Invalid;

            TemperatureInstalled = false;
            TemperatureUnits = TemperatureUnit.Fahrenheit;
            Temperature1 = -1;
            Temperature2 = -1;
            TemperatureDelta = -1;
            Temperature1Status = TrendValueStatus.Invalid;
            Temperature2Status = TrendValueStatus.Invalid;
            TemperatureDeltaStatus = TrendValueStatus.Invalid;

            IbpInstalled = false;
            IbpUnits = PressureUnits.Mmhg;
            Ibp1Label = IbpLabel.None;
            Ibp1Systolic = -1;
            Ibp1SystolicStatus = TrendValueStatus.Invalid;
            Ibp1Diastolic = -1;
            Ibp1DiastolicStatus = TrendValueStatus.Invalid;
            Ibp1Mean = -1;
            Ibp1MeanStatus = TrendValueStatus.Invalid;

            Ibp2Label = IbpLabel.None;
            Ibp2Systolic = -1;
            Ibp2SystolicStatus = TrendValueStatus.Invalid;
            Ibp2Diastolic = -1;
            Ibp2DiastolicStatus = TrendValueStatus.Invalid;
            Ibp2Mean = -1;
            Ibp2MeanStatus = TrendValueStatus.Invalid;

            Ibp3Label = IbpLabel.None;
            Ibp3Systolic = -1;
            Ibp3SystolicStatus = TrendValueStatus.Invalid;
            Ibp3Diastolic = -1;
            Ibp3DiastolicStatus = TrendValueStatus.Invalid;
            Ibp3Mean = -1;
            Ibp3MeanStatus = TrendValueStatus.Invalid;
        }

        #endregion

        #region IEquatable

        /// <summary>
        /// Compares field by field through the ITrend interface. Doubles use Equals rather than ==,
        /// so two NaN readings count as equal here, whereas with == they would not.
        /// </summary>
        public bool Equals(ITrend other)
        {
            if (other == null)
            {
                return false;
            }
            // Returns early for the same instance so the long chain of field comparisons is
            // skipped.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Any field added to this chain must also be mixed into GetHashCode in the same way.
            // Otherwise two equal trends could get different hashes, and lookups in dictionaries
            // and sets would fail.
            return RunNumber == other.RunNumber &&
                   TimeStamp.Equals(other.TimeStamp) &&
                   HeartRate == other.HeartRate &&
                   HeartRateStatus == other.HeartRateStatus &&
                   NibpInstalled == other.NibpInstalled &&
                   NibpUnits == other.NibpUnits &&
                   NibpSystolic.Equals(other.NibpSystolic) &&
                   NibpSystolicStatus == other.NibpSystolicStatus &&
                   NibpDiastolic.Equals(other.NibpDiastolic) &&
                   NibpDiastolicStatus == other.NibpDiastolicStatus &&
                   NibpMean.Equals(other.NibpMean) &&
                   NibpMeanStatus == other.NibpMeanStatus &&
                   NibpArtifact == other.NibpArtifact &&
                   CapnoInstalled == other.CapnoInstalled &&
                   Etco2Units == other.Etco2Units &&
                   Etco2.Equals(other.Etco2) &&
                   Etco2Status == other.Etco2Status &&
                   Fico2Units == other.Fico2Units &&
                   Fico2.Equals(other.Fico2) &&
                   Fico2Status == other.Fico2Status &&
                   RespirationRate == other.RespirationRate &&
                   RespirationRateStatus == other.RespirationRateStatus &&
                   Spo2Installed == other.Spo2Installed &&
                   Spo2 == other.Spo2 &&
                   SpCoInstalled == other.SpCoInstalled &&
                   Spo2Status == other.Spo2Status &&
                   SpCo.Equals(other.SpCo) &&
                   SpCoStatus == other.SpCoStatus &&
                   SpMetInstalled == other.SpMetInstalled &&
                   SpMet.Equals(other.SpMet) &&
                   SpMetStatus == other.SpMetStatus &&
                   SpHbInstalled == other.SpHbInstalled &&
                   SpHb.Equals(other.SpHb) &&
                   SpHbStatus == other.SpHbStatus &&
                   SpOcInstalled == other.SpOcInstalled &&
                   SpOc.Equals(other.SpOc) &&
                   SpOcStatus == other.SpOcStatus &&
                   PerfusionIndexInstalled == other.PerfusionIndexInstalled &&
                   PerfusionIndex.Equals(other.PerfusionIndex) &&
                   PerfusionIndexStatus == other.PerfusionIndexStatus &&
                   PlethVariabilityIndexiInstalled == other.PlethVariabilityIndexiInstalled &&
                   PlethVariabilityIndex.Equals(other.PlethVariabilityIndex) &&
                   PlethVariabilityIndexStatus == other.PlethVariabilityIndexStatus &&
                   TemperatureInstalled == other.TemperatureInstalled &&
                   TemperatureUnits == other.TemperatureUnits &&
                   Temperature1.Equals(other.Temperature1) &&
                   Temperature2.Equals(other.Temperature2) &&
                   TemperatureDelta.Equals(other.TemperatureDelta) &&
                   Temperature1Status == other.Temperature1Status &&
                   Temperature2Status == other.Temperature2Status &&
                   TemperatureDeltaStatus == other.TemperatureDeltaStatus &&
                   IbpInstalled == other.IbpInstalled &&
                   IbpUnits == other.IbpUnits &&
                   Ibp1Systolic.Equals(other.Ibp1Systolic) &&
                   Ibp1SystolicStatus == other.Ibp1SystolicStatus &&
                   Ibp1Diastolic.Equals(other.Ibp1Diastolic) &&
                   Ibp1DiastolicStatus == other.Ibp1DiastolicStatus &&
                   Ibp1Mean.Equals(other.Ibp1Mean) &&
                   Ibp1MeanStatus == other.Ibp1MeanStatus &&
                   Ibp1Label == other.Ibp1Label &&
                   Ibp2Systolic.Equals(other.Ibp2Systolic) &&
                   Ibp2SystolicStatus == other.Ibp2SystolicStatus &&
                   Ibp2Diastolic.Equals(other.Ibp2Diastolic) &&
                   Ibp2DiastolicStatus == other.Ibp2DiastolicStatus &&
                   Ibp2Mean.Equals(other.Ibp2Mean) &&
                   Ibp2MeanStatus == other.Ibp2MeanStatus &&
                   Ibp2Label == other.Ibp2Label &&
                   Ibp3Systolic.Equals(other.Ibp3Systolic) &&
                   Ibp3SystolicStatus == other.Ibp3SystolicStatus &&
                   Ibp3Diastolic.Equals(other.Ibp3Diastolic) &&
                   Ibp3DiastolicStatus == other.Ibp3DiastolicStatus &&
                   Ibp3Mean.Equals(other.Ibp3Mean) &&
                   Ibp3MeanStatus == other.Ibp3MeanStatus &&
                   Ibp3Label == other.Ibp3Label &&
                   HeartRateSource == other.HeartRateSource &&
                   RespirationSource == other.RespirationSource;
        }

        #endregion

        #region IComparable

        /// <summary>
        /// Orders trends by TimeStamp only, so two trends with the same time compare as 0 even when
        /// Equals returns false. Because this is an explicit implementation, it can only be called
        /// through an IComparable&lt;ITrend&gt; reference.
        /// </summary>
        int IComparable<ITrend>.CompareTo(ITrend other)
        {
            return TimeStamp.CompareTo(other.TimeStamp);
        }

        #endregion

        #region Methods

        #region Overrides

        /// <summary>
        /// Mixes in the same fields that Equals compares, in the same order. For each field it
        /// multiplies the running value by 397 and XORs in that field's hash or numeric value.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the repeated multiplication wrap around on overflow instead of
            // throwing when the build checks arithmetic.
            unchecked
            {
                // Example: RunNumber -1 starts the hash at -1. The next step gives -1 * 397 =
                // -397, which is then XORed with the TimeStamp hash.
                int hashCode = RunNumber;
                hashCode = (hashCode * 397) ^ TimeStamp.GetHashCode();
                hashCode = (hashCode * 397) ^ HeartRate.GetHashCode();
                // Enum values are cast to short and widened to int for the XOR, so the enum's own
                // number is mixed in; a negative value sign-extends.
                hashCode = (hashCode * 397) ^ (short)HeartRateStatus;
                hashCode = (hashCode * 397) ^ NibpInstalled.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)NibpUnits;
                hashCode = (hashCode * 397) ^ NibpSystolic.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)NibpSystolicStatus;
                hashCode = (hashCode * 397) ^ NibpDiastolic.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)NibpDiastolicStatus;
                hashCode = (hashCode * 397) ^ NibpMean.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)NibpMeanStatus;
                hashCode = (hashCode * 397) ^ NibpArtifact.GetHashCode();
                hashCode = (hashCode * 397) ^ CapnoInstalled.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)Etco2Units;
                hashCode = (hashCode * 397) ^ Etco2.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)Etco2Status;
                hashCode = (hashCode * 397) ^ (short)Fico2Units;
                hashCode = (hashCode * 397) ^ Fico2.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)Fico2Status;
                hashCode = (hashCode * 397) ^ RespirationRate.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)RespirationRateStatus;
                hashCode = (hashCode * 397) ^ Spo2Installed.GetHashCode();
                hashCode = (hashCode * 397) ^ Spo2.GetHashCode();
                hashCode = (hashCode * 397) ^ SpCoInstalled.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)Spo2Status;
                hashCode = (hashCode * 397) ^ SpCo.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)SpCoStatus;
                hashCode = (hashCode * 397) ^ SpMetInstalled.GetHashCode();
                hashCode = (hashCode * 397) ^ SpMet.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)SpMetStatus;
                hashCode = (hashCode * 397) ^ SpHbInstalled.GetHashCode();
                hashCode = (hashCode * 397) ^ SpHb.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)SpHbStatus;
                hashCode = (hashCode * 397) ^ SpOcInstalled.GetHashCode();
                hashCode = (hashCode * 397) ^ SpOc.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)SpOcStatus;
                hashCode = (hashCode * 397) ^ PerfusionIndexInstalled.GetHashCode();
                hashCode = (hashCode * 397) ^ PerfusionIndex.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)PerfusionIndexStatus;
                hashCode = (hashCode * 397) ^ PlethVariabilityIndexiInstalled.GetHashCode();
                hashCode = (hashCode * 397) ^ PlethVariabilityIndex.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)PlethVariabilityIndexStatus;
                hashCode = (hashCode * 397) ^ TemperatureInstalled.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)TemperatureUnits;
                hashCode = (hashCode * 397) ^ Temperature1.GetHashCode();
                hashCode = (hashCode * 397) ^ Temperature2.GetHashCode();
                hashCode = (hashCode * 397) ^ TemperatureDelta.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)Temperature1Status;
                hashCode = (hashCode * 397) ^ (short)Temperature2Status;
                hashCode = (hashCode * 397) ^ (short)TemperatureDeltaStatus;
                hashCode = (hashCode * 397) ^ IbpInstalled.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)IbpUnits;
                hashCode = (hashCode * 397) ^ Ibp1Systolic.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)Ibp1SystolicStatus;
                hashCode = (hashCode * 397) ^ Ibp1Diastolic.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)Ibp1DiastolicStatus;
                hashCode = (hashCode * 397) ^ Ibp1Mean.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)Ibp1MeanStatus;
                hashCode = (hashCode * 397) ^ (short)Ibp1Label;
                hashCode = (hashCode * 397) ^ Ibp2Systolic.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)Ibp2SystolicStatus;
                hashCode = (hashCode * 397) ^ Ibp2Diastolic.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)Ibp2DiastolicStatus;
                hashCode = (hashCode * 397) ^ Ibp2Mean.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)Ibp2MeanStatus;
                hashCode = (hashCode * 397) ^ (short)Ibp2Label;
                hashCode = (hashCode * 397) ^ Ibp3Systolic.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)Ibp3SystolicStatus;
                hashCode = (hashCode * 397) ^ Ibp3Diastolic.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)Ibp3DiastolicStatus;
                hashCode = (hashCode * 397) ^ Ibp3Mean.GetHashCode();
                hashCode = (hashCode * 397) ^ (short)Ibp3MeanStatus;
                hashCode = (hashCode * 397) ^ (short)Ibp3Label;
                hashCode = (hashCode * 397) ^ (short)HeartRateSource;
                hashCode = (hashCode * 397) ^ (short)RespirationSource;
                return hashCode;
            }
        }

        /// <summary>
        /// Delegates to the static object.Equals. That returns true when both sides are null, false
        /// when only one is, and otherwise calls the instance Equals(object).
        /// </summary>
        public static bool operator ==(Trend left, Trend right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// Returns the exact opposite of ==, with the same handling of null.
        /// </summary>
        public static bool operator !=(Trend left, Trend right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Accepts any ITrend. Null, or an object that is not an ITrend, fails the pattern match
        /// and gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ITrend trend && Equals(trend);
        }

        /// <summary>
        /// Returns the label's description. If the label is None, it instead returns the IBP
        /// component resource, a space and the channel index; for example, index 2 ends in " 2".
        /// This keeps unlabelled channels apart from each other.
        /// </summary>
        private static string GetIbpLabelString(IbpLabel label, int index)
        {
            if (label == IbpLabel.None)
            {
                return string.Format("{0} {1}", Resources.ComponentIbp, index);
            }
            return label.Description();
        }

        /// <summary>
        /// Builds the text for one reading. AlarmHigh puts an up arrow between value and units, and
        /// AlarmLow a down arrow. Every other status except Invalid gives the value followed by the
        /// units. A null units argument adds nothing, because string concatenation and
        /// Convert.ToString both turn null into an empty string; for example, "120" with AlarmHigh
        /// and null units gives "120↑".
        /// </summary>
        private static string ValueStatusMessage(TrendValueStatus status, object statusValue, object units)
        {
            switch (status)
            {
                case TrendValueStatus.AlarmHigh:
                    return statusValue + "↑" + units;
                case TrendValueStatus.AlarmLow:
                    return statusValue + "↓" + units;
                // Invalid ignores the value entirely, so the -1 placeholder never appears here.
                case TrendValueStatus.Invalid:
                    return Resources.Invalid;
                default:
                    return statusValue.ToString() + Convert.ToString(units);
            }
        }

        /// <summary>
        /// Builds one line of labelled readings in a fixed order: heart rate, NIBP, the CO2 group,
        /// SpO2 through PlethVariabilityIndex, the temperatures, then IBP channels 1 to 3. Heart
        /// rate, respiration rate and the SpO2-related values are formatted with the invariant
        /// culture; NIBP, CO2, temperature and IBP values use the current culture.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            //Add HR
            if (HeartRateStatus != TrendValueStatus.Invalid)
            {
                AddVitalSignStatus(builder, VitalType.HeartRate, HeartRate.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    HeartRateStatus, Resources.UnitsBpm.ToLower());
            }

            if (NibpInstalled)
            {
                // The NIBP entry appears if any of its three statuses is valid, but its value text
                // is only built when systolic is valid. For example, with systolic Invalid and
                // diastolic valid, the entry shows the label followed by the Invalid text alone.
                if (NibpSystolicStatus != TrendValueStatus.Invalid || NibpDiastolicStatus != TrendValueStatus.Invalid || NibpMeanStatus != TrendValueStatus.Invalid)
                {
                    // Mmhg gets the empty format string, which prints a whole value such as 120 as
                    // "120". Any other unit uses "0.0", so 16 prints as "16.0" and 4.17 as "4.2".
                    var unitFormat = NibpUnits == PressureUnits.Mmhg ? string.Empty : "0.0";
                    // Each of the three values goes through ValueStatusMessage with null units, so
                    // an alarm arrow sits directly after its number. The unit text is passed once
                    // as its own format argument. An Invalid diastolic or mean puts the Invalid
                    // text in its slot.
                    AddVitalSignStatus(builder, string.Format(Resources.TrendDescriptor, VitalType.Nibp.Description()),
                        NibpSystolicStatus != TrendValueStatus.Invalid ?
                                string.Format(Resources.TrendValueWithNibpMeasurement,
                                    ValueStatusMessage(NibpSystolicStatus, NibpSystolic.ToString(unitFormat), null),
                                    ValueStatusMessage(NibpDiastolicStatus, NibpDiastolic.ToString(unitFormat), null),
                                    ValueStatusMessage(NibpMeanStatus, NibpMean.ToString(unitFormat), null),
                                    NibpUnits.Description(),
                                    (NibpArtifact == true) ? $"{Resources.ReportTrendArtifactIndicator}⚠" : string.Empty,
                                    NibpTimeStamp?.ToString(Resources.TimeFormat)) :
                                Resources.Invalid);
                }
            }

            //Additional CO2 components cannot exist without CO2 being installed
            if (CapnoInstalled == true)
            {
                //EtCO2  and FiCO2
                var unitFormat = Etco2Units == Co2Units.Mmhg ? string.Empty : "0.0";
                // EtCO2 uses the format chosen just above from Etco2Units.
                if (Etco2Status != TrendValueStatus.Invalid)
                {
                    AddVitalSignStatus(builder, VitalType.Etco2,
                        Etco2.ToString(unitFormat), Etco2Status, Etco2Units.Description());
                }

                if (Fico2Status != TrendValueStatus.Invalid)
                {
                    // FiCO2 chooses its own format from Fico2Units, so the two CO2 values can show
                    // different decimals when their units differ.
                    var fIO2UnitFormat = Fico2Units == Co2Units.Mmhg ? string.Empty : "0.0";
                    AddVitalSignStatus(builder, VitalType.Fico2,
                        Fico2.ToString(fIO2UnitFormat), Fico2Status, Fico2Units.Description());
                }

                //RR
                if (RespirationRateStatus != TrendValueStatus.Invalid)
                {
                    // Respiration rate sits inside the CO2 block, so it is hidden whenever
                    // CapnoInstalled is false, whatever its status.
                    AddVitalSignStatus(builder, VitalType.RespirationRate,
                        RespirationRate.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        RespirationRateStatus, Resources.UnitsBpm.ToLower());
                }
            }

            // Each of these readings needs both its installed flag and a valid status. SpHb and
            // SpOc use their own unit resources; the others use the percent resource.
            if (Spo2Installed == true && Spo2Status != TrendValueStatus.Invalid)
            {
                AddVitalSignStatus(builder, VitalType.Spo2,
                    Spo2.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    Spo2Status, Resources.Spo2UnitsPercent);
            }

            if (SpCoInstalled == true && SpCoStatus != TrendValueStatus.Invalid)
            {
                AddVitalSignStatus(builder, VitalType.SpCo,
                    SpCo.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    SpCoStatus, Resources.Spo2UnitsPercent);
            }

            if (SpMetInstalled == true && SpMetStatus != TrendValueStatus.Invalid)
            {
                AddVitalSignStatus(builder, VitalType.SpMet,
                    SpMet.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    SpMetStatus, Resources.Spo2UnitsPercent);
            }

            if (SpHbInstalled == true && SpHbStatus != TrendValueStatus.Invalid)
            {
                AddVitalSignStatus(builder, VitalType.SpHb,
                    SpHb.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    SpHbStatus, Resources.UnitsGdl);
            }

            if (SpOcInstalled == true && SpOcStatus != TrendValueStatus.Invalid)
            {
                AddVitalSignStatus(builder, VitalType.SpOc,
                    SpOc.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    SpOcStatus, Resources.UnitsMldl);
            }

            if (PerfusionIndexInstalled == true && PerfusionIndexStatus != TrendValueStatus.Invalid)
            {
                AddVitalSignStatus(builder, VitalType.PerfusionIndex,
                    PerfusionIndex.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    PerfusionIndexStatus, Resources.Spo2UnitsPercent);
            }

            if (PlethVariabilityIndexiInstalled == true && PlethVariabilityIndexStatus != TrendValueStatus.Invalid)
            {
                AddVitalSignStatus(builder, VitalType.PlethVariabilityIndex,
                    PlethVariabilityIndex.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    PlethVariabilityIndexStatus, Resources.Spo2UnitsPercent);
            }

            //Temperature 
            if (TemperatureInstalled == true)
            {
                // Temperatures always print with one decimal place; for example, 98.64 becomes
                // "98.6". The message is built first so the units follow any alarm arrow.
                if (Temperature1Status != TrendValueStatus.Invalid)
                {
                    AddVitalSignStatus(builder, string.Format(Resources.TrendDescriptor, TemperatureChannel.One.Description()),
                        ValueStatusMessage(Temperature1Status, Temperature1.ToString("0.0"), TemperatureUnits.Description()));
                }

                if (Temperature2Status != TrendValueStatus.Invalid)
                {
                    AddVitalSignStatus(builder, string.Format(Resources.TrendDescriptor, TemperatureChannel.Two.Description()),
                         ValueStatusMessage(Temperature2Status, Temperature2.ToString("0.0"), TemperatureUnits.Description()));
                }

                if (TemperatureDeltaStatus != TrendValueStatus.Invalid)
                {
                    AddVitalSignStatus(builder, string.Format(Resources.TrendDescriptor, TemperatureChannel.Delta.Description()),
                        ValueStatusMessage(TemperatureDeltaStatus, TemperatureDelta.ToString("0.0"), TemperatureUnits.Description()));
                }
            }

            //IBP
            if (IbpInstalled == true)
            {
                // One format choice covers all three IBP channels because they share IbpUnits.
                var IbpUnitFormat = IbpUnits == PressureUnits.Mmhg ? string.Empty : "0.0";
                // As with NIBP, a channel's entry shows when any of its statuses is valid. Unlike
                // NIBP, there is no systolic check, and each slot gets its own ValueStatusMessage,
                // so Invalid text can fill single slots.
                if (Ibp1SystolicStatus != TrendValueStatus.Invalid || Ibp1DiastolicStatus != TrendValueStatus.Invalid || Ibp1MeanStatus != TrendValueStatus.Invalid)
                {
                    AddVitalSignStatus(builder, string.Format(Resources.TrendDescriptor, GetIbpLabelString(Ibp1Label, 1)),
                        string.Format(Resources.TrendValueWithIbpMeasurement,
                                    ValueStatusMessage(Ibp1SystolicStatus, Ibp1Systolic.ToString(IbpUnitFormat), null),
                                    ValueStatusMessage(Ibp1DiastolicStatus, Ibp1Diastolic.ToString(IbpUnitFormat), null),
                                    ValueStatusMessage(Ibp1MeanStatus, Ibp1Mean.ToString(IbpUnitFormat), null),
                                    IbpUnits.Description()));
                }
                // Channel 2 repeats the channel 1 logic with its own fields and index 2.
                if (Ibp2SystolicStatus != TrendValueStatus.Invalid ||
                    Ibp2DiastolicStatus != TrendValueStatus.Invalid ||
                    Ibp2MeanStatus != TrendValueStatus.Invalid)
                {
                    AddVitalSignStatus(builder, string.Format(Resources.TrendDescriptor, GetIbpLabelString(Ibp2Label, 2)),
                        string.Format(Resources.TrendValueWithIbpMeasurement,
                                    ValueStatusMessage(Ibp2SystolicStatus, Ibp2Systolic.ToString(IbpUnitFormat), null),
                                    ValueStatusMessage(Ibp2DiastolicStatus, Ibp2Diastolic.ToString(IbpUnitFormat), null),
                                    ValueStatusMessage(Ibp2MeanStatus, Ibp2Mean.ToString(IbpUnitFormat), null),
                                    IbpUnits.Description()));
                }
                // Channel 3 repeats the same logic with index 3.
                if (Ibp3SystolicStatus != TrendValueStatus.Invalid ||
                    Ibp3DiastolicStatus != TrendValueStatus.Invalid ||
                    Ibp3MeanStatus != TrendValueStatus.Invalid)
                {
                    AddVitalSignStatus(builder, string.Format(Resources.TrendDescriptor, GetIbpLabelString(Ibp3Label, 3)),
                        string.Format(Resources.TrendValueWithIbpMeasurement,
                                    ValueStatusMessage(Ibp3SystolicStatus, Ibp3Systolic.ToString(IbpUnitFormat), null),
                                    ValueStatusMessage(Ibp3DiastolicStatus, Ibp3Diastolic.ToString(IbpUnitFormat), null),
                                    ValueStatusMessage(Ibp3MeanStatus, Ibp3Mean.ToString(IbpUnitFormat), null),
                                    IbpUnits.Description()));
                }
            }
            // Returns an empty string when no reading qualified.
            return builder.ToString();
        }

        /// <summary>
        /// Puts the separator resource before every entry except the first, which it detects by the
        /// builder being non-empty. It then appends label and message with nothing in between, so
        /// any spacing has to come from the label format.
        /// </summary>
        private static void AddVitalSignStatus(StringBuilder builder, string label, string message)
        {
            if (builder.Length > 0)
            {
                builder.Append(Resources.VitalsDescriptionSeparator);
            }

            builder.Append(label);
            builder.Append(message);
        }

        /// <summary>
        /// Turns the vital type into a label through its description and the descriptor format, and
        /// turns the raw value, status and units into message text through ValueStatusMessage.
        /// </summary>
        private static void AddVitalSignStatus(StringBuilder builder, VitalType label, object message, TrendValueStatus status, object units)
        {
            AddVitalSignStatus(builder, string.Format(Resources.TrendDescriptor, label.Description()),
                    ValueStatusMessage(status, message, units));
        }

        #endregion

        #endregion
    }
}
