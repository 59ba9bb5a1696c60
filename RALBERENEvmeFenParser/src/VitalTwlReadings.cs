using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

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
    #region VitalTwlReadings

    [ComVisible(false)]
    internal class VitalTwlReadings : IEquatable<IVitalTwlReadings>, IVitalTwlReadings
    {
        #region Constructors

        public VitalTwlReadings()
        {
        }

        #endregion

        #region IEquatable Members
        /// <summary>
        /// Element-wise comparison: two null arrays are equal, one null against one non-null is
        /// not, and two empty arrays are equal.
        /// </summary>
        public bool Equals(IVitalTwlReadings other)
        {
            if (other == null) return false; if (object.ReferenceEquals(this, other)) return true;
            return (this.Readings == null && other.Readings == null) || (this.Readings != null && other.Readings != null && this.Readings.SequenceEqual(other.Readings));
        }
        #endregion

        #region Properties

        #region Readings

        private long[] _readings;

        public long[] Readings
        {
            get => this._readings;
            set => this._readings = value;
        }

        #endregion

        #endregion

        #region Inherited Members

        public override int GetHashCode()
        {
            if (this.Readings == null) return 0;
            // Structural hash over the array contents, matching the SequenceEqual comparison in
            // Equals. A null array hashes to 0.
            return ((System.Collections.IStructuralEquatable)this.Readings).GetHashCode(System.Collections.Generic.EqualityComparer<long>.Default);
        }

        /// <summary>
        /// Null-safe through object.Equals, which then calls the overridden Equals.
        /// </summary>
        public static bool operator ==(VitalTwlReadings obj, VitalTwlReadings other)
        {
            return object.Equals(obj, other);
        }

        public static bool operator !=(VitalTwlReadings obj, VitalTwlReadings other)
        {
            return !object.Equals(obj, other);
        }

        public override bool Equals(object obj)
        {
            return obj is IVitalTwlReadings && this.Equals((IVitalTwlReadings) obj);
        }

        #endregion


    }

    #endregion
}
