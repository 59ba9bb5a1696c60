/*
 * Carries the inputs for one directions request. MapService.GetDirections returns default without
 * sending anything when either position is null. Each optional field that is set becomes a query
 * parameter, and the bearing is sent only when both angle and deviation are present.
 */
using System.Device.Location;
using NLog;

namespace Telranor.eNet.Tracking.Mapbox;

public class DirectionsParameters
{
    public GpsPoint StartPosition { get; set; }
    public GpsPoint EndPosition { get; set; }
    public RoutingMode RoutingMode { get; set; }
    public bool IncludeRouteCoordinates { get; set; }
    public int? BearingAngle { get; set; }
    public int? BearingDeviation { get; set; }
    public int? SnapRadiusInMeters { get; set; }
    public bool? ContinueStraight { get; set; }

    public override string ToString()
    {
        return $"Start: {StartPosition?.Latitude}, {StartPosition?.Longitude}; " +
            $"End; {EndPosition?.Latitude}, {EndPosition?.Longitude}; " +
            $"Mode: {RoutingMode}; Bearing: {BearingAngle}; Deviation: {BearingDeviation}; " +
            $"Snap: {SnapRadiusInMeters}; Continue: {ContinueStraight}";
    }
}
