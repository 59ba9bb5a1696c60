/*
 * Location is a plain list of doubles, the same shape as TracePoint's.
 */
using System.Collections.Generic;
using RestSharp;

namespace Telranor.eNet.Tracking.Mapbox;

public class Waypoint
{
    public double Distance { get; set; }
    public string Name { get; set; }
    public List<double> Location { get; set; }
}
