using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NLog;
using Polly;
using RestSharp;

namespace Telranor.eNet.Tracking.Mapbox;
/// <summary>
/// Failed requests are logged and return null or default rather than throwing to the caller.
/// </summary>
public class MapService : IMapService
{
    private readonly ICredentialService _credentialService;
    private readonly RestClient _restClient;
    private readonly AsyncPolicy _requestPolicy;

    /// <summary>
    /// Shared by all requests and replaced by the retry handler; null means credentials are fetched
    /// before the next request.
    /// </summary>
    private string _accessToken;
    /// <summary>
    /// Coordinate separators are written already encoded because they go into the resource path,
    /// not through a query parameter.
    /// </summary>
    private const string URL_ENCODED_COMMA = "%2C";
    private const string URL_ENCODED_SEMICOLON = "%3B";

    public MapService(ICredentialService credentialService)
        : this(credentialService, Globals.Settings.Tracking.MapServiceUrl)
    {
    }

    /// <summary>
    /// baseUrl is the map service's address (the setting Tracking.MapServiceUrl).
    /// </summary>
    public MapService(ICredentialService credentialService, string baseUrl)
    {
        _credentialService = credentialService;
        _restClient = new(
            new RestClientOptions
            {
                BaseUrl = new Uri(baseUrl)
            });

        // Exactly one retry, only for UnauthorizedAccessException; fresh credentials are fetched
        // first, and if none come back the handler throws so no second attempt is made.
        _requestPolicy = Policy.Handle<UnauthorizedAccessException>().RetryAsync(1, async (ex, retryCount, context) =>
        {
            _logger.Error(ex, $"Unauthenticated request ({context.OperationKey}) (attempt #{retryCount}). Will retry after authenticating.");

            var credentials = await _credentialService.GetCredentials();
            _accessToken = credentials?.AccessToken;
            if (_accessToken == null)
            {
                throw new UnauthorizedAccessException("Aborting request retry, due to failed authentication (" + context.OperationKey + ")");
            }
        });

        // Not awaited and its outcome is discarded; construction does not wait for this request.
        Task.Run(() => _restClient.ExecuteAsync(new RestRequest()));
    }

    public async Task<int?> GetRouteDurationInSeconds(DirectionsParameters @params)
    {
        var response = await GetDirections<DurationResponse>(@params);
        // Uses the first route only; the cast truncates, e.g. 754.9 seconds becomes 754. Null when
        // there is no response or no route.
        return response?.Routes?.Count > 0 ? (int?) response?.Routes[0]?.Duration : null;
    }

    public async Task<DirectionsResponse> GetDirections(DirectionsParameters @params)
    {
        // Changes the caller's object: IncludeRouteCoordinates stays true after this returns.
        @params.IncludeRouteCoordinates = true;
        return await GetDirections<DirectionsResponse>(@params);
    }

    /// Create a Request to retrieve directions for a trip.
    /// https://docs.mapbox.com/api/navigation/directions/#retrieve-directions
    /// "You can request results in either GeoJSON, encoded polyline, or encoded polyline with 6 decimal precision format. The default response is a JSON object."
    /// We use GeoJson format for the geometries.
    /// "Parameters
    /// alternatives - Whether to try to return alternative routes. Default is false.
    /// Note: Alternative routes are often useful, but have two potential drawbacks:
    /// * They can impact performance because they require additional processing.
    /// They are not guaranteed. For example, if there are no reasonable alternative
    ///  routes between the origin and the destination, there will be no alternatives.
    /// steps - Whether to return step-by-step directions. Default is false.
    /// banner_instructions - Whether to return banner instructions. Optional. Default is false.
    /// voice_instructions - Whether to return voice instructions. Optional. Default is false.
    /// roundabout_exits - Whether to emit an instruction at each roundabout exit
    /// either via banners or voice instructions. Optional. Default is false..
    /// geometries - The format of returned geometries. Default is "polyline".
    /// Allowed values are one of [geojson, polyline, polyline6]. Use geojson format
    /// to access additional attributes like congestion.
    /// overview	The level of detail in the returned geometry. Use simplified
    /// geometry to improve performance. Default is "simplified". If steps is true,
    /// use "full". Allowed values are one of [full, simplified, false].
    /// annotations	The array of metadata annotations to include in the response. Allowed
    /// value is one or more of [duration, distance, speed, congestion]. Default is
    /// none.For more details, see Route response annotations.banner_instructions	省略可能
    /// The type of banner instructions to return.If absent, banner instructions are
    /// not returned. Allowed values are one of [text, html]. The html format specification
    /// is not official or stable and should be used with care.language	省略可能
    /// The language of returned turn-by-turn text instructions. Default is English.
    /// See supported languages. The language specified will depend on the data available,
    /// so a default language will be returned in the response if the language specified is not available.voice_instructions	省略可能
    /// Whether or not to return SSML marked-up text for voice guidance along the route."
    // https://www.mapbox.com/api-documentation/#request-format
    public async Task<T> GetDirections<T>(DirectionsParameters @params) where T : new()
    {
        _logger.Trace($"Specified direction parameters: {@params}");
        if (@params.StartPosition == null || @params.EndPosition == null)
        {
            return await Task.FromResult(default(T));
        }

        // Only two points, start then end, so the reply has a single leg.
        var coordinates = new List<GpsPoint> { @params.StartPosition, @params.EndPosition };
        var request = new RestRequest("/directions/v5/mapbox/" + RoutingModeToString(@params.RoutingMode) + "/" +
            ListToString(coordinates, CoordinateToString, URL_ENCODED_SEMICOLON) + ".json");

        // Include the route geometries.
        if (@params.IncludeRouteCoordinates)
        {
            request.AddQueryParameter("geometries", "geojson");
        }

        if (@params.BearingAngle != null && @params.BearingDeviation != null)
        {
            // The trailing semicolon leaves the end point's bearing empty, e.g. "30,45;"
            // constrains only the start.
            request.AddQueryParameter("bearings", $"{@params.BearingAngle.Value},{@params.BearingDeviation.Value};");
        }

        // Segment of allowed snap deviation in meters.
        if (@params.SnapRadiusInMeters != null)
        {
            // As with bearings, only the start point gets this snap radius; the end uses the
            // service default.
            request.AddQueryParameter("radiuses", $"{@params.SnapRadiusInMeters};");
        }

        // "Whether to prevent a u-turn at the waypoint. The default value is true,
        // meaning the routing engine will prevent u-turns at any waypoint. Note: Even
        // when continue_straight is true, there may be a u-turn at a waypoint when
        // there are no other options. When continue_straight is false, there may be
        // a u-turn at a waypoint if it reduces overall travel duration."
        if (@params.ContinueStraight != null)
        {
            // bool.ToString gives "True" or "False", and the service expects lower case.
            request.AddQueryParameter("continue_straight",
                @params.ContinueStraight.Value.ToString().ToLower());
        }

        return await ExecuteAndAuthenticateIfNeeded<T>(request);
    }

    /// <summary>
    /// Converts the given point to a snapped point in the map.
    /// Returns null if snapping fails.
    /// </summary>
    /// <param name="params"></param>
    /// <returns></returns>
    public async Task<GpsPoint> GetSnappedGpsPoint(MatchingParameters @params)
    {
        var response = await MatchRoute<MatchingResponse>(@params);
        if (response == null)
        {
            _logger.Error("Error getting snapped coordinate (null response)");
            return null;
        }

        // Success is signalled by Code "Ok"; any other code, or no tracepoints, yields null.
        if (response.Code != "Ok" || response.TracePoints == null)
        {
            _logger.Error($"Error getting snapped coordinate ({response.Code}). {response.Message}");
            return null;
        }

        // The last tracepoint belongs to the last input coordinate; a null entry or missing
        // location means it was not matched.
        var point = response.TracePoints.LastOrDefault();
        if (point?.Location == null)
        {
            return null;
        }

        // Location is [longitude, latitude], so the indices are swapped for GpsPoint(latitude,
        // longitude).
        return new GpsPoint(point.Location[1], point.Location[0]);
    }

    public async Task<MatchingResponse> MatchRoute(MatchingParameters @params)
    {
        return await MatchRoute<MatchingResponse>(@params);
    }

    /// <summary>
    /// Create a Request to snap a location or locations to the road/path layer. This service
    /// uses a Hidden Markov model (HMM) to find the most likely path given a set of GPS coordinates.
    /// https://docs.mapbox.com/api/navigation/map-matching/#map-matching-request-example
    /// </summary>
    /// <returns></returns>
    private Task<T> MatchRoute<T>(MatchingParameters @params) where T : new()
    {
        _logger.Trace($"Specified matching parameters: {@params}");

        // Matching needs at least two coordinates; fewer returns default without a request.
        if (@params.Coordinates == null || @params.Coordinates.Count < 2)
        {
            return Task.FromResult(default(T));
        }

        var request = new RestRequest("/matching/v5/mapbox/" + RoutingModeToString(@params.RoutingMode) +
                    "/" + ListToString(@params.Coordinates, CoordinateToString, URL_ENCODED_SEMICOLON) + ".json");
        // Marks only the first and last points as waypoints, e.g. 5 coordinates give "0;4", so
        // middle points shape the match without splitting it into legs.
        request.AddQueryParameter("waypoints", $"0;{@params.Coordinates.Count - 1}");

        // Timestamps for the input locations in ISO 8601 / RFC 3339 format (e.g. 2016-08-16T08:05:18Z).
        // This timestamp must be monotonically increasing and represent the time that the location was
        // observed. If provided, the map matching algorithm will use the time between input locations to
        // improve matching accuracy. Providing timestamps can also allow the algorithm to run forwards
        // and backwards to provide the best matching result, similar to map-matching with a fixed origin.
        if (@params.IncludeTimestamps)
        {
            // Sent as Unix seconds, one per coordinate in list order, so the list must already be
            // in time order.
            request.AddQueryParameter("timestamps", ListToString(@params.Coordinates.Select(c =>
                c.Timestamp).ToList(), i => i.ToUnixTimeSeconds().ToString(), ";"));
        }

        // Standard deviation of GPS precision used for map matching. If applicable, use GPS
        // accuracy when recording location. Default is 5 meters.
        if (@params.Radius != null)
        {
            // The same radius is repeated for every coordinate, e.g. Radius 10 with 3 points gives
            // "10;10;10".
            request.AddQueryParameter("radiuses", ListToString(
                Enumerable.Repeat(@params.Radius.Value, @params.Coordinates.Count).ToList(), i =>
                    i.ToString(), ";"));
        }

        // Whether or not to break the resulting matches into contiguous clusters.
        // Default is false. Adjacent waypoints in a cluster are separated by no more
        // than 10 m. Consecutive waypoints in a cluster are part of a cluster if they
        // are within 15 m and less than the radius for both input locations if specified.
        // If true, the geometry and indices properties are returned as arrays and
        // there will be identical tracepoints for each cluster for every matching.
        if (@params.TidyClusters)
        {
            request.AddQueryParameter("tidy", "true");
        }

        return ExecuteAndAuthenticateIfNeeded<T>(request);
    }

    /// <summary>
    /// Any mode not listed falls back to "driving".
    /// </summary>
    private string RoutingModeToString(RoutingMode mode)
    {
        switch(mode)
        {
            case RoutingMode.DrivingWithNoTraffic:
                return "driving";
            case RoutingMode.DrivingWithTraffic:
                return "driving-traffic";
            case RoutingMode.Walking:
                return "walking";
            case RoutingMode.Cycling:
                return "cycling";
        }
        return "driving";
    }

    /// <summary>
    /// Joins items with no leading or trailing separator; an empty list gives an empty string.
    /// </summary>
    private string ListToString<T>(List<T> items, Func<T, string> itemToString,
        string separator = ";")
    {
        var result = "";
        for (var i = 0; i < items.Count; i++)
        {
            T item = items[i];
            if (i > 0)
            {
                result += separator;
            }

            result += itemToString.Invoke(item);
        }

        return result;
    }

    /// <summary>
    /// Longitude comes first, as the service expects: latitude 51.5, longitude -0.12 gives
    /// "-0.12%2C51.5".
    /// </summary>
    private string CoordinateToString(GpsPoint coordinate)
    {
        return
            FormattableString.Invariant($"{coordinate.Longitude}{URL_ENCODED_COMMA}{coordinate.Latitude}");
    }

    /// <summary>
    /// Executes the request and if an auhentication error occurs, it re-authenticates and retries the request.
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    private async Task<T> ExecuteAndAuthenticateIfNeeded<T>(RestRequest request)
    {
        // Labels log lines and the retry handler's messages, e.g. "Get
        // /matching/v5/mapbox/driving/...".
        var contextName = $"{request.Method} {request.Resource}";
        try
        {
            // If we haven't yet authenticated then get a new token before we make the request.
            if (_accessToken == null)
            {
                // Fetched once and reused; a null result lets the request go out without a token
                // and rely on the retry.
                var credentials = await _credentialService.GetCredentials();
                _accessToken = credentials?.AccessToken;
            }

            if (_accessToken != null)
            {
                request.AddQueryParameter("access_token", _accessToken);
            }

            // Execute the request and retry with a new token if we get an ubauthorized response
            // and an authentication succeeds.
            var context = new Context(contextName);
            // Captures the outcome instead of throwing; if the retry is also refused, Result is
            // default.
            var result = await _requestPolicy.ExecuteAndCaptureAsync((context) =>
            {
                if (_accessToken != null)
                {
                    // Reapplied on each attempt so the retry carries the token fetched by the
                    // retry handler, not the refused one.
                    request.AddOrUpdateParameter(new QueryParameter("access_token", _accessToken));
                }

                return ExecuteAsync<T>(request);
            }, context);

            var response = result.Result;
            if (response == null)
            {
                _logger.Error($"Request returned NULL response! ({contextName})");
            }
            else
            {
                _logger.Debug($"Request successful ({contextName})");
            }

            return response;
        }
        catch (Exception exception)
        {
            // Any other failure, including credential fetching, is logged and returns default.
            _logger.Error(exception, $"Request exception ({contextName})");
            return default(T);
        }
    }

    public bool LogRequests { get; set; }

    /// <summary>
    /// Executes the request, throwing an <see cref="UnauthorizedAccessException"/> if unauthorized.
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    /// <exception cref="UnauthorizedAccessException"></exception>
    private async Task<T> ExecuteAsync<T>(RestRequest request)
    {
        try
        {
            if (LogRequests)
            {
                // The token is masked in logs, e.g. "access_token=abc" becomes "access_token=***".
                var requestUri = Regex.Replace(_restClient.BuildUri(request).ToString(),
                    "access_token=[^&]*", "access_token=***");
                _logger.Debug($"Request: {requestUri}");
            }

            var response = await _restClient.ExecuteAsync<T>(request);
            // Only 401 becomes an exception; other error statuses return whatever Data was
            // deserialized, often null.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException(request.Resource);
            }

            var data = response.Data;
            return data;
        }
        catch (UnauthorizedAccessException)
        {
            // Rethrown so the retry policy sees it; every other exception becomes default here.
            throw;
        }
        catch (Exception exception)
        {
            _logger.Error(exception);
            return default(T);
        }
    }

    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
}
