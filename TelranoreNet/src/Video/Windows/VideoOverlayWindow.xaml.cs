using Telranor.eNet.Video.Controls;
using Telranor.eNet.Video.Ptz;
using Telranor.eNet.Video.Services;
using Telranor.Utilities;
using NLog;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Telranor.eNet.Video.Windows
{
    /// <summary>
    /// Interaction logic for VideoOverlayWindow.xaml
    /// </summary>
    public partial class VideoOverlayWindow : Window
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The overlay timeout in seconds. After this timeout,
        /// the PTZ controls are hidden.
        /// </summary>
        private const int OVERLAY_TIMEOUT = 5;

        /// <summary>
        /// The duration in seconds to wait with a preset button
        /// pressed until the current setting is set. When the
        /// duration is reached the preset button blinks.
        /// </summary>
        private const int PRESET_SET_DURATION = 2;

        /// <summary>
        /// The duration in seconds to blink a preset button
        /// indicating that the current setting has been set.
        /// </summary>
        private const int PRESET_BLINK_DURATION = 1;

        /// <summary>
        /// The video control.
        /// </summary>
        private readonly IVideoControl _videoControl;

        /// <summary>
        /// The video service.
        /// </summary>
        private readonly IVideoService _videoService;

        /// <summary>
        /// The camera controller.
        /// </summary>
        private readonly ICameraController _cameraController;

        /// <summary>
        /// The timer that hides the PTZ controls window.
        /// </summary>
        private DispatcherTimer _hidePtzControlsTimer;

        /// <summary>
        /// The timer used to determine if a preset button is pressed for 
        /// a long time.
        /// </summary>
        private DispatcherTimer _presetSetTimer;

        /// <summary>
        /// The timer used to make the preset button stop blinking.
        /// </summary>
        private DispatcherTimer _presetBlinkTimer;

        /// <summary>
        /// The preset index that is being set. This is updated when
        /// a preset button is pressed.
        /// </summary>
        private int _presetIndexBeingSet;

        /// <summary>
        /// We temporarily ignore preset button input when the preset button
        /// is pressed for a long time and blinking. This avoids 
        /// interfering with the preset that is being set.
        /// </summary>
        private bool _ignorePresetButtonPresses;

        /// <summary>
        /// Indicates whether a camera control button is down. When this
        /// is false the control buttons that hide/show the PTZ controls
        /// also restart the overlay window hide timer when the control buttons
        /// are pressed.
        /// </summary>
        private bool _isCameraControlButtonDown;

        /// <summary>
        /// Indicates whether the user is drawing a zoom rectangle.
        /// </summary>
        private bool _isDrawingZoomRectangle;

        /// <summary>
        /// The start point of the zoom rectangle. Initialize to zero so
        /// we don't get compile warnings.
        /// </summary>
        private Point _rectangleStartPoint = new Point(0,0);

        /// <summary>
        /// The end of the zoom rectangle.
        /// </summary>
        private Point _rectangleEndPoint;

        /// <summary>
        /// Indicates whether the PTZ controls are visible (turned on. This
        /// does not necessarily mean the PTZ controls Ptz.Visible is true since
        /// the overlay window will hide the controls after it times out in case
        /// a user is viewing a remote station.
        /// </summary>
        private bool _arePtzControlsVisible;

        /// <summary>
        /// The top left corner location point.
        /// https://stackoverflow.com/questions/3965156/avoid-creating-a-new-point-in-getter-for-better-performance
        /// Avoids creating a new point in the getter for better performance.
        /// </summary>
        private Point _leftTopLeftCornerPoint = new Point(0.0, 0.0);

        /// <summary>
        /// Indicates whether the recording indicator is visible.
        /// </summary>
        private  bool _isRecordingIndicatorVisible;

        /// <summary>
        /// The timer that makes the recording indicator blink.
        /// </summary>
        private DispatcherTimer _recordingBlinkTimer;

        /// <summary>
        /// Half period of the recording dot blink, in seconds.
        /// </summary>
        private const double  BLINK_INTERVAL_IN_SECONDS = 0.5;

        /// <summary>
        /// The baseline of the button bar
        /// that is shown at the bottom of the overview window. If this
        /// is null no button bar is defined.
        /// </summary>
        private DockPanel _buttonDockPanel;

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        /// <param name="videoControl">The video control to place the overlay
        /// window over.</param>
        /// <param name="videoService">The video service.</param>
        /// <param name="cameraController">The camera controller.</param>
        public VideoOverlayWindow(IVideoControl videoControl, IVideoService videoService, ICameraController cameraController)
        {
            InitializeComponent();
 
            // AllowsTransparency needs WindowStyle None and must be set before the window is
            // shown, or WPF throws.
            this.AllowsTransparency = true;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStyle = WindowStyle.None;
            this.ShowInTaskbar = false;
            // With a null background the window only takes mouse input where something is drawn.
            // The nearly transparent background rectangle in the XAML gives it a surface to click.
            this.Background = null; 

            // Buttons mark MouseLeftButtonDown and MouseLeftButtonUp as handled, and these
            // handlers are added without handledEventsToo. So pressing a PTZ or preset button
            // never starts or ends a zoom rectangle.
            this.MouseLeftButtonDown += VideoOverlayWindow_MouseLeftButtonDown;
            this.MouseLeftButtonUp += VideoOverlayWindow_MouseLeftButtonUp;
            this.MouseMove += VideoOverlayWindow_MouseMove;
            this.MouseLeave += VideoOverlayWindow_MouseLeave;

            _videoControl = videoControl;
            _videoService = videoService;
            _cameraController = cameraController;
        }

        #region Event Handlers

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the VideoOverlayWindow.
        /// </summary>
        private void VideoOverlayWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The first click on hidden controls only reveals them. A drag starts on a later
            // click.
            if (_arePtzControlsVisible)
            {
                Point startPoint = e.GetPosition(this);
                StartZoomRectangle(startPoint);
            }
            else
            {
                ShowPtzControls(true);
            }
        }

        /// <summary>
        /// Handles the MouseMove event of the VideoOverlayWindow.
        /// </summary>
        private void VideoOverlayWindow_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDrawingZoomRectangle)
            {
                Point endPoint = e.GetPosition(this);
                UpdateZoomRectangle(endPoint);
            }
        }

        /// <summary>
        /// Handles the MouseLeave event of the VideoOverlayWindow.
        /// </summary>
        private void VideoOverlayWindow_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Leaving the window cancels the drag without moving the camera. The mouse is not
            // captured, so a release outside the window is never seen.
            if (_isDrawingZoomRectangle)
            {
                StopZoomRectangle();
            }
        }

        /// <summary>
        /// Handles the MouseLeftButtonUp event of the VideoOverlayWindow.
        /// </summary>
        private void VideoOverlayWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDrawingZoomRectangle)
            {
                Point endPoint = e.GetPosition(this);
                ExecuteZoomRectangle(endPoint);
            }
        }

        /// <summary>
        /// Executes a zoom rectangle.
        /// </summary>
        /// <param name="endPoint">End point.</param>
        private void ExecuteZoomRectangle(Point endPoint)
        {
            double zoomPercentage;
            Point centerRectangleCoordinates;

            // If the user just tapped the zoom rectangle instead of dragging it,
            // we use 100% zoom on the center point of the tap.
            if (WasJustATap() == true)
            {
                // The release point lies within 2 pixels of the press point, so either could serve
                // as the center.
                centerRectangleCoordinates = endPoint;
                zoomPercentage = 100;
            }
            else
            {
                // Goto the center of the zoom rectangle.
                centerRectangleCoordinates = new Point((double)_zoomRectangle.GetValue(Canvas.LeftProperty) + _zoomRectangle.Width / 2,
                                      (double)_zoomRectangle.GetValue(Canvas.TopProperty) + _zoomRectangle.Height / 2);

                // Size relative to the window, e.g. a 200 by 100 drag over 800 by 600 gives 25 and
                // 16.7. Math.Max keeps 25, so the larger side of the box decides the zoom.
                double zoomPercentageX = (_zoomRectangle.Width / this.Width) * 100;
                double zoomPercentageY = (_zoomRectangle.Height / this.Height) * 100;

                zoomPercentage = Math.Max(zoomPercentageX, zoomPercentageY);
            }

            Point centerRectangleCoordinatesInPercentage = CoordinatesToPercentage(centerRectangleCoordinates);

            // Goto the rectangle coordinates with a zoom percentage that is in line 
            // with the size of the rectangle compared to the size of the overlay window.
            if (_cameraController != null)
            {
                // The casts truncate, so 16.7 becomes 16. All three values are percentages of the
                // overlay, not pixels.
                _cameraController.GotoPercentage((int)centerRectangleCoordinatesInPercentage.X, (int)centerRectangleCoordinatesInPercentage.Y, (int)zoomPercentage);
            }

            StopZoomRectangle();
        }

        /// <summary>
        /// Returns true if the width and height of the zoom rectangle
        /// are both 2 pixels or less since the update.
        /// 
        /// The zoom of a single pixel can be quite sensitive to jitters so
        /// we increase the tolerance to 2 pixels.
        /// </summary>
        private bool WasJustATap()
        {
            // StartZoomRectangle resets Width and Height to 0, so a press with no MouseMove counts
            // as a tap. This also keeps the Canvas.Left and Canvas.Top left over from an earlier
            // drag from being read.
            if (_zoomRectangle.Width <= 2 &&
                _zoomRectangle.Height <= 2)
                return true;

            return false;
        }

        /// <summary>
        /// Starts the zoom rectangle.
        /// </summary>
        /// <param name="startPoint">Start point.</param>
        private void StartZoomRectangle(Point startPoint)
        {
            _isDrawingZoomRectangle = true;
            _rectangleStartPoint = startPoint;
            _rectangleEndPoint = startPoint; // Init the end point so it's consistent
            _zoomRectangle.Width = 0;
            _zoomRectangle.Height = 0;
            _zoomRectangle.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Updates the zoom rectangle in progress.
        /// </summary>
        /// <param name="endPoint">End point.</param>
        private void UpdateZoomRectangle(Point endPoint)
        {
            _rectangleEndPoint = endPoint;

            // Determine the left and top of the rectangle
            // and position it.
            _zoomRectangle.SetValue(Canvas.LeftProperty, Math.Min(_rectangleStartPoint.X, _rectangleEndPoint.X));
            // Taking the minimum of both points lets the drag go in any direction, e.g. from
            // bottom right to top left.
            _zoomRectangle.SetValue(Canvas.TopProperty, Math.Min(_rectangleStartPoint.Y, _rectangleEndPoint.Y));

            // Determine the width and height of the rectangle.
            _zoomRectangle.Width = Math.Abs(_rectangleEndPoint.X - _rectangleStartPoint.X);
            _zoomRectangle.Height = Math.Abs(_rectangleEndPoint.Y - _rectangleStartPoint.Y);
        }

        /// <summary>
        /// Stops the zoom rectangle.
        /// </summary>
        private void StopZoomRectangle()
        {
            _isDrawingZoomRectangle = false;
            _zoomRectangle.Visibility = Visibility.Hidden;
            // _hideTimer_Tick stops the timer and skips hiding while a drag is active. Without
            // this restart the controls would stay up after the drag.
            RestartHidePtzControlsTimer();
        }

        /// <summary>
        /// Turns the rectangle coordinates relative to the overlay window into
        /// percentage coordinates that we can use to goto. 
        /// 
        /// The zero horizontal pixel position is -100% and the zero vertical pixel position
        /// is +100%.
        /// 
        /// The left top corner of the video control is the zero position horizontally and 
        /// the bottom of the video control is the zero vertical position.
        /// </summary>
        /// <param name="pixelPosition">Pixel position.</param>
        /// <returns>Point.</returns>
        private Point CoordinatesToPercentage(Point pixelPosition)
        {
            // Get the percentage increment per horizontal pixel and
            // vertical pixel.
            double horizontalIncrement = 200 / this.Width;
            // Worked example at 800 by 600: a press at (400, 150) gives 400 × 0.25 = 100 and 150 ×
            // 0.333 = 50, which shift to 0 and −50 and invert to 50. Width and Height here are the
            // host size copied in by SyncOverlayPosition.
            double verticalIncrement = 200 / this.Height;

            // Determine the pixel position in percentage.
            int percentageX = (int)(pixelPosition.X * horizontalIncrement);
            int percentageY = (int)(pixelPosition.Y * verticalIncrement);

            // Shifting by 100 puts the overlay center at 0, so X runs from −100 at the left edge
            // to +100 at the right edge. The int casts above truncate before the shift, e.g. 99.9
            // becomes 99.
            int outx = percentageX - 100;
            int outy = percentageY - 100;

            // Invert vertical percentage.
            outy = -outy;

            // After the inversion the top edge is +100 and the bottom edge −100.
            return new Point(outx, outy);
        }

        /// <summary>
        /// Handles the PreviewMouseUp event of the RelativeGotoButton control.
        /// </summary>
        private void _relativeGotoButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Handles the PreviewMouseUp event of the AbsoluteGotoButton control.
        /// </summary>
        private void _absoluteGotoButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {           
        }

        /// <summary>
        /// Handles the Loaded event of the Window control.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the video host is not enabled we exit since in that case
            // the video window is separate and we don't need an overlay window.
            if (_videoControl.VideoHost == null)
            {
                return;
            }

            _hidePtzControlsTimer = new DispatcherTimer();
            _hidePtzControlsTimer.Interval = TimeSpan.FromSeconds(OVERLAY_TIMEOUT);
            _hidePtzControlsTimer.Tick += _hideTimer_Tick;
            
            _presetSetTimer = new DispatcherTimer();
            // new TimeSpan(0, 0, n) is hours, minutes, seconds, so this is PRESET_SET_DURATION
            // seconds.
            _presetSetTimer.Interval = new TimeSpan(0, 0, PRESET_SET_DURATION);
            _presetSetTimer.Tick += _presetSetTimer_Tick;

            _presetBlinkTimer = new DispatcherTimer();
            _presetBlinkTimer.Interval = new TimeSpan(0, 0, PRESET_BLINK_DURATION);
            _presetBlinkTimer.Tick += _presetBlinkTimer_Tick;

            // Starts with the controls hidden. The window stays fully transparent unless the
            // recording mark is already shown.
            ShowPtzControls(false);
            // LayoutUpdated fires after any layout pass, not only the host's, so
            // SyncOverlayPosition runs often and must stay cheap.
            _videoControl.VideoHost.LayoutUpdated += _videoHost_LayoutUpdated;
        }

        /// <summary>
        /// Handles the PreviewMouseDown event of the Window control.
        /// </summary>
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Preview events tunnel through the window first, so any press, including one on the
            // buttons, resets the idle timeout.
            RestartHidePtzControlsTimer();
        }

        /// <summary>
        /// Handles the Tick event of the _hideTimer control.
        /// </summary>
        private void _hideTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer one-shot; it only runs again after
            // RestartHidePtzControlsTimer.
            _hidePtzControlsTimer.Stop();
            // While a button is held or a drag is in progress the controls stay up. The release
            // handlers restart the count.
            if (_isCameraControlButtonDown == false &&
                _isDrawingZoomRectangle == false)
            {
                ShowPtzControls(false);
            }
        }

        /// <summary>
        /// Restarts the hide PTZ controls timer.
        /// </summary>
        private void RestartHidePtzControlsTimer()
        {
            // Stop before Start so the full OVERLAY_TIMEOUT counts from this call.
            _hidePtzControlsTimer.Stop();
            _hidePtzControlsTimer.Start();
        }

        /// <summary>
        /// Shows/hides the PTZ controls.
        /// </summary>
        /// <param name="show">If set to true PTZ controls are shown.</param>
        public void ShowPtzControls(bool show)
        {
            // If the PTZ controls are turned off, we don't show them regardless of the value
            // of the show parameter.
            if (show == true &&
                Globals.Settings.Ptz.EnablePtz == false)
            {
                // The setting only blocks showing. Hiding always runs, so the controls can be
                // turned off even with PTZ disabled.
                return;
            }

            // When the PTZ controls are displayed start a timer that will
            // automatically hide them after a while.
            if (show == true)
            {
                // Update preset button text so it always matches the text in
                // Administrative view. This is necessary to update the preset button
                // text when the user modifies the preset name in Administrative view.
                UpdatePresetButtonText();
                // Each show gets a fresh OVERLAY_TIMEOUT before the controls hide again.
                RestartHidePtzControlsTimer();
            }

            _zoomOutButton.Visibility = (show == true) ? Visibility.Visible : Visibility.Collapsed;
            _upButton.Visibility = (show == true) ? Visibility.Visible : Visibility.Collapsed;
            _zoomInButton.Visibility = (show == true) ? Visibility.Visible : Visibility.Collapsed;
            _leftButton.Visibility = (show == true) ? Visibility.Visible : Visibility.Collapsed;
            _downButton.Visibility = (show == true) ? Visibility.Visible : Visibility.Collapsed;
            _rightButton.Visibility = (show == true) ? Visibility.Visible : Visibility.Collapsed;
            
            _preset1Button.Visibility = (show == true) ? Visibility.Visible : Visibility.Collapsed;
            _preset2Button.Visibility = (show == true) ? Visibility.Visible : Visibility.Collapsed;
            _preset3Button.Visibility = (show == true) ? Visibility.Visible : Visibility.Collapsed;

            _horizontalReticuleRectangle.Visibility = (show == true) ? Visibility.Visible : Visibility.Collapsed;
            _verticalReticuleRectangle.Visibility = (show == true) ? Visibility.Visible : Visibility.Collapsed;
            
            // Must be set before ShowOverlay, which reads it to decide whether the window may go
            // fully transparent.
            _arePtzControlsVisible = show;

            ShowOverlay(show);
        }

        /// <summary>
        /// Show/hide the recording indicator.
        /// </summary>
        public void ShowRecordingIndicator(bool show)
        {
            // https://stackoverflow.com/questions/45699727/simple-blinking-with-dispatchertimer
            StartRecordingBlinkTimer(show);

            _recTextImage.Visibility = (show == true) ? Visibility.Visible : Visibility.Collapsed;
            // Set after stopping the timer, so the dot is hidden whatever phase the blink was in.
            _recDotImage.Visibility = (show == true) ? Visibility.Visible : Visibility.Collapsed;

            // Same order as in ShowPtzControls, because ShowOverlay reads this flag.
            _isRecordingIndicatorVisible = show;

            ShowOverlay(show);
        }

        /// <summary>
        /// Starts or stops the recording blink timer.
        /// </summary>
        private  void StartRecordingBlinkTimer(bool start)
        {
            // Created only once, so repeated calls never add a second Tick handler.
            if (_recordingBlinkTimer == null)
            {
                _recordingBlinkTimer = new DispatcherTimer();
                // At 0.5 seconds the dot toggles twice a second, giving one on-off cycle per
                // second.
                _recordingBlinkTimer.Interval = TimeSpan.FromSeconds(BLINK_INTERVAL_IN_SECONDS);
                _recordingBlinkTimer.Tick += _recordingBlinkTimer_Tick;
            }

            if (start)
            {
                _recordingBlinkTimer.Start();
            }
            else
            {
                _recordingBlinkTimer.Stop();
            }
        }

        /// <summary>
        /// Callback for the recording blink timer.
        /// </summary>
        private void _recordingBlinkTimer_Tick(object sender, EventArgs e)
        {
            // Only the dot blinks; the text image stays visible.
            _recDotImage.Visibility = _recDotImage.Visibility == Visibility.Visible ?
                Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Shows/hides the overlay.
        /// </summary>
        public void ShowOverlay(bool show)
        {
            if (show == true)
            {
                this.Opacity = 1;
            }
            else if (_arePtzControlsVisible == false &&
                    _isRecordingIndicatorVisible == false)
            {
                // Opacity drops to 0 only when neither the PTZ controls nor the recording mark
                // needs the window. Hiding one leaves the other visible.
                this.Opacity = 0;
            }
        }

        /// <summary>
        /// Adds the button bar to the overlay window. The button
        /// bar appears at the bottom of the overlay window.
        /// </summary>
        public void AddButtonBar(DockPanel dockPanel)
        {
            _buttonDockPanel = dockPanel;

            _buttonBorder.Child = _buttonDockPanel;

            _buttonDockPanel.MouseEnter += _buttonDockPanel_MouseEnter;
            _buttonDockPanel.MouseLeave += _buttonDockPanel_MouseLeave;
        }


        /// <summary>
        /// Handles the MouseEnter event of the _buttonDockPanel control.
        /// </summary>
        private void _buttonDockPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            // While the pointer is over the button bar the controls never time out. MouseLeave
            // restarts the count.
            _hidePtzControlsTimer.Stop();
        }

        /// <summary>
        /// Handles the MouseLeave event of the _buttonDockPanel control.
        /// </summary>
        private void _buttonDockPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            RestartHidePtzControlsTimer();
        }

        /// <summary>
        /// Removes the button bar from the overlay window.
        /// </summary>
        public void RemoveButtonBar()
        {
            if (_buttonDockPanel != null)
            {
                // Unsubscribing keeps a removed panel from stopping or restarting the hide timer.
                // With no bar added, the call only clears the border.
                _buttonDockPanel.MouseEnter -= _buttonDockPanel_MouseEnter;
                _buttonDockPanel.MouseLeave -= _buttonDockPanel_MouseLeave;
            }

            _buttonBorder.Child = null;
            _buttonDockPanel = null;
        }

        /// <summary>
        /// Called when the main window location changed.
        /// </summary>
        public void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            SyncOverlayPosition();
        }

        /// <summary>
        /// Called when the video control host layout has been updated. This
        /// will update the location and width/height of the video control so it
        /// matches the video host. The video host in this case is a Windows Form
        /// Host as long as the video window isn't a separate Window.
        /// </summary>
        private void _videoHost_LayoutUpdated(object sender, EventArgs e)
        {
            SyncOverlayPosition();
        }

        /// <summary>
        /// Returns the left top corner point where the origin is where the 
        /// overlay window is.
        /// </summary>
        private Point GetLeftTopCornerPoint()
        {
            // Point is a struct, so the caller gets a copy. Resetting it each call keeps the
            // origin at the host's top left.
            _leftTopLeftCornerPoint.X = 0;
            _leftTopLeftCornerPoint.Y = 0;

            return _leftTopLeftCornerPoint;
        }

        /// <summary>
        /// Sync the position of the overlay window with the video control.
        /// </summary>
        public void SyncOverlayPosition()
        {
            // It can happen that the video host has been closed but the
            // overlay window hasn't been closed yet. If so, we exit.
            if (PresentationSource.FromVisual(_videoControl.VideoHost) == null)
            {
                // PointToScreen throws when the visual is not connected to a presentation source,
                // hence this check.
                return;
            }

            // Use DPI aware transform.
            // https://social.msdn.microsoft.com/Forums/vstudio/en-US/970b0014-4005-48b6-bc7c-eb2e1d0efec2/get-screen-location-and-size-of-usercontrol-or-window-regardless-of-dpi?forum=wpf
            Point videoControlScreenLocation = Dpi.Scale(_videoControl.VideoHost.PointToScreen(GetLeftTopCornerPoint()));

            // PointToScreen returns device pixels while Left and Top are device-independent units,
            // which is why the point passes through Dpi.Scale. ActualWidth and ActualHeight are
            // already device-independent and are copied unscaled.
            Left = videoControlScreenLocation.X;
            Top = videoControlScreenLocation.Y;

            Width = _videoControl.VideoHost.ActualWidth;
            // CoordinatesToPercentage and the zoom calculation divide by these sizes.
            Height = _videoControl.VideoHost.ActualHeight;
        }

        /// <summary>
        /// Handles the KeyDown event of the Window control.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Only Escape is marked handled; other keys keep routing.
                _videoService.ExitFullScreenLayout();
            }
            else
            {
                return;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Handles the PreviewMouseDown event of the _leftButton control.
        /// </summary>
        private void _leftButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Tells _hideTimer_Tick not to hide the controls while the camera is moving.
            _isCameraControlButtonDown = true;

            if (_cameraController != null)
            { 
                _cameraController.LeftPressed();
            }
        }

        /// <summary>
        /// Handles the PreviewMouseUp event of the _leftButton control.
        /// </summary>
        private void _leftButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _isCameraControlButtonDown = false;

            if (_cameraController != null)
            {
                _cameraController.LeftReleased();
            }

            // The hide timer may have ticked and stopped while the button was held. Restarting it
            // here hides the controls OVERLAY_TIMEOUT after release.
            RestartHidePtzControlsTimer(); 
        }

        /// <summary>
        /// Handles the PreviewMouseDown event of the _rightButton control.
        /// </summary>
        private void _rightButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _isCameraControlButtonDown = true;

            if (_cameraController != null)
            {
                _cameraController.RightPressed();
            }
        }

        /// <summary>
        /// Handles the PreviewMouseUp event of the _rightButton control.
        /// </summary>
        private void _rightButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _isCameraControlButtonDown = false;

            if (_cameraController != null)
            {
                _cameraController.RightReleased();
            }

            RestartHidePtzControlsTimer();
        }

        /// <summary>
        /// Handles the PreviewMouseDown event of the _downButton control.
        /// </summary>
        private void _downButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _isCameraControlButtonDown = true;

            if (_cameraController != null)
            {
                _cameraController.DownPressed();
            }
        }

        /// <summary>
        /// Handles the PreviewMouseUp event of the _downButton control.
        /// </summary>
        private void _downButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _isCameraControlButtonDown = false;

            if (_cameraController != null)
            {
                _cameraController.DownReleased();
            }

            RestartHidePtzControlsTimer();
        }

        /// <summary>
        /// Handles the PreviewMouseDown event of the _upButton control.
        /// </summary>
        private void _upButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _isCameraControlButtonDown = true;

            if (_cameraController != null)
            {
                _cameraController.UpPressed();
            }
        }

        /// <summary>
        /// Handles the PreviewMouseUp event of the _upButton control.
        /// </summary>
        private void _upButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _isCameraControlButtonDown = false;

            if (_cameraController != null)
            {
                _cameraController.UpReleased();
            }

            RestartHidePtzControlsTimer();
        }

        /// <summary>
        /// Handles the PreviewMouseDown event of the _zoomOutButton control.
        /// </summary>
        private void _zoomOutButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _isCameraControlButtonDown = true;

            if (_cameraController != null)
            {
                _cameraController.ZoomOutPressed();
            }
        }

        /// <summary>
        /// Handles the PreviewMouseUp event of the _zoomOutButton control.
        /// </summary>
        private void _zoomOutButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _isCameraControlButtonDown = false;

            if (_cameraController != null)
            {
                _cameraController.ZoomOutReleased();
            }

            RestartHidePtzControlsTimer();
        }

        /// <summary>
        /// Handles the PreviewMouseDown event of the _zoomInButton control.
        /// </summary>
        private void _zoomInButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _isCameraControlButtonDown = true;

            if (_cameraController != null)
            {
                _cameraController.ZoomInPressed();
            }
        }

        /// <summary>
        /// Handles the PreviewMouseUp event of the _zoomInButton control.
        /// </summary>
        private void _zoomInButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _isCameraControlButtonDown = false;

            if (_cameraController != null)
            {
                _cameraController.ZoomInReleased();
            }

            RestartHidePtzControlsTimer();
        }

        /// <summary>
        /// Handles the PreviewMouseDown event of the _preset1Button control.
        /// </summary>
        private void _preset1Button_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Buttons 1 to 3 map to preset indexes 0 to 2.
            PresetDown(0);
        }

        /// <summary>
        /// Handles the PreviewMouseUp event of the _preset1Button control.
        /// </summary>
        private void _preset1Button_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            PresetUp(0);
        }

        /// <summary>
        /// Handles the PreviewMouseDown event of the _preset2Button control.
        /// </summary>
        private void _preset2Button_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            PresetDown(1);
        }

        /// <summary>
        /// Handles the PreviewMouseUp event of the _preset2Button control.
        /// </summary>
        private void _preset2Button_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            PresetUp(1);
        }

        /// <summary>
        /// Handles the PreviewMouseDown event of the _preset3Button control.
        /// </summary>
        private void _preset3Button_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            PresetDown(2);
        }

        /// <summary>
        /// Handles the PreviewMouseUp event of the _preset3Button control.
        /// </summary>
        private void _preset3Button_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            PresetUp(2);
        }

        /// <summary>
        /// A preset button has been pressed for a short or long time.
        /// </summary>
        /// <param name="presetIndex">The preset index.</param>
        private void PresetDown(int presetIndex)
        {
            // Ignore input when a button is pressed for a long time and
            // blinking.
            if (_ignorePresetButtonPresses == true)
            {
                return;
            }

            // Only one preset can be pending. A press on another button replaces the index and
            // restarts the 2 second count.
            _presetIndexBeingSet = presetIndex;
            _isCameraControlButtonDown = true;
            _presetSetTimer.Stop();
            _presetSetTimer.Start();
        }

        /// <summary>
        /// A preset button has been released.
        /// </summary>
        /// <param name="presetIndex">The preset index.</param>
        private void PresetUp(int presetIndex)
        {
            // Ignore input when a button is pressed for a long time and
            // blinking.
            if (_ignorePresetButtonPresses == true)
            {
                return;
            }

            // A release before PRESET_SET_DURATION stops the timer before it ticks, so the press
            // counts as a recall (false). Holding past 2 seconds lets _presetSetTimer_Tick store
            // the preset (true) instead.
            _presetSetTimer.Stop();
            if (_cameraController != null)
            {
                _cameraController.PresetClicked(presetIndex, false);
            }
            _isCameraControlButtonDown = false;
            RestartHidePtzControlsTimer();
        }

        /// <summary>
        /// The preset button timer has ticked indicating that the preset button
        /// has been pressed for a long time. This means we set the current values
        /// to this preset and start blinking the preset button to indicate this.
        /// </summary>
        private void _presetSetTimer_Tick(object sender, EventArgs e)
        {
            // Stopping here means one long press stores the preset only once.
            _presetSetTimer.Stop();

            // Ignore input until the blinking has ended.
            _ignorePresetButtonPresses = true;

            // Cleared here because the matching release arrives while presses are ignored and
            // would not clear it.
            _isCameraControlButtonDown = false;
            if (_cameraController != null)
            {
                _cameraController.PresetClicked(_presetIndexBeingSet, true);
            }
            BlinkPresetButton(_presetIndexBeingSet);
        }

        /// <summary>
        /// Blinks the preset button obtained from its index.
        /// </summary>
        private void BlinkPresetButton(int presetIndex)
        {
            Button presetButton = GetPresetButton(presetIndex);

            if (presetButton != null)
            {
                // Hidden, not Collapsed, keeps the button's space, so the other preset buttons do
                // not shift during the blink.
                presetButton.Visibility = Visibility.Hidden;
                // PRESET_BLINK_DURATION later the tick shows the button again and accepts preset
                // input again.
                _presetBlinkTimer.Start();
            }
        }

        /// <summary>
        /// Called by the button blink timer.
        /// </summary>
        private void _presetBlinkTimer_Tick(object sender, EventArgs e)
        {
            // No longer ignore input since we've ended blinking.
            _ignorePresetButtonPresses = false;

            _presetBlinkTimer.Stop();
            // _presetIndexBeingSet cannot change during the blink, because PresetDown returns
            // early while presses are ignored.
            Button presetButton = GetPresetButton(_presetIndexBeingSet);
            if (presetButton != null)
            {
                presetButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Returns the preset button from its preset index.
        /// </summary>
        private Button GetPresetButton(int presetIndex)
        {
            Button button = null;

            // Indexes outside 0 to 2 give null, which both callers skip.
            switch (presetIndex)
            {
                case 0:
                    button = _preset1Button;
                    break;
                case 1:
                    button = _preset2Button;
                    break;
                case 2:
                    button = _preset3Button;
                    break;
            }

            return button;
        }

        /// <summary>
        /// Updates the text on the 3 preset buttons. This uses
        /// either the local or remote preset names depending on whether
        /// the cam control hosted is local or remote.
        /// </summary>
        private void UpdatePresetButtonText()
        {
            if (_videoControl.IsLocal)
            {
                // LocalPresets and RemotePresets must each hold at least three entries. Otherwise
                // indexing throws here, and ShowPtzControls(true) fails before any visibility
                // changes.
                _preset1Button.Content = Globals.Settings.Ptz.LocalPresets[0].Name;
                _preset2Button.Content = Globals.Settings.Ptz.LocalPresets[1].Name;
                _preset3Button.Content = Globals.Settings.Ptz.LocalPresets[2].Name;
            }
            else
            {
                _preset1Button.Content = Globals.Settings.Ptz.RemotePresets[0].Name;
                _preset2Button.Content = Globals.Settings.Ptz.RemotePresets[1].Name;
                _preset3Button.Content = Globals.Settings.Ptz.RemotePresets[2].Name;
            }
        }

        #endregion
    }
}
