/*
 * Coordinates login and logout for three account slots (standard, parent and child) between a
 * login window manager and outside handlers that talk to the server. The constructor routes window
 * events to handlers here. Those handlers either start a login by setting AccountBeingLoggedIn and
 * raising UserLoggedInLocally, or relay MFA and TOTP input outward through the public Action
 * fields. Server outcomes return through the public On... methods, which move the pending account
 * into its slot, or reset it and reopen the window. OnUserLoggedInLocally refuses a new login
 * while AccountBeingLoggedIn is not Account.Null. Last-login data and per-user flags are saved
 * through Globals settings, and a polling timer signs out idle standard or child accounts.
 */
using Telranor.eNet.Authorization.MFA;
using Telranor.eNet.Common;
using Telranor.eNet.Messenger;
using Telranor.eNet.Windows;
using Telranor.eNet.Messenger.Devices;
using Telranor.eNet.Tracking;
using NLog;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Telranor.eNet.Authorization
{
    public class AuthService
    {
        private static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        // Shape of a refined SSO error code: lowercase snake_case words joined by underscores (matching our
        //known refined codes like email_not_found and account_not_found). Only a code of this shape is put into the
        //displayed message; any other code (markup, scripting, overlong) falls through to the generic message.
        private static readonly System.Text.RegularExpressions.Regex ModernSsoErrorCodeShape =
            new System.Text.RegularExpressions.Regex("^[a-z_]+$", System.Text.RegularExpressions.RegexOptions.Compiled);

        /// <summary>
        /// Every window action, status change and SSO webview call goes through this manager; its
        /// events are wired once in the constructor and never unsubscribed.
        /// </summary>
        private readonly ILoginWindowManager _loginWindowManager;
        /// <summary>
        /// Assigned after construction; IdlePollingTimer_Tick reads IdleSignOutTime from it without
        /// a null check, so it must be set before the first tick.
        /// </summary>
        private ServerSettingsService _serverSettingsService;
        /// <summary>
        /// One-shot callback stored only when ShowLoginWindowIfStandardOrChildAccountNotLoggedIn
        /// opens the window. It runs once after a successful device login and is dropped by any
        /// logout or by CloseLoginWindow.
        /// </summary>
        private LoginCallback _loginCallback = null;
        /// <summary>
        /// Overwritten on every OnUserLoggedInLocally call, reset after a successful device login,
        /// and read by OnErrorConnectingToJalnoDex to decide whether to schedule a retry.
        /// </summary>
        private bool IsAutoLoginStarted = false;
        /// <summary>
        /// Set by the cancel-auto-login button and cleared only after a successful device login, so
        /// while it is true no connection-error retries are scheduled.
        /// </summary>
        private bool IsAutoLoginCanceled = false;

        /// <summary>
        /// Outward hooks for MFA input. The relay methods below invoke most of them without a null
        /// check, so a subscriber must be attached before the window can raise the matching event.
        /// </summary>
        public Action<string, LoginType, string, int> UserSumbitSmsCode;
        public Action<string> ResendSmsCode;
        public Action<string, int> TotpEnrollmentRequest;
        public Action<string, string, string, int> CompleteTotpEnrollment;
        public Action<string, LoginType, string, int> ValidateTotp;
        public Action CancelTotpEnrollmentAndLogin;
        public Action<string> SsoDiscoverUrlRequested;

        private const int IDLE_POLLING_INTERVAL = 5;

        public void SetServerSettingsService(ServerSettingsService serverSettingsService)
        {
            _serverSettingsService = serverSettingsService;
        }

        /// <summary>
        /// The three slot properties are plain wrappers; assigning through a setter skips the
        /// logout events and status updates that LogOutAccount performs.
        /// </summary>
        public Account StandardAccount
        {
            get
            {
                return _standardAccount;
            }
            set
            {
                _standardAccount = value;
            }
        }

        public Account ParentAccount
        {
            get
            {
                return _parentAccount;
            }
            set
            {
                _parentAccount = value;
            }
        }

        public Account ChildAccount
        {
            get
            {
                return _childAccount;
            }
            set
            {
                _childAccount = value;
            }
        }

        private VelnoTor.Authentication.MfaType _mfaType { get; set; }

        /// <summary>
        /// Account.Null means no login is in flight. Any other value is the pending account,
        /// cleared on success, cancel or error.
        /// </summary>
        public Account AccountBeingLoggedIn { get; set; } = Account.Null;
        /// <summary>
        /// Standard wins when both standard and parent report logged in; Account.Null when neither
        /// does.
        /// </summary>
        public Account LoggedInStandardOrParentAccount
        {
            get
            {
                if (StandardAccount.IsLoggedIn)
                {
                    return StandardAccount;
                }
                else if (ParentAccount.IsLoggedIn)
                {
                    return ParentAccount;
                }
                else
                {
                    return Account.Null;
                }
            }
        }

        /// <summary>
        /// A child only counts as logged in while its parent is also logged in; otherwise this
        /// returns Account.Null.
        /// </summary>
        public Account LoggedInChildAccount
        {
            get
            {
                if (ParentAccount.IsLoggedIn && ChildAccount.IsLoggedIn)
                {
                    return ChildAccount;
                }
                else
                {
                    return Account.Null;
                }
            }
        }

        /// <summary>
        /// Reads the backing fields directly and gives the same values as the properties. The idle
        /// timer and window gating use it.
        /// </summary>
        public bool IsStandardOrChildAccountLoggedIn
        {
            get
            {
                return _standardAccount.IsLoggedIn || _childAccount.IsLoggedIn;
            }
        }

        public bool IsStandardOrParentAccountLoggedIn
        {
            get
            {
                return _standardAccount.IsLoggedIn || _parentAccount.IsLoggedIn;
            }
        }
        /// <summary>
        /// Only the idle check reads this; null means no trip, so idle sign-out can proceed.
        /// </summary>
        public Trip OutboundTrip { get; set; }
        /// <summary>
        /// Child to restore when a parent logs back in after a retried connection error; cleared by
        /// the cancel button and at the end of every successful device login.
        /// </summary>
        public Account ChildAccountAutoLoginIn { get; set; } = Account.Null;

        private Account _standardAccount = Account.Null;
        private Account _parentAccount = Account.Null;
        private Account _childAccount = Account.Null;
        /// <summary>
        /// In-memory last standard or parent account, used first by startup auto-login before the
        /// saved username setting.
        /// </summary>
        private Account _lastLoggedInStandardOrParentAccount = Account.Null;
        /// <summary>
        /// Read by LogInProgramatically; only LogOutProgramatically sets it to a real user.
        /// </summary>
        private User _lastLoggedInUser = User.Null;
        public Action<User> UserLoggedInLocally;
        /// <summary>
        /// True from receipt of an SSO callback URL until the next discover response, so closing
        /// the webview meanwhile is not treated as a cancel.
        /// </summary>
        private bool _ssoCallbackProcessing = false;
        public Action<Account> AccountLoggedOut;
        public Action<Account> AccountLoggedIn;

        /// <summary>
        /// Subscribes to every window event and starts idle polling immediately, so a tick can fire
        /// before SetServerSettingsService is called.
        /// </summary>
        public AuthService(ITimer idlePollingTimer, ILoginWindowManager loginWindowManager)
        {
            _loginWindowManager = loginWindowManager;
            _loginWindowManager.UserLoggedInLocally += (User user) => { OnUserLoggedInLocally(user); };
            _loginWindowManager.LogOutUserButtonClicked += () => { OnLogOutUserButtonClicked(); };
            _loginWindowManager.LogOutParentButtonClicked += () => { OnLogOutParentButtonClicked(); };
            _loginWindowManager.CancelAutoLoginButtonClicked += () => { OnCancelAutoLoginButtonClicked(); };
            _loginWindowManager.UserSubmitSmsCode += (userName, loginType, smsCode, dontAskAgainFor) => { OnUserSumbitSmsCode(userName, loginType, smsCode, dontAskAgainFor); };
            _loginWindowManager.ResendSmsCode += (userName) => { OnResendSmsCode(userName); };
            _loginWindowManager.TotpEnrollmentRequest += (userName, dontAskAgainFor) => { OnTotpEnrollmentRequest(userName, dontAskAgainFor); };
            _loginWindowManager.CompleteTotpEnrollment += (userName, totpCode, totpSecret, dontAskAgainFor) => { OnCompleteTotpEnrollment(userName, totpCode, totpSecret, dontAskAgainFor); };
            _loginWindowManager.AuthenticationCancelled += () => { OnAuthenticationCancelled(); };
            _loginWindowManager.ValidateTotp += (userName, loginType, totpCode, dontAskAgainFor) => { OnValidateTotp(userName, loginType, totpCode, dontAskAgainFor); };
            _loginWindowManager.CancelTotpEnrollmentAndLogin += () => { OnCancelTotpEnrollmentAndLogin(); };
            // Prefills the SSO discover window with the last SSO user's email, or an empty string
            // if GetLastSsoUser finds none.
            _loginWindowManager.SsoLoginButtonClicked += () => { _loginWindowManager.ShowSsoDiscoverWindow(GetLastSsoUser()?.SsoEmail ?? string.Empty); };
            _loginWindowManager.SsoDiscoverUrlRequested += (email) => { OnSsoDiscoverUrlRequested(email); };
            _loginWindowManager.SsoAuthorizationCompleted += (url) => { OnSsoAuthorizationCompleted(url); };
            _loginWindowManager.SsoAuthorizationCanceled += () => { OnSsoAuthenticationCancelled(); };
            _loginWindowManager.NoRolePromptSuppressed += (username) => { OnNoRolePromptSuppressed(username); };

            idlePollingTimer.Tick += IdlePollingTimer_Tick;
            idlePollingTimer.StartTimer(IDLE_POLLING_INTERVAL);
        }

        /// <summary>
        /// Skips the check when idle sign-out is off (zero), when no standard or child account is
        /// logged in, or when a known trip has not arrived.
        /// </summary>
        private void IdlePollingTimer_Tick()
        {
            if (_serverSettingsService.IdleSignOutTime == 0)
            {
                //Auto-logout is disabled when IdleSignOutTime == 0
                return;
            }

            if (!IsStandardOrChildAccountLoggedIn)
            {
                //No need to check for idle time if we're not logged in
                return;
            }

            // Never idle-sign-out mid-trip.
            if (OutboundTrip?.IsArrived == false)
            {
                return;
            }

            // IdleTime.TotalSeconds is compared with IdleSignOutTime, so the setting is in
            // seconds: with 300 configured, 301 idle seconds triggers sign-out and 299 does not.
            IdleTimeInfo idleTimeInfo = IdleTimeDetector.GetIdleTimeInfo();
            if (idleTimeInfo.IdleTime.TotalSeconds >= _serverSettingsService.IdleSignOutTime)
            {
                // Logs out with token clearing. Because of the short-circuit, the child is tried
                // only when no standard account was logged out; the parent slot is never touched.
                if (LogOutAccount(ref _standardAccount, true) || LogOutAccount(ref _childAccount, true))
                {
                    ShowLoginWindow();
                }
            }
        }

        /// <summary>
        /// Returns true only when it opened the window. The callback is kept only in that case, and
        /// a later call replaces an earlier unexecuted one.
        /// </summary>
        public bool ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(LoginCallback loginCallback = null)
        {
            if (StandardAccount.IsLoggedIn || ChildAccount.IsLoggedIn)
            {
                return false;
            }
            else
            {
                _loginCallback = loginCallback;
                ShowLoginWindow();
                return true;
            }
        }

        /// <summary>
        /// Picks a startup auto-login from enabled, remember-password users in this order: a sole
        /// parent, a sole standard user, the in-memory last account, then the saved last username.
        /// For example, one parent and one standard user gives the parent; two parents and one
        /// standard user gives the standard user.
        /// </summary>
        public void OnInitializedEnetCommDll()
        {
            var parentUsers = Globals.UserSettings.Users.Where(u => u.IsParent && u.Enabled && u.RememberPassword).ToList();
            var standardUsers = Globals.UserSettings.Users.Where(u => !u.IsParent && u.Enabled && u.RememberPassword).ToList();

            if (parentUsers.Count == 1)
            {
                _logger.Info($"Logging in as {parentUsers[0].Username}, since it's the only enabled parent user");
                OnUserLoggedInLocally(parentUsers[0], isAutoLogin: true);
            }
            else if (standardUsers.Count == 1)
            {
                _logger.Info($"Logging in as {standardUsers[0].Username}, since it's the only enabled non-parent user");
                OnUserLoggedInLocally(standardUsers[0], isAutoLogin: true);
            }
            else if (_lastLoggedInStandardOrParentAccount != Account.Null)
            {
                _logger.Info($"Attempting to log in as {_lastLoggedInStandardOrParentAccount.User.DisplayName}, since it was the last logged in parent or standard account.");
                OnUserLoggedInLocally(_lastLoggedInStandardOrParentAccount.User, isAutoLogin: true);
            }
            else if (Globals.Settings.Midatra.AutomaticallyLogInLastStandardOrParentUser && !string.IsNullOrEmpty(Globals.Settings.Midatra.LastLoggedInStandardOrParentAccountUsername))
            {
                // Searches only the filtered lists, so a saved username belonging to a disabled or
                // non-remembered user ends in the warning branch.
                User lastLoggedInUserInUserSettings = parentUsers.FirstOrDefault(u => u.Username == Globals.Settings.Midatra.LastLoggedInStandardOrParentAccountUsername) ?? standardUsers.FirstOrDefault(u => u.Username == Globals.Settings.Midatra.LastLoggedInStandardOrParentAccountUsername);
                if (lastLoggedInUserInUserSettings != null)
                {
                    _logger.Info($"Attempting to log in as {lastLoggedInUserInUserSettings.Username}, since it was the last logged in parent or standard account (before e-Bridge restart).");
                    OnUserLoggedInLocally(lastLoggedInUserInUserSettings, isAutoLogin: true);
                }
                else
                {
                    _logger.Warn($"Error attempting to log in as {Globals.Settings.Midatra.LastLoggedInStandardOrParentAccountUsername}, since that user is not in user settings.");
                    ShowStartupLoginWindow();
                }
            }
            else
            {
                _logger.Info("Showing Login Window, since no default user to log in could be determined.");
                ShowStartupLoginWindow();
            }
        }

        /// <summary>
        /// Opens the normal login window, then stacks the SSO discover window on top when the last
        /// recorded login mode was SSO.
        /// </summary>
        private void ShowStartupLoginWindow()
        {
            ShowLoginWindow();

            if (Globals.Settings.General.LastLoginMode == LoginMode.Sso)
            {
                _logger.Info("Showing SSO login window, since the last login was an SSO login.");
                _loginWindowManager.ShowSsoDiscoverWindow(GetLastSsoUser()?.SsoEmail ?? string.Empty);
            }
        }

        /// <summary>
        /// Looks up the saved last username first and falls back to the default enabled non-parent
        /// user only when that lookup finds nobody. If the last user exists but is not SSO, the
        /// result is null even when the default user is SSO.
        /// </summary>
        private User GetLastSsoUser()
        {
            var users = Globals.UserSettings.Users;
            User lastSsoUser = null;

            string lastLoggedInUsername = Globals.Settings.Midatra.LastLoggedInStandardOrParentAccountUsername;
            if (!string.IsNullOrEmpty(lastLoggedInUsername))
            {
                lastSsoUser = users.FirstOrDefault(u => u.Username == lastLoggedInUsername);
            }

            if (lastSsoUser == null)
            {
                lastSsoUser = users.FirstOrDefault(u => u.IsDefault && !u.IsParent && u.Enabled);
            }

            if (lastSsoUser == null || !lastSsoUser.IsSso)
            {
                return null;
            }

            return lastSsoUser;
        }

        /// <summary>
        /// Logs out child, then standard, then parent without forcing token clearing. Password
        /// users still lose their tokens in LogOutAccount, while SSO tokens survive for the next
        /// start.
        /// </summary>
        public void OnUninitializedEnetCommDll()
        {
            LogOutAccount(ref _childAccount);
            LogOutAccount(ref _standardAccount);
            LogOutAccount(ref _parentAccount);
            AccountBeingLoggedIn = Account.Null;
        }

        /// <summary>
        /// Returns true when a login or SSO discovery was started and false when busy or when an
        /// SSO user has no email. IsAutoLoginStarted is updated even on a busy rejection.
        /// </summary>
        public bool OnUserLoggedInLocally(User user, bool isAutoLogin = false)
        {
            IsAutoLoginStarted = isAutoLogin;
            if (IsInProcessOfLoggingIn())
            {
                _logger.Warn($"Stop {user.DisplayName} from logging in, because already in the process of logging in {AccountBeingLoggedIn.User.DisplayName}");
                return false;
            }
            // The pending account is set before the SSO branch, so SSO discovery holds the lock
            // until a callback, cancel or OnSsoError replaces or clears it.
            AccountBeingLoggedIn = new Account { User = user };

            // An SSO user without an access token cannot log in directly and must go through
            // browser discovery with its email.
            if (user.IsSso && string.IsNullOrEmpty(user.AccessToken))
            {
                if (!string.IsNullOrEmpty(user.SsoEmail))
                {
                    OnSsoDiscoverUrlRequested(user.SsoEmail);
                    return true;
                }
                else
                {
                    _logger.Warn($"Stop autologin with sso user {user.Username} {user.DisplayName}, because sso email is not configyred");
                    // OnSsoError is async and clears AccountBeingLoggedIn only after its awaited
                    // cookie deletion, so the lock is released slightly after this returns.
                    OnSsoError("Email is not set for organization user login!");
                    return false;
                }
            }

            // The window is marked as logging in before subscribers are told, so the status is
            // visible while they contact the server.
            SetLoginWindowStatus(LoginStatus.LoggingIn, AccountBeingLoggedIn);
            UserLoggedInLocally?.Invoke(user);
            return true;
        }

        /// <summary>
        /// This and the following methods only relay window input to the outward Action of the same
        /// name and always return true.
        /// </summary>
        public bool OnUserSumbitSmsCode(string userName, LoginType loginType, string smsCode, int dontAskAgainFor)
        {
            UserSumbitSmsCode.Invoke(userName, loginType, smsCode, dontAskAgainFor);

            return true;
        }
        public bool OnResendSmsCode(string userName)
        {
            ResendSmsCode.Invoke(userName);

            return true;
        }
        public bool OnTotpEnrollmentRequest(string userName, int dontAskAgainFor)
        {
            TotpEnrollmentRequest.Invoke(userName, dontAskAgainFor);

            return true;
        }
        public bool OnCompleteTotpEnrollment(string userName, string totpCode, string totpSecret, int dontAskAgainFor)
        {
            CompleteTotpEnrollment.Invoke(userName, totpCode, totpSecret, dontAskAgainFor);

            return true;
        }

        public bool OnValidateTotp(string userName, LoginType loginType, string totpCode, int dontAskAgainFor)
        {
            ValidateTotp.Invoke(userName, loginType, totpCode, dontAskAgainFor);

            return true;
        }

        public bool OnCancelTotpEnrollmentAndLogin()
        {
            CancelTotpEnrollmentAndLogin.Invoke();

            return true;
        }

        /// <summary>
        /// Uses a null-conditional call, so without a subscriber the request is silently dropped
        /// and the pending account stays set.
        /// </summary>
        public void OnSsoDiscoverUrlRequested(string email)
        {
            SsoDiscoverUrlRequested?.Invoke(email);
        }

        /// <summary>
        /// async void, so all failures are caught here and reported through OnSsoError. Resetting
        /// _ssoCallbackProcessing first lets a webview close before the next callback count as a
        /// cancel again.
        /// </summary>
        public async void OnSsoDiscoverResponse(string redirectUrl)
        {
            try
            {
                _ssoCallbackProcessing = false;
                // Gives a pending logout up to 5000 (in the window manager's unit) to finish
                // before the webview opens.
                await _loginWindowManager.WaitForLogoutCompletionAsync(5000);
                if (LoggedInStandardOrParentAccount.IsLoggedIn && LoggedInStandardOrParentAccount.User.IsSso)
                {
                    // Cookies are wiped only when an SSO account is currently logged in, so its
                    // browser session is not reused for the new sign-in.
                    await _loginWindowManager.SsoWebViewWindowDeleteCookiesAsync();
                }
                _loginWindowManager.ShowSsoWebViewWindow(redirectUrl);
            }
            catch (Exception ex)
            {
                _logger.Error("Sso: error opening login webview. Exception type: " + ex.GetType().FullName);
                OnSsoError("Error logging in.", null);
            }
        }

        /// Pure picker for the SSO failure display message, kept static and unit-friendly. Prefer the
        ///server-supplied description (error_description, or the legacy message key), then the bare error code
        ///(error) if it's a refined lowercase snake_case code (e.g. email_not_found, account_not_found), then a
        ///generic message.
        private static string BuildSsoErrorDisplayMessage(string error, string errorDescription, string legacyMessage)
        {
            // Whitespace-only values count as absent. For example, error "email_not_found" with no
            // description or message gives "SSO sign-in couldn't be completed
            // (email_not_found)...", while error "Bad-Code" gives the generic text.
            if (!string.IsNullOrWhiteSpace(errorDescription))
            {
                return errorDescription;
            }

            if (!string.IsNullOrWhiteSpace(legacyMessage))
            {
                return legacyMessage;
            }

            if (!string.IsNullOrWhiteSpace(error) && ModernSsoErrorCodeShape.IsMatch(error))
            {
                return $"SSO sign-in couldn't be completed ({error}). Please try again or contact your administrator.";
            }

            return "SSO sign-in couldn't be completed. Please try again or contact your administrator.";
        }

        /// <summary>
        /// async void. Cookies are deleted before the error is shown, and the pending account is
        /// cleared on both the normal and the failure path.
        /// </summary>
        public async void OnSsoError(string error, string errorCode = null)
        {
            try
            {
                await _loginWindowManager.SsoWebViewWindowDeleteCookiesAsync();
                _loginWindowManager.ShowSsoError(error, AccountBeingLoggedIn);
                // Only the exact ordinal code account_not_found demotes the pending user to a
                // non-SSO user, so a later attempt with it skips SSO discovery.
                if (string.Equals(errorCode, "account_not_found", StringComparison.Ordinal) && AccountBeingLoggedIn.User != User.Null)
                {
                    AccountBeingLoggedIn.User.IsSso = false;
                    AccountBeingLoggedIn.User.SsoEmail = null;
                }
                AccountBeingLoggedIn = Account.Null;
            }
            catch (Exception ex)
            {
                _logger.Error("Sso: error in OnSsoError. Exception type: " + ex.GetType().FullName);
                AccountBeingLoggedIn = Account.Null;
            }
        }

        /// <summary>
        /// Marks the callback as being handled before anything else, so a webview close raised
        /// during processing does not cancel the login.
        /// </summary>
        public void OnSsoAuthorizationCompleted(string callbackUrl)
        {
            _ssoCallbackProcessing = true;

            try
            {
                // A malformed URL throws here and ends in the generic error through the catch
                // block.
                Uri uri = new Uri(callbackUrl);
                System.Collections.Specialized.NameValueCollection queryParams = System.Web.HttpUtility.ParseQueryString(uri.Query);

                string username = queryParams["username"];
                string email = queryParams["email"];
                string token = queryParams["token"];
                string refreshToken = queryParams["refreshToken"];
                string logoutUrl = queryParams["logoutUrl"];
                string error = queryParams["error"];
                string errorDescription = queryParams["error_description"];
                //Legacy key, kept as a fallback for an older or different integration's callback.
                string message = queryParams["message"];
                // A missing or non-numeric logintype leaves loginType at 0.
                int.TryParse(queryParams["logintype"], out int loginType);

                // An error parameter takes precedence, even if a token is also present.
                if (!string.IsNullOrEmpty(error))
                {
                    _logger.Error($"Sso callback: Received error Code: {error} Description: {errorDescription}");
                    string displayMessage = BuildSsoErrorDisplayMessage(error, errorDescription, message);
                    OnSsoError(displayMessage, error);
                    return;
                }
                // Only the very first saved user is created with RememberPassword on; once any
                // user exists, SSO users default to not remembered.
                bool rememberPassword = Globals.UserSettings.Users.Count == 0;
                if (!string.IsNullOrEmpty(token))
                {
                    // The username doubles as display name; for a new saved user,
                    // UpdateUserSettings later replaces it with the device alias.
                    var user = new User
                    {
                        DisplayName = username,
                        Username = username,
                        AccessToken = token,
                        RefreshToken = refreshToken,
                        Enabled = true,
                        IsSso = true,
                        RememberPassword = rememberPassword,
                        LoginType = loginType,
                        SsoEmail = email,
                        SsoLogoutUrl = logoutUrl
                    };
                    // Replaces the pending account without the busy check that
                    // OnUserLoggedInLocally makes.
                    AccountBeingLoggedIn = new Account { User = user };
                    SetLoginWindowStatus(LoginStatus.LoggingIn, AccountBeingLoggedIn);
                    UserLoggedInLocally?.Invoke(user);
                }
                else
                {
                    _logger.Error("Sso callback: Token not found in callback url.");
                    OnSsoError("Error logging in.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Sso callback: Error handling callback URL. Exception type: " + ex.GetType().FullName);
                OnSsoError("Error logging in.");
            }
        }

        /// <summary>
        /// Ignored while a callback is being processed, because the webview closes itself after
        /// delivering the callback URL.
        /// </summary>
        public void OnSsoAuthenticationCancelled()
        {
            if (!_ssoCallbackProcessing)
            {
                OnAuthenticationCancelled();
            }
        }

        /// <summary>
        /// The status is sent with the pending account before it is cleared, so the window knows
        /// which login was cancelled.
        /// </summary>
        public bool OnAuthenticationCancelled()
        {
            SetLoginWindowStatus(LoginStatus.AuthenticationWasCancelled, AccountBeingLoggedIn);
            AccountBeingLoggedIn = Account.Null;

            return true;
        }

        /// <summary>
        /// Reports the failure, logs out every slot, and returns to the login window. For retryable
        /// connection errors during an auto-login or an existing session, it schedules the same
        /// user to log in again.
        /// </summary>
        public void OnErrorConnectingToJalnoDex(JalnoDexErrors error)
        {
            if (error == JalnoDexErrors.InvalidCredentials)
            {
                // Wrong credentials drop the remembered last account, so startup auto-login will
                // not retry them.
                ClearLastLoggedInAccount(AccountBeingLoggedIn, true);
            }

            bool childWasLoggedIn = false;

            //If no user is in the process of logging in or logged in, just return since there's no need to do anything.
            if (AccountBeingLoggedIn == Account.Null && LoggedInStandardOrParentAccount == Account.Null)
            {
                return;
            }

            //If an account is logged in, we want the logged in account to log back in after the error to allow retrying 
            //(if it's an error indicating we may need to retry).
            if (LoggedInStandardOrParentAccount != Account.Null)
            {
                // childWasLoggedIn becomes true whenever any standard or parent account is logged
                // in, and later allows a retry even when the login was not an auto-login.
                childWasLoggedIn = true;
            }

            //Set status to error logging in to the last logged in Account if there is one, otherwise set status of current user. 
            //Either one of them or both could be error logged in.
            Account account = AccountBeingLoggedIn != Account.Null ? AccountBeingLoggedIn : LoggedInStandardOrParentAccount;

            // Captured before the logouts below reset _childAccount to Account.Null.
            Account loggedInChild = LoggedInChildAccount;

            // Credential-type errors show ErrorLoggingIn; every other error shows a connection
            // error. UnExpectedError shows ErrorLoggingIn yet is also retried below.
            switch (error)
            {
                case JalnoDexErrors.InvalidCredentials:
                case JalnoDexErrors.InvalidPassword:
                case JalnoDexErrors.InvalidUsername:
                case JalnoDexErrors.UserLockedOut:
                case JalnoDexErrors.InvalidLogin:
                case JalnoDexErrors.UnExpectedError:
                    SetLoginWindowStatus(LoginStatus.ErrorLoggingIn, account);
                    break;
                default:
                    SetLoginWindowStatus(LoginStatus.ErrorConnectingToJalnoDex, account);
                    break;
            }

            User userToRetryLoggingIn = account.User;
            // The failed account is still recorded as the last one, so restart auto-login targets
            // it unless the error was invalid credentials.
            StoreLastLoggedInAccount(account);
            // Only a refresh-token error for an SSO user counts as revoked; it skips the retry and
            // clears the browser session instead.
            bool refreshTokenRevoked = error == JalnoDexErrors.RefreshTokenError && account.User.IsSso;
            LogOutAccount(ref _childAccount);
            LogOutAccount(ref _standardAccount);
            LogOutAccount(ref _parentAccount);

            AccountBeingLoggedIn = Account.Null;

            if (refreshTokenRevoked)
            {
                //Clear the SSO session before showing the login window so the next sign-in starts fresh.
                ClearSsoSessionThenShowLoginWindow();
                return;
            }

            ShowLoginWindow();

            // Example: CannotReachServer during auto-login, not cancelled, gives a retry after
            // Task.Delay(5000), that is five seconds. The retry runs on the UI dispatcher with
            // isAutoLogin true, so each further failure schedules another until cancel or success.
            if (error == JalnoDexErrors.CommunicationError || error == JalnoDexErrors.ErrorInitializingSdk || error == JalnoDexErrors.CannotReachServer || error == JalnoDexErrors.UnExpectedError)
            {
                if (IsAutoLoginStarted || childWasLoggedIn)
                {
                    if (!IsAutoLoginCanceled)
                    {
                        if (childWasLoggedIn)
                        {
                            // Remembered so OnReceivedLoggedInDevice can put this child back once
                            // the parent logs in again.
                            ChildAccountAutoLoginIn = loggedInChild;
                        }
                        _loginWindowManager.OnAutoLoginStarted(account);

                        Task.Delay(5000).ContinueWith((task) => Application.Current.Dispatcher.Invoke(() => OnUserLoggedInLocally(userToRetryLoggingIn, true)));
                    }
                }
            }
        }

        /// <summary>
        /// When the refresh token has been revoked, clear the SSO session and cookies
        /// via the WebView2 clear-session page before showing the login window. This gives the
        /// next sign-in a clean start so the user can pick a different SSO user (or retry).
        /// </summary>
        private async void ClearSsoSessionThenShowLoginWindow()
        {
            // A failed cookie deletion is only logged; the login window is shown either way, after
            // the await, so the caller returns first.
            try
            {
                await _loginWindowManager.SsoWebViewWindowDeleteCookiesAsync();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Sso: error clearing the WebView2 session after the refresh token was revoked");
            }

            ShowLoginWindow();
        }

        /// <summary>
        /// An empty message selects InvalidLoginCredentialsResponse; any text selects
        /// ServerErrorMessageResponse and is passed on. With cleanUpUserInfo false, accounts and
        /// the pending login are kept, so the busy lock remains.
        /// </summary>
        public void OnErrorLoggingUserIntoServer(string errorMessage = null, bool cleanUpUserInfo = true)
        {
            if (IsStandardOrChildAccountLoggedIn && cleanUpUserInfo)
            {
                // The standard account loses its tokens; the child is logged out with the default.
                LogOutAccount(ref _standardAccount, true);
                LogOutAccount(ref _childAccount);
            }
            SetLoginWindowStatus(string.IsNullOrEmpty(errorMessage) ? LoginStatus.InvalidLoginCredentialsResponse : LoginStatus.ServerErrorMessageResponse, AccountBeingLoggedIn, errorMessage);

            if (cleanUpUserInfo)
            {
                AccountBeingLoggedIn = Account.Null;
            }

            ShowLoginWindow();
        }

        /// <summary>
        /// Refused (false) while a login is in flight; otherwise true if the child or standard
        /// account was logged out. The parent slot is left alone.
        /// </summary>
        public bool OnLogOutUserButtonClicked(bool clearLastLoggedInUser = true, bool clearToken = true)
        {
            bool result = false;
            if (IsInProcessOfLoggingIn())
            {
                return false;
            }

            // Passing false for clearLastLoggedInUser keeps _lastLoggedInUser so
            // LogInProgramatically can restore it.
            ClearLastLoggedInAccount(_standardAccount, clearLastLoggedInUser);
            result |= LogOutAccount(ref _childAccount, clearToken);
            result |= LogOutAccount(ref _standardAccount, clearToken);

            return result;
        }

        public bool OnLogOutParentButtonClicked(bool clearToken = true)
        {
            bool result = false;
            if (IsInProcessOfLoggingIn())
            {
                return false;
            }

            // Never clears _lastLoggedInUser, but the saved last username is cleared as for a
            // standard logout.
            ClearLastLoggedInAccount(_parentAccount, false);
            result |= LogOutAccount(ref _childAccount, clearToken); //Since we log in with the parent, first log out standard or child, so that they can both be logged in at the same time after the parent has logged in.
            result |= LogOutAccount(ref _parentAccount, clearToken);

            return result;
        }

        public void OnCancelAutoLoginButtonClicked()
        {
            IsAutoLoginCanceled = true;
            ChildAccountAutoLoginIn = Account.Null;
        }

        private bool IsInProcessOfLoggingIn()
        {
            return AccountBeingLoggedIn != Account.Null;
        }

        /// <summary>
        /// Settings attach to the pending account, so they must arrive before
        /// OnReceivedLoggedInDevice moves it into a slot.
        /// </summary>
        public void OnReceivedLiveStreamingSettings(Messenger.Devices.LiveStreamingSettings settings)
        {
            AccountBeingLoggedIn.LiveStreamingSettings = settings;
        }

        public void OnErrorReceivingLoggedInDevice()
        {
            SetLoginWindowStatus(LoginStatus.ErrorLoggingIn, AccountBeingLoggedIn);
            AccountBeingLoggedIn = Account.Null;
        }

        /// <summary>
        /// Clears the busy lock first, so it is released even when the checks below reject the
        /// login.
        /// </summary>
        public bool OnReceivedLoggedInDevice(Device device)
        {
            Account accountBeingLoggedIn = AccountBeingLoggedIn;
            AccountBeingLoggedIn = Account.Null;

            accountBeingLoggedIn.Device = device;

            // On rejection the auto-login flags and child restore value are left as they were.
            if (HandleAlreadyLoggedInAccounts(accountBeingLoggedIn) == false)
            {
                return false; //Something went wrong
            }

            Account loggedInAccount = AssignAccountBasedOnLoginType(accountBeingLoggedIn);

            if (device.LoginType != LoginType.Child)
            {
                // Child logins do not change the remembered login mode.
                Globals.Settings.General.LastLoginMode = loggedInAccount.User.IsSso ? LoginMode.Sso : LoginMode.GD;
            }

            StoreLastLoggedInAccount(loggedInAccount);

            UpdateUserSettings(loggedInAccount);

            AccountLoggedIn?.Invoke(loggedInAccount);

            SetLoginWindowStatus(LoginStatus.LoggedIn, loggedInAccount);

            ExecuteLoginCallback();

            // Standard and child logins close the window. A parent login keeps it open so a child
            // can be chosen, unless the remembered child is in the parent's children.
            if (device.LoginType != LoginType.Parent)
            {
                CloseLoginWindow();
            }
            else
            {
                if (device.LoginType == LoginType.Parent && ChildAccountAutoLoginIn != Account.Null)
                {
                    if (!string.IsNullOrEmpty(ChildAccountAutoLoginIn.User?.Username) && device.Children.FirstOrDefault(c => c.Username == ChildAccountAutoLoginIn.User.Username) != null)
                    {
                        // Reuses the previous child Account object, including its earlier Device,
                        // instead of a fresh server login for the child.
                        loggedInAccount = AssignAccountBasedOnLoginType(ChildAccountAutoLoginIn);
                        AccountLoggedIn?.Invoke(loggedInAccount);
                        SetLoginWindowStatus(LoginStatus.LoggedIn, loggedInAccount);
                        CloseLoginWindow();
                    }
                    else
                    {
                        _loginWindowManager.CloseMfaWindows();
                        _loginWindowManager.ShowWindow();
                    }
                }
                else if (device.LoginType == LoginType.Parent)
                {
                    _loginWindowManager.CloseMfaWindows();
                    _loginWindowManager.ShowWindow();
                }
            }

            ChildAccountAutoLoginIn = Account.Null;
            IsAutoLoginCanceled = false;
            IsAutoLoginStarted = false;

            // Runs after the window handling and flag reset, using the username of the account
            // that just logged in.
            HandleNoRolePrompt(device, accountBeingLoggedIn.User?.Username);

            return true;
        }

        /// <summary>
        /// Child logins never prompt. A prompt is also skipped until the device reports its roles
        /// loaded, or when the username is blank.
        /// </summary>
        private void HandleNoRolePrompt(Device device, string username)
        {
            // Standard and parent logins both, check every login
            if (device.LoginType != LoginType.Standard && device.LoginType != LoginType.Parent)
            {
                return;
            }

            // Wait until the device's roles have finished loading before deciding, otherwise we'd prompt and then suppress a flag that was still in flight
            if (!device.CaseRolesLoaded || string.IsNullOrWhiteSpace(username))
            {
                return;
            }

            //Find out if the username already exists in user settings
            User user = Globals.UserSettings?.Users.FirstOrDefault(u => u.Username == username);

            // Any role clears an earlier "don't ask again" and saves it. For example, a suppressed
            // user who gains a role, then later loses all roles, is prompted again.
            if (device.CaseRoles.Count > 0)
            {
                //Has roles - always show the device. Roles are granular and can change server side at any time, so re-check and re-show on every login.
                if (user?.NoRolePromptSuppressed == true)
                {
                    user.NoRolePromptSuppressed = false;
                    Globals.UserSettings.Save();
                }
                return;
            }

            //No roles at all - prompt unless the user has ticked "don't ask me again" for this username
            if (user?.NoRolePromptSuppressed == true)
            {
                return;
            }

            _logger.Info($"Showing no-role prompt for {username}");
            _loginWindowManager.ShowNoRolePrompt(username);
        }

        /// <summary>
        /// Only users already saved in user settings can suppress the prompt, and the choice is
        /// saved immediately.
        /// </summary>
        private void OnNoRolePromptSuppressed(string username)
        {
            User user = Globals.UserSettings?.Users.FirstOrDefault(u => u.Username == username);
            if (user == null)
            {
                _logger.Warn($"Cannot suppress no-role prompt for {username}, because the user is not saved");
                return;
            }
            user.NoRolePromptSuppressed = true;
            Globals.UserSettings.Save();
        }

        /// <summary>
        /// Both methods only forward server MFA data to the window manager for display.
        /// </summary>
        public void ProcessTotpEnrollmentResponse(string userName, int doNotAskDurationInSeconds, VelnoTor.Authentication.InitiateTotpEnrollmentResponse enrollmentResponse)
        {
            _loginWindowManager.ShowMfaToTpEnrollmentWindow(userName, doNotAskDurationInSeconds, enrollmentResponse);
        }

        public void AuthWithMfa(MFALoginUser mfaLoginUser)
        {
            _loginWindowManager.ShowMfaWindow(mfaLoginUser);
        }

        /// <summary>
        /// Saves the signed-in user in user settings and makes it the default of its group. Child
        /// logins are never kept: they return early, and an existing entry with the same username
        /// is removed.
        /// </summary>
        private void UpdateUserSettings(Account account)
        {
            if (string.IsNullOrEmpty(account.User.Username))
            {
                _logger.Error($"Cannot update user settings for {account.User.DisplayName}, because the username is null or empty");
                return;
            }

            var signedInUser = account.User;

            User savedUser = Globals.UserSettings?.Users.FirstOrDefault(u => u.Username == signedInUser.Username);

            bool posibleChanged = false;

            if (savedUser == null)
            {
                // No OnAccountLoggedIn notification is sent on either child path.
                if (account.Device.LoginType == LoginType.Child)
                {
                    // Devices authenticating as a child will only cache the last user username so we need to
                    // avoid saving that user to the UserSettings if we cannot find the original 'parent' user.
                    return;
                }
                else
                {
                    // New standard or parent users are saved under the device alias and flagged as
                    // parent according to the login type.
                    signedInUser.DisplayName = account.Device.Alias;
                    signedInUser.IsParent = account.Device.LoginType == LoginType.Parent;

                    _logger.Info($"Addng signed in user: {signedInUser.DisplayName} ({signedInUser.Username})");
                    Globals.UserSettings?.Users.Add(signedInUser);
                    savedUser = signedInUser;
                    posibleChanged = true;
                }
            }
            else
            {
                if (account.Device.LoginType == LoginType.Child)
                {
                    // Devices authenticating as child will only cache the last user username so we need to
                    // avoid saving that user to the UserSettings
                    Globals.UserSettings?.Users.Remove(savedUser);
                    Globals.UserSettings?.Save();

                    return;
                }
                else
                {
                    // A disabled entry is revived and overwritten with the alias, password and SSO
                    // fields of this login.
                    if (!savedUser.Enabled)
                    {
                        savedUser.Enabled = true;
                        savedUser.IsParent = account.Device.LoginType == LoginType.Parent;
                        savedUser.DisplayName = account.Device.Alias;
                        savedUser.Password = account.User.Password;
                        savedUser.IsSso = account.User.IsSso;
                        savedUser.SsoEmail = account.User.SsoEmail;
                        posibleChanged = true;
                    }

                    //User changed login method so user settings might need to be updated
                    if (savedUser.IsSso != account.User.IsSso)
                    {
                        savedUser.IsSso = account.User.IsSso;
                        // Switching to SSO copies the new email; switching back to password login
                        // leaves the old SsoEmail in place.
                        if (account.User.IsSso)
                        {
                            savedUser.SsoEmail = account.User.SsoEmail;
                        }
                        posibleChanged = true;
                    }
                }
            }

            if (!savedUser.IsDefault)
            {
                // The query is deferred and runs during the loop. savedUser is not yet default, so
                // it is never in the set, leaving one default per parent or non-parent group.
                var usersWhereDefaultCanBeChanged = Globals.UserSettings?.Users.Where(u => u.IsDefault && u.IsParent == savedUser.IsParent);
                if (usersWhereDefaultCanBeChanged != null)
                {
                    foreach (var user in usersWhereDefaultCanBeChanged)
                    {
                        user.IsDefault = false;
                    }
                }

                savedUser.IsDefault = true;
                posibleChanged = true;
            }

            // Settings are written only when a field changed.
            if (posibleChanged)
            {
                Globals.UserSettings?.Save();
            }

            _loginWindowManager.OnAccountLoggedIn();
        }

        /// <summary>
        /// A child login first drops the current child, then requires a logged-in parent whose
        /// children include the username, ignoring case and surrounding spaces (" Bob " matches
        /// "bob"). A standard or parent login logs out all three slots, so the two never coexist.
        /// </summary>
        private bool HandleAlreadyLoggedInAccounts(Account accountBeingLoggedIn)
        {
            if (accountBeingLoggedIn.Device.LoginType == LoginType.Child)
            {
                LogOutAccount(ref _childAccount);

                if (!ParentAccount.IsLoggedIn)
                {
                    SetLoginWindowStatus(LoginStatus.ErrorLoggingInDueToNoParent, accountBeingLoggedIn);
                    return false;
                }

                //Verify that this child belongs to the parent
                if (ParentAccount.Device.Children.All(c => string.Compare(c.Username?.Trim(), accountBeingLoggedIn.User.Username?.Trim(), StringComparison.InvariantCultureIgnoreCase) != 0))
                {
                    SetLoginWindowStatus(LoginStatus.ErrorLoggingInDueToChildNotBelongingToParent, accountBeingLoggedIn);
                    return false;
                }
            }
            else //standard or parent
            {
                LogOutAccount(ref _childAccount);
                LogOutAccount(ref _standardAccount);
                LogOutAccount(ref _parentAccount);
            }

            return true;
        }

        /// <summary>
        /// Returns false and does nothing for an account that is not logged in. Otherwise it drops
        /// the pending callback, optionally clears tokens, notifies, and resets the caller's field
        /// through ref.
        /// </summary>
        private bool LogOutAccount(ref Account account, bool clearToken = false)
        {
            if (!account.IsLoggedIn)
            {
                return false;
            }
            _loginCallback = null;

            // If account is not SSO based and thus uses username and password,
            //remove AccessToken and RefreshToken (if there are any) since they are no
            //longer valid at this point and need to be cleared so that new AccessToken
            //and RefreshToken can be retrieved on next login from server. Also, when
            //account is SSO based and uses SsoLogin window login and the Logout button
            //on SsoWebView window is pressed (clearToken == true), remove AccessToken
            //and RefreshToken
            if ((!account.User.IsSso) || (account.User.IsSso && clearToken))
            {
                // Also mark the user as explicitly token-cleared so ReAdd preserves the
                //fresh tokens TransferClient is about to persist on its next login.
                account.User.ClearTokenOnLogout = true;
                account.User.AccessToken = string.Empty;
                account.User.RefreshToken = string.Empty;
                if (account.User.IsSso && !string.IsNullOrEmpty(account.User.SsoLogoutUrl))
                {
                    // An SSO logout with clearToken also signs out the browser session through the
                    // user's logout URL, if one was given.
                    _loginWindowManager.LogoutSsoWebViewWindow(account.User.SsoLogoutUrl);
                }
            }

            // The event and the NotLoggedIn status go out before the field is reset, so handlers
            // still see the account.
            AccountLoggedOut?.Invoke(account);

            SetLoginWindowStatus(LoginStatus.NotLoggedIn, account);

            account = Account.Null;
            return true;
        }

        private Account AssignAccountBasedOnLoginType(Account accountBeingLoggedIn)
        {
            // Stores the account in the slot matching its device login type; any unrecognized type
            // goes to the standard slot.
            switch (accountBeingLoggedIn.Device.LoginType)
            {
                case LoginType.Parent:
                    {
                        return _parentAccount = accountBeingLoggedIn;
                    }
                case LoginType.Child:
                    {
                        return _childAccount = accountBeingLoggedIn;
                    }
                case LoginType.Standard:
                default:
                    {
                        return _standardAccount = accountBeingLoggedIn;
                    }
            }
        }

        private void StoreLastLoggedInAccount(Account loggedInAccount)
        {
            // Child logins are never remembered. The username is saved to settings so auto-login
            // can use it after a restart.
            if (loggedInAccount.Device.LoginType != LoginType.Child)
            {
                _lastLoggedInStandardOrParentAccount = loggedInAccount;
                Globals.Settings.Midatra.LastLoggedInStandardOrParentAccountUsername = loggedInAccount.User?.Username;
                Globals.Settings.Save();
            }
        }

        private void ClearLastLoggedInAccount(Account accountBeingLoggedOut, bool clearLastLoggedInUser = false)
        {
            // Child accounts are skipped. Otherwise the saved username is cleared every time, and
            // _lastLoggedInUser only when asked.
            if (accountBeingLoggedOut.Device.LoginType != LoginType.Child)
            {
                _lastLoggedInStandardOrParentAccount = Account.Null;
                if (clearLastLoggedInUser)
                {
                    _lastLoggedInUser = User.Null;
                }
                Globals.Settings.Midatra.LastLoggedInStandardOrParentAccountUsername = null;
                Globals.Settings.Save();
            }
        }

        public void ShowLoginWindow()
        {
            // Pushes LoggedIn for each slot not equal to Account.Null, so an already open window
            // shows current state.
            _loginWindowManager.ShowWindow();

            //This will ensure the login window is in the correct state, if it's already open
            if (ParentAccount != Account.Null)
            {
                _loginWindowManager.SetWindowStatus(LoginStatus.LoggedIn, ParentAccount);
            }
            if (StandardAccount != Account.Null)
            {
                _loginWindowManager.SetWindowStatus(LoginStatus.LoggedIn, StandardAccount);
            }
            if (ChildAccount != Account.Null)
            {
                _loginWindowManager.SetWindowStatus(LoginStatus.LoggedIn, ChildAccount);
            }
        }

        public void CloseLoginWindow()
        {
            // Drops any pending callback, so closing the window without a device login never runs
            // it.
            _loginCallback = null;

            _loginWindowManager.CloseWindow();
        }

        public void SetLoginWindowStatus(LoginStatus loginStatus, Account account, string errorMessage = null)
        {
            _loginWindowManager.SetWindowStatus(loginStatus, account, errorMessage);
        }

        private void ExecuteLoginCallback()
        {
            // Cleared after running, so each callback fires at most once.
            _loginCallback?.Execute();
            _loginCallback = null;
        }

        /// <summary>
        /// The window opens even when there is no user to log in. _lastLoggedInUser is only filled
        /// by LogOutProgramatically, so the two are meant to be called as a pair.
        /// </summary>
        public void LogInProgramatically()
        {
            _logger.Info($"Logging in {_lastLoggedInUser.DisplayName} programatically.");

            ShowLoginWindow();

            if (_lastLoggedInUser == User.Null)
            {
                _logger.Error("Can't log in last user programatically, because last logged in user is null");
                return;
            }

            OnUserLoggedInLocally(_lastLoggedInUser, true);
        }

        /// <summary>
        /// Records whom to restore before logging out: the logged-in standard or parent user, else
        /// the pending user. When auto-login of the last user is off, it records User.Null instead.
        /// </summary>
        public void LogOutProgramatically(bool clearToken = true)
        {
            _logger.Info($"Logging out {_lastLoggedInUser.DisplayName} programatically.");
            if (Globals.Settings.Midatra.AutomaticallyLogInLastStandardOrParentUser == false)
            {
                _lastLoggedInUser = User.Null;
            }
            else if (LoggedInStandardOrParentAccount.User != User.Null)
            {
                _logger.Info($"Setting last logged in user to logged in user {LoggedInStandardOrParentAccount.User.DisplayName}");
                _lastLoggedInUser = LoggedInStandardOrParentAccount.User;
            }
            else if (AccountBeingLoggedIn.User != User.Null)
            {
                _logger.Info($"Setting last logged in user to user being logged in {AccountBeingLoggedIn.User.DisplayName}");
                _lastLoggedInUser = AccountBeingLoggedIn.User;
            }

            // A parent logout leaves any standard account logged in. Otherwise the user logout
            // keeps _lastLoggedInUser by passing false; User.Null also takes this path.
            if (_lastLoggedInUser.IsParent)
            {
                OnLogOutParentButtonClicked(clearToken);
                return;
            }
            else
            {
                OnLogOutUserButtonClicked(false, clearToken);
                return;
            }
        }
    }
}
