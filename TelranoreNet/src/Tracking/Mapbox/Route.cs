/*
 * One directions route; Duration is an int here, whereas DurationRoute reads the same field as a
 * double.
 */
using System.Collections.Generic;
using System.Device.Location;

namespace Telranor.eNet.Tracking.Mapbox;

public class Route
{
    public string WeightName { get; set; }
    public List<Leg> Legs { get; set; }
    public Geometry Geometry { get; set; }
    public double Distance { get; set; }
    public int Duration { get; set; }
    public int Weight { get; set; }
}
