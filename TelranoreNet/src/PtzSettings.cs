/*
 * Holds the pan/tilt/zoom camera settings: the comm port and camera id, the chosen camera model,
 * speed limits, and fixed-size lists of local and remote presets. The model is kept as an enum,
 * and two mappers turn it into a display string and back, falling back to the Sony model for any
 * value they don't know. Per-model speed ranges are given as constants next to a general default
 * range. The constructor fills both preset arrays so callers can index them without null checks,
 * and LocalPresetsNeedSaving reads the HasChanged flag of each local preset.
 */
namespace Telranor.eNet
{
    public class PtzSettings
    {
        /// <summary>
        /// Both preset arrays are made with exactly this many entries, so valid preset indexes run
        /// from 0 to 2.
        /// </summary>
        public const int PRESET_COUNT = 3;

        public string CommPort { get; set; }
        public string CameraId { get; set; }

        /// <summary>
        /// Starts as Sony_EVI_D100, the first enum member, because nothing assigns it in the
        /// constructor.
        /// </summary>
        public CameraModels CameraModel { get; set; }

        /// <summary>
        /// Min/max pairs default to 0 until set; the *_SPEED constants below give per-model ranges
        /// to copy from.
        /// </summary>
        public int MinPanSpeed { get; set; }
        public int MaxPanSpeed { get; set; }

        public int MinTiltSpeed { get; set; }
        public int MaxTiltSpeed { get; set; }

        public int MinZoomSpeed { get; set; }
        public int MaxZoomSpeed { get; set; }

        public PtzPreset[] LocalPresets { get; set; }
        public PtzPreset[] RemotePresets { get; set; }

        // Rvision has "Expected" X-axis direction unlike the Sony EVI-D100,
        // and also enc.cs previously hardcoded this value to true
        // so perhaps this should always be true for rvision cameras
        public bool FlipLocalPtzXaxis { get; set; } = true;

        /// <summary>
        /// These strings are the exact keys both mapping methods use; changing one changes what
        /// StringToCameraModel accepts.
        /// </summary>
        public const string ELMO_PTC_110R_STRING = "ELMO PTC-110R";
        public const string ELMO_PTC_100S_STRING = "ELMO PTC-100S";
        public const string ELMO_PTC_400C_STRING = "ELMO PTC-400C";
        public const string RVISION_STRING = "RVision";
        public const string SONY_EVI_D100_STRING = "SONY EVI-D100";
        public const string NDI_STRING = "NDI";

        /// <summary>
        /// The general range is 0..100 for pan, tilt and zoom, while each model below has its own
        /// narrower range, e.g. Sony pan 1..24 and tilt 1..20.
        /// </summary>
        public const int DEFAULT_MIN_PAN_SPEED = 0;
        public const int DEFAULT_MAX_PAN_SPEED = 100;

        public const int DEFAULT_MIN_TILT_SPEED = 0;
        public const int DEFAULT_MAX_TILT_SPEED = 100;

        public const int DEFAULT_MIN_ZOOM_SPEED = 0;
        public const int DEFAULT_MAX_ZOOM_SPEED = 100;
        
        public const int SONY_MIN_PAN_SPEED = 1;
        public const int SONY_MAX_PAN_SPEED = 24;

        public const int SONY_MIN_TILT_SPEED = 1;
        public const int SONY_MAX_TILT_SPEED = 20;

        public const int SONY_MIN_ZOOM_SPEED = 0;
        public const int SONY_MAX_ZOOM_SPEED = 7;

        public const int ELMO_100S_110R_MIN_PAN_SPEED = 1;
        public const int ELMO_100S_110R_MAX_PAN_SPEED = 24;

        public const int ELMO_100S_110R_MIN_TILT_SPEED = 1;
        public const int ELMO_100S_110R_MAX_TILT_SPEED = 24;

        public const int ELMO_100S_110R_MIN_ZOOM_SPEED = 1;
        public const int ELMO_100S_110R_MAX_ZOOM_SPEED = 7;
        
        public const int ELMO_400C_MIN_PAN_SPEED = 1;
        public const int ELMO_400C_MAX_PAN_SPEED = 7;

        public const int ELMO_400C_MIN_TILT_SPEED = 1;
        public const int ELMO_400C_MAX_TILT_SPEED = 7;

        public const int ELMO_400C_MIN_ZOOM_SPEED = 0;
        public const int ELMO_400C_MAX_ZOOM_SPEED = 2;

        public const int RVISION_MIN_PAN_SPEED = 1;
        public const int RVISION_MAX_PAN_SPEED = 254;

        public const int RVISION_MIN_TILT_SPEED = 1;
        public const int RVISION_MAX_TILT_SPEED = 254;

        public const int RVISION_MIN_ZOOM_SPEED = 2;
        public const int RVISION_MAX_ZOOM_SPEED = 7;


        /// <summary>
        /// Filling every slot with a new PtzPreset means LocalPresetsNeedSaving and other indexers
        /// never meet a null entry unless a caller replaces the array.
        /// </summary>
        public PtzSettings()
        {
            LocalPresets = new PtzPreset[PRESET_COUNT];
            RemotePresets = new PtzPreset[PRESET_COUNT];
            for(var i = 0; i < PRESET_COUNT; i++)
            {
                LocalPresets[i] = new PtzPreset();
                RemotePresets[i] = new PtzPreset();
            }
        }

        /// <summary>
        /// Any CameraModels value outside the six named members, e.g. (CameraModels)42, falls
        /// through the switch and gets the Sony string.
        /// </summary>
        public string CameraModelToString(CameraModels cameraModel)
        {
            switch(cameraModel)
            {
                case CameraModels.Elmo_PTC_110R:
                    return ELMO_PTC_110R_STRING;

                case CameraModels.Elmo_PTC_100S:
                    return ELMO_PTC_100S_STRING;

                case CameraModels.Elmo_PTC_400C:
                    return ELMO_PTC_400C_STRING;
                
                case CameraModels.RVision:
                    return RVISION_STRING;

                case CameraModels.Sony_EVI_D100:
                    return SONY_EVI_D100_STRING;

                case CameraModels.Ndi:
                    return NDI_STRING;
            }

            return SONY_EVI_D100_STRING;
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "RVision" maps to RVision, but "rvision", an
        /// unknown string or null all give Sony_EVI_D100. For each of the six members, mapping to a
        /// string and back returns the same member.
        /// </summary>
        public CameraModels StringToCameraModel(string cameraModelString)
        {
            if(cameraModelString != null)
            {
                switch(cameraModelString)
                {
                    case ELMO_PTC_110R_STRING:
                        return CameraModels.Elmo_PTC_110R;

                    case ELMO_PTC_100S_STRING:
                        return CameraModels.Elmo_PTC_100S;

                    case ELMO_PTC_400C_STRING:
                        return CameraModels.Elmo_PTC_400C;
                    
                    case RVISION_STRING:
                        return CameraModels.RVision;

                    case SONY_EVI_D100_STRING:
                        return CameraModels.Sony_EVI_D100;

                    case NDI_STRING:
                        return CameraModels.Ndi;
                }
            }

            return CameraModels.Sony_EVI_D100;
        }

        /// <summary>
        /// Only local presets are checked; a change flagged on a remote preset makes this return
        /// false. It returns true at the first flagged preset.
        /// </summary>
        public bool LocalPresetsNeedSaving()
        {
            foreach(var preset in LocalPresets)
            {
                if(preset.HasChanged)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Members keep their implicit values 0..5 in this order, so a stored numeric value depends
        /// on the order.
        /// </summary>
        public enum CameraModels
        {
            Sony_EVI_D100,
            Elmo_PTC_100S,
            Elmo_PTC_110R,
            Elmo_PTC_400C,
            RVision,
            Ndi,
        }
    }

    /// <summary>
    /// One stored camera position with a name; HasChanged is a plain flag that nothing in this
    /// class clears.
    /// </summary>
    public class PtzPreset
    {
        public string Name { get; set; }

        public int PanPosition { get; set; }
        public int TiltPosition { get; set; }
        public int ZoomPosition { get; set; }

        public bool HasChanged { get; set; }
    }
}
