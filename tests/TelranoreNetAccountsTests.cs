/*
 * Drives AuthService, its MFA and SSO steps, the credential, update, password and dashboard
 * services through Moq mocks and small fakes, with no server behind them. The login window manager
 * is a mock with SetupAllProperties, so the delegate properties AuthService assigns keep their
 * values. A test can then invoke those properties to act as the window and watch AuthService's
 * events fire. Time is injected as a function into the Cognito detector, and the update tests run
 * a shell script in place of the updater executable, which records its arguments in a file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using PubNubSdk;
using PubNubSdk.Messages;
using Telranor.eNet;
using Telranor.eNet.Authorization;
using Telranor.eNet.Authorization.MFA;
using Telranor.eNet.Authorization.SSO;
using Telranor.eNet.Common;
using Telranor.eNet.Messenger;
using Telranor.eNet.Updates;
using Telranor.eNet.Windows;
using Telranor.Utilities;
using VelnoTor;
using Xunit;
using Device = Telranor.eNet.Messenger.Device;
using ITimer = Telranor.eNet.Common.ITimer;

namespace Tests
{
    /// <summary>
    /// Accounts of the program (018): sign-in through AuthService, the MFA and SSO steps, the
    /// Cognito timeout, the SDK credentials (over a stand-in server client), updates, the settings
    /// password and the dashboard's card cache. What reads Globals (its main window field) touches WPF at run time,
    /// which Mono lacks: ServerSettingsService.LoadSettings, UploadService, the SSO callback with a
    /// token, the logins completed by the server's device; they are checked by building.
    /// </summary>
    public class TelranoreNetAccountsTests
    {
        /// <summary>
        /// The async members return completed tasks so that AuthService's awaits on them finish at
        /// once.
        /// </summary>
        private static Mock<ILoginWindowManager> LoginWindowManager()
        {
            var manager = new Mock<ILoginWindowManager>();
            manager.SetupAllProperties();
            manager.Setup(m => m.SsoWebViewWindowDeleteCookiesAsync()).Returns(Task.CompletedTask);
            manager.Setup(m => m.WaitForLogoutCompletionAsync(It.IsAny<int>())).Returns(Task.CompletedTask);
            return manager;
        }

        /// <summary>
        /// Child usernames are attached to the device, and the Facility is set as well.
        /// </summary>
        private static Device NewDevice(int id, LoginType loginType, params string[] children)
        {
            var device = new Device { Id = id, Alias = "Unit " + id, LoginType = loginType, Facility = new Facility { Id = 3 } };
            device.Children.AddRange(children.Select(c => new Telranor.eNet.Messenger.Devices.Child { Username = c }));
            return device;
        }

        #region Sign-in

        /// <summary>
        /// Each account starts with non-empty access and refresh tokens, so the logout test can see
        /// whether they get cleared.
        /// </summary>
        private static Account NewAccount(string username, int deviceId, LoginType loginType, bool isSso = false)
        {
            return new Account { User = new User { Username = username, AccessToken = "a", RefreshToken = "r", IsSso = isSso }, Device = NewDevice(deviceId, loginType) };
        }

        [Fact]
        public void SignInRulesAndLogOut()
        {
            var window = LoginWindowManager();
            var auth = new AuthService(new Mock<ITimer>().Object, window.Object);
            var started = new List<User>();
            var loggedOut = new List<Account>();
            auth.UserLoggedInLocally += started.Add;
            auth.AccountLoggedOut += loggedOut.Add;

            // One login at a time; the server's answer ends it.
            var nurse = new User { Username = "nurse", Password = "pw" };
            // A second login is refused while the first is still in flight. Only the accepted
            // login raises UserLoggedInLocally.
            Assert.True(auth.OnUserLoggedInLocally(nurse));
            Assert.False(auth.OnUserLoggedInLocally(new User { Username = "other" }));
            Assert.Same(nurse, started.Single());
            Assert.Same(nurse, auth.AccountBeingLoggedIn.User);
            window.Verify(m => m.SetWindowStatus(LoginStatus.LoggingIn, auth.AccountBeingLoggedIn, null));
            // A server error without a message shows ErrorLoggingIn and ends the login. With a
            // message it shows DynamicError instead, and each error shows the window once, hence
            // two calls.
            auth.OnErrorLoggingUserIntoServer();
            window.Verify(m => m.SetWindowStatus(LoginStatus.ErrorLoggingIn, It.Is<Account>(a => a.User == nurse), null));
            Assert.False(auth.AccountBeingLoggedIn.IsLoggedIn);
            auth.OnUserLoggedInLocally(nurse);
            auth.OnErrorLoggingUserIntoServer("Account locked");
            window.Verify(m => m.SetWindowStatus(LoginStatus.DynamicError, It.Is<Account>(a => a.User == nurse), "Account locked"));
            window.Verify(m => m.ShowWindow(), Times.Exactly(2));

            // An SSO user without a token goes back through discovery with the saved email.
            var discovered = new List<string>();
            auth.SsoDiscoverUrlRequested += discovered.Add;
            // An SSO user with no token is sent back to discovery with the saved email. It is not
            // reported as a local login, which is why started still holds only the nurse twice.
            Assert.True(auth.OnUserLoggedInLocally(new User { Username = "doc", IsSso = true, SsoEmail = "doc@clinic.example" }));
            Assert.Equal(new[] { "doc@clinic.example" }, discovered);
            // The SSO login is still in flight, so it is cleared by hand before the next attempt.
            auth.AccountBeingLoggedIn = Account.Null;
            // An SSO user without an email is refused and shown this error.
            Assert.False(auth.OnUserLoggedInLocally(new User { Username = "doc", IsSso = true }));
            window.Verify(m => m.ShowSsoError("Email is not set for organization user login!", It.IsAny<Account>()));
            Assert.Equal(new[] { nurse, nurse }, started);

            // Standard before parent; a child counts only while its parent is logged in.
            Account parent = NewAccount("unit9", 9, LoginType.Parent, isSso: true);
            parent.User.SsoLogoutUrl = "https://idp.example/logout";
            Account child = NewAccount("kid", 12, LoginType.Child);
            // On its own the child is not reported as the logged-in child, yet
            // IsStandardOrChildAccountLoggedIn already counts it.
            auth.ChildAccount = child;
            Assert.False(auth.LoggedInChildAccount.IsLoggedIn);
            Assert.True(auth.IsStandardOrChildAccountLoggedIn);
            auth.ParentAccount = parent;
            Assert.Same(child, auth.LoggedInChildAccount);
            // The parent is the standard-or-parent account until a standard account is set, and
            // the standard account then wins.
            Assert.Same(parent, auth.LoggedInStandardOrParentAccount);
            Account standard = NewAccount("nurse", 5, LoginType.Standard);
            auth.StandardAccount = standard;
            Assert.Same(standard, auth.LoggedInStandardOrParentAccount);

            // Closing the messaging logs everybody out, the child first; a password user loses its
            // tokens, an SSO user keeps them.
            auth.OnUninitializedEnetCommDll();
            // Logout order is child, then standard, then parent.
            Assert.Equal(new[] { child, standard, parent }, loggedOut);
            Assert.False(auth.IsStandardOrParentAccountLoggedIn || auth.IsStandardOrChildAccountLoggedIn);
            // The password user's access token is cleared, while the SSO parent keeps its token.
            // The SSO logout web view is not opened even though a logout URL is set.
            Assert.Equal(string.Empty, standard.User.AccessToken);
            Assert.True(standard.User.ClearTokenOnLogout);
            Assert.Equal("a", parent.User.AccessToken);
            window.Verify(m => m.LogoutSsoWebViewWindow(It.IsAny<string>()), Times.Never());
            window.Verify(m => m.SetWindowStatus(LoginStatus.NotLoggedIn, parent, null));
        }

        [Fact]
        public void MfaWindowsReachAuthServiceCallbacks()
        {
            var window = LoginWindowManager();
            var auth = new AuthService(new Mock<ITimer>().Object, window.Object);
            var sms = new List<string>();
            var totp = new List<string>();
            var enrollment = new List<string>();
            // The handler spellings follow AuthService's event names. Each handler records its
            // arguments so the test can check that they pass through unchanged.
            auth.UserSumbitSmsCode += (user, type, code, dontAsk) => sms.Add($"{user}|{type}|{code}|{dontAsk}");
            auth.ResendSmsCode += user => sms.Add("resend " + user);
            auth.ValidateTotp += (user, type, code, dontAsk) => totp.Add($"{user}|{type}|{code}|{dontAsk}");
            auth.TotpEnrollmentRequest += (user, dontAsk) => enrollment.Add($"request {user}|{dontAsk}");
            auth.CompleteTotpEnrollment += (user, code, secret, dontAsk) => enrollment.Add($"{user}|{code}|{secret}|{dontAsk}");

            var mfaUser = new MFALoginUser { UserName = "nurse", LoginType = LoginType.Standard, MfaType = VelnoTor.Authentication.MfaType.SMS, PhoneNumber = "555" };
            // AuthWithMfa only opens the MFA window with the user it was given.
            auth.AuthWithMfa(mfaUser);
            window.Verify(m => m.ShowMfaWindow(mfaUser));

            // Invoking these delegate properties plays the MFA window, and each call should arrive
            // at the matching AuthService event.
            window.Object.UserSubmitSmsCode("nurse", LoginType.Standard, "123456", 3600);
            window.Object.ResendSmsCode("nurse");
            window.Object.ValidateTotp("nurse", LoginType.Parent, "654321", 0);
            window.Object.TotpEnrollmentRequest("nurse", 60);
            window.Object.CompleteTotpEnrollment("nurse", "111111", "SECRET", 60);

            Assert.Equal(new[] { "nurse|Standard|123456|3600", "resend nurse" }, sms);
            Assert.Equal(new[] { "nurse|Parent|654321|0" }, totp);
            Assert.Equal(new[] { "request nurse|60", "nurse|111111|SECRET|60" }, enrollment);

            // A cancelled MFA ends the login in flight.
            auth.OnUserLoggedInLocally(new User { Username = "nurse" });
            // Cancelling while a login is in flight ends it with AuthenticationWasCancelled.
            window.Object.AuthenticationCancelled();
            Assert.False(auth.AccountBeingLoggedIn.IsLoggedIn);
            window.Verify(m => m.SetWindowStatus(LoginStatus.AuthenticationWasCancelled, It.IsAny<Account>(), null));
        }

        #endregion

        #region SSO

        /// <summary>
        /// The SSO steps around the callback. (The callback's parsing, OnSsoAuthorizationCompleted,
        /// reads Globals, whose main window field Mono cannot load; it is checked by building.)
        /// </summary>
        [Fact]
        public void SsoDiscoverWebViewAndCallbackErrors()
        {
            var window = LoginWindowManager();
            var auth = new AuthService(new Mock<ITimer>().Object, window.Object);
            var discovered = new List<string>();
            auth.SsoDiscoverUrlRequested += discovered.Add;

            // The discover window's email goes on to the discover URL request, whose answer opens
            // the web view; cookies are cleared first only while an SSO user is logged in.
            window.Object.SsoDiscoverUrlRequested("nurse@clinic.example");
            Assert.Equal(new[] { "nurse@clinic.example" }, discovered);
            // The response first waits for logout completion with 5000 and then opens the web view
            // on the URL. Cookies are cleared only from the second call on, once an SSO standard
            // account exists.
            auth.OnSsoDiscoverResponse("https://idp.example/start");
            window.Verify(m => m.WaitForLogoutCompletionAsync(5000));
            window.Verify(m => m.ShowSsoWebViewWindow("https://idp.example/start"));
            window.Verify(m => m.SsoWebViewWindowDeleteCookiesAsync(), Times.Never());
            auth.StandardAccount = NewAccount("doc", 5, LoginType.Standard, isSso: true);
            auth.OnSsoDiscoverResponse("https://idp.example/start");
            window.Verify(m => m.SsoWebViewWindowDeleteCookiesAsync(), Times.Once());

            // Closing the web view cancels the login, unless a callback already arrived.
            auth.OnUserLoggedInLocally(new User { Username = "nurse" });
            // Closing the web view during a login reports the cancellation once and ends the
            // login.
            window.Object.SsoAuthorizationCanceled();
            window.Verify(m => m.SetWindowStatus(LoginStatus.AuthenticationWasCancelled, It.IsAny<Account>(), null), Times.Once());
            Assert.False(auth.AccountBeingLoggedIn.IsLoggedIn);

            // An SSO error clears the cookies, shows the message and ends the login; an unknown
            // SSO account turns the saved user back into a password user.
            var ssoUser = new User { Username = "doc", IsSso = true, SsoEmail = "doc@clinic.example", AccessToken = "old" };
            auth.OnUserLoggedInLocally(ssoUser);
            // With "access_denied" the user stays an SSO user. With "account_not_found" the user
            // loses IsSso and SsoEmail. Both errors clear cookies, so together with the discover
            // response that makes three deletions.
            auth.OnSsoError("Access denied", "access_denied");
            window.Verify(m => m.ShowSsoError("Access denied", It.Is<Account>(a => a.User == ssoUser)));
            Assert.True(ssoUser.IsSso);
            Assert.False(auth.AccountBeingLoggedIn.IsLoggedIn);
            auth.OnUserLoggedInLocally(ssoUser);
            auth.OnSsoError("No account", "account_not_found");
            Assert.False(ssoUser.IsSso);
            Assert.Null(ssoUser.SsoEmail);
            Assert.False(auth.AccountBeingLoggedIn.IsLoggedIn);
            window.Verify(m => m.SsoWebViewWindowDeleteCookiesAsync(), Times.Exactly(3));
        }

        [Fact]
        public void CognitoTimeoutIsTheLoginPageFiveMinutesAfterAFederatedAuthorize()
        {
            var now = TimeSpan.Zero;
            // Tests move the injected clock by setting now instead of waiting.
            var detector = new SsoCognitoTimeoutDetector(() => now);
            const string login = "https://auth.example/login?client_id=1";

            // The login page does not count before a federated authorize. A plain authorize
            // without an identity provider starts nothing, as the check at 10 minutes shows.
            Assert.False(detector.IsCognitoTimeoutPage(login));
            Assert.False(detector.IsCognitoTimeoutPage("https://auth.example/oauth2/authorize?client_id=1"));
            now = TimeSpan.FromMinutes(10);
            Assert.False(detector.IsCognitoTimeoutPage(login));

            now = TimeSpan.FromSeconds(30);
            // The authorize naming an identity provider at 30 s starts the five minutes.
            Assert.False(detector.IsCognitoTimeoutPage("https://auth.example/oauth2/authorize?identity_provider=Clinic"));
            Assert.False(detector.IsCognitoTimeoutPage("https://other.example/oauth2/authorize?idp_identifier=x"));
            // 329 − 30 = 299 s is still short of 300 s. At 330 s the difference reaches 300, and
            // the login page now counts.
            now = TimeSpan.FromSeconds(329);
            Assert.False(detector.IsCognitoTimeoutPage(login));
            now = TimeSpan.FromSeconds(330);
            Assert.True(detector.IsCognitoTimeoutPage(login));
            // Only the login path on the same host over https counts. Another host, a deeper path,
            // http and the timeout callback URL all do not.
            Assert.False(detector.IsCognitoTimeoutPage("https://other.example/login"));
            Assert.False(detector.IsCognitoTimeoutPage("https://auth.example/login/x"));
            Assert.False(detector.IsCognitoTimeoutPage("http://auth.example/login"));
            Assert.False(detector.IsCognitoTimeoutPage(SsoCognitoTimeoutDetector.TimeoutCallbackUrl));
        }

        #endregion

        #region Credentials

        [Fact]
        public void CredentialServicesSignInOnceAndCacheTheKeys()
        {
            var midatra = new Mock<IMidatraService>();
            // A successful Authenticate sets AuthenticateResponse to device 7, the same id as the
            // logged-in account's device below.
            midatra.Setup(m => m.Authenticate("nurse", "pw", "", true)).ReturnsAsync(true)
                   .Callback(() => midatra.Setup(m => m.AuthenticateResponse).Returns(new VelnoTor.Authentication.AuthenticateResponse { DeviceId = 7 }));
            midatra.Setup(m => m.GetSdkCredentials()).ReturnsAsync(new VelnoTor.Credentials.SdkCredentials
            {
                PubNub = new VelnoTor.Credentials.PubNubCredentials { SdkPublishKey = "pub", SdkSubscribeKey = "sub", SdkSecret = "sec", IsNewKeySet = true },
                MapBox = new VelnoTor.Credentials.MapBoxCredentials { AccessToken = "map" }
            });
            var auth = new AuthService(new Mock<ITimer>().Object, LoginWindowManager().Object);
            var service = new CredentialService(midatra.Object, auth);

            // Nobody logged in: no credentials and no sign-in.
            Assert.Null(((PubNubSdk.ICredentialService)service).GetCredentials().Result);
            midatra.Verify(m => m.Authenticate(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<bool>()), Times.Never());

            auth.StandardAccount = new Account { User = new User { Username = "nurse", Password = "pw" }, Device = NewDevice(7, LoginType.Standard) };
            // The PubNub keys come from the SDK credentials fetched after signing in with the
            // standard account's username and password.
            PubNubSdk.SdkCredentials pubNubKeys = ((PubNubSdk.ICredentialService)service).GetCredentials().Result;
            Assert.Equal("pub", pubNubKeys.SdkPublishKey);
            Assert.Equal("sub", pubNubKeys.SdkSubscribeKey);
            Assert.Equal("sec", pubNubKeys.SdkSecret);
            Assert.True(pubNubKeys.IsNewKeySet);

            // The map gets the access token of the same, cached, credentials; after Reset they are
            // fetched again on the session that already stands.
            Assert.Equal("map", ((Telranor.eNet.Tracking.Mapbox.ICredentialService)service).GetCredentials().Result.AccessToken);
            midatra.Verify(m => m.GetSdkCredentials(), Times.Once());
            // Reset drops the cached credentials, so the next request fetches them again.
            // Authenticate still ran only once, which shows the existing session is reused.
            service.Reset();
            ((PubNubSdk.ICredentialService)service).GetCredentials().Wait();
            midatra.Verify(m => m.GetSdkCredentials(), Times.Exactly(2));
            midatra.Verify(m => m.Authenticate("nurse", "pw", "", true), Times.Once());
        }

        #endregion

        #region Updates and uploads

        /// <summary>
        /// The updater's path lies under the shared program folder, so tests write their script
        /// there and delete it afterwards.
        /// </summary>
        private static string UpdaterPath => Path.GetFullPath(Path.Combine(Paths.GetGdProgramFilesDirectory(), "e-Net", "midatra-updater.exe"));

        /// <summary>
        /// A stand-in updater that appends its arguments (one call a line) and exits with the
        /// codes given, one per call.
        /// </summary>
        private static string MakeStandInUpdater(params int[] exitCodes)
        {
            string directory = Path.GetDirectoryName(UpdaterPath);
            Directory.CreateDirectory(directory);
            string calls = Path.Combine(directory, "calls.txt");
            File.Delete(calls);
            string codes = string.Join(" ", exitCodes);
            // The script appends its arguments, counts the lines to get its call number n, and
            // shifts the code list n−1 places. With codes 0 0, the second call shifts once and
            // exits with the second 0.
            File.WriteAllText(UpdaterPath, "#!/bin/sh\necho \"$*\" >> \"" + calls + "\"\nn=$(wc -l < \"" + calls + "\")\n" +
                                           "set -- " + codes + "\nshift $((n-1))\nexit $1\n");
            // chmod makes the script executable. WaitForExit makes sure it is done before the
            // updater is started.
            Process.Start(new ProcessStartInfo("chmod", "+x \"" + UpdaterPath + "\"") { UseShellExecute = false }).WaitForExit();
            return calls;
        }

        [Fact]
        public void UpdateServiceRunsTheUpdaterAndMapsItsExitCode()
        {
            try
            {
                // The nulls stand for the other two constructor arguments. These tests only need
                // the settings service to exist.
                var serverSettings = new ServerSettingsService(new MidatraService(), null, null);
                var pubNub = new Mock<IPubNubService>();
                pubNub.SetupAllProperties();
                var updates = new UpdateService(pubNub.Object, serverSettings);

                // No URL anywhere: the updater is not run.
                Assert.Equal(ReturnCode.ErrorGettingUpdateFileUrl, updates.CheckForUpdates(new UpdateOptions()).Result);

                // Missing updater.
                File.Delete(UpdaterPath);
                Assert.Equal(ReturnCode.ErrorStartingProcess, updates.CheckForUpdates(new UpdateOptions { UpdateFileUrl = "http://127.0.0.1/u.txt" }).Result);

                // A quiet check that finds updates checks again with the updater's window.
                string calls = MakeStandInUpdater(0, 0);
                // The double quote in the URL does not reach the updater. Exit code 0 from
                // /justcheck counts as UpdatesAvailable and leads to a second run with /checknow.
                Assert.Equal(ReturnCode.UpdatesAvailable, updates.CheckForUpdates(new UpdateOptions { UpdateFileUrl = "http://127.0.0.1/u\"pd.txt" }).Result);
                Assert.Equal(new[] { "/justcheck -url http://127.0.0.1/upd.txt", "/checknow -url http://127.0.0.1/upd.txt" }, File.ReadAllLines(calls));

                // Any other exit code is handed back as it is.
                calls = MakeStandInUpdater(17);
                // Any other code comes back cast to ReturnCode as it is, and no second run
                // follows.
                Assert.Equal((ReturnCode)17, updates.CheckForUpdates(new UpdateOptions { UpdateFileUrl = "http://127.0.0.1/u.txt" }).Result);
                Assert.Single(File.ReadAllLines(calls));

                // The PubNub message forces a silent update from the URL it carries.
                calls = MakeStandInUpdater(0);
                // Invoking the delegate property plays an incoming PubNub message. The update then
                // runs asynchronously, so the test polls up to 5 s for the calls file and waits a
                // further 200 ms before reading it.
                pubNub.Object.ReceivedCheckForUpdateMessage(new CheckForUpdateMessage { UpdateFileUrl = "http://127.0.0.1/f.txt", ForceUpdate = true });
                for (int i = 0; i < 100 && !File.Exists(calls); i++) Thread.Sleep(50);
                Thread.Sleep(200);
                Assert.Equal(new[] { "/silentall -nofreqcheck -showaitdlg -url http://127.0.0.1/f.txt" }, File.ReadAllLines(calls));
            }
            finally
            {
                // The finally block removes the script and its calls file even when an assertion
                // fails.
                File.Delete(UpdaterPath);
                File.Delete(Path.Combine(Path.GetDirectoryName(UpdaterPath), "calls.txt"));
            }
        }

        #endregion

        #region Settings password and dashboard

        [Fact]
        public void SettingsPasswordRefusesWithoutTheGivenPasswords()
        {
            var passwords = new PasswordManager();
            // A new manager starts timed out. Neither of these passwords gives any level, and the
            // manager stays NotAuthorized and timed out.
            Assert.True(passwords.IsPasswordTimedOut);
            Assert.Equal(PasswordManager.AuthorizationLevels.None, passwords.Authorize("admin"));
            Assert.Equal(PasswordManager.AuthorizationLevels.None, passwords.Authorize(""));
            Assert.Equal(PasswordManager.AuthorizationLevels.NotAuthorized, passwords.AuthorizationLevel);
            Assert.True(passwords.IsPasswordTimedOut);
        }

        [Fact]
        public void DashboardCardsAreKeptOncePerCaseOrMessageForADay()
        {
            var cache = new Telranor.eNet.Dashboard.Cards.CardCache();
            var caseCard = new Telranor.eNet.Dashboard.Dtos.Card { CaseId = 4, MessageId = 9, CreatedTime = DateTime.Now };
            var newerCaseCard = new Telranor.eNet.Dashboard.Dtos.Card { CaseId = 4, CreatedTime = DateTime.Now };
            var messageCard = new Telranor.eNet.Dashboard.Dtos.Card { MessageId = 9, CreatedTime = DateTime.Now.AddHours(-23) };
            var oldCard = new Telranor.eNet.Dashboard.Dtos.Card { MessageId = 10, CreatedTime = DateTime.Now.AddHours(-25) };

            // The newer card for case 4 replaces the older one. The card with no ids changes
            // nothing that Get shows.
            cache.Add(caseCard);
            cache.Add(new Telranor.eNet.Dashboard.Dtos.Card());
            cache.Add(newerCaseCard);
            cache.Add(messageCard);
            cache.Add(oldCard);
            Assert.Same(newerCaseCard, cache.Get(4));
            Assert.Same(messageCard, cache.Get(9));

            // The 25-hour-old card is dropped and the 23-hour-old one stays. Removing id 5, which
            // is not in the cache, does not throw.
            cache.RemoveOldCards();
            Assert.Null(cache.Get(10));
            Assert.Same(messageCard, cache.Get(9));
            cache.Remove(4);
            cache.Remove(5);
            Assert.Null(cache.Get(4));

            // The server's dashboard-config-json falls back to this layout.
            var config = Telranor.eNet.Dashboard.Cards.DashboardConfig.Deserialize(Telranor.eNet.Dashboard.Cards.CardService.DefaultDashboardConfigJson);
            // The default layout names four columns in this order. AmbulanceName spans 3 columns
            // in a message card.
            Assert.Equal(new[] { "EtaText", "AmbulanceName", "PodName", "RoomNumber" }, config.Columns.Select(c => c.PropertyName));
            Assert.Equal(3, config.GetColumn("AmbulanceName").MessageColumnSpan);
            Assert.Equal("No Pending Trips", config.NoCardsText);
        }

        #endregion
    }
}
