/*
 * Holds a twelve-lead record: print settings given at construction, a file extension code, and a
 * group of sub-record references. The constructor leaves the sub-records null, and they are
 * assigned afterwards through public setters. Equality and hashing walk every member in the same
 * order. AcquisitionType derives the acquisition mode from the extension code and the ECG leads.
 */
using System.Linq;
using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class VitalTwl : Vital, IVitalTwl
    {
        private byte _fileExtensionCode;
        private IVitalTwlVersion _version;
        private IVitalTwlEcgData _ecg;
        private IVitalTwlEcgData _extendedEcg;
        private IVitalTwlPatientData _patientData;
        private IVitalTwlPatientInfo _patientInfo;
        private IVitalTwlMeasurementData _measurements;
        private IVitalTwlAciPatientInfo _aciPatientInfo;
        private IVitalTwlAciTipiResults _aciTipiResults;
        private IVitalTwlTpiResults _tpiResults;
        private bool _isNonInterpretive;
        private TwelveLeadPrintFormat _printFormat;
        private bool _printMeasurements;
        private bool _printAnalysis;
        private byte[] _twelveLeadImage;

        public VitalTwl(int xPosition, int yPosition, bool nonInterpretive, TwelveLeadPrintFormat printFormat, bool printMeasurements, bool printAnalysis) :
            base(xPosition, yPosition, VitalType.Twl)
        {
            // PrintFormat is first set to Standard and then replaced by the argument, so the
            // argument decides the final format. An extension code of 0 makes AcquisitionType
            // start out as AcquireAnalysis.
            FileExtensionCode = 0;
            PrintFormat = TwelveLeadPrintFormat.Standard;
            IsNonInterpretive = nonInterpretive;
            PrintFormat = printFormat;
            PrintMeasurements = printMeasurements;
            PrintAnalysis = printAnalysis;
        }

        public override bool Valid
        {
            get
            {
                // No field is checked, so every twelve-lead vital counts as valid, even when all
                // its sub-records are null.
                return true;
            }
        }

        public override bool TimeInsensitiveEquals(IVital other)
        {
            if (!base.TimeInsensitiveEquals(other))
            {
                return false;
            }

            var vitalTwl = other as IVitalTwl;

            // The static object.Equals used for the sub-records handles null: two nulls match, a
            // single null doesn't, and otherwise the sub-record's own Equals decides. The image is
            // a byte array, and arrays compare by reference, so only the same array instance
            // matches.
            return vitalTwl != null && FileExtensionCode == vitalTwl.FileExtensionCode && Equals(Version, vitalTwl.Version) && Equals(Ecg, vitalTwl.Ecg) && Equals(ExtendedEcg, vitalTwl.ExtendedEcg) && Equals(PatientData, vitalTwl.PatientData) && Equals(PatientInfo, vitalTwl.PatientInfo) && Equals(Measurements, vitalTwl.Measurements) && Equals(AciPatientInfo, vitalTwl.AciPatientInfo) && Equals(AciTipiResults, vitalTwl.AciTipiResults) && Equals(TpiResults, vitalTwl.TpiResults) && IsNonInterpretive == vitalTwl.IsNonInterpretive && PrintFormat == vitalTwl.PrintFormat && PrintMeasurements == vitalTwl.PrintMeasurements && PrintAnalysis == vitalTwl.PrintAnalysis && Equals(TwelveLeadImage, vitalTwl.TwelveLeadImage);
        }

        /// <summary>
        /// Only the value 1 changes AcquisitionType; every other code gives AcquireAnalysis.
        /// </summary>
        public byte FileExtensionCode
        {
            get { return _fileExtensionCode; }
            set { _fileExtensionCode = value; }
        }

        public IVitalTwlVersion Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public IVitalTwlEcgData Ecg
        {
            get { return _ecg; }
            set { _ecg = value; }
        }

        public IVitalTwlEcgData ExtendedEcg
        {
            get { return _extendedEcg; }
            set { _extendedEcg = value; }
        }

        public IVitalTwlPatientData PatientData
        {
            get { return _patientData; }
            set { _patientData = value; }
        }

        public IVitalTwlPatientInfo PatientInfo
        {
            get { return _patientInfo; }
            set { _patientInfo = value; }
        }

        public IVitalTwlMeasurementData Measurements
        {
            get { return _measurements; }
            set { _measurements = value; }
        }

        public IVitalTwlAciPatientInfo AciPatientInfo
        {
            get { return _aciPatientInfo; }
            set { _aciPatientInfo = value; }
        }

        public IVitalTwlAciTipiResults AciTipiResults
        {
            get { return _aciTipiResults; }
            set { _aciTipiResults = value; }
        }

        public IVitalTwlTpiResults TpiResults
        {
            get { return _tpiResults; }
            set { _tpiResults = value; }
        }

        public bool IsNonInterpretive
        {
            get { return _isNonInterpretive; }
            set { _isNonInterpretive = value; }
        }

        public TwelveLeadPrintFormat PrintFormat
        {
            get { return _printFormat; }
            set { _printFormat = value; }
        }

        public bool PrintMeasurements
        {
            get { return _printMeasurements; }
            set { _printMeasurements = value; }
        }

        public bool PrintAnalysis
        {
            get { return _printAnalysis; }
            set { _printAnalysis = value; }
        }

        public TwelveLeadAcquisitionType AcquisitionType
        {
            get
            {
                // Without extension code 1 the type stays AcquireAnalysis. With code 1 it becomes
                // AcquireEcg when any sample set has at least one of its first six leads not
                // marked invalid; a null Ecg or all-invalid leads give AcquireAnalysis. Example:
                // code 1 and one sample set whose lead 2 is valid gives AcquireEcg.
                var type = TwelveLeadAcquisitionType.AcquireAnalysis;
                if (FileExtensionCode == 1)
                {
                    var isAcquire = false;
                    // When Ecg is set, SampleSets must be non-null. The || stops at the first
                    // valid lead, so indexes up to 5 are read only when the earlier leads are
                    // invalid, and a sample set then needs six leads. Any stops at the first
                    // sample set that matches.
                    if (Ecg != null && Ecg.SampleSets.Any(ss => !ss.Leads[0].Invalid || !ss.Leads[1].Invalid || !ss.Leads[2].Invalid || !ss.Leads[3].Invalid || !ss.Leads[4].Invalid || !ss.Leads[5].Invalid))
                    {
                        isAcquire = true;
                    }
                    type = isAcquire ? TwelveLeadAcquisitionType.AcquireEcg : TwelveLeadAcquisitionType.AcquireAnalysis;
                }
                return type;
            }
        }

        /// <summary>
        /// It is marked obsolete but still takes part in equality and hashing.
        /// </summary>
        [System.Obsolete]
        public byte[] TwelveLeadImage
        {
            get { return _twelveLeadImage; }
            set { _twelveLeadImage = value; }
        }

        public override int GetHashCode()
        {
            // Mixes every member that TimeInsensitiveEquals compares, in the same order,
            // multiplying by 397 and XORing at each step; null references add 0. The image array
            // hashes by reference, which matches its reference comparison above.
            var hashCode = base.GetHashCode();
            hashCode = (hashCode * 397) ^ FileExtensionCode.GetHashCode();
            hashCode = (hashCode * 397) ^ (Version != null ? Version.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Ecg != null ? Ecg.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (ExtendedEcg != null ? ExtendedEcg.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (PatientData != null ? PatientData.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (PatientInfo != null ? PatientInfo.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Measurements != null ? Measurements.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (AciPatientInfo != null ? AciPatientInfo.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (AciTipiResults != null ? AciTipiResults.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (TpiResults != null ? TpiResults.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (IsNonInterpretive.GetHashCode());
            hashCode = (hashCode * 397) ^ (short)PrintFormat;
            hashCode = (hashCode * 397) ^ (PrintMeasurements.GetHashCode());
            hashCode = (hashCode * 397) ^ (PrintAnalysis.GetHashCode());
            hashCode = (hashCode * 397) ^ (TwelveLeadImage != null ? TwelveLeadImage.GetHashCode() : 0);
            return hashCode;
        }
    }
}
