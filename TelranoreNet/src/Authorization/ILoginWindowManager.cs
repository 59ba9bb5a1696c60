/*
 * Declares the contract between the login logic and its windows. Calls go one way as methods that
 * show, close or update windows: status, MFA by SMS or TOTP, SSO discovery and web view, and the
 * no-role prompt. Results come back the other way through settable Action properties that the
 * window invokes when the user acts. Status is pushed with SetWindowStatus, whose error message
 * argument defaults to null.
 */
using System;
using System.Threading.Tasks;
using Telranor.eNet.Messenger;
using Telranor.eNet.Windows;

namespace Telranor.eNet.Authorization
{
    public interface ILoginWindowManager
    {
        void ShowWindow();
        void CloseWindow();
        void CloseMfaWindows();
        void SetWindowStatus(LoginStatus loginStatus, Account account, string errorMessage = null);
        Action<User> UserLoggedInLocally { get; set; }
        Action LogOutUserButtonClicked { get; set; }
        Action LogOutParentButtonClicked { get; set; }
        Action CancelAutoLoginButtonClicked { get; set; }
        Action AuthenticationCancelled { get; set; }
        /// <summary>
        /// The LoginType and int arguments match those given to ShowMfaSmsWindow and
        /// ShowMfaTotpWindow, so the window can hand them back along with the user's input.
        /// </summary>
        Action<string, LoginType, string, int> UserSubmitSmsCode { get; set; }
        Action<string> ResendSmsCode { get; set; }
        Action<string, int> TotpEnrollmentRequest { get; set; }
        Action<string, string, string, int> CompleteTotpEnrollment { get; set; }
        Action<string, LoginType, string, int> ValidateTotp { get; set; }
        Action CancelTotpEnrollmentAndLogin { get; set; }
        Action SsoLoginButtonClicked { get; set; }
        Action<string> SsoDiscoverUrlRequested { get; set; }
        Action<string> SsoAuthorizationCompleted { get; set; }
        Action SsoAuthorizationCanceled { get; set; }
        Action<string> NoRolePromptSuppressed { get; set; }
        void ShowNoRolePrompt(string username);
        void ShowSsoDiscoverWindow(string userEmail = "");
        void ShowSsoWebViewWindow(string url);
        void LogoutSsoWebViewWindow(string logoutUrl);
        /// <summary>
        /// Returns a Task, so callers can await the logout with a bound in milliseconds instead of
        /// blocking; deleting SSO cookies likewise comes in a synchronous and an awaitable form.
        /// </summary>
        Task WaitForLogoutCompletionAsync(int timeoutMs);
        void SsoWebViewWindowDeleteCookies();
        Task SsoWebViewWindowDeleteCookiesAsync();
        void ShowSsoError(string errorMessage, Account account);
        void OnAccountLoggedIn();
        void OnAutoLoginStarted(Account account);
        void ShowMfaSmsWindow(string userName, LoginType loginType, string phoneNumber, int doNotAskDurationInSeconds);
        void ShowMfaTotpWindow(string userName, LoginType loginType, bool totpEnrollmentReuqired, int doNotAskDurationInSeconds);
        void ShowMfaToTpEnrollmentWindow(string userName, int doNotAskDurationInSeconds, VelnoTor.Authentication.InitiateTotpEnrollmentResponse enrollmentResponse);
        void ShowMfaWindow(Telranor.eNet.Authorization.MFA.MFALoginUser mfaLoginUser);
    }
}
