/*
 * One leg of a route; Duration and Weight are whole numbers here.
 */
using System.Device.Location;

namespace Telranor.eNet.Tracking.Mapbox;

public class Leg
{
    public string Summary { get; set; }
    public double Distance { get; set; }
    public int Duration { get; set; }
    public int Weight { get; set; }
}
