/*
 * Exposes a remote REST API as typed async methods, using RestSharp for HTTP, a JWT token for
 * authentication and a Polly policy for retries. Most endpoint methods build a RestRequest and
 * hand it to ExecuteAndAuthenticateIfNeeded, which runs ExecuteAsync inside _requestPolicy.
 * ExecuteAsync turns a 401 into UnauthorizedAccessException; the policy then calls Authenticate
 * again with the stored username and password and retries once. Authenticate has to succeed before
 * requests carry a token, because it is the only method that gives _authenticator a non-null
 * value, and each attempt reads that field. Failures are logged and come back as null or default
 * instead of being thrown, and OnCommunicationError is raised from a deserialization hook when the
 * server looks unreachable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VelnoTor.Authentication;
using VelnoTor.Config;
using VelnoTor.Credentials;
using VelnoTor.Devices;
using VelnoTor.Forms;
using VelnoTor.Helpers;
using VelnoTor.Lifenet;
using VelnoTor.Messages;
using VelnoTor.Zentevik;
using VelnoTor.Settings;
using VelnoTor.Zoom;
using Newtonsoft.Json;
using NLog;
using Polly;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Interceptors;
using RestSharp.Serializers;
using RestSharp.Serializers.NewtonsoftJson;

namespace VelnoTor
{
    public class MidatraService : IMidatraService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Latest JWT from Authenticate. It is null before any login, after UnAuthenticate, and
        /// after an authentication that returned no token or threw.
        /// </summary>
        private string _token;
        /// <summary>
        /// Username and password are stored only after a Password or License login, so the retry
        /// policy can log in again without the caller; UnAuthenticate clears them.
        /// </summary>
        private string _username;
        private string _password;
        /// <summary>
        /// Copied onto each request by ExecuteAsync and DownloadData on every attempt. It stays
        /// null until a Password or License login, so requests made before that go out without a
        /// token.
        /// </summary>
        private IAuthenticator _authenticator;
        /// <summary>
        /// Built once in the constructor and shared by every AuthenticateIfNeeded wrapper, so they
        /// all use the same single re-authentication retry.
        /// </summary>
        private readonly AsyncPolicy _requestPolicy;
        /// <summary>
        /// Set by InitRestClient. If the base URL cannot be turned into a Uri, it is left
        /// unassigned, which means null after the constructor or after UnAuthenticate.
        /// </summary>
        private RestClient _restClient;
        
        /// <summary>
        /// Read by InitRestClient as the user agent when not empty. It has to be assigned before
        /// the client is built, because the options cannot change afterwards.
        /// </summary>
        private readonly string Client;
        private readonly IWebProxy Proxy;
        
        /// <summary>
        /// Result of the latest login attempt. This includes the synthetic error responses built by
        /// ValidateLogin and Authenticate, so callers can read an error code even when no request
        /// was sent; it is null after an exception or UnAuthenticate.
        /// </summary>
        public AuthenticateResponse AuthenticateResponse { get; private set; }

        /// <summary>
        /// Returns true when a usable token exists afterwards. The retry policy also calls it with
        /// skipAuthenticationIfTokenExists set to false, so that the token the server just rejected
        /// is replaced even if it still looks valid locally.
        /// </summary>
        public async Task<bool> Authenticate(string username, string password, bool skipAuthenticationIfTokenExists = true)
        {
            if (!ValidateLogin(username, password))
            {
                return false;
            }
            
            // The short path is taken only when the stored token is not empty and TokenHelper
            // accepts it for this same username. A different username therefore always triggers a
            // new login request.
            if (skipAuthenticationIfTokenExists && !String.IsNullOrEmpty(_token) && TokenHelper.IsTokenValid(_token, username))
            {
                _logger.Debug($"Skipping authentication, because valid token already exists for '{username}'");

                return true;
            }
            
            // Sent through ExecuteAuth rather than the retry wrapper. It carries no authenticator,
            // and a 401 here is not turned into a retry, which avoids re-authenticating from
            // inside authentication.
            RestRequest request = new RestRequest("v2/authenticate", Method.Post);
            request.AddJsonBody(new { username, password });
            
            try
            {
                AuthenticateResponse = await ExecuteAuth<AuthenticateResponse>(request);

                if (AuthenticateResponse == null)
                {
                    _logger.Error($"Error getting JWT token from e-Bridge Service for '{username}'. AuthenticateResponse returned NULL");
                }

                // A null response and a response without a token both end in the empty-token
                // branch below, so both return false.
                _token = AuthenticateResponse?.Token;
                
                if (_token == null)
                {
                    //empty token, no errors set
                    if (AuthenticateResponse?.Errors == null)
                    {
                        AuthenticateResponse = new AuthenticateResponse
                        {
                            Errors = new List<VelnoTor.Shared.Error>
                            {
                                new VelnoTor.Shared.Error
                                {
                                    Code = Shared.ErrorCode.UnExpectedError
                                }
                            }
                        };
                    }

                    _logger.Error($"Error getting JWT token from e-Bridge Service for '{username}'. Token is empty.");
                    
                    return false;
                }
                
                // Credentials and the authenticator are stored only for these two login types. For
                // any other type the token is kept, but the previous username, password and
                // authenticator stay as they were.
                if (AuthenticateResponse?.LoginType == VelnoTor.LoginType.Password || AuthenticateResponse?.LoginType == VelnoTor.LoginType.License)
                {
                    _username = username;
                    _password = password;
                    _authenticator = new JwtAuthenticator(_token);
                }

                // If GetExpirationTime yields null, the null-conditional makes the time part of
                // the message empty instead of throwing.
                _logger.Info("Success getting JWT token from e-Bridge Service (expires on: " + TokenHelper.GetExpirationTime(_token)?.ToString("G") + " UTC)");

                return true;
            }
            catch (Exception ex)
            {
                // Any exception clears the token and the response but leaves the stored
                // credentials and authenticator untouched.
                _logger.Error(ex, $"Error getting JWT token from e-Bridge Service for '{username}'");

                //reset current token on error
                _token = null;
                
                AuthenticateResponse = null;
                
                return false;
            }
        }
        
        /// <summary>
        /// Clears all login state so later requests go out without a token, and the retry policy
        /// has no username to log in again with, so it aborts.
        /// </summary>
        public void UnAuthenticate()
        {
            //clear auth information
            _token = null;
            _username = null;
            _password = null;
            _authenticator = null;
            AuthenticateResponse = null;
            
            //force recreation of rest client
            //workaround because of https://github.com/restsharp/RestSharp/issues/1365
            _restClient = null;
            // Builds a new client from the same ServerType, Client and Proxy. If that fails,
            // _restClient stays null, because it was cleared just above.
            InitRestClient();
            
            _logger.Info("Cleared e-Bridge Service JWT token and reinit rest client.");
        }

        /// <summary>
        /// Only the username is checked. A null, empty or whitespace username sets an InvalidLogin
        /// error response and stops Authenticate before any request is sent.
        /// </summary>
        private bool ValidateLogin(string username, string password)
        {
            //username is required
            if (string.IsNullOrWhiteSpace(username))
            {
                AuthenticateResponse = new AuthenticateResponse()
                {
                    Errors = new()
                    {
                        new VelnoTor.Shared.Error
                        {
                            Code = Shared.ErrorCode.InvalidLogin
                        }
                    }
                };
            
                _logger.Warn("Can not authenticate user with empty credentials.");
            
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The config request is sent as a JSON body; on any failure after retry the result is
        /// null.
        /// </summary>
        public async Task<GetConfigResponse> GetConfig(GetConfigRequest configRequest)
        {
            RestRequest request = new RestRequest("configs/v1/get-config", Method.Post);
            request.AddJsonBody(configRequest);

            return await ExecuteAndAuthenticateIfNeeded<GetConfigResponse>(request);
        }
        
        /// <summary>
        /// Returns true only for a 200 response, in which case the raw bytes overwrite the file at
        /// savePath. A null response, caused by an exception or a failed retry, gives false; an
        /// error while writing the file is not caught here and reaches the caller.
        /// </summary>
        public async Task<bool> GetConfigImage(int imageId, string savePath)
        {
            RestRequest request = new RestRequest($"file/v1/config-images/{imageId}", Method.Get);
            
            RestResponse response = await ExecuteAndAuthenticateIfNeeded(request);

            if (response?.StatusCode == HttpStatusCode.OK)
            {
                File.WriteAllBytes(savePath, response.RawBytes);

                return true;
            }
            
            return false;
        }

        public ServerType ServerType { get; }
        
        public Action OnCommunicationError { get; set; }
        
        /// <summary>
        /// The order matters. ServerType, Client and Proxy are read by InitRestClient, so they are
        /// assigned first; the policy is built last and only runs later, when a request is made.
        /// </summary>
        public MidatraService(ServerType serverType = ServerType.Undefined, string client = null, IWebProxy proxy = null)
        {   
            ServerType = serverType;

            Client = client;
            Proxy = proxy;
            
            InitRestClient();
            
            // Retries once, and only on UnauthorizedAccessException. Polly runs this callback
            // between the first and second attempt, so a request is tried at most twice: for
            // example 401, log in again, then retry, and a second 401 ends the call with a default
            // result.
            _requestPolicy = Policy.Handle<UnauthorizedAccessException>().RetryAsync(1, async (ex, retryCount, context) =>
            {
                _logger.Error(ex,$"Unauthenticated request ({context.OperationKey}) (attempt #{retryCount}). Will retry after authenticating.");
                
                // Throwing here stops the retry. The wrappers then return default or null and log
                // the OperationKey they passed in as the context name.
                if (!String.IsNullOrEmpty(_username))
                {
                    //try to authenticate again, to get a new valid token
                    if (await Authenticate(_username, _password, false) == false)
                    {
                        throw new UnauthorizedAccessException("Aborting request retry, due to failed authentication (" + context.OperationKey + ")");
                    }
                }
                else
                {
                    throw new UnauthorizedAccessException("Aborting request retry, due to empty user authentication (" + context.OperationKey + ")");
                }
            });
        }

        /// <summary>
        /// Builds the one shared client. Every request method uses it, and UnAuthenticate calls
        /// this again to replace it.
        /// </summary>
        private void InitRestClient()
        {
            string baseUrl = GetBaseUrl(ServerType);

            // The "/api" suffix is added only to a real host. Undefined keeps the empty string,
            // new Uri throws, and the catch below logs it.
            if (!String.IsNullOrEmpty(baseUrl))
            {
                baseUrl += "/api";
            }
            
            try
            {
                //updated to RestSharp 107.3.1, settings can not be changed after client was created
                var clientOptions = new RestClientOptions(new Uri(baseUrl))
                {
                    ThrowOnDeserializationError = true,
                    Proxy = Proxy
                };
                
                if (!String.IsNullOrEmpty(Client))
                    clientOptions.UserAgent = Client;
                
                // The F digits print up to seven fraction digits and drop trailing zeros, so a
                // value on a whole second has no fraction part; T and Z are written as literal
                // characters.
                JsonSerializerSettings jsonSettings = new JsonSerializerSettings
                {
                    DateFormatString = "yyyy-MM-ddTHH:mm:ss.FFFFFFFZ",
                    //workaround to send empty fields as NULL in json, needed because SDK server send empty fields as empty-string and 
                    //e-Bridge have own default values, that would be ignored with ""
                    NullValueHandling = NullValueHandling.Ignore //includes removing empty tokens
                };

                // Newtonsoft replaces the default serializer so the settings above apply to every
                // request body and typed response.
                _restClient = new RestClient(clientOptions, configureSerialization: s => s.UseNewtonsoftJson(jsonSettings));
                
                //dns recheck for high availability
                ServicePointManager.DnsRefreshTimeout = 120 * 1000; //try to refresh dns every 2 minutes
                ServicePointManager.FindServicePoint(new Uri(baseUrl)).ConnectionLeaseTimeout = 120 * 1000; //close connections every 2 minutes
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error InitRestClient BaseUrl:" + baseUrl + "!");
            }
        }

        /// <summary>
        /// Maps each known ServerType to a fixed base address. Undefined and any unlisted value
        /// give an empty string, which InitRestClient cannot parse.
        /// </summary>
        private static string GetBaseUrl(ServerType serverType)
        {
            switch (serverType)
            {
                case ServerType.Production:
                    return "https://api.telemed.example";
                case ServerType.Primary:
                    return "https://primary.telemed.example";
                case ServerType.Secondary:
                    return "https://failover.telemed.example";
                case ServerType.Staging:
                    return "https://staging.telemed.example";
                case ServerType.Development:
                    return "https://development.telemed.example";
                case ServerType.Localhost:
                    return "http://localhost:63803";
                case ServerType.Local:
                    return "http://local.telemed.example";
                case ServerType.Undefined:
                default:
                    return "";
            }
        }
        
        public bool LogRequests { get; set; }

        /// <summary>
        /// Runs ExecuteAsync&lt;T&gt; under the retry policy. ExecuteAndCaptureAsync captures a
        /// final failure instead of throwing it, and its Result is then default, so the caller gets
        /// default (null for reference types) whether the call failed or the retry was aborted.
        /// </summary>
        private async Task<T> ExecuteAndAuthenticateIfNeeded<T>(RestRequest request)
        {
            // Becomes the Polly OperationKey through the Context, so retry and abort messages name
            // the method and full URL, for example "Post <base>/configs/v1/get-config".
            var contextName = $"{request.Method} {_restClient.Options.BaseUrl}/{request.Resource}";

            try
            {
                T result = (await _requestPolicy.ExecuteAndCaptureAsync<T>(context => ExecuteAsync<T>(request), new Context(contextName))).Result;

                // A null here covers a real empty body as well as a captured failure, because both
                // reach this point as default.
                if (result == null)
                {
                    _logger.Error("Request returned NULL response! (" + contextName + ")");
                }
                else if (LogRequests)
                {
                    _logger.Info("Request successful (" + contextName + ")");
                }
                else
                {
                    _logger.Debug("Request successful (" + contextName + ")");
                }

                return result;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Request exception (" + contextName + ")");

                return default;
            }
        }

        /// <summary>
        /// A single attempt. It maps authentication failures to UnauthorizedAccessException so the
        /// policy can re-authenticate, and turns every other error into a logged default, which is
        /// not retried.
        /// </summary>
        private async Task<T> ExecuteAsync<T>(RestRequest request)
        {
            // Assigned on each attempt rather than once, so the second attempt uses the new
            // JwtAuthenticator created by the re-authentication in the retry callback.
            request.Authenticator = _authenticator;

            // Replaced on every attempt so that at most one hook is attached. Its
            // BeforeDeserialize is what raises OnCommunicationError.
            request.Interceptors = new List<Interceptor>
            {
                new CompatibilityInterceptor { OnBeforeDeserialization = BeforeDeserialize }
            };
            
            //try to execute request
            try
            {
                if (LogRequests)
                {
                    _logger.Info($"Request: {_restClient.BuildUri(request)}");
                }
                
                RestResponse<T> response = await _restClient.ExecuteAsync<T>(request);
                
                //check for unauthenticated response
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    //token was based to expired, not valid for user
                    throw new UnauthorizedAccessException(request.Resource);
                }

                // Data is default when the body was empty or the status carried no deserialized
                // content.
                return response.Data;
            }
            catch (UnauthorizedAccessException ex)
            {
                //rethrow
                throw ex;
            }
            catch (Exception ex)
            {
                // A 401 can also arrive as an HttpRequestException whose message contains the text
                // "Unauthorized". That case is mapped to the same exception so it is retried as
                // well.
                if (ex is HttpRequestException)
                {
                    //check for authentication error
                    if (ex.Message.Contains(HttpStatusCode.Unauthorized.ToString()))
                    {
                        throw new UnauthorizedAccessException(request.Resource);
                    }
                }

                _logger.Error(ex);
                
                return default;
            }
        }
        
        /// <summary>
        /// Same flow as the generic wrapper, but it returns the whole RestResponse, so callers such
        /// as GetConfigImage can check the status code and raw bytes themselves.
        /// </summary>
        private async Task<RestResponse> ExecuteAndAuthenticateIfNeeded(RestRequest request)
        {
            var contextName = $"{request.Method} {_restClient.Options.BaseUrl}/{request.Resource}";

            try
            {
                // A captured failure gives a null Result, which is logged below as a NULL
                // response.
                RestResponse result = (await _requestPolicy.ExecuteAndCaptureAsync<RestResponse>(context => ExecuteAsync(request), new Context(contextName))).Result;

                if (result == null)
                {
                    _logger.Error("Request returned NULL response! (" + contextName + ")");
                }
                else if (LogRequests)
                {
                    _logger.Info("Request successful (" + contextName + ")");
                }
                else
                {
                    _logger.Debug("Request successful (" + contextName + ")");
                }
                
                return result;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Request exception (" + contextName + ")");

                return null;
            }
        }
        /// <summary>
        /// Untyped twin of ExecuteAsync&lt;T&gt;. The only difference is that it returns the
        /// response itself rather than Data, or null after a non-authentication error.
        /// </summary>
        private async Task<RestResponse> ExecuteAsync(RestRequest request)
        {
            request.Authenticator = _authenticator;

            request.Interceptors = new List<Interceptor>
            {
                new CompatibilityInterceptor { OnBeforeDeserialization = BeforeDeserialize }
            };
            
            //try to execute request
            try
            {
                if (LogRequests)
                {
                    _logger.Info($"Request: {_restClient.BuildUri(request)}");
                }

                RestResponse response = await _restClient.ExecuteAsync(request);
                
                //check for unauthenticated response
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    //token was based to expired, not valid for user
                    throw new UnauthorizedAccessException(request.Resource);
                }

                return response;
            }
            catch (UnauthorizedAccessException ex)
            {
                //rethrow
                throw ex;
            }
            catch (Exception ex)
            {
                if (ex is HttpRequestException)
                {
                    //check for authentication error
                    if (ex.Message.Contains(HttpStatusCode.Unauthorized.ToString()))
                    {
                        throw new UnauthorizedAccessException(request.Resource);
                    }
                }

                _logger.Error(ex);
                
                return null;
            }
        }

        /// <summary>
        /// Runs inside RestSharp before typed deserialization. It logs unexpected statuses and
        /// decides whether the failure looks like the server being unreachable.
        /// </summary>
        private void BeforeDeserialize(RestResponse response)
        {
            // 200 and 201 count as success. 401 is left out because ExecuteAsync turns it into a
            // retry, so it would only add noise here.
            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created && response.StatusCode != HttpStatusCode.Unauthorized)
            {
                _logger.Error(response.ErrorException, $"Received {response.StatusCode} status code for {response.Request?.Resource}");
            }
            
            //when the server is down or unreachable (and we are not in a 404 we should not react to because it wouldn't be 404 then)
            List<HttpStatusCode> serverErrors = new List<HttpStatusCode>
            {
                HttpStatusCode.BadRequest,
                HttpStatusCode.Unauthorized,
                HttpStatusCode.NotFound
            };
            
            // A 503 or a WebException always fires the callback. An HttpRequestException fires it
            // only when the status is not 400, 401 or 404: for example a 404 carrying an
            // HttpRequestException stays silent, while a 500 with the same exception fires.
            if (response.StatusCode == HttpStatusCode.ServiceUnavailable || response.ErrorException is WebException || (response.ErrorException is HttpRequestException && !serverErrors.Contains(response.StatusCode)))
            {
                OnCommunicationError?.Invoke();
            }
        }
        
        /// <summary>
        /// Hook used only during login. It logs transport or deserialization errors and never
        /// raises OnCommunicationError.
        /// </summary>
        private void BeforeAuthDeserialize(RestResponse response)
        {
            if (response.ErrorException != null)
            {
                _logger.Error(response.ErrorException, $"Received {response.StatusCode} status code for {response?.Request?.Resource}");
            }
        }
        
        /// <summary>
        /// Sends the request with no authenticator, no retry and no mapping of a 401. Any
        /// exception, including a deserialization error, is logged and returned as default, which
        /// Authenticate treats as a missing token.
        /// </summary>
        private async Task<T> ExecuteAuth<T>(RestRequest request)
        {
            request.Interceptors = new List<Interceptor>
            {
                new CompatibilityInterceptor { OnBeforeDeserialization = BeforeAuthDeserialize }
            };
            
            //try to execute request
            try
            {
                if (LogRequests)
                {
                    _logger.Info($"Request: {_restClient.BuildUri(request)}");
                }
                
                return (await _restClient.ExecuteAsync<T>(request)).Data;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                
                return default;
            }
        }

        /// <summary>
        /// Retry wrapper for binary downloads. Its context name leaves out the base URL, and it
        /// logs success only at Debug level.
        /// </summary>
        private async Task<byte[]> DownloadDataAndAuthenticateIfNeeded(RestRequest request)
        {
            var contextName = $"{request.Method} {request.Resource}";

            try
            {
                // A failed or aborted retry shows up here as a null array, the same as a 404 from
                // DownloadData.
                byte[] data = (await _requestPolicy.ExecuteAndCaptureAsync<byte[]>(context => DownloadData(request), new Context(contextName))).Result;

                if (data == null)
                {
                    _logger.Error("Request returned NULL response! (" + contextName + ")");
                }
                else
                {
                    _logger.Debug("Request successful (" + contextName + ")");
                }

                return data;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Request exception (" + contextName + ")");

                return null;
            }
        }

        /// <summary>
        /// Same authentication handling as ExecuteAsync, but no interceptor is attached, so
        /// downloads never raise OnCommunicationError.
        /// </summary>
        private async Task<byte[]> DownloadData(RestRequest request)
        {
            request.Authenticator = _authenticator;

            //try to execute request
            try
            {
                if (LogRequests)
                {
                    _logger.Info($"Request: {_restClient.BuildUri(request)}");
                }
                
                RestResponse response = await _restClient.ExecuteAsync(request);
                
                //check for unauthenticated response
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    //token was based to expired, not valid for user
                    throw new UnauthorizedAccessException(request.Resource);
                }

                // A missing file gives null without an exception, so the caller cannot tell it
                // apart from a failed request.
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }
                
                // Any other status, including server errors, returns whatever raw bytes came back.
                return response.RawBytes;
            }
            catch (UnauthorizedAccessException ex)
            {
                //Rethrow
                throw ex;
            }
            catch (Exception ex)
            {
                if (ex is HttpRequestException)
                {
                    //check for authentication error
                    if (ex.Message.Contains(HttpStatusCode.Unauthorized.ToString()))
                    {
                        throw new UnauthorizedAccessException(request.Resource);
                    }
                }

                _logger.Error(ex);
                
                return null;
            }
        }

        /// <summary>
        /// Fetches devices, either in a compact form expanded by ToFullResponse or in full form. It
        /// then fills in empty names when asked, so every device has display, facility and
        /// organization names.
        /// </summary>
        public async Task<GetDevicesResponse> GetDevices(GetDevicesRequest devicesRequest)
        {
            RestRequest request = new RestRequest("devices/v1/get-devices", Method.Post);
            request.AddJsonBody(devicesRequest);

            GetDevicesResponse result;
            // In the compact path, a null result from the wrapper stays null because of the
            // null-conditional call.
            if (devicesRequest.MinimizeJson)
            {
                GetDevicesResponseMin min = await ExecuteAndAuthenticateIfNeeded<GetDevicesResponseMin>(request);
                result = min?.ToFullResponse();
            }
            else
            {
                result = await ExecuteAndAuthenticateIfNeeded<GetDevicesResponse>(request);
            }
            

            // Name filling runs only when it is requested and at least one device came back; a
            // null list or an empty list is returned unchanged.
            if (devicesRequest.RemoveRedundantNames && result != null && result.Devices?.Count > 0)
            {
                //fill empty device names, with value
                Dictionary<int, string> knownFacilities = new Dictionary<int, string>();
                Dictionary<int, string> knownOrganizations = new Dictionary<int, string>();

                foreach (var device in result.Devices)
                {
                    // An empty DisplayName falls back to Name, which may itself be empty.
                    if (String.IsNullOrEmpty(device.DisplayName))
                    {
                        device.DisplayName = device.Name;
                    }
                
                    //copy facility name from other devices of the same facility
                    if (String.IsNullOrEmpty(device.FacilityName))
                    {
                        // Each FacilityId is resolved at most once and then cached. For example,
                        // if devices A and B share FacilityId 5, A has no name and B is called
                        // "North", then A also gets "North", and later unnamed devices with 5 read
                        // it from the cache.
                        if (knownFacilities.ContainsKey(device.FacilityId))
                        {
                            device.FacilityName = knownFacilities[device.FacilityId];
                        }
                        else
                        {
                            // The search covers the whole list, including devices after the
                            // current one, so a name given later in the list still counts.
                            Device d = result.Devices.FirstOrDefault(d => d.FacilityId == device.FacilityId && !String.IsNullOrEmpty(d.FacilityName));
                            // When no device with this id has a name, the id itself is used, for
                            // example "5", so the field is never left empty.
                            device.FacilityName = d?.FacilityName ?? device.FacilityId.ToString();
                            
                            knownFacilities.Add(device.FacilityId, device.FacilityName);
                        }
                    }
                
                    //copy organization name from other devices of the same organization
                    if (String.IsNullOrEmpty(device.OrganizationName))
                    {
                        // Organizations follow the same cache-then-search rule as facilities,
                        // keyed by OrganizationId.
                        if (knownOrganizations.ContainsKey(device.OrganizationId))
                        {
                            device.OrganizationName = knownOrganizations[device.OrganizationId];
                        }
                        else
                        {
                            Device d = result.Devices.FirstOrDefault(d => d.OrganizationId == device.OrganizationId && !String.IsNullOrEmpty(d.OrganizationName));
                            device.OrganizationName = d?.OrganizationName ?? device.OrganizationId.ToString();
                        
                            knownOrganizations.Add(device.OrganizationId, device.OrganizationName);
                        }
                    }
                }
            }

            return result;
        }
        
        public async Task<UpdateDeviceInfoResponse> UpdateDeviceInfo(UpdateDeviceInfoRequest devicesRequest)
        {
            RestRequest request = new RestRequest("devices/v1/update-device-info", Method.Patch);
            request.AddJsonBody(devicesRequest);

            return await ExecuteAndAuthenticateIfNeeded<UpdateDeviceInfoResponse>(request);
        }

        public async Task<GetFormTemplateResponse> GetFormTemplate(GetFormTemplateRequest templateRequest)
        {
            RestRequest request = new RestRequest("forms/v1/get-template", Method.Post);
            request.AddJsonBody(templateRequest);

            return await ExecuteAndAuthenticateIfNeeded<GetFormTemplateResponse>(request);
        }

        public async Task<List<PatientRecordInfo>> GetPatientRecordInfos(GetPatientRecordInfosRequest infoRequest)
        {
            RestRequest request = new RestRequest("telemetry/lifenet/v1/get-patient-record-infos", Method.Post);
            request.AddJsonBody(infoRequest);

            return await ExecuteAndAuthenticateIfNeeded<List<PatientRecordInfo>>(request);
        }
        
        public async Task<PatientRecord> GetPatientRecord(GetPatientRecordRequest recordRequest)
        {
            RestRequest request = new RestRequest("telemetry/lifenet/v1/get-patient-record", Method.Post);
            request.AddJsonBody(recordRequest);
            
            return await ExecuteAndAuthenticateIfNeeded<PatientRecord>(request);
        }

        /// <summary>
        /// Checks service health directly on the client, without the retry policy or an
        /// authenticator. It returns true only for a 200 response and turns every failure or
        /// exception into a logged false.
        /// </summary>
        public async Task<bool> GetHealth()
        {
            RestRequest request = new RestRequest("telemetry/lifenet/v1/_health", Method.Get);
            //no body add needed

            try
            {
                RestResponse response = await _restClient.ExecuteAsync(request);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    _logger.Error(response.ErrorException, $"Received {response.StatusCode} status code for health request.");
                }
                
                return (response.StatusCode == HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error getting health response.");

                return false;
            }
        }

        public async Task<StopUnopenedMessageReminderResponse> StopUnopenedMessageReminders(StopUnopenedMessageRemindersRequest stopRequest)
        {
            RestRequest request = new RestRequest("messages/v1/stop-unopened-message-reminders", Method.Post);
            request.AddJsonBody(stopRequest);

            return await ExecuteAndAuthenticateIfNeeded<StopUnopenedMessageReminderResponse>(request);
        }

        public async Task<List<MessageInfo>> SendMessages(List<MessageInfo> messages)
        {
            RestRequest request = new RestRequest("messages/v1/send-messages", Method.Post);
            request.AddJsonBody(messages);

            return await ExecuteAndAuthenticateIfNeeded<List<MessageInfo>>(request);
        }

        /// <summary>
        /// Sends the attachment bytes as the request body and reads the result as a list of message
        /// infos.
        /// </summary>
        public async Task<List<MessageInfo>> UploadAttachment(FileAttachment attachment)
        {
            RestRequest request = new RestRequest("attachments/v1/upload", Method.Post);
            request.AddBody(attachment.BinaryData, ContentType.Plain);
            request.AddHeader("Content-Type", "application/json");
            // The target ids travel in a header as one comma-separated string, for example FileIds
            // 3 and 7 become "3,7"; an empty list gives an empty header value.
            request.AddHeader("UploadIds", string.Join(",", attachment.FileIds));

            return await ExecuteAndAuthenticateIfNeeded<List<MessageInfo>>(request);
        }

        /// <summary>
        /// Returns the file bytes, or null for a 404 or any failure, through the download wrapper.
        /// </summary>
        public async Task<byte[]> DownloadAttachment(DownloadAttachmentRequest downloadAttachmentRequest)
        {
            RestRequest request = new RestRequest("attachments/v1/download", Method.Post);
            request.AddJsonBody(downloadAttachmentRequest);

            return await DownloadDataAndAuthenticateIfNeeded(request);
        }

        public async Task<List<MessageStatus>> GetMessageStatuses(List<MessageStatus> messages)
        {
            RestRequest request = new RestRequest("messages/v1/get-message-statuses", Method.Post);
            request.AddJsonBody(messages);

            return await ExecuteAndAuthenticateIfNeeded<List<MessageStatus>>(request);
        }

        public async Task<List<MessageInfo>> GetUnopenedMessages(UnopenedMessagesRequest unopenedMessagesRequest)
        {
            RestRequest request = new RestRequest("messages/v1/unopened-messages", Method.Post);
            request.AddJsonBody(unopenedMessagesRequest);

            return await ExecuteAndAuthenticateIfNeeded<List<MessageInfo>>(request);
        }

        public async Task<List<MessageStatus>> UpdateMessageStatuses(List<MessageStatus> messages)
        {
            RestRequest request = new RestRequest("messages/v1/update-message-statuses", Method.Patch);
            request.AddJsonBody(messages);

            return await ExecuteAndAuthenticateIfNeeded<List<MessageStatus>>(request);
        }

        public async Task<Get12LeadInfosResponse> Get12LeadInfos(Get12LeadInfosRequest request)
        {
            RestRequest restRequest = new RestRequest("telemetry/zentevik/v1/get-12-lead-infos", Method.Post);
            restRequest.AddJsonBody(request);

            return await ExecuteAndAuthenticateIfNeeded<Get12LeadInfosResponse>(restRequest);
        }

        public async Task<Get12LeadResponse> Get12Lead(Get12LeadRequest request)
        {
            RestRequest restRequest = new RestRequest("telemetry/zentevik/v1/get-12-lead", Method.Post);
            restRequest.AddJsonBody(request);

            return await ExecuteAndAuthenticateIfNeeded<Get12LeadResponse>(restRequest);
        }

        public async Task<SetSettingsResponse> SetSettings(SetSettingsRequest settingsRequest)
        {
            RestRequest request = new RestRequest("settings/v1/set-settings", Method.Post);
            request.AddJsonBody(settingsRequest);

            return await ExecuteAndAuthenticateIfNeeded<SetSettingsResponse>(request);
        }
        
        public async Task<GetSettingsResponse> GetSettings(GetSettingsRequest settingsRequest)
        {
            RestRequest request = new RestRequest("settings/v1/get-settings", Method.Post);
            request.AddJsonBody(settingsRequest);

            return await ExecuteAndAuthenticateIfNeeded<GetSettingsResponse>(request);
        }
        
        public async Task<DeleteSettingsResponse> DeleteSettings(DeleteSettingsRequest settingsRequest)
        {
            RestRequest request = new RestRequest("settings/v1/delete-settings", Method.Post);
            request.AddJsonBody(settingsRequest);

            return await ExecuteAndAuthenticateIfNeeded<DeleteSettingsResponse>(request);
        }

        public async Task<SdkCredentials> GetSdkCredentials()
        {
            RestRequest request = new RestRequest("settings/v2/sdk-credentials", Method.Get);

            return await ExecuteAndAuthenticateIfNeeded<SdkCredentials>(request);
        }

        public async Task<ZoomToken> GetZoomAccessTokens()
        {
            RestRequest request = new RestRequest("v1/zoom/user-tokens", Method.Get);

            return await ExecuteAndAuthenticateIfNeeded<ZoomToken>(request);
        }

        /// <summary>
        /// The meeting-creation methods differ only in endpoint path and body type; each returns
        /// null on failure.
        /// </summary>
        public async Task<ZoomMeeting> CreateZoomMeeting(List<ZoomCallee> callees)
        {
            RestRequest request = new RestRequest("v1/zoom/create-meeting", Method.Post);

            request.AddJsonBody(callees);

            return await ExecuteAndAuthenticateIfNeeded<ZoomMeeting>(request);
        }

        public async Task<ZoomMeeting> CreateZoomMeetingWithPooledUsers(List<ZoomCallee> callees)
        {
            RestRequest request = new RestRequest("v2/zoom/create-meeting", Method.Post);

            request.AddJsonBody(callees);

            return await ExecuteAndAuthenticateIfNeeded<ZoomMeeting>(request);
        } 
        
        public async Task<ZoomMeeting> CreateZoomMeetingWithPooledUsersV2(List<ZoomCallee> callees)
        {
            RestRequest request = new RestRequest("v3/zoom/create-meeting", Method.Post);

            request.AddJsonBody(callees);

            return await ExecuteAndAuthenticateIfNeeded<ZoomMeeting>(request);
        }

        public async Task<ZoomMeeting> CreateZoomMeetingV4(CreateZoomMeetingRequest createZoomMeetingRequest)
        {
            RestRequest request = new RestRequest("zoom/v4/create-meeting", Method.Post);

            request.AddJsonBody(createZoomMeetingRequest);

            return await ExecuteAndAuthenticateIfNeeded<ZoomMeeting>(request);
        }

        /// <summary>
        /// Returns the server's Success flag; a null response after a failure or an aborted retry
        /// counts as false.
        /// </summary>
        public async Task<bool> EndZoomMeeting(ulong meetingId)
        {
            RestRequest request = new RestRequest("v1/zoom/end-meeting", Method.Post);

            EndZoomMeetingRequest endZoomMeetingRequest = new EndZoomMeetingRequest()
            {
                MeetingId = meetingId
            };
            
            request.AddJsonBody(endZoomMeetingRequest);

            EndZoomMeetingResponse endZoomMeetingResponse = await ExecuteAndAuthenticateIfNeeded<EndZoomMeetingResponse>(request);

            return endZoomMeetingResponse?.Success ?? false;
        }

        /// <summary>
        /// Same pattern as EndZoomMeeting. Its meeting id is a signed long rather than the unsigned
        /// id used for ending.
        /// </summary>
        public async Task<bool> JoinZoomMeeting(long meetingId)
        {
            RestRequest request = new RestRequest("v1/zoom/join-meeting", Method.Post);

            JoinZoomMeetingRequest joinZoomMeetingRequest = new JoinZoomMeetingRequest()
            {
                MeetingId = meetingId
            };

            request.AddJsonBody(joinZoomMeetingRequest);

            JoinZoomMeetingResponse joinZoomMeetingResponse = await ExecuteAndAuthenticateIfNeeded<JoinZoomMeetingResponse>(request);
            
            return joinZoomMeetingResponse?.Success ?? false;
        }

        /// <summary>
        /// Sends the meeting id together with the callee list in one body and reports false when no
        /// response came back.
        /// </summary>
        public async Task<bool> AddToZoomMeeting(long meetingId, List<ZoomCallee> callees)
        {
            RestRequest request = new RestRequest("v1/zoom/add-to-meeting", Method.Post);

            AddToZoomMeetingRequest addToZoomMeetingRequest = new AddToZoomMeetingRequest()
            {
                MeetingId = meetingId,
                Callees = callees
            };

            request.AddJsonBody(addToZoomMeetingRequest);

            AddToZoomMeetingResponse addToZoomMeetingResponse = await ExecuteAndAuthenticateIfNeeded<AddToZoomMeetingResponse>(request);

            return addToZoomMeetingResponse?.Success ?? false;
        }
    }

}
