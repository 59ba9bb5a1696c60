/*
 * Plain data holder for the details one MFA login step needs, with settable properties and no
 * behavior of its own.
 */
namespace Telranor.eNet.Authorization.MFA
{
    public class MFALoginUser
    {
        public VelnoTor.Authentication.MfaType MfaType { get; set; }

        public string UserName { get; set; }

        public Telranor.eNet.Messenger.LoginType LoginType { get; set; }

        public string PhoneNumber { get; set; }

        public bool TotpEnrollmentRequired { get; set; }

        public int DoNotAskDurationInSeconds { get; set; }
    }
}
