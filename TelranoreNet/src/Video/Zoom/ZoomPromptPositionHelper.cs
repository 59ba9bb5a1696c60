/*
 * Finds a visible top-level window whose title contains one of the listed patterns and whose
 * owning process is named "eNet". It then keeps that window above all others for five seconds
 * without moving, resizing or activating it. FindZoomPromptWindow walks the windows through
 * EnumWindows and filters them in three steps: visibility, then title through
 * MatchesZoomPromptTitle, then process name through GetProcessNameFromHwnd. It returns the first
 * match, or IntPtr.Zero if nothing matches.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Telranor.eNet.Video.Zoom
{
    public static class ZoomPromptPositionHelper
    {
        #region Win32 API

        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        /// <summary>
        /// These flags are combined in both SetWindowPos calls. NOMOVE and NOSIZE make SetWindowPos
        /// ignore the zero position and size passed with them.
        /// </summary>
        const uint SWP_NOMOVE = 0x0002;
        const uint SWP_NOSIZE = 0x0001;
        const uint SWP_SHOWWINDOW = 0x0040;
        const uint SWP_NOACTIVATE = 0x0010;

        /// <summary>
        /// Win32 treats -1 and -2 as special insert-after handles that set or clear a window's
        /// topmost status.
        /// </summary>
        static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

        [DllImport("user32.dll")]
        static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll")]
        static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder text, int count);

        [DllImport("user32.dll")]
        static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter,
            int X, int Y, int cx, int cy, uint uFlags);

        #endregion Win32 API

        /// <summary>
        /// Matching is a case-insensitive substring test, so any title that contains an entry
        /// counts.
        /// </summary>
        private static readonly string[] ZoomPromptTitlePatterns = new string[]
        {
            "Zoom Workplace"
        };

        /// <summary>
        /// If no window matches, the method returns at once without waiting. SWP_NOACTIVATE leaves
        /// keyboard focus with whatever window already has it.
        /// </summary>
        public static async Task BringRecordingPromptToForegroundAsync()
        {
            var zoomPrompt = FindZoomPromptWindow();
            if (zoomPrompt != IntPtr.Zero)
            {
                SetWindowPos(zoomPrompt, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_SHOWWINDOW | SWP_NOACTIVATE);
                await Task.Delay(5000);
                SetWindowPos(zoomPrompt, HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_SHOWWINDOW | SWP_NOACTIVATE);
            }
        }

        private static IntPtr FindZoomPromptWindow()
        {
            IntPtr foundHandle = IntPtr.Zero;

            // The callback returns false on the first match, which stops EnumWindows, so only one
            // handle is ever returned.
            EnumWindows((hWnd, lParam) =>
            {
                if (!IsWindowVisible(hWnd))
                    return true;

                var sb = new System.Text.StringBuilder(256);
                // Only the first 255 characters of the title are read into the 256-capacity
                // buffer.
                GetWindowText(hWnd, sb, sb.Capacity);
                string title = sb.ToString();

                if (MatchesZoomPromptTitle(title))
                {
                    // Check if the process that owns this window is this app
                    var process = GetProcessNameFromHwnd(hWnd);
                    // ProcessName carries no ".exe" extension, and this comparison is
                    // case-sensitive.
                    if (process == "eNet")
                    {
                        foundHandle = hWnd;
                        return false; // stop enumeration
                    }
                }

                return true; // continue enumeration
            }, IntPtr.Zero);

            return foundHandle;
        }

        private static bool MatchesZoomPromptTitle(string title)
        {
            foreach (string pattern in ZoomPromptTitlePatterns)
            {
                if (title.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null for a zero handle, or when the process lookup throws, for example if the
        /// process has already exited. A null name never equals "eNet", so the window is skipped.
        /// </summary>
        public static string GetProcessNameFromHwnd(IntPtr hwnd)
        {
            if (hwnd == IntPtr.Zero)
                return null;

            uint processId;
            GetWindowThreadProcessId(hwnd, out processId);

            try
            {
                var proc = Process.GetProcessById((int)processId);
                return proc.ProcessName;
            }
            catch
            {
                return null; // Could not resolve process name
            }
        }
    }
}
