// The licence module, written for this build: its original is missing. No key format is known
// and no key is made for it, so no key is verified: ValidateLicense() reports no licence and
// RequireMinimumLicense throws.
using System;

namespace RALBEREN.EvmeFen.License
{
    /// <summary>
    /// Checks the licence of this installation.
    /// </summary>
    public class License : ILicense
    {
        /// <summary>
        /// The licence key handed in by the caller.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Reports the licence that the key grants; a key that can't be verified grants none.
        /// </summary>
        public LicenseValidationResult ValidateLicense()
        {
            return Verification.KeyVerifier.Verify(Key);
        }

        /// <summary>
        /// Throws unless this installation holds at least the given licence.
        /// </summary>
        public static void RequireMinimumLicense(LicenseType minimum)
        {
            if (new License().ValidateLicense() < minimum)
            {
                throw new Exception(Resource.Resources.LicenseNotValid);
            }
        }
    }
}
