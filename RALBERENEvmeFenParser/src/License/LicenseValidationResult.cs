// Part of the licence module written for this build (see License.cs).
namespace RALBEREN.EvmeFen.License
{
    /// <summary>
    /// The outcome of a licence check: its state and the licence it grants. Callers compare it
    /// with a state, a licence level or another result, or read it as a level or a number.
    /// </summary>
    public struct LicenseValidationResult
    {
        public static readonly LicenseValidationResult None = new LicenseValidationResult(LicenseState.NotInstalled, LicenseType.None);
        public static readonly LicenseValidationResult Valid = new LicenseValidationResult(LicenseState.Active, LicenseType.None);

        public LicenseValidationResult(LicenseState state, LicenseType type)
        {
            State = state;
            Type = state == LicenseState.Active ? type : LicenseType.None;
        }

        public LicenseState State { get; }

        public LicenseType Type { get; }

        public static implicit operator LicenseType(LicenseValidationResult result) => result.Type;

        public static explicit operator int(LicenseValidationResult result) => (int)result.Type;

        public static bool operator <(LicenseValidationResult result, LicenseType type) => result.Type < type;

        public static bool operator >(LicenseValidationResult result, LicenseType type) => result.Type > type;

        public static bool operator <(LicenseValidationResult result, LicenseState state) => result.State < state;

        public static bool operator >(LicenseValidationResult result, LicenseState state) => result.State > state;

        public static bool operator <(LicenseValidationResult result, LicenseValidationResult other) => result.State < other.State;

        public static bool operator >(LicenseValidationResult result, LicenseValidationResult other) => result.State > other.State;
    }
}
