/*
 * GetSnappedGpsPoint reads Location[1] as latitude and Location[0] as longitude.
 */
using System.Collections.Generic;
using RestSharp;

namespace Telranor.eNet.Tracking.Mapbox;

public class TracePoint
{
    public List<double> Location { get; set; }
}
