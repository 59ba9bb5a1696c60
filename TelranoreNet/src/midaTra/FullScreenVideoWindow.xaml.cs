using System.Windows;
using System.Windows.Input;

namespace Telranor.eNet.midaTra
{
    /// <summary>
    /// This class is a window that displays a full screen video
    /// </summary>
    public partial class FullScreenVideoWindow : Window
    {
        /// <summary>
        /// The video control shown on this full screen window
        /// </summary>
        public VideoControl VideoControl { get; set; }

        /// <summary>
        /// The video container control on the main window behind this full screen window
        /// The zoomed video control will be moved here when the full screen window is closed
        /// </summary>
        public VideoContainerControl VideoContainerControl { get; set; }



        /// <summary>
        /// Constructor
        /// </summary>
        public FullScreenVideoWindow()
        {
            InitializeComponent();
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;
        }


        /// <summary>
        /// Add the video control being zoomed to the full screen window
        /// </summary>
        /// <param name="videoControl"></param>
        public void AddVideoControl(VideoControl videoControl)
        {
            // Adding the same control twice is a no-op, which avoids an exception from a control
            // that already has this parent.
            if (_mainGrid.Children.Contains(videoControl)) return;

            VideoControl = videoControl;
            VideoControl.SetFullScreenMode(true);
            _mainGrid.Children.Add(VideoControl);
        }


        /// <summary>
        /// Remove the zoomed video control from the full screen video window
        /// </summary>
        public void RemoveZoomVideoControl()
        {
            // Safe to call more than once; after the first call VideoControl is null and nothing
            // happens.
            if (VideoControl == null) return;

            _mainGrid.Children.Remove(VideoControl);
            VideoControl.SetFullScreenMode(false);
            VideoControl = null;
        }


        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape is marked handled, so it does not reach other handlers and does not close
            // full screen.
            if (e.Key == Key.Escape) e.Handled = true;
        }
    }
}
