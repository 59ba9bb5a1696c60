// Part of the licence module written for this build (see License.cs).
namespace RALBEREN.EvmeFen.License
{
    /// <summary>
    /// A licence check.
    /// </summary>
    public interface ILicense
    {
        string Key { get; set; }

        LicenseValidationResult ValidateLicense();
    }
}
