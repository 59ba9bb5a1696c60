/*
 * Minimal directions result read by GetRouteDurationInSeconds, which casts the first route's
 * Duration to int, so 95.7 becomes 95.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using NLog;
using Polly;
using RestSharp;

namespace Telranor.eNet.Tracking.Mapbox;

public class DurationResponse
{
    public List<DurationRoute> Routes { get; set; }
}

public class DurationRoute
{
    public double Duration { get; set; }
}

public class Eta
{
    public int? DurationInSeconds { get; set; }
    public bool IsUsingSnappedCoordinates { get; set; }
}
