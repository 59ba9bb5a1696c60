using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Telranor.Utilities
{
    /// <summary>
    /// Window and shell helpers (Windows only).
    /// </summary>
    public static class Misc
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// True when a top-level window with this title exists.
        /// </summary>
        public static bool WindowExists(string windowTitle)
        {
            return FindWindow(null, windowTitle) != IntPtr.Zero;
        }

        /// <summary>
        /// Under the Windows Classic theme (no visual styles) hardware rendering leaves parts of
        /// the window undrawn; the window is then drawn in software.
        /// </summary>
        public static void ApplyWindowsClassicThemeWorkaround(Window window)
        {
            if (System.Windows.Forms.VisualStyles.VisualStyleInformation.IsEnabledByUser)
                return;
            window.SourceInitialized += (sender, args) =>
            {
                if (PresentationSource.FromVisual(window) is HwndSource hwndSource)
                    hwndSource.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            };
        }

        /// <summary>
        /// Points the icon of every shortcut pinned to the task bar that starts this program at the
        /// program's own icon, so a pinned button shows the current icon after an update.
        /// </summary>
        public static void UpdateTaskBarShortCutIcon()
        {
            string exePath = Process.GetCurrentProcess().MainModule.FileName;
            string pinnedDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Microsoft", "Internet Explorer", "Quick Launch", "User Pinned", "TaskBar");
            if (!Directory.Exists(pinnedDirectory))
                return;

            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
            try
            {
                foreach (string shortcutPath in Directory.GetFiles(pinnedDirectory, "*.lnk"))
                {
                    dynamic shortcut = shell.CreateShortcut(shortcutPath);
                    string targetPath = shortcut.TargetPath;
                    if (string.Equals(targetPath, exePath, StringComparison.OrdinalIgnoreCase))
                    {
                        shortcut.IconLocation = exePath + ",0";
                        shortcut.Save();
                    }
                    Marshal.FinalReleaseComObject(shortcut);
                }
            }
            finally
            {
                Marshal.FinalReleaseComObject(shell);
            }
        }
    }
}
