/*
 * A plain mutable record of ACI patient inputs, mostly small numeric codes and counts held as byte
 * or short, plus a string Id. Every property is a public getter and setter over one field. No
 * setter checks a range or any link between fields, so values are stored exactly as given.
 */
using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// This class has no Equals or GetHashCode override, so VitalTwl's comparison and hash treat
    /// two separately built instances with the same field values as different.
    /// </summary>
    [ComVisible(false)]
    internal class VitalTwlAciPatientInfo : IVitalTwlAciPatientInfo
    {
        /// <summary>
        /// Null until it is set; no default is assigned.
        /// </summary>
        private string _id;
        private short _age;
        private byte _gender;
        private byte _chestPainPrimary;
        private byte _chestPainSecondary;
        private byte _chestPain;
        private short _heartRate;
        private short _bpSystolic;
        private short _bpDiastolic;
        /// <summary>
        /// Hours and minutes are separate fields with no normalisation, so 1 hour and 90 minutes
        /// stays as given rather than becoming 2 hours and 30 minutes.
        /// </summary>
        private short _hoursSinceOnset;
        private short _minutesSinceOnset;
        private byte _hxDiabetes;
        private byte _hxHypertension;

        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public short Age
        {
            get { return _age; }
            set { _age = value; }
        }

        public byte Gender
        {
            get { return _gender; }
            set { _gender = value; }
        }

        public byte ChestPainPrimary
        {
            get { return _chestPainPrimary; }
            set { _chestPainPrimary = value; }
        }

        public byte ChestPainSecondary
        {
            get { return _chestPainSecondary; }
            set { _chestPainSecondary = value; }
        }

        public byte ChestPain
        {
            get { return _chestPain; }
            set { _chestPain = value; }
        }

        public short HeartRate
        {
            get { return _heartRate; }
            set { _heartRate = value; }
        }

        public short BloodPressureSystolic
        {
            get { return _bpSystolic; }
            set { _bpSystolic = value; }
        }

        public short BloodPressureDiastolic
        {
            get { return _bpDiastolic; }
            set { _bpDiastolic = value; }
        }

        public short HoursSinceOnset
        {
            get { return _hoursSinceOnset; }
            set { _hoursSinceOnset = value; }
        }

        public short MinutesSinceOnset
        {
            get { return _minutesSinceOnset; }
            set { _minutesSinceOnset = value; }
        }

        public byte HistoryOfDiabetes
        {
            get { return _hxDiabetes; }
            set { _hxDiabetes = value; }
        }

        public byte HistoryOfHypertension
        {
            get { return _hxHypertension; }
            set { _hxHypertension = value; }
        }
    }
}
