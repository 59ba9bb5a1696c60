using System.Collections.Generic;
using System.Device.Location;
using RestSharp;

namespace Telranor.eNet.Tracking.Mapbox;

/// <summary>
/// Coordinates need at least two points or no request is made; only the first and last become
/// waypoints.
/// </summary>
public class MatchingParameters
{
    public RoutingMode RoutingMode { get; set; }
    /// <summary>
    /// Order matters: the last point is the one returned as the snapped position.
    /// </summary>
    public List<GpsPoint> Coordinates { get; set; }

    /// <summary>
    /// Timestamps for the input locations in ISO 8601 / RFC 3339 format (e.g. 2016-08-16T08:05:18Z).
    /// This timestamp must be monotonically increasing and represent the time that the location was
    /// observed. If provided, the map matching algorithm will use the time between input locations to
    /// improve matching accuracy. Providing timestamps can also allow the algorithm to run forwards
    /// and backwards to provide the best matching result, similar to map-matching with a fixed origin.
    /// </summary>
    public bool IncludeTimestamps { get; set; }

    /// <summary>
    /// Standard deviation of GPS precision used for map matching. If applicable, use GPS
    /// accuracy when recording location. Default is 5 meters.
    /// </summary>
    public int? Radius { get; set; }

    /// <summary>
    /// Whether or not to break the resulting matches into contiguous clusters.
    /// Default is false. Adjacent waypoints in a cluster are separated by no more
    /// than 10 m. Consecutive waypoints in a cluster are part of a cluster if they
    /// are within 15 m and less than the radius for both input locations if specified.
    /// If true, the geometry and indices properties are returned as arrays and
    /// there will be identical tracepoints for each cluster for every matching.
    /// </summary>
    public bool TidyClusters { get; set; }

    /// <summary>
    /// For logging only; writes latitude first, unlike the longitude-first request path.
    /// </summary>
    public override string ToString()
    {
        var coordinateString = "";
        if (Coordinates != null)
        {
            for (var i = 0; i < Coordinates.Count; i++)
            {
                var coordinate = Coordinates[i];
                if (i > 0)
                {
                    coordinateString += ";";
                }

                coordinateString += $"({coordinate.Latitude},{coordinate.Longitude})";
            }
        }

        return $"Routing Mode: {RoutingMode}; Coordinates: {coordinateString}; " +
            $"IncludeTimeStamps: {IncludeTimestamps}; Radius: {Radius}; " +
            $"TidyClusters; {TidyClusters}";
    }
}
