/*
 * Wraps the case server's REST API for the workflow client: authentication, templates, cases, case
 * events, attachments, mute and view statuses, one-time links and device alert statuses. Public
 * methods build a RestSharp request for a resource relative to "{baseUrl}/api". Most of them send
 * it through ExecuteAndRetryOnAuthFailure, which calls ExecuteAsync, turns HTTP 401 into
 * UnauthorizedAccessException, logs in once more with the account AuthService holds, and repeats
 * the request. The shared state is the RestClient, which is rebuilt whenever AuthService reports a
 * login, and the JWT authenticator, which the authenticate methods replace and ExecuteAsync
 * attaches to each request just before sending. Most failures are logged and reported as null,
 * false, an empty list or an empty string rather than thrown.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Service.Dtos;
using Telranor.Utilities;
using Telranor.Helpers.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using NLog;
using Polly;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Case = Telranor.eNet.Workflow.Service.Dtos.Case;
using CaseEvent = Telranor.eNet.Workflow.Service.Dtos.CaseEvent;
using ContentType = RestSharp.ContentType;
using File = System.IO.File;
using Path = System.IO.Path;
using Template = Telranor.eNet.Workflow.Service.Dtos.Template;
using AttachmentEvent = Telranor.eNet.Workflow.Database.Entities.AttachmentEvent;

namespace Telranor.eNet.Workflow.Service
{
    internal class CaseServiceProxy
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Supplies the device ids for the user agent and the stored login used when a request
        /// needs re-authentication. The constructor subscribes to its AccountLoggedIn event.
        /// </summary>
        private readonly AuthService _authService;
        /// <summary>
        /// Replaced rather than changed by InitRestClient, so every request method uses whichever
        /// instance is current when it runs.
        /// </summary>
        private RestClient _restClient;
        /// <summary>
        /// Fixed root that DownloadAttachment writes into and checks each resolved file path
        /// against.
        /// </summary>
        private readonly string _downloadsDirectory;
        /// <summary>
        /// Set by AuthenticateAsync and AuthenticateWithToken and cleared by UnAuthenticate. While
        /// it is null, requests are sent without an authenticator.
        /// </summary>
        private IAuthenticator _authenticator;
        /// <summary>
        /// Base URI for the RestClient. Every resource string in this class is relative to it, for
        /// example "v1/case-info/7".
        /// </summary>
        private readonly string _serviceApiUrl;
        /// <summary>
        /// Counts retries after the first upload attempt, so UploadAttachment sends at most four
        /// requests.
        /// </summary>
        private const int RETRY_UPLOAD_COUNT = 3;

        /// <summary>
        /// Last token returned by the authenticate endpoint. Only AuthenticateAsync sets it.
        /// </summary>
        private string _token;

        /// <summary>
        /// When true, both ExecuteAsync overloads log each request URI at debug level before
        /// sending.
        /// </summary>
        public bool LogRequests { get; set; }

        /// <summary>
        /// Invoked only when a request still gets HTTP 401 after a successful re-login. A failed
        /// re-login does not invoke it.
        /// </summary>
        public Action ErrorAuthenticating;

        /// <summary>
        /// AuthService must already expose standard, parent and child accounts with devices,
        /// because the user agent built during construction reads all three device ids.
        /// </summary>
        public CaseServiceProxy(string baseUrl, AuthService authService)
        {
            _authService = authService;
            // Each login rebuilds the client so the user agent carries the new account's device
            // ids. The current authenticator is kept as it is.
            _authService.AccountLoggedIn += (account) =>
            {
                InitRestClient();
            };

            // Must be assigned before the first InitRestClient call, because the client's BaseUrl
            // is built from this field.
            _serviceApiUrl = $"{baseUrl}/api";
            InitRestClient();

            // Downloads folder under the directory returned by Paths.GetGdAppDataDirectory. It is
            // not created here.
            _downloadsDirectory = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Messenger", "Attachments", "Downloads");
        }

        /// <summary>
        /// Builds a new RestClient from the current settings: base URL, proxy and user agent. It
        /// runs once from the constructor and again after each login.
        /// </summary>
        private void InitRestClient()
        {
            var options = new RestClientOptions
            {
                BaseUrl = new Uri(_serviceApiUrl)
            };

            // The workflow setting chooses the proxy from the general settings. Otherwise the
            // system proxy is used, with the network credentials of the logged-on Windows user.
            if (Globals.Settings.Workflow.UseMidatraProxySettings)
            {
                options.Proxy = Globals.Settings.General.GetMidatraProxy();
            }
            else
            {
                // default to windows proxy
                options.Proxy = WebRequest.GetSystemWebProxy();
                options.Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
            }

            UpdateUserAgentString(options);

            _restClient = new RestClient(options);
        }

        /// <summary>
        /// Builds the User-Agent as "{user} {os}-{bits} {assembly version}". A null options object
        /// is ignored.
        /// </summary>
        private void UpdateUserAgentString(RestClientOptions options)
        {
            if (options == null) return;

            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            var accountDeviceId = _authService.StandardAccount.Device.Id;
            var parentDeviceId = _authService.ParentAccount.Device.Id;
            var childDeviceId = _authService.ChildAccount.Device.Id;
            // User part: the standard account's device id when it is nonzero. Otherwise it is
            // "parent-child", with "?" for a zero child id, and just "?" when all three ids are
            // zero. Example: standard 0, parent 12, child 0 gives "12-?", so a 64-bit OS yields
            // "12-? {os}-64 {version}".
            var userType = "?";
            if (accountDeviceId != 0)
            {
                userType = $"{accountDeviceId}";
            }
            else if (parentDeviceId != 0 || childDeviceId != 0)
            {
                userType = $"{parentDeviceId}-{(childDeviceId == 0 ? "?" : childDeviceId.ToString())}";
            }

            var osBits = Environment.Is64BitOperatingSystem ? "64" : "32";
            options.UserAgent = $"{userType} {Os.GetOs()}-{osBits} {version}";
        }

        #region Authentication

        /// <summary>
        /// Posts {username, password} as JSON and installs a JwtAuthenticator when the response
        /// carries a token. A missing token or any exception returns false and leaves the previous
        /// authenticator in place. The request goes straight to ExecuteAsync, so a 401 here lands
        /// in the catch below as an ordinary failure instead of starting another re-login.
        /// </summary>
        public async Task<bool> AuthenticateAsync(string username, string password)
        {
            var request = new RestRequest("v1/authenticate", Method.Post);
            request.AddJsonBody(new { username, password });

            try
            {
                var response = await ExecuteAsync<AuthenticateResponse>(request);
                _token = response?.Token;
                if (_token == null)
                {
                    _logger.Error($"Error getting authentication token!");
                    return false;
                }
                _authenticator = new JwtAuthenticator(_token);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error authenticating {username} with the case server!");
                return false;
            }
        }

        /// <summary>
        /// Checks a supplied access token by posting the username to the user-details endpoint with
        /// that token attached. It counts as success only when the deserialized response has a user
        /// name.
        /// </summary>
        public async Task<bool> AuthenticateWithToken(string username, string accessToken)
        {
            var request = new RestRequest("v1/user-details", Method.Post);
            request.AddJsonBody(new { username });

            try
            {
                // Set before the call because ExecuteAsync attaches _authenticator to the request.
                // It stays set whether or not the check succeeds.
                _authenticator = new JwtAuthenticator(accessToken);
                // Call endpoint to verify valid token
                var response = await ExecuteAsync<AuthenticateResponse>(request);
                if (response?.UserName == null)
                {
                    _logger.Error("Error authenticating with token with the case server!");
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error authenticating {username} with the case server!");
                return false;
            }
        }

        /// <summary>
        /// Drops the authenticator so later requests go out without one. _token keeps its last
        /// value and the client is not rebuilt.
        /// </summary>
        public void UnAuthenticate()
        {
            try
            {
                _authenticator = null;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error Unauthenticate the case server!");
            }
        }
        #endregion

        #region Templates

        /// <summary>
        /// Returns null when the request fails, including after a 401 that re-login cannot clear,
        /// because the retry wrapper then returns default.
        /// </summary>
        public async Task<List<TemplateInfo>> GetTemplateInfosAsync()
        {
            var request = new RestRequest("v1/case-template-infos", Method.Get);

            return await ExecuteAndRetryOnAuthFailure<List<TemplateInfo>>(request);
        }

        /// <summary>
        /// The optional revision adds path segments: guid "abc" with revision 3 requests
        /// "v1/case-templates/abc/revision/3". Without a revision those segments are left off.
        /// </summary>
        public async Task<Template> DownloadTemplateAsync(string guid, int? revision = null)
        {
            var url = $"v1/case-templates/{guid}";
            if (revision != null)
                url += $"/revision/{revision.Value}";

            var request = new RestRequest(url, Method.Get);

            try
            {
                var responseText = await ExecuteAndRetryOnAuthFailure(request);

                // DateParseHandling.None keeps date text as strings while the JSON is read, so
                // TemplateJsonConverter sees it as sent. DateTimeZoneHandling.Utc turns DateTime
                // values into UTC.
                var jsonSerializerSettings = new JsonSerializerSettings()
                {
                    DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                    DateParseHandling = DateParseHandling.None,
                    Converters = new List<JsonConverter>() { new TemplateJsonConverter() }
                };
                var response = JsonConvert.DeserializeObject<DownloadTemplateResponse>(responseText, jsonSerializerSettings);

                // Error code 0 means success. An empty body from the retry wrapper deserializes to
                // null, fails this test, and is logged with an empty error text.
                if (response?.Error.Code == 0)
                    return response.Template;

                _logger.Error($"Error downloading template ({url}). {response?.Error}");
                return null;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error downloading template ({url})");
                return null;
            }
        }

        #endregion

        #region Cases

        /// <summary>
        /// Optional segments are positional: device 7 with includeClosed false requests
        /// "v1/case-info/7/False", and a start time is appended after that. The time is written as
        /// given, with a literal trailing Z and no conversion, so it is expected to be UTC already.
        /// Given alone, it takes the segment where includeClosed would go.
        /// </summary>
        public async Task<List<CaseInfo>> DownloadCaseInfosAsync(int deviceId, bool? includeClosed = null, DateTime? startTime = null)
        {
            var resource = $"v1/case-info/{deviceId}";
            if (includeClosed != null)
                resource += $"/{includeClosed.Value}";
            if (startTime != null)
                resource += $"/{startTime.Value:yyyy-MM-ddTHH:mm:ssZ}";

            var request = new RestRequest(resource, Method.Get);

            return await ExecuteAndRetryOnAuthFailure<List<CaseInfo>>(request);
        }

        public async Task<Case> DownloadCaseAsync(int caseId)
        {
            // The raw text is fetched and deserialized here, instead of by RestSharp, so that
            // CaseEventJsonConverter and the UTC date settings apply.
            var url = $"v2/case-data/{caseId}";
            var request = new RestRequest(url, Method.Get);

            try
            {
                var responseText = await ExecuteAndRetryOnAuthFailure(request);
                var jsonSerializerSettings = new JsonSerializerSettings()
                {
                    DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                    DateParseHandling = DateParseHandling.None,
                    Converters = new List<JsonConverter>() { new CaseEventJsonConverter() }
                };
                var response = JsonConvert.DeserializeObject<DownloadCaseResponse>(responseText, jsonSerializerSettings);
                // When deserialization yields null, the exception raised here is handled by the
                // catch below, which logs it and returns null.
                if (response.Error.Code == 0)
                    return response.Case;

                _logger.Error($"Error downloading case ({url}). {response.Error}");
                return null;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error downloading case ({url})");
                return null;
            }
        }

        public async Task<UploadCaseResponse> UploadCaseAsync(Case caseDto)
        {
            var url = "v1/case-data/";
            var request = new RestRequest(url, Method.Post);
            // Uses camel-case property names and CaseEventJsonConverter, and sends the text as the
            // raw JSON body, so Newtonsoft rather than RestSharp decides the format sent.
            // Serialization runs outside the try, so an exception here reaches the caller.
            var body = JsonConvert.SerializeObject(caseDto, new JsonSerializerSettings()
            {
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                DateParseHandling = DateParseHandling.None,
                Converters = new List<JsonConverter>() { new CaseEventJsonConverter() },
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });
            request.AddParameter("application/json", body, ParameterType.RequestBody);

            try
            {
                var responseText = await ExecuteAndRetryOnAuthFailure(request);
                // Returns null for an empty body from the retry wrapper, because Newtonsoft yields
                // null for empty text.
                return JsonConvert.DeserializeObject<UploadCaseResponse>(responseText);
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error uploading case ({url})");
                return null;
            }
        }

        public async Task CancelNotificationReminders(int caseId)
        {
            // A GET on the case's open resource whose body is ignored. Errors are only logged, so
            // callers cannot tell whether the reminders were cancelled.
            var request = new RestRequest($"v1/case-data/open/{caseId}", Method.Get);
            try
            {
                _logger.Info($"Cancel case notification reminders for Case #{caseId}");
                await ExecuteAndRetryOnAuthFailure(request);
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error canceling case notification reminders for Case #{caseId}");
            }
        }

        // Events

        public async Task<DownloadCaseEventsResult> DownloadEventsAsync(int caseId, int? startEventId = null)
        {
            // With startEventId the resource gets one more segment: case 4 from event 10 is
            // "v2/case-events/4/10". Without it the segment is omitted.
            var url = $"v2/case-events/{caseId}";
            if (startEventId != null)
                url += $"/{startEventId.Value}";

            var request = new RestRequest(url, Method.Get);

            try
            {
                _logger.Info($"Download Case Events: CaseId:{caseId} StartEventId:{startEventId}");

                var responseText = await ExecuteAndRetryOnAuthFailure(request);

                var jsonSerializerSettings = new JsonSerializerSettings()
                {
                    DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                    DateParseHandling = DateParseHandling.None,
                    Converters = new List<JsonConverter>() { new CaseEventJsonConverter() }
                }; 
                var response = JsonConvert.DeserializeObject<DownloadCaseEventsResult>(responseText, jsonSerializerSettings);
                 
                if (response.Error.Code == 0)
                {
                    // Logs the received ids joined by "|", for example "10|11|12", or "null" when
                    // the list is missing, together with the total the server reports.
                    _logger.Info($"Downloaded Case #{caseId} Events: {response.CaseEvents?.Select(e => e.Id.ToString()).Join("|") ?? "null"}. Total Events: {response.TotalEventCount}");
                    return response;
                }

                _logger.Error($"Error downloading case events ({url}). {response.Error}");
                return null;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error downloading case events ({url})");
                return null;
            }
        }

        public async Task<DownloadCaseEventsResult> DownloadEventsAsync(int caseId, IEnumerable<int> eventIds)
        {
            // Joins the ids with commas into one path segment: case 4 with ids 3, 5 and 9 requests
            // "v2/case-events-by-ids/4/3,5,9". An empty sequence leaves that segment empty.
            var eventIdsParam = string.Join(",", eventIds);
            var url = $"v2/case-events-by-ids/{caseId}/{eventIdsParam}";

            var request = new RestRequest(url, Method.Get);

            try
            {
                _logger.Info($"Download Case Events: CaseId:{caseId} EventIds:{eventIdsParam}");

                var responseText = await ExecuteAndRetryOnAuthFailure(request);

                var jsonSerializerSettings = new JsonSerializerSettings()
                {
                    DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                    DateParseHandling = DateParseHandling.None,
                    Converters = new List<JsonConverter>() { new CaseEventJsonConverter() }
                };
                var response = JsonConvert.DeserializeObject<DownloadCaseEventsResult>(responseText, jsonSerializerSettings);

                if (response.Error.Code == 0)
                {
                    _logger.Info($"Downloaded Case #{caseId} Events: {response.CaseEvents?.Select(e => e.Id.ToString()).Join("|") ?? "null"}.");
                    return response;
                }

                _logger.Error($"Error downloading case events ({url}). {response.Error}");
                return null;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error downloading case events ({url})");
                return null;
            }
        }

        /// <summary>
        /// Returns an empty list when an exception is caught, but null when the body is empty,
        /// because Newtonsoft yields null for empty text.
        /// </summary>
        public async Task<List<int>> GetEventsIdsAsync(int caseId)
        {
            var url = $"v2/case-events-sync-ids/{caseId}";

            var request = new RestRequest(url, Method.Get);

            try
            {
                _logger.Info($"Get Case Events IDs for sync: CaseId:{caseId}");

                var responseText = await ExecuteAndRetryOnAuthFailure(request);

                return JsonConvert.DeserializeObject<List<int>>(responseText);
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error downloading case events ({url})");
                return new List<int>();
            }
        }

        public async Task<List<UploadCaseEventResponse>> UploadCaseEventsAsync(List<CaseEvent> eventDtos)
        {
            var url = "v1/case-events/";
            var request = new RestRequest(url, Method.Post);
            // Serialized the same way as UploadCaseAsync: camel case plus CaseEventJsonConverter.
            // All events go in one JSON array in a single request.
            var body = JsonConvert.SerializeObject(eventDtos, new JsonSerializerSettings()
            {
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                DateParseHandling = DateParseHandling.None,
                Converters = new List<JsonConverter>() { new CaseEventJsonConverter() },
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });
            request.AddParameter("application/json", body, ParameterType.RequestBody);

            try
            {
                var responseText = await ExecuteAndRetryOnAuthFailure(request);

                // Returns the server's list of upload results, or null when the body is empty or
                // anything throws.
                return JsonConvert.DeserializeObject<List<UploadCaseEventResponse>>(responseText);
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error uploading case events ({url})");
                return null;
            }
        }

        /// <summary>
        /// Fetches the file bytes and writes them under fileName in the downloads directory,
        /// returning the full path. It returns null when fileName is empty or any step fails. The
        /// RestClient is called directly, so a 401 is not retried and simply takes the non-OK path.
        /// </summary>
        public async Task<string> DownloadAttachment(int fileId, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;

            var file = Path.Combine(_downloadsDirectory, fileName);
            try
            {
                // Both paths are made absolute so ".." segments are resolved, and the root gets
                // exactly one trailing separator so a sibling such as "Downloads2" fails the
                // prefix test. Example: "..\x.txt" resolves into the Attachments folder, fails,
                // and is logged with null returned. Path.Combine returns a rooted fileName
                // unchanged, so an absolute name passes only when it lies inside the root.
                var downloadsRoot = Path.GetFullPath(_downloadsDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!Path.GetFullPath(file).StartsWith(downloadsRoot, StringComparison.OrdinalIgnoreCase))
                    throw new Exception($"File name resolves outside the downloads directory: {fileName}");

                var request = new RestRequest($"v1/attachment/{fileId}", Method.Get) { Authenticator = _authenticator };
                var response = await _restClient.ExecuteAsync(request);
                if (response?.StatusCode == HttpStatusCode.OK)
                {
                    // Overwrites any existing file with that name. If the directory is missing,
                    // this throws into the catch below.
                    File.WriteAllBytes(file, response.RawBytes);
                    return file;
                }

                if (response?.ErrorException != null)
                    _logger.Error(response.ErrorException, $"Case Service response error ({response.StatusCode} {_restClient.BuildUri(request)})");

                // Any non-OK status, 401 included, becomes an exception here so the catch logs it
                // together with the file details.
                throw new Exception($"Http status code: {response?.StatusCode}");
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error downloading file (fileId = {fileId}; fileName = {fileName}; downloadPath = {file}");
            }

            return null;
        }

        /// <summary>
        /// Synchronously uploads the local file with fileId and optional child headers under a
        /// Polly retry policy. It returns true only when the last attempt made gets HTTP 200, and
        /// false for an empty path or any failure.
        /// </summary>
        public bool UploadAttachment(AttachmentEvent addAttachmentEvent)
        {
            var attachmentPath = addAttachmentEvent.LocalPath;
            var fileId = addAttachmentEvent.FileId;
            if (string.IsNullOrEmpty(attachmentPath))
                return false;

            // Any non-OK status or thrown exception counts as a failure and is retried up to
            // RETRY_UPLOAD_COUNT times. The callback logs either the exception or the returned
            // status, because only one of the two is set for a given attempt.
            var retryPolicy = Policy
                .HandleResult<RestResponse>(r => r.StatusCode != HttpStatusCode.OK)
                .Or<Exception>()
                .Retry(RETRY_UPLOAD_COUNT, (result, retryCount, context) =>
                {
                    if (result.Exception != null)
                    {
                        _logger.Warn(result.Exception, $"Retry #{retryCount} upload case attachment due to response error.");
                    }
                    else
                    {
                        _logger.Warn($"Retry #{retryCount} upload case attachment due to response status: {result.Result.StatusCode}");
                    }
                });

            try
            {
                //Make the call
                var response = retryPolicy.Execute(() =>
                {
                    // The request is built inside the delegate so each attempt gets a fresh
                    // request with the file added again, and reads the authenticator current at
                    // that attempt.
                    var request = new RestRequest("v1/attachment", Method.Post) { Authenticator = _authenticator };
                    request.AddHeader("fileId", fileId.ToString());
                    // The child headers are added only when they have values. The device id is
                    // sent as its string form.
                    if (!string.IsNullOrEmpty(addAttachmentEvent.CreatedByChild))
                    {
                        request.AddHeader("createdByChild", addAttachmentEvent.CreatedByChild);
                    }
                    if (addAttachmentEvent.CreatedByChildDeviceId != null)
                    {
                        request.AddHeader("createdByChildDeviceId", addAttachmentEvent.CreatedByChildDeviceId.ToString());
                    }
                    request.AddFile(Path.GetFileName(attachmentPath), attachmentPath);
                    return _restClient.Execute(request);
                });

                // Once retries run out, the policy hands back the last non-OK response. If the
                // last attempt threw, Polly rethrows that exception into the catch below.
                if (response.StatusCode == HttpStatusCode.OK)
                    return true;

                _logger.Error($"Error uploading attachment after {RETRY_UPLOAD_COUNT} retries (path = {attachmentPath}; fileId = {fileId})");
                if (response.ErrorException != null)
                    _logger.Error(response.ErrorException, $"Case Service response error (status code = {response.StatusCode})");
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error uploading attachment after retries (path = {attachmentPath}; fileId = {fileId})");
            }

            return false;
        }

        public async Task<CaseMuteStatusResponse> UploadCaseMuteStatusesAsync(List<CaseMuteStatusRequest> caseMuteStatusRequest)
        {
            var request = new RestRequest($"v1/mute-statuses/", Method.Put);
            // Default serializer settings keep the DTO's own property casing, unlike the
            // camel-case bodies used for case and event uploads.
            var body = JsonConvert.SerializeObject(caseMuteStatusRequest);
            request.AddParameter("application/json", body, ParameterType.RequestBody);

            try
            {
                var responseText = await ExecuteAndRetryOnAuthFailure(request);

                return JsonConvert.DeserializeObject<CaseMuteStatusResponse>(responseText);
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error uploading case mute statuses!");
                return null;
            }

        }

        // One-Time Links

        public async Task<OneTimeLinkResponse> CreateOneTimeLinkAsync(int caseId)
        {
            // Posts with no body. DeleteOneTimeLinkAsync uses the same resource with DELETE. Both
            // return null on failure or an empty body.
            var request = new RestRequest($"v1/cases/{caseId}/one-time-links", Method.Post);
            try
            {
                var responseText = await ExecuteAndRetryOnAuthFailure(request);

                return JsonConvert.DeserializeObject<OneTimeLinkResponse>(responseText);
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error creating one-time link for case {caseId}");
                return null;
            }
        }

        public async Task<OneTimeLinkResponse> DeleteOneTimeLinkAsync(int caseId)
        {
            var request = new RestRequest($"v1/cases/{caseId}/one-time-links", Method.Delete);
            try
            {
                var responseText = await ExecuteAndRetryOnAuthFailure(request);

                return JsonConvert.DeserializeObject<OneTimeLinkResponse>(responseText);
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error revoking one-time links for case {caseId}");
                return null;
            }
        }

        public async Task<OneTimeLinkZoomStartResult> StartOneTimeLinkZoomAsync(int caseId)
        {
            var request = new RestRequest($"v1/cases/{caseId}/one-time-link-zoom/start", Method.Post);
            // AddJsonBody with an empty anonymous object sends "{}" as the JSON body.
            // EndOneTimeLinkZoomAsync does the same on the end resource.
            request.AddJsonBody(new { });
            try
            {
                var responseText = await ExecuteAndRetryOnAuthFailure(request);

                return JsonConvert.DeserializeObject<OneTimeLinkZoomStartResult>(responseText);
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error starting one-time-link zoom for case {caseId}");
                return null;
            }
        }

        public async Task<OneTimeLinkZoomEndResult> EndOneTimeLinkZoomAsync(int caseId)
        {
            var request = new RestRequest($"v1/cases/{caseId}/one-time-link-zoom/end", Method.Post);
            request.AddJsonBody(new { });
            try
            {
                var responseText = await ExecuteAndRetryOnAuthFailure(request);

                return JsonConvert.DeserializeObject<OneTimeLinkZoomEndResult>(responseText);
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error ending one-time-link zoom for case {caseId}");
                return null;
            }
        }

        // Case View Statuses

        public async Task<CaseViewStatusResponse> SetCaseViewStatus(int caseId, int deviceId, bool hasViewedLatest = true)
        {
            // The bool goes into the path as "True" or "False": case 4, device 7 gives
            // "v1/view-statuses/4/7/True".
            var request = new RestRequest($"v1/view-statuses/{caseId}/{deviceId}/{hasViewedLatest}", Method.Post);
            try
            {
                var responseText = await ExecuteAndRetryOnAuthFailure(request);
                return JsonConvert.DeserializeObject<CaseViewStatusResponse>(responseText);
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error setting case view status!");
                return null;
            }
        }

        public async Task<List<CaseViewStatus>> GetCaseViewStatuses(int caseId)
        {
            var url = $"v1/view-statuses/{caseId}";
            var request = new RestRequest(url, Method.Get);

            try
            {
                var responseText = await ExecuteAndRetryOnAuthFailure(request);
                var response = JsonConvert.DeserializeObject<CaseViewStatusResponse>(responseText);

                // The null-conditional makes a null response fail the code test and fall through
                // to the error log with empty error text.
                if (response?.Error.Code == 0)
                    return response.ViewStatuses;

                _logger.Error($"Error getting view statuses ({url}). {response?.Error}");
                return null;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error getting view statuses ({url})");
                return null;
            }
        }

        public async Task<List<DeviceStatus>> GetDeviceAlertsStatus(List<int> deviceIds)
        {
            var url = "v1/device-alerts-status/";
            var request = new RestRequest(url, Method.Post);
            // The device ids are posted as a bare JSON array, for example [1,2].
            var body = JsonConvert.SerializeObject(deviceIds);
            request.AddParameter("application/json", body, ParameterType.RequestBody);

            try
            {
                var responseText = await ExecuteAndRetryOnAuthFailure(request);
                var response = JsonConvert.DeserializeObject<DeviceStatusResponse>(responseText);

                // Success requires an Errors list that is present and empty. A missing list counts
                // as failure and logs empty error text.
                if (response?.Errors?.Count == 0)
                    return response.DeviceStatuses;

                _logger.Error($"Error getting alerts status ({url}). {response?.Errors?.FirstOrDefault()}");
                return null;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error getting alerts status ({url})");
                return null;
            }
        }

        public async Task<List<DeviceStatus>> SetDeviceAlertsStatus(int deviceId, bool areAlertsEnabled, DateTime? nextAlertStatusChange, bool untilNextSchedule = false)
        {
            var url = "v1/device-alerts-status/";
            var request = new RestRequest(url, Method.Put);
            // Builds one request item as a dictionary so the key names are sent exactly as
            // written. With untilNextSchedule true it sends untilNextScheduleChange and omits
            // nextAlertStatusChange. Otherwise nextAlertStatusChange is sent, as null when not
            // given. Example: device 5, disabled, no time gives
            // [{"deviceId":5,"areAlertsEnabled":false,"nextAlertStatusChange":null}].
            var dictionary = new Dictionary<string, object> { { "deviceId", deviceId }, { "areAlertsEnabled", areAlertsEnabled } };
            if (untilNextSchedule)
            {
                dictionary.Add("untilNextScheduleChange", untilNextSchedule);
            }
            else
            {
                dictionary.Add("nextAlertStatusChange", nextAlertStatusChange);
            }
            var body = JsonConvert.SerializeObject(new[] { dictionary });
            request.AddParameter("application/json", body, ParameterType.RequestBody);

            try
            {
                var responseText = await ExecuteAndRetryOnAuthFailure(request);
                var response = JsonConvert.DeserializeObject<DeviceStatusResponse>(responseText);

                if (response?.Errors?.Count == 0)
                    return response.DeviceStatuses;

                _logger.Error($"Error setting alerts status ({url}). {response?.Errors?.FirstOrDefault()}");
                return null;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error getting alerts status ({url})");
                return null;
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Runs the typed request. On the UnauthorizedAccessException that ExecuteAsync raises for
        /// HTTP 401, it logs in again once and repeats the same request. A second 401 invokes
        /// ErrorAuthenticating. A failed re-login or a second 401 ends with default(T), which is
        /// null for reference types.
        /// </summary>
        private async Task<T> ExecuteAndRetryOnAuthFailure<T>(RestRequest request) where T : new()
        {
            try
            {
                return await ExecuteAsync<T>(request);
            }
            catch (UnauthorizedAccessException)
            {
                _logger.Error("Error authenticating with the case server!  Retrying...");

                bool success;
                
                // The stored access token is used when one exists and no password is stored;
                // otherwise username and password are used. The account is read from AuthService
                // at this moment, not cached.
                if(!string.IsNullOrEmpty(_authService.LoggedInStandardOrParentAccount.User.AccessToken) 
                    &&  string.IsNullOrEmpty(_authService.LoggedInStandardOrParentAccount.User.Password))
                {
                    success = await AuthenticateWithToken(_authService.LoggedInStandardOrParentAccount.User.Username, _authService.LoggedInStandardOrParentAccount.User.AccessToken);
                }
                else
                {
                    success = await AuthenticateAsync(_authService.LoggedInStandardOrParentAccount.User.Username, _authService.LoggedInStandardOrParentAccount.User.Password);
                }
                if(success)
                {
                    try
                    {
                        // The same RestRequest object is sent again. ExecuteAsync first overwrites
                        // its Authenticator with the new one.
                        return await ExecuteAsync<T>(request);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        _logger.Error("Error retrying to authenticate with the case server!");
                        ErrorAuthenticating?.Invoke();
                    }
                }
            }

            return await Task.FromResult(default(T));
        }

        /// <summary>
        /// Same re-login flow as the typed overload, but it returns the raw body so callers can
        /// deserialize it with their own Newtonsoft settings. It returns string.Empty when nothing
        /// could be fetched.
        /// </summary>
        private async Task<string> ExecuteAndRetryOnAuthFailure(RestRequest request)
        {
            try
            {
                return await ExecuteAsync(request);
            }
            catch (UnauthorizedAccessException)
            {
                _logger.Error("Error authenticating with the case server!  Retrying...");

                var success = false;
                if (!string.IsNullOrEmpty(_authService.LoggedInStandardOrParentAccount.User.AccessToken)
                    && string.IsNullOrEmpty(_authService.LoggedInStandardOrParentAccount.User.Password))
                {
                    success = await AuthenticateWithToken(_authService.LoggedInStandardOrParentAccount.User.Username, _authService.LoggedInStandardOrParentAccount.User.AccessToken);

                }
                else
                {
                    success = await AuthenticateAsync(_authService.LoggedInStandardOrParentAccount.User.Username, _authService.LoggedInStandardOrParentAccount.User.Password);
                }
                if (success)
                {
                    try
                    {
                        return await ExecuteAsync(request);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        _logger.Error("Error retrying to authenticate with the case server!");
                        ErrorAuthenticating?.Invoke();
                    }
                }
            }

            return await Task.FromResult(string.Empty);
        }

        /// <summary>
        /// Attaches the current authenticator and lets RestSharp deserialize the body into T. HTTP
        /// 401 becomes UnauthorizedAccessException carrying the resource name. Other non-OK or
        /// empty responses are only logged, and response.Data is still returned, which may be
        /// default. Any other exception is logged and yields default(T).
        /// </summary>
        private async Task<T> ExecuteAsync<T>(RestRequest request)
        {
            try
            {
                //Authenticate
                request.Authenticator = _authenticator;

                if (LogRequests)
                {
                    _logger.Debug($"Request: {_restClient.BuildUri(request)}");
                }

                var response = await _restClient.ExecuteAsync<T>(request);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                    throw new UnauthorizedAccessException(request.Resource);

                if (response.StatusCode != HttpStatusCode.OK || response.Content == null)
                {
                    _logger.Warn($"{(response.Content == null ? "Case Service null response" : "Case Service response not OK")} Status Code: {response.StatusCode} Request: {request.Method} {_restClient.BuildUri(request)}");
                }

                if (response.ErrorException != null)
                    _logger.Error(response.ErrorException, $"Case Service response error ({response.StatusCode} {request.Method} {_restClient.BuildUri(request)})");

                return response.Data;
            }
            catch (UnauthorizedAccessException e)
            {
                // Rethrown so the catch-all below does not swallow it and the retry wrapper can
                // react to it.
                throw e;
            }
            catch (Exception e)
            {
                _logger.Error(e);
                return default(T);
            }
        }

        /// <summary>
        /// String counterpart of the typed ExecuteAsync, with the same authenticator, logging and
        /// 401 handling. It returns response.Content, or string.Empty when any exception other than
        /// UnauthorizedAccessException is caught.
        /// </summary>
        private async Task<string> ExecuteAsync(RestRequest request)
        {
            try
            {
                //Authenticate
                request.Authenticator = _authenticator;

                if (LogRequests)
                {
                    _logger.Debug($"Request: {_restClient.BuildUri(request)}");
                }

                var response = await _restClient.ExecuteAsync(request);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                    throw new UnauthorizedAccessException(request.Resource);

                if (response.StatusCode != HttpStatusCode.OK || response.Content == null)
                {
                    _logger.Warn($"{(response.Content == null ? "Case Service null response" : "Case Service response not OK")} Status Code: {response.StatusCode} Request: {request.Method} {_restClient.BuildUri(request)}");
                }

                if (response.ErrorException != null)
                    _logger.Error(response.ErrorException, $"Case Service response error ({response.StatusCode} {request.Method} {_restClient.BuildUri(request)})");

                // For non-OK statuses this may be an error body. Several callers deserialize it
                // and check the Error fields themselves.
                return response.Content;
            }
            catch (UnauthorizedAccessException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                _logger.Error(e);
                return string.Empty;
            }
        }

        #endregion
    }
}
