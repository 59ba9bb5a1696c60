// Part of the licence module written for this build (see License.cs).
namespace RALBEREN.EvmeFen.License
{
    /// <summary>
    /// State of a licence, lowest first; only Active grants use.
    /// </summary>
    public enum LicenseState
    {
        NotInstalled = 0,
        Invalid,
        Expired,
        Active
    }
}
