using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Web;

namespace Telranor.eNet.Authorization.SSO
{
    /// <summary>
    /// Recognizes Cognito's <c>/login</c> page reached after a federated sign-in outlived its 5-minute limit
    /// inside the embedded SSO browser.
    ///
    /// The signal is tied to the federation step. A plain <c>/login</c> page with no
    /// <c>/oauth2/authorize</c> hop naming an identity provider behind it never fires.
    /// </summary>
    public sealed class SsoCognitoTimeoutDetector
    {
        /// <summary>
        /// Cognito's limit on its federation chain.
        /// </summary>
        public static readonly TimeSpan CognitoFederationLimit = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Message carried by the callback when the sign-in timed out.
        /// </summary>
        public const string TimeoutMessage = "Your sign-in timed out after 5 minutes. Please sign in again.";

        /// <summary>
        /// Callback surfaced to the SSO authorization flow when Cognito times out.
        /// </summary>
        public static readonly string TimeoutCallbackUrl =
            "midatra://sso-callback?error=expired_session" +
            "&error_description=" + Uri.EscapeDataString(TimeoutMessage);

        /// <summary>
        /// The default constructor backs this with a Stopwatch, so changes to the system clock do
        /// not affect the measured time.
        /// </summary>
        private readonly Func<TimeSpan> _elapsed;
        /// <summary>
        /// Fixed by the first federated authorize request. Authorize requests to other origins are
        /// ignored afterwards and never restart the clock.
        /// </summary>
        private string _cognitoOrigin;
        /// <summary>
        /// Null until a federated authorize request is seen. Each later one on the same origin
        /// restarts the clock. Example: authorize at 0:30, then /login at 5:29 gives 4:59 and no
        /// timeout; /login at 5:30 gives exactly 5:00 and fires.
        /// </summary>
        private TimeSpan? _authorizedAt;

        public SsoCognitoTimeoutDetector()
            : this(StartStopwatch())
        {
        }

        /// <param name="elapsed">
        /// Monotonic time since the detector was created.
        /// </param>
        public SsoCognitoTimeoutDetector(Func<TimeSpan> elapsed)
        {
            _elapsed = elapsed ?? throw new ArgumentNullException(nameof(elapsed));
        }

        /// <summary>
        /// Returns true when <paramref name="uri"/> is Cognito's <c>/login</c> page on the same origin as an
        /// earlier federated <c>/oauth2/authorize</c> request, reached at least
        /// <see cref="CognitoFederationLimit"/> after that request.
        /// </summary>
        public bool IsCognitoTimeoutPage(string uri)
        {
            // Only https URIs count; the midatra callbacks always return false here.
            if (string.IsNullOrEmpty(uri) ||
                !Uri.TryCreate(uri, UriKind.Absolute, out Uri parsedUri) ||
                parsedUri.Scheme != Uri.UriSchemeHttps)
            {
                return false;
            }

            string origin = parsedUri.GetLeftPart(UriPartial.Authority);

            if (string.Equals(parsedUri.AbsolutePath, "/oauth2/authorize", StringComparison.OrdinalIgnoreCase))
            {
                // Ignore an ordinary Cognito Hosted UI login; it is not part of federation.
                if (!NamesIdentityProvider(parsedUri))
                {
                    return false;
                }

                _cognitoOrigin ??= origin;

                if (string.Equals(origin, _cognitoOrigin, StringComparison.OrdinalIgnoreCase))
                {
                    _authorizedAt = _elapsed();
                }

                // The authorize request itself is never reported as a timeout.
                return false;
            }

            // Without a federated authorize request the page is an ordinary Cognito login.
            if (!_authorizedAt.HasValue)
            {
                return false;
            }

            // The path must be exactly "/login", in any letter case; "/login/" or "/login/x" does
            // not match.
            return string.Equals(origin, _cognitoOrigin, StringComparison.OrdinalIgnoreCase)
                && string.Equals(parsedUri.AbsolutePath, "/login", StringComparison.OrdinalIgnoreCase)
                && _elapsed() - _authorizedAt.Value >= CognitoFederationLimit;
        }

        private static bool NamesIdentityProvider(Uri authorize)
        {
            NameValueCollection query = HttpUtility.ParseQueryString(authorize.Query);
            // Either parameter with a non-empty value marks the request as federated.
            return !string.IsNullOrEmpty(query["identity_provider"])
                || !string.IsNullOrEmpty(query["idp_identifier"]);
        }

        private static Func<TimeSpan> StartStopwatch()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            return () => stopwatch.Elapsed;
        }
    }
}
