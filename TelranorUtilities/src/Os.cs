/*
 * Maps Environment.OSVersion to a Windows release by its major and minor version numbers, and
 * gives Unknown for any platform other than Win32NT.
 */
using System;

namespace Telranor.Utilities
{
    public static class Os
    {
        public enum OsTypes
        {
            Unknown,
            WinXP,
            WinVista,
            Win7,
            Win8,
            Win81,
            Win10
        }

        /// <summary>
        /// From the version numbers of Environment.OSVersion (5.1 and 5.2 are XP); a platform other
        /// than Windows NT is Unknown.
        /// </summary>
        public static OsTypes GetOs()
        {
            var os = Environment.OSVersion;
            if (os.Platform != PlatformID.Win32NT)
                return OsTypes.Unknown;
            var version = os.Version;
            // Every 5.x version counts as XP, whatever its minor number.
            if (version.Major == 5)
                return OsTypes.WinXP;
            if (version.Major == 6)
            {
                switch (version.Minor)
                {
                    case 0: return OsTypes.WinVista;
                    case 1: return OsTypes.Win7;
                    case 2: return OsTypes.Win8;
                    // Minor 3 and above under major 6 all map to Win81.
                    default: return OsTypes.Win81;
                }
            }
            // Majors above 6 map to Win10, and majors below 5 map to Unknown.
            return version.Major > 6 ? OsTypes.Win10 : OsTypes.Unknown;
        }
    }
}
