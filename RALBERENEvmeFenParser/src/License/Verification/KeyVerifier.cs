// Part of the licence module written for this build (see License.cs).
namespace RALBEREN.EvmeFen.License.Verification
{
    /// <summary>
    /// Verifies licence keys. The key format of this product is not known here and no key is
    /// made for it, so no key verifies: every key, given or not, grants no licence.
    /// </summary>
    public static class KeyVerifier
    {
        public static LicenseValidationResult Verify(string key)
        {
            return string.IsNullOrEmpty(key)
                ? LicenseValidationResult.None
                : new LicenseValidationResult(LicenseState.Invalid, LicenseType.None);
        }
    }
}
