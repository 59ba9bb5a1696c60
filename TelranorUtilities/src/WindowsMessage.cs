using System;
using System.Runtime.InteropServices;

namespace Telranor.Utilities
{
    /// <summary>
    /// Window messages that this program broadcasts to other local programs (Windows only).
    /// </summary>
    public static class WindowsMessage
    {
        private const uint WM_APP = 0x8000;

        public const uint UMSG_FROM_ENET_TO_CAREPOINT = WM_APP + 1;
        public const int WPARAM_ENET_ONLINE_STATUS = 1;
        public const int WPARAM_ENET_ALERT_STATUS = 2;

        private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Posts the message to every top-level window; false where it could not be posted (or
        /// where there are no Windows windows).
        /// </summary>
        public static bool Broadcast(uint message, int wParam, int lParam)
        {
            try
            {
                return PostMessage(HWND_BROADCAST, message, new IntPtr(wParam), new IntPtr(lParam));
            }
            catch (DllNotFoundException)
            {
                return false;
            }
            catch (EntryPointNotFoundException)
            {
                return false;
            }
        }
    }
}
