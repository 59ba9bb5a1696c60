/*
 * Shows one video control maximised in a borderless window. The VideoControl property finds it
 * among the grid's children, so adding and removing controls changes what the key and mouse
 * handlers act on. Escape asks the control to leave full screen, and a left click shows its
 * overlay and PTZ controls.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telranor.eNet.Video.Zoom;
using Telranor.eNet.Video.Controls;

namespace Telranor.eNet.Video.Windows
{
    public partial class FullScreenVideoWindow : Window
    {
        /// <summary>
        /// Returns the first VideoControl child of the grid, or null when there is none.
        /// </summary>
        public VideoControl VideoControl => _mainGrid.Children.OfType<VideoControl>().FirstOrDefault();
        public VideoContainerControl VideoContainerControl { get; set; }

        public FullScreenVideoWindow()
        {
            InitializeComponent();

            // UI Settings
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// A control already in the grid is ignored, so full-screen mode is not set twice.
        /// </summary>
        public void AddVideoControl(VideoControl videoControl) 
        {
            if (_mainGrid.Children.Contains(videoControl))
                return;

            videoControl.SetFullScreenMode(true);
            _mainGrid.Children.Add(videoControl);
        }

        public void RemoveZoomVideoControl()
        {
            if (VideoControl == null)
                return;

            // Captured first because VideoControl is computed from the grid and returns null once
            // the control is removed, which would leave nothing to call SetFullScreenMode(false)
            // on.
            VideoControl videoControl = VideoControl;
            _mainGrid.Children.Remove(VideoControl);
            videoControl.SetFullScreenMode(false);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape)
                return;

            if (VideoControl != null)
            {
                VideoControl.ExitFullScreenVideo();
            }

            // The Escape key is marked handled even when no video control is present.
            e.Handled = true;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (VideoControl == null)
                return;

            VideoControl.ShowFullScreenOverlayWindow(true);
            VideoControl.ShowPtzControls();

            e.Handled = true;
        }
    }
}
