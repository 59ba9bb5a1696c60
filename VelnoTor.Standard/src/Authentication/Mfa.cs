/*
 * Holds the request and reply shapes of the second-factor steps: checking an SMS or TOTP code,
 * resending an SMS code, and enrolling in TOTP. Enrollment takes two calls. The first returns a
 * secret, an account name and a QR image, and the second sends that secret back with a code from
 * it. Code checks and enrollment completion also carry a device fingerprint and a trust duration
 * in seconds.
 */
namespace VelnoTor.Authentication
{
    /// <summary>
    /// Reply of the SMS and TOTP code checks. Token and RefreshToken come with a valid code.
    /// </summary>
    public class MfaCodeValidationResult
    {
        public bool IsCodeValid { get; set; }
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        /// <summary>
        /// Read this when IsCodeValid is false.
        /// </summary>
        public string ErrorMessage { get; set; }
    }

    public class ValidateSmsCodeRequest
    {
        public string Username { get; set; }
        public string SmsCode { get; set; }
        public string DeviceFingerprint { get; set; }
        public int MfaTrustDurationInSeconds { get; set; }
    }

    public class ResendSmsCodeRequest
    {
        public string Username { get; set; }
    }

    public class ResendSmsCodeResponse
    {
        public bool IsSuccessful { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class ValidateTotpCodeRequest
    {
        public string Username { get; set; }
        public string TotpCode { get; set; }
        public string DeviceFingerprint { get; set; }
        public int MfaTrustDurationInSeconds { get; set; }
    }

    public class InitiateTotpEnrollmentRequest
    {
        public string Username { get; set; }
    }

    public class InitiateTotpEnrollmentResponse
    {
        public string TotpSecret { get; set; }
        public string AccountName { get; set; }
        /// <summary>
        /// PNG bytes as base64; decode them before showing the QR code.
        /// </summary>
        public string Base64EncodedQrCodePngImage { get; set; }
    }

    public class CompleteTotpEnrollmentRequest
    {
        public string Username { get; set; }
        public string TotpCode { get; set; }
        /// <summary>
        /// The TotpSecret returned by InitiateTotpEnrollment, sent back together with a code
        /// generated from it.
        /// </summary>
        public string TotpSecret { get; set; }
        public string DeviceFingerprint { get; set; }
        public int MfaTrustDurationInSeconds { get; set; }
    }

    public class CompleteEnrollmentResponse
    {
        public bool IsSuccessful { get; set; }
        public string ErrorMessage { get; set; }
    }
}
