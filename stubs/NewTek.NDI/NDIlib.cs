// Stand-in for the NDI library's .NET binding (NewTek.NDIlib): the calls that the PTZ camera driver
// makes. The native NDI runtime is not here: the library starts, but no receiver can be created,
// so PTZ commands to a receiver report false.
using System;

namespace NewTek
{
    public static class NDIlib
    {
        public enum recv_color_format_e
        {
            recv_color_format_BGRX_BGRA = 0,
            recv_color_format_fastest = 100
        }

        public enum recv_bandwidth_e
        {
            recv_bandwidth_metadata_only = -10,
            recv_bandwidth_highest = 100
        }

        public struct source_t
        {
            public IntPtr p_ndi_name;
            public IntPtr p_url_address;
        }

        public struct recv_create_v3_t
        {
            public source_t source_to_connect_to;
            public recv_color_format_e color_format;
            public recv_bandwidth_e bandwidth;
            public bool allow_video_fields;
            public IntPtr p_ndi_recv_name;
        }

        private static int _initializeCount;

        public static bool initialize()
        {
            _initializeCount++;
            return true;
        }

        public static void destroy()
        {
            if (_initializeCount > 0)
                _initializeCount--;
        }

        public static bool is_supported_CPU() => true;

        public static IntPtr recv_create_v3(ref recv_create_v3_t p_create_settings) => IntPtr.Zero;

        public static void recv_destroy(IntPtr p_instance) { }

        public static bool recv_ptz_pan_tilt_speed(IntPtr p_instance, float pan_speed, float tilt_speed) => p_instance != IntPtr.Zero;

        public static bool recv_ptz_zoom_speed(IntPtr p_instance, float zoom_speed) => p_instance != IntPtr.Zero;

        public static bool recv_ptz_store_preset(IntPtr p_instance, int preset_no) => p_instance != IntPtr.Zero;

        public static bool recv_ptz_recall_preset(IntPtr p_instance, int preset_no, float speed) => p_instance != IntPtr.Zero;
    }
}
