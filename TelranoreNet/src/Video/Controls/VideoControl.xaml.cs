/*
 * Hosts one meeting participant's video tile: a title, a row of buttons and a separate owned
 * overlay window for PTZ controls, the recording indicator and full-screen chrome. The constructor
 * wires the video services, picks a camera controller by whether the user is remote and sets up
 * two dispatcher timers. OnLoaded creates the overlay and the video wrapper, while OnUnLoaded
 * hides the overlay or closes it, with _isLoaded keeping a repeated Loaded from rebuilding
 * anything. Full-screen mode moves the title text block and button panel out of this control into
 * the overlay window and back. DisposeLiveVideo tears down the wrapper, timers, overlay and event
 * subscriptions.
 */
using Telranor.eNet.Video.Ptz;
using Telranor.eNet.Video.Services;
using Telranor.eNet.Video.Windows;
using Telranor.eNet.Video.Zoom;
using Telranor.eNet.Video.Zoom.Custom;
using NLog;
using PubNubSdk;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Telranor.eNet.Video.Controls;

/// <summary>
/// Interaction logic for VideoControl.xaml
/// </summary>
public partial class VideoControl : UserControl, System.ComponentModel.INotifyPropertyChanged, IVideoControl
{
    static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    string _title;
    VideoOverlayWindow _overlayWindow;
    /// <summary>
    /// Debounces resizing: every SizeChanged restarts it, so ResizeVideo runs once, 250 ms after
    /// the last size change.
    /// </summary>
    readonly DispatcherTimer _resizeTimer;
    /// <summary>
    /// Started when the video host becomes visible; one second later it stops itself and activates
    /// the main window.
    /// </summary>
    readonly DispatcherTimer _refreshTimer;

    /// <summary>
    /// Set from outside; when true, OnUnLoaded closes and drops the overlay instead of only hiding
    /// it, so the next load builds a new one.
    /// </summary>
    public bool IsChildVideoWrapperHandleDestroyed;


    /// <summary>
    /// Kept so that OnLoaded can apply a state set before the overlay window existed.
    /// </summary>
    bool _isRecordingIndicatorOn = false;

    readonly IVideoService _videoService;
    /// <summary>
    /// Not readonly because it is created lazily in OnLoaded and cleared in DisposeLiveVideo; it
    /// survives unload/load cycles.
    /// </summary>
    IZoomWindowWrapper _zoomWindowWrapper;
    readonly ICameraController _cameraController;
    readonly ZoomUser _zoomUser;
    readonly IZoomVideoService _zoomVideoService;
    /// <summary>
    /// Guards OnLoaded against rebuilding on repeated Loaded events; reset by OnUnLoaded and
    /// DisposeLiveVideo.
    /// </summary>
    private bool _isLoaded = false;

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
    public System.Windows.FrameworkElement VideoHost => _videoHost;

    public string Title
    {
        get => _title;
        set
        {
            if (_title != value)
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
    }

    public UIElement Control => this;

    public int Row
    {
        get => Grid.GetRow(this);
        set => Grid.SetRow(this, value);
    }

    public int Column
    {
        get => Grid.GetColumn(this);
        set => Grid.SetColumn(this, value);
    }

    public bool IsLocal => _zoomUser?.IsLocal == true;

    /// <summary>
    /// Returns 0 when there is no user.
    /// </summary>
    public uint Id => _zoomUser?.UserId ?? 0;

    /// <summary>
    /// True while not in full screen; it decides which of the full-screen and exit buttons is shown
    /// and is read as the full-screen test in OnMeetingEnded and ShowPtzControls.
    /// </summary>
    bool _showFullScreenButton = true;

    public VideoControl(ZoomUser zoomUser, IVideoService videoService, IPubNubService pubNubService, bool isAudioOnly)
    {
        InitializeComponent();

        // Enable title & buttons binding to work
        DataContext = this;

        _zoomUser = zoomUser;
        _videoService = videoService;
        _videoService.MeetingEnded += OnMeetingEnded;
        _zoomVideoService = _videoService.GetZoomVideoService();

        // Remote users get a controller that drives their device remotely, the local user a local
        // one; both then target the user's device id.
        if (_zoomUser.IsRemote)
            _cameraController = new RemotePubNubCameraController(pubNubService);
        else
            _cameraController = new LocalCameraController(pubNubService);
        _cameraController.SetRemoteDeviceId(_zoomUser.DeviceId);

        Loaded += OnLoaded;
        Unloaded += OnUnLoaded;

        _videoHost.IsVisibleChanged += _videoHost_IsVisibleChanged;

        _titleTextBlock.DataContext = this;

        _resizeTimer = new DispatcherTimer();
        // The default Interval is zero, so adding 250 ms yields an interval of exactly 250 ms.
        _resizeTimer.Interval += TimeSpan.FromMilliseconds(250);
        _resizeTimer.Tick += _resizeTimer_Tick;

        _refreshTimer = new DispatcherTimer();
        _refreshTimer.Interval += TimeSpan.FromMilliseconds(1000);
        _refreshTimer.Tick += _refreshTimer_Tick;

        if (_zoomUser.IsRemote)
        {
            _switchCameraButton.Visibility = Visibility.Collapsed;
        }

        if (_zoomUser.IsLocal)
        {
            _videoTextBlock.Text = "Video Hidden";
        }

        // Audio-only tiles offer neither show nor hide video.
        if (isAudioOnly)
        {
            _hideVideoButton.Visibility = Visibility.Collapsed;
            _showVideoButton.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// On a repeated Loaded only the existing overlay is shown again. On the first one, failures
    /// are logged and swallowed so a broken tile stays blank, and the finally block marks the
    /// control loaded anyway, so setup is not retried until an Unloaded resets the flag.
    /// </summary>
    async void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (_isLoaded)
        {
            try { _overlayWindow?.Show(); }
            catch (Exception) { /* Overlay already closed - nothing to restore */ }
            return;
        }

        try
        {
            // Paired with the unsubscribe in OnUnLoaded and DisposeLiveVideo, so a load/unload
            // cycle leaves one handler attached.
            _zoomVideoService.MuteLocalVideoCompleted += OnMuteLocalVideoCompleted;

            CreateOverlayWindow();

            // The wrapper is only recreated after DisposeLiveVideo has cleared it; its click opens
            // the PTZ controls.
            if (_zoomWindowWrapper == null)
            {
                _zoomWindowWrapper = new ZoomWindowWrapper(this, _zoomVideoService);
                _zoomWindowWrapper.Clicked += () => ShowPtzControls();
            }

            _zoomWindowWrapper?.ShowParticipantVideo(_zoomUser);
            UpdateVideoLayoutButtons();

            // Reapplies a recording state that may have been set while no overlay existed.
            ShowRecordingIndicator(_isRecordingIndicatorOn);
        }
        catch (Exception ex)
        {
            _logger.Error($"Zoom video control OnLoaded failed for Zoom user id:{_zoomUser?.UserId} name:{_zoomUser?.Username} device:{_zoomUser?.DeviceId} - rendering blank/no tile instead of crashing the app: {ex}");
        }
        finally
        {
            // Mark as loaded even when rendering fails
            _isLoaded = true;
        }

        _logger.Info("Zoom video control OnLoaded [Called]");

        await ZoomPromptPositionHelper.BringRecordingPromptToForegroundAsync();
    }

    /// <summary>
    /// Unload only hides the overlay so a later Loaded can show it again; it is closed only once
    /// the child video handle is marked destroyed.
    /// </summary>
    void OnUnLoaded(object sender, RoutedEventArgs e)
    {
        if (_isLoaded)
        {
            _overlayWindow?.Hide();

            if (IsChildVideoWrapperHandleDestroyed)
            {
                _overlayWindow?.Close();
                _overlayWindow = null;
            }

            _zoomVideoService.MuteLocalVideoCompleted -= OnMuteLocalVideoCompleted;

            _logger.Info("Zoom video control OnUnLoaded [Called]");
        }

        // Set to false even if the component has never been loaded yet.
        _isLoaded = false;
    }

    /// <summary>
    /// Each step runs even if the wrapper teardown throws, since that failure is logged and
    /// swallowed. With _isLoaded cleared, a later Loaded runs full setup and creates a new wrapper
    /// and overlay.
    /// </summary>
    public void DisposeLiveVideo()
    {
        try { _zoomWindowWrapper?.DisposeContainer(); }
        catch (Exception ex) { _logger.Error($"DisposeLiveVideo wrapper teardown failed (user {_zoomUser?.UserId}): {ex}"); }
        _zoomWindowWrapper = null;

        _resizeTimer?.Stop();
        _refreshTimer?.Stop();

        try { _overlayWindow?.Close(); }
        catch (Exception) { }
        _overlayWindow = null;

        if (_zoomVideoService != null)
            _zoomVideoService.MuteLocalVideoCompleted -= OnMuteLocalVideoCompleted;
        if (_videoService != null)
            _videoService.MeetingEnded -= OnMeetingEnded;

        _isLoaded = false;
    }

    /// <summary>
    /// Restarting on each change to visible means the main window is activated one second after the
    /// last time the host became visible.
    /// </summary>
    void _videoHost_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if ((bool)e.NewValue)
        {
            _refreshTimer.Stop();
            _refreshTimer.Start();
        }
    }

    void _refreshTimer_Tick(object sender, EventArgs e)
    {
        _refreshTimer.Stop();

        if (Globals.MainWindow != null)
            Globals.MainWindow.Activate();
    }

    void _resizeTimer_Tick(object sender, EventArgs e)
    {
        _resizeTimer.Stop();
        ResizeVideo();
    }

    /// <summary>
    /// For size changes at 0, 100 and 200 ms, each restart pushes the tick out, so ResizeVideo runs
    /// once at about 450 ms.
    /// </summary>
    void _videoHost_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        _resizeTimer.Stop();

        _resizeTimer.Start();
    }

    public void ResizeVideo()
    {
        // Resizing the wrapper only applies when the customized video setting is on.
        if (!Globals.Settings.Video.UseCustomizedZoom)
            return;

        _zoomWindowWrapper?.Resize();
    }

    void _switchCameraButton_Click(object sender, RoutedEventArgs e)
    {
        _videoService.SwitchLocalCamera();
    }

    void _showVideoButton_Click(object sender, RoutedEventArgs e)
    {
        ShowVideo(true);
    }

    /// <summary>
    /// Hidden keeps the host's layout space while the placeholder text shows; only the local user's
    /// meeting video is actually started or stopped.
    /// </summary>
    void ShowVideo(bool show)
    {
        _videoHost.Visibility = show ? Visibility.Visible : Visibility.Hidden;
        _hideVideoButton.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        _videoTextBlock.Visibility = show ? Visibility.Hidden : Visibility.Visible;
        _showVideoButton.Visibility = show ? Visibility.Collapsed : Visibility.Visible;

        ShowMeetingVideo(show);
    }

    void _hideVideoButton_Click(object sender, RoutedEventArgs e)
    {
        ShowVideo(false);
    }

    void _fullScreenButton_Click(object sender, RoutedEventArgs e)
    {
        _videoService.ShowFullScreenVideo(this);
    }

    void _exitFullScreenButton_Click(object sender, RoutedEventArgs e)
    {
        _videoService.ExitFullScreenVideo(this);
    }

    /// <summary>
    /// Leaves full screen when the meeting ends while this tile is full-screen.
    /// </summary>
    void OnMeetingEnded(Meeting meeting)
    {
        if (!_showFullScreenButton) // Exit full screen mode first
            _videoService.ExitFullScreenVideo(this);
    }

    public void OnMuteLocalVideoCompleted(bool mute)
    {
        // Reset video aspect ratio after video unmuted
        if (!mute && _zoomUser.IsLocal)
            _zoomWindowWrapper?.ResetVideo();
    }

    public void ExitFullScreenVideo()
    {
        _videoService.ExitFullScreenVideo(this);
    }

    /// <summary>
    /// Title and buttons are always shown here; the full-screen and exit buttons are mutually
    /// exclusive, following _showFullScreenButton.
    /// </summary>
    void UpdateVideoLayoutButtons()
    {
        bool show = true;

        ShowTitleAndButtons(show);
        _fullScreenButton.Visibility = _showFullScreenButton ? Visibility.Visible : Visibility.Collapsed;
        _exitFullScreenButton.Visibility = !_showFullScreenButton ? Visibility.Visible : Visibility.Collapsed;
    }

    public void ShowTitleAndButtons(bool show)
    {
        if (show)
        {
            // Auto rows size to their content, and a height of 0 collapses them.
            _titleRow.Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Auto);
            _buttonRow.Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Auto);
        }
        else
        {
            _titleRow.Height = new System.Windows.GridLength(0);
            _buttonRow.Height = new System.Windows.GridLength(0);
        }
    }

    /// <summary>
    /// A WPF element can have only one logical parent, so the title and button panel are detached
    /// before the overlay takes them. On exit the overlay releases them first and then they are put
    /// back in this control's borders.
    /// </summary>
    public void SetFullScreenMode(bool set)
    {
        if (set)
        {
            _titleBorder.Child = null;
            _buttonBorder.Child = null;

            // Show overlay in another window
            ShowFullScreenOverlayWindow(true);

            _showFullScreenButton = false;
        }
        else
        {
            // Hide full screen overlay
            ShowFullScreenOverlayWindow(false);

            _showFullScreenButton = true;

            _titleBorder.Child = _titleTextBlock;
            _buttonBorder.Child = _buttonsDockPanel;
        }

        UpdateVideoLayoutButtons();
    }

    public void ShowMeetingVideo(bool show)
    {
        if (_zoomUser.IsLocal)
            _zoomWindowWrapper?.ShowMeetingLocalVideo(show);
    }

    void CreateOverlayWindow()
    {
        if (_overlayWindow != null)
        {
            _overlayWindow.Show();
            return;
        }

        _overlayWindow = new VideoOverlayWindow(this, _videoService, _cameraController);
        _overlayWindow.Owner = System.Windows.Window.GetWindow(this);

        _overlayWindow.Show();
    }

    /// <summary>
    /// Returns false without doing anything when PTZ is disabled in settings or no overlay exists
    /// yet.
    /// </summary>
    public bool ShowPtzControls()
    {
        if (!Globals.Settings.Ptz.EnablePtz)
            return false;

        if (_overlayWindow == null)
            return false;

        _overlayWindow.ShowOverlay(true);
        _overlayWindow.ShowPtzControls(true);
        _overlayWindow.Visibility = Visibility.Visible;

        if (!_showFullScreenButton)
        {
            _overlayWindow.Hide();
            _overlayWindow.Show();
        }

        return true;
    }

    /// <summary>
    /// Returns false when no overlay exists; otherwise the overlay takes over the title and button
    /// bar while showing, and gives them back when hiding.
    /// </summary>
    public bool ShowFullScreenOverlayWindow(bool show)
    {
        if (_overlayWindow == null)
            return false;

        if (show)
        {
            // Ptz controls
            _overlayWindow._titleBorder.Child = _titleTextBlock;
            _overlayWindow.AddButtonBar(_buttonsDockPanel);

            // Topmost keeps the overlay chrome above the full-screen video.
            _overlayWindow.Topmost = true;
            _overlayWindow.ShowOverlay(true);
            _overlayWindow.Visibility = Visibility.Visible;
        }
        else
        {
            _overlayWindow.ShowOverlay(false);
            _overlayWindow.Topmost = false;
            
            _overlayWindow.RemoveButtonBar();
            _overlayWindow._titleBorder.Child = null;
        }

        return true;
    }

    /// <summary>
    /// The state is stored even when there is no overlay yet, so OnLoaded can apply it later.
    /// </summary>
    public void ShowRecordingIndicator(bool show)
    {
        _isRecordingIndicatorOn = show;

        // Show recording indicator in own Zoom overlay window
        _overlayWindow?.ShowRecordingIndicator(show);
    }
}
