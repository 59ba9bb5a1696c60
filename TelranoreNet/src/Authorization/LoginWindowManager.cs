/*
 * Coordinates the WPF windows of a sign-in flow: a login window, SMS, TOTP and TOTP-enrollment MFA
 * windows, SSO discover and web-view windows, and a no-role prompt. Each window is created on
 * demand and kept in a field with an "opened" flag that its Closing handler clears. Opening a
 * secondary window hides the login window, and closing it shows the login window again if that is
 * still open. User actions in the windows go out through the public Action properties, while
 * callers push results back through SetWindowStatus, the Show methods and ShowSsoError. Three
 * cached StatusText objects carry the status lines into whichever window is current, and SSO
 * logout and cookie clearing reuse the web-view slot, with a TaskCompletionSource that lets
 * callers wait for logout.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Telranor.eNet.Messenger;
using Telranor.eNet.Windows;

namespace Telranor.eNet.Authorization
{
    /// <summary>
    /// Single-instance tracking depends on each opened flag being set before Show and cleared in
    /// the matching Closing handler.
    /// </summary>
    public class LoginWindowManager : ILoginWindowManager
    {
        /// <summary>
        /// Default owner of every window created here, and the source of the Dispatcher that
        /// deferred prompts and returns are queued on.
        /// </summary>
        private readonly Window _owner;
        private LoginWindow _loginWindow;
        private MFA.MfaSmsWindow _mfaSmsWindow;
        private MFA.MfaTotpWindow _mfaTotpWindow;
        private MFA.MfaTotpEnrollmentWindow _mfaTotpEnrollmentWindow;
        /// <summary>
        /// These flags, not the window fields, decide whether a new window is built, because the
        /// fields are never nulled and go on referring to closed windows.
        /// </summary>
        private bool _isLoginWindowOpened;
        private bool _isMfaSmsWindowOpened;
        private bool _isMfaTotpWindowOpened;
        private bool _isMfaTotpEnrollmentWindowOpened;
        /// <summary>
        /// The service is passed to the LoginWindow constructor in CreateLoginWindow, so it must be
        /// set before ShowWindow first builds a window; a later call only affects windows created
        /// afterwards.
        /// </summary>
        public void SetServerSettingsService(ServerSettingsService serverSettingsService)
        {
            _serverSettingsService = serverSettingsService;
        }
        private SSO.SsoDiscoverWindow _ssoDiscoverWindow;
        private bool _isSsoDiscoverWindowOpened;
        private SSO.SsoWebViewWindow _ssoWebViewWindow;
        private bool _isSsoWebViewWindowOpened;
        /// <summary>
        /// Last email submitted from the discover window, used to refill that window when an SSO
        /// attempt bounces back to it.
        /// </summary>
        private string _ssoDiscoverEmail;
        /// <summary>
        /// True while the current web-view login was opened from the discover window; it is cleared
        /// when a new LoggingIn status arrives, on cancel, or when an error is routed back.
        /// </summary>
        private bool _isSsoLoginFromDiscoverWindow;
        /// <summary>
        /// Set by the web-view cancel handler so that the Closing handler reopens the discover
        /// window instead of the login window.
        /// </summary>
        private bool _isSsoLoginCancelledFromDiscoverWindow;
        private const string AuthenticationCancelledText = "Authentication was cancelled";
        /// <summary>
        /// Which of the two logged-in flags below controls the log-out button depends on whether
        /// the login window currently shows device mode.
        /// </summary>
        private bool _isDeviceModeShown;
        private bool _isDeviceAccountLoggedIn;
        private bool _isUserAccountLoggedIn;
        private ServerSettingsService _serverSettingsService;
        /// <summary>
        /// Completed when the logout web view closes or reports completion; it stays in place after
        /// completion, so WaitForLogoutCompletionAsync returns at once for a finished logout.
        /// </summary>
        private TaskCompletionSource<bool> _logoutInFlightTcs;

        public Action<User> UserLoggedInLocally { get; set; }
        public Action LogOutUserButtonClicked { get; set; }
        public Action LogOutParentButtonClicked { get; set; }
        public Action CancelAutoLoginButtonClicked { get; set; }
        public Action<string, Messenger.LoginType, string, int> UserSubmitSmsCode { get; set; }
        public Action<string> ResendSmsCode { get; set; }
        public Action<string, int> TotpEnrollmentRequest { get; set; }
        public Action<string, string, string, int> CompleteTotpEnrollment { get; set; }
        public Action<string, Messenger.LoginType, string, int> ValidateTotp { get; set; }
        public Action AuthenticationCancelled { get; set; }
        public Action CancelTotpEnrollmentAndLogin { get; set; }
        public Action SsoLoginButtonClicked { get; set; }
        public Action<string> SsoDiscoverUrlRequested { get; set; }
        public Action<string> SsoAuthorizationCompleted { get; set; }
        public Action SsoAuthorizationCanceled { get; set; }
        public Action<string> NoRolePromptSuppressed { get; set; }

        /// <summary>
        /// Mutable objects updated in place and kept across login-window lifetimes, so a newly
        /// created window can be given the current status.
        /// </summary>
        private readonly StatusText LoggedInUserStatusText;
        private readonly StatusText LoggedInDeviceStatusText;
        private readonly StatusText MfaAuthenticationStatusText;

        public LoginWindowManager(Window owner)
        {
            _owner = owner;
            LoggedInUserStatusText = new StatusText { Type = StatusType.LoggedInUser, Text = "None", Color = StatusColor.Red };
            LoggedInDeviceStatusText = new StatusText { Type = StatusType.LoggedInDevice, Text = "None", Color = StatusColor.Red };
            // The MFA line starts empty rather than "None", so a freshly opened MFA window shows
            // no message.
            MfaAuthenticationStatusText = new StatusText { Type = StatusType.LoggedInDevice, Text = "", Color = StatusColor.Red };
        }

        /// <summary>
        /// A window is built only when none is open; every call activates the current one.
        /// SetLoggedInAccountsStatusText runs after Show so the cached status lines reach the new
        /// window, unless an MFA window is open, which takes precedence.
        /// </summary>
        public void ShowWindow()
        {
            if (!_isLoginWindowOpened)
            {
                _isLoginWindowOpened = true;
                _loginWindow = CreateLoginWindow();
                _loginWindow.Closing += LoginWindowOnClosing;
                _loginWindow.Show();
                SetLoggedInAccountsStatusText();
            }

            _loginWindow?.Activate();
        }

        /// <summary>
        /// Clearing the flag lets the next ShowWindow build a fresh window. Unsubscribing keeps the
        /// handler from holding on to a window that is being discarded.
        /// </summary>
        private void LoginWindowOnClosing(object sender, CancelEventArgs e) 
        {
            _isLoginWindowOpened = false;
            _loginWindow.Owner.Focus();
            _loginWindow.Closing -= LoginWindowOnClosing;
        }

        /// <summary>
        /// The MFA windows close first; each Closing handler calls ShowLoginWindowAfterHide, so the
        /// login window is shown again briefly before it closes itself. The SSO windows are not
        /// closed here.
        /// </summary>
        public void CloseWindow()
        {
            _mfaSmsWindow?.Close();
            _mfaTotpEnrollmentWindow?.Close();
            _mfaTotpWindow?.Close();
            _loginWindow?.Close();
        }

        /// <summary>
        /// The login window stays open; each closing MFA window's handler shows it again.
        /// </summary>
        public void CloseMfaWindows()
        {
            _mfaSmsWindow?.Close();
            _mfaTotpEnrollmentWindow?.Close();
            _mfaTotpWindow?.Close();
        }

        private LoginWindow CreateLoginWindow()
        {
            var loginWindow = new LoginWindow(_serverSettingsService) { Owner = _owner };
            // This lambda reads the property when the event fires, so a handler assigned later is
            // still reached. The next four lines add the delegate stored at this moment, so
            // reassigning those properties later does not reach this window.
            loginWindow.UserLoggedInLocally += user => { UserLoggedInLocally?.Invoke(user); };
            loginWindow.LogOutUserButtonClicked += LogOutUserButtonClicked;
            loginWindow.LogOutParentButtonClicked += LogOutParentButtonClicked;
            loginWindow.CancelAutoLoginButtonClicked += CancelAutoLoginButtonClicked;
            loginWindow.SsoLoginButtonClicked += SsoLoginButtonClicked;
            // Switching between user and device mode changes which login flag decides whether the
            // log-out button is shown.
            loginWindow.DeviceModeChanged += isDeviceMode =>
            {
                _isDeviceModeShown = isDeviceMode;
                UpdateLogOutButtonVisibility();
            };
            return loginWindow;
        }

        private MFA.MfaSmsWindow CreateMfaWindowSms(string userName, Messenger.LoginType loginType, string phoneNumber, int doNotAskDurationInSeconds)
        {
            var mfaWindow = new MFA.MfaSmsWindow(userName, loginType, phoneNumber, doNotAskDurationInSeconds) { Owner = _owner };
            mfaWindow.UserSubmitSmsCode += (_userName, _loginType, smsCode, dontAskAgainFor) =>
            {
                UserSubmitSmsCode?.Invoke(_userName, _loginType, smsCode, dontAskAgainFor);
            };
            mfaWindow.ResendCodeNeeded += _userName => { ResendSmsCode?.Invoke(_userName); };
            // All three MFA cancel buttons lead to the same AuthenticationCancelled callback.
            mfaWindow._cancelButton.Click += _smsWindowCancelButton_Click;
            // Replaces the owner set in the initializer, so closing the SMS window focuses the
            // login window, once one has been shown. The TOTP windows keep _owner.
            mfaWindow.Owner = _loginWindow ?? _owner;
            return mfaWindow;
        }

        private void _smsWindowCancelButton_Click(object sender, RoutedEventArgs e)
        {
            AuthenticationCancelledByUser();
        }

        private MFA.MfaTotpWindow CreateMfaWindowTotp(string userName, Messenger.LoginType loginType, int doNotAskDurationInSeconds)
        {
            var mfaWindow = new MFA.MfaTotpWindow(userName, loginType, doNotAskDurationInSeconds) { Owner = _owner };
            mfaWindow._cancelButton.Click += _totpWindowCancelButton_Click;
            // The entered code and the don't-ask duration go straight out through ValidateTotp;
            // this window has no resend path.
            mfaWindow.ValidateTotp += (_userName, _loginType, totpCode, dontAskAgainFor) =>
            {
                ValidateTotp(_userName, _loginType, totpCode, dontAskAgainFor);
            };
            return mfaWindow;
        }

        private void _totpWindowCancelButton_Click(object sender, RoutedEventArgs e)
        {
            AuthenticationCancelledByUser();
        }

        /// <summary>
        /// The enrollment window is not given the user name, so the closure captures it and adds it
        /// to the code and secret when enrollment completes.
        /// </summary>
        private MFA.MfaTotpEnrollmentWindow CreateTotpEnrollmentWindow(string userName, int doNotAskDurationInSeconds, VelnoTor.Authentication.InitiateTotpEnrollmentResponse enrollmentResponse)
        {
            var mfaWindow = new MFA.MfaTotpEnrollmentWindow(doNotAskDurationInSeconds, enrollmentResponse) { Owner = _owner };
            mfaWindow.CompleteTotpEnrollment += (totpCode, totpSecret, dontAskAgainFor) =>
            {
                CompleteTotpEnrollment?.Invoke(userName, totpCode, totpSecret, dontAskAgainFor);
            };
            mfaWindow._cancelButton.Click += _totpEnrollmentWindowCancelButton_Click;
            return mfaWindow;
        }

        /// <summary>
        /// Shared by the SMS, TOTP and enrollment cancel buttons.
        /// </summary>
        private void AuthenticationCancelledByUser()
        {
            AuthenticationCancelled.Invoke();
        }

        private void _totpEnrollmentWindowCancelButton_Click(object sender, RoutedEventArgs e)
        {
            AuthenticationCancelledByUser();
        }
        private void OnCancelTotpEnrollmentAndLogin()
        {
            CancelTotpEnrollmentAndLogin.Invoke();
        }

        /// <summary>
        /// Main status entry point. It updates the logged-in flags and the log-out button, then
        /// rewrites the cached status texts and pushes them to the current window. For example,
        /// LoggedIn with Device.LoginType Parent sets _isDeviceAccountLoggedIn, resets the user
        /// line to "None", puts the display name in green on the device line, leaves the MFA line
        /// as it was, and marks the user as a parent.
        /// </summary>
        public void SetWindowStatus(LoginStatus loginStatus, Account account, string errorMessage = null)
        {
            if (loginStatus == LoginStatus.LoggingIn)
            {
                // A new login attempt ends any discover-originated SSO flow, so a later error is
                // reported on the login window rather than sent back to discover.
                _isSsoLoginFromDiscoverWindow = false;
            }
            // The window's controls are set only once it exists; the status texts are kept
            // either way, and ShowWindow pushes them into a new window.
            if (_loginWindow != null)
            {
                // Both login buttons are hidden only while a login is in progress and are visible
                // for every other status.
                _loginWindow._logInButton.Visibility = loginStatus == LoginStatus.LoggingIn
                    ? Visibility.Collapsed
                    : Visibility.Visible;
                _loginWindow._logInSSOButton.Visibility = loginStatus == LoginStatus.LoggingIn
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }
            // When parent is logging in for the child, to avoid confusion let's just not show the child
            var isParent = account.Device.LoginType == Messenger.LoginType.Parent ||
                account.Device.LoginType == Messenger.LoginType.Undefined && account.User.IsParent;
            if (isParent)
            {
                // Only LoggedIn sets a flag true; every other status, including LoggingIn and the
                // errors, clears it.
                _isDeviceAccountLoggedIn = loginStatus == LoginStatus.LoggedIn;
            }
            else
            {
                _isUserAccountLoggedIn = loginStatus == LoginStatus.LoggedIn;
            }
            UpdateLogOutButtonVisibility();

            if (isParent)
            {
                // On the parent path the device line carries the account, so the user line is
                // reset; Account.Null is fine here because NotLoggedIn does not read the account.
                UpdateStatusText(LoggedInUserStatusText, LoginStatus.NotLoggedIn, Account.Null, errorMessage);
                UpdateStatusText(LoggedInDeviceStatusText, loginStatus, account, errorMessage);
                // On success the MFA line is left unchanged, so it keeps whatever progress or
                // error text it last held.
                if (loginStatus != LoginStatus.LoggedIn)
                {
                    UpdateStatusText(MfaAuthenticationStatusText, loginStatus, account, errorMessage);
                }
                // Parent and child login using the actual UserWindow to avoid confusion
                if (account.Device.LoginType == Messenger.LoginType.Parent && loginStatus == LoginStatus.LoggedIn)
                {
                    // Mutates the caller's User object before handing it to the login window.
                    account.User.IsParent = true;
                    _loginWindow?.SetLoggedInUser(account.User);
                }
            }
            else
            {
                UpdateStatusText(LoggedInUserStatusText, loginStatus, account, errorMessage);
                if (loginStatus != LoginStatus.LoggedIn)
                {
                    UpdateStatusText(MfaAuthenticationStatusText, loginStatus, account, errorMessage);
                }
            }
            // Device account should be hidden if LoginType is Standard
            if (loginStatus == LoginStatus.LoggedIn && account.Device.LoginType == Messenger.LoginType.Standard)
            {
                UpdateStatusText(LoggedInDeviceStatusText, LoginStatus.NotApplicable, Account.Null);
            }
            else if (loginStatus == LoginStatus.NotLoggedIn && account.Device.LoginType == Messenger.LoginType.Standard)
            {
                UpdateStatusText(LoggedInDeviceStatusText, LoginStatus.NotLoggedIn, Account.Null);
            }
            // Cancel button is no longer needed once logged in
            if (loginStatus == LoginStatus.LoggedIn && _loginWindow != null)
            {
                // Only collapsed here; this method never shows the button again.
                _loginWindow._cancelAutoLoginButton.Visibility = Visibility.Collapsed;
            }
            // set the error message and others
            SetLoggedInAccountsStatusText();
        }

        /// <summary>
        /// Returns early when no login window has ever been created. For example, with device mode
        /// shown, device account logged in and user account not, the button is Visible.
        /// </summary>
        private void UpdateLogOutButtonVisibility()
        {
            if (_loginWindow == null)
            {
                return;
            }
            // The log-out button follows the device flag in device mode and the user flag
            // otherwise.
            _loginWindow._logOutButton.Visibility = (_isDeviceModeShown ? _isDeviceAccountLoggedIn : _isUserAccountLoggedIn)
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// Rewrites the given StatusText in place. The account is read only by the LoggingIn, error
        /// and LoggedIn cases, so callers pass Account.Null only with NotLoggedIn or NotApplicable.
        /// errorMessage is read only by the organization and DynamicError cases.
        /// </summary>
        private void UpdateStatusText(StatusText statusText, LoginStatus loginStatus, Account account, string errorMessage = null)
        {
            switch (loginStatus)
            {
                case LoginStatus.NotLoggedIn:
                    statusText.Text = "None";
                    statusText.Color = StatusColor.Red;
                    break;

                case LoginStatus.LoggingIn:
                    statusText.Text = "Logging in as " + account.User.DisplayName + "...";
                    statusText.Color = StatusColor.Orange;
                    break;

                case LoginStatus.ErrorLoggingIn:
                    statusText.Text = "Error logging in as " + account.User.DisplayName;
                    statusText.Color = StatusColor.Red;
                    break;

                case LoginStatus.ErrorLoggingInDueToNoParent:
                    statusText.Text = "Error logging in as " + account.User.DisplayName + " (no device account)";
                    statusText.Color = StatusColor.Red;
                    break;

                case LoginStatus.ErrorLoggingInDueToChildNotBelongingToParent:
                    statusText.Text = "Error logging in as " + account.User.DisplayName + " (not member of device account)";
                    statusText.Color = StatusColor.Red;
                    break;

                case LoginStatus.LoggedIn:
                    // A null display name becomes an empty green entry rather than "None".
                    statusText.Text = account.User.DisplayName ?? "";
                    statusText.Color = StatusColor.Green;
                    break;

                case LoginStatus.NotApplicable:
                    statusText.Text = "N/A";
                    statusText.Color = StatusColor.Gray;
                    break;

                case LoginStatus.ErrorLoggingInWithOrganization:
                    // A non-empty caller message wins; otherwise a generic organization error
                    // names the user.
                    statusText.Text = !string.IsNullOrEmpty(errorMessage) ? errorMessage : "Error logging in as " + account.User.DisplayName + " (organization login error)";
                    statusText.Color = StatusColor.Red;
                    break;

                case LoginStatus.ErrorConnectingToJalnoDex:
                    statusText.Text = "Error connecting to server";
                    statusText.Color = StatusColor.Red;
                    break;

                case LoginStatus.AuthenticationWasCancelled:
                    statusText.Text = AuthenticationCancelledText;
                    statusText.Color = StatusColor.Red;
                    break;

                case LoginStatus.DynamicError:
                    // Set error message received from somewhere else
                    statusText.Text = errorMessage ?? loginStatus.ToString();
                    statusText.Color = StatusColor.Red;
                    break;

                // Any status not listed shows its enum name in gray.
                default:
                    statusText.Text = loginStatus.ToString();
                    statusText.Color = StatusColor.Gray;
                    break;
            }
        }

        /// <summary>
        /// Exactly one window receives text, checked in the order SMS, enrollment, TOTP, login.
        /// While an MFA window is open the hidden login window is not updated, and showing it again
        /// does not push the cached lines.
        /// </summary>
        private void SetLoggedInAccountsStatusText()
        {
            // In MFA windows only show device account
            if (_isMfaSmsWindowOpened)
            {
                _mfaSmsWindow.SetErrorMessage(MfaAuthenticationStatusText);
            }
            else if (_isMfaTotpEnrollmentWindowOpened)
            {
                _mfaTotpEnrollmentWindow.SetErrorMessage(MfaAuthenticationStatusText);
            }
            else if (_isMfaTotpWindowOpened)
            {
                _mfaTotpWindow.SetErrorMessage(MfaAuthenticationStatusText);
            }
            else if (_isLoginWindowOpened)
            {
                _loginWindow.SetStatusText(LoggedInUserStatusText);
                _loginWindow.SetStatusText(LoggedInDeviceStatusText);
            }
        }
        /// <summary>
        /// Does nothing when the login window is closed; otherwise it refreshes the device controls
        /// and leaves auto-login mode.
        /// </summary>
        public void OnAccountLoggedIn()
        {
            if (_isLoginWindowOpened)
            {
                _loginWindow.UpdateDeviceControlsVisibilityBasedOnUserCount();
                _loginWindow.SetAutoLogin(false);
            }
        }

        /// <summary>
        /// The LoggingIn status is pushed before the window enters auto-login mode, and it is
        /// pushed even when no login window is open.
        /// </summary>
        public void OnAutoLoginStarted(Account account)
        {
            SetWindowStatus(LoginStatus.LoggingIn, account);
            if (_isLoginWindowOpened)
            {
                _loginWindow.SetAutoLogin(true);
            }
        }

        /// <summary>
        /// Any MFA type other than SMS or TOTP opens no window.
        /// </summary>
        public void ShowMfaWindow(MFA.MFALoginUser mfaLoginUser)
        {
            switch (mfaLoginUser.MfaType)
            {
                case VelnoTor.Authentication.MfaType.SMS:
                    ShowMfaSmsWindow(mfaLoginUser.UserName, mfaLoginUser.LoginType, mfaLoginUser.PhoneNumber, mfaLoginUser.DoNotAskDurationInSeconds);
                    break;
                case VelnoTor.Authentication.MfaType.TOTP:
                    ShowMfaTotpWindow(mfaLoginUser.UserName, mfaLoginUser.LoginType, mfaLoginUser.TotpEnrollmentRequired, mfaLoginUser.DoNotAskDurationInSeconds);
                    break;
            }
        }
        /// <summary>
        /// While an SMS window is open, a repeat call only activates it; the new user name, phone
        /// and duration are ignored.
        /// </summary>
        public void ShowMfaSmsWindow(string userName, Messenger.LoginType loginType, string phoneNumber, int doNotAskDurationInSeconds)
        {
            if (!_isMfaSmsWindowOpened)
            {
                _isMfaSmsWindowOpened = true;
                _mfaSmsWindow = CreateMfaWindowSms(userName, loginType, phoneNumber, doNotAskDurationInSeconds);
                _mfaSmsWindow.Closing += _mfaSmsWindow_Closing;
                // The login window is hidden before the MFA window appears and is shown again from
                // the Closing handler.
                HideLoginWindow();
                _mfaSmsWindow.Show();
            }
            _mfaSmsWindow?.Activate();
        }

        /// <summary>
        /// Owner is the login window or _owner, as chosen when the window was created; the login
        /// window is shown again only if it is still open.
        /// </summary>
        private void _mfaSmsWindow_Closing(object sender, CancelEventArgs e)
        {
            _isMfaSmsWindowOpened = false;
            _mfaSmsWindow.Owner.Focus();
            ShowLoginWindowAfterHide();
            _mfaSmsWindow.Closing -= _mfaSmsWindow_Closing;
        }

        /// <summary>
        /// When enrollment is required no TOTP window opens here; the request goes out through
        /// TotpEnrollmentRequest and the method returns.
        /// </summary>
        public void ShowMfaTotpWindow(string userName, Messenger.LoginType loginType, bool totpEnrollmentReuqired, int doNotAskDurationInSeconds)
        {
            if (totpEnrollmentReuqired)
            {
                TotpEnrollmentRequest(userName, doNotAskDurationInSeconds);
                return;
            }
            if (!_isMfaTotpWindowOpened)
            {
                _isMfaTotpWindowOpened = true;
                _mfaTotpWindow = CreateMfaWindowTotp(userName, loginType, doNotAskDurationInSeconds);
                _mfaTotpWindow.Closing += _mfaTotpWindow_Closing;
                HideLoginWindow();
                _mfaTotpWindow.Show();
            }
            _mfaTotpWindow?.Activate();
        }

        private void _mfaTotpWindow_Closing(object sender, CancelEventArgs e)
        {
            _isMfaTotpWindowOpened = false;
            _mfaTotpWindow.Owner.Focus();
            ShowLoginWindowAfterHide();
            _mfaTotpWindow.Closing -= _mfaTotpWindow_Closing;
        }

        /// <summary>
        /// Same single-instance pattern as the other MFA windows; a repeat call while open ignores
        /// the new enrollment response.
        /// </summary>
        public void ShowMfaToTpEnrollmentWindow(string userName, int doNotAskDurationInSeconds, VelnoTor.Authentication.InitiateTotpEnrollmentResponse enrollmentResponse)
        {
            if (!_isMfaTotpEnrollmentWindowOpened)
            {
                _isMfaTotpEnrollmentWindowOpened = true;
                _mfaTotpEnrollmentWindow = CreateTotpEnrollmentWindow(userName, doNotAskDurationInSeconds, enrollmentResponse);
                _mfaTotpEnrollmentWindow.Closing += _mfaTotpEnrollmentWindow_Closing;
                HideLoginWindow();
                _mfaTotpEnrollmentWindow.Show();
            }
            _mfaTotpEnrollmentWindow.Activate();
        }

        private void _mfaTotpEnrollmentWindow_Closing(object sender, CancelEventArgs e)
        {
            _isMfaTotpEnrollmentWindowOpened = false;
            _mfaTotpEnrollmentWindow.Owner.Focus();
            ShowLoginWindowAfterHide();
            _mfaTotpEnrollmentWindow.Closing -= _mfaTotpEnrollmentWindow_Closing;
        }

        /// <summary>
        /// Queued with Dispatcher.BeginInvoke, so this returns before the prompt appears and runs
        /// it on the owner's UI thread. ShowDialog blocks until the prompt closes; only the "Don't
        /// Show Again" button raises NoRolePromptSuppressed with the user name, and OK does nothing
        /// further.
        /// </summary>
        public void ShowNoRolePrompt(string username)
        {
            _owner.Dispatcher.BeginInvoke(new Action(() =>
            {
                var promptWindow = new Windows.PromptWindow
                {
                    Title = "No Role Assigned",
                    Text = "You’re signed in, but your account doesn’t have a role assigned to receive e-Bridge cases yet. " +
                       "If you expect to receive cases on this device, contact your e-Bridge administrator.",
                    ShowOkButton = true,
                    ShowNoButton = true,
                    NoButtonText = "Don't Show Again",
                    Topmost = true
                };

                // WPF rejects an owner that has never been shown, so a hidden owner leaves the
                // prompt unowned, with Topmost keeping it in front.
                if (_owner.IsVisible)
                    promptWindow.Owner = _owner;

                promptWindow.ShowDialog();

                if (promptWindow.WasNoButtonClicked)
                    NoRolePromptSuppressed?.Invoke(username);
            }));
        }

        /// <summary>
        /// A repeat call while the window is open only activates it, and the passed email is
        /// ignored.
        /// </summary>
        public void ShowSsoDiscoverWindow(string userEmail = "")
        {
            if (!_isSsoDiscoverWindowOpened)
            {
                _isSsoDiscoverWindowOpened = true;
                _ssoDiscoverWindow = new SSO.SsoDiscoverWindow(userEmail) { Owner = _owner };
                _ssoDiscoverWindow.DiscoverUrlRequested += email =>
                {
                    // Stored before forwarding, so an error or cancel later in the flow can reopen
                    // discover with the same email.
                    _ssoDiscoverEmail = email;
                    SsoDiscoverUrlRequested?.Invoke(email);
                };
                _ssoDiscoverWindow.Closing += _ssoDiscoverWindow_Closing;
                HideLoginWindow();
                _ssoDiscoverWindow.Show();
            }
            _ssoDiscoverWindow.Activate();
        }

        private void _ssoDiscoverWindow_Closing(object sender, CancelEventArgs e)
        {
            _isSsoDiscoverWindowOpened = false;
            _ssoDiscoverWindow.Owner.Focus();
            ShowLoginWindowAfterHide();
            _ssoDiscoverWindow.Closing -= _ssoDiscoverWindow_Closing;
        }

        public void ShowSsoWebViewWindow(string url)
        {
            // Captured before closing: the discover window's Closing handler clears its flag and
            // shows the login window again, which HideLoginWindow below hides once more.
            var cameFromDiscover = _isSsoDiscoverWindowOpened;
            if (_isSsoDiscoverWindowOpened)
            {
                _ssoDiscoverWindow.Close();
            }

            if (!_isSsoWebViewWindowOpened)
            {
                _isSsoWebViewWindowOpened = true;
                // Recorded only when a new web view is created; activating an existing one keeps
                // the earlier origin.
                _isSsoLoginFromDiscoverWindow = cameFromDiscover;
                _ssoWebViewWindow = new SSO.SsoWebViewWindow(url, SSO.SsoWebViewWindowType.Login) { Owner = _owner };
                _ssoWebViewWindow.AuthorizationCompleted += redirectUrl =>
                {
                    SsoAuthorizationCompleted?.Invoke(redirectUrl);
                };
                _ssoWebViewWindow.AuthorizationCanceled += () =>
                {
                    // The origin flag moves into the cancelled flag, which the Closing handler
                    // reads to reopen discover with the cancelled text.
                    _isSsoLoginCancelledFromDiscoverWindow = _isSsoLoginFromDiscoverWindow;
                    _isSsoLoginFromDiscoverWindow = false;
                    SsoAuthorizationCanceled?.Invoke();
                };
                _ssoWebViewWindow.Closing += _ssoWebViewWindow_Closing;
                HideLoginWindow();
                _ssoWebViewWindow.Show();
            }
            _ssoWebViewWindow.Activate();
        }

        /// <summary>
        /// Closing the previous web view runs its Closing handler, which clears the flag; the flag
        /// is set again afterwards, so the order matters. A new source replaces any earlier one.
        /// Either closing or LogoutCompleted completes it, and TrySetResult makes the second signal
        /// a no-op. The login window is not hidden on this path.
        /// </summary>
        public void LogoutSsoWebViewWindow(string logoutUrl)
        {
            _ssoWebViewWindow?.Close();
            _isSsoWebViewWindowOpened = true;
            var tcs = new TaskCompletionSource<bool>();
            _logoutInFlightTcs = tcs;
            _ssoWebViewWindow = new SSO.SsoWebViewWindow(logoutUrl, SSO.SsoWebViewWindowType.Logout) { Owner = _owner };
            _ssoWebViewWindow.Closing += _ssoWebViewWindow_Closing;
            _ssoWebViewWindow.Closing += (_, __) => tcs.TrySetResult(true);
            _ssoWebViewWindow.LogoutCompleted += () => tcs.TrySetResult(true);
            _ssoWebViewWindow.Show();
        }

        public async Task WaitForLogoutCompletionAsync(int timeoutMs)
        {
            // Reads the field once, so a logout started while this method waits does not change
            // what it waits on.
            var tcs = _logoutInFlightTcs;
            if (tcs != null && !tcs.Task.IsCompleted)
            {
                // For example, with timeoutMs 5000 and no signal from the logout window within
                // five seconds, the delay wins, the window is closed and cookie clearing runs and
                // is awaited.
                var timeoutTask = Task.Delay(timeoutMs);
                var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);
                if (completedTask != tcs.Task)
                {
                    // Logout did not finish in time: close the window and clear cookies instead
                    try
                    {
                        _ssoWebViewWindow?.Close();
                    }
                    catch { }
                    // Set explicitly because the Close above may throw before its Closing handler
                    // clears the flag.
                    _isSsoWebViewWindowOpened = false;
                    await SsoWebViewWindowDeleteCookiesAsync();
                }
            }
        }

        /// <summary>
        /// The returned task completes only when CookieClearCompleted fires; closing the window
        /// does not complete it. The empty URL goes with the DeleteAllCookies window type.
        /// </summary>
        public Task SsoWebViewWindowDeleteCookiesAsync()
        {
            _ssoWebViewWindow?.Close();
            _isSsoWebViewWindowOpened = true;
            var tcs = new TaskCompletionSource<bool>();
            _ssoWebViewWindow = new SSO.SsoWebViewWindow(string.Empty, SSO.SsoWebViewWindowType.DeleteAllCookies) { Owner = _owner };
            _ssoWebViewWindow.Closing += _ssoWebViewWindow_Closing;
            _ssoWebViewWindow.CookieClearCompleted += () => tcs.TrySetResult(true);
            _ssoWebViewWindow.Show();
            return tcs.Task;
        }

        public void SsoWebViewWindowDeleteCookies()
        {
            // Starts cookie clearing without waiting for it.
            _ = SsoWebViewWindowDeleteCookiesAsync();
        }

        /// <summary>
        /// The field still refers to the window being closed because the logout and cookie methods
        /// call Close before replacing it. A discover-originated cancel reopens discover with the
        /// cancelled text; any other close shows the login window again.
        /// </summary>
        private void _ssoWebViewWindow_Closing(object sender, CancelEventArgs e)
        {
            _isSsoWebViewWindowOpened = false;
            _ssoWebViewWindow.Owner.Focus();
            if (_isSsoLoginCancelledFromDiscoverWindow)
            {
                _isSsoLoginCancelledFromDiscoverWindow = false;
                ReturnToSsoDiscoverWindow(AuthenticationCancelledText);
            }
            else
            {
                ShowLoginWindowAfterHide();
            }
            _ssoWebViewWindow.Closing -= _ssoWebViewWindow_Closing;
        }

        /// <summary>
        /// Errors go to the open discover window, or reopen discover if the failed login started
        /// there, and otherwise land on the login window as an organization login error with the
        /// given message.
        /// </summary>
        public void ShowSsoError(string errorMessage, Account account)
        {
            if (_isSsoDiscoverWindowOpened && _ssoDiscoverWindow != null)
            {
                _ssoDiscoverWindow.ShowError(errorMessage);
            }
            else if (_isSsoLoginFromDiscoverWindow)
            {
                _isSsoLoginFromDiscoverWindow = false;
                ReturnToSsoDiscoverWindow(errorMessage);
            }
            else
            {
                SetWindowStatus(LoginStatus.ErrorLoggingInWithOrganization, account, errorMessage);
            }
        }

        /// <summary>
        /// Deferred through the dispatcher so it runs after the current Closing handler has
        /// finished. It is skipped when the login window is no longer open. ShowSsoDiscoverWindow
        /// hides the login window again.
        /// </summary>
        private void ReturnToSsoDiscoverWindow(string message)
        {
            _owner.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!_isLoginWindowOpened)
                {
                    return;
                }
                ShowSsoDiscoverWindow(_ssoDiscoverEmail ?? string.Empty);
                _ssoDiscoverWindow.ShowError(message);
            }));
        }

        private void HideLoginWindow()
        {
            // Hiding is skipped when no window has been shown, or it reports closed and is also minimized.
            if (_loginWindow != null && (!_loginWindow.IsClosed || _loginWindow.WindowState != WindowState.Minimized))
            {
                _loginWindow.Hide();
            }
        }

        /// <summary>
        /// Guarded by the flag so a login window that has already closed is not shown again.
        /// </summary>
        private void ShowLoginWindowAfterHide()
        {
            if (_isLoginWindowOpened)
            {
                _loginWindow.Show();
                _loginWindow.Activate();
            }
        }
    }
}
