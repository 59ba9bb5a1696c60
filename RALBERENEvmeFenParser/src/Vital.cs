using System;
using System.Diagnostics.CodeAnalysis;

namespace RALBEREN.EvmeFen.Parser {
    /// <summary>
    /// This is the base for decoded vital readings. Equality has two levels. Equals includes the
    /// base Data comparison, and TimeInsensitiveEquals compares only the reading's own fields.
    /// Subclasses extend both methods and GetHashCode together.
    /// </summary>
    internal abstract class Vital : Data, IVital {
        #region CONSTRUCTORS

        /// <summary>
        /// The Constructor.
        /// </summary>
        /// <param name="seconds">
        /// The time in seconds associated with the vital.
        /// </param>
        /// <param name="milliseconds">
        /// The milliseconds associated with the vital.
        /// </param>
        /// <param name="type">
        /// The VitalType for the vital.
        /// </param>
        protected Vital(int seconds, int milliseconds, VitalType type)
            : base(seconds, milliseconds) {
            // Type is set only here, and it is the first field the time-insensitive comparison
            // checks.
            Type = type;
        }

        #endregion CONSTRUCTORS

        #region PROPERTIES

        /// <summary>
        /// Gets the Type from the vital.
        /// </summary>
        public VitalType Type { get; private set; }

        #endregion PROPERTIES

        #region METHODS

        /// <summary>
        /// Gets the validity of the vital.
        /// </summary>
        /// <returns>
        /// The validity of the vital.
        /// </returns>
        public virtual bool Valid {
            // The base reading is always valid. Subclasses override this when a sentinel marks a
            // missing value.
            get { return true; }
        }

        /// <summary>
        /// Determines whether this <see cref="IVital"/> is equal to the other <see cref="IVital"/>.
        /// Includes the time comparison.
        /// </summary>
        /// <param name="other">
        /// The <see cref="IVital"/> to compare with.
        /// </param>
        /// <returns>
        /// <c>true</c> if equal; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(IVital other) {
            // The base comparison runs first, and the field comparison runs only when it passes.
            return base.Equals(other) && TimeInsensitiveEquals(other);
        }

        /// <summary>
        /// Determines whether this <see cref="IVital"/> is equal to the other <see cref="IVital"/>.
        /// Excludes the time comparison.
        /// </summary>
        /// <param name="other">
        /// The <see cref="IVital"/> to compare with.
        /// </param>
        /// <returns>
        /// <c>true</c> if equal; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool TimeInsensitiveEquals(IVital other) {
            // The argument must not be null, because other.Type is read directly. Valid is
            // compared as well, so a valid and an invalid reading of the same type never match.
            return Type == other.Type && Valid == other.Valid;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode() {
            // Multiplication binds tighter than XOR. Under the default unchecked context the
            // product wraps on overflow and does not throw. Valid is mixed in so the hash agrees
            // with Equals.
            return (base.GetHashCode() * 397 ^ (int)Type) * 397 ^ (Valid).GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="other">
        /// The <see cref="System.Object" /> to compare with this instance.
        /// </param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object other) {
            // A non-IVital or null argument gives false without further checks.
            return other is IVital && Equals((IVital)other);
        }

        /// <summary>
        /// Determines whether the first <see cref="Vital"/> is equal to the second <see cref="Vital"/>.
        /// Includes the time comparison.
        /// </summary>
        /// <param name="first">
        /// The first <see cref="Vital"/> to compare with.
        /// </param>
        /// <param name="second">
        /// The second <see cref="Vital"/> to compare with.
        /// </param>
        /// <returns>
        /// <c>true</c> if equal; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator ==(Vital first, Vital second) {
            // The static object.Equals handles nulls first: two nulls are equal, and one null is
            // unequal. Otherwise it calls the virtual Equals(object), so time is included.
            return Equals(first, second);
        }

        /// <summary>
        /// Determines whether the first <see cref="Vital"/> is not equal to the second <see cref="Vital"/>.
        /// Includes the time comparison.
        /// </summary>
        /// <param name="first">
        /// The first <see cref="Vital"/> to compare with.
        /// </param>
        /// <param name="second">
        /// The second <see cref="Vital"/> to compare with.
        /// </param>
        /// <returns>
        /// <c>true</c> if not equal; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator !=(Vital first, Vital second) {
            // This is the exact negation of ==, including the null cases.
            return !Equals(first, second);
        }

        #endregion METHODS
    }
}
