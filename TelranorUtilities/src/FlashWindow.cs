/*
 * Flashes a WPF window's taskbar button and caption through the Win32 FlashWindowEx call. Start
 * and Stop both go through Flash, which fills a FLASHWINFO and differ only in the flags and count
 * passed.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Telranor.Utilities
{
    /// <summary>
    /// Flashes a window's task bar button (Windows only).
    /// </summary>
    public static class FlashWindow
    {
        private const uint FLASHW_STOP = 0;
        private const uint FLASHW_ALL = 3;

        /// <summary>
        /// Sequential layout keeps the fields in the native struct's order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        public static bool Start(Window window, uint count)
        {
            return Flash(window, FLASHW_ALL, count);
        }

        public static bool Stop(Window window)
        {
            return Flash(window, FLASHW_STOP, 0);
        }

        private static bool Flash(Window window, uint flags, uint count)
        {
            // WindowInteropHelper gives IntPtr.Zero for a window whose native handle does not
            // exist yet, such as one not yet shown.
            var info = new FLASHWINFO
            {
                hwnd = new WindowInteropHelper(window).Handle,
                dwFlags = flags,
                uCount = count,
                dwTimeout = 0
            };
            // The native call reads cbSize to learn the struct size, so it must hold the
            // marshalled size.
            info.cbSize = (uint)Marshal.SizeOf(info);
            // FlashWindowEx returns the window's active state before the call, not whether
            // flashing succeeded.
            return FlashWindowEx(ref info);
        }
    }
}
