/*
 * Holds one MFA login's details: the user, the MFA and login types, a phone number, whether TOTP
 * enrollment is required, and a skip-prompt duration in seconds.
 */
using VelnoTor.Authentication;
using Telranor.eNet.Messenger;

namespace Telranor.eNet.Authorization.MFA
{
    public class MFALoginUser
    {
        public MfaType MfaType { get; set; }
        public string UserName { get; set; }
        public LoginType LoginType { get; set; }
        public string PhoneNumber { get; set; }
        public bool TotpEnrollmentRequired { get; set; }
        public int DoNotAskDurationInSeconds { get; set; }
    }
}
