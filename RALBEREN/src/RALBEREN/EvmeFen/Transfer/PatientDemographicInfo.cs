/*
 * Holds the editable patient fields exchanged with a device as JSON and enforces limits as each
 * value is set. Name and id setters share ValidateStringFields, Age is range-checked, and serial
 * number and unit id have setters visible only inside the assembly. ToJsonString writes the
 * editable fields in the form PatientDemographicClient uploads.
 */
using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace RALBEREN.EvmeFen.Transfer
{
    internal class PatientDemographicInfo : IPatientDemographicInfo
    {
        private const string ERROR_INVALID_LENGTH = "Unable to save data because {0} must be 20 characters or less.";
        private const string ERROR_INVALID_STRING = "{0} contains invalid characters.";
        /// <summary>
        /// Allows only spaces, ASCII letters, digits and the characters _ . / # * ? , &amp; ' and
        /// -; the trailing hyphen is literal. The * quantifier lets an empty string pass.
        /// </summary>
        private const string REGEX_PATTERN_STRING = @"^[ A-Za-z0-9_./#*?,&''-]*$";

        public PatientDemographicInfo()
        {
        }

        private string _firstName;

        [JsonProperty]
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                // Validation runs before assignment, so a rejected value leaves the previous one
                // in place.
                ValidateStringFields(value, nameof(FirstName));
                _firstName = value;
            }
        }

        private string middleName;

        [JsonProperty]
        public string MiddleName
        {
            get { return middleName; }
            set
            {
                ValidateStringFields(value, nameof(MiddleName));
                middleName = value;
            }
        }

        private string lastName;

        [JsonProperty]
        public string LastName
        {
            get { return lastName; }
            set
            {
                ValidateStringFields(value, nameof(LastName));
                lastName = value;
            }
        }

        private int age;

        [JsonProperty]
        public int Age
        {
            get { return age; }
            set
            {
                // Inclusive range 1 to 150; an instance whose Age is never set keeps 0, which this
                // setter itself would reject.
                if (value < 1 || value > 150)
                    throw new Exception("Age must be between 1 and 150 years old");

                age = value;
            }
        }

        [JsonProperty]
        public Gender Gender { get; set; }

        private string patientId;

        [JsonProperty]
        public string PatientId
        {
            get { return patientId; }
            set
            {
                ValidateStringFields(value, nameof(PatientId));
                patientId = value;
            }
        }

        /// <summary>
        /// Json.NET reads this from the SystemSerialNum key, and [JsonProperty] lets it use the
        /// internal setter.
        /// </summary>
        [JsonProperty("SystemSerialNum")]
        public string SerialNumber { get; internal set; }

        [JsonProperty]
        public string UnitId { get; internal set; }

        #region MemberCheck

        private void ValidateStringFields(string value, string fieldName)
        {
            // null is accepted without checks, so a field can be cleared.
            if (value == null)
                return;

            // Length is tested before the pattern, so a 21-character value reports the length
            // message even if it also has invalid characters.
            if (value.Length > 20)
                throw new Exception(String.Format(ERROR_INVALID_LENGTH, fieldName));

            if (!Regex.IsMatch(value, REGEX_PATTERN_STRING))
                throw new Exception(String.Format(ERROR_INVALID_STRING, fieldName));
        }

        #endregion

        internal string ToJsonString()
        {
            // Produces single-quoted name/value pairs with no surrounding braces; Age and Gender
            // are unquoted numbers, Gender as its integer value. Example: FirstName O'Neil is
            // written as 'FirstName' : 'O\'Neil', and a null name as empty quotes.
            return String.Format("'{0}' : '{1}','{2}' : '{3}','{4}' : '{5}','{6}' : {7},'{8}' : {9},'{10}' : '{11}'",
                nameof(FirstName), EscapeQuotes(FirstName),
                nameof(MiddleName), EscapeQuotes(MiddleName),
                nameof(LastName), EscapeQuotes(LastName),
                nameof(Age), Age,
                nameof(Gender), (int)Gender,
                nameof(PatientId), EscapeQuotes(PatientId));
        }

        private static string EscapeQuotes(string value)
        {
            // Single quotes get a backslash because the pairs above are single-quoted; null passes
            // through as null.
            return value?.Replace("'", "\\'");
        }
    }
}
