/*
 * Runs the desktop login window and the windows that follow it: SMS and TOTP MFA, TOTP enrollment,
 * SSO discovery and the SSO web view used for login, logout and cookie clearing. Each child window
 * hides the login window when it opens. Its Closing handler clears its flag, focuses its owner and
 * shows the login window again if that is still flagged open. User actions in the windows go out
 * through the public Action properties. Login results come back through SetWindowStatus, which
 * fills three shared StatusText objects and sends them to whichever window is showing. ShowWindow
 * must run before the status, MFA and SSO methods, because they read _loginWindow without a null
 * check.
 */
using VelnoTor.Authentication;
using Telranor.eNet.Authorization.MFA;
using Telranor.eNet.Devices;
using Telranor.eNet.Messenger;
using Telranor.eNet.Workflow.Controls;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Telranor.eNet.Authorization.SSO;

namespace Telranor.eNet.Authorization
{
    public class LoginWindowManager : ILoginWindowManager
    {
        private readonly Window _owner;
        private LoginWindow _loginWindow;
        private MfaSmsWindow _mfaSmsWindow;
        private MfaTotpWindow _mfaTotpWindow;
        private MfaTotpEnrollmentWindow _mfaTotpEnrollmentWindow;
        /// <summary>
        /// Each window field has one of these flags. A Show method sets the flag before it creates
        /// the window, and the window's Closing handler clears it, so repeated Show calls reuse and
        /// re-activate the live instance.
        /// </summary>
        private bool _isLoginWindowOpened = false;
        private bool _isMfaSmsWindowOpened;
        private bool _isMfaTotpWindowOpened;
        private bool _isMfaTotpEnrollmentWindowOpened;
        private SsoDiscoverWindow _ssoDiscoverWindow;
        private bool _isSsoDiscoverWindowOpened = false;
        private SsoWebViewWindow _ssoWebViewWindow;
        private bool _isSsoWebViewWindowOpened = false;
        /// <summary>
        /// Read only when CreateLoginWindow builds a LoginWindow, so a value set later reaches only
        /// login windows created after that.
        /// </summary>
        private ServerSettingsService _serverSettingsService;

        // Completed when the SSO logout window finishes or closes
        private TaskCompletionSource<bool> _logoutInFlightTcs;

        public void SetServerSettingsService(ServerSettingsService serverSettingsService)
        {
            _serverSettingsService = serverSettingsService;
        }

        /// <summary>
        /// Callbacks raised toward the rest of the application, mostly forwarded from the child
        /// windows; see CreateLoginWindow for how subscription timing matters.
        /// </summary>
        public Action<User> UserLoggedInLocally { get; set; }
        public Action LogOutUserButtonClicked { get; set; }
        public Action LogOutParentButtonClicked { get; set; }
        public Action CancelAutoLoginButtonClicked { get; set; }
        public Action<string, LoginType, string, int> UserSubmitSmsCode { get; set; }
        public Action<string> ResendSmsCode { get; set; }
        public Action<string, int> TotpEnrollmentRequest { get; set; }
        public Action<string, string, string, int> CompleteTotpEnrollment { get; set; }
        public Action<string, LoginType, string, int> ValidateTotp { get; set; }
        public Action AuthenticationCancelled { get; set; }
        public Action CancelTotpEnrollmentAndLogin { get; set; }
        public Action SsoLoginButtonClicked { get; set; }
        public Action<string> SsoDiscoverUrlRequested { get; set; }
        public Action<string> SsoAuthorizationCompleted { get; set; }
        public Action SsoAuthorizationCanceled { get; set; }

        /// <summary>
        /// Shared objects that UpdateStatusText changes in place and SetLoggedInAccountsStatusText
        /// then pushes out; the MFA text goes only to MFA windows, the other two only to the login
        /// window.
        /// </summary>
        private StatusText LoggedInUserStatusText;
        private StatusText LoggedInDeviceStatusText;
        private StatusText MfaAuthenticationStatusText;

        public LoginWindowManager(Window owner)
        {
            _owner = owner;
            // Until a status arrives, both account lines read "None" in red and the MFA message is
            // empty.
            LoggedInUserStatusText = new StatusText 
            { 
                Type = StatusType.LoggedInUser,
                Text = "None",
                Color = StatusColor.Red
            };
            LoggedInDeviceStatusText = new StatusText 
            { 
                Type = StatusType.LoggedInDevice,
                Text = "None",
                Color = StatusColor.Red
            };
            MfaAuthenticationStatusText = new StatusText
            {
                Type = StatusType.LoggedInDevice,
                Text = "",
                Color = StatusColor.Red
            };
        }

        public void ShowWindow()
        {
            if (!_isLoginWindowOpened)
            {
                _isLoginWindowOpened = true;
                _loginWindow = CreateLoginWindow();
                _loginWindow.Closing += LoginWindowOnClosing;
                _loginWindow.Show();
                // The status objects outlive any single window, so a reopened login window shows
                // the last known state at once.
                SetLoggedInAccountsStatusText();
            }
            // Runs whether or not a window was just made, so a second call only brings the
            // existing window to the front.
            _loginWindow?.Activate();
        }

        private void LoginWindowOnClosing(object sender, CancelEventArgs e)
        {
            // Clearing the flag makes the next ShowWindow build a new window and stops
            // ShowLoginWindowAfterHide from showing this one again.
            _isLoginWindowOpened = false;
            _loginWindow.Owner.Focus();
            _loginWindow.Closing -= LoginWindowOnClosing;
        }

        public void CloseWindow()
        {
            // The MFA windows close first; their Closing handlers show the login window again
            // while it is still flagged open, and the last Close then removes it.
            _mfaSmsWindow?.Close();
            _mfaTotpEnrollmentWindow?.Close();
            _mfaTotpWindow?.Close();
            _loginWindow?.Close();
        }

        public void CloseMfaWindows()
        {
            // The login window stays; each MFA Closing handler brings it back if it is flagged
            // open.
            _mfaSmsWindow?.Close();
            _mfaTotpEnrollmentWindow?.Close();
            _mfaTotpWindow?.Close();
        }

        private LoginWindow CreateLoginWindow()
        {
            LoginWindow loginWindow = new LoginWindow(_serverSettingsService)
            {
                Owner = _owner,
            };
            // The lambda reads UserLoggedInLocally when the event fires, so a handler assigned
            // later still runs. The four lines below subscribe whatever delegate the property
            // holds now, so assigning those properties after the window exists does not reach it.
            loginWindow.UserLoggedInLocally += (user) => { UserLoggedInLocally?.Invoke(user); };
            loginWindow.LogOutUserButtonClicked += LogOutUserButtonClicked;
            loginWindow.LogOutParentButtonClicked += LogOutParentButtonClicked;
            loginWindow.CancelAutoLoginButtonClicked += CancelAutoLoginButtonClicked;
            loginWindow.SsoLoginButtonClicked += SsoLoginButtonClicked;
            return loginWindow;
        }

        private MfaSmsWindow CreateMfaWindowSms(string userName, LoginType loginType, string phoneNumber, int doNotAskDurationInSeconds)
        {
            MfaSmsWindow mfaWindow = new MfaSmsWindow(userName, loginType, phoneNumber, doNotAskDurationInSeconds)
            {
                Owner = _owner
            };
            // These lambdas read UserSubmitSmsCode and ResendSmsCode when the window raises its
            // event, not when it is created.
            mfaWindow.UserSubmitSmsCode += (_userName, _loginType, smsCode, dontAskAgainFor) => 
            {
                UserSubmitSmsCode?.Invoke(_userName, _loginType, smsCode, dontAskAgainFor);
            };
            mfaWindow.ResendCodeNeeded += (_userName) => 
            { 
                ResendSmsCode?.Invoke(_userName); 
            };
            mfaWindow._cancelButton.Click += _smsWindowCancelButton_Click;
            // Replaces the _owner set in the initializer, so this window's Closing handler focuses
            // the login window instead of the main window.
            mfaWindow.Owner = _loginWindow;
            return mfaWindow;
        }

        private void _smsWindowCancelButton_Click(object sender, RoutedEventArgs e)
        {
            AuthenticationCancelledByUser();
        }

        private MfaTotpWindow CreateMfaWindowTotp(string userName, LoginType loginType, int doNotAskDurationInSeconds)
        {
            // Unlike the SMS window, this one keeps _owner as its owner.
            MfaTotpWindow mfaWindow = new MfaTotpWindow(userName, loginType, doNotAskDurationInSeconds)
            {
                Owner = _owner
            };
            mfaWindow._cancelButton.Click += _totpWindowCancelButton_Click;
            mfaWindow.ValidateTotp += (_userName, _loginType, totpCode, dontAskAgainFor) =>
            {
                ValidateTotp.Invoke(_userName, _loginType, totpCode, dontAskAgainFor);
            };
            return mfaWindow;
        }

        private void _totpWindowCancelButton_Click(object sender, RoutedEventArgs e)
        {
            AuthenticationCancelledByUser();
        }

        private MfaTotpEnrollmentWindow CreateTotpEnrollmentWindow(string userName, int doNotAskDurationInSeconds, InitiateTotpEnrollmentResponse enrollmentResponse)
        {
            MfaTotpEnrollmentWindow mfaTotpEnrollmentWindow = new MfaTotpEnrollmentWindow(doNotAskDurationInSeconds, enrollmentResponse)
            {
                Owner = _owner,
            };
            // The enrollment window's event carries no user name, so the name given at creation is
            // captured and added here.
            mfaTotpEnrollmentWindow.CompleteTotpEnrollment += (totpCode, totpSecret, dontAskAgainFor) =>
            {
                CompleteTotpEnrollment?.Invoke(userName, totpCode, totpSecret, dontAskAgainFor);
            };
            mfaTotpEnrollmentWindow._cancelButton.Click += _totpEnrollmentWindowCancelButton_Click;
            return mfaTotpEnrollmentWindow;
        }

        /// <summary>
        /// All three MFA cancel buttons come here and raise a single AuthenticationCancelled.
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
        /// For example, a Standard device logging in as a user shows "Logging in as
        /// &lt;name&gt;..." in orange on the user line. When that user is logged in, the line turns
        /// green with the name and the device line reads "N/A" in gray.
        /// </summary>
        public void SetWindowStatus(LoginStatus loginStatus, Account account, string errorMessage = null)
        {
            // Both login buttons are hidden while a login is in progress; logout is shown only
            // once logged in.
            _loginWindow._logInButton.Visibility = loginStatus == LoginStatus.LoggingIn ? Visibility.Collapsed : Visibility.Visible;
            _loginWindow._logInSSOButton.Visibility = loginStatus == LoginStatus.LoggingIn ? Visibility.Collapsed : Visibility.Visible;
            _loginWindow._logOutButton.Visibility = loginStatus == LoginStatus.LoggedIn ? Visibility.Visible : Visibility.Collapsed;

            // Device-account case: the device's login type is Parent, or the device has no type
            // and the user is a parent.
            if (account.Device.LoginType == LoginType.Parent || (account.Device.LoginType == LoginType.None && account.User.IsParent))
            {
                // The user line is reset to "None" here because NotLoggedIn never reads the
                // Account.Null passed in; the status goes on the device line instead.
                UpdateStatusText(LoggedInUserStatusText, LoginStatus.NotLoggedIn, Account.Null, errorMessage);
                UpdateStatusText(LoggedInDeviceStatusText, loginStatus, account, errorMessage);

                // On success the MFA message is left as it was, so it is changed only by progress
                // or error states.
                if (loginStatus != LoginStatus.LoggedIn)
                {
                    UpdateStatusText(MfaAuthenticationStatusText, loginStatus, account, errorMessage);
                }

                // Only a Parent-type device marks the user as parent and passes it to the login
                // window; a None-type device with a parent user does not.
                if (account.Device.LoginType == LoginType.Parent && loginStatus == LoginStatus.LoggedIn)
                {
                    account.User.IsParent = true;
                    _loginWindow.SetLoggedInUser(account.User);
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

            // A Standard device has no separate device account, so its device line is forced to
            // "N/A" on success and to "None" on logout.
            if (loginStatus == LoginStatus.LoggedIn && account.Device.LoginType == LoginType.Standard)
            {
                UpdateStatusText(LoggedInDeviceStatusText, LoginStatus.NotApplicable, Account.Null, null);
            }
            else if (loginStatus == LoginStatus.NotLoggedIn && account.Device.LoginType == LoginType.Standard)
            {
                UpdateStatusText(LoggedInDeviceStatusText, LoginStatus.NotLoggedIn, Account.Null, null);
            }

            if(loginStatus == LoginStatus.LoggedIn)
            {
                _loginWindow._cancelAutoLoginButton.Visibility = Visibility.Collapsed;
            }

            // Sends the updated texts to the MFA window if one is open, otherwise to the login
            // window.
            SetLoggedInAccountsStatusText();
        }

        /// <summary>
        /// For NotLoggedIn, NotApplicable and ErrorConnectingToJalnoDex, account is not read.
        /// Statuses without a case show the enum name in gray.
        /// </summary>
        private void UpdateStatusText(StatusText statusText, LoginStatus loginStatus, Account account, string errorMessage = null)
        {
            switch (loginStatus)
            {
                case LoginStatus.NotLoggedIn:
                    statusText.Text = $"None";
                    statusText.Color = StatusColor.Red;
                    break;
                case LoginStatus.LoggingIn:
                    statusText.Text = $"Logging in as {account.User.DisplayName}...";
                    statusText.Color = StatusColor.Orange;
                    break;
                case LoginStatus.ErrorLoggingIn:
                    statusText.Text = $"Error logging in as {account.User.DisplayName}";
                    statusText.Color = StatusColor.Red;
                    break;
                case LoginStatus.ErrorLoggingInDueToNoParent:
                    statusText.Text = $"Error logging in as {account.User.DisplayName} (no device account)";
                    statusText.Color = StatusColor.Red;
                    break;
                case LoginStatus.ErrorLoggingInDueToChildNotBelongingToParent:
                    statusText.Text = $"Error logging in as {account.User.DisplayName} (not member of device account)";
                    statusText.Color = StatusColor.Red;
                    break;
                case LoginStatus.ErrorLoggingInWithOrganization:
                    // An organization error shows the server's message when it is non-empty;
                    // otherwise it uses the generic text with the user's name.
                    statusText.Text = !string.IsNullOrEmpty(errorMessage) ? errorMessage : $"Error logging in as {account.User.DisplayName} (organization login error)";
                    statusText.Color = StatusColor.Red;
                    break;
                case LoginStatus.LoggedIn:
                    // A null display name becomes an empty green line instead of null text.
                    statusText.Text = account.User.DisplayName ?? "";
                    statusText.Color = StatusColor.Green;
                    break;
                case LoginStatus.NotApplicable:
                    statusText.Text = "N/A";
                    statusText.Color = StatusColor.Gray;
                    break;
                case LoginStatus.ErrorConnectingToJalnoDex:
                    statusText.Text = $"Error connecting to server";
                    statusText.Color = StatusColor.Red;
                    break;
                    case LoginStatus.AuthenticationWasCancelled:
                    statusText.Text = "Authentication was cancelled";
                    statusText.Color = StatusColor.Red;
                    break;
                case LoginStatus.DynamicError:
                    // Only a null message falls back to the enum name; an empty message gives
                    // empty text.
                    statusText.Text = $"{errorMessage ?? loginStatus.ToString()}";
                    statusText.Color = StatusColor.Red;
                    break;
                default:
                    statusText.Text = $"{loginStatus}";
                    statusText.Color = StatusColor.Gray;
                    break;
            }
        }

        private void SetLoggedInAccountsStatusText()
        {
            // Only one window gets the texts, checked in this order: SMS, enrollment, TOTP, then
            // login. The login window's account lines are therefore not refreshed while any MFA
            // window is open.
            if(_isMfaSmsWindowOpened)
            {
                _mfaSmsWindow.SetErrorMessage(MfaAuthenticationStatusText);
            }
            else if(_isMfaTotpEnrollmentWindowOpened)
            {
                _mfaTotpEnrollmentWindow.SetErrorMessage(MfaAuthenticationStatusText);
            }
            else if(_isMfaTotpWindowOpened)
            {
                _mfaTotpWindow.SetErrorMessage(MfaAuthenticationStatusText);
            }
            else if (_isLoginWindowOpened)
            {
                _loginWindow.SetStatusText(LoggedInUserStatusText);
                _loginWindow.SetStatusText(LoggedInDeviceStatusText);
            }
        }

        public void OnAccountLoggedIn()
        {
            if (_isLoginWindowOpened)
            {
                // Does nothing unless the login window is open.
                _loginWindow.UpdateDeviceControlsVisibilityBasedOnUserCount();
                _loginWindow.SetAutoLogin(false);
            }
        }

        public void OnAutoLoginStarted(Account account)
        {
            // Runs before the flag check and reads _loginWindow, so the login window must have
            // been created at least once.
            SetWindowStatus(LoginStatus.LoggingIn, account);
            if (_isLoginWindowOpened)
            {
                _loginWindow.SetAutoLogin(true);
            }
        }

        public void ShowMfaWindow(MFALoginUser mfaLoginUser)
        {
            // Any MFA type other than SMS or TOTP is ignored, and no window opens.
            switch (mfaLoginUser.MfaType)
            {
                case MfaType.Sms:
                    ShowMfaSmsWindow(mfaLoginUser.UserName, mfaLoginUser.LoginType, mfaLoginUser.PhoneNumber, mfaLoginUser.DoNotAskDurationInSeconds);
                    break;
                case MfaType.TOTP:
                    ShowMfaTotpWindow(mfaLoginUser.UserName, mfaLoginUser.LoginType, mfaLoginUser.TotpEnrollmentRequired, mfaLoginUser.DoNotAskDurationInSeconds);
                    break;
                default:
                    break;
            }
        }

        public void ShowMfaSmsWindow(string userName, LoginType loginType, string phoneNumber, int doNotAskDurationInSeconds)
        {
            if (!_isMfaSmsWindowOpened)
            {
                _isMfaSmsWindowOpened = true;
                _mfaSmsWindow = CreateMfaWindowSms(userName, loginType, phoneNumber, doNotAskDurationInSeconds);
                _mfaSmsWindow.Closing += _mfaSmsWindow_Closing;
                // The login window is hidden before the MFA window shows, so only the MFA window
                // is visible; its Closing handler brings the login window back.
                HideLoginWindow();
                _mfaSmsWindow.Show();

            }
            _mfaSmsWindow?.Activate();
        }

        private void _mfaSmsWindow_Closing(object sender, CancelEventArgs e)
        {
            _isMfaSmsWindowOpened = false;
            _mfaSmsWindow.Owner.Focus();
            ShowLoginWindowAfterHide();
            _mfaSmsWindow.Closing -= _mfaSmsWindow_Closing;
        }

        public void ShowMfaTotpWindow(string userName, LoginType loginType, bool totpEnrollmentReuqired, int doNotAskDurationInSeconds)
        {
            // When enrollment is needed, no window opens here; TotpEnrollmentRequest is raised and
            // the method returns.
            if (totpEnrollmentReuqired)
            {
                TotpEnrollmentRequest.Invoke(userName, doNotAskDurationInSeconds);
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

        public void ShowMfaToTpEnrollmentWindow(string userName, int doNotAskDurationInSeconds, InitiateTotpEnrollmentResponse enrollmentResponse)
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

        public void ShowSsoDiscoverWindow(string userEmail = "")
        {
            if (!_isSsoDiscoverWindowOpened)
            {
                _isSsoDiscoverWindowOpened = true;
                _ssoDiscoverWindow = new SsoDiscoverWindow(userEmail)
                {
                    Owner = _owner
                };
                // The email entered in the discover window is forwarded to
                // SsoDiscoverUrlRequested.
                _ssoDiscoverWindow.DiscoverUrlRequested += (email) => SsoDiscoverUrlRequested?.Invoke(email);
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
            // Close discover window before showing WebView
            if (_isSsoDiscoverWindowOpened)
            {
                // Closing fires the discover window's handler, which shows the login window again;
                // HideLoginWindow below hides it once more.
                _ssoDiscoverWindow.Close();
            }

            if (!_isSsoWebViewWindowOpened)
            {
                _isSsoWebViewWindowOpened = true;
                _ssoWebViewWindow = new SsoWebViewWindow(url, SsoWebViewWindowType.Login)
                {
                    Owner = _owner
                };
                _ssoWebViewWindow.AuthorizationCompleted += (redirectUrl) => SsoAuthorizationCompleted?.Invoke(redirectUrl);
                _ssoWebViewWindow.AuthorizationCanceled += () => SsoAuthorizationCanceled?.Invoke();
                _ssoWebViewWindow.Closing += _ssoWebViewWindow_Closing;
                HideLoginWindow();
                _ssoWebViewWindow.Show();
            }
            _ssoWebViewWindow.Activate();
        }

        /// <summary>
        /// Replaces any open SSO web view with a logout view. _logoutInFlightTcs completes when
        /// that view reports LogoutCompleted or starts closing, whichever comes first.
        /// </summary>
        public void LogoutSsoWebViewWindow(string logoutUrl)
        {
            _ssoWebViewWindow?.Close();
            // Set after Close because Close runs the old window's Closing handler, which clears
            // the flag; the flag then describes the new window.
            _isSsoWebViewWindowOpened = true;
            var tcs = new TaskCompletionSource<bool>();
            _logoutInFlightTcs = tcs;
            _ssoWebViewWindow = new SsoWebViewWindow(logoutUrl, SsoWebViewWindowType.Logout)
            {
                Owner = _owner
            };
            _ssoWebViewWindow.Closing += _ssoWebViewWindow_Closing;
            // Both the Closing and LogoutCompleted paths call TrySetResult, so whichever comes
            // second does nothing.
            _ssoWebViewWindow.Closing += (_, __) => tcs.TrySetResult(true);
            _ssoWebViewWindow.LogoutCompleted += () => tcs.TrySetResult(true);
            _ssoWebViewWindow.Show();
        }

        public async Task WaitForLogoutCompletionAsync(int timeoutMs)
        {
            var tcs = _logoutInFlightTcs;
            // A snapshot, so a logout started during the wait does not change which task is
            // awaited. With no logout started, or one already finished, it returns at once.
            if (tcs == null || tcs.Task.IsCompleted) return;
            // For example, with timeoutMs 5000 and no response, the delay wins after 5000 ms; the
            // cookie step below can take up to another 5000 ms, about 10 s in total.
            var completed = await Task.WhenAny(tcs.Task, Task.Delay(timeoutMs));
            if (completed != tcs.Task)
            {
                try
                {
                    // Closing the logout window also completes its task through the Closing
                    // lambda, but the wait has already ended by then.
                    _ssoWebViewWindow?.Close();
                }
                catch
                {
                }
                _isSsoWebViewWindowOpened = false;
                // Clears web view cookies, bounded by the same timeout because that task completes
                // only when clearing is reported.
                await Task.WhenAny(SsoWebViewWindowDeleteCookiesAsync(), Task.Delay(timeoutMs));
            }
        }

        /// <summary>
        /// Replaces any SSO web view with one that clears all cookies. The returned task completes
        /// only on CookieClearCompleted; closing the window does not complete it, so callers should
        /// bound the wait.
        /// </summary>
        public Task SsoWebViewWindowDeleteCookiesAsync()
        {
            _ssoWebViewWindow?.Close();
            _isSsoWebViewWindowOpened = true;
            var tcs = new TaskCompletionSource<bool>();
            _ssoWebViewWindow = new SsoWebViewWindow(string.Empty, SsoWebViewWindowType.DeleteAllCookies)
            {
                Owner = _owner
            };
            _ssoWebViewWindow.Closing += _ssoWebViewWindow_Closing;
            _ssoWebViewWindow.CookieClearCompleted += () => tcs.TrySetResult(true);
            _ssoWebViewWindow.Show();
            return tcs.Task;
        }

        /// <summary>
        /// Starts cookie clearing without waiting for it.
        /// </summary>
        public void SsoWebViewWindowDeleteCookies() { _ = SsoWebViewWindowDeleteCookiesAsync(); }

        private void _ssoWebViewWindow_Closing(object sender, CancelEventArgs e)
        {
            // Shared by the login, logout and cookie-clearing web views.
            _isSsoWebViewWindowOpened = false;
            _ssoWebViewWindow.Owner.Focus();
            ShowLoginWindowAfterHide();
            _ssoWebViewWindow.Closing -= _ssoWebViewWindow_Closing;
        }

        public void ShowSsoError(string errorMessage, Account account)
        {
            // While the discover window is open, the error is shown there; otherwise it goes to
            // the login window's user line as an organization error.
            if (_isSsoDiscoverWindowOpened && _ssoDiscoverWindow != null)
            {
                _ssoDiscoverWindow.ShowError(errorMessage);
            }
            else
            {
                SetWindowStatus(LoginStatus.ErrorLoggingInWithOrganization, account, errorMessage);
            }
        }

        /// <summary>
        /// Called on every child window's Show path, before that window shows; it reads
        /// _loginWindow without a null check.
        /// </summary>
        private void HideLoginWindow()
        {
            if ((!_loginWindow.IsClosed) || (_loginWindow.WindowState != WindowState.Minimized))
            {
                _loginWindow.Hide();
            }
        }

        private void ShowLoginWindowAfterHide()
        {
            // Does not bring back a login window the user has already closed.
            if (_isLoginWindowOpened)
            {
                _loginWindow.Show();
                _loginWindow.Activate();
            }
        }
    }
}
