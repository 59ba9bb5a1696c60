using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    using Resource = RALBEREN.EvmeFen.Resource.Resources;
    /// <summary>
    /// This is one chest-compression sample. It never overrides Valid, so it is always valid and
    /// ToString never takes the invalid branch.
    /// </summary>
    [ComVisible(false)]
    internal class VitalCprCompression : Vital, IVitalCprCompression
    {
        #region CONSTRUCTORS

        /// <summary>
        /// The Constructor.
        /// </summary>
        /// <param name="seconds">
        /// The seconds value for the VitalCprCompression.
        /// </param>
        /// <param name="milliseconds">
        /// The milliseconds value for the VitalCprCompression.
        /// </param>
        /// <param name="depth">
        /// The depth value for the VitalCprCompression.
        /// </param>
        /// <param name="rate">
        /// The rate value for the VitalCprCompression.
        /// </param>
        /// <param name="releaseVelocity">
        /// The releaseVelocity value for the VitalCprCompression.
        /// </param>
        public VitalCprCompression(
            int seconds,
            int milliseconds,
            short depth,
            short rate,
            float releaseVelocity)
            : this(seconds, milliseconds, depth / 1000f, rate, releaseVelocity) {
        }

        /// <summary>
        /// This constructor takes an already-scaled depth. The short overload divides by 1000
        /// first, so a raw 52 becomes 0.052.
        /// </summary>
        public VitalCprCompression(
            int seconds,
            int milliseconds,
            float depth,
            short rate,
            float releaseVelocity,
            CompressionType compressionType = CompressionType.Manual)
            : base(seconds, milliseconds, VitalType.CprCompression) {
            Depth = depth;
            Rate = rate;
            ReleaseVelocity = releaseVelocity;
            // CompressionType defaults to Manual when the caller omits it.
            CompressionType = compressionType;
        }

        #endregion CONSTRUCTORS

        #region PROPERTIES

        /// <summary>
        /// Gets the Depth from the VitalCprCompression.
        /// </summary>
        public float Depth { get; private set; }

        /// <summary>
        /// Gets or sets the ReleaseVelocity from the VitalCprCompression.
        /// </summary>
        public float ReleaseVelocity { get; set; }

        /// <summary>
        /// Gets the Rate from the VitalCprCompression.
        /// </summary>
        public short Rate { get; private set; }

        #endregion PROPERTIES

        #region METHODS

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
        public override bool TimeInsensitiveEquals(IVital other) {
            // A mismatch in type or validity returns before the cast below.
            if (!base.TimeInsensitiveEquals(other)) {
                return false;
            }

            // The cast gives null for a non-compression vital, which falls through to false.
            var vitalCpr = other as IVitalCprCompression;

            if (vitalCpr != null) {
                // Floats are compared exactly, with no tolerance. Two NaN values compare equal
                // through float.Equals.
                if (Depth.Equals(vitalCpr.Depth) &&
                    Rate.Equals(vitalCpr.Rate) &&
                    ReleaseVelocity.Equals(vitalCpr.ReleaseVelocity) &&
                    CompressionType == vitalCpr.CompressionType) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the user presentable string representation of the VitalCprCompression.
        /// </summary>
        /// <returns>
        /// The user presentable string representation of the VitalCprCompression.
        /// </returns>
        public override string ToString() {
            // ReleaseVelocity is multiplied by 25.4 only for display, so 2 is shown as 50.8. The
            // stored value is unchanged.
            return !Valid
                       ? Resource.Invalid
                       : string.Format(Resource.VitalCprCompression, this.Depth, this.Rate, this.ReleaseVelocity * 25.4f,
                                       this.CompressionType.Description());
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode() {
            // ReleaseVelocity has a public setter and CompressionType an internal one. Changing
            // either changes this hash, so do not change them while the instance is a key in a
            // hash-based collection.
            return ((((base.GetHashCode() * 397 ^ Depth.GetHashCode()) * 397 ^ Rate.GetHashCode()) * 397 ^ ReleaseVelocity.GetHashCode()) * 397 ^ CompressionType.GetHashCode());
        }

        #endregion METHODS

        /// <summary>
        /// The internal setter lets the assembly change the type after construction. That also
        /// changes equality and the hash.
        /// </summary>
        public CompressionType CompressionType { get; internal set; }
    }
}
