/*
 * Holds a named camera preset with integer pan, tilt and zoom positions and a HasChanged flag. It
 * has no logic of its own.
 */
namespace Telranor.eNet.Video.Ptz
{
    public class PtzPreset
    {
        public string Name
        {
            get;
            set;
        }

        public int PanPosition
        {
            get;
            set;
        }

        public int TiltPosition
        {
            get;
            set;
        }

        public int ZoomPosition
        {
            get;
            set;
        }

        public bool HasChanged
        {
            get;
            set;
        }
    }
}
