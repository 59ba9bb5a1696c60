/*
 * GeoJSON geometry; each inner list is one position, with longitude before latitude.
 */
using System.Collections.Generic;
using System.Device.Location;
using RestSharp;

namespace Telranor.eNet.Tracking.Mapbox;

public class Geometry
{
    public List<List<double>> Coordinates { get; set; }
    public string Type { get; set; }
}
