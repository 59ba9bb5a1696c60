/*
 * Deserialized directions result; the public GetDirections forces IncludeRouteCoordinates, so
 * route geometries are requested as GeoJSON.
 */
using System.Collections.Generic;
using System.Device.Location;
using System.Diagnostics.CodeAnalysis;
using RestSharp;

namespace Telranor.eNet.Tracking.Mapbox;

public class DirectionsResponse
{
    public List<Route> Routes { get; set; }
    public List<Waypoint> Waypoints { get; set; }
    public string Code { get; set; }
    public string Uuid { get; set; }
}
