/*
 * Gets the shell's icon for a file type by asking SHGetFileInfo about a made-up file name with the
 * given extension. SHGFI_USEFILEATTRIBUTES makes the shell answer from the name and attributes
 * alone, so no such file need exist. The native icon is copied into a managed Icon and the native
 * handle is then destroyed.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Telranor.Utilities
{
    /// <summary>
    /// The shell's icon for a file type (Windows only).
    /// </summary>
    public static class Icons
    {
        public enum IconSize
        {
            Large,
            Small
        }

        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_LARGEICON = 0x0;
        private const uint SHGFI_SMALLICON = 0x1;
        private const uint SHGFI_LINKOVERLAY = 0x8000;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        /// <summary>
        /// CharSet.Auto matches the DllImport below, and the fixed string sizes of 260 and 80
        /// characters keep the marshalled layout equal to the native struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// The icon of files with this extension (".pdf" or "pdf"); null when the shell has none.
        /// The caller disposes it.
        /// </summary>
        public static Icon GetFileIcon(string extension, IconSize size, bool linkOverlay)
        {
            // Adds the missing dot, so "pdf" becomes ".pdf". A null or empty extension stays as it
            // is, and the name asked about is then just "file".
            if (!string.IsNullOrEmpty(extension) && !extension.StartsWith("."))
                extension = "." + extension;
            // Small gives 0x100 | 0x10 | 0x1 = 0x111, and Large gives 0x110.
            uint flags = SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | (size == IconSize.Small ? SHGFI_SMALLICON : SHGFI_LARGEICON);
            if (linkOverlay)
                flags |= SHGFI_LINKOVERLAY;
            var info = new SHFILEINFO();
            // The return value is ignored, and success is judged only by whether hIcon was filled
            // in.
            SHGetFileInfo("file" + extension, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), flags);
            if (info.hIcon == IntPtr.Zero)
                return null;
            // Icon.FromHandle does not own the handle, so the clone keeps its own copy of the
            // image after DestroyIcon frees the native icon.
            var icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            DestroyIcon(info.hIcon);
            return icon;
        }
    }
}
