using System;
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
    #region VitalTwlVersion

    [ComVisible(false)]
    internal class VitalTwlVersion : IEquatable<IVitalTwlVersion>, IVitalTwlVersion
    {
        #region Constructors

        public VitalTwlVersion()
        {
        }
        #endregion

        #region IEquatable Members
        /// <summary>
        /// Equality and the hash use only the single version byte.
        /// </summary>
        public bool Equals(IVitalTwlVersion other)
        {
            if (other == null) return false; if (object.ReferenceEquals(this, other)) return true;
            return this.Version == other.Version;
        }
        #endregion

        #region Properties

        #region Version                                                             

        private byte _version;

        public byte Version
        {
            get => this._version;
            set => this._version = value;
        }

        #endregion

        #endregion

        #region Inherited Members

        public override int GetHashCode()
        {
            // The hash is based only on Version, which keeps it consistent with Equals.
            return this.Version.GetHashCode();
        }

        public static bool operator ==(VitalTwlVersion obj, VitalTwlVersion other)
        {
            return object.Equals(obj, other);
        }

        public static bool operator !=(VitalTwlVersion obj, VitalTwlVersion other)
        {
            return !object.Equals(obj, other);
        }

        public override bool Equals(object obj)
        {
            return obj is IVitalTwlVersion && this.Equals((IVitalTwlVersion) obj);
        }

        #endregion


    }
    #endregion
}
