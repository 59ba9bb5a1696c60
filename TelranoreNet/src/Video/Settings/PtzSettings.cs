/*
 * Stores pan/tilt/zoom camera settings: connection details, the chosen model, speed limits, an
 * x-axis flip flag and two fixed-size preset arrays. The model enum converts to and from display
 * strings through two switches, and each direction falls back to model value 0 when nothing
 * matches. The constructor fills both preset arrays, and LocalPresetsNeedSaving relies on that to
 * read each element's HasChanged flag without a null check.
 */
using Telranor.eNet.Video.Ptz;

namespace Telranor.eNet.Video.Settings
{
    public class PtzSettings
    {
        /// <summary>
        /// Length of both LocalPresets and RemotePresets as the constructor builds them.
        /// </summary>
        public const int PRESET_COUNT = 3;

        /// <summary>
        /// Explicit values 0 to 6; value 0 (Sony_EVI_D100) is also what both conversion methods
        /// return when they find no match.
        /// </summary>
        public enum CameraModels
        {
            Sony_EVI_D100 = 0,
            Elmo_PTC_100S = 1,
            Elmo_PTC_110R = 2,
            Elmo_PTC_400C = 3,
            RVision = 4,
            Ndi = 5,
            Axis_M50 = 6,
        }

        /// <summary>
        /// Each display string pairs with exactly one CameraModels member in both conversion
        /// switches, so changing a string here changes what StringToCameraModel accepts.
        /// </summary>
        public const string ELMO_PTC_110R_STRING = "ELMO PTC-110R";
        public const string ELMO_PTC_100S_STRING = "ELMO PTC-100S";
        public const string ELMO_PTC_400C_STRING = "ELMO PTC-400C";
        public const string RVISION_STRING = "RVision";
        public const string SONY_EVI_D100_STRING = "SONY EVI-D100";
        public const string NDI_STRING = "NDI";
        public const string AXIS_M50_STRING = "Axis M50";

        /// <summary>
        /// Inclusive speed ranges, one group per model family plus a 0 to 100 default group; for
        /// example the ELMO_400C group allows pan speeds 1 to 7 and zoom speeds 0 to 2.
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

        #region Properties

        public string CommPort { get; set; }
        public string CameraId { get; set; }
        public string CameraIp { get; set; }
        public string CameraUsername { get; set; }
        public string CameraPassword { get; set; }

        public CameraModels CameraModel { get; set; }

        /// <summary>
        /// The constructor does not set the six speed limits, so they stay at 0 until assigned.
        /// </summary>
        public int MinPanSpeed { get; set; }

        public int MaxPanSpeed { get; set; }

        public int MinTiltSpeed { get; set; }

        public int MaxTiltSpeed { get; set; }

        public int MinZoomSpeed { get; set; }

        public int MaxZoomSpeed { get; set; }

        public bool EnablePtz { get; set; }

        /// <summary>
        /// Defaults to true through the initializer; the constructor leaves it unchanged.
        /// </summary>
        public bool FlipLocalPtzXaxis { get; set; } = true;

        public PtzPreset[] LocalPresets { get; set; }

        public PtzPreset[] RemotePresets { get; set; }
        #endregion

        /// <summary>
        /// Creates PRESET_COUNT (3) new PtzPreset objects for each side, so no slot starts null.
        /// </summary>
        public PtzSettings()
        {
            LocalPresets = new PtzPreset[PRESET_COUNT];
            RemotePresets = new PtzPreset[PRESET_COUNT];
            for (int i = 0; i < PRESET_COUNT; i++)
            {
                LocalPresets[i] = new PtzPreset();
                RemotePresets[i] = new PtzPreset();
            }
        }

        /// <summary>
        /// A value outside the seven members, such as (CameraModels)7, matches no case and falls
        /// through to the value-0 string.
        /// </summary>
        public string CameraModelToString(CameraModels cameraModel)
        {
            switch (cameraModel)
            {
                case (CameraModels.Elmo_PTC_110R):
                    {
                        return ELMO_PTC_110R_STRING;
                    }
                case (CameraModels.Elmo_PTC_100S):
                    {
                        return ELMO_PTC_100S_STRING;
                    }
                case (CameraModels.Elmo_PTC_400C):
                    {
                        return ELMO_PTC_400C_STRING;
                    }
                case (CameraModels.RVision):
                    {
                        return RVISION_STRING;
                    }
                case (CameraModels.Sony_EVI_D100):
                    {
                        return SONY_EVI_D100_STRING;
                    }
                case (CameraModels.Ndi):
                    {
                        return NDI_STRING;
                    }
                case (CameraModels.Axis_M50):
                    {
                        return AXIS_M50_STRING;
                    }
            }

            return SONY_EVI_D100_STRING;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "ndi" or an unknown string returns value 0
        /// rather than Ndi; a null string also reaches the fallback.
        /// </summary>
        public CameraModels StringToCameraModel(string cameraModelString)
        {
            switch (cameraModelString)
            {
                case (ELMO_PTC_110R_STRING):
                    {
                        return CameraModels.Elmo_PTC_110R;
                    }
                case (ELMO_PTC_100S_STRING):
                    {
                        return CameraModels.Elmo_PTC_100S;
                    }
                case (ELMO_PTC_400C_STRING):
                    {
                        return CameraModels.Elmo_PTC_400C;
                    }
                case (RVISION_STRING):
                    {
                        return CameraModels.RVision;
                    }
                case (SONY_EVI_D100_STRING):
                    {
                        return CameraModels.Sony_EVI_D100;
                    }
                case (NDI_STRING):
                    {
                        return CameraModels.Ndi;
                    }
                case (AXIS_M50_STRING):
                    {
                        return CameraModels.Axis_M50;
                    }
            }

            return CameraModels.Sony_EVI_D100;
        }

        /// <summary>
        /// Stops at the first local preset whose HasChanged is true; an empty array or
        /// all-unchanged presets return false, and RemotePresets are not consulted.
        /// </summary>
        public bool LocalPresetsNeedSaving()
        {
            foreach (var localPreset in LocalPresets)
            {
                if (localPreset.HasChanged)
                    return true;
            }

            return false;
        }
    }
}
