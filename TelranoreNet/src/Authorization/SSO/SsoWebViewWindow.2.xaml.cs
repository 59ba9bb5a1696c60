/*
 * Hosts a WebView2 browser for organization single sign-on, in one of several modes picked at
 * construction. Login and the other navigating modes load the redirect URL and watch each
 * navigation for a midatra callback. A login callback passes the full URI to
 * AuthorizationCompleted, a logout callback clears cookies and signals LogoutCompleted, and either
 * one closes the window. The DeleteAllCookies mode never navigates; it wipes cookies and browsing
 * data, signals CookieClearCompleted and closes. Any mode other than Login runs as an invisible,
 * zero-size window. Closing a Login window before any callback fires AuthorizationCanceled.
 */
using NLog;

using System;
using System.ComponentModel;
using System.Windows;
using Microsoft.Web.WebView2.Core;

namespace Telranor.eNet.Authorization.SSO
{
    /// <summary>
    /// SsoWebViewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SsoWebViewWindow : Window
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        // Custom URL scheme registered by the desktop client for the browser→app
        // redirect hop of the SSO login flow.
        private const string CallbackScheme = "midatra";
        /// <summary>
        /// Host of the callback that completes a login; its full URI is handed to
        /// AuthorizationCompleted.
        /// </summary>
        private const string CallbackHostLogin = "sso-callback";

        /// <summary>
        /// Host of the callback that ends a logout; cookies are deleted before LogoutCompleted is
        /// raised.
        /// </summary>
        private const string CallbackHostLogout = "sso-logout-callback";

        /// <summary>
        /// Navigated to in every mode except DeleteAllCookies.
        /// </summary>
        private readonly string _redirectUrl;

        private readonly SsoWebViewWindowType webViewWindowType;

        // Set true once a callback has been recognized and is being delivered,
        // so we skip firing AuthorizationCanceled from OnClosing.
        private bool _isCallbackProcessing = false;

        public Action<string> AuthorizationCompleted;
        public Action AuthorizationCanceled;

        public Action CookieClearCompleted;

        public Action LogoutCompleted;

        public SsoWebViewWindow(string redirectUrl, SsoWebViewWindowType viewType = SsoWebViewWindowType.Login)
        {
            InitializeComponent();
            webViewWindowType = viewType;
            _redirectUrl = redirectUrl;

            // Only Login windows subscribe to Closing, so the other modes never raise
            // AuthorizationCanceled.
            if (webViewWindowType == SsoWebViewWindowType.Login)
            {
                // Only the interactive login window treats a user-initiated close
                // as a cancellation.
                Closing += new CancelEventHandler(OnClosing);
            }
            else
            {
                // Modes other than Login are made invisible: transparent, zero-size, not in the
                // taskbar. They are set here, before the window is shown, because WPF accepts
                // AllowsTransparency only with WindowStyle.None and only before showing.
                Title = "Organization Log Out";
                WindowStyle = WindowStyle.None;
                Opacity = 0;
                AllowsTransparency = true;
                Background = System.Windows.Media.Brushes.Transparent;
                Visibility = Visibility.Collapsed;
                ShowInTaskbar = false;
                Width = 0;
                Height = 0;
            }

            // Fire-and-forget: the constructor returns before the browser is ready, and
            // InitializeAsync catches its own errors.
            InitializeAsync();
        }

        private async void InitializeAsync()
        {
            try
            {
                // Uses the application's data folder as the WebView2 user data folder, so every
                // window shares one cookie and session store and the cookie-clearing mode wipes
                // the store the login used.
                var environment = await CoreWebView2Environment.CreateAsync(
                    null, // browserExecutableFolder
                    Telranor.Utilities.Paths.GetGDAppDataPath(), // userDataFolder
                    null  // options
                    );

                // CoreWebView2 stays null until this completes, so the cookie and profile calls
                // below depend on this await.
                await webView.EnsureCoreWebView2Async(environment);

                if (webViewWindowType != SsoWebViewWindowType.DeleteAllCookies)
                {
                    webView.Source = new System.Uri(_redirectUrl);
                }
                else
                {
                    webView.CoreWebView2.CookieManager.DeleteAllCookies();

                    // Waits for the profile's browsing data to be cleared before reporting
                    // completion, so the caller is notified only after the wipe.
                    var browserDataDeleteTask = webView.CoreWebView2.Profile.ClearBrowsingDataAsync();
                    await browserDataDeleteTask;

                    CookieClearCompleted?.Invoke();
                    Close();
                }
            }
            catch (Exception ex)
            {
                // In Login mode this close also triggers OnClosing, which raises
                // AuthorizationCanceled because no callback was seen.
                _logger.Error(ex, "SSO WebView initialize failed");
                // Fire so a waiter is never left hanging on an init error.
                CookieClearCompleted?.Invoke();
                Close();
            }
        }

        /// <summary>
        /// Runs for every navigation; anything that is not a recognized callback passes through
        /// untouched.
        /// </summary>
        private void webView_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            if (!TryParseCallback(e.Uri, out var host))
            {
                return;
            }

            // Intercept the redirect target before the custom-scheme navigation reaches
            // the browser error page.
            e.Cancel = true;
            // Set before Close so OnClosing knows a callback was delivered and does not report a
            // cancellation.
            _isCallbackProcessing = true;

            if (host == CallbackHostLogin)
            {
                // The whole URI, query included, is passed on for the subscriber to parse.
                AuthorizationCompleted?.Invoke(e.Uri);
            }
            else if (host == CallbackHostLogout)
            {
                webView.CoreWebView2.CookieManager.DeleteAllCookies();
                LogoutCompleted?.Invoke();
            }

            // Any recognized callback, login or logout, ends the window.
            Close();
        }

        private static bool TryParseCallback(string uri, out string host)
        {
            host = null;
            if (string.IsNullOrEmpty(uri))
            {
                return false;
            }

            if (!System.Uri.TryCreate(uri, System.UriKind.Absolute, out var parsed))
            {
                return false;
            }

            if (!string.Equals(parsed.Scheme, CallbackScheme, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (!string.Equals(parsed.Host, CallbackHostLogin, StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(parsed.Host, CallbackHostLogout, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // midatra://sso-callback → Host "sso-callback" (hosts are normalized to lowercase)
            host = parsed.Host.ToLowerInvariant();
            return true;
        }

        /// <summary>
        /// Raises AuthorizationCanceled when a Login window closes before any callback, whether the
        /// user closed it or initialization failed.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (webViewWindowType == SsoWebViewWindowType.Login && !_isCallbackProcessing)
            {
                AuthorizationCanceled?.Invoke();
            }
        }
    }
}
