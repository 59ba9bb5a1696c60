/*
 * Stores the measured intervals, rates, axes and flags of one ECG record. It builds a readable
 * text of analysis statements, either from ready-made strings or from numeric codes looked up in
 * localized resources. The constructor sets defaults that Equals and GetHashCode then compare.
 * Axis properties normalize through Posit on both set and get. Analyses is rebuilt on every read,
 * and Equals and GetHashCode compare that text instead of the AnalysisStrings and AnalysisCodes
 * arrays. As a result, objects with different arrays but the same resulting text are equal.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class VitalTwlPatientData : IEquatable<IVitalTwlPatientData>, IVitalTwlPatientData
    {
        private Int64 _paxis;
        private Int64 _raxis;
        private Int64 _taxis;
        private string[] _analysisStrings;
        private Int64 _ventRate;
        private Int64 _pDuration;
        private Int64 _prInterval;
        private Int64 _qrsDuration;
        private Int64 _qtDuration;
        private Int64 _qtcDuration;
        private int _heartRate;
        private HeartRateSource _ventricularRateSource;
        private HeartRateStatus _ventricularRateStatus;
        private Int64[] _analysisCodes;
        private SimoonsResult _simoons;
        private CultureInfo _culture;
        private bool _acuteStemi;
        private bool _stemi;
        private Int32 _vitalHeartRate;

        public VitalTwlPatientData()
        {
            HeartRateSource = HeartRateSource.Unspecified;
            Simoons = SimoonsResult.NoResult;
            // Falls back to the current culture when Resources.Culture is null, so Culture starts
            // non-null for the resource lookups.
            Culture = Resources.Culture ?? CultureInfo.CurrentCulture;
            // Starts at -1, unlike the other numeric fields, which start at 0.
            VitalHeartRate = -1;
        }

        public string[] AnalysisStrings
        {
            get { return _analysisStrings; }
            set { _analysisStrings = value; }
        }

        public bool Equals(IVitalTwlPatientData other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Compares the computed Analyses text, not AnalysisStrings or AnalysisCodes. Axes are
            // compared through their normalized getters, and Culture is compared too.
            return PAxis == other.PAxis && RAxis == other.RAxis && TAxis == other.TAxis && Equals(Analyses, other.Analyses) && VentRate == other.VentRate && PDuration == other.PDuration && PrInterval == other.PrInterval && QrsDuration == other.QrsDuration && QtDuration == other.QtDuration && QtcDuration == other.QtcDuration && InitialHeartRate == other.InitialHeartRate && HeartRateSource == other.HeartRateSource && HeartRateStatus == other.HeartRateStatus && Simoons == other.Simoons && Equals(Culture, other.Culture) && AcuteStemi == other.AcuteStemi && Stemi == other.Stemi && VitalHeartRate == other.VitalHeartRate;
        }

        public Int64 VentRate
        {
            get { return _ventRate; }
            set { _ventRate = value; }
        }

        public Int64 PDuration
        {
            get { return _pDuration; }
            set { _pDuration = value; }
        }

        public Int64 PrInterval
        {
            get { return _prInterval; }
            set { _prInterval = value; }
        }

        public Int64 QrsDuration
        {
            get { return _qrsDuration; }
            set { _qrsDuration = value; }
        }

        public Int64 QtDuration
        {
            get { return _qtDuration; }
            set { _qtDuration = value; }
        }

        public Int64 QtcDuration
        {
            get { return _qtcDuration; }
            set { _qtcDuration = value; }
        }

        /// <summary>
        /// Value is biased to [-180, 180]
        /// </summary>
        public Int64 PAxis
        {
            // Applies Posit again on read. This leaves a stored value unchanged, because Posit
            // passes anything at or below 180 through.
            get { return Posit(_paxis); }
            // Stores the normalized value. For example, setting 270 stores -90, while 180 stays
            // 180.
            set { _paxis = Posit(value); }
        }

        /// <summary>
        /// Value is biased to [-180, 180]
        /// </summary>
        public Int64 RAxis
        {
            get { return Posit(_raxis); }
            set { _raxis = Posit(value); }
        }

        /// <summary>
        /// Value is biased to [-180, 180]
        /// </summary>
        public Int64 TAxis
        {
            get { return Posit(_taxis); }
            set { _taxis = Posit(value); }
        }

        public int InitialHeartRate
        {
            get { return _heartRate; }
            set { _heartRate = value; }
        }

        /// <summary>
        /// Backed by _ventricularRateSource, which the constructor sets to Unspecified.
        /// HeartRateStatus keeps its enum default of 0.
        /// </summary>
        public HeartRateSource HeartRateSource
        {
            get { return _ventricularRateSource; }
            set { _ventricularRateSource = value; }
        }

        public HeartRateStatus HeartRateStatus
        {
            get { return _ventricularRateStatus; }
            set { _ventricularRateStatus = value; }
        }

        public Int64[] AnalysisCodes
        {
            get { return _analysisCodes; }
            set { _analysisCodes = value; }
        }

        /// <summary>
        /// Read-only and rebuilt on every access, including each Equals and GetHashCode call. It
        /// therefore reflects the current arrays, Simoons and Culture.
        /// </summary>
        public string Analyses
        {
            get
            {
                var result = string.Empty;
                if (AnalysisStrings != null)
                {
                    // AnalysisStrings wins whenever it is non-null: the codes are ignored, and an
                    // empty array yields an empty string here.
                    result = string.Join(Environment.NewLine, AnalysisStrings);
                }
                else if (AnalysisCodes != null)
                {
                    // Stops at the first zero code, so later codes are never read. For example,
                    // {5, 0, 9} uses only 5.
                    foreach (var bitset in AnalysisCodes.TakeWhile(bitset => bitset != 0))
                    {
                        AccumulateAnalysis(bitset, ref result);
                    }
                }
                // Appended in every branch, even when there are no strings or codes, so the text
                // can begin with a newline.
                AccumulateAnalysis(Simoons, ref result);
                return result;
            }
        }

        public SimoonsResult Simoons
        {
            get { return _simoons; }
            set { _simoons = value; }
        }

        public CultureInfo Culture
        {
            get { return _culture; }
            set { _culture = value; }
        }

        public bool AcuteStemi
        {
            get { return _acuteStemi; }
            set { _acuteStemi = value; }
        }

        public bool Stemi
        {
            get { return _stemi; }
            // Only code in this assembly can set Stemi, while AcuteStemi has a public setter.
            internal set { _stemi = value; }
        }

        public Int32 VitalHeartRate
        {
            get { return _vitalHeartRate; }
            set { _vitalHeartRate = value; }
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = PAxis.GetHashCode();
                result = (result*397) ^ RAxis.GetHashCode();
                result = (result*397) ^ TAxis.GetHashCode();
                // Hashes the Analyses text, which Equals compares in place of the arrays.
                result = (result*397) ^ Analyses.GetHashCode();
                result = (result*397) ^ VentRate.GetHashCode();
                result = (result*397) ^ PDuration.GetHashCode();
                result = (result*397) ^ PrInterval.GetHashCode();
                result = (result*397) ^ QrsDuration.GetHashCode();
                result = (result*397) ^ QtDuration.GetHashCode();
                result = (result*397) ^ QtcDuration.GetHashCode();
                result = (result*397) ^ InitialHeartRate;
                result = (result*397) ^ (short) HeartRateSource;
                result = (result*397) ^ (short) HeartRateStatus;
                result = (result*397) ^ (int) Simoons;
                // Culture can be set to null after construction, in which case it contributes 0.
                result = (result*397) ^ (Culture != null ? Culture.GetHashCode() : 0);
                result = (result*397) ^ AcuteStemi.GetHashCode();
                result = (result*397) ^ Stemi.GetHashCode();
                result = (result*397) ^ VitalHeartRate;
                return result;
            }
        }

        public static bool operator ==(VitalTwlPatientData left, VitalTwlPatientData right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(VitalTwlPatientData left, VitalTwlPatientData right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Truncates [0, 360] to [-180, 180]
        /// </summary>
        /// <param name="axis">Axis value, ±degrees</param>
        private static Int64 Posit(Int64 axis)
        {
            // For example, 190 becomes -170 and 360 becomes 0, while -30 and 180 pass through
            // unchanged.
            return axis <= 180 ? axis : axis - 360;
        }

        private void AccumulateAnalysis(Int64 bitset, ref string list)
        {
            // Only the low 12 bits pick the statement. For example, 0x4005 gives mask 5, and the
            // key is Strings.TwelveLead_R_ followed by "5".
            var analysisMask = (Int16) (bitset & 0xfff);
            var str = Strings.TwelveLead_R_ + analysisMask.ToString(CultureInfo.InvariantCulture);
            var desc = Resources.ResourceManager.GetString(str, Culture);
            // A code with missing or empty resource text is skipped entirely, including its 0x4000
            // line break.
            if (string.IsNullOrEmpty(desc))
            {
                return;
            }
            // Leading whitespace is trimmed when the statement starts the text, starts a new line,
            // or follows ". ", so no stray spaces appear at those joins.
            if (list.Length == 0 || list.EndsWith(Environment.NewLine) || list.EndsWith(". "))
            {
                desc = desc.TrimStart();
            }
            list += desc;
            // Bit 0x4000 ends the statement with a line break. Without it, the next statement
            // continues on the same line.
            if ((bitset & 0x4000) != 0)
                list += Environment.NewLine;
        }

        private void AccumulateAnalysis(SimoonsResult simoons, ref string list)
        {
            // Looks up the description of the Simoons value in Culture. A null or empty result
            // adds nothing, not even a newline.
            var simoons2000Ra = EnumUtils.Description(simoons, Culture);
            if (!string.IsNullOrEmpty(simoons2000Ra))
                list += Environment.NewLine + simoons2000Ra;
        }

        public override bool Equals(object obj)
        {
            return obj is IVitalTwlPatientData && Equals((IVitalTwlPatientData) obj);
        }
    }
}
