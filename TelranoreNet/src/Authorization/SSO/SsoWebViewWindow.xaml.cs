/*
 * Hosts a WebView2 browser for one of three SSO jobs, chosen by the window type: interactive
 * login, a hidden logout, or a hidden clear of cookies and browsing data. The constructor
 * configures the window and starts asynchronous initialization, which either navigates to the
 * redirect URL or clears the data and closes. NavigationStarting intercepts midatra callback URIs
 * and the Cognito timeout page. It cancels that navigation, sets _isCallbackProcessing, raises the
 * matching callback and closes. For a Login window, closing without that flag raises
 * AuthorizationCanceled instead. NavigationCompleted reveals the browser only after a page really
 * loads.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Telranor.Utilities;
using Microsoft.Web.WebView2.Core;
using NLog;

namespace Telranor.eNet.Authorization.SSO
{
    /// <summary>
    /// Interaction logic for SsoWebViewWindow.xaml
    /// </summary>
    public partial class SsoWebViewWindow : Window
    {
        /// <summary>
        /// The scheme and the two hosts that TryParseCallback accepts as callbacks.
        /// </summary>
        private const string CallbackScheme = "midatra";
        private const string CallbackHostLogin = "sso-callback";
        private const string CallbackHostLogout = "sso-logout-callback";
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly string _redirectUrl;
        private readonly SsoWebViewWindowType webViewWindowType;
        /// <summary>
        /// Once set, OnClosing does not report a cancel and NavigationCompleted does not reveal the
        /// view.
        /// </summary>
        private bool _isCallbackProcessing;

        // Detects Cognito giving up on the identity provider sign-in after its 5-minute limit.
        private readonly SsoCognitoTimeoutDetector _cognitoTimeout = new SsoCognitoTimeoutDetector();

        /// <summary>
        /// Receives the full callback URI, or TimeoutCallbackUrl when Cognito times out.
        /// </summary>
        public Action<string> AuthorizationCompleted;
        public Action AuthorizationCanceled;
        /// <summary>
        /// Also invoked when initialization fails, whatever the window type.
        /// </summary>
        public Action CookieClearCompleted;
        public Action LogoutCompleted;

        public SsoWebViewWindow(string redirectUrl, SsoWebViewWindowType viewType = SsoWebViewWindowType.Login)
        {
            InitializeComponent();
            this.webViewWindowType = viewType;

            if (webViewWindowType == SsoWebViewWindowType.Login)
            {
                // Only Login windows subscribe, so closing any other type never raises
                // AuthorizationCanceled.
                Closing += OnClosing;
            }
            else
            {
                // Non-login windows are invisible, zero-size and left out of the taskbar, but they
                // still host the browser.
                Title = "Organization Log Out";
                WindowStyle = WindowStyle.None;
                Opacity = 0.0;
                AllowsTransparency = true;
                Background = Brushes.Transparent;
                Visibility = Visibility.Hidden;
                ShowInTaskbar = false;
                Width = 0.0;
                Height = 0.0;
            }

            _redirectUrl = redirectUrl;

            // This is async void and is not awaited, so the constructor returns before the browser
            // exists. Its errors are caught inside.
            InitializeAsync();
        }

        private async void InitializeAsync()
        {
            try
            {
                // Passing null for the browser folder uses the installed WebView2 Runtime. The
                // user data folder is the app data path.
                CoreWebView2Environment environment =
                    await CoreWebView2Environment.CreateAsync(null, Paths.GetGDAppDataPath());
                await webView.EnsureCoreWebView2Async(environment);

                if (webViewWindowType != SsoWebViewWindowType.DeleteAllCookies)
                {
                    // Starting navigation here hands control to the NavigationStarting handler.
                    webView.Source = new Uri(_redirectUrl);
                }
                else
                {
                    // Cookies are deleted and the profile's browsing data is cleared before the
                    // completion callback and Close.
                    webView.CoreWebView2.CookieManager.DeleteAllCookies();
                    await webView.CoreWebView2.Profile.ClearBrowsingDataAsync();
                    CookieClearCompleted?.Invoke();
                    Close();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "SSO WebView initialize failed");
                // On any initialization failure the error is logged, CookieClearCompleted is
                // raised and the window closes.
                CookieClearCompleted?.Invoke();
                Close();
            }
        }

        private void webView_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // Cognito has given up on the identity provider and is sending the browser to its /login page.
            // Stop that navigation and report the timeout through the sign-in callback instead.
            if (webViewWindowType == SsoWebViewWindowType.Login && _cognitoTimeout.IsCognitoTimeoutPage(e.Uri))
            {
                // Cancelling stops the Cognito login page from loading.
                e.Cancel = true;
                // Set before Close so that OnClosing does not also raise AuthorizationCanceled.
                _isCallbackProcessing = true;

                _logger.Info("SSO: Cognito cancelled the sign-in after its 5-minute limit; closing the SSO window");
                AuthorizationCompleted?.Invoke(SsoCognitoTimeoutDetector.TimeoutCallbackUrl);
                Close();
                return;
            }

            // Ordinary page navigations continue untouched.
            if (!TryParseCallback(e.Uri, out string host))
            {
                return;
            }

            e.Cancel = true;
            _isCallbackProcessing = true;

            // TryParseCallback lowercases the host, so these ordinal comparisons match
            // "SSO-Callback" too.
            if (host == CallbackHostLogin)
            {
                AuthorizationCompleted?.Invoke(e.Uri);
            }
            else if (host == CallbackHostLogout)
            {
                // The logout callback clears cookies before LogoutCompleted is raised.
                webView.CoreWebView2.CookieManager.DeleteAllCookies();
                LogoutCompleted?.Invoke();
            }

            Close();
        }

        private void webView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Navigations cancelled in NavigationStarting end with OperationCanceled, and skipping
            // them keeps the loading text visible.
            if (_isCallbackProcessing || e.WebErrorStatus == CoreWebView2WebErrorStatus.OperationCanceled)
            {
                return;
            }

            loadingText.Visibility = Visibility.Collapsed;
            webView.Visibility = Visibility.Visible;
        }

        private static bool TryParseCallback(string uri, out string host)
        {
            host = null;

            if (string.IsNullOrEmpty(uri) || !Uri.TryCreate(uri, UriKind.Absolute, out Uri parsedUri))
            {
                return false;
            }

            if (!string.Equals(parsedUri.Scheme, CallbackScheme, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (!string.Equals(parsedUri.Host, CallbackHostLogin, StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(parsedUri.Host, CallbackHostLogout, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            host = parsedUri.Host.ToLowerInvariant();
            return true;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Only tear down when the window closed without a completed/aborted authentication.
            if (webViewWindowType == SsoWebViewWindowType.Login && !_isCallbackProcessing)
            {
                // CoreWebView2 is still null if the window closes before initialization finishes,
                // hence the null-conditional.
                webView.CoreWebView2?.CookieManager.DeleteAllCookies();
                AuthorizationCanceled?.Invoke();
            }
        }
    }
}
