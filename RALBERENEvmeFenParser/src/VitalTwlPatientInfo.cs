/*
 * Holds patient and recording metadata for a twelve-lead record as a mutable object that compares
 * by value against any IVitalTwlPatientInfo. The constructor sets Gender to Unknown and captures a
 * culture. Every other field starts at zero or null. Filter has no storage of its own: it is read
 * from and written to ResponseFilterRangeHighHz, so the two always agree. Equals, GetHashCode and
 * the == and != operators all cover the same twelve stored values, so two equal instances of this
 * class hash the same.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

#region ReSharper Generated

// ReSharper disable CheckNamespace
// ReSharper disable ArrangeThisQualifier
// ReSharper disable ConvertToUsingDeclaration
// ReSharper disable PartialTypeWithSinglePart
// ReSharper disable UnusedType.Global
// ReSharper disable InconsistentNaming
// ReSharper disable UnusedType.Global
// ReSharper disable EmptyNamespace
// ReSharper disable StyleCop.SA1300
// ReSharper disable StyleCop.SA1306
// ReSharper disable StyleCop.SA1402
// ReSharper disable StyleCop.SA1623
// ReSharper disable StyleCop.SA1649
// ReSharper disable UnusedParameter.Local
// ReSharper disable JoinDeclarationAndInitializer
// ReSharper disable PossibleNullReferenceException
// ReSharper disable IdentifierTypo
// ReSharper disable AccessToDisposedClosure
// ReSharper disable GrammarMistakeInComment
// ReSharper disable RedundantStringFormatCall
// ReSharper disable RedundantNameQualifier
// ReSharper disable StyleCop.SA1649

#endregion

namespace RALBEREN.EvmeFen.Parser
{
    #region VitalTwlPatientInfo

    [ComVisible(false)]
    internal class VitalTwlPatientInfo : IEquatable<IVitalTwlPatientInfo>, IVitalTwlPatientInfo
    {
        #region Constructors

        /// <summary>
        /// When Resources.Culture is null, the current thread's culture is captured once here.
        /// Later changes to either culture are not picked up by an existing instance.
        /// </summary>
        public VitalTwlPatientInfo()
        {
            // Gender starts as Unknown rather than as whatever the enum's zero value is. A record
            // that never receives a gender still compares and hashes on that value.
            this.Gender = TwelveLeadGender.Unknown;
            this.Culture = Resources.Culture ?? CultureInfo.CurrentCulture;
        }

        #endregion

        #region IEquatable Members

        public bool Equals(IVitalTwlPatientInfo other)
        {
            // A null argument gives false, and the same reference gives true before any field is
            // compared.
            if (other == null) return false; if (object.ReferenceEquals(this, other)) return true;

            // Each nested level compares one field, and the first mismatch falls through to the
            // final return false. Culture uses object.Equals, so two null cultures count as equal.
            if (object.Equals(this.Culture, other.Culture))
            {
                // double.Equals, unlike ==, treats NaN as equal to NaN. This keeps Equals
                // consistent with double.GetHashCode in GetHashCode below.
                if (this.ResponseFilterRangeLowHz.Equals(other.ResponseFilterRangeLowHz))
                {
                    if (this.ResponseFilterRangeHighHz.Equals(other.ResponseFilterRangeHighHz))
                    {
                        if (this.Age == other.Age)
                        {
                            if (this.Gender == other.Gender)
                            {
                                // Static string.Equals is ordinal and case-sensitive, and two
                                // nulls are equal. Null and an empty string are not equal.
                                if (string.Equals(this.DeviceId, other.DeviceId))
                                {
                                    if (string.Equals(this.RecordDate, other.RecordDate))
                                    {
                                        if (string.Equals(this.PatientId, other.PatientId))
                                        {
                                            if (string.Equals(this.Name, other.Name))
                                            {
                                                if (string.Equals(this.FirstName, other.FirstName))
                                                {
                                                    if (string.Equals(this.MiddleName, other.MiddleName))
                                                    {
                                                        // Reached only when all eleven earlier fields match,
                                                        // so the last-name comparison decides the result.
                                                        return string.Equals(this.LastName, other.LastName);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        #endregion

        #region Properties

        #region Culture

        private CultureInfo _culture;

        /// <summary>
        /// The setter accepts null. GetHashCode then contributes 0 for the culture, and Equals
        /// matches it only against another null culture.
        /// </summary>
        public CultureInfo Culture
        {
            get => this._culture;
            set => this._culture = value;
        }

        #endregion

        #region Notch Filter                                                            

        /// <summary>
        /// Only the exact high-cutoff values 40, 50, 60, 150 and -1 map to a named filter. Any
        /// other value, such as 100 or 0, reads as Unknown.
        /// </summary>
        public TwelveLeadNotchFilter Filter
        {
            get
            {
                // The comparison is exact, so a cutoff of 49.9 or 50.0001 does not read as
                // FiftyHertz.
                if (this.ResponseFilterRangeHighHz.Equals(40d)) return TwelveLeadNotchFilter.FourtyHertz;
                if (this.ResponseFilterRangeHighHz.Equals(50d)) return TwelveLeadNotchFilter.FiftyHertz;
                if (this.ResponseFilterRangeHighHz.Equals(60d)) return TwelveLeadNotchFilter.SixtyHertz;
                if (this.ResponseFilterRangeHighHz.Equals(150d)) return TwelveLeadNotchFilter.OneHundredFiftyHertz;
                if (this.ResponseFilterRangeHighHz.Equals(-1d)) return TwelveLeadNotchFilter.Off;
                return TwelveLeadNotchFilter.Unknown;
            }
            // Writing Filter overwrites ResponseFilterRangeHighHz, which also changes PaperSpeed,
            // Equals and GetHashCode. Example: setting FiftyHertz stores 50, and reading Filter
            // back gives FiftyHertz.
            set
            {
                switch (value)
                {
                    case TwelveLeadNotchFilter.Off:
                        this.ResponseFilterRangeHighHz = -1d;
                        break;
                    case TwelveLeadNotchFilter.FourtyHertz:
                        this.ResponseFilterRangeHighHz = 40d;
                        break;
                    case TwelveLeadNotchFilter.FiftyHertz:
                        this.ResponseFilterRangeHighHz = 50d;
                        break;
                    case TwelveLeadNotchFilter.SixtyHertz:
                        this.ResponseFilterRangeHighHz = 60d;
                        break;
                    case TwelveLeadNotchFilter.OneHundredFiftyHertz:
                        this.ResponseFilterRangeHighHz = 150d;
                        break;
                    // Covers Unknown and any undefined value cast into the enum. It stores 0,
                    // which the getter maps back to Unknown.
                    default:
                        this.ResponseFilterRangeHighHz = 0d;
                        break;
                }
            }
        }        

        #endregion

        #region Response Filter

        private double _responseFilterRangeLowHz;


        /// <summary>
        /// No range check is made, and nothing requires the low cutoff to be below the high one.
        /// </summary>
        public double ResponseFilterRangeLowHz
        {
            get => this._responseFilterRangeLowHz;
            set => this._responseFilterRangeLowHz = value;
        }
        #endregion

        #region ResponseFilterRangeHighHz



        private double _responseFilterRangeHighHz;

        /// <summary>
        /// This one value feeds Filter, PaperSpeed, Equals and GetHashCode. Assigning it directly
        /// is the same as choosing a filter.
        /// </summary>
        public double ResponseFilterRangeHighHz
        {
            get => this._responseFilterRangeHighHz;
            set => this._responseFilterRangeHighHz = value;
        }

        #endregion

        #region PaperSpeed
        /// <summary>
        /// Rebuilt on every read. The low cutoff, the high cutoff and the constant 1 are passed as
        /// {0}, {1} and {2}, and the resource string decides which of them appear. No format
        /// provider is passed, so numbers are formatted with the current thread's culture, not the
        /// Culture property. A placeholder above {2} in the resource string throws FormatException.
        /// </summary>
        public string PaperSpeed => string.Format(Resources.TwelveLeadPaperSpeed, this.ResponseFilterRangeLowHz, this.ResponseFilterRangeHighHz, 1);
        #endregion

        #region Age

        private long _age;

        /// <summary>
        /// Age is a long with no range check, so negative values are kept as given.
        /// </summary>
        public long Age
        {
            get => this._age;
            set => this._age = value;
        }

        #endregion

        #region Gender

        private TwelveLeadGender _gender;

        public TwelveLeadGender Gender
        {
            get => this._gender;
            set => this._gender = value;
        }

        #endregion

        #region DeviceId

        private string _deviceId;

        public string DeviceId
        {
            get => this._deviceId;
            set => this._deviceId = value;
        }

        #endregion

        #region RecordDate

        private string _recordDate;

        /// <summary>
        /// The record date is kept as text and never parsed. Two spellings of the same moment
        /// therefore compare unequal.
        /// </summary>
        public string RecordDate
        {
            get => this._recordDate;
            set => this._recordDate = value;
        }

        #endregion

        #region PatientId

        private string _patientId;

        public string PatientId
        {
            get => this._patientId;
            set => this._patientId = value;
        }

        #endregion

        #region Name

        private string _name;

        /// <summary>
        /// Name is stored independently of FirstName, MiddleName and LastName. Nothing keeps the
        /// full name and its parts in step.
        /// </summary>
        public string Name
        {
            get => this._name;
            set => this._name = value;
        }

        #endregion

        #region FirstName

        private string _firstName;

        public string FirstName
        {
            get => this._firstName;
            set => this._firstName = value;
        }

        #endregion

        #region MiddleName

        private string _middleName;

        public string MiddleName
        {
            get => this._middleName;
            set => this._middleName = value;
        }

        #endregion

        #region LastName

        private string _lastName;

        public string LastName
        {
            get => this._lastName;
            set => this._lastName = value;
        }

        #endregion

        #endregion

        #region Inherited Members

        /// <summary>
        /// Each step multiplies the running value by 397 and XORs in the next field, in the same
        /// order Equals uses, with null references adding 0. unchecked lets the multiplications
        /// wrap instead of throwing in a checked build. The fields are mutable, so changing one
        /// after the object is used as a dictionary key moves it to a different hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (this.Culture != null ? this.Culture.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ this.ResponseFilterRangeLowHz.GetHashCode();
                hashCode = (hashCode * 397) ^ this.ResponseFilterRangeHighHz.GetHashCode();
                hashCode = (hashCode * 397) ^ this.Age.GetHashCode();
                // Casting the enum to int uses its underlying numeric value.
                hashCode = (hashCode * 397) ^ (int) this.Gender;
                hashCode = (hashCode * 397) ^ (this.DeviceId != null ? this.DeviceId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.RecordDate != null ? this.RecordDate.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.PatientId != null ? this.PatientId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.Name != null ? this.Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.FirstName != null ? this.FirstName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.MiddleName != null ? this.MiddleName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.LastName != null ? this.LastName.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// object.Equals returns true for two nulls and false when only one side is null. Otherwise
        /// it calls the virtual Equals(object).
        /// </summary>
        public static bool operator ==(VitalTwlPatientInfo obj, VitalTwlPatientInfo other)
        {
            return object.Equals(obj, other);
        }

        public static bool operator !=(VitalTwlPatientInfo obj, VitalTwlPatientInfo other)
        {
            return !object.Equals(obj, other);
        }

        /// <summary>
        /// Any IVitalTwlPatientInfo implementation is accepted, not only this class, and the
        /// comparison runs through the interface's members.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is IVitalTwlPatientInfo && this.Equals((IVitalTwlPatientInfo) obj);
        }

        #endregion
    }

    #endregion
}
