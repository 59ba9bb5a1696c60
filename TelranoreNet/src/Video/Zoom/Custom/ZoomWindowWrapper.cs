/*
 * Shows one meeting participant's video inside a WPF VideoControl by embedding a WinForms host
 * control and asking the native customized-UI layer to build a video container on that control's
 * window handle, with preview, normal and active render elements inside it. ShowParticipantVideo
 * records the user, sizes and attaches the host, then creates and shows the container;
 * MeetingStarted or the container's layout callback later creates the elements, positions them,
 * shows the requested kind and subscribes the normal element to UserId. Resize keeps container and
 * elements matched to the host size. Teardown, through DisposeContainer or the service's
 * container-destroyed event, drops the container, releases the static live-container count at most
 * once and disposes the host.
 */
using Telranor.eNet.Video.Controls;
using Telranor.eNet.Video.Zoom.Custom.Control;
using NLog;
using System;
using System.Drawing;
using System.Threading;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Threading;
using DALVOBEX;
using Application = System.Windows.Application;

namespace Telranor.eNet.Video.Zoom.Custom
{
    public class ZoomWindowWrapper : IZoomWindowWrapper
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Native container created on the host control's handle in Create; null means no container
        /// is held, and most methods return false or null early in that state.
        /// </summary>
        private ICustomizedVideoContainerDotNetWrap _customizedVideoContainer;
        /// <summary>
        /// Render element kind requested for this wrapper; Resize and CreateVideoElement position
        /// only elements of this kind, and MeetingStarted refuses to build elements while it is
        /// UNKOWN.
        /// </summary>
        private VideoRenderElementType _elementType;

        // Tracks whether this wrapper has currently contributed +1 to the
        // process-wide live-container count (set in Create after the container
        // is shown, cleared on Destroy). Guards against a double decrement when
        // SDK- and Control-initiated teardown paths overlap.
        private bool _liveContainerCounted;
        /// <summary>
        /// Shared by every instance; the shown code changes it only through Interlocked in Create
        /// and ReleaseLiveContainerCount and uses its value only for log output.
        /// </summary>
        private static int _liveContainerCount;

        /// <summary>
        /// Standard Win32 left-button message codes, compared against uMsg in
        /// onWindowMsgNotification.
        /// </summary>
        internal const int WM_LBUTTONDOWN = 0x0201;
        internal const int WM_LBUTTONUP = 0X0202;
        private readonly VideoControl _videoControl;
        private readonly IZoomVideoService _videoService;
        /// <summary>
        /// Captured from Application.Current at construction, so a wrapper must be built while a
        /// WPF Application exists; Clicked is marshalled onto this dispatcher.
        /// </summary>
        private readonly Dispatcher _uiDispatcher;
        /// <summary>
        /// Cached element references filled by CreateVideoElement only when null; the
        /// Get*VideoElement helpers instead read the container's live element list.
        /// </summary>
        private IPreviewVideoRenderElementDotNetWrap _previewVideoElement;
        private INormalVideoRenderElementDotNetWrap _normalVideoElement;
        private IActiveVideoRenderElementDotNetWrap _activeVideoElement;
        /// <summary>
        /// Created lazily in ShowParticipantVideo and reused on later calls; set back to null only
        /// by HideAndDisposeZoomHost.
        /// </summary>
        public Telranor.eNet.Video.Zoom.Custom.Control.ZoomWindowHostControl _zoomWindowHostControl { get; set; }
        /// <summary>
        /// Last video status reported for the local user; only the local wrapper updates it, and
        /// OnSwitchLocalCameraCompleted reads it to decide whether to unmute.
        /// </summary>
        private VideoStatus _localVideoStatus;
        public bool IsMySelf { get; set; } = false;
        public bool IsActive { get; set; } = false;
        public bool IsMeetingHost { get; set; } = false;
        public uint UserId { get; set; }
        /// <summary>
        /// Subscribes to three service events here; the only place they are removed is
        /// HideAndDisposeZoomHost, after which this instance no longer reacts to them.
        /// </summary>
        public ZoomWindowWrapper(VideoControl videoControl, IZoomVideoService videoService)
        {
            _videoControl = videoControl;
            this._videoService = videoService;
            this._uiDispatcher = Application.Current.Dispatcher;
            this._videoService.VideoContainerDestroyed += OnVideoContainerDestroyed;
            this._videoService.LocalUserVideoStatusChanged += OnLocalUserVideoStatusChanged;
            this._videoService.SwitchLocalCameraCompleted += OnSwitchLocalCameraCompleted;
        }


        /// <summary>
        /// Builds a rectangle local to the host (Top and Left zero) from the WPF host's
        /// ActualWidth/ActualHeight after passing them through Utilities.Dpi.Unscale.
        /// </summary>
        private RECT GetVideoControlRect()
        {
            var size = new System.Windows.Size(_videoControl.VideoHost.ActualWidth, _videoControl.VideoHost.ActualHeight);
            _logger.Info($"Video host size width {size.Width} height {size.Height} [GetVideoControlRect]");
            size = Utilities.Dpi.Unscale(size);

            // One is added before the int cast truncates, so an unscaled width of 639.6 becomes
            // 640.6 and then Right = 640; a zero-sized host still yields a 1x1 rectangle.
            return new RECT
            {
                Top = 0,
                Left = 0,
                Bottom = (int)(size.Height + 1),
                Right = (int)(size.Width + 1)
            };
        }

        /// <summary>
        /// Because Top and Left are always zero, Bottom and Right double as height and width here.
        /// </summary>
        private System.Drawing.Size GetVideoControlSize()
        {
            var rect = GetVideoControlRect();            
            return new System.Drawing.Size
            {
                Height = rect.Bottom,
                Width = rect.Right
            };
        }

        /// <summary>
        /// User identity is stored first because Create looks the participant up by UserId and
        /// every later subscribe and log uses it.
        /// </summary>
        public void ShowParticipantVideo(ZoomUser zoomUser)
        {
            IsMySelf = zoomUser.IsLocal;
            UserId = zoomUser.UserId;
            IsMeetingHost = zoomUser.IsHost;
            if (_zoomWindowHostControl == null)
            {
                _zoomWindowHostControl = new ZoomWindowHostControl();
            }
            // The host is sized and shown before being parented so its window handle exists when
            // Create reads Handle.
            _zoomWindowHostControl.Size = GetVideoControlSize();
            _zoomWindowHostControl.Show();

            ((WindowsFormsHost)_videoControl.VideoHost).Child = _zoomWindowHostControl;

            // This only creates and shows the container; render elements come later from
            // MeetingStarted or the container's onLayoutNotification callback.
            if (!ShowVideoElement(VideoRenderElementType.NORMAL_VIDEO_ELEMENT))
            {
                _logger.Error($"Error starting customized user interface (Cannot create container)");
                return;
            }
        }

        /// <summary>
        /// Swaps the normal element for a fresh one: unsubscribe, destroy, create, resubscribe to
        /// UserId, then Resize to reposition; any exception, including native ones, is logged and
        /// swallowed.
        /// </summary>
        public void ResetVideo()
        {
            try
            {
                if (_normalVideoElement != null)
                {
                    this.SubscribeToUserVideoData(_normalVideoElement, false);
                    var error = _customizedVideoContainer.DestroyVideoElement(_normalVideoElement);
                    _normalVideoElement = null;
                }
                // The new element is cast directly to the normal-element interface, so a
                // differently typed result from CreateVideoElement throws and lands in the catch.
                _normalVideoElement = (INormalVideoRenderElementDotNetWrap)_customizedVideoContainer.CreateVideoElement(VideoRenderElementType.NORMAL_VIDEO_ELEMENT);
                this.SubscribeToUserVideoData(_normalVideoElement, true);
                this.Resize();
            }
            catch (Exception ex)
            {
                _logger.Error($"Error resetting video container native code exception: {ex.Message}");
            }
        }

        private bool Destroy()
        {
            if (_customizedVideoContainer == null) return false;
            try
            {
                // Callbacks are detached before anything is destroyed so no layout or message
                // notification reaches this wrapper mid-teardown.
                UnRegisterCallBacks(_customizedVideoContainer);

                // Elements are destroyed explicitly only when the wrapper shows the local user who
                // is also the meeting host; in every other case the container is destroyed with
                // its elements still listed.
                if ((IsMeetingHost) && (IsMySelf))
                {
                    DestroyVideoElements();
                }

                _logger.Info($"Zoom Window Wrapper Destroy Video Container User Id:{UserId} [Called]");
                // The SDK result is cast to SDKError so it can be compared with SDKERR_SUCCESS
                // below.
                var error = (SDKError)CIxvoFeneDotNetWrap.Instance.GetCustomizedUIMgrWrap().DestroyVideoContainer(_customizedVideoContainer);
                _logger.Info($"Zoom Window Wrapper Destroy Video Container User Id:{UserId} [Ended]");

                // The field is cleared whatever the result, so a failed destroy is not retried by
                // a later call; only a successful destroy releases the live-container count.
                _customizedVideoContainer = null;
                if (error == SDKError.SDKERR_SUCCESS)
                {
                    ReleaseLiveContainerCount();
                    return true;
                }

                _logger.Error($"Error destroying video container: {error}");
                return false;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error destroying video container native code exception: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Detaches and disposes the WinForms host and drops the service event subscriptions; it
        /// does not touch the native container, so callers destroy that first or after clearing it.
        /// </summary>
        private void HideAndDisposeZoomHost()
        {
            if (_zoomWindowHostControl != null)
            {
                _logger.Info($"Zoom Window Wrapper Hide zoom window host User Id:{UserId} [Called]");
                // Unhooked before Hide and Dispose because disposing a WinForms control destroys
                // its handle and would otherwise flag the VideoControl through the HandleDestroyed
                // handler.
                _zoomWindowHostControl.HandleDestroyed -= _zoomWindowHostControl_HandleDestroyed;
                _zoomWindowHostControl.Hide();
                _logger.Info($"Zoom Window Wrapper Hide zoom window host User Id:{UserId} [Ended]");
            }
            // Removing the child from the WindowsFormsHost before Dispose keeps WPF from holding a
            // disposed control.
            if (_videoControl?.VideoHost is WindowsFormsHost whost)
            {
                whost.Child = null;
            }
            if (_videoService != null)
            {
                if (_videoService.VideoContainerDestroyed != null)
                    _videoService.VideoContainerDestroyed -= OnVideoContainerDestroyed;
                if (_videoService.LocalUserVideoStatusChanged != null)
                    _videoService.LocalUserVideoStatusChanged -= OnLocalUserVideoStatusChanged;
                if (_videoService.SwitchLocalCameraCompleted != null)
                    _videoService.SwitchLocalCameraCompleted -= OnSwitchLocalCameraCompleted;
            }
            // The control reference is null-checked again because the first block may have been
            // skipped when no host was ever created.
            _zoomWindowHostControl?.Dispose();
            _zoomWindowHostControl = null;
        }

        // Idempotent decrement of the process-wide live container count. Guarded by
        // _liveContainerCounted so a double teardown (SDK- and Control-initiated
        // Destroy paths overlapping) never drives the count negative.
        private void ReleaseLiveContainerCount()
        {
            // The flag is cleared before the decrement so a second call from the other teardown
            // path returns here immediately.
            if (!_liveContainerCounted) return;
            _liveContainerCounted = false;
            int now = Interlocked.Decrement(ref _liveContainerCount);
            _logger.Info($"Zoom Window Wrapper live container count: {now} (User Id:{UserId} released) [EBRGDM-oom-cap]");
        }

        /// <summary>
        /// Order matters: the native container is released while the host window it was created on
        /// still exists, then the host itself is hidden and disposed.
        /// </summary>
        public void DisposeContainer()
        {
            Destroy();
            HideAndDisposeZoomHost();
        }

        /// <summary>
        /// Creates a container only when none is held; with one already present it just records the
        /// new element type without recreating anything.
        /// </summary>
        private bool ShowVideoElement(VideoRenderElementType type)
        {
            if (_customizedVideoContainer == null)
            {
                // Set before Create as well as after so the type is in place while the container
                // is being built, and set again on the success path in case Create changed
                // nothing.
                _elementType = type;
                if (!Create())
                {
                    return false;
                }
            }

            _elementType = type;
            return true;
        }

        /// <summary>
        /// Returns false unless this wrapper is the local user, a meeting is in progress and the
        /// control is not hidden; a null _videoControl passes the visibility test because the
        /// null-conditional comparison yields false.
        /// </summary>
        public bool ShowMeetingLocalVideo(bool show)
        {
            if (!IsMySelf || !IsInMeeting() || _videoControl?.IsVisible == false)
            {
                return false;
            }
            try
            {
                // show=true maps to mute=false; the catch only sees exceptions thrown while
                // starting the call.
                _videoService?.MuteLocalVideoAsync(!show);
            }
            catch (Exception ex)
            {                
                _logger.Error($"Error callback show meeting local video native code exception: {ex.Message}");
                return false;
            }            
            return true;
        }

        /// <summary>
        /// Sets the rectangle on every listed element whose type matches; returns false on the
        /// first SetPos failure, and true when none match or the list had no matching entries.
        /// </summary>
        private bool SetVideoElementPosition(VideoRenderElementType type, RECT videoControlRect)
        {
            if (_customizedVideoContainer == null)
            {
                return false;
            }

            try
            {
                // The list is read fresh from the container each call rather than from the cached
                // element fields.
                var videoElementArray = _customizedVideoContainer.GetVideoElementList();
                if (videoElementArray == null)
                {
                    _logger.Error($"Zoom Window Wrapper empty element list [SetVideoElementPosition]");
                    return false;
                }
                else
                {
                    foreach (var videoElement in videoElementArray)
                    {
                        if (videoElement != null)
                        {
                            // GetType here is the element's own method returning its
                            // VideoRenderElementType, not object.GetType.
                            if (videoElement.GetType() == type)
                            {
                                _logger.Info($"Zoom Window Wrapper SetPos rectangle: {videoControlRect.Left}, {videoControlRect.Right}, {videoControlRect.Top}, {videoControlRect.Bottom} User Id:{UserId} [Called]");
                                var error = videoElement.SetPos(videoControlRect);
                                _logger.Info($"Zoom Window Wrapper SetPos rectangle User Id:{UserId} [Ended]");
                                if (error != SDKError.SDKERR_SUCCESS)
                                {
                                    _logger.Error($"Error position video container for user (Cannot set position): {error}, userId: {UserId}");
                                    return false;
                                }                                
                            }
                        }
                    }
                }
                                
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error position video element native code exception: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Shows the element of the given kind found in the container's list; a missing element
        /// makes ?.Show() yield null, which is not SDKERR_SUCCESS, so the method returns false.
        /// </summary>
        private bool ShowCurrentVideoElement(VideoRenderElementType type)
        {
            try
            {               
                if (type == VideoRenderElementType.PREVIEW_VIDEO_ELEMENT)
                {
                    _logger.Info($"Zoom Window Wrapper Show {type} User Id:{UserId} [Called]");
                    var error = GetPreviewVideoElement()?.Show();
                    _logger.Info($"Zoom Window Wrapper Show {type} User Id:{UserId} [Ended]");
                    if (SDKError.SDKERR_SUCCESS != error)
                    {
                        _logger.Error($"Error showing video element for user (Cannot show  {type}): {error}, userId: {UserId}");
                        return false;
                    }
                }
                else if(type == VideoRenderElementType.NORMAL_VIDEO_ELEMENT)
                {
                    _logger.Info($"Zoom Window Wrapper Show {type} User Id:{UserId} [Called]");
                    var error = GetNormalVideoElement()?.Show();
                    _logger.Info($"Zoom Window Wrapper Show {type} User Id:{UserId} [Ended]");
                    if (SDKError.SDKERR_SUCCESS != error)
                    {
                        _logger.Error($"Error showing video element for user (Cannot show  {type}): {error}, userId: {UserId}");
                        return false;
                    }
                }
                else if(type == VideoRenderElementType.ACTIVE_VIDEO_ELEMENT)
                {
                    _logger.Info($"Zoom Window Wrapper Show {type} User Id:{UserId} [Called]");
                    var error = GetActiveVideoElement()?.Show();
                    _logger.Info($"Zoom Window Wrapper Show {type} User Id:{UserId} [Ended]");
                    if (SDKError.SDKERR_SUCCESS != error)
                    {
                        _logger.Error($"Error showing video element for user (Cannot show  {type}): {error}, userId: {UserId}");
                        return false;
                    }
                }
                // A type other than the three handled kinds, such as UNKOWN, falls through and
                // reports success without showing anything.
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error position video element native code exception: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Resizes the container to the current host rectangle and then repositions elements of
        /// _elementType; it does nothing outside a meeting or without a container.
        /// </summary>
        public bool Resize()
        {
            if (_customizedVideoContainer == null)
            {
                return false;
            }

            try
            {
                if (IsInMeeting() == false)
                {
                    _logger.Info("Zoom Window Wrapper Resize operation requested not in meeting");
                    return false;
                }

                _logger.Info("Zoom Window Wrapper Resize operation requested");
                var rect = GetVideoControlRect();
                _logger.Info($"Zoom Window Wrapper Resize rectangle: {rect.Left}, {rect.Right}, {rect.Top}, {rect.Bottom} User Id:{UserId} [Called]");
                // The SDK result is nullable through ?., so a null result also counts as a failure
                // in the comparison below.
                var error = _customizedVideoContainer?.Resize(rect);
                _logger.Info($"Zoom Window Wrapper Resize rectangle User Id:{UserId} [Ended]");
                if (SDKError.SDKERR_SUCCESS != error)
                {
                    _logger.Error($"Error resizing video container for user (Cannot resize): {error}, userId: {UserId}");
                    return false;
                }
                else
                {
                    // The positioning result is ignored; Resize reports success as soon as the
                    // container resize succeeds.
                    SetVideoElementPosition(_elementType, rect);
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error position video container native code exception: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Builds the render elements once the meeting has begun, but only when a container exists,
        /// a type is set, no normal element is listed yet and the host control is still alive.
        /// </summary>
        public bool MeetingStarted()
        {
            var type = _elementType;
            if (_customizedVideoContainer == null)
            {
                _logger.Info($"Meeting is started without a valid video container");
                return false;
            }
            
            if (_elementType == VideoRenderElementType.UNKOWN)
            {
                _logger.Info($"Meeting is started without a valid video element assigned");
                return false;
            }

            // A listed normal element means the elements were already built, typically by
            // onLayoutNotification, so this returns false without treating it as an error.
            if (GetNormalVideoElement() != null)
            {
                _logger.Info($"Meeting is started with a valid normal video element");
                return false;
            }

            if (_zoomWindowHostControl == null)
            {
                _logger.Info($"Meeting host video window is invalid");
                return false;
            }

            _logger.Info($"Meeting started without valid video element, create element type {type}");
            if (!CreateVideoElement(type))
            {
                _logger.Error($"Meeting started unable to create element type {type}");
                return false;
            }

            return true;
        }                

        /// <summary>
        /// Creates all three element kinds whenever their cached field is null, whatever type is
        /// requested, then positions _elementType elements, shows the requested kind and starts its
        /// data; unlike its siblings it has no try/catch, so native exceptions reach the caller.
        /// </summary>
        private bool CreateVideoElement(VideoRenderElementType type)
        {
            if (_customizedVideoContainer == null)
            {
                _logger.Error($"Error invalid video container");
                return false;
            }

                _logger.Info($"Zoom Window Wrapper CreateVideoElement {type} User Id:{UserId} [Called]");
                if (_previewVideoElement == null)
                {
                    _logger.Info($"Zoom Window Wrapper CreateVideoElement preview video element is null");
                    _previewVideoElement = (IPreviewVideoRenderElementDotNetWrap)_customizedVideoContainer.CreateVideoElement(VideoRenderElementType.PREVIEW_VIDEO_ELEMENT);
                }
                else
                {
                    _logger.Info($"Zoom Window Wrapper CreateVideoElement preview video element is NOT null");
                }
                if (_normalVideoElement == null)
                {
                    _logger.Info($"Zoom Window Wrapper CreateVideoElement normal video element is null");
                    _normalVideoElement = (INormalVideoRenderElementDotNetWrap)_customizedVideoContainer.CreateVideoElement(VideoRenderElementType.NORMAL_VIDEO_ELEMENT);
                }
                else
                {
                    _logger.Info($"Zoom Window Wrapper CreateVideoElement normal video element is NOT null");
                }
                if (_activeVideoElement == null)
                {
                    _logger.Info($"Zoom Window Wrapper CreateVideoElement active video element is null");
                    _activeVideoElement = (IActiveVideoRenderElementDotNetWrap)_customizedVideoContainer.CreateVideoElement(VideoRenderElementType.ACTIVE_VIDEO_ELEMENT);
                }
                else
                {
                    _logger.Info($"Zoom Window Wrapper CreateVideoElement active video element is NOT null");
                }

                _logger.Info($"Zoom Window Wrapper CreateVideoElement {type} User Id:{UserId} [Ended]");

                // An empty rectangle is only logged; positioning still proceeds with it.
                var rect = GetVideoControlRect();
                if (rect.Right == 0 || rect.Bottom == 0)
                {
                    _logger.Info("Empty control rectangle detected");
                }
                _logger.Info($"Zoom Window Wrapper SetPos rectangle: {rect.Left}, {rect.Right}, {rect.Top}, {rect.Bottom} User Id:{UserId} [Called]");
                // Positioning uses _elementType rather than the type argument; the two are the
                // same when called from MeetingStarted or onLayoutNotification.
                if (!SetVideoElementPosition(_elementType, rect))
                {
                    _logger.Error($"Error position {_elementType} video element for user: userId: {UserId}");
                    return false;
                }

                if (!ShowCurrentVideoElement(type))
                {
                    _logger.Error($"Error show current video element for user: userId: {UserId}");
                    return false;
                }

                // A normal element is subscribed to this wrapper's UserId; a subscribe failure is
                // logged but still lets the method return true.
                if (type == VideoRenderElementType.NORMAL_VIDEO_ELEMENT)
                {
                    if (!SubscribeToUserVideoData(_normalVideoElement, true))
                    {
                        _logger.Error($"Error subscribe video element for userId: {UserId}");
                    }
                }

                // The active element is passed start=false, which calls Stop on it; a failure is
                // logged without changing the result.
                if (type == VideoRenderElementType.ACTIVE_VIDEO_ELEMENT)
                {
                    if (!StartDisplayUserActiveData(_activeVideoElement, false))
                    {
                        _logger.Error($"Error display active video element for userId: {UserId}");
                    }
                }

                return true;
        }
        /// <summary>
        /// Hides and destroys every element listed in the container; the cached element fields are
        /// left as they were.
        /// </summary>
        private bool DestroyVideoElements()
        {
            if (_customizedVideoContainer == null)
            {
                _logger.Error($"Error display video element (Invalid video element)");
                return false;
            }

            try
            {
                // The result reflects only the last DestroyVideoElement call: an empty list keeps
                // SDKERR_UNKNOWN and returns false, and a list of three where only the second
                // fails still returns true.
                SDKError error = SDKError.SDKERR_UNKNOWN;
                _logger.Info($"Destroying video elements");
                _logger.Info($"Zoom Window Wrapper GetVideoElementList  User Id:{UserId} [Called]");
                var videoElementArray = _customizedVideoContainer.GetVideoElementList();
                _logger.Info($"Zoom Window Wrapper GetVideoElementList  User Id:{UserId} [Ended]");
                _logger.Info($"Video elements contains {videoElementArray.Length} element");
                foreach (var videoElement in videoElementArray)
                {
                    _logger.Info($"Hide video element type {videoElement.GetType()}");
                    videoElement.Hide();
                    _logger.Info($"Hide video element type ended");
                    _logger.Info($"Destroy video element type");
                    error = _customizedVideoContainer.DestroyVideoElement(videoElement);
                    _logger.Info($"Destroy video element type ended");
                }
                if (error != SDKError.SDKERR_SUCCESS)
                {
                    _logger.Error($"Error destroying video element {error}");
                    return false;
                }
                else
                {
                    _logger.Info($"Video element destroyed {error}");
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error destroying video container native code exception: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Starts or stops a preview element depending on start; a null element or non-success SDK
        /// result returns false, and exceptions are logged and return false.
        /// </summary>
        private bool StartDisplayUserPreviewData(IPreviewVideoRenderElementDotNetWrap previewVideoElement, bool start)
        {
            if (previewVideoElement == null)
            {
                _logger.Error($"Error display video element (Invalid video element)");
                return false;
            }

            try
            {
                _logger.Info($"Zoom Window Wrapper PREVIEW element Start/Stop {start}  User Id:{UserId} [Called]");
                SDKError error;
                if (start)
                {
                    error = previewVideoElement.Start();
                }
                else
                {
                    error = previewVideoElement.Stop();
                }
                _logger.Info($"Zoom Window Wrapper PREVIEW element Start/Stop {start}  User Id:{UserId} [Ended]");

                if (error != SDKError.SDKERR_SUCCESS)
                {
                    if (start)
                    {
                        _logger.Error($"Error showing video element for user (Cannot start - PREVIEW) : {error}, userId: {UserId}");
                    }
                    else
                    {
                        _logger.Error($"Error showing video element for user (Cannot stop - PREVIEW) : {error}, userId: {UserId}");
                    }                    
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error starting preview element native code exception: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Same shape as the preview variant but for the active element; start selects Start versus
        /// Stop.
        /// </summary>
        private bool StartDisplayUserActiveData(IActiveVideoRenderElementDotNetWrap activeVideoElement, bool start)
        {
            if (activeVideoElement == null)
            {
                _logger.Error($"Error display video element (Invalid video element)");
                return false;
            }

            try
            {
                _logger.Info($"Zoom Window Wrapper ACTIVE element Start/Stop {start} User Id:{UserId} [Called]");
                // Declared nullable and initialised to null; both branches assign it, so the
                // comparison below sees a real SDK result.
                SDKError? error = null;
                if (start)
                {
                    error = activeVideoElement.Start();
                }
                else
                {
                    error = activeVideoElement.Stop();
                }
                _logger.Info($"Zoom Window Wrapper ACTIVE element Start/Stop {start} User Id:{UserId} [Ended]");

                if (error != SDKError.SDKERR_SUCCESS)
                {
                    if (start)
                    {
                        _logger.Error($"Error showing video element for user (Cannot start - ACTIVE) : {error}, userId: {UserId}");
                    }
                    else
                    {
                        _logger.Error($"Error showing video element for user (Cannot stop - ACTIVE) : {error}, userId: {UserId}");
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error starting video active element native code exception: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Subscribes or unsubscribes the normal element to UserId as it stands at call time, so
        /// UserId must already be set, as ShowParticipantVideo does.
        /// </summary>
        private bool SubscribeToUserVideoData(INormalVideoRenderElementDotNetWrap normalVideoElement, bool enable)
        {
            if (normalVideoElement == null)
            {
                _logger.Error($"Error subscribing video element (Invalid video element)");
                return false;
            }

            try
            {
                _logger.Info($"Zoom Window Wrapper video element Subscribe/Unsubscribe {enable} User Id:{UserId} [Called]");
                SDKError error;                
                if (enable)
                {
                    error = normalVideoElement.Subscribe(UserId);
                }
                else
                {
                    error = normalVideoElement.Unsubscribe(UserId);
                }
                
                _logger.Info($"Zoom Window Wrapper video element Subscribe/Unsubscribe {enable} User Id:{UserId} [Ended]");

                if (error != SDKError.SDKERR_SUCCESS)
                {
                    if (enable)
                    {
                        _logger.Error($"Error showing video element for user (Cannot subscribe) : {error}, userId: {UserId}");
                    }
                    else
                    {
                        _logger.Error($"Error showing video element for user (Cannot unsubscribe) : {error}, userId: {UserId}");
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error starting video normal element native code exception: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Raised when the WinForms host's window handle goes away outside a deliberate teardown;
        /// it flags the VideoControl so it knows its child window is gone.
        /// </summary>
        private void _zoomWindowHostControl_HandleDestroyed(object sender, EventArgs e)
        {
            if (_videoControl != null)
            {
                _videoControl.IsChildVideoWrapperHandleDestroyed = true;
            }
            _logger.Info($"Zoom Window host control handle destroyed User Id:{UserId}");
        }

        /// <summary>
        /// Builds and shows a fresh container for UserId on the host control's handle; any existing
        /// container is destroyed first so the wrapper holds at most one.
        /// </summary>
        private bool Create()
        {
            Destroy();

            _logger.Info($"Zoom Window Wrapper HasLicense User Id:{UserId} [Called]");
            var error = CIxvoFeneDotNetWrap.Instance.GetCustomizedUIMgrWrap().HasLicense();
            _logger.Info($"Zoom Window Wrapper HasLicense User Id:{UserId} [Ended]");
            if (error != SDKError.SDKERR_SUCCESS)
            {
                _logger.Error($"Error creating customized zoom container (invalid license): {error}");
                return false;
            }

            // Handle is a non-nullable IntPtr lifted by ?., so this test is true only when the
            // host control itself is null; reading Handle also makes WinForms create the window if
            // it does not exist yet.
            if (_zoomWindowHostControl?.Handle == null)
            {
                _logger.Error($"Error creating customized zoom container (null handle), userId: {UserId}");
                return false;
            }

            // A participant who has not been admitted (still in the waiting room)
            // or who has already left cannot be looked up from the meeting
            // participants controller; skip creating a container for them.
            var uiUser = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap()
                .GetMeetingParticipantsController().GetUserByUserID(UserId);
            var meetingStatus = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingStatus();
            // A null user or one in the waiting room stops creation before any native container is
            // allocated.
            if (uiUser == null)
            {
                _logger.Warn($"Zoom Window Wrapper CreateVideoContainer User Id:{UserId} - SDK returned null user (left/breakout/waiting transition); skipping video container before allocation. meeting status:{meetingStatus}");
                return false;
            }
            if (uiUser.IsInWaitingRoom())
            {
                _logger.Info($"Zoom Window Wrapper CreateVideoContainer User Id:{UserId} still in waiting room; skipping video container until admitted. meeting status:{meetingStatus}");
                return false;
            }

            var rect = GetVideoControlRect();
            // Hooked before the container is created on this handle; HideAndDisposeZoomHost
            // removes it before disposing the host.
            _zoomWindowHostControl.HandleDestroyed += _zoomWindowHostControl_HandleDestroyed;
            _logger.Info($"Zoom Window Wrapper CreateVideoContainer Host Handle{_zoomWindowHostControl.Handle}, rectangle: {rect.Left}, {rect.Right}, {rect.Top}, {rect.Bottom} User Id:{UserId} [Called]");

            _customizedVideoContainer = CIxvoFeneDotNetWrap.Instance.GetCustomizedUIMgrWrap().CreateVideoContainer(_zoomWindowHostControl.Handle, rect);
            _logger.Info($"Zoom Window Wrapper CreateVideoContainer Ended User Id:{UserId} [Called]");
            if (_customizedVideoContainer == null)
            {
                _logger.Error($"Error creating customized zoom container (null container), userId: {UserId}");
                return false;
            }
            else
            {
                // Callbacks are registered only for a non-null container, mirroring the
                // UnRegisterCallBacks call in Destroy.
                RegisterCallBacks(_customizedVideoContainer);
            }

            _logger.Info($"Zoom Window Wrapper Show User Id:{UserId} [Called]");
            error = _customizedVideoContainer.Show();
            _logger.Info($"Zoom Window Wrapper Show User Id:{UserId} [Ended]");
            // The live-container count rises only after a successful Show, and only once while
            // this wrapper is counted.
            if (error == SDKError.SDKERR_SUCCESS)
            {
                if (!_liveContainerCounted)
                {
                    _liveContainerCounted = true;
                    int now = Interlocked.Increment(ref _liveContainerCount);
                    _logger.Info($"Zoom Window Wrapper live container count: {now} (User Id:{UserId} shown) [EBRGDM-oom-cap]");
                }

                return true;
            }
            else
            {
                _logger.Error($"Error showing customized zoom container: {error}, userId: {UserId}");
                // On a failed Show the just-created container is destroyed again; since it was
                // never counted, the release inside Destroy does nothing.
                Destroy();
                return false;
            }
        }

        /// <summary>
        /// Returns the first element in the container's live list whose render type is
        /// NORMAL_VIDEO_ELEMENT, or null when there is no container, no list or no match.
        /// </summary>
        private IVideoRenderElementDotNetWrap GetNormalVideoElement()
        {
            if (_customizedVideoContainer == null)
            {
                return null;
            }

            var videoElementArray = _customizedVideoContainer.GetVideoElementList();
            if (videoElementArray == null)
            {
                return null;
            }

            foreach (var videoElement in videoElementArray)
            {
                if (videoElement.GetType() == VideoRenderElementType.NORMAL_VIDEO_ELEMENT)
                {
                    return videoElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetNormalVideoElement for PREVIEW_VIDEO_ELEMENT.
        /// </summary>
        private IVideoRenderElementDotNetWrap GetPreviewVideoElement()
        {
            if (_customizedVideoContainer == null)
            {
                return null;
            }

            var videoElementArray = _customizedVideoContainer.GetVideoElementList();
            if (videoElementArray == null)
            {
                return null;
            }

            foreach (var videoElement in videoElementArray)
            {
                if (videoElement.GetType() == VideoRenderElementType.PREVIEW_VIDEO_ELEMENT)
                {
                    return videoElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetNormalVideoElement for ACTIVE_VIDEO_ELEMENT.
        /// </summary>
        private IVideoRenderElementDotNetWrap GetActiveVideoElement()
        {
            if (_customizedVideoContainer == null)
            {
                return null;
            }

            var videoElementArray = _customizedVideoContainer.GetVideoElementList();
            if (videoElementArray == null)
            {
                return null;
            }

            foreach (var videoElement in videoElementArray)
            {
                if (videoElement.GetType() == VideoRenderElementType.ACTIVE_VIDEO_ELEMENT)
                {
                    return videoElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Container callback; the reported rectangle is only logged, and elements are created or
        /// refreshed with the host-derived rectangle from GetVideoControlRect.
        /// </summary>
        public void onLayoutNotification(RECT wndClientRect)
        {
            _logger.Info($":Video container layout changed Top:{wndClientRect.Top}, Left:{wndClientRect.Left}, Bottom:{wndClientRect.Bottom}, Rigth:{wndClientRect.Right}");
            // Existing elements are not recreated, so repeated layout notifications just
            // reposition, reshow and resubscribe them.
            if (!CreateVideoElement(_elementType))
            {
                _logger.Error($"Meeting started unable to create element type {_elementType}");
            }
        }

        /// <summary>
        /// Container callbacks that only log; they change no state.
        /// </summary>
        public void onRenderDataTypeChanged(IVideoRenderElementDotNetWrap pElement, VideoRenderDataType dataType)
        {
            _logger.Info($":Video container render data type changed element:{pElement?.GetType()}, Type:{dataType}");
        }

        public void onRenderUserChanged(IVideoRenderElementDotNetWrap pElement, uint userId)
        {
            _logger.Info($":Video container render user changed element:{pElement?.GetType()}, UserId:{userId}");
        }

        public void onVideoRenderElementDestroyed(IVideoRenderElementDotNetWrap pElement)
        {
            _logger.Info($":Video container render element destroyed element:{pElement?.GetType()}");
        }

        /// <summary>
        /// Raised on left-button release while in a meeting; queued through BeginInvoke on the
        /// captured UI dispatcher, so handlers run on the WPF thread whatever thread delivered the
        /// message.
        /// </summary>
        public Action Clicked { get; set; }
        public void onWindowMsgNotification(uint uMsg, UIntPtr wParam, IntPtr lParam)
        {
            if(WM_LBUTTONDOWN == uMsg)
            {
                _logger.Info($":Video container received windows notification [WM_LBUTTONDOWN] message:{uMsg}, wParam:{wParam}, lParam:{lParam}");
            }
            else if(WM_LBUTTONUP == uMsg)
            {
                _logger.Info($":Video container received windows notification [WM_LBUTTONUP] message:{uMsg}, wParam:{wParam}, lParam:{lParam}");
                if (IsInMeeting() && Clicked != null)
                {
                    // BeginInvoke returns without waiting, so the click handler runs after this
                    // callback has returned.
                    _uiDispatcher.BeginInvoke(Clicked);                    
                }
            }
        }

        /// <summary>
        /// Service event raised for any destroyed container; each subscribed wrapper inspects it
        /// and tears itself down only if an element there renders its own UserId, or if the list is
        /// gone while the meeting is disconnecting.
        /// </summary>
        public void OnVideoContainerDestroyed(ICustomizedVideoContainerDotNet videoContainer)
        {
            try
            {
                if (videoContainer == null) { 
                    _logger.Info("Zoom Window Wrapper OnVideoContainerDestroyed invalid video container");
                    return;
                }
                _logger.Info($"Zoom Window Wrapper OnVideoContainerDestroyed GetVideoElementList User Id:{UserId} [Called]");
                var videoElementArray = videoContainer.GetVideoElementList();
                _logger.Info($"Zoom Window Wrapper OnVideoContainerDestroyed GetVideoElementList User Id:{UserId} [Ended]");
                // A null element list gives no way to match users, so teardown happens only when
                // the meeting is disconnecting; otherwise the event is ignored.
                if (videoElementArray == null)
                {
                    if(IsDisconnectingMeeting())
                    {
                        UnRegisterCallBacks(_customizedVideoContainer);
                        _customizedVideoContainer = null;
                        // The SDK container is already gone, so instead of DestroyVideoContainer
                        // the field is cleared and the count released directly; the release flag
                        // keeps this from doubling with Destroy.
                        ReleaseLiveContainerCount();
                        _previewVideoElement = null;
                        _normalVideoElement = null;
                        _activeVideoElement = null;

                        HideAndDisposeZoomHost();
                    }
                    _logger.Info("Zoom Window Wrapper OnVideoContainerDestroyed empty video element list");
                    return;
                }

                foreach (var videoElement in videoElementArray)
                {
                    // Matching is by the user each element is currently rendering, so a container
                    // showing another participant leaves this wrapper untouched.
                    if (videoElement.GetCurrentRenderUserId() == UserId)
                    {
                        _logger.Info($"Destroyed container: user Id:{UserId}; MySelf: {IsMySelf} ");
                        if (videoElement != null)
                        {
                            _logger.Info($"Zoom Window Wrapper OnVideoContainerDestroyed Hide User Id:{UserId} [Called]");
                            videoElement.Hide();
                            _logger.Info($"Zoom Window Wrapper OnVideoContainerDestroyed Hide User Id:{UserId} [Ended]");
                            _logger.Info($"Zoom Window Wrapper OnVideoContainerDestroyed destroy video element [Called]");
                            videoContainer.DestroyVideoElement(videoElement);
                            _logger.Info($"Zoom Window Wrapper OnVideoContainerDestroyed destroy video element [Ended]");
                        }
                        // Callbacks are removed from this wrapper's own container field, not from
                        // the container passed in.
                        UnRegisterCallBacks(_customizedVideoContainer);
                        _customizedVideoContainer = null;
                        ReleaseLiveContainerCount();
                        _previewVideoElement = null;
                        _normalVideoElement = null;
                        _activeVideoElement = null;

                        HideAndDisposeZoomHost();
                        // Only the first matching element is handled, since the wrapper has
                        // already been torn down by this point.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error destroying video container native code exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Only the local user's wrapper records the status; other wrappers ignore the event.
        /// </summary>
        public void OnLocalUserVideoStatusChanged(VideoStatus status)
        {
            if (IsMySelf)
            {
                _localVideoStatus = status;
                _logger.Info($"Video status changed to {status} for local user Id:{UserId}");
            }
        }
              
        /// <summary>
        /// After a camera switch the local video is unmuted if the last recorded status was
        /// Video_OFF and the control is visible or missing.
        /// </summary>
        public void OnSwitchLocalCameraCompleted()
        {
            if (IsMySelf)
            {
                if (_videoControl?.IsVisible != false)
                {
                    if (_localVideoStatus == VideoStatus.Video_OFF)
                    {
                        _videoService?.MuteLocalVideoAsync(false);
                        _logger.Info($"Video unmuted after switched camera for local user Id:{UserId}");
                    }
                }
            }
        }

        /// <summary>
        /// True only for MEETING_STATUS_DISCONNECTING; used to decide teardown when a destroyed
        /// container has no element list.
        /// </summary>
        private bool IsDisconnectingMeeting()
        {
            var meetingStatus = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingStatus();
            _logger.Info($"Current meeting status (ZoomWindowWrapper::IsDisconnectingMeeting()): {meetingStatus}");
            if (meetingStatus == MeetingStatus.MEETING_STATUS_DISCONNECTING)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Treats every status other than idle, ended and failed as being in a meeting, including
        /// disconnecting.
        /// </summary>
        private bool IsInMeeting()
        {
            var meetingStatus = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingStatus();
            _logger.Info($"Current meeting status (ZoomWindowWrapper::IsInMeeting()): {meetingStatus}");
            if (meetingStatus == MeetingStatus.MEETING_STATUS_IDLE ||
                meetingStatus == MeetingStatus.MEETING_STATUS_ENDED ||
                meetingStatus == MeetingStatus.MEETING_STATUS_FAILED)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Registers five handlers on the container; UnRegisterCallBacks removes the same five, so
        /// any handler added here must also be removed there.
        /// </summary>
        private bool RegisterCallBacks(ICustomizedVideoContainerDotNetWrap wrapper)
        {
            if(wrapper == null)
            {
                _logger.Info($"Zoom Window Wrapper RegisterCallBacks wrapper is NULL  User Id:{UserId} ");
                return false;
            }            

            _logger.Info($"Zoom Window Wrapper RegisterCallBacks wrapper started  User Id:{UserId} ");
            wrapper.Add_CB_onLayoutNotification(onLayoutNotification);
            wrapper.Add_CB_onRenderDataTypeChanged(onRenderDataTypeChanged);
            wrapper.Add_CB_onRenderUserChanged(onRenderUserChanged);
            wrapper.Add_CB_onVideoRenderElementDestroyed(onVideoRenderElementDestroyed);
            wrapper.Add_CB_onWindowMsgNotification(onWindowMsgNotification);
            _logger.Info($"Zoom Window Wrapper RegisterCallBacks wrapper ended  User Id:{UserId} ");
            return true;
        }

        /// <summary>
        /// Removes the handlers added by RegisterCallBacks; a null container just logs and returns
        /// false.
        /// </summary>
        private bool UnRegisterCallBacks(ICustomizedVideoContainerDotNetWrap wrapper)
        {
            if(wrapper == null)
            {
                _logger.Info($"Zoom Window Wrapper UnRegisterCallBacks wrapper is NULL  User Id:{UserId} ");
                return false;
            }

            _logger.Info($"Zoom Window Wrapper UnRegisterCallBacks wrapper started  User Id:{UserId} ");
            wrapper.Remove_CB_onLayoutNotification(onLayoutNotification);
            wrapper.Remove_CB_onRenderDataTypeChanged(onRenderDataTypeChanged);
            wrapper.Remove_CB_onRenderUserChanged(onRenderUserChanged);
            wrapper.Remove_CB_onVideoRenderElementDestroyed(onVideoRenderElementDestroyed);
            wrapper.Remove_CB_onWindowMsgNotification(onWindowMsgNotification);
            _logger.Info($"Zoom Window Wrapper UnRegisterCallBacks wrapper ended  User Id:{UserId} ");
            return true;
        }
    }
}
