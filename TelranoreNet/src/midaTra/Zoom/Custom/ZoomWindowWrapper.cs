/*
 * Binds one participant's video, local or remote, to a native customized video container inside a
 * WinForms host control, which is placed in a WPF video control. ShowParticipantVideo records the
 * user, then sizes and shows the host. It creates the container through ShowVideoElement and
 * Create, then registers the container callbacks. The Normal, Preview and Active render elements
 * are made later by CreateVideoElement, run from MeetingStarted or the layout notification. One
 * DPI-unscaled rectangle taken from the WPF host drives creation, Resize and element positioning.
 * Teardown runs through Destroy or OnVideoContainerDestroyed; service events also track local
 * video status and unmute after a camera switch.
 */
using NLog;
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Drawing;
using Telranor.eNet;
using Telranor.eNet.midaTra.Zoom.Custom;
using Telranor.Utilities;
using DALVOBEX;
using Telranor.eNet.midaTra.Zoom.Custom.Control;

namespace Telranor.eNet.midaTra.Zoom.Custom
{
    /// <summary>
    /// Wrapper class that handles the video container that shows the videos for each user
    /// </summary>
    public class ZoomWindowWrapper : IZoomWindowWrapper
    {
        /// <summary>
        /// Logger object to write logs to a file
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// ZOOM video container controller for the current user
        /// </summary>
        private ICustomizedVideoContainerDotNetWrap _customizedVideoContainer;

        /// <summary>
        /// The host control that contains the video control
        /// </summary>
        public ZoomWindowHostControl _zoomWindowHostControl { get; set; }

        /// <summary>
        /// Flag to indicate if this render window is for the local user
        /// </summary>
        public bool IsMySelf { get; set; }

        /// <summary>
        /// Flag to indicate if the normal video is active
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Flag to indicate if the user is the meeting host
        /// </summary>
        public bool IsMeetingHost { get; set; }

        /// <summary>
        /// Zoom UserId for the user (local or any other)
        /// </summary>
        public uint UserId { get; set; }

        /// <summary>
        ///  Opened Video element No preview
        /// </summary>
        private VideoRenderElementType _elementType = VideoRenderElementType.VideoRender_None;

        /// <summary>
        /// Standard Win32 message ids for the left mouse button going down and up.
        /// onWindowMsgNotification compares the container's forwarded messages against them, and
        /// only the button-up one raises Clicked.
        /// </summary>
        internal const int WM_LBUTTONDOWN = 0x0201;
        internal const int WM_LBUTTONUP = 0x0202;

        /// <summary>
        /// Video control associated to the render
        /// </summary>
        private readonly VideoControl _videoControl;
        /// <summary>
        /// Source of the container-destroyed, local video status and camera-switch events. They are
        /// subscribed in the constructor and removed in HideAndDisposeZoomHost; the service also
        /// mutes and unmutes the local video.
        /// </summary>
        private readonly IZoomVideoService _videoService;
        /// <summary>
        /// WPF dispatcher captured at construction. Clicked is queued onto it so the handler runs
        /// on that dispatcher's thread rather than directly inside the native window-message
        /// callback.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher _uiDispatcher;

        /// <summary>
        ///  Preview object
        /// </summary>
        private IPreviewVideoRenderElementDotNetWrap _previewVideoElement;

        /// <summary>
        ///  Normal Video object
        /// </summary>
        private INormalVideoRenderElementDotNetWrap _normalVideoElement;


        /// <summary>
        /// Active video object
        /// </summary>
        private IActiveVideoRenderElementDotNetWrap _activeVideoElement;

        /// <summary>
        /// Status of video based on last response
        /// </summary>
        private VideoStatus _localVideoStatus;

        /// <summary>
        /// Raised through the UI dispatcher when the container reports a left-button-up while a
        /// meeting is active. A null value means clicks are ignored.
        /// </summary>
        public Action Clicked { get; set; }


        /// <summary>
        /// Zoom video container controller constructor
        /// </summary>
        /// <param name="videoControl">The video control associated to the render</param>
        /// <param name="videoService">The zoom video service that notifies container and camera changes</param>
        public ZoomWindowWrapper(VideoControl videoControl, IZoomVideoService videoService)
        {
            _videoControl = videoControl;
            _videoService = videoService;

            // Application.Current is dereferenced here, so a wrapper can only be built while a WPF
            // application is running.
            _uiDispatcher = System.Windows.Application.Current.Dispatcher;

            // These three subscriptions stay in place until HideAndDisposeZoomHost removes them
            // when the host is torn down.
            _videoService.VideoContainerDestroyed += OnVideoContainerDestroyed;
            _videoService.LocalUserVideoStatusChanged += OnLocalUserVideoStatusChanged;
            _videoService.SwitchLocalCameraCompleted += OnSwitchLocalCameraCompleted;

        }

        /// <summary>
        /// Gets the top, left, bottom and right coordinates of the actual video control
        /// </summary>
        /// <returns></returns>
        private RECT GetVideoControlRect()
        {
            //Get Original size
            var videoHostSize = new System.Windows.Size(_videoControl.VideoHost.ActualWidth, _videoControl.VideoHost.ActualHeight);
            // The size read here is the laid-out WPF size of the host. It is unscaled below so the
            // native container, which applies its own scaling, does not scale it a second time.
            _logger.Info($"Video host size width {videoHostSize.Width} height {videoHostSize.Height} [GetVideoControlRect]");

            //Return Scaled size to avoid double scaling on ZOOM internal implementation
            videoHostSize = Dpi.Unscale(videoHostSize);
            // The rectangle is always anchored at 0,0 in the host window. After unscaling, each
            // dimension gets 1 added and is then truncated. An unscaled width of 639.6 gives Right
            // = (int)640.6 = 640, and a height of 480 gives Bottom = 481.
            return new RECT() { Top = 0, Left = 0, Bottom = (int)(videoHostSize.Height + 1), Right = (int)(videoHostSize.Width + 1) };
        }

        /// <summary>
        /// Gets the control width and height
        /// </summary>
        /// <returns></returns>
        private System.Drawing.Size GetVideoControlSize()
        {
            //Get Original size
            RECT rectangle = GetVideoControlRect();
            // Reuses the container rectangle so the WinForms host gets exactly the size handed to
            // the native container. Right becomes the width and Bottom the height, which holds
            // because Left and Top are always 0.
            return new System.Drawing.Size() { Height = rectangle.Bottom, Width = rectangle.Right };
        }

        /// <summary>
        /// Prepares the container to render the zoom user video on it
        /// </summary>
        /// <param name="zoomUser">Zoom user object that carries the video</param>
        public void ShowParticipantVideo(ZoomUser zoomUser)
        {
            // Identity is copied first because Create, the callbacks and OnVideoContainerDestroyed
            // all key their logging and user matching on UserId, IsMySelf and IsMeetingHost.
            this.IsMySelf = zoomUser.IsLocal;
            this.UserId = zoomUser.UserId;
            this.IsMeetingHost = zoomUser.IsHost;

            // The host control is reused across calls and is only built again after
            // HideAndDisposeZoomHost has disposed and nulled it.
            if (_zoomWindowHostControl == null)
            {
                _zoomWindowHostControl = new ZoomWindowHostControl();
            }

            _zoomWindowHostControl.Size = GetVideoControlSize();
            _zoomWindowHostControl.Show();
            // Assigning the host as VideoHost's Child places it in the WPF video control, whose
            // actual size GetVideoControlRect reads for every later rectangle.
            _videoControl.VideoHost.Child = _zoomWindowHostControl;

            // Only the container is created here and its callbacks registered. The render elements
            // appear later, when onLayoutNotification or MeetingStarted calls CreateVideoElement.
            // A failure is only logged and the host control stays attached.
            if (!ShowVideoElement(VideoRenderElementType.VideoRender_Normal))
            {
                _logger.Error("Error starting customized user interface (Cannot create container)");
            }
        }

        /// <summary>
        /// Handles the destroy event of the zoom video container by releasing the video container
        /// </summary>
        /// <returns></returns>
        private bool Destroy()
        {
            // Returning false when there is nothing to release lets Create call this
            // unconditionally before building a new container.
            if (_customizedVideoContainer == null)
            {
                return false;
            }
            try
            {
                // Callbacks are removed before the native destroy so this wrapper's handlers are
                // detached from the container being torn down.
                UnRegisterCallBacks(_customizedVideoContainer);

                //Fix: Zoom internally is holding and invalid reference for preview element while host is not longer shown
                if (IsMeetingHost && IsMySelf)
                {
                    DestroyVideoElements();
                }

                _logger.Info($"Zoom Window Wrapper Destroy Video Container User Id:{UserId} [Called]");

                // The container is released through the same customized UI manager that created it
                // in Create.
                SDKError disposeVideoConainerError = CIxvoFeneDotNetWrap.Instance.GetCustomizedUIMgrWrap().DestroyVideoContainer(_customizedVideoContainer);

                _logger.Info($"Zoom Window Wrapper Destroy Video Container User Id:{UserId} [Ended]");

                // The field is cleared whatever the SDK reports, so the next Create starts from a
                // null container even after a failed destroy.
                _customizedVideoContainer = null;
                if (disposeVideoConainerError == SDKError.SDKERR_SUCCESS)
                {
                    return true;
                }
                else
                {
                    _logger.Error($"Error destroying video container: {disposeVideoConainerError}");
                    return false;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error destroying video container native code exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Hide and dispose pattern for the container
        /// </summary>
        private void HideAndDisposeZoomHost()
        {
            _logger.Info($"Zoom Window Wrapper Hide zoom window host User Id:{UserId} [Called]");
            _zoomWindowHostControl?.Hide();
            _logger.Info($"Zoom Window Wrapper Hide zoom window host User Id:{UserId} [Ended]");

            // The host is detached from the WPF VideoHost before it is disposed. The constructor's
            // service subscriptions are dropped, so this wrapper stops reacting to container,
            // status and camera events once its host is gone.
            _videoControl.VideoHost.Child = null;
            if (this._videoService != null)
            {
                if (_videoService.VideoContainerDestroyed != null)
                {
                    _videoService.VideoContainerDestroyed -= OnVideoContainerDestroyed;
                }
                if (_videoService.LocalUserVideoStatusChanged != null)
                {
                    _videoService.LocalUserVideoStatusChanged -= OnLocalUserVideoStatusChanged;
                }
                if (_videoService.SwitchLocalCameraCompleted != null)
                {
                    _videoService.SwitchLocalCameraCompleted -= OnSwitchLocalCameraCompleted;
                }
            }

            // Disposing and nulling the host means the next ShowParticipantVideo builds a fresh
            // host control.
            _zoomWindowHostControl?.Dispose();
            _zoomWindowHostControl = null;
        }

        /// <summary>
        /// Shows a video element for the user
        /// </summary>
        /// <param name="type">Video element type</param>
        /// <returns></returns>
        private bool ShowVideoElement(VideoRenderElementType type)
        {
            if (_customizedVideoContainer == null)
            {
                // The requested type is stored before Create and again afterwards. _elementType
                // therefore holds the type on every path, including when a container already
                // exists and Create is skipped.
                this._elementType = type;
                if (!Create())
                {
                    return false;
                }
            }
            this._elementType = type;
            // RegisterCallBacks removes any earlier registration first, so calling this repeatedly
            // does not stack handlers on the container.
            RegisterCallBacks(_customizedVideoContainer);

            return true;
        }

        /// <summary>
        /// Method internally called from tab manager for the first execution
        /// </summary>
        /// <param name="show"></param>
        /// <returns></returns>
        public bool ShowMeetingLocalVideo(bool show)
        {
            // Applies only to the local user, only during a meeting and only while the WPF video
            // control is visible. Each failed check returns false without touching the video
            // state.
            if (!IsMySelf)
            {
                return false;
            }

            if (!IsInMeeting())
            {
                return false;
            }

            if (_videoControl != null && !_videoControl.IsVisible)
            {
                _logger.Info("Zoom video control is not visible [ShowMeetingLocalVideo]");
                return false;
            }

            try
            {
                // show=true sends MuteLocalVideoAsync(false), that is an unmute, and show=false
                // mutes. The returned task is not awaited, so only synchronous exceptions reach
                // the catch, and true means the request was issued, not that it completed.
                this._videoService?.MuteLocalVideoAsync(!show);
            }
            catch (Exception ex)
            {
                _logger.Error("Error callback show meeting local video native code exception: " + ex.Message);
                return false;
            }
         
            return true;
        }


        /// <summary>
        /// Sets the video control (smaller than the entire window) on the video container
        /// </summary>
        /// <param name="type"></param>
        /// <param name="videoControlRect"></param>
        /// <returns></returns>
        private bool SetVideoElementPosition(VideoRenderElementType type, RECT videoControlRect)
        {
            if (_customizedVideoContainer == null)
            {
                return false;
            }
            try
            {
                // Positions every element in the container's live list whose type equals the
                // requested one, stopping with false on the first SetPos failure. If no element
                // matches, nothing moves and the result is still true.
                IVideoRenderElementDotNetWrap[] videoElementList = _customizedVideoContainer.GetVideoElementList();
                // A null list counts as failure, whereas an empty list skips the loop and returns
                // true.
                if (videoElementList == null)
                {
                    _logger.Info("Zoom Window Wrapper empty element list [SetVideoElementPosition]");
                    return false;
                }

                foreach (IVideoRenderElementDotNetWrap element in videoElementList)
                {
                    // Null entries and elements of other types are skipped rather than failing the
                    // whole pass.
                    if (element != null && element.GetType() == type)
                    {
                        _logger.Info($"Zoom Window Wrapper SetPos rectangle: {videoControlRect.Left}, {videoControlRect.Right}, {videoControlRect.Top}, {videoControlRect.Bottom} User Id:{UserId} [Called]");


                        SDKError error = element.SetPos(videoControlRect);

                        _logger.Info($"Zoom Window Wrapper SetPos rectangle User Id:{UserId} [Ended]");

                        if (error != SDKError.SDKERR_SUCCESS)
                        {
                            _logger.Error($"Error position video container for user (Cannot set position): {error}, userId: {UserId}");
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error position video element native code exception: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Displays the video element based on its type
        /// </summary>
        /// <param name="type">Normal, Preview or active</param>
        /// <returns></returns>
        private bool ShowCurrentVideoElement(DALVOBEX.VideoRenderElementType type)
        {
            try
            {
                // Each case looks the element up in the container's list instead of using the
                // cached fields. A missing element makes the nullable result null, which is not
                // SDKERR_SUCCESS, so the call returns false. VideoRender_None or any other type
                // matches no case and returns true.
                switch (type)
                {
                    case VideoRenderElementType.VideoRender_Active:
                        {
                            _logger.Info($"Zoom Window Wrapper Show {type} User Id:{UserId} [Called]");
                            SDKError? error = GetActiveVideoElement()?.Show();
                            _logger.Info($"Zoom Window Wrapper Show {type} User Id:{UserId} [Ended]");
                            if (SDKError.SDKERR_SUCCESS != error)
                            {
                                _logger.Error($"Error showing video element for user (Cannot show  {type}): {error}, userId: {UserId}");
                                return false;
                            }
                            break;
                        }
                    case VideoRenderElementType.VideoRender_Preview:
                        {
                            _logger.Info($"Zoom Window Wrapper Show {type} User Id:{UserId} [Called]");
                            SDKError? error = GetPreviewVideoElement()?.Show();
                            _logger.Info($"Zoom Window Wrapper Show {type} User Id:{UserId} [Ended]");
                            if (SDKError.SDKERR_SUCCESS != error)
                            {
                                _logger.Error($"Error showing video element for user (Cannot show  {type}): {error}, userId: {UserId}");
                                return false;
                            }
                            break;
                        }
                    case VideoRenderElementType.VideoRender_Normal:
                        {
                            _logger.Info($"Zoom Window Wrapper Show {type} User Id:{UserId} [Called]");
                            SDKError? error = GetNormalVideoElement()?.Show();
                            _logger.Info($"Zoom Window Wrapper Show {type} User Id:{UserId} [Ended]");
                            if (SDKError.SDKERR_SUCCESS != error)
                            {
                                _logger.Error($"Error showing video element for user (Cannot show  {type}): {error}, userId: {UserId}");
                                return false;
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error position video element native code exception: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resizes the video container to exact size than the parent host control
        /// </summary>
        /// <returns>Flag to indicate if the option completed successfully</returns>
        public bool Resize()
        {
            if (_customizedVideoContainer == null)
            {
                return false;
            }

            try
            {
                // Nothing is resized outside a meeting. IsInMeeting counts every status except
                // idle, ended and failed.
                if (!IsInMeeting())
                {
                    _logger.Info("Zoom Window Wrapper Resize operation requested not in meeting");

                    return false;
                }

                _logger.Info("Zoom Window Wrapper Resize operation requested");

                // The same DPI-unscaled rectangle sizes the container and then the elements, so
                // both end up the size of the WPF host.
                RECT videoControlRect = GetVideoControlRect();


                _logger.Info($"Zoom Window Wrapper Resize rectangle: {videoControlRect.Left}, {videoControlRect.Right}, {videoControlRect.Top}, {videoControlRect.Bottom} User Id:{UserId} [Called]");

                SDKError? error = _customizedVideoContainer?.Resize(videoControlRect);

                _logger.Info($"Zoom Window Wrapper Resize rectangle User Id:{UserId} [Ended]");

                if (SDKError.SDKERR_SUCCESS != error)
                {
                    _logger.Error($"Error resizing video container for user (Cannot resize): {error}, userId: {UserId}");
                    return false;
                }
                // Element positioning uses the stored _elementType and its result is ignored.
                // Resize therefore reports success once the container itself has been resized.
                this.SetVideoElementPosition(this._elementType, videoControlRect);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("Error position video container native code exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Executed on meeting started callback
        /// </summary>
        /// <returns></returns>
        public bool MeetingStarted()
        {
            // Acts only when a container and host exist, a type has been chosen and the container
            // has no Normal element yet. Every other case returns false with a log line, so
            // calling this again once elements exist does nothing.
            var currentElementType = _elementType;

            if (_customizedVideoContainer == null)
            {
                _logger.Info("Meeting is started without a valid video container");
                return false;
            }

            if (_elementType == VideoRenderElementType.VideoRender_None)
            {
                _logger.Info("Meeting is started without a valid video element assigned");
                return false;
            }

            if (GetNormalVideoElement() != null)
            {
                _logger.Info("Meeting is started with a valid normal video element");
                return false;
            }

            if (_zoomWindowHostControl == null)
            {
                _logger.Info("Meeting host video window is invalid");
                return false;
            }

            _logger.Info($"Meeting started without valid video element, create element type {currentElementType}");
            // Callbacks are registered again before the elements are created, so layout and window
            // messages for the new elements reach this wrapper.
            RegisterCallBacks(_customizedVideoContainer);

            if (!this.CreateVideoElement(currentElementType))
            {
                _logger.Error($"Meeting started unable to create element type {currentElementType}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates a new video element of the requested type
        /// </summary>
        /// <param name="type">Normal, preview or active type</param>
        /// <returns>Flag that indicates it the operation completed successfully</returns>
        private bool CreateVideoElement(VideoRenderElementType type)
        {
            if (_customizedVideoContainer == null)
            {
                _logger.Error("Error invalid video container");
                return false;
            }

            _logger.Info($"Zoom Window Wrapper CreateVideoElement {type} User Id:{UserId} [Called]");

            // All three element kinds are created and cached on the first call, whatever type was
            // asked for. Later calls, such as each layout notification, reuse the cached objects
            // and only reposition and show them.
            if (_previewVideoElement == null)
            {
                _previewVideoElement = (IPreviewVideoRenderElementDotNetWrap)_customizedVideoContainer.CreateVideoElement(VideoRenderElementType.VideoRender_Preview);
            }
            if (_normalVideoElement == null)
            {
                _normalVideoElement = (INormalVideoRenderElementDotNetWrap)_customizedVideoContainer.CreateVideoElement(VideoRenderElementType.VideoRender_Normal);
            }
            if (_activeVideoElement == null)
            {
                _activeVideoElement = (IActiveVideoRenderElementDotNetWrap)_customizedVideoContainer.CreateVideoElement(VideoRenderElementType.VideoRender_Active);
            }

            _logger.Info($"Zoom Window Wrapper CreateVideoElement {type} User Id:{UserId} [Ended]");

            RECT videoControlRect = GetVideoControlRect();

            if (videoControlRect.Right == 0 || videoControlRect.Bottom == 0)
            {
                _logger.Info("Empty control rectangle detected");
            }

            _logger.Info($"Zoom Window Wrapper SetPos rectangle: {videoControlRect.Left}, {videoControlRect.Right}, {videoControlRect.Top}, {videoControlRect.Bottom} User Id:{UserId} [Called]");


            // Positioning uses the stored _elementType while showing uses the type argument. Both
            // callers pass _elementType, so the two refer to the same kind.
            if (!this.SetVideoElementPosition(this._elementType, videoControlRect))
            {
                _logger.Error($"Error position {_elementType} video element for user: userId: {UserId}");
                return false;
            }

            if (!ShowCurrentVideoElement(type))
            {
                _logger.Error($"Error show current video element for user: userId: {UserId}");
                return false;
            }

            // A Normal element is bound to this wrapper's UserId by subscribing; an Active element
            // is passed false, which calls Stop. Failures in either step are only logged, and the
            // method still returns true because the element was already positioned and shown.
            if (type == VideoRenderElementType.VideoRender_Normal && !SubscribeToUserVideoData(_normalVideoElement, true))
            {
                _logger.Error($"Error subscribe video element for userId: {UserId}");
            }

            if (type == VideoRenderElementType.VideoRender_Active && !StartDisplayUserActiveData(_activeVideoElement, false))
            {
                _logger.Error($"Error display active video element for userId: {UserId}");
            }

            return true;
        }

        /// <summary>
        /// Destroys the video element for the user to release the resources and prepare for a new video element
        /// </summary>
        /// <returns></returns>
        private bool DestroyVideoElements()
        {
            if (_customizedVideoContainer == null)
            {
                _logger.Error("Error display video element (Invalid video element)");
                return false;
            }

            try
            {
                _logger.Info("Destroying video elements");


                _logger.Info($"Zoom Window Wrapper GetVideoElementList  User Id:{UserId} [Called]");

                // Works on the container's live list, hiding each element before the container
                // destroys it. Only the last element's result is kept: with A failing and B
                // succeeding the method returns true. An empty list keeps SDKERR_UNKNOWN and
                // returns false.
                IVideoRenderElementDotNetWrap[] elementList = _customizedVideoContainer.GetVideoElementList();

                _logger.Info($"Zoom Window Wrapper GetVideoElementList  User Id:{UserId} [Ended]");

                // A null list throws on Length here and is reported through the catch as false.
                _logger.Info($"Video elements contains {elementList.Length} element");

                SDKError disposeVideoElementError = SDKError.SDKERR_UNKNOWN;

                foreach (IVideoRenderElementDotNetWrap element in elementList)
                {
                    _logger.Info($"Hide video element type {element.GetType()}");
                    element.Hide();
                    _logger.Info("Hide video element type ended");
                    _logger.Info("Destroy video element type");
                    disposeVideoElementError = _customizedVideoContainer.DestroyVideoElement(element);
                    _logger.Info("Destroy video element type ended");
                }

                if (disposeVideoElementError != SDKError.SDKERR_SUCCESS)
                {
                    _logger.Error($"Error destroying video element {disposeVideoElementError}");
                    return false;
                }

                _logger.Info($"Video element destroyed {disposeVideoElementError}");

                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("Error destroying video container native code exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Starts or stops rendering the user's video on the container as preview
        /// </summary>
        /// <param name="previewVideoElement">The container object</param>
        /// <param name="start">Flag to indicate if it starts or stops the rendering</param>
        /// <returns>Flag that indicates it the operation completed successfully</returns>
        private bool StartDisplayUserPreviewData(IPreviewVideoRenderElementDotNetWrap previewVideoElement, bool start)
        {
            if (previewVideoElement == null)
            {
                _logger.Error("Error display video element (Invalid video element)");

                return false;
            }
            try
            {

                // start=true calls Start and false calls Stop. A null element, a non-success code
                // or an exception each give false, and the log line names which direction failed.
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

                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("Error starting preview element native code exception: " + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Starts or stops rendering the user's video on the container as active
        /// </summary>
        /// <param name="activeVideoElement">The container object</param>
        /// <param name="start">Flag to indicate if it starts or stops the rendering</param>
        /// <returns>Flag that indicates it the operation completed successfully</returns>
        private bool StartDisplayUserActiveData(IActiveVideoRenderElementDotNetWrap activeVideoElement, bool start)
        {
            if (activeVideoElement == null)
            {
                _logger.Error("Error display video element (Invalid video element)");

                return false;
            }
            try
            {
                // Same start/stop pattern as the preview variant. CreateVideoElement calls this
                // for Active elements with start=false.
                _logger.Info($"Zoom Window Wrapper ACTIVE element Start/Stop {start} User Id:{UserId} [Called]");

                SDKError? error;
                if (start)
                {
                    error = activeVideoElement.Start();
                }
                else
                {
                    error = activeVideoElement.Stop();
                }

                _logger.Info($"Zoom Window Wrapper ACTIVE element Start/Stop {start} User Id:{UserId} [Ended]");

                if (SDKError.SDKERR_SUCCESS != error)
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

                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("Error starting video active element native code exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Subscribe or unsubscribes user's video on the container as normal
        /// </summary>
        /// <param name="normalVideoElement">The container object</param>
        /// <param name="enable">Flag to indicate if it subscribes or unsubscribes to/from the video</param>
        /// <returns>Flag that indicates it the operation completed successfully</returns>
        private bool SubscribeToUserVideoData(INormalVideoRenderElementDotNetWrap normalVideoElement, bool enable)
        {
            if (normalVideoElement == null)
            {
                _logger.Error("Error subscribing video element (Invalid video element)");

                return false;
            }
            try
            {
                // The element is subscribed to, or unsubscribed from, the UserId held by this
                // wrapper. UserId must therefore be set, as ShowParticipantVideo does, before the
                // element is bound.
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

                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("Error starting video normal element native code exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs when the WinForms host's native window is destroyed. It only sets a flag on the WPF
        /// video control so that control knows its child wrapper's handle is gone; the handler is
        /// attached in Create.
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
        /// Creates the video container with the position and size from the host control
        /// </summary>
        /// <returns>Flag that indicates it the operation completed successfully</returns>
        private bool Create()
        {
            //Destroys previous container to avoid leak of memory
            Destroy();

            _logger.Info($"Zoom Window Wrapper HasLicense User Id:{UserId} [Called]");

            // HasLicense must report success before any container is made. The same result
            // variable is reused later for the container's Show call.
            SDKError? createContainerError = CIxvoFeneDotNetWrap.Instance.GetCustomizedUIMgrWrap().HasLicense();

            _logger.Info($"Zoom Window Wrapper HasLicense User Id:{UserId} [Ended]");

            if (createContainerError != SDKError.SDKERR_SUCCESS)
            {
                _logger.Error($"Error creating customized zoom container (invalid license): {createContainerError}");
                return false;
            }

            // A null host control turns the conditional access into null and stops creation here.
            // Reading Handle on an existing control makes WinForms create its window if it does
            // not have one yet.
            if (_zoomWindowHostControl?.Handle == null)
            {
                _logger.Error($"Error creating customized zoom container (null handle), userId: {UserId}");
                return false;
            }

            RECT videoControlRect = GetVideoControlRect();

            // Attached before the container is bound to the host's window, so a later destruction
            // of that window is reported to the video control.
            _zoomWindowHostControl.HandleDestroyed += _zoomWindowHostControl_HandleDestroyed;
            _logger.Info($"Zoom Window Wrapper CreateVideoContainer Host Handle{_zoomWindowHostControl.Handle}, rectangle: {videoControlRect.Left}, {videoControlRect.Right}, {videoControlRect.Top}, {videoControlRect.Bottom} User Id:{UserId} [Called]");

            // The container is created as a child of the host's window using the unscaled
            // rectangle, then shown. Create returns true only when Show reports success.
            _customizedVideoContainer = CIxvoFeneDotNetWrap.Instance.GetCustomizedUIMgrWrap().CreateVideoContainer(_zoomWindowHostControl.Handle, videoControlRect);

            _logger.Info($"Zoom Window Wrapper CreateVideoContainer Ended User Id:{UserId} [Called]");

            if (_customizedVideoContainer == null)
            {
                _logger.Error($"Error creating customized zoom container (null container), userId: {UserId}");
                return false;
            }

            _logger.Info($"Zoom Window Wrapper Show User Id:{UserId} [Called]");

            createContainerError = _customizedVideoContainer.Show();

            _logger.Info($"Zoom Window Wrapper Show User Id:{UserId} [Ended]");

            if (createContainerError == SDKError.SDKERR_SUCCESS)
            {
                return true;
            }
            else
            {
                _logger.Error($"Error showing customized zoom container: {createContainerError}, userId: {UserId}");
                return false;
            }

        }

        /// <summary>
        /// Returns the first Normal element in the container's live list rather than the cached
        /// field. It gives null when there is no container, no list or no match; MeetingStarted
        /// uses it to tell whether elements already exist.
        /// </summary>
        private IVideoRenderElementDotNetWrap GetNormalVideoElement()
        {
            if (_customizedVideoContainer == null)
            {
                return null;
            }
            IVideoRenderElementDotNetWrap[] videoElementList = _customizedVideoContainer.GetVideoElementList();
            if (videoElementList == null)
            {
                return null;
            }

            foreach (IVideoRenderElementDotNetWrap element in videoElementList)
            {
                if (element.GetType() == VideoRenderElementType.VideoRender_Normal)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Same live-list lookup for the Preview element, which ShowCurrentVideoElement shows.
        /// </summary>
        private IVideoRenderElementDotNetWrap GetPreviewVideoElement()
        {
            if (_customizedVideoContainer == null)
            {
                return null;
            }
            IVideoRenderElementDotNetWrap[] videoElementList = _customizedVideoContainer.GetVideoElementList();
            if (videoElementList == null)
            {
                return null;
            }

            foreach (IVideoRenderElementDotNetWrap element in videoElementList)
            {
                if (element.GetType() == VideoRenderElementType.VideoRender_Preview)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Same live-list lookup for the Active element, which ShowCurrentVideoElement shows.
        /// </summary>
        private IVideoRenderElementDotNetWrap GetActiveVideoElement()
        {
            if (_customizedVideoContainer == null)
            {
                return null;
            }
            IVideoRenderElementDotNetWrap[] videoElementList = _customizedVideoContainer.GetVideoElementList();
            if (videoElementList == null)
            {
                return null;
            }

            foreach (IVideoRenderElementDotNetWrap element in videoElementList)
            {
                if (element.GetType() == VideoRenderElementType.VideoRender_Active)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Container callback. Each layout change re-runs CreateVideoElement for the stored type,
        /// which creates the elements on the first notification. Afterwards it repositions and
        /// re-shows the cached ones at the current host size; the rectangle argument is only
        /// logged.
        /// </summary>
        public void onLayoutNotification(RECT wndClientRect)
        {
            _logger.Info($":Video container layout changed Top:{wndClientRect.Top}, Left:{wndClientRect.Left}, Bottom:{wndClientRect.Bottom}, Rigth:{wndClientRect.Right}");

            if (!CreateVideoElement(this._elementType))
            {
                _logger.Error($"Meeting started unable to create element type {this._elementType}");
            }
        }

        /// <summary>
        /// This and the next two container callbacks only log what changed. No state in the wrapper
        /// is updated from them.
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
        /// Both button messages are logged, but only WM_LBUTTONUP raises Clicked, and only while
        /// IsInMeeting holds and a handler is set.
        /// </summary>
        public void onWindowMsgNotification(uint uMsg, UIntPtr wParam, IntPtr lParam)
        {
            if (WM_LBUTTONDOWN == uMsg)
            {
                _logger.Info($":Video container received windows notification [WM_LBUTTONDOWN] message:{uMsg}, wParam:{wParam}, lParam:{lParam}");

            }
            else if (WM_LBUTTONUP == uMsg)
            {
                _logger.Info($":Video container received windows notification [WM_LBUTTONUP] message:{uMsg}, wParam:{wParam}, lParam:{lParam}");

                if (IsInMeeting() && this.Clicked != null)
                {
                    // BeginInvoke queues the click on the dispatcher captured in the constructor
                    // and returns at once, so the handler runs later on the UI thread rather than
                    // inside this callback.
                    _uiDispatcher.BeginInvoke(this.Clicked);
                }
               
            }
        }

        /// <summary>
        /// Service event for a destroyed container, which may belong to any wrapper. This instance
        /// tears itself down only if one of that container's elements renders its UserId, or if
        /// there is no element list while the meeting is disconnecting.
        /// </summary>
        public void OnVideoContainerDestroyed(ICustomizedVideoContainerDotNet videoContainer)
        {
            try
            {
                if (videoContainer == null)
                {
                    _logger.Info($"Zoom Window Wrapper OnVideoContainerDestroyed invalid video container");
                    return;
                }

                _logger.Info($"Zoom Window Wrapper OnVideoContainerDestroyed GetVideoElementList User Id:{UserId} [Called]");

                IVideoRenderElementDotNetWrap[] videoElementList = videoContainer.GetVideoElementList();


                _logger.Info($"Zoom Window Wrapper OnVideoContainerDestroyed GetVideoElementList User Id:{UserId} [Ended]");

                // With no element list nothing identifies the user, so teardown happens only when
                // the meeting status is DISCONNECTING. Otherwise the event is ignored.
                if (videoElementList == null)
                {
                    if (IsDisconnectingMeeting())
                    {
                        UnRegisterCallBacks(_customizedVideoContainer);

                        _customizedVideoContainer = null;
                        _previewVideoElement = null;
                        _normalVideoElement = null;
                        _activeVideoElement = null;

                        HideAndDisposeZoomHost();
                    }

                    _logger.Info($"Zoom Window Wrapper OnVideoContainerDestroyed empty video element list");
                    return;
                }


                foreach (IVideoRenderElementDotNetWrap element in videoElementList)
                {
                    // The first element rendering this wrapper's UserId is hidden and destroyed on
                    // the passed container. The wrapper then unregisters from its own container
                    // field, drops the container and all three cached elements, and disposes the
                    // host. The break stops after that one match.
                    if (element.GetCurrentRenderUserId() == UserId)
                    {

                        _logger.Info($"Destroyed container: user Id:{UserId}; MySelf: {IsMySelf} ");

                        if (element != null)
                        {
                            _logger.Info($"Zoom Window Wrapper OnVideoContainerDestroyed Hide User Id:{UserId} [Called]");

                            element.Hide();

                            _logger.Info($"Zoom Window Wrapper OnVideoContainerDestroyed Hide User Id:{UserId} [Ended]");

                            _logger.Info("Zoom Window Wrapper OnVideoContainerDestroyed destroy video element [Called]");

                            videoContainer.DestroyVideoElement(element);

                            _logger.Info("Zoom Window Wrapper OnVideoContainerDestroyed destroy video element [Ended]");
                        }


                        UnRegisterCallBacks(_customizedVideoContainer);

                        _customizedVideoContainer = null;
                        _previewVideoElement = null;
                        _normalVideoElement = null;
                        _activeVideoElement = null;

                        HideAndDisposeZoomHost();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error destroying video container native code exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Only the local user's wrapper stores the status. OnSwitchLocalCameraCompleted reads it
        /// to decide whether to unmute.
        /// </summary>
        public void OnLocalUserVideoStatusChanged(VideoStatus status)
        {
            if (IsMySelf)
            {
                this._localVideoStatus = status;
                _logger.Info($"Video status changed to {status} for local user Id:{UserId}");
            }
        }

        /// <summary>
        /// After a camera switch, the local user's visible video is unmuted if the last reported
        /// status was Video_OFF. For example, Video_OFF plus a completed switch sends
        /// MuteLocalVideoAsync(false), which is not awaited. Any other status leaves the video as
        /// it is, as does a hidden control.
        /// </summary>
        public void OnSwitchLocalCameraCompleted()
        {

            if (!IsMySelf)
            {
                return;
            }

            if (_videoControl != null && !_videoControl.IsVisible)
            {
                return;
            }

            //After switching camera, we need to unmute
            if (_localVideoStatus == VideoStatus.Video_OFF)
            {
                this._videoService?.MuteLocalVideoAsync(false);
                _logger.Info($"Video unmuted after switched camera for local user Id:{UserId}");
            }
        }

        /// <summary>
        /// Reads the SDK meeting status on each call and returns true only for
        /// MEETING_STATUS_DISCONNECTING.
        /// </summary>
        private bool IsDisconnectingMeeting()
        {
            MeetingStatus meetingStatus = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingStatus();
            _logger.Info($"Current meeting status (ZoomWindowWrapper::IsDisconnectingMeeting()): {meetingStatus}");

            if (meetingStatus == MeetingStatus.MEETING_STATUS_DISCONNECTING)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Any status other than idle, ended or failed counts as in a meeting, including
        /// disconnecting. A wrapper in a closing meeting therefore still resizes and raises clicks.
        /// </summary>
        private bool IsInMeeting()
        {

            MeetingStatus meetingStatus = CIxvoFeneDotNetWrap.Instance.GetMeetingServiceWrap().GetMeetingStatus();
            _logger.Info($"Current meeting status (ZoomWindowWrapper::IsInMeeting()): {meetingStatus}");

            switch (meetingStatus)
            {
                case MeetingStatus.MEETING_STATUS_IDLE:
                case MeetingStatus.MEETING_STATUS_ENDED:
                case MeetingStatus.MEETING_STATUS_FAILED:
                    return false;
            }

            return true;
        }


        /// <summary>
        /// Removes the same five handlers before adding them, so repeated calls from
        /// ShowVideoElement and MeetingStarted do not add a second set. A null container is logged
        /// and reported as false.
        /// </summary>
        private bool RegisterCallBacks(ICustomizedVideoContainerDotNetWrap wrapper)
        {
            if (wrapper == null)
            {
                _logger.Info($"Zoom Window Wrapper RegisterCallBacks wrapper is NULL  User Id:{UserId} ");
                return false;
            }

            UnRegisterCallBacks(wrapper);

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
        /// Detaches all five container handlers. Destroy, OnVideoContainerDestroyed and
        /// RegisterCallBacks each call it, and a null container is reported as false rather than
        /// throwing.
        /// </summary>
        private bool UnRegisterCallBacks(ICustomizedVideoContainerDotNetWrap wrapper)
        {
            if (wrapper == null)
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
