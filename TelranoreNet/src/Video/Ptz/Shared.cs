/*
 * Nests an Axis enum for pan, tilt and zoom inside a static class that callers import with using
 * static.
 */
using VelnoTor.Config;
using static Telranor.eNet.Video.Ptz.Shared;

namespace Telranor.eNet.Video.Ptz
{
    public static class Shared
    {
        public enum Axis
        {
            Pan, Tilt, Zoom
        }
    }
}
