/*
 * Record holding a PatientDataElement, with read-only properties that forward its gender, unit and
 * mode names.
 */
using System;

namespace Domain
{
    public class PatientData : DomainDataRecord
    {
        public const UInt16 CurrentRecordVersion = 3;
        [RequiredMember]
        public PatientDataElement Patient { get; set; }

        public PatientData() 
        {           
        }
        
        public PatientData(Case caseInfo) : base( caseInfo )
        {
        }
        
        /// <summary>
        /// Patient must be set before these are read; otherwise they throw a
        /// NullReferenceException.
        /// </summary>
        public string Gender { get { return Patient.GenderName; } }
        public string HeightUnits { get { return Patient.HeightUnits; } }
        public string WeightUnits { get { return Patient.WeightUnits; } }
        public string PatientMode { get { return Patient.PatientModeName; } }

    }
}
