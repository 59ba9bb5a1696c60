/*
 * Holds the tenant and patient details that a rendered header shows, as plain get/set properties
 * with no validation. Two read-only properties derive display text: the age in whole years, from
 * the birth date against the current UTC time, and a gender description looked up through the
 * parser's enum utility.
 */
using System;
using System.Globalization;
using RALBEREN.EvmeFen.SDK;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Rendering
{
    public class HeaderData
    {
        private string owningTenantName;
        private string patientName;
        private string patientId;
        /// <summary>
        /// Null means no known birth date, which makes PatientAge return null.
        /// </summary>
        private Nullable<DateTime> patientDob;
        private GenderType patientGender;
        public HeaderData()
        {
        }

        public string OwningTenantName
        {
            get
            {
                return this.owningTenantName;
            }
            set
            {
                this.owningTenantName = value;
            }
        }

        public string PatientName
        {
            get
            {
                return this.patientName;
            }
            set
            {
                this.patientName = value;
            }
        }

        public string PatientID
        {
            get
            {
                return this.patientId;
            }
            set
            {
                this.patientId = value;
            }
        }

        public Nullable<DateTime> PatientDOB
        {
            get
            {
                return this.patientDob;
            }
            set
            {
                this.patientDob = value;
            }
        }

        public GenderType PatientGender
        {
            get
            {
                return this.patientGender;
            }
            set
            {
                this.patientGender = value;
            }
        }

        public string PatientAge
        {
            get
            {
                if (!this.PatientDOB.HasValue)
                {
                    return null;
                }

                DateTime now = DateTime.UtcNow;
                DateTime birthDate = this.PatientDOB.Value;
                // Subtracting years alone overcounts before this year's birthday: with ten years
                // between the birth year and now, but the birthday still ahead, age drops to 9.
                int age = now.Year - birthDate.Year;
                // AddYears maps a February 29 birth date to February 28 in non-leap years, so the
                // age advances on that day.
                if (now < birthDate.AddYears(age))
                {
                    age--;
                }

                // Invariant culture keeps the digits the same whatever the current culture is.
                return age.ToString(CultureInfo.InvariantCulture);
            }
        }

        public string GenderDescription => RALBEREN.EvmeFen.Parser.EnumUtils.Description(this.PatientGender, null);
    }
}
