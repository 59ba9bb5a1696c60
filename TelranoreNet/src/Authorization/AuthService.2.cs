/*
 * Coordinates login and logout for three account slots (standard, parent and child) in a desktop
 * client. Login window events arrive through the constructor's subscriptions, and server and
 * device results come back through the public On... methods. A login attempt starts in
 * OnUserLoggedInLocally or the SSO callback, which fills AccountBeingLoggedIn so that a second
 * attempt is refused. It ends either in OnReceivedLoggedInDevice, which moves the account into a
 * slot chosen by the device login type, or in one of the error handlers, which reset
 * AccountBeingLoggedIn to Account.Null. Results are saved to Globals.UserSettings and
 * Globals.Settings so a later start can auto-login a remembered user, and a polling timer logs
 * accounts out after the configured idle time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using VelnoTor.Authentication;
using Telranor.eNet.Authorization.MFA;
using Telranor.eNet.Common;
using Telranor.eNet.Messenger;
using Telranor.eNet.Messenger.Devices;
using Telranor.eNet.Tracking;
using NLog;
using Application = System.Windows.Application;

namespace Telranor.eNet.Authorization
{
    /// <summary>
    /// Holds the slot fields and the in-flight login; the login window manager only receives status
    /// updates and never owns account state.
    /// </summary>
    public class AuthService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly ILoginWindowManager _loginWindowManager;
        /// <summary>
        /// Must be set through SetServerSettingsService before the first idle tick, because
        /// IdlePollingTimer_Tick reads IdleSignOutTime from it without a null check.
        /// </summary>
        private ServerSettingsService _serverSettingsService;
        /// <summary>
        /// Stored by ShowLoginWindowIfStandardOrChildAccountNotLoggedIn and run once by
        /// ExecuteLoginCallback after a successful device login. It is dropped by CloseLoginWindow
        /// or whenever LogOutAccount actually logs an account out.
        /// </summary>
        private LoginCallback _loginCallback;
        /// <summary>
        /// Set on every OnUserLoggedInLocally call. Together with IsAutoLoginCanceled it decides
        /// whether OnErrorConnectingToJalnoDex schedules a retry. Both flags are reset only after a
        /// successful OnReceivedLoggedInDevice.
        /// </summary>
        private bool IsAutoLoginStarted;
        private bool IsAutoLoginCanceled;
        /// <summary>
        /// Outbound hooks the owning code subscribes to; the matching On... methods forward the
        /// login window's SMS, TOTP and SSO discover requests through them.
        /// </summary>
        public Action<string, LoginType, string, int> UserSumbitSmsCode;
        public Action<string> ResendSmsCode;
        public Action<string, int> TotpEnrollmentRequest;
        public Action<string, string, string, int> CompleteTotpEnrollment;
        public Action<string, LoginType, string, int> ValidateTotp;
        public Action CancelTotpEnrollmentAndLogin;
        public Action<string> SsoDiscoverUrlRequested;

        public void SetServerSettingsService(ServerSettingsService serverSettingsService)
        {
            _serverSettingsService = serverSettingsService;
        }

        private const int IDLE_POLLING_INTERVAL = 5; // in seconds
        /// <summary>
        /// Raised before the account slots change, so subscribers can start the server side of a
        /// login or logout.
        /// </summary>
        public Action<User> UserLoggedInLocally;
        public Action<Account> AccountLoggedOut;
        public Action<Account> AccountLoggedIn;

        /// <summary>
        /// Empty slots hold the Account.Null sentinel rather than null, so the code compares
        /// against Account.Null and reads properties without null checks.
        /// </summary>
        private Account _standardAccount = Account.Null;
        private Account _parentAccount = Account.Null;
        private Account _childAccount = Account.Null;
        /// <summary>
        /// In-memory mirror of the persisted LastLoggedInStandardOrParentAccountUsername;
        /// OnInitializedEnetCommDll uses it as its third auto-login choice.
        /// </summary>
        private Account _lastLoggedInStandardOrParentAccount = Account.Null;
        /// <summary>
        /// Written only by LogOutProgramatically and ClearLastLoggedInAccount; LogInProgramatically
        /// replays whatever user it holds.
        /// </summary>
        private User _lastLoggedInUser = User.Null;

        // Track post-SSO auth so a user-initiated cancel or close of the login
        // window cannot archive stored SSO credentials. Provider auth state may
        // have already changed by the time the window closes.
        private bool _ssoCallbackProcessing;

        public Account StandardAccount
        {
            get => _standardAccount;
            set => _standardAccount = value;
        }

        public Account ParentAccount
        {
            get => _parentAccount;
            set => _parentAccount = value;
        }

        public Account ChildAccount
        {
            get => _childAccount;
            set => _childAccount = value;
        }

        /// <summary>
        /// When both are logged in, the standard account wins over the parent account.
        /// </summary>
        public Account LoggedInStandardOrParentAccount
        {
            get
            {
                if (StandardAccount.IsLoggedIn)
                {
                    return StandardAccount;
                }

                if (ParentAccount.IsLoggedIn)
                {
                    return ParentAccount;
                }

                return Account.Null;
            }
        }

        public Account LoggedInChildAccount
        {
            get
            {
                // A child account can only be logged in with a parent account that is logged in as well
                if (ParentAccount.IsLoggedIn && ChildAccount.IsLoggedIn)
                {
                    return ChildAccount;
                }

                return Account.Null;
            }
        }

        /// <summary>
        /// Drives idle sign-out and ShowLoginWindowIfStandardOrChildAccountNotLoggedIn; a parent
        /// alone does not count here.
        /// </summary>
        public bool IsStandardOrChildAccountLoggedIn => _standardAccount.IsLoggedIn || _childAccount.IsLoggedIn;
        public bool IsStandardOrParentAccountLoggedIn => _standardAccount.IsLoggedIn || _parentAccount.IsLoggedIn;

        /// <summary>
        /// While a trip is set and not yet arrived, idle sign-out is skipped; a null trip does not
        /// block sign-out.
        /// </summary>
        public Trip OutboundTrip { get; set; }

        /// <summary>
        /// Anything other than Account.Null marks a login in flight; OnUserLoggedInLocally and both
        /// logout buttons refuse to act while it is set.
        /// </summary>
        public Account AccountBeingLoggedIn { get; set; } = Account.Null;

        /// <summary>
        /// Child that should be logged in again automatically once its parent's device arrives;
        /// filled only by the retry path of OnErrorConnectingToJalnoDex.
        /// </summary>
        public Account ChildAccountAutoLoginIn { get; set; } = Account.Null;

        private VelnoTor.Authentication.MfaType _mfaType { get; set; }

        /// <summary>
        /// Wires every login window event to a handler in this class and starts idle polling right
        /// away, so the first tick can come before SetServerSettingsService is called.
        /// </summary>
        public AuthService(ITimer idlePollingTimer, ILoginWindowManager loginWindowManager)
        {
            _loginWindowManager = loginWindowManager;
            // Subscribe to interface
            _loginWindowManager.UserLoggedInLocally += (user) => OnUserLoggedInLocally(user);
            // The window's logout button also forgets the last logged-in user.
            _loginWindowManager.LogOutUserButtonClicked += () =>
                OnLogOutUserButtonClicked(clearLastLoggedInUser: true);
            _loginWindowManager.LogOutParentButtonClicked += () => OnLogOutParentButtonClicked();
            _loginWindowManager.CancelAutoLoginButtonClicked += () => OnCancelAutoLoginButtonClicked();
            _loginWindowManager.UserSubmitSmsCode += (userName, loginType, smsCode, dontAskAgainFor) => OnUserSumbitSmsCode(userName, loginType, smsCode, dontAskAgainFor);
            _loginWindowManager.ResendSmsCode += (userName) => OnResendSmsCode(userName);
            _loginWindowManager.TotpEnrollmentRequest += (userName, dontAskAgainFor) => OnTotpEnrollmentRequest(userName, dontAskAgainFor);
            _loginWindowManager.CompleteTotpEnrollment += (userName, totpCode, totpSecret, dontAskAgainFor) => OnCompleteTotpEnrollment(userName, totpCode, totpSecret, dontAskAgainFor);
            _loginWindowManager.AuthenticationCancelled += () => OnAuthenticationCancelled();
            _loginWindowManager.ValidateTotp += (userName, loginType, totpCode, dontAskAgainFor) => OnValidateTotp(userName, loginType, totpCode, dontAskAgainFor);
            _loginWindowManager.CancelTotpEnrollmentAndLogin += () => OnCancelTotpEnrollmentAndLogin();
            _loginWindowManager.SsoLoginButtonClicked += () => _loginWindowManager.ShowSsoDiscoverWindow("");
            _loginWindowManager.SsoDiscoverUrlRequested += (email) => OnSsoDiscoverUrlRequested(email);
            _loginWindowManager.SsoAuthorizationCompleted += (url) => OnSsoAuthorizationCompleted(url);
            _loginWindowManager.SsoAuthorizationCanceled += () => OnSsoAuthenticationCancelled();

            idlePollingTimer.Tick += IdlePollingTimer_Tick;
            // Polls every IDLE_POLLING_INTERVAL seconds; each tick decides on its own whether to
            // sign out.
            idlePollingTimer.StartTimer(IDLE_POLLING_INTERVAL);
        }

        /// <summary>
        /// Runs a chain of guards: idle sign-out is on, a standard or child account is logged in,
        /// no trip is under way, and the machine has been idle long enough.
        /// </summary>
        private void IdlePollingTimer_Tick()
        {
            if (_serverSettingsService.IdleSignOutTime == 0)
            {
                // Idle sign out is disabled
                return;
            }

            if (!IsStandardOrChildAccountLoggedIn)
            {
                return;
            }

            if (OutboundTrip?.IsArrived == false)
            {
                return;
            }

            var idleTimeInfo = IdleTimeDetector.GetIdleTimeInfo();
            // Both values are compared in seconds. With IdleSignOutTime 300, an idle time of 299.9
            // returns here, and the first tick at 300 or more logs the account out.
            if (idleTimeInfo.IdleTime.TotalSeconds < _serverSettingsService.IdleSignOutTime)
            {
                return;
            }

            // Because of the short-circuit ||, the child account is tried here only when no
            // standard account was logged in. Tokens are cleared even for SSO users, and the
            // window opens only if something was logged out.
            if (LogOutAccount(ref _standardAccount, clearToken: true) ||
                LogOutAccount(ref _childAccount, clearToken: true))
            {
                ShowLoginWindow();
            }
        }

        /// <summary>
        /// Returns false without storing the callback when a standard or child account is already
        /// logged in; otherwise stores it for ExecuteLoginCallback and shows the window.
        /// </summary>
        public bool ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(LoginCallback loginCallback)
        {
            if (StandardAccount.IsLoggedIn || ChildAccount.IsLoggedIn)
            {
                return false;
            }

            _loginCallback = loginCallback;
            ShowLoginWindow();
            return true;
        }

        /// <summary>
        /// Picks an auto-login user in this priority order: the single remembered enabled parent,
        /// the single remembered enabled non-parent, the in-memory last account, then the persisted
        /// last username. If none of these applies, it shows the window.
        /// </summary>
        public void OnInitializedEnetCommDll()
        {
            var parents = Globals.UserSettings.Users.Where(u => u.IsParent && u.Enabled && u.RememberPassword).ToList();
            var nonParents = Globals.UserSettings.Users.Where(u => !u.IsParent && u.Enabled && u.RememberPassword).ToList();
            // A single parent wins even when there is also a single non-parent. For example, with
            // two parents and one non-parent, the non-parent branch logs in that one user.
            if (parents.Count == 1)
            {
                // for enabled "parent" users, if there is only one "remember user/password info" login this single user
                _logger.Info($"Logging in as {parents[0].Username}, since it's the only enabled parent user");
                OnUserLoggedInLocally(parents[0], isAutoLogin: true);
            }
            else if (nonParents.Count == 1)
            {
                // for enabled "standard" users, if there is only one "remember user/password info" login this single user
                _logger.Info($"Logging in as {nonParents[0].Username}, since it's the only enabled non-parent user");
                OnUserLoggedInLocally(nonParents[0], isAutoLogin: true);
            }
            else if (_lastLoggedInStandardOrParentAccount != Account.Null)
            {
                _logger.Info($"Attempting to log in as {_lastLoggedInStandardOrParentAccount.User.DisplayName}, since it was the last logged in parent or standard account.");
                OnUserLoggedInLocally(_lastLoggedInStandardOrParentAccount.User, isAutoLogin: true);
            }
            else if (Globals.Settings.Midatra.AutomaticallyLogInLastStandardOrParentUser &&
                     !string.IsNullOrEmpty(Globals.Settings.Midatra.LastLoggedInStandardOrParentAccountUsername))
            {
                // Only enabled users with RememberPassword can match, parents first. A persisted
                // username that belongs to a disabled user ends in the warning branch.
                var parentOrStandard = parents.FirstOrDefault(u => u.Username == Globals.Settings.Midatra.LastLoggedInStandardOrParentAccountUsername) ??
                                       nonParents.FirstOrDefault(u => u.Username == Globals.Settings.Midatra.LastLoggedInStandardOrParentAccountUsername);
                
                if (parentOrStandard == null)
                {
                    _logger.Warn($"Error attempting to log in as {Globals.Settings.Midatra.LastLoggedInStandardOrParentAccountUsername}, since that user is not in user settings.");
                }
                else
                {
                    _logger.Info($"Attempting to log in as {parentOrStandard.Username}, since it was the last logged in parent or standard account (before e-Bridge restart).");
                    OnUserLoggedInLocally(parentOrStandard, isAutoLogin: true);
                }
            }
            else
            {
                _logger.Info($"Showing Login Window, since no default user to log in could be determined.");
                ShowLoginWindow();
            }
        }

        /// <summary>
        /// Logs out the child before standard and parent without forcing token removal, so SSO
        /// users keep their tokens through the teardown; the pending login is dropped too.
        /// </summary>
        public void OnUninitializedEnetCommDll()
        {
            LogOutAccount(ref _childAccount);
            LogOutAccount(ref _standardAccount);
            LogOutAccount(ref _parentAccount);
            AccountBeingLoggedIn = Account.Null;
        }

        /// <summary>
        /// Returns false when another login is already in flight. Otherwise it claims
        /// AccountBeingLoggedIn and either starts SSO discovery or raises UserLoggedInLocally.
        /// </summary>
        public bool OnUserLoggedInLocally(User user, bool isAutoLogin = false)
        {
            IsAutoLoginStarted = isAutoLogin;

            if (IsInProcessOfLoggingIn())
            {
                _logger.Warn($"Stop {user.DisplayName} from logging in, because already in the process of logging in {AccountBeingLoggedIn.User.DisplayName}");
                return false;
            }

            // From here on, the attempt must end in OnReceivedLoggedInDevice or an error or cancel
            // handler; otherwise later logins are refused.
            AccountBeingLoggedIn = new Account() { User = user };

            // Handle SSO users differently
            if (user.IsSso)
            {
                // An SSO user with no stored access token has to go through discovery by email.
                // The true return means the attempt has started and is still in flight until the
                // SSO callback or an error.
                if (string.IsNullOrEmpty(user.AccessToken))
                {
                    // No stored token, need to authenticate
                    if (!string.IsNullOrEmpty(user.SsoEmail))
                    {
                        OnSsoDiscoverUrlRequested(user.SsoEmail);
                        return true;
                    }

                    _logger.Warn(
                        $"Stop autologin with sso user {user.Username} {user.DisplayName}, because sso email is not configyred");
                    // OnSsoError is async void. It clears AccountBeingLoggedIn only after awaiting
                    // cookie deletion, so the slot stays claimed briefly after this returns.
                    OnSsoError("Email is not set for organization user login!");
                    return false;
                }
                // If we have an access token, continue with normal login (will use saved token for Telranor authentication)
            }

            // Password users and SSO users with a stored token both continue here, and the
            // subscriber to UserLoggedInLocally performs the server login.
            SetLoginWindowStatus(LoginStatus.LoggingIn, AccountBeingLoggedIn);
            UserLoggedInLocally?.Invoke(user);
            return true;
        }

        public bool OnUserSumbitSmsCode(string userName, LoginType loginType, string smsCode, int dontAskAgainFor)
        {
            // Forwards straight to the hook; the bool result is always true.
            UserSumbitSmsCode(userName, loginType, smsCode, dontAskAgainFor);
            return true;
        }

        public bool OnResendSmsCode(string userName)
        {
            ResendSmsCode(userName);
            return true;
        }

        public bool OnTotpEnrollmentRequest(string userName, int dontAskAgainFor)
        {
            TotpEnrollmentRequest(userName, dontAskAgainFor);
            return true;
        }

        public bool OnCompleteTotpEnrollment(string userName, string totpCode, string totpSecret, int dontAskAgainFor)
        {
            CompleteTotpEnrollment(userName, totpCode, totpSecret, dontAskAgainFor);
            return true;
        }

        public bool OnValidateTotp(string userName, LoginType loginType, string totpCode, int dontAskAgainFor)
        {
            ValidateTotp(userName, loginType, totpCode, dontAskAgainFor);
            return true;
        }

        public bool OnCancelTotpEnrollmentAndLogin()
        {
            CancelTotpEnrollmentAndLogin();
            return true;
        }

        public void OnSsoDiscoverUrlRequested(string email)
        {
            SsoDiscoverUrlRequested?.Invoke(email);
        }

        /// <summary>
        /// Opens the SSO web view for the URL from discovery. Because the method is async void,
        /// every failure is caught here and turned into OnSsoError, which also releases the
        /// in-flight login.
        /// </summary>
        public async void OnSsoDiscoverResponse(string redirectUrl)
        {
            try
            {
                // New SSO attempt is going to logged-out state before reach discover
                _ssoCallbackProcessing = false;
                // Resetting the flag first means a cancel of this new window is treated as a real
                // cancel. The wait lets an SSO logout started by LogOutAccount finish, with a
                // limit of 5000.
                await _loginWindowManager.WaitForLogoutCompletionAsync(5000);

                // Delete WebView cookies before opening a new SSO window.
                // Otherwise, the new window loads stale auth from the old session.
                if (LoggedInStandardOrParentAccount.IsLoggedIn && LoggedInStandardOrParentAccount.User.IsSso)
                {
                    // Cookies are cleared only when the currently logged-in standard or parent
                    // account is an SSO user.
                    await _loginWindowManager.SsoWebViewWindowDeleteCookiesAsync();
                }

                _loginWindowManager.ShowSsoWebViewWindow(redirectUrl);
            }
            catch (Exception e)
            {
                _logger.Error($"Sso: error opening login webview. Exception type: {e.GetType().FullName}");
                OnSsoError("Error logging in.");
            }
        }

        /// Allow-list pattern for SSO error codes (lowercase letters and underscore) that may be
        /// shown to the user when no error description or legacy message is available.
        private static readonly Regex ModernSsoErrorCodeShape = new Regex("^[a-z_]+$", RegexOptions.Compiled);

        /// <summary>
        /// Picks the first non-blank of: description, legacy message, then the error code if it
        /// matches ModernSsoErrorCodeShape. For example, "access_denied" with no description gives
        /// the message with the code in brackets, while "Access-Denied" fails the pattern and gives
        /// the generic text.
        /// </summary>
        private static string BuildSsoErrorDisplayMessage(string error, string errorDescription, string legacyMessage)
        {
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
        /// Clears web view cookies, shows the error against the pending account and releases
        /// AccountBeingLoggedIn. If cookie deletion throws, the catch still releases it.
        /// </summary>
        public async void OnSsoError(string error, string errorCode = null)
        {
            try
            {
                await _loginWindowManager.SsoWebViewWindowDeleteCookiesAsync();
                _loginWindowManager.ShowSsoError(error, AccountBeingLoggedIn);

                // If the server rejected discover because this email is not a known SSO account,
                // clear the local IsSso flag so user can log in password.
                if (string.Equals(errorCode, "account_not_found", StringComparison.Ordinal) &&
                    AccountBeingLoggedIn.User != User.Null)
                {
                    // When the login began from OnInitializedEnetCommDll, this User is the object
                    // held in Globals.UserSettings.Users, so the change reaches that list in
                    // memory. Nothing here saves it.
                    AccountBeingLoggedIn.User.IsSso = false;
                    AccountBeingLoggedIn.User.SsoEmail = null;
                }

                AccountBeingLoggedIn = Account.Null;
            }
            catch (Exception e)
            {
                _logger.Error($"Sso: error in OnSsoError. Exception type: {e.GetType().FullName}");
                AccountBeingLoggedIn = Account.Null;
            }
        }

        /// <summary>
        /// Parses the redirect URL the SSO web view finished on and either reports an error or
        /// starts the normal login with the tokens it carries.
        /// </summary>
        public void OnSsoAuthorizationCompleted(string callbackUrl)
        {
            // Set before any parsing, so a window close during or after this point is not treated
            // as a cancel; only OnSsoDiscoverResponse sets it back to false.
            _ssoCallbackProcessing = true;
            try
            {
                var uri = new Uri(callbackUrl);
                // ParseQueryString URL-decodes values, and a missing key reads as null.
                var queryParams = HttpUtility.ParseQueryString(uri.Query);

                var username = queryParams["username"];
                var email = queryParams["email"]; // Might be same as username
                var token = queryParams["token"];
                var refreshToken = queryParams["refreshToken"];
                var logoutUrl = queryParams["logoutUrl"];
                var errorCode = queryParams["error"];
                var errorDescription = queryParams["error_description"];
                var legacyMessage = queryParams["message"];
                // A missing or non-numeric logintype leaves the value at 0.
                _ = int.TryParse(queryParams["logintype"], out var logintype);

                // An error parameter takes precedence even when a token is also present.
                if (!string.IsNullOrEmpty(errorCode))
                {
                    _logger.Error($"Sso callback: Received error Code: {errorCode} Description: {errorDescription}");
                    var displayMessage = BuildSsoErrorDisplayMessage(errorCode, errorDescription, legacyMessage);

                    OnSsoError(displayMessage, errorCode);
                    return;
                }

                // Counted before the new user exists in settings; UpdateUserSettings adds it
                // later. So only the first user on an empty list gets RememberPassword.
                var isFirstUser = Globals.UserSettings.Users.Count == 0;
                if (!string.IsNullOrEmpty(token))
                {
                    // A fresh User, not the settings entry; UpdateUserSettings later matches it to
                    // any saved user by Username.
                    var user = new User
                    {
                        DisplayName = username,
                        Username = username,
                        AccessToken = token,
                        RefreshToken = refreshToken,
                        Enabled = true,
                        IsSso = true,
                        RememberPassword = isFirstUser, // remember first user, otherwise need to log in each time
                        LoginType = logintype,
                        SsoEmail = email,
                        SsoLogoutUrl = logoutUrl
                    };

                    // Replaces the pending account without the IsInProcessOfLoggingIn check, for
                    // example the SSO user whose discovery started this flow.
                    AccountBeingLoggedIn = new Account() { User = user };
                    SetLoginWindowStatus(LoginStatus.LoggingIn, AccountBeingLoggedIn);
                    UserLoggedInLocally?.Invoke(user);
                }
                else
                {
                    _logger.Error("Sso callback: Token not found in callback url.");
                    OnSsoError("Error logging in.");
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Sso callback: Error handling callback URL. Exception type: {e.GetType().FullName}");
                OnSsoError("Error logging in.");
            }
        }

        public void OnSsoAuthenticationCancelled()
        {
            // After a successful SSO callback the provider may have logged out
            // before the window closes; the user-facing cancel is meaningless
            // and must not archive stored credentials.
            if (!_ssoCallbackProcessing)
            {
                // Only reached for an SSO cancel before any callback arrived.
                OnAuthenticationCancelled();
            }
        }

        /// <summary>
        /// Reports the cancel against the pending account and releases it so a new login can start;
        /// always returns true.
        /// </summary>
        public bool OnAuthenticationCancelled()
        {
            SetLoginWindowStatus(LoginStatus.AuthenticationWasCancelled, AccountBeingLoggedIn);
            AccountBeingLoggedIn = Account.Null;
            return true;
        }

        /// <summary>
        /// Shows the error, saves the failing account as last logged in, logs out every slot, and
        /// reopens the window. For connection-type errors during auto-login, or while a standard or
        /// parent account was logged in, it schedules a retry.
        /// </summary>
        public void OnErrorConnectingToJalnoDex(JalnoDexErrors error)
        {
            if (error == JalnoDexErrors.InvalidCredentials)
            {
                // Wrong credentials also wipe the persisted last account, so the next start will
                // not auto-login with them.
                ClearLastLoggedInAccount(AccountBeingLoggedIn, clearLastLoggedInUser: true);
            }

            var parentAccountIsLoggedIn = false;
            // if check if "account being logged in" is Null, might not need to do since logged in account for last screen should not be Null,
            // but might have been referenced for refactoring and Resharper thought it was possible it could be null.  We'll probably leave this
            // in anyway. 
            if (AccountBeingLoggedIn == Account.Null && LoggedInStandardOrParentAccount == Account.Null)
            {
                return;
            }

            // This flag is true when a standard or parent account is logged in, and it is read
            // again when deciding on a retry.
            if (LoggedInStandardOrParentAccount != Account.Null)
            {
                parentAccountIsLoggedIn = true;
            }

            // The pending login takes priority; otherwise the error belongs to the standard or
            // parent account already logged in.
            var accountErrorOccurredFor = AccountBeingLoggedIn != Account.Null ? AccountBeingLoggedIn : LoggedInStandardOrParentAccount;
            // Captured before the slots are cleared below, so the child can be restored after a
            // retry.
            var childAccountAssociatedWithParent = LoggedInChildAccount;

            // Credential-type errors and UnExpectedError show a login error; every other code
            // shows a connection error.
            switch (error)
            {
                case JalnoDexErrors.InvalidCredentials:
                case JalnoDexErrors.InvalidPassword:
                case JalnoDexErrors.InvalidUsername:
                case JalnoDexErrors.UserLockedOut:
                case JalnoDexErrors.InvalidLogin:
                case JalnoDexErrors.UnExpectedError:
                    SetLoginWindowStatus(LoginStatus.ErrorLoggingIn, accountErrorOccurredFor);
                    break;
                default:
                    SetLoginWindowStatus(LoginStatus.ErrorConnectingToJalnoDex, accountErrorOccurredFor);
                    break;
            }

            // The user is kept now because the logouts below set the slot fields to Account.Null.
            var userToRetryLoggingIn = accountErrorOccurredFor.User;
            // Even after a failure the account is stored as last logged in, unless it is a child.
            StoreLastLoggedInAccount(accountErrorOccurredFor);
            LogOutAccount(ref _childAccount);
            LogOutAccount(ref _standardAccount);
            LogOutAccount(ref _parentAccount);
            AccountBeingLoggedIn = Account.Null;
            ShowLoginWindow();

            // Only these four codes can retry. UnExpectedError both shows a login error above and
            // is retried here.
            if (error == JalnoDexErrors.CommunicationError ||
                error == JalnoDexErrors.ErrorInitializingSdk ||
                error == JalnoDexErrors.CannotReachServer ||
                error == JalnoDexErrors.UnExpectedError)
            {
                //want this to try again if auto login is true and parent account is not already logged in or if user has not canceled the auto login
                if ((IsAutoLoginStarted || parentAccountIsLoggedIn) && !IsAutoLoginCanceled)
                {
                    // The next time the account is logged in is because we're retrying automatically with the
                    // cached account. A case can be when eNetComm tells us there is a communications issue,
                    // but next time the user will log in correctly.
                    if (parentAccountIsLoggedIn)
                    {
                        // A retry while a parent was logged in also restores its child;
                        // OnReceivedLoggedInDevice logs the child in again if it is still among
                        // the parent's device children.
                        ChildAccountAutoLoginIn = childAccountAssociatedWithParent;
                    }
                    
                    _loginWindowManager.OnAutoLoginStarted(accountErrorOccurredFor);
                    // Waits 5 seconds, then calls OnUserLoggedInLocally on the UI dispatcher as an
                    // auto-login. For example, repeated CannotReachServer errors keep retrying
                    // every 5 seconds until a login succeeds or the user cancels auto-login.
                    Task.Delay(5000).ContinueWith(_ =>
                        Application.Current.Dispatcher.Invoke(() => OnUserLoggedInLocally(userToRetryLoggingIn, true)));
                }
            }
        }

        /// <summary>
        /// With cleanUpUserInfo false, the logged-in slots and the pending account stay as they are
        /// and only the window status changes.
        /// </summary>
        public void OnErrorLoggingUserIntoServer(string errorMessage = null, bool cleanUpUserInfo = true)
        {
            if (IsStandardOrChildAccountLoggedIn && cleanUpUserInfo)
            {
                LogOutAccount(ref _standardAccount, true);
                LogOutAccount(ref _childAccount);
            }

            // No message means the status goes back to NotLoggedIn rather than ErrorLoggingIn.
            SetLoginWindowStatus(string.IsNullOrEmpty(errorMessage) ? LoginStatus.NotLoggedIn : LoginStatus.ErrorLoggingIn, AccountBeingLoggedIn, errorMessage);
            if (cleanUpUserInfo)
            {
                AccountBeingLoggedIn = Account.Null;
            }

            ShowLoginWindow();
        }

        /// <summary>
        /// Refused while a login is in flight. Otherwise it logs out the child, then the standard
        /// account, and returns whether either was logged in.
        /// </summary>
        public bool OnLogOutUserButtonClicked(bool clearLastLoggedInUser = true, bool clearToken = true)
        {
            var loggedOut = false;
            if (IsInProcessOfLoggingIn())
            {
                return false;
            }

            ClearLastLoggedInAccount(_standardAccount, clearLastLoggedInUser);
            // Using |= instead of || makes both logouts run even when the first succeeds.
            loggedOut |= LogOutAccount(ref _childAccount, clearToken);
            loggedOut |= LogOutAccount(ref _standardAccount, clearToken);
            return loggedOut;
        }

        /// <summary>
        /// Same as the user logout, but for the parent slot; the child is logged out first because
        /// it cannot stay logged in without its parent.
        /// </summary>
        public bool OnLogOutParentButtonClicked(bool clearToken = true)
        {
            var loggedOut = false;
            if (IsInProcessOfLoggingIn())
            {
                return false;
            }

            ClearLastLoggedInAccount(_parentAccount);
            loggedOut |= LogOutAccount(ref _childAccount, clearToken);
            loggedOut |= LogOutAccount(ref _parentAccount, clearToken);
            return loggedOut;
        }

        public void OnCancelAutoLoginButtonClicked()
        {
            // Stops the retry loop in OnErrorConnectingToJalnoDex and forgets the child waiting to
            // be restored.
            IsAutoLoginCanceled = true;
            ChildAccountAutoLoginIn = Account.Null;
        }

        private bool IsInProcessOfLoggingIn() => AccountBeingLoggedIn != Account.Null;

        /// <summary>
        /// Settings attach to the pending account, so they must arrive before
        /// OnReceivedLoggedInDevice clears it.
        /// </summary>
        public void OnReceivedLiveStreamingSettings(LiveStreamingSettings settings)
        {
            AccountBeingLoggedIn.LiveStreamingSettings = settings;
        }

        public void OnErrorReceivingLoggedInDevice()
        {
            SetLoginWindowStatus(LoginStatus.ErrorLoggingIn, AccountBeingLoggedIn);
            AccountBeingLoggedIn = Account.Null;
        }

        /// <summary>
        /// Completes a login once the server returns the device. It checks the slot rules, fills
        /// the slot for the device login type, saves settings, notifies subscribers and either
        /// closes the window or moves on to parent or child handling.
        /// </summary>
        public bool OnReceivedLoggedInDevice(Device device)
        {
            var accountBeingLoggedIn = AccountBeingLoggedIn;
            // The in-flight marker is cleared before the checks, so a rejected child login does
            // not block the next attempt.
            AccountBeingLoggedIn = Account.Null;
            accountBeingLoggedIn.Device = device;
            if (!HandleAlreadyLoggedInAccounts(accountBeingLoggedIn))
            {
                return false;
            }

            // Assign account based on type login
            var account = AssignAccountBasedOnLoginType(accountBeingLoggedIn);
            // Order matters: persist, update user settings, notify, update the window, then run
            // the stored callback once.
            StoreLastLoggedInAccount(account);
            UpdateUserSettings(account);
            AccountLoggedIn?.Invoke(account);
            SetLoginWindowStatus(LoginStatus.LoggedIn, account);
            ExecuteLoginCallback();
            // A parent login leaves the window open, because a child still has to be chosen.
            if (device.LoginType != LoginType.Parent)
            {
                // We don't want to close the login window if the login is for parent, because authentication is not complete
                CloseLoginWindow();
            }
            else
            {
                // This is the login for a parent 
                if (device.LoginType == LoginType.Parent && ChildAccountAutoLoginIn != Account.Null &&
                    !string.IsNullOrEmpty(ChildAccountAutoLoginIn.User?.Username) &&
                    device.Children.FirstOrDefault(c => c.Username == ChildAccountAutoLoginIn.User.Username) != null)
                {
                    // Logs the remembered child in from cache without a new server round trip, and
                    // only when the parent's device still lists that username.
                    account = AssignAccountBasedOnLoginType(ChildAccountAutoLoginIn);
                    AccountLoggedIn?.Invoke(account);
                    SetLoginWindowStatus(LoginStatus.LoggedIn, account);
                    CloseLoginWindow();
                }
                else if (device.LoginType == LoginType.Parent)
                {
                    // Parent login without a child to restore: MFA windows are closed and the
                    // window stays open for the next step.
                    _loginWindowManager.CloseMfaWindows();
                    //User just signed in but the discovery process is not completed at this point
                    _loginWindowManager.ShowWindow();
                }
            }

            // Resets all auto-login state, so a later connection error only retries if a new
            // auto-login starts.
            ChildAccountAutoLoginIn = Account.Null;
            IsAutoLoginCanceled = false;
            IsAutoLoginStarted = false;
            return true;
        }

        /// <summary>
        /// Passes the server's TOTP enrollment data straight to the window.
        /// </summary>
        public void ProcessTotpEnrollmentResponse(string userName, int doNotAskDurationInSeconds, InitiateTotpEnrollmentResponse enrollmentResponse)
        {
            _loginWindowManager.ShowMfaToTpEnrollmentWindow(userName, doNotAskDurationInSeconds, enrollmentResponse);
        }

        public void AuthWithMfa(MFALoginUser mfaLoginUser)
        {
            _loginWindowManager.ShowMfaWindow(mfaLoginUser);
        }

        // Checks is user does not exit, add it and set IsDefault to true
        private void UpdateUserSettings(Account account)
        {
            // Adds, re-enables or updates the signed-in user in Globals.UserSettings and makes it
            // the default within its parent or non-parent group. It saves only when something
            // changed.
            if (string.IsNullOrEmpty(account.User.Username))
            {
                _logger.Error($"Cannot update user settings for {account.User.DisplayName}, because the username is null or empty");
                return;
            }

            // Check if the user exists
            var signedInUser = account.User;
            // Matches by exact, case-sensitive Username.
            var savedUser = Globals.UserSettings?.Users.FirstOrDefault(u => u.Username == signedInUser.Username);
            var updatedUserSettings = false;
            if (savedUser == null)
            {
                // Do not add the child account to user settings
                if (account.Device.LoginType == LoginType.Child)
                {
                    return;
                }

                // New users take the device alias as display name and their parent flag from the
                // device login type.
                signedInUser.DisplayName = account.Device.Alias;
                signedInUser.IsParent = account.Device.LoginType == LoginType.Parent;
                _logger.Info($"Addng signed in user: {signedInUser.DisplayName} ({signedInUser.Username})");
                Globals.UserSettings?.Users.Add(signedInUser);
                savedUser = signedInUser;
                updatedUserSettings = true;
            }
            else
            {
                // A child found in settings is removed and saved at once, so children never stay
                // in the list.
                if (account.Device.LoginType == LoginType.Child)
                {
                    Globals.UserSettings?.Users.Remove(savedUser);
                    Globals.UserSettings?.Save();
                    return;
                }

                // Re-enabling copies password, SSO fields, alias and parent flag from the new
                // login.
                if (!savedUser.Enabled)
                {
                    // Inactive users will not be showed sign-in screen, so we need to enable them
                    savedUser.Enabled = true;
                    savedUser.IsParent = account.Device.LoginType == LoginType.Parent;
                    savedUser.DisplayName = account.Device.Alias;
                    savedUser.Password = account.User.Password;
                    savedUser.IsSso = account.User.IsSso;
                    savedUser.SsoEmail = account.User.SsoEmail;
                    updatedUserSettings = true;
                }
                // Update IsSso flag if user switched between SSO and password login
                if (savedUser.IsSso != account.User.IsSso)
                {
                    savedUser.IsSso = account.User.IsSso;
                    if (account.User.IsSso)
                    {
                        savedUser.SsoEmail = account.User.SsoEmail;
                    }

                    updatedUserSettings = true;
                }
            }

            // Set IsDefault to true if user's not already the default user
            // Set this to false to all other users
            if (!savedUser.IsDefault)
            {
                // Default is kept per group. For example, logging in parent B while parent A is
                // default clears A and sets B, while a default standard user stays default.
                foreach (var user in Globals.UserSettings?.Users.Where(u => u.IsDefault && u.IsParent == savedUser.IsParent) ?? Enumerable.Empty<User>())
                {
                    user.IsDefault = false;
                }

                savedUser.IsDefault = true;

                updatedUserSettings = true;
            }

            if (updatedUserSettings)
            {
                Globals.UserSettings?.Save();
            }

            // Runs even when nothing was saved.
            _loginWindowManager.OnAccountLoggedIn();
        }

        /// <summary>
        /// Enforces the slot rules before a new account is stored: a child needs a logged-in parent
        /// that lists it, and any other login type replaces all slots.
        /// </summary>
        private bool HandleAlreadyLoggedInAccounts(Account accountBeingLoggedIn)
        {
            if (accountBeingLoggedIn.Device.LoginType == LoginType.Child)
            {
                LogOutAccount(ref _childAccount);
                // Child needs to login in order to be able to login into a parent's unit since we use ConnectToDeviceForChild API for parent

                // Check if parent account is logged in
                if (!ParentAccount.IsLoggedIn)
                {
                    // The previous child slot has already been logged out at this point, even
                    // though the new child is refused.
                    SetLoginWindowStatus(LoginStatus.ErrorLoggingInDueToNoParent, accountBeingLoggedIn);
                    return false;
                }

                // Check if child username is same as parent's child username. Otherwise, show an error message
                if (ParentAccount.Device.Children.All(c => string.Compare(c.Username?.Trim(), accountBeingLoggedIn.User.Username?.Trim(), StringComparison.InvariantCultureIgnoreCase) != 0))
                {
                    // Reached when no child of the logged-in parent matches after trimming and a
                    // case-insensitive compare; for example, " Kid1 " would have matched "kid1".
                    SetLoginWindowStatus(LoginStatus.ErrorLoggingInDueToChildNotBelongingToParent, accountBeingLoggedIn);
                    return false;
                }
            }
            else
            {
                // A standard or parent login logs out every slot first, including an existing
                // child.
                LogOutAccount(ref _childAccount);
                LogOutAccount(ref _standardAccount);
                LogOutAccount(ref _parentAccount);
            }

            return true;
        }

        /// <summary>
        /// Returns false for an account that is not logged in. Otherwise it notifies subscribers,
        /// sets the window to NotLoggedIn and writes Account.Null back through the ref to the
        /// caller's field.
        /// </summary>
        private bool LogOutAccount(ref Account account, bool clearToken = false)
        {
            if (!account.IsLoggedIn)
            {
                return false;
            }

            // Any login is no longer valid for a callback waiting on the earlier session.
            _loginCallback = null;

            // SSO users keep their tokens unless clearToken is set
            if (!account.User.IsSso || clearToken)
            {
                // Password users always lose their tokens; SSO users lose them only when
                // clearToken is true, and then the provider logout page also opens.
                account.User.ClearTokenOnLogout = true;

                // Clear the tokens explicitly so they are not restored to file
                account.User.AccessToken = string.Empty;
                account.User.RefreshToken = string.Empty;

                if (account.User.IsSso && !string.IsNullOrEmpty(account.User.SsoLogoutUrl))
                {
                    _loginWindowManager.LogoutSsoWebViewWindow(account.User.SsoLogoutUrl);
                }
            }

            AccountLoggedOut?.Invoke(account);
            SetLoginWindowStatus(LoginStatus.NotLoggedIn, account);
            // Because the parameter is by ref, this empties the slot field itself.
            account = Account.Null;
            return true;
        }

        /// <summary>
        /// Stores the account in the slot that matches its device login type and returns it;
        /// unknown types fall back to the standard slot.
        /// </summary>
        private Account AssignAccountBasedOnLoginType(Account accountBeingLoggedIn)
        {
            switch (accountBeingLoggedIn.Device.LoginType)
            {
                case LoginType.Standard:
                    return _standardAccount = accountBeingLoggedIn;
                case LoginType.Parent:
                    return _parentAccount = accountBeingLoggedIn;
                case LoginType.Child:
                    return _childAccount = accountBeingLoggedIn;
                default:
                    return _standardAccount = accountBeingLoggedIn;
            }
        }

        /// <summary>
        /// Child accounts are never remembered, so auto-login always starts from a standard or
        /// parent user.
        /// </summary>
        private void StoreLastLoggedInAccount(Account loggedInAccount)
        {
            if (loggedInAccount.Device.LoginType != LoginType.Child)
            {
                // No checking of loggedInAccount.Device.LoginType == LoginType.Parent for these two settings to avoid later errors.
                // We'll auto log in last logged in standard/parent from su settings.
                _lastLoggedInStandardOrParentAccount = loggedInAccount;
                Globals.Settings.Midatra.LastLoggedInStandardOrParentAccountUsername = loggedInAccount.User?.Username;
                Globals.Settings.Save();
            }
        }

        /// <summary>
        /// Clears both the in-memory and persisted last account for non-child accounts;
        /// _lastLoggedInUser is cleared only on request.
        /// </summary>
        private void ClearLastLoggedInAccount(Account accountBeingLoggedOut, bool clearLastLoggedInUser = false)
        {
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

        /// <summary>
        /// Reopens the window and marks every filled slot as LoggedIn again, parent first.
        /// </summary>
        public void ShowLoginWindow()
        {
            _loginWindowManager.ShowWindow();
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
            // Dropping the callback here means closing the window without a login never runs it.
            _loginCallback = null;
            _loginWindowManager.CloseWindow();
        }

        public void SetLoginWindowStatus(LoginStatus loginStatus, Account account, string errorMessage = null)
        {
            _loginWindowManager.SetWindowStatus(loginStatus, account, errorMessage);
        }

        /// <summary>
        /// Runs at most once per stored callback.
        /// </summary>
        private void ExecuteLoginCallback()
        {
            _loginCallback?.Execute();
            _loginCallback = null;
        }

        /// <summary>
        /// The window opens before the check, so with no saved user it stays open for a manual
        /// login.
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

            OnUserLoggedInLocally(_lastLoggedInUser, isAutoLogin: true);
        }

        /// <summary>
        /// Remembers the user to restore only when auto-login is enabled. It prefers the logged-in
        /// standard or parent user over the pending one, then logs out the matching side.
        /// </summary>
        public void LogOutProgramatically(bool clearToken = true)
        {
            _logger.Info($"Logging out {_lastLoggedInUser.DisplayName} programatically.");
            if (!Globals.Settings.Midatra.AutomaticallyLogInLastStandardOrParentUser)
            {
                _lastLoggedInUser = User.Null;
            }
            else if(LoggedInStandardOrParentAccount.User != User.Null)
            {
                _logger.Info($"Setting last logged in user to logged in user {LoggedInStandardOrParentAccount.User.DisplayName}");
                _lastLoggedInUser = LoggedInStandardOrParentAccount.User;
            }
            else if (AccountBeingLoggedIn.User != User.Null)
            {
                _logger.Info($"Setting last logged in user to user being logged in {AccountBeingLoggedIn.User.DisplayName}");
                _lastLoggedInUser = AccountBeingLoggedIn.User;
            }

            // After the branches above, a parent user logs out the parent and child. Any other
            // user, including User.Null, goes through the user logout without forgetting the last
            // logged-in account.
            if (_lastLoggedInUser.IsParent)
            {
                OnLogOutParentButtonClicked(clearToken);
            }
            else
            {
                OnLogOutUserButtonClicked(false, clearToken);
            }
        }
    }
}
