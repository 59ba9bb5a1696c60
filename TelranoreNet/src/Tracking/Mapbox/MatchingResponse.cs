/*
 * Any Code but "Ok", or null TracePoints, makes GetSnappedGpsPoint log Message and return null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RestSharp;

namespace Telranor.eNet.Tracking.Mapbox;

public class MatchingResponse
{
    public string Code { get; set; }
    public string Message { get; set; }
    public List<TracePoint> TracePoints { get; set; }
}
