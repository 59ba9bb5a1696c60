/*
 * Embeds a separate top-level window, found by its title, as a borderless child of the WPF window
 * that hosts a panel, and keeps it sized, shown or hidden as that panel changes.
 * VideoMeetingStarted sets the started flag and tries to embed the window. The panel and container
 * arrive through HostingControlPanelLoaded and HostWindowSizeChanged, and show and resize calls do
 * nothing until the flag is set. Embedding and resizing both re-parent the window to the host
 * HWND, strip its frame styles and place it over the panel's rectangle. VideoMeetingStopped
 * destroys the embedded window and clears the cached handle, so the next start searches for it
 * again.
 */
using Telranor.Utilities;
using NLog;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace Telranor.eNet.Video.Zoom
{
    public class ZoomLegacyWindowHandler : IZoomLegacyWindowHandler
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        // SetWindowPos Flags
        const int SWP_NOMOVE = 0x0002;
        const int SWP_NOSIZE = 0x0001;
        const int SWP_SHOWWINDOW = 0x0040;
        const int SWP_NOZORDER = 0x0004;
        const int SWP_NOACTIVATE = 0x0010;

        // ShowWindow default param
        const int SW_MINIMIZE = 6;
        const int SW_MAXIMIZE = 3;
        const int SW_HIDE = 0;
        const int SW_SHOW = 5;

        // HWND_TOPMOST = the window is placed above all non-topmost windows.
        const int HWND_TOPMOST = -1;

        // HWND_BOTTOM = the window is placed at the bottom of the Z order
        const int HWND_BOTTOM = 1;

        // HWND_TOP = the window is placed at the top of the Z order.
        const int HWND_TOP = 0;

        // Window Styles
        const int GWL_STYLE = -16;
        public const uint WS_MINIMIZEBOX = 0x00020000;	// The window has a minimize button
        public const uint WS_MAXIMIZEBOX = 0x00010000;	// The window has a maximize button
        const int WS_CAPTION = 0x00C00000;    // WS_BORDER | WS_DLGFRAME  
        const int WS_THICKFRAME = 0x00040000;

        // MF
        const uint MF_BYCOMMAND = 0x00000000;
        const uint MF_GRAYED = 0x00000001;
        const uint MF_ENABLED = 0x00000000;
        const uint MF_DISABLED = 0x00000002;

        // SC
        const uint SC_CLOSE = 0xF060;
        const uint SC_MAXIMIZE = 0xF030;
        const uint SC_MINIMIZE = 0xF020;

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int Y, int cx, int cy, int wFlags);

        [DllImport("user32.dll")]
        public static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool bRevert);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        static extern IntPtr GetWindowLongPtr(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        static extern int SetWindowLong32(HandleRef hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", SetLastError = true)]
        static extern IntPtr SetWindowLongPtr64(HandleRef hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        static extern IntPtr SetParent(IntPtr hWnd, IntPtr hWndParent);

        [DllImport("user32.dll", EntryPoint = "DestroyWindow", CharSet = CharSet.Unicode)]
        private static extern bool DestroyWindow(IntPtr hWnd);

        #region -------- IZoomLegacyWindowHandler --------

        /// <summary>
        /// Stores the panel and container that later rectangle and parent lookups use; if a meeting
        /// is already running, the embedded window is shown again.
        /// </summary>
        public void HostingControlPanelLoaded(Panel panel, UIElement container)
        {
            _hostPanel = panel;
            _hostContainer = container;

            if (_isMeetingStarted)
            {
                ShowZoomWindow(true);
            }
        }

        /// <summary>
        /// Hides the embedded window rather than destroying it, so a later
        /// HostingControlPanelLoaded can show it again.
        /// </summary>
        public void HostingControlPanelUnloaded()
        {
            ShowZoomWindow(false);
        }

        public void VideoMeetingStarted()
        {
            _isMeetingStarted = true;
            _logger.Info("Zoom video meeting is started");
            // If no panel has been stored yet, the rectangle lookup fails and yields null, so the
            // handle is cached but the window is not re-parented.
            EmbedZoomWindow();

        }

        public void VideoMeetingStopped()
        {
            _isMeetingStarted = false;
            // Destroying and zeroing the handle makes the next VideoMeetingStarted search the
            // process list again instead of reusing a dead handle.
            if (_zoomWindowPtr != IntPtr.Zero)
                DestroyWindow(_zoomWindowPtr);
            _zoomWindowPtr = IntPtr.Zero;
            _logger.Info("Zoom video meeting is stopped");
        }

        public void HostWindowSizeChanged(Panel panel, UIElement container)
        {
            _hostPanel = panel;
            _hostContainer = container;
            ResizeEmbedZoomWindow();
        }

        #endregion

        #region -------- public methods --------

        /// <summary>
        /// Returns false only when no meeting is running; with a meeting but no handle it does
        /// nothing and still returns true.
        /// </summary>
        public bool ShowZoomWindow(bool show)
        {
            if (!_isMeetingStarted)
                return false;

            if (_zoomWindowPtr != IntPtr.Zero)
                ShowWindow(_zoomWindowPtr, show ? SW_SHOW : SW_HIDE);

            return true;
        }

        #endregion

        #region -------- private methods --------

        /// <summary>
        /// Unlike EmbedZoomWindow, this neither looks up the handle nor touches the system menu; it
        /// re-applies parent, style and position from the current panel rectangle.
        /// </summary>
        bool ResizeEmbedZoomWindow()
        {
            if(!_isMeetingStarted)
                return false;

            _videoWindowRectangle = GetVideoGridWindowRectangle();

            if (_videoWindowRectangle != null)
            {
                // The host HWND is the one of the WPF window that contains the panel; without a
                // presentation source the method stops and returns false.
                var hwndSource = (HwndSource)PresentationSource.FromVisual(_hostPanel);
                if (hwndSource == null)
                    return false;

                var hostPtr = hwndSource.Handle;

                SetParent(_zoomWindowPtr, hostPtr);

                // The cast through long keeps the low 32 bits, which hold the style flags;
                // clearing caption, thick frame and both box bits leaves a borderless window that
                // the user cannot move, resize, minimize or maximize.
                var windowStyle = (uint)(long)GetWindowLongPtr(_zoomWindowPtr, GWL_STYLE);
                windowStyle = windowStyle & ~(uint)WS_CAPTION & ~(uint)WS_THICKFRAME & ~WS_MINIMIZEBOX & ~WS_MAXIMIZEBOX;
                SetWindowLongPtr(new HandleRef(this, _zoomWindowPtr), GWL_STYLE, (IntPtr)(windowStyle));
                // The flag value 20 is SWP_NOACTIVATE (0x10) plus SWP_NOZORDER (0x04), so the
                // window is moved and sized without taking focus, and the insert-after argument is
                // ignored.
                SetWindowPos(_zoomWindowPtr, (int)hostPtr, (int)_videoWindowRectangle?.Left, (int)_videoWindowRectangle?.Top, (int)_videoWindowRectangle?.Width, (int)_videoWindowRectangle?.Height, 20);
            }

            return true;
        }

        bool EmbedZoomWindow()
        {
            // The window is searched for only while no handle is cached; the method still returns
            // true when no window is found.
            if(_zoomWindowPtr == IntPtr.Zero)
                _zoomWindowPtr = GetWindowHandleBasedOnTitle("Zoom");
            _videoWindowRectangle = GetVideoGridWindowRectangle();

            if (_zoomWindowPtr != IntPtr.Zero && _videoWindowRectangle != null)
            {
                var hwndSource = (HwndSource)PresentationSource.FromVisual(_hostPanel);
                if (hwndSource == null)
                    return false;

                var hostPtr = hwndSource.Handle;

                SetParent(_zoomWindowPtr, hostPtr);

                IntPtr style = GetSystemMenu(_zoomWindowPtr, false);
                if (style != IntPtr.Zero)
                {
                    // MF_BYCOMMAND is zero, so SC_CLOSE is read as a command id and the Close
                    // entry of the window's system menu is greyed.
                    EnableMenuItem(style, SC_CLOSE, MF_GRAYED);
                }

                var windowStyle = (uint)(long)GetWindowLongPtr(_zoomWindowPtr, GWL_STYLE);
                windowStyle = windowStyle & ~(uint)WS_CAPTION & ~(uint)WS_THICKFRAME & ~WS_MINIMIZEBOX & ~WS_MAXIMIZEBOX;
                SetWindowLongPtr(new HandleRef(this, _zoomWindowPtr), GWL_STYLE, (IntPtr)(windowStyle));
                SetWindowPos(_zoomWindowPtr, (int)hostPtr, (int)_videoWindowRectangle?.Left, (int)_videoWindowRectangle?.Top, (int)_videoWindowRectangle?.Width, (int)_videoWindowRectangle?.Height, 20);
            }
            return true;
        }

        /// <summary>
        /// In a 64-bit process IntPtr.Size is 8 and the SetWindowLongPtr export is used; 32-bit
        /// user32 exports only SetWindowLong, so there the value is narrowed to int.
        /// </summary>
        public static IntPtr SetWindowLongPtr(HandleRef hWnd, int nIndex, IntPtr dwNewLong)
        {
            if (IntPtr.Size == 8)
            {
                return SetWindowLongPtr64(hWnd, nIndex, dwNewLong);
            }
            else
            {
                return new IntPtr(SetWindowLong32(hWnd, nIndex, dwNewLong.ToInt32()));
            }
        }

        /// <summary>
        /// Keeps the main window of processes named eNet whose title contains the text; if several
        /// match, the last one enumerated wins, and IntPtr.Zero means none matched.
        /// </summary>
        private IntPtr GetWindowHandleBasedOnTitle(string title)
        {
            IntPtr zoomWindowPtr = IntPtr.Zero;
            foreach (var proc in Process.GetProcesses())
            {
                if (proc.MainWindowTitle.Contains(title))
                {
                    if (proc?.ProcessName == "eNet")
                    {
                        zoomWindowPtr = proc.MainWindowHandle;
                    }
                }
            }
            return zoomWindowPtr;
        }

        /// <summary>
        /// The panel's top-left corner is translated into container coordinates, unscaled, and
        /// shifted right by the unscaled side column width; the size is the DPI-scaled actual size.
        /// Any exception, such as a missing panel, and a zero height both yield null, which callers
        /// treat as nothing to place.
        /// </summary>
        private Rect? GetVideoGridWindowRectangle()
        {
            Rect? rect = null;
            try
            {
                Point leftTopPoint = _hostPanel.TranslatePoint(new Point(0,0), _hostContainer);
                leftTopPoint = Telranor.Utilities.Dpi.Unscale(leftTopPoint);

                var panelActualSize = Telranor.Utilities.Dpi.Scale(new System.Drawing.Size((int)_hostPanel.ActualWidth, (int)_hostPanel.ActualHeight));

                if (panelActualSize.Height > 0)
                    rect = new Rect(leftTopPoint.X + Telranor.Utilities.Dpi.Unscale(new Point(SIDE_ACTION_COLUMN_WIDTH, 0)).X, leftTopPoint.Y, panelActualSize.Width, panelActualSize.Height);
            }
            catch (Exception)
            {
            }
            return rect;
        }

        #endregion

        #region ------- private fields -------
        Rect? _videoWindowRectangle;
        Panel _hostPanel;
        UIElement _hostContainer;
        bool _isMeetingStarted;
        IntPtr _zoomWindowPtr = IntPtr.Zero;
        #endregion

        private const int SIDE_ACTION_COLUMN_WIDTH = 90;  // Width of column that contains Participants button and Chat button
        const int WINDOWS_BAR_HEIGHT = 20;
    }
}
