/*
 * Wraps one RestSharp client for the REST API of the chosen server type and keeps the signed-in
 * user's JWT access token, refresh token and username as mutable instance state. The sign-in
 * methods (password, saved tokens, SMS or TOTP codes) store the tokens and rebuild a
 * JwtAuthenticator, which each authenticated call attaches to its request just before sending.
 * Most public endpoint methods build a RestRequest and go through ExecuteAndAuthenticateIfNeeded,
 * whose Polly policy turns a 401 into one token refresh and one resend; downloads take a parallel
 * byte-array path. Failures are logged and usually surface as null, default or false rather than
 * as exceptions. A response interceptor raises OnCommunicationError for network-level failures.
 */
using VelnoTor.Authentication;
using VelnoTor.Config;
using VelnoTor.Credentials;
using VelnoTor.Devices;
using VelnoTor.Epcr;
using VelnoTor.Forms;
using VelnoTor.Helpers;
using VelnoTor.Lifenet;
using VelnoTor.Messages;
using VelnoTor.Zentevik;
using VelnoTor.Settings;
using VelnoTor.Shared;
using VelnoTor.Zoom;
using Newtonsoft.Json;
using NLog;
using Polly;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Interceptors;
using RestSharp.Serializers.NewtonsoftJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoTor
{
    /// <summary>
    /// An instance is not tied to one sign-in: UnAuthenticate clears the session and rebuilds the
    /// client, so the same object can be signed in again.
    /// </summary>
    public class MidatraService : IMidatraService
    {
        /// <summary>
        /// Sent as the Bearer credential through _authenticator. It is replaced by sign-in, by MFA
        /// validation and by refresh, and cleared by UnAuthenticate and by an exception during
        /// Authenticate.
        /// </summary>
        private string _accessToken;
        /// <summary>
        /// Sent together with _username to v1/refresh-token and v1/revoke-refresh-token; the retry
        /// policy refuses to resend when this is empty.
        /// </summary>
        private string _refreshToken;
        /// <summary>
        /// Set only by Authenticate (login types 1 and 2), AuthenticateWithToken and
        /// LoadSavedRefreshTokenFromClient; the MFA validation methods leave it as it is.
        /// </summary>
        private string _username;
        /// <summary>
        /// Rebuilt whenever _accessToken gets a non-empty value. The request helpers read it at
        /// send time, so a resend after a refresh carries the new token.
        /// </summary>
        private IAuthenticator _authenticator;
        /// <summary>
        /// The lock is static, so token refresh and sign-in are serialized across every
        /// MidatraService instance in the process. SemaphoreSlim is not reentrant: code that
        /// already holds it must never call RefreshToken or Authenticate, or it waits on itself
        /// forever.
        /// </summary>
        private static readonly SemaphoreSlim _refreshTokenSemaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Built once in the constructor and shared by every ExecuteAndAuthenticateIfNeeded and
        /// DownloadDataAndAuthenticateIfNeeded call.
        /// </summary>
        private readonly AsyncPolicy _requestPolicy;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Stays null if InitRestClient fails, for example when ServerType is Undefined and the
        /// base URL is empty.
        /// </summary>
        private RestClient _restClient;
        public ServerType ServerType { get; }

        /// <summary>
        /// Raised from BeforeDeserialize, so only on the ExecuteAsync and ExecuteRawAsync paths;
        /// that method holds the conditions.
        /// </summary>
        public Action OnCommunicationError { get; set; }
        /// <summary>
        /// Raised only by RefreshToken when the server answers the refresh call with 401, just
        /// before the exception is thrown.
        /// </summary>
        public Action OnRefreshTokenInvalidError { get; set; }
        /// <summary>
        /// Raised after RefreshToken stores a new token pair. Authenticate and the MFA methods do
        /// not raise it.
        /// </summary>
        public Action OnTokensRefreshed { get; set; }

        private readonly string Client;
        private readonly IWebProxy Proxy;
        /// <summary>
        /// Response header whose value ServerTag appends to log lines; the name is matched
        /// case-insensitively.
        /// </summary>
        private const string ServerHeaderName = "X-Midatra-Server";

        /// <summary>
        /// Holds the last sign-in or user-details result. Failure paths replace it with an error
        /// object carrying a single code, except the exception path in Authenticate, which sets it
        /// to null.
        /// </summary>
        public AuthenticateResponse AuthenticateResponse { get; private set; }
        public string GetAccessToken { get { return _accessToken; } }
        public string GetRefreshToken { get { return _refreshToken; } }

        /// <summary>
        /// serverType fixes the base URL here, and UnAuthenticate reuses it when it rebuilds the
        /// client. A non-empty client string becomes the User-Agent.
        /// </summary>
        public MidatraService(ServerType serverType = ServerType.Undefined, string client = null, IWebProxy proxy = null)
        {
            ServerType = serverType;
            Client = client;
            Proxy = proxy;
            InitRestClient();

            // Retries exactly once and only for UnauthorizedAccessException, which the execute
            // helpers throw on a 401. Before the second attempt it runs RefreshToken. If there is
            // no refresh token or the refresh fails, the handler throws and the request is not
            // resent. A 401 on the resend is not retried again.
            _requestPolicy = Policy
                .Handle<UnauthorizedAccessException>()
                .RetryAsync(1, async (ex, retryCount, context) =>
                {
                    _logger.Error(ex, $"Unauthenticated request ({context.OperationKey}) (attempt #{retryCount}). Will retry after refreshing access token.");
                    if (!string.IsNullOrEmpty(_refreshToken))
                    {
                        if (!await RefreshToken())
                        {
                            throw new UnauthorizedAccessException($"Aborting request retry, due to failed refresh token ({context.OperationKey})");
                        }
                    }
                    else
                    {
                        throw new UnauthorizedAccessException($"Aborting request retry, due to empty authentication refresh token ({context.OperationKey})");
                    }
                });
        }

        /// <summary>
        /// Password sign-in. Returns true in three cases: an existing valid token pair is reused, a
        /// token arrives, or the server asks for MFA (MfaType not None and no token). After an MFA
        /// answer the caller must follow with ValidateSmsCode or ValidateTotpCode. Returns false
        /// for a blank username, a null response, a missing token without MFA, or an exception.
        /// </summary>
        public async Task<bool> Authenticate(string username, string password, string deviceFingerprint = "", bool skipAuthenticationIfTokenExists = true)
        {
            if (!ValidateLogin(username, password))
            {
                return false;
            }

            // Skips the network only when all three hold: an access token is present, TokenHelper
            // accepts it for this username, and a refresh token exists. Passing false for
            // skipAuthenticationIfTokenExists forces a fresh sign-in.
            if (skipAuthenticationIfTokenExists && !string.IsNullOrEmpty(_accessToken) && TokenHelper.IsTokenValid(_accessToken, username) && !string.IsNullOrEmpty(_refreshToken))
            {
                _logger.Debug($"Skipping authentication, because valid token already exists for '{username}'");
                return true;
            }

            var request = new RestRequest("v3/authenticate", Method.Post);
            request.AddJsonBody(new { username = username, password = password, deviceFingerprint = deviceFingerprint });
            // Taken after the request is built and held for the whole call, so a sign-in cannot
            // interleave with a token refresh. ExecuteAuth does not use the retry policy, so
            // nothing inside asks for the lock a second time.
            await _refreshTokenSemaphoreSlim.WaitAsync();
            try
            {
                // ExecuteAuth attaches no authenticator and catches its own exceptions, returning
                // null; the next check handles that null.
                AuthenticateResponse = await ExecuteAuth<AuthenticateResponse>(request);
                if (AuthenticateResponse == null)
                {
                    _logger.Error($"Error getting JWT token from e-Bridge Service for '{username}'. AuthenticateResponse returned NULL");
                    AuthenticateResponse = new AuthenticateResponse() { Errors = new List<Error>() { new Error() { Code = ErrorCode.UnExpectedError } } };
                    return false;
                }
                else if (AuthenticateResponse.MfaType == MfaType.None && AuthenticateResponse.Token == null)
                {
                    // Server error codes are kept as returned and logged. When the server gave
                    // none, a generic code is put in, so a caller reading Errors after this false
                    // return finds at least one.
                    if (AuthenticateResponse?.Errors != null)
                    {
                        foreach (var error in AuthenticateResponse.Errors)
                        {
                            _logger.Error(error.GetLogMessage());
                        }
                    }
                    else
                    {
                        AuthenticateResponse = new AuthenticateResponse() { Errors = new List<Error>() { new Error() { Code = ErrorCode.UnExpectedError } } };
                    }
                    _logger.Error($"Error getting JWT token from e-Bridge Service for '{username}'. Token is empty.");
                    return false;
                }
                else
                {
                    // For types 1 and 2 the three fields are overwritten even when the token is
                    // null, as in an MFA challenge. The authenticator is rebuilt only for a
                    // non-empty token, so in that case the older one stays. Any other login type
                    // returns true and leaves the session fields untouched.
                    if (AuthenticateResponse?.LoginType == 1 || AuthenticateResponse?.LoginType == 2)
                    {
                        _username = username;
                        _accessToken = AuthenticateResponse?.Token;
                        _refreshToken = AuthenticateResponse?.RefreshToken;
                        if (!string.IsNullOrEmpty(_accessToken))
                        {
                            _authenticator = new JwtAuthenticator(_accessToken);
                            _logger.Info($"Success getting JWT token from e-Bridge Service (expires on: {TokenHelper.GetExpirationTime(_accessToken)?.ToString("G")} UTC)");
                        }
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error getting JWT token from e-Bridge Service for '{username}'");
                // Only the access token is cleared; the refresh token, username and authenticator
                // keep their earlier values.
                _accessToken = null;
                AuthenticateResponse = null;
                return false;
            }
            finally
            {
                // Released in finally, so a failed sign-in cannot leave RefreshToken and later
                // sign-ins waiting forever.
                _refreshTokenSemaphoreSlim.Release();
            }
        }


        /// <summary>
        /// Restores a session from saved tokens, then confirms it by posting to v1/user-details
        /// through the retry path. An expired access token is therefore refreshed with the supplied
        /// refresh token before the single resend. For loginType 3 the supplied tokens are not
        /// stored, and the request goes out with whatever authenticator the instance already holds.
        /// Any non-null body counts as success; its errors are not inspected.
        /// </summary>
        public async Task<bool> AuthenticateWithToken(string username, string accessToken, string refreshToken, int loginType)
        {
            if (loginType != 3)
            {
                _username = username;
                _accessToken = accessToken;
                _refreshToken = refreshToken;
                _authenticator = new JwtAuthenticator(_accessToken);
            }

            var request = new RestRequest("v1/user-details", Method.Post);
            request.AddJsonBody(new { username = username });
            AuthenticateResponse = await ExecuteAndAuthenticateIfNeeded<AuthenticateResponse>(request);

            if (AuthenticateResponse == null)
            {
                _logger.Error($"Error getting JWT token from e-Bridge Service for '{username}'. AuthenticateResponse returned NULL");
                AuthenticateResponse = new AuthenticateResponse() { Errors = new List<Error>() { new Error() { Code = ErrorCode.UnExpectedError } } };
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Revocation runs first because it reads _username and _refreshToken, which the following
        /// lines clear. The client is then rebuilt from the same ServerType.
        /// </summary>
        public void UnAuthenticate()
        {
            RevokeRefreshToken();
            _accessToken = null;
            _refreshToken = null;
            _username = null;
            _authenticator = null;
            AuthenticateResponse = null;
            _restClient = null;
            InitRestClient();
            _logger.Info("Cleared e-Bridge Service JWT token and reinit rest client.");
        }

        /// <summary>
        /// Checks only the username for null, empty or whitespace; the password is not checked
        /// here. On failure it also sets AuthenticateResponse to an InvalidLogin error, which the
        /// caller can read after Authenticate returns false.
        /// </summary>
        private bool ValidateLogin(string username, string password)
        {
            if (string.IsNullOrWhiteSpace(username))
            {
                AuthenticateResponse = new AuthenticateResponse() { Errors = new List<Error>() { new Error() { Code = ErrorCode.InvalidLogin } } };
                _logger.Warn("Can not authenticate user with empty credentials.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Second step of an MFA sign-in. It runs without the retry policy, so a 401 is not
        /// refreshed and simply yields an empty result. Tokens from a valid code are stored unless
        /// loginType is 3. _username is not set here, so later refresh calls use whatever username
        /// the instance already holds.
        /// </summary>
        public async Task<MfaCodeValidationResult> ValidateSmsCode(int loginType, ValidateSmsCodeRequest validadeRequest)
        {
            var result = new MfaCodeValidationResult();
            try
            {
                var request = new RestRequest("v1/sms/validate-code", Method.Post);
                request.AddJsonBody(validadeRequest);
                // ExecuteRawAsync returns null on any failure. Putting an empty result in its
                // place keeps both the IsCodeValid check and the returned object non-null.
                result = await ExecuteRawAsync<MfaCodeValidationResult>(request) ?? new MfaCodeValidationResult();
                if (result.IsCodeValid && loginType != 3)
                {
                    _accessToken = result?.Token;
                    _refreshToken = result?.RefreshToken;
                    if (!string.IsNullOrEmpty(_accessToken))
                    {
                        _authenticator = new JwtAuthenticator(_accessToken);
                    }
                }
            }
            catch (Exception x)
            {
                // The error text goes back to the caller inside the result instead of being
                // thrown.
                result.ErrorMessage = x.Message;
                _logger.Error(x);
            }
            return result;
        }

        /// <summary>
        /// Asks the server to send the SMS code again. It runs without the retry policy and does
        /// not touch session state.
        /// </summary>
        public async Task<ResendSmsCodeResponse> ResendSmsCode(ResendSmsCodeRequest resendRequest)
        {
            var result = new ResendSmsCodeResponse();
            try
            {
                var request = new RestRequest("v1/sms/resend-code", Method.Post);
                request.AddJsonBody(resendRequest);
                result = await ExecuteRawAsync<ResendSmsCodeResponse>(request);
            }
            catch (Exception x)
            {
                result.ErrorMessage = x.Message;
                _logger.Error(x);
            }
            return result;
        }

        /// <summary>
        /// Same flow as ValidateSmsCode but for an authenticator-app code, and without its own try
        /// block. Failures inside ExecuteRawAsync still come back as an empty result.
        /// </summary>
        public async Task<MfaCodeValidationResult> ValidateTotpCode(int loginType, ValidateTotpCodeRequest validadeRequest)
        {
            var request = new RestRequest("v1/totp/validate-code", Method.Post);
            request.AddJsonBody(validadeRequest);

            var result = await ExecuteRawAsync<MfaCodeValidationResult>(request) ?? new MfaCodeValidationResult();
            if (result.IsCodeValid && loginType != 3)
            {
                _accessToken = result?.Token;
                _refreshToken = result?.RefreshToken;
                if (!string.IsNullOrEmpty(_accessToken))
                {
                    _authenticator = new JwtAuthenticator(_accessToken);
                }
            }

            return result;
        }

        /// <summary>
        /// The enrollment calls use the retry path, so they need a session whose access token can
        /// be refreshed after a 401.
        /// </summary>
        public async Task<InitiateTotpEnrollmentResponse> InitiateTotpEnrollment(InitiateTotpEnrollmentRequest initRequest)
        {
            var request = new RestRequest("v1/totp/initiate-enrollment", Method.Post);
            request.AddJsonBody(initRequest);

            var result = await ExecuteAndAuthenticateIfNeeded<InitiateTotpEnrollmentResponse>(request);

            return result;
        }

        public async Task<CompleteEnrollmentResponse> CompleteTotpEnrollment(CompleteTotpEnrollmentRequest completeRequest)
        {
            var request = new RestRequest("v1/totp/complete-enrollment", Method.Post);
            request.AddJsonBody(completeRequest);

            var result = await ExecuteAndAuthenticateIfNeeded<CompleteEnrollmentResponse>(request);

            return result;
        }

        /// <summary>
        /// Exchanges the stored refresh token for a new token pair. Returns true after storing both
        /// new tokens. Returns false when the response has no body or an empty token, for example
        /// after a 500. Throws UnauthorizedAccessException on a 401 and rethrows any other
        /// exception after logging it. The retry policy's handler relies on both the false result
        /// and the exceptions to abandon the resend.
        /// </summary>
        public async Task<bool> RefreshToken()
        {
            await _refreshTokenSemaphoreSlim.WaitAsync();
            try
            {
                var refreshTokenRequest = new RefreshTokenRequest
                {
                    Username = _username,
                    RefreshToken = _refreshToken
                };
                var request = new RestRequest("v1/refresh-token", Method.Post);
                request.AddJsonBody(refreshTokenRequest);
                try
                {
                    // Sent straight through the client with no authenticator and no interceptor,
                    // so the expired access token is not attached and OnCommunicationError is not
                    // raised for this call.
                    var response = await _restClient.ExecuteAsync<RefreshTokenResponse>(request);

                    if( response.StatusCode == HttpStatusCode.Unauthorized )
                    {
                        OnRefreshTokenInvalidError?.Invoke();
                        throw new UnauthorizedAccessException( request.Resource );
                    }

                    // The refresh token is overwritten with whatever the response carries. A
                    // response with a token but no refresh token leaves _refreshToken empty, and
                    // the retry policy then declines the next refresh.
                    if ( response.Data != null && !string.IsNullOrEmpty( response.Data.Token ) )
                    {
                        _accessToken = response.Data.Token;
                        _refreshToken = response.Data.RefreshToken;
                        _authenticator = new JwtAuthenticator(_accessToken);
                        OnTokensRefreshed?.Invoke();
                        return true;
                    }
                }
                catch (Exception x)
                {
                    _logger.Error(x);
                    // The finally block still releases the lock before this exception reaches the
                    // caller.
                    throw x;
                }
                return false;
            }
            finally
            {
                _refreshTokenSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Synchronous call used by UnAuthenticate. Returns true whenever Execute does not throw.
        /// RestSharp reports HTTP error statuses in the response by default, so a rejected
        /// revocation also returns true.
        /// </summary>
        public bool RevokeRefreshToken()
        {
            var refreshTokenRequest = new RefreshTokenRequest()
            {
                Username = _username,
                RefreshToken = _refreshToken
            };

            var request = new RestRequest("v1/revoke-refresh-token", Method.Post);
            request.AddJsonBody(refreshTokenRequest);

            try
            {
                _restClient.Execute(request);
                return true;
            }
            catch (Exception x)
            {
                _logger.Error(x);
            }
            return false;
        }

        /// <summary>
        /// Builds an absolute URL for starting single sign-on. It adds the /api prefix itself
        /// because it does not go through the client's base URL. Both values are form-encoded, so
        /// clientApp "My App" becomes "My+App", and null becomes an empty parameter. For
        /// ServerType.Undefined the result is the relative path that starts with /api.
        /// </summary>
        public string BuildSsoStartUrl(string userEmail, string clientApp)
        {
            var email = WebUtility.UrlEncode(userEmail ?? string.Empty);
            var app = WebUtility.UrlEncode(clientApp ?? string.Empty);
            return GetBaseUrl(this.ServerType) + $"/api/v1/sso/start?email={email}&clientApp={app}";
        }

        /// <summary>
        /// Seeds state from a stored value without overwriting anything. The refresh token is taken
        /// only if none is held; the username is taken only if none is held and a non-empty one is
        /// given. This lets the retry policy refresh on the first 401 even before any sign-in in
        /// this process.
        /// </summary>
        public void LoadSavedRefreshTokenFromClient(string refreshToken, string userName = "")
        {
            if (string.IsNullOrEmpty(_refreshToken))
            {
                _refreshToken = refreshToken;
            }
            if (string.IsNullOrEmpty(_username) && !string.IsNullOrEmpty(userName))
            {
                _username = userName;
            }
        }

        public async Task<GetConfigResponse> GetConfig(GetConfigRequest configRequest)
        {
            var request = new RestRequest("configs/v1/get-config", Method.Post);
            request.AddJsonBody(configRequest);

            var result = await ExecuteAndAuthenticateIfNeeded<GetConfigResponse>(request);
            return result;
        }

        /// <summary>
        /// Uses the untyped retry path so the raw bytes are kept. Only a 200 is written, and
        /// File.WriteAllBytes replaces any existing file at savePath. Any other status, or a null
        /// response after a failure, returns false.
        /// </summary>
        public async Task<bool> GetConfigImage(int imageId, string savePath)
        {
            var request = new RestRequest($"file/v1/config-images/{imageId}", Method.Get);

            var response = await ExecuteAndAuthenticateIfNeeded(request);
            if (response?.StatusCode == HttpStatusCode.OK)
            {
                File.WriteAllBytes(savePath, response.RawBytes);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Builds the client from ServerType, appending /api unless the base URL is empty. For
        /// Undefined the empty string makes new Uri throw; the error is logged and _restClient
        /// keeps its previous value, which is null when called from the constructor or from
        /// UnAuthenticate.
        /// </summary>
        private void InitRestClient()
        {
            var baseUrl = GetBaseUrl(ServerType);
            if (!string.IsNullOrEmpty(baseUrl))
            {
                baseUrl += "/api";
            }

            try
            {
                // ThrowOnDeserializationError makes a malformed JSON body throw, and the execute
                // helpers catch that and return default.
                var restClientOptions = new RestClientOptions(new Uri(baseUrl))
                {
                    ThrowOnDeserializationError = true,
                    Proxy = Proxy
                };

                if (!string.IsNullOrEmpty(Client))
                {
                    restClientOptions.UserAgent = Client;
                }

                // Dates are written with up to seven fractional digits, with trailing zeros
                // dropped and T and Z copied as literal characters. Null properties are left out
                // of request bodies entirely.
                var jsonSettings = new JsonSerializerSettings
                {
                    DateFormatString = "yyyy-MM-ddTHH:mm:ss.FFFFFFFZ",
                    NullValueHandling = NullValueHandling.Ignore
                };
                _restClient = new RestClient(restClientOptions, configureSerialization: s => s.UseNewtonsoftJson(jsonSettings));
                // DnsRefreshTimeout is a process-wide static, so every MidatraService instance and
                // any other code in the process share it. The lease timeout applies only to the
                // service point for this base URL.
                ServicePointManager.DnsRefreshTimeout = 120 * 1000; //120 sec
                ServicePointManager.FindServicePoint(new Uri(baseUrl)).ConnectionLeaseTimeout = 120 * 1000; // 120 Sec
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error InitRestClient BaseUrl:" + baseUrl + "!");
            }
        }
        
        /// <summary>
        /// Maps each ServerType to a scheme and host with no trailing slash and no /api. Undefined
        /// and any unlisted value map to the empty string, which InitRestClient cannot turn into a
        /// Uri.
        /// </summary>
        private static string GetBaseUrl(ServerType serverType)
        {
            switch (serverType)
            {
                case ServerType.Production:
                    return "https://service.example";
                case ServerType.Primary:
                    return "https://production-service.example";
                case ServerType.Secondary:
                    return "https://failover-service.example";
                case ServerType.Staging:
                    return "https://staging-service.example";
                case ServerType.Development:
                    return "https://development-service.example";
                case ServerType.Localhost:
                    return "http://localhost:63803";
                case ServerType.Local:
                    return "http://local-service.example";
                case ServerType.Undefined:
                default:
                    return "";
            }
        }

        /// <summary>
        /// When true, request URIs, response statuses and successes are logged at Info. When false,
        /// ExecuteAndAuthenticateIfNeeded logs successes at Debug and the other lines are skipped.
        /// </summary>
        public bool LogRequests { get; set; }

        /// <summary>
        /// Main path for typed calls. On the resend the lambda calls ExecuteAsync&lt;T&gt; again,
        /// which reassigns request.Authenticator, so the resend carries the token RefreshToken just
        /// stored. The same RestRequest object is sent both times. Returns default(T) when the call
        /// fails, including a second 401, a failed refresh, or a non-401 error already turned into
        /// default by ExecuteAsync&lt;T&gt;.
        /// </summary>
        private async Task<T> ExecuteAndAuthenticateIfNeeded<T>(RestRequest request)
        {
            // contextName becomes the Polly OperationKey that appears in the retry log and in the
            // abort messages.
            var contextName = $"{request.Method} {_restClient.Options.BaseUrl}/{request.Resource}";

            try
            {
                // ExecuteAndCaptureAsync does not throw for failures inside the policy. The final
                // exception stays in policyResult and Result is default, so such a failure is
                // logged here as a NULL response.
                var policyResult = await  _requestPolicy.ExecuteAndCaptureAsync( context => ExecuteAsync<T>( request ), new Context( contextName ) );
                var result       = policyResult.Result;
                if( result == null )
                {
                    _logger.Error( $"Request returned NULL response! ({contextName})" );
                }
                else if( LogRequests )
                {
                    _logger.Info( $"Request successful ({contextName})" );
                }
                else
                {
                    _logger.Debug( $"Request successful ({contextName})" );
                }
                return result;
            }
            catch (Exception x)
            {
                _logger.Error(x, $"Request exception ({contextName})");
                return default(T);
            }
        }

        /// <summary>
        /// Sends once with the current authenticator and a fresh interceptor list. A 401 status, or
        /// an HttpRequestException whose message contains "Unauthorized", becomes
        /// UnauthorizedAccessException so the retry policy can see it. Every other exception is
        /// logged and becomes default(T). Any other status returns response.Data, which may be null
        /// for an error body.
        /// </summary>
        private async Task<T> ExecuteAsync<T>(RestRequest request)
        {
            try
            {
                request.Authenticator = _authenticator;
                // Replaced on every send, so the list holds exactly one interceptor even when the
                // policy sends the same request twice.
                request.Interceptors = new List<Interceptor>()
                {
                    new CompatibilityInterceptor() { OnBeforeDeserialization = BeforeDeserialize }
                };

                if (LogRequests)
                {
                    _logger.Info($"Request: {_restClient.BuildUri(request)}");
                }

                var response = await _restClient.ExecuteAsync<T>(request);

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new UnauthorizedAccessException(request.Resource);
                }

                return response.Data;
            }
            catch( UnauthorizedAccessException x )
            {
                // Rethrown ahead of the general catch, so the 401 reaches the policy instead of
                // being turned into default(T).
                throw x;
            }
            catch (Exception x)
            {
                // Matches the status by its enum name inside the exception text, so only messages
                // containing the word "Unauthorized" are treated as a 401.
                if (x is HttpRequestException)
                {
                    if (x.Message.Contains(HttpStatusCode.Unauthorized.ToString()))
                    {
                        throw new UnauthorizedAccessException(request.Resource);
                    }
                }

                _logger.Error(x);
                return default(T);
            }
        }

        /// <summary>
        /// Returns " [server: name]" for a non-blank X-Midatra-Server header and an empty string
        /// otherwise; a null response also yields the empty string. For a header value "node-2" the
        /// log suffix is " [server: node-2]".
        /// </summary>
        private static string ServerTag(RestResponse response) =>
            response?.Headers
                   ?.FirstOrDefault(h => string.Equals(h.Name, ServerHeaderName, StringComparison.OrdinalIgnoreCase))?.Value?.ToString() is string s && !string.IsNullOrWhiteSpace(s)
                ? $" [server: {s}]"
                : string.Empty;

        /// <summary>
        /// Runs through CompatibilityInterceptor before the body is deserialized, on the
        /// ExecuteAsync and ExecuteRawAsync paths. It does not change the response; it only logs
        /// and may raise OnCommunicationError.
        /// </summary>
        private void BeforeDeserialize(RestResponse response)
        {
            if (LogRequests)
            {
                _logger.Info($"Response {response.StatusCode} for {response.Request?.Resource}{ServerTag(response)}");
            }

            // 200, 201 and 401 are not logged as errors here; a 401 is left to the retry policy.
            if (response.StatusCode != HttpStatusCode.OK &&
                response.StatusCode != HttpStatusCode.Created &&
                response.StatusCode != HttpStatusCode.Unauthorized)
            {
                _logger.Error(response.ErrorException, $"Received {response.StatusCode} status code for {response.Request?.Resource}{ServerTag(response)}");
            }

            // network related errors
            var possibleErrorCodes = new List<HttpStatusCode>()
            {
                HttpStatusCode.BadRequest,
                HttpStatusCode.Unauthorized,
                HttpStatusCode.NotFound,
                HttpStatusCode.InternalServerError
            };
            // Fires for a 503, for any WebException, or for an HttpRequestException whose status
            // is not in the list. For example, a 502 carrying an HttpRequestException fires it,
            // but a 404 does not. A 400, 401, 404 or 500 counts as a server answer rather than a
            // connectivity problem.
            if (response.StatusCode == HttpStatusCode.ServiceUnavailable || 
                response.ErrorException is WebException || 
                (response.ErrorException is HttpRequestException && !possibleErrorCodes.Contains(response.StatusCode)))
            {
                OnCommunicationError?.Invoke();
            }
        }

        /// <summary>
        /// Sign-in variant: it logs any ErrorException whatever the status and never raises
        /// OnCommunicationError, so a failed login is not reported as a connectivity problem.
        /// </summary>
        private void BeforeAuthDeserialize(RestResponse response)
        {
            if (LogRequests)
            {
                _logger.Info($"Response {response.StatusCode} for {response.Request?.Resource}{ServerTag(response)}");
            }

            if (response.ErrorException != null)
            {
                _logger.Error(response.ErrorException, $"Received {response.StatusCode} status code for {response?.Request?.Resource}{ServerTag(response)}");
            }
        }

        /// <summary>
        /// In this class only Authenticate calls it, while holding the lock. It sets no
        /// authenticator, has no retry and returns response.Data whatever the status. Any exception
        /// becomes default(T).
        /// </summary>
        private async Task<T> ExecuteAuth<T>(RestRequest request)
        {
            try
            {
                request.Interceptors = new List<Interceptor>()
                {
                    new CompatibilityInterceptor() { OnBeforeDeserialization = BeforeAuthDeserialize }
                };

                if (LogRequests)
                {
                    _logger.Info($"Request: {_restClient.BuildUri(request)}");
                }

                var response = await _restClient.ExecuteAsync<T>(request);

                return response.Data;
            }
            catch (Exception x)
            {
                _logger.Error(x);
                return default(T);
            }
        }

        /// <summary>
        /// Byte-array counterpart of ExecuteAndAuthenticateIfNeeded, with the same single refresh
        /// and resend after a 401. Returns null for a 404, for failures and when the retry is
        /// abandoned. Unlike the typed path, contextName here leaves out the base URL.
        /// </summary>
        private async Task<byte[]> DownloadDataAndAuthenticateIfNeeded(RestRequest request)
        {
            var contextName = $"{request.Method} {request.Resource}";

            try
            {
                var policyResult = await _requestPolicy.ExecuteAndCaptureAsync(context => DownloadData(request), new Context(contextName));

                var result = policyResult.Result;
                if (result == null)
                {
                    _logger.Error($"Request returned NULL response! ({contextName})");
                }
                else
                {
                    _logger.Debug($"Request successful ({contextName})");
                }
                return result;
            }
            catch (Exception x)
            {
                _logger.Error(x, $"Request exception ({contextName})");
                return null;
            }
        }
        /// <summary>
        /// Attaches the authenticator but no interceptor, so BeforeDeserialize does not run and
        /// OnCommunicationError is never raised for downloads. A 404 returns null; every other
        /// status except 401 returns the raw body, so a 500 still returns whatever bytes it
        /// carried.
        /// </summary>
        private async Task<byte[]> DownloadData(RestRequest request)
        {
            request.Authenticator = _authenticator;
            try
            {
                if (LogRequests)
                {
                    _logger.Info($"Request: {_restClient.BuildUri(request)}");
                }

                var response = await _restClient.ExecuteAsync(request);

                if (LogRequests)
                {
                    _logger.Info($"Response {response.StatusCode} for {request.Resource}{ServerTag(response)}");
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new UnauthorizedAccessException(request.Resource);
                }

                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }

                return response.RawBytes;
            }
            catch (UnauthorizedAccessException x)
            {
                throw x;
            }
            catch (Exception x)
            {
                if (x is HttpRequestException)
                {
                    if (x.Message.Contains(HttpStatusCode.Unauthorized.ToString()))
                    {
                        throw new UnauthorizedAccessException(request.Resource);
                    }
                }
                _logger.Error(x);
                return null;
            }
        }

        /// <summary>
        /// Untyped overload for callers that need the status and raw bytes, such as GetConfigImage.
        /// It uses the same policy and logging as the generic overload and returns null where that
        /// one returns default.
        /// </summary>
        private async Task<RestResponse> ExecuteAndAuthenticateIfNeeded(RestRequest request)
        {
            var contextName = $"{request.Method} {_restClient.Options.BaseUrl}/{request.Resource}";

            try
            {
                var policyResult = await _requestPolicy.ExecuteAndCaptureAsync(context => ExecuteAsync(request), new Context(contextName));
                var result = policyResult.Result;
                if (result == null)
                {
                    _logger.Error($"Request returned NULL response! ({contextName})");
                }
                else if (LogRequests)
                {
                    _logger.Info($"Request successful ({contextName})");
                }
                else
                {
                    _logger.Debug($"Request successful ({contextName})");
                }
                return result;
            }
            catch (Exception x)
            {
                _logger.Error(x, $"Request exception ({contextName})");
                return null;
            }
        }

        /// <summary>
        /// Same steps as ExecuteAsync&lt;T&gt; but returns the whole RestResponse, so any status
        /// other than 401 passes through for the caller to check.
        /// </summary>
        private async Task<RestResponse> ExecuteAsync(RestRequest request)
        {
            try
            {
                request.Authenticator = _authenticator;
                request.Interceptors = new List<Interceptor>()
                {
                    new CompatibilityInterceptor() { OnBeforeDeserialization = BeforeDeserialize }
                };

                if (LogRequests)
                {
                    _logger.Info($"Request: {_restClient.BuildUri(request)}");
                }

                var response = await _restClient.ExecuteAsync(request);

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new UnauthorizedAccessException(request.Resource);
                }

                return response;
            }
            catch( UnauthorizedAccessException x )
            {
                throw x;
            }
            catch (Exception x)
            {
                if (x is HttpRequestException)
                {
                    if (x.Message.Contains(HttpStatusCode.Unauthorized.ToString()))
                    {
                        throw new UnauthorizedAccessException(request.Resource);
                    }
                }

                _logger.Error(x);
                return null;
            }
        }

        /// <summary>
        /// Sends once with no retry policy: a 401 is not converted, and the method returns
        /// response.Data as it is. Every exception, UnauthorizedAccessException included, is logged
        /// and becomes default(T).
        /// </summary>
        private async Task<T> ExecuteRawAsync<T>(RestRequest request)
        {
            try
            {
                request.Authenticator = _authenticator;
                request.Interceptors = new List<Interceptor>()
                {
                    new CompatibilityInterceptor() { OnBeforeDeserialization = BeforeDeserialize }
                };

                if (LogRequests)
                {
                    _logger.Info($"Request: {_restClient.BuildUri(request)}");
                }

                var response = await _restClient.ExecuteAsync<T>(request);

                if (LogRequests)
                {
                    _logger.Info($"Response {response.StatusCode} for {request.Resource}{ServerTag(response)}");
                }

                return response.Data;
            }
            catch (Exception x)
            {
                _logger.Error(x);
                return default(T);
            }
        }

        /// <summary>
        /// When MinimizeJson is set, the compact response type is fetched and expanded with
        /// ToFullResponse; a null response stays null.
        /// </summary>
        public async Task<GetDevicesResponse> GetDevices(GetDevicesRequest devicesRequest)
        {
            var request = new RestRequest("devices/v1/get-devices", Method.Post);
            request.AddJsonBody(devicesRequest);
            GetDevicesResponse responseFull;
            if (devicesRequest.MinimizeJson)
            {
                var responseMin = await ExecuteAndAuthenticateIfNeeded<GetDevicesResponseMin>(request);
                responseFull = responseMin == null ? null : responseMin.ToFullResponse();
            }
            else
            {
                responseFull = await ExecuteAndAuthenticateIfNeeded<GetDevicesResponse>(request);
            }
            // Fills blank names from other entries in the same list. DisplayName falls back to
            // Name. A blank FacilityName takes the first non-blank name found for the same
            // FacilityId, or the id as text, and the choice is cached per id; OrganizationName
            // works the same way. Example: devices A and B both have FacilityId 5, A named "North"
            // and B blank, so B becomes "North"; a device with FacilityId 7 and no named peer
            // becomes "7".
            if (devicesRequest.RemoveRedundantNames && responseFull != null && responseFull.Devices?.Count > 0)
            {
                var facilityDictionary = new Dictionary<int, string>();
                var organizationDictionary = new Dictionary<int, string>();
                foreach (var device in responseFull.Devices)
                {
                    if (string.IsNullOrEmpty(device.DisplayName))
                    {
                        device.DisplayName = device.Name;
                    }
                    if (string.IsNullOrEmpty(device.FacilityName))
                    {
                        // The dictionary only remembers ids already resolved for a blank entry;
                        // devices that already have a name never consult it.
                        if (facilityDictionary.ContainsKey(device.FacilityId))
                        {
                            device.FacilityName = facilityDictionary[device.FacilityId];
                        }
                        else
                        {
                            // Add cannot meet a duplicate key, because this branch runs only after
                            // ContainsKey returned false for the same id.
                            device.FacilityName = responseFull.Devices.FirstOrDefault(d => d.FacilityId == device.FacilityId && !string.IsNullOrEmpty(d.FacilityName))?.FacilityName ?? device.FacilityId.ToString();
                            facilityDictionary.Add(device.FacilityId, device.FacilityName);
                        }
                    }
                    if (string.IsNullOrEmpty(device.OrganizationName))
                    {
                        if (organizationDictionary.ContainsKey(device.OrganizationId))
                        {
                            device.OrganizationName = organizationDictionary[device.OrganizationId];
                        }
                        else
                        {
                            device.OrganizationName = responseFull.Devices.FirstOrDefault(d => d.OrganizationId == device.OrganizationId && !string.IsNullOrEmpty(d.OrganizationName))?.OrganizationName ?? device.OrganizationId.ToString();
                            organizationDictionary.Add(device.OrganizationId, device.OrganizationName);
                        }
                    }
                }
            }

            return responseFull;
        }

        /// <summary>
        /// Sent as PUT through the retry path, unlike most calls here, which use POST.
        /// </summary>
        public async Task<UpdateDeviceInfoResponse> UpdateDeviceInfo(UpdateDeviceInfoRequest devicesRequest)
        {
            var request = new RestRequest("devices/v1/update-device-info", Method.Put);
            request.AddJsonBody(devicesRequest);

            var response = await ExecuteAndAuthenticateIfNeeded<UpdateDeviceInfoResponse>(request);

            return response;
        }

        public async Task<List<EpcrInfo>> GetEpcrFieldInfos(GetEpcrFieldInfosRequest request)
        {
            var restRequest = new RestRequest("epcr/v1/get-field-infos", Method.Post);
            restRequest.AddJsonBody(request);

            var response = await ExecuteAndAuthenticateIfNeeded<List<EpcrInfo>>(restRequest);

            return response;
        }

        public async Task<EpcrFieldsResponse> GetEpcrFields(GetEpcrFieldsRequest request)
        {
            var restRequest = new RestRequest("epcr/v1/get-fields", Method.Post);
            restRequest.AddJsonBody(request);

            var response = await ExecuteAndAuthenticateIfNeeded<EpcrFieldsResponse>(restRequest);

            return response;
        }

        /// <summary>
        /// Binary download through the refresh-and-resend path; null means not found or any
        /// failure.
        /// </summary>
        public async Task<byte[]> GetEpcrAttachment(GetEpcrAttachmentRequest request)
        {
            var restRequest = new RestRequest("epcr/v1/get-attachment", Method.Post);
            restRequest.AddJsonBody(request);

            var response = await DownloadDataAndAuthenticateIfNeeded(restRequest);
            return response;
        }

        public async Task<GetFormTemplateResponse> GetFormTemplate(GetFormTemplateRequest templateRequest)
        {
            var request = new RestRequest("forms/v1/get-template", Method.Post);
            request.AddJsonBody(templateRequest);

            var response = await ExecuteAndAuthenticateIfNeeded<GetFormTemplateResponse>(request);

            return response;
        }

        public async Task<List<PatientRecordInfo>> GetPatientRecordInfos(GetPatientRecordInfosRequest infoRequest)
        {
            var request = new RestRequest("telemetry/lifenet/v1/get-patient-record-infos", Method.Post);
            request.AddJsonBody(infoRequest);

            var response = await ExecuteAndAuthenticateIfNeeded<List<PatientRecordInfo>>(request);
            return response;
        }

        public async Task<PatientRecord> GetPatientRecord(GetPatientRecordRequest recordRequest)
        {
            var request = new RestRequest("telemetry/lifenet/v1/get-patient-record", Method.Post);
            request.AddJsonBody(recordRequest);

            var response = await ExecuteAndAuthenticateIfNeeded<PatientRecord>(request);
            return response;
        }

        /// <summary>
        /// Liveness check sent with no authenticator, no interceptor and no retry; it returns true
        /// only for a 200. Any exception, including one from a null client, is logged and returns
        /// false.
        /// </summary>
        public async Task<bool> GetHealth()
        {
            var request = new RestRequest("telemetry/lifenet/v1/_health", Method.Get);
            try
            {
                var response = await _restClient.ExecuteAsync(request);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    _logger.Error(response.ErrorException, $"Received {response.StatusCode} status code for health request.");
                }
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error getting health response.");
                return false;
            }
        }

        public async Task<StopUnopenedMessageReminderResponse> StopUnopenedMessageReminders(StopUnopenedMessageRemindersRequest stopRequest)
        {
            var request = new RestRequest("messages/v1/stop-unopened-message-reminders", Method.Post);
            request.AddJsonBody(stopRequest);

            var response = await ExecuteAndAuthenticateIfNeeded<StopUnopenedMessageReminderResponse>(request);

            return response;
        }

        public async Task<List<MessageInfo>> SendMessages(List<MessageInfo> messages)
        {
            var request = new RestRequest("messages/v1/send-messages", Method.Post);
            request.AddJsonBody(messages);

            var response = await ExecuteAndAuthenticateIfNeeded<List<MessageInfo>>(request);

            return response;
        }

        public async Task<List<MessageInfo>> UploadAttachment(FileAttachment attachment)
        {
            var request = new RestRequest("attachments/v1/upload", Method.Post);
            // The body is the raw bytes. The UploadIds header joins FileIds with commas, so ids 3
            // and 8 become "3,8", and an empty FileIds list gives an empty header value.
            request.AddBody(attachment.BinaryData, ContentType.Plain);
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("UploadIds", string.Join(",", attachment.FileIds));

            var response = await ExecuteAndAuthenticateIfNeeded<List<MessageInfo>>(request);

            return response;
        }

        public async Task<byte[]> DownloadAttachment(DownloadAttachmentRequest downloadAttachmentRequest)
        {
            var request = new RestRequest("attachments/v1/download", Method.Post);
            request.AddJsonBody(downloadAttachmentRequest);

            var response = await DownloadDataAndAuthenticateIfNeeded(request);
            return response;
        }

        public async Task<List<MessageStatus>> GetMessageStatuses(List<MessageStatus> messages)
        {
            var request = new RestRequest("messages/v1/get-message-statuses", Method.Post);
            request.AddJsonBody(messages);

            var response = await ExecuteAndAuthenticateIfNeeded<List<MessageStatus>>(request);

            return response;
        }

        public async Task<List<MessageInfo>> GetUnopenedMessages(UnopenedMessagesRequest unopenedMessagesRequest)
        {
            var request = new RestRequest("messages/v1/unopened-messages", Method.Post);
            request.AddJsonBody(unopenedMessagesRequest);

            var response = await ExecuteAndAuthenticateIfNeeded<List<MessageInfo>>(request);

            return response;
        }

        public async Task<List<MessageStatus>> UpdateMessageStatuses(List<MessageStatus> messages)
        {
            var request = new RestRequest("messages/v1/update-message-statuses", Method.Put);
            request.AddJsonBody(messages);

            var response = await ExecuteAndAuthenticateIfNeeded<List<MessageStatus>>(request);

            return response;
        }

        public async Task<Get12LeadInfosResponse> Get12LeadInfos(Get12LeadInfosRequest request)
        {
            var restRequest = new RestRequest("telemetry/zentevik/v1/get-12-lead-infos", Method.Post);
            restRequest.AddJsonBody(request);

            return await ExecuteAndAuthenticateIfNeeded<Get12LeadInfosResponse>(restRequest);
        }

        public async Task<Get12LeadResponse> Get12Lead(Get12LeadRequest request)
        {
            var restRequest = new RestRequest("telemetry/zentevik/v1/get-12-lead", Method.Post);
            restRequest.AddJsonBody(request);

            return await ExecuteAndAuthenticateIfNeeded<Get12LeadResponse>(restRequest);
        }

        public async Task<SetSettingsResponse> SetSettings(SetSettingsRequest settingsRequest)
        {
            var request = new RestRequest("settings/v1/set-settings", Method.Post);
            request.AddJsonBody(settingsRequest);

            var response = await ExecuteAndAuthenticateIfNeeded<SetSettingsResponse>(request);

            return response;
        }

        public async Task<GetSettingsResponse> GetSettings(GetSettingsRequest settingsRequest)
        {
            var request = new RestRequest("settings/v1/get-settings", Method.Post);
            request.AddJsonBody(settingsRequest);

            var response = await ExecuteAndAuthenticateIfNeeded<GetSettingsResponse>(request);

            return response;
        }

        public async Task<DeleteSettingsResponse> DeleteSettings(DeleteSettingsRequest settingsRequest)
        {
            var request = new RestRequest("settings/v1/delete-settings", Method.Post);
            request.AddJsonBody(settingsRequest);

            var response = await ExecuteAndAuthenticateIfNeeded<DeleteSettingsResponse>(request);

            return response;
        }

        /// <summary>
        /// GET with no body. As with the other calls, a null result means the request failed or the
        /// retry was abandoned.
        /// </summary>
        public async Task<SdkCredentials> GetSdkCredentials()
        {
            var request = new RestRequest("settings/v2/sdk-credentials", Method.Get);
            var response = await ExecuteAndAuthenticateIfNeeded<SdkCredentials>(request);

            return response;
        }

        public async Task<ZoomToken> GetZoomAccessTokens()
        {
            var request = new RestRequest("v1/zoom/user-tokens", Method.Get);
            var response = await ExecuteAndAuthenticateIfNeeded<ZoomToken>(request);

            return response;
        }

        public async Task<ZoomMeeting> CreateZoomMeeting(List<ZoomCallee> callees)
        {
            var request = new RestRequest("v1/zoom/create-meeting", Method.Post);
            request.AddJsonBody(callees);

            var response = await ExecuteAndAuthenticateIfNeeded<ZoomMeeting>(request);

            return response;
        }

        /// <summary>
        /// Each create-meeting variant posts to a different route version. Only the v4 route puts
        /// the version after the area segment, and only it takes a request object instead of a
        /// callee list.
        /// </summary>
        public async Task<ZoomMeeting> CreateZoomMeetingWithPooledUsers(List<ZoomCallee> callees)
        {
            var request = new RestRequest("v2/zoom/create-meeting", Method.Post);
            request.AddJsonBody(callees);

            var response = await ExecuteAndAuthenticateIfNeeded<ZoomMeeting>(request);

            return response;
        }

        public async Task<ZoomMeeting> CreateZoomMeetingWithPooledUsersV2(List<ZoomCallee> callees)
        {
            var request = new RestRequest("v3/zoom/create-meeting", Method.Post);
            request.AddJsonBody(callees);

            var response = await ExecuteAndAuthenticateIfNeeded<ZoomMeeting>(request);

            return response;
        }

        public async Task<ZoomMeeting> CreateZoomMeetingV4(CreateZoomMeetingRequest createZoomMeetingRequest)
        {
            var request = new RestRequest("zoom/v4/create-meeting", Method.Post);
            request.AddJsonBody(createZoomMeetingRequest);

            var response = await ExecuteAndAuthenticateIfNeeded<ZoomMeeting>(request);

            return response;
        }

        /// <summary>
        /// Returns false when the call failed at any stage, because a null response collapses to
        /// false through the null-conditional and the coalesce.
        /// </summary>
        public async Task<bool> EndZoomMeeting(ulong meetingId)
        {
            var request = new RestRequest("v1/zoom/end-meeting", Method.Post);
            request.AddJsonBody(new EndZoomMeetingRequest() { MeetingId = meetingId});

            var response = await ExecuteAndAuthenticateIfNeeded<EndZoomMeetingResponse>(request);

            return response?.Success ?? false;
        }

        public async Task<bool> JoinZoomMeeting(long meetingId)
        {
            var request = new RestRequest("v1/zoom/join-meeting", Method.Post);
            request.AddJsonBody(new JoinZoomMeetingRequest() { MeetingId = meetingId});

            var response = await ExecuteAndAuthenticateIfNeeded<JoinZoomMeetingResponse>(request);

            return response?.Success ?? false;
        }

        public async Task<bool> AddToZoomMeeting(long meetingId, List<ZoomCallee> callees)
        {
            var request = new RestRequest("v1/zoom/add-to-meeting", Method.Post);
            request.AddJsonBody(new AddToZoomMeetingRequest() { MeetingId = meetingId, Callees = callees });

            var response = await ExecuteAndAuthenticateIfNeeded<AddToZoomMeetingResponse>(request);

            return response?.Success ?? false;
        }

        public async Task<HasActiveHostedConferenceResponse> HasActiveHostedConference()
        {
            var request = new RestRequest("v1/zoom/has-active-hosted-conference", Method.Get);
            var response = await ExecuteAndAuthenticateIfNeeded<HasActiveHostedConferenceResponse>(request);
            return response;
        }
    }
}
