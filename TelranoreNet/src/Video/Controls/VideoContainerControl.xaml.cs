/*
 * Hosts the video call panel: it routes events from the video, Zoom, auth and device services into
 * the tile grid, the call popup windows and the toolbar button images, and it hands itself to the
 * video service so that service can call back into its public methods. When the customized Zoom
 * path is on, remote participants are kept in an ordered roster that is shown eight per page. Join
 * and leave events are buffered per user id and applied together on a short timer, and then
 * RenderCurrentPage brings live tiles, sidebar placeholders and the pager in line with the roster.
 * The paging pass skips tiles marked local, so the local tile is never paged out. When the
 * customized path is off, a legacy window handler is kept in step with the control's load, unload,
 * size changes and main-window moves. Many public methods can be called from any thread and re-run
 * themselves on the dispatcher.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;
using Telranor.eNet.Video.Contacts;
using Telranor.eNet.Video.History;
using Telranor.eNet.Video.Services;
using Telranor.eNet.Video.Settings;
using Telranor.eNet.Video.Windows;
using Telranor.eNet.Video.Zoom;
using Telranor.Utilities;
using Telranor.Wpf;
using NLog;
using PubNubSdk;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Telranor.eNet.Video.Controls
{
    /// <summary>
    /// Interaction logic for VideoContainerControl.xaml
    /// </summary>
    public partial class VideoContainerControl: ILoginCallbackTarget, IVideoGridControl
    {
        /// <summary>
        /// Used only by the page-cap check at the end of RenderCurrentPage.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Plain delegate fields, invoked when the video service reports each connection stage.
        /// Only the error relay is moved onto the dispatcher thread; the other two run on whatever
        /// thread raises them.
        /// </summary>
        public Action OnInitializingZoomServerConnection;
        public Action OnConnectedToZoomServer;
        public Action OnErrorConnectingToZoomServer;
        /// <summary>
        /// Forwarded from the video service by the lambda subscribed in the constructor.
        /// </summary>
        public Action<CallHistoryItem> CompletedCallHistoryItem;

        /// <summary>
        /// Guards the one-time setup in UserControl_Loaded, because WPF raises Loaded again each
        /// time the control re-enters the visual tree.
        /// </summary>
        private bool _isLoaded = false;
        /// <summary>
        /// Reused while a window titled IncomingCall exists. CloseIncomingCallWindow closes it and
        /// sets the field to null.
        /// </summary>
        private IncomingCallWindow _incomingCallWindow;
        private OutgoingCallWindow _outgoingCallWindow;
        /// <summary>
        /// The volume, mic and audio popups each toggle from their button: a click opens a new
        /// window if none exists or the last one is closed, and otherwise closes the open one.
        /// </summary>
        private VolumeWindow _volumeWindow;
        private MicWindow _micWindow;
        private Video.Windows.AudioWindow _audioWindow;
        /// <summary>
        /// Created on first load with a five-second interval. It runs while the hang-up button
        /// blinks, and its tick turns the blinking off.
        /// </summary>
        private DispatcherTimer _pressTwiceToHangUpTimer;
        /// <summary>
        /// Read once from settings in the constructor. True selects the in-control tile grid and
        /// paging; false creates the legacy window handler, and the join and leave handlers then
        /// ignore their events.
        /// </summary>
        private readonly bool _useCustomizedZoom;

        private readonly VideoGridService _videoGridService;
        private readonly IZoomVideoService _zoomVideoService;
        private readonly DeviceService _deviceService;
        private readonly IMainWindow _mainWindow;
        private readonly IVideoService _videoService;
        /// <summary>
        /// Created only when the customized path is off. Every use either goes through ?. or sits
        /// behind a check of _useCustomizedZoom.
        /// </summary>
        private readonly IZoomLegacyWindowHandler _legacyZoomLegacyWindowHandler;
        private readonly AuthService _authService;
        private readonly IPubNubService _pubNubService;

        public delegate void OnAnsweredCallHandler();
        public delegate void OnIncomingCallHandler(Contact contact);
        public delegate void OnReleasedDevicesHandler();

        public event OnAnsweredCallHandler OnAnsweredCall;
        public event OnIncomingCallHandler OnIncomingCall;
        public event OnReleasedDevicesHandler OnReleasedDevices;

        /// <summary>
        /// Started on first load and stopped by its own first tick, 0.1 seconds later.
        /// </summary>
        private readonly DispatcherTimer _initialLayoutDelayTimer = new DispatcherTimer();

        // Desired height for scrollable video when using a sidebar
        private const int DEFAULT_SCROLL_BAR_VIDEO_HEIGHT = 200;

        // Recording type (cloud/none) for the current meeting; reapplied to the tiles whenever
        // the local tile is admitted or the page is rendered again.
        private VideoRecordingType _meetingRecordingType = VideoRecordingType.None;

        /// <summary>
        /// Contacts menu mode stored by OpenVideoContactsMenu. UserControl_Loaded opens that menu
        /// on the next load and then clears the mode, so the menu opens only once.
        /// </summary>
        private Contacts.ContactMenuMode? initialContactsMenuShow;

        // Paged video grid: up to 8 remote tiles per page, the local tile stays in the main grid.
        // User joins and leaves are batched into a single layout pass per debounce.
        private readonly Dictionary<uint, PendingTile> _pendingTiles = new Dictionary<uint, PendingTile>();
        /// <summary>
        /// Tiles with running video, keyed by user id. It holds the local tile, the remotes on the
        /// current page, and a fullscreen remote tile even if that tile is off the current page.
        /// </summary>
        private readonly Dictionary<uint, VideoControl> _liveTilesByUserId = new Dictionary<uint, VideoControl>();
        /// <summary>
        /// Remote user ids in roster order. A page is a slice of this list, so the position of an
        /// id decides on which page its participant is live. After every flush this list and
        /// _remotes hold the same ids.
        /// </summary>
        private readonly List<uint> _remoteOrder = new List<uint>();
        private readonly Dictionary<uint, RemoteParticipant> _remotes = new Dictionary<uint, RemoteParticipant>();
        /// <summary>
        /// Created lazily by EnsureTileBatchTimerRunning. Its tick calls FlushPendingTiles, which
        /// stops the timer again.
        /// </summary>
        private DispatcherTimer _tileBatchTimer;
        private const int TILE_BATCH_MS = 200;

        /// <summary>
        /// Zero-based index into pages of _remoteOrder. ClampPage keeps it between 0 and PageCount
        /// - 1.
        /// </summary>
        private int _currentPage = 0;
        /// <summary>
        /// Set when RemoveVideoControl receives a VideoControl, and cleared when the same id comes
        /// back through AddVideoControl. While it is set, paging is blocked and that tile is never
        /// demoted to a placeholder.
        /// </summary>
        private uint? _fullscreenUserId = null;
        private const int REMOTE_PAGE_SIZE = 8;
        /// <summary>
        /// Merges resize requests, so several renders in one dispatcher turn queue only a single
        /// resize pass.
        /// </summary>
        private bool _liveTileResizePending;

        /// <summary>
        /// All service events are subscribed here, before the control loads. The grid service
        /// receives this control as its IVideoGridControl, so the grid and sidebar methods at the
        /// end of the file are how it places tiles; its row and column limits come from settings.
        /// </summary>
        public VideoContainerControl(AuthService authService, IPubNubService pubNubService, IVideoService videoService, IZoomVideoService zoomVideoService, DeviceService deviceService, IMainWindow mainWindow)
        {
            InitializeComponent();

            // Bindings in the XAML resolve against this control itself.
            DataContext = this;

            _pubNubService = pubNubService;
            _authService = authService;
            _videoService = videoService;
            // Gives the video service a reference back to this control, so it can call the public
            // Update, Show and Close methods below.
            _videoService.SetVideoContainerControl(this);
            _zoomVideoService = zoomVideoService;
            _deviceService = deviceService;
            _mainWindow = mainWindow;

            _useCustomizedZoom = Globals.Settings.Video.UseCustomizedZoom;

            _authService.AccountLoggedOut += OnAccountLoggedOut;
            Unloaded += UserControl_Unloaded;

            this._videoGridContainer.SizeChanged += _videoGrid_SizeChanged;

            _zoomVideoService.UserJoined += OnUserJoined;
            _zoomVideoService.UserLeft += OnUserLeft;
            _zoomVideoService.MeetingEnded += OnMeetingEnded;
            _zoomVideoService.SpeakerDeviceExist += OnSpeakerDeviceExists;
            _zoomVideoService.MicrophoneDeviceExist += OnMicrophoneDeviceExists;

            _videoService.InitializingZoomServerConnection += VideoContainerServiceOnInitializingZoomServerConnection;
            _videoService.ConnectedToZoomServer += VideoContainerServiceOnConnectedToZoomServer;
            _videoService.ErrorConnectingToZoomServer += VideoContainerServiceOnErrorConnectingToZoomServer;
            _videoService.MeetingStarted += OnMeetingStarted;
            _videoService.OpenVideoCallDestinations += OpenVideoContactsMenu;
            _videoService.MeetingEnded += OnMeetingEnded;
            _videoService.CompletedCallHistoryItem += callHistoryItem => CompletedCallHistoryItem?.Invoke(callHistoryItem);

            _videoService.IncomingZoomCall += VideoContainerServiceOnIncomingZoomCall;
            _videoService.IncomingZoomCallWhileInCall += VideoContainerServiceOnIncomingZoomCallWhileInCall;
            _videoService.IncomingJoinVideoCall += VideoContainerServiceOnIncomingJoinVideoCall;
            _videoService.AnsweredCall += VideoContainerServiceOnAnsweredCall;
            _videoService.HungUpCall += VideoContainerServiceOnHangupCall;
            _videoService.ReleasedDevices += VideoContainerServiceOnReleasedDevices;

            _videoGridService = new VideoGridService(this, Globals.Settings.Video.MaxVideoGridRowCount, Globals.Settings.Video.MaxVideoGridColumnCount);

            if (!_useCustomizedZoom) _legacyZoomLegacyWindowHandler = new ZoomLegacyWindowHandler();

            // Preview handlers see Space before child controls do. Marking the key handled stops
            // the non-preview KeyDown and KeyUp events from reaching focused buttons.
            PreviewKeyDown += UserControl_PreviewKeyDownEvent;
            PreviewKeyUp += UserControl_PreviewKeyUpEvent;
        }

        /// <summary>
        /// Reports Space as released to the Zoom service. Key auto-repeat can send several key-down
        /// reports before this one.
        /// </summary>
        private void UserControl_PreviewKeyUpEvent(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                UpdateSpaceKeyStatus(false);
                e.Handled = true;
            }
        }

        private void UserControl_PreviewKeyDownEvent(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                UpdateSpaceKeyStatus(true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// A local user gets a tile at once, and the stored recording badge is applied again. A
        /// remote user is only queued. A later event for the same id within the batch window
        /// replaces the queued one, so a join followed by a leave within 200 ms leaves only the
        /// leave.
        /// </summary>
        private void OnUserJoined(ZoomUser zoomUser, Meeting meeting, bool isAudioOnly)
        {
            if (!_useCustomizedZoom) return;
            if (zoomUser == null) return;

            if (zoomUser.IsLocal)
            {
                AdmitLocal(zoomUser, isAudioOnly);
                ShowRecordingIndicator(_meetingRecordingType);
                return;
            }

            // Keyed by user id, so only the latest event for each user survives until the flush.
            _pendingTiles[zoomUser.UserId] = new PendingTile
            {
                Kind = PendingTileKind.Join,
                User = zoomUser,
                IsAudioOnly = isAudioOnly
            };
            EnsureTileBatchTimerRunning();
        }

        /// <summary>
        /// Leaves are queued the same way as joins. The flush only edits the remote roster, which
        /// never holds the local id, so a leave for the local user leaves the local tile in place.
        /// </summary>
        private void OnUserLeft(ZoomUser zoomUser, Meeting meeting)
        {
            if (!_useCustomizedZoom) return;
            if (zoomUser == null) return;

            _pendingTiles[zoomUser.UserId] = new PendingTile
            {
                Kind = PendingTileKind.Leave,
                User = zoomUser
            };
            EnsureTileBatchTimerRunning();
        }

        /// <summary>
        /// Starts the batch window on the first queued event. Events arriving before the tick do
        /// not restart the timer, so a burst is flushed 200 ms after its first event, not after its
        /// last.
        /// </summary>
        private void EnsureTileBatchTimerRunning()
        {
            if (_tileBatchTimer == null)
            {
                _tileBatchTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(TILE_BATCH_MS) };
                _tileBatchTimer.Tick += (s, e) => FlushPendingTiles();
            }
            if (!_tileBatchTimer.IsEnabled) _tileBatchTimer.Start();
        }

        /// <summary>
        /// Applies all queued events and re-renders once. Example: with roster [5, 7, 9] and a
        /// batch {7: Join, 5: Leave, 11: Join}, the leave pass gives [7, 9] and the join pass gives
        /// [7, 9, 11]. User 7 keeps its slot but takes the new user object and audio-only flag.
        /// </summary>
        private void FlushPendingTiles()
        {
            _tileBatchTimer?.Stop();
            if (_pendingTiles.Count == 0) return;

            // Takes a snapshot and clears the queue before the layout work, so the dictionary is
            // empty again while the roster is edited.
            var batch = _pendingTiles.Values.ToList();
            _pendingTiles.Clear();

            // Apply leaves first, then joins
            foreach (var pending in batch)
            {
                if (pending.Kind != PendingTileKind.Leave || pending.User == null) continue;
                var uid = pending.User.UserId;
                _remotes.Remove(uid);
                _remoteOrder.Remove(uid);
            }
            foreach (var pending in batch)
            {
                if (pending.Kind != PendingTileKind.Join || pending.User == null) continue;
                var uid = pending.User.UserId;
                // Only new ids are appended to the order; a rejoining id stays where it was.
                if (!_remotes.ContainsKey(uid)) _remoteOrder.Add(uid);
                _remotes[uid] = new RemoteParticipant
                {
                    User = pending.User,
                    IsAudioOnly = pending.IsAudioOnly
                };
            }

            // Moves the page back if the roster shrank. Example: 9 remotes give 2 pages, so page
            // index 1 is valid; if one leaves, 8 remotes give 1 page and the index becomes 0.
            ClampPage();
            RenderCurrentPage();
        }

        /// <summary>
        /// Ignores a repeated join for a local user that already has a tile.
        /// </summary>
        private void AdmitLocal(ZoomUser zoomUser, bool isAudioOnly)
        {
            if (_liveTilesByUserId.ContainsKey(zoomUser.UserId)) return;
            AddLiveTile(zoomUser, isAudioOnly);
        }

        /// <summary>
        /// Always creates a new tile with live video and adds it to the main grid, where the grid
        /// service chooses its place. Callers first check that the id has no live tile.
        /// </summary>
        private void AddLiveTile(ZoomUser zoomUser, bool isAudioOnly)
        {
            var tile = new VideoControl(zoomUser, _videoService, _pubNubService, isAudioOnly);
            _liveTilesByUserId[zoomUser.UserId] = tile;
            _videoGridService.AddToGrid(tile);
        }

        /// <summary>
        /// Linear scan of the grid service's controls for a placeholder with this id.
        /// </summary>
        private bool HasPlaceholder(uint userId)
        {
            return _videoGridService.Controls.OfType<VideoPlaceholderControl>().Any(p => p.Id == userId);
        }

        /// <summary>
        /// Brings the screen in line with the roster for the current page in three passes: trim or
        /// demote the existing remote live tiles, drop unwanted placeholders, then add whatever is
        /// missing. It ends by updating the pager and badges and queuing a resize.
        /// </summary>
        private void RenderCurrentPage()
        {
            // Example: with 20 remotes and _currentPage 1, start is 8 and the ids at positions 8
            // to 15 are wanted live. On page 2 only positions 16 to 19 exist, so four tiles are
            // live there.
            var start = _currentPage * REMOTE_PAGE_SIZE;
            var desiredLive = new HashSet<uint>();
            for (int i = start; i < start + REMOTE_PAGE_SIZE && i < _remoteOrder.Count; i++)
                desiredLive.Add(_remoteOrder[i]);

            // Remove tiles no longer in _remotes (participants left)
            foreach (var kv in _liveTilesByUserId.Where(kv => !kv.Value.IsLocal).Select(kv => kv.Key).ToList())
            {
                // The participant has left: stop its video and drop the tile. No placeholder is
                // created.
                if (!_remotes.ContainsKey(kv))
                {
                    var tile = _liveTilesByUserId[kv];
                    tile.DisposeLiveVideo();
                    _liveTilesByUserId.Remove(kv);
                    _videoGridService.Remove(tile);
                    continue;
                }

                // Demote out-of-page remote tiles to placeholders
                if (kv != _fullscreenUserId && !desiredLive.Contains(kv))
                {
                    var remote = _remotes[kv];
                    var tile = _liveTilesByUserId[kv];
                    tile.DisposeLiveVideo();
                    _liveTilesByUserId.Remove(kv);
                    _videoGridService.Remove(tile);
                    // Prevents a second placeholder for the same participant.
                    if (!HasPlaceholder(kv))
                        _videoGridService.AddToSidebar(new VideoPlaceholderControl(remote.User, remote.IsAudioOnly));
                }
            }

            // Remove placeholders that are no longer wanted on this page
            foreach (var p in _videoGridService.Controls.OfType<VideoPlaceholderControl>().ToList())
            {
                if (!_remotes.ContainsKey(p.Id) || desiredLive.Contains(p.Id))
                    _videoGridService.Remove(p);
            }

            // Add missing tiles in roster order; preserve existing live tiles when still desired
            foreach (var uid in _remoteOrder)
            {
                if (!_remotes.TryGetValue(uid, out var remote)) continue;

                var hasLive = _liveTilesByUserId.ContainsKey(uid);
                if (desiredLive.Contains(uid))
                {
                    if (!hasLive) AddLiveTile(remote.User, remote.IsAudioOnly);
                }
                else
                {
                    // Off-page participants without a live tile get a placeholder. A fullscreen
                    // tile from another page is still live, so it gets none.
                    if (!hasLive && !HasPlaceholder(uid))
                        _videoGridService.AddToSidebar(new VideoPlaceholderControl(remote.User, remote.IsAudioOnly));
                }
            }

            UpdatePagerUi();
            ShowRecordingIndicator(_meetingRecordingType);

            // Counts remote live tiles only. A fullscreen tile kept from another page counts too,
            // which is how the total can pass eight; the check only writes that to the log.
            var liveCount = _liveTilesByUserId.Values.Count(t => !t.IsLocal);
            if (liveCount > REMOTE_PAGE_SIZE)
                _logger.Error($"EBRGDM pagination: live remote tiles {liveCount} exceeded page cap {REMOTE_PAGE_SIZE}");

            // Resizing is deferred so that tiles measure their sizes after this pass has been laid
            // out.
            ScheduleLiveTileResize();
        }

        /// <summary>
        /// Queues one resize of every live tile at ContextIdle priority, which runs after pending
        /// layout and render work. The flag is cleared inside the callback, so requests made before
        /// the callback runs add nothing.
        /// </summary>
        private void ScheduleLiveTileResize()
        {
            if (_liveTileResizePending) return;
            _liveTileResizePending = true;

            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                _liveTileResizePending = false;
                foreach (var tile in _liveTilesByUserId.Values.ToList())
                    tile.ResizeVideo();
            }), DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Never below 1, so an empty roster still has page 0. Example: 17 remotes give ceil(17 /
        /// 8) = 3 pages; 8 remotes give 1.
        /// </summary>
        private int PageCount => Math.Max(1, (int)Math.Ceiling(_remoteOrder.Count / (double)REMOTE_PAGE_SIZE));

        /// <summary>
        /// The upper bound is applied first. Because PageCount is at least 1, the result always
        /// lies between 0 and PageCount - 1.
        /// </summary>
        private void ClampPage()
        {
            var maxPage = PageCount - 1;
            if (_currentPage > maxPage) _currentPage = maxPage;
            if (_currentPage < 0) _currentPage = 0;
        }

        /// <summary>
        /// Paging is blocked while a tile is fullscreen, and it stops at the first and last page
        /// instead of wrapping around.
        /// </summary>
        private void GoToPrevPage()
        {
            if (_fullscreenUserId != null) return;
            if (_currentPage <= 0) return;
            _currentPage--;
            RenderCurrentPage();
        }

        private void GoToNextPage()
        {
            if (_fullscreenUserId != null) return;
            if (_currentPage >= PageCount - 1) return;
            _currentPage++;
            RenderCurrentPage();
        }

        /// <summary>
        /// The pager is shown only when the remotes need more than one page, so with exactly 8 it
        /// stays hidden. The label is one-based, for example "2 / 3" on the second of three pages.
        /// </summary>
        private void UpdatePagerUi()
        {
            if (_videoPagerPanel == null) return;

            var hasOverflow = _remoteOrder.Count > REMOTE_PAGE_SIZE;
            _videoPagerPanel.Visibility = hasOverflow ? Visibility.Visible : Visibility.Collapsed;
            if (!hasOverflow) return;

            var pages = PageCount;
            _videoPageNumberRun.Text = $"{_currentPage + 1} / {pages}";

            // Fullscreen: keep page behind, but prevent navigation while a meeting tile is expanded
            var navEnabled = _fullscreenUserId == null;
            // The buttons are disabled at the ends and during fullscreen, matching the guards in
            // GoToPrevPage and GoToNextPage.
            _videoPagePrevButton.IsEnabled = navEnabled && _currentPage > 0;
            _videoPageNextButton.IsEnabled = navEnabled && _currentPage < pages - 1;
        }

        private void _videoPagePrevButton_Click(object sender, RoutedEventArgs e) => GoToPrevPage();
        private void _videoPageNextButton_Click(object sender, RoutedEventArgs e) => GoToNextPage();

        /// <summary>
        /// Resets the paging state to an empty meeting. It drops queued events, disposes every live
        /// tile's video, clears the roster and the fullscreen lock, and empties the grid through
        /// the grid service. This is one of two OnMeetingEnded overloads; the delegate type of each
        /// event decides which one it is bound to.
        /// </summary>
        private void OnMeetingEnded()
        {
            // Cleared so the next meeting starts without the recording badge.
            _meetingRecordingType = VideoRecordingType.None;
            _tileBatchTimer?.Stop();
            _pendingTiles.Clear();
            foreach (var tile in _liveTilesByUserId.Values.ToList())
                tile.DisposeLiveVideo();
            _liveTilesByUserId.Clear();
            _remotes.Clear();
            _remoteOrder.Clear();
            _currentPage = 0;
            _fullscreenUserId = null;
            _videoGridService.RemoveAllVideos();
            UpdatePagerUi();
        }

        /// <summary>
        /// Shows or hides the toolbar button as the Zoom service reports whether a matching device
        /// is present.
        /// </summary>
        private void OnSpeakerDeviceExists(bool exists)
        {
            _volumeButton.Visibility = exists ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnMicrophoneDeviceExists(bool exists)
        {
            _micButton.Visibility = exists ? Visibility.Visible : Visibility.Collapsed;
        }

        #region Do Not Remove
        /// <summary>
        /// Called when a tile is taken out of the grid. A VideoControl passed here is remembered as
        /// the fullscreen tile, which blocks paging and keeps that tile from being demoted. It is
        /// removed from the grid only; its entry in _liveTilesByUserId stays.
        /// </summary>
        public void RemoveVideoControl(IVideoControl videoControl)
        {
            if (videoControl is VideoControl fullscreen)
            {
                _fullscreenUserId = fullscreen.Id;
                UpdatePagerUi();
            }
            if (videoControl != null)
                _videoGridService?.Remove(videoControl);
        }

        /// <summary>
        /// Counterpart of RemoveVideoControl: getting the fullscreen tile back clears the lock. A
        /// VideoControl whose id is no longer live, for example because its participant left
        /// meanwhile, is not added back. Other IVideoControl types are always added.
        /// </summary>
        public void AddVideoControl(IVideoControl videoControl)
        {
            if (videoControl is VideoControl video && _fullscreenUserId == video.Id)
            {
                _fullscreenUserId = null;
                UpdatePagerUi();
            }

            if (videoControl is VideoControl vc && !_liveTilesByUserId.ContainsKey(vc.Id))
                return;

            if (videoControl != null)
                _videoGridService?.AddToGrid(videoControl);
        }

        private void OnAccountLoggedOut(Account account)
        {
            var loginType = account.Device.LoginType;
        }
        #endregion

        /// <summary>
        /// Runs the action that was held back behind a login prompt. ShowContactsMenu passes this
        /// control with the matching callback type, and any other type falls back to the video-call
        /// menu.
        /// </summary>
        void ILoginCallbackTarget.Execute(LoginCallbackType loginCallbackType)
        {
            switch (loginCallbackType)
            {
                case LoginCallbackType.ShowAudioCallContactMenu:
                    ShowContactsMenu(ContactMenuMode.SingleAudioCall);
                    break;
                case LoginCallbackType.ShowConferenceCallContactMenu:
                    ShowContactsMenu(ContactMenuMode.ConferenceCall);
                    break;
                case LoginCallbackType.ShowVideoCallContactMenu:
                default:
                    ShowContactsMenu(ContactMenuMode.SingleVideoCall);
                    break;
            }
        }

        private void VideoContainerServiceOnInitializingZoomServerConnection()
        {
            OnInitializingZoomServerConnection?.Invoke();
        }

        private void VideoContainerServiceOnConnectedToZoomServer()
        {
            OnConnectedToZoomServer?.Invoke();
        }

        /// <summary>
        /// If the service raises this from another thread, the handler runs on the dispatcher
        /// thread and this call waits for it. When no handler is set, nothing is marshalled.
        /// </summary>
        private void VideoContainerServiceOnErrorConnectingToZoomServer()
        {
            if (Dispatcher == null) return;
            if (Dispatcher.CheckAccess())
            {
                OnErrorConnectingToZoomServer?.Invoke();
            }
            else
            {
                if (OnErrorConnectingToZoomServer != null) Dispatcher.Invoke(() => OnErrorConnectingToZoomServer());
            }
        }

        /// <summary>
        /// Tells the legacy handler, if there is one, and shows the recording badge when the Zoom
        /// service reports cloud recording for this meeting. It then brings the video tab forward.
        /// </summary>
        private void OnMeetingStarted(Meeting meeting)
        {
            _legacyZoomLegacyWindowHandler?.VideoMeetingStarted();

            // When a meeting starts, check if the meeting is cloud recording enabled for the hosting account. If it is cloud
            // recording enabled, enable the recording button in the video meeting to indicate that a recording is in progress.
            if (_zoomVideoService.IsCloudRecordingEnabledForCurrentMeeting())
            {
                // Also stores Cloud as the meeting's recording type, so tiles added later by
                // RenderCurrentPage or AdmitLocal get the badge too.
                ShowRecordingIndicator(VideoRecordingType.Cloud);
            }

            _mainWindow?.SelectTab(TabPages.VideoCall, SelectTabReason.VideoMeetingStarted);
        }

        private void OnMeetingEnded(Meeting meeting)
        {
            _legacyZoomLegacyWindowHandler?.VideoMeetingStopped();
        }

        /// <summary>
        /// The three incoming-call events differ only in the alert type they pass on; only the join
        /// variant carries notification text.
        /// </summary>
        private void VideoContainerServiceOnIncomingZoomCall(int fromDeviceId, bool isAudioOnly)
        {
            ShowIncomingCallWindow(fromDeviceId, isAudioOnly, IncomingCallAlertType.Incoming);
        }

        private void VideoContainerServiceOnIncomingZoomCallWhileInCall(int fromDeviceId, bool isAudioOnly)
        {
            ShowIncomingCallWindow(fromDeviceId, isAudioOnly, IncomingCallAlertType.Conference);
        }

        private void VideoContainerServiceOnIncomingJoinVideoCall(int fromDeviceId, bool isAudioOnly, string notificationText)
        {
            ShowIncomingCallWindow(fromDeviceId, isAudioOnly, IncomingCallAlertType.Join, notificationText);
        }

        /// <summary>
        /// An unknown device id drops the call silently. Otherwise a contact is built from the
        /// device's name and alias, OnIncomingCall is raised on the dispatcher thread, and the
        /// public overload shows the window.
        /// </summary>
        private void ShowIncomingCallWindow(int fromDeviceId, bool isAudioOnly, IncomingCallAlertType type, String message = "")
        {
            var device = _deviceService.GetDeviceById(fromDeviceId);
            if (device == null) return;

            var contact = new Contact
            {
                Name = device.Name,
                DisplayName = device.Alias,
                SipAddress = " ",
                DeviceId = device.Id
            };

            if (Dispatcher == null) return;
            if (Dispatcher.CheckAccess())
            {
                OnIncomingCall?.Invoke(contact);
            }
            else
            {
                if (OnIncomingCall != null) Dispatcher.Invoke(() => OnIncomingCall(contact));
            }

            // The public overload does its own dispatcher marshalling, so it can be called from
            // the service's thread.
            ShowIncomingCallWindow(contact, isAudioOnly, type, message);
        }

        private void VideoContainerServiceOnAnsweredCall()
        {
            OnAnsweredCall?.Invoke();
        }

        private void VideoContainerServiceOnHangupCall()
        {
            BlinkHangUpButton(false);
        }

        private void VideoContainerServiceOnReleasedDevices()
        {
            OnReleasedDevices?.Invoke();
        }

        #region Events
        /// <summary>
        /// Setup behind _isLoaded runs once. The legacy handler notification and the pending
        /// contacts menu run on every Loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isLoaded)
            {
                _isLoaded = true;

                // Sets the headset or speakers image from the saved default audio mode.
                UpdateAudioMode(Globals.Settings.Audio.DefaultAudioMode);

                // Created here, not in the constructor, so BlinkHangUpButton and the click handler
                // use ?. or run only after the first load.
                _pressTwiceToHangUpTimer = new DispatcherTimer();
                _pressTwiceToHangUpTimer.Interval = TimeSpan.FromSeconds(5);
                _pressTwiceToHangUpTimer.Tick += _pressTwiceToHangUpTimer_Tick;

                _initialLayoutDelayTimer.Interval = TimeSpan.FromSeconds(0.1);
                _initialLayoutDelayTimer.Tick += _initialLayoutDelayTimer_Tick;
                _initialLayoutDelayTimer.Start();

                if (!_useCustomizedZoom)
                {
                    // ToggleButtons mapped to Zoom controls should be hidden initially and only become visible once the meeting starts
                    this._hangUpButton.Visibility = Visibility.Collapsed;
                    this._volumeButton.Visibility = Visibility.Collapsed;
                    this._micButton.Visibility = Visibility.Collapsed;
                    this._headsetAudioButton.Visibility = Visibility.Collapsed;

                    // The legacy handler is repositioned when the main window moves or the pointer
                    // enters the grid. A transparent background makes the grid hit-testable, so
                    // MouseEnter fires over empty areas.
                    if (Globals.MainWindow != null)
                        Globals.MainWindow.LocationChanged += MainWindow_LocationChanged;
                    this._videoGridContainer.MouseEnter += this._videoGridContainer_MouseEnter;
                    this._videoGridContainer.Background = Brushes.Transparent;
                }
            }

            if (!_useCustomizedZoom)
            {
                UIElement ctlPanel = this._mainGrid;
                _legacyZoomLegacyWindowHandler.HostingControlPanelLoaded(this._videoGridContainer, ctlPanel);
            }

            // Opens a menu that OpenVideoContactsMenu requested before this load. The mode is
            // cleared so the menu opens only once.
            if (initialContactsMenuShow != null)
            {
                ShowContactsMenu((Contacts.ContactMenuMode)initialContactsMenuShow);
                initialContactsMenuShow = null;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _legacyZoomLegacyWindowHandler?.HostingControlPanelUnloaded();
        }

        /// <summary>
        /// Deferred to ContextIdle so the legacy handler measures the container after layout has
        /// settled. It is skipped until the container is loaded.
        /// </summary>
        private void _videoGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_videoGridContainer.IsLoaded)
                this.Dispatcher.BeginInvoke((Action)UpdateZoomWindowHandlerSizeChange, DispatcherPriority.ContextIdle, null);
        }

        private void _volumeButton_Click(object sender, RoutedEventArgs e)
        {
            ShowVolumeWindow();
        }

        private void _micButton_Click(object sender, RoutedEventArgs e)
        {
            ShowMicWindow();
        }

        /// <summary>
        /// The login check comes first; if a login window was shown, nothing else happens. The
        /// service receives the current blink state, which BlinkHangUpButton sets and the timer
        /// clears five seconds later.
        /// </summary>
        private void _hangUpButton_Click(object sender, RoutedEventArgs e)
        {
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn()) return;

            var blinking = Telranor.Wpf.Button.GetIsBlinking(_hangUpButton);
            _videoService.HangUp(blinking);
        }

        private void _videoCallButton_Click(object sender, RoutedEventArgs e)
        {
            ShowContactsMenu(ContactMenuMode.SingleVideoCall);
        }

        private void _audioCallButton_Click(object sender, RoutedEventArgs e)
        {
            ShowContactsMenu(ContactMenuMode.SingleAudioCall);
        }

        private void _conferenceButton_Click(object sender, RoutedEventArgs e)
        {
            ShowContactsMenu(ContactMenuMode.ConferenceCall);
        }

        /// <summary>
        /// Selects the video tab and stores a pending menu mode. The menu itself opens in
        /// UserControl_Loaded, on the next Loaded event.
        /// </summary>
        private void OpenVideoContactsMenu()
        {
            _mainWindow?.SelectTab(TabPages.VideoCall, SelectTabReason.VideoMeetingStarted);
            initialContactsMenuShow = ContactMenuMode.SingleVideoCall;
        }

        /// <summary>
        /// Maps the mode to a login callback, so that if a login is required, Execute reopens the
        /// same menu afterwards. Unknown modes map to the video-call callback.
        /// </summary>
        private void ShowContactsMenu(ContactMenuMode mode)
        {
            LoginCallbackType loginCallbackType;
            switch (mode)
            {
                case ContactMenuMode.SingleVideoCall:
                    loginCallbackType = LoginCallbackType.ShowVideoCallContactMenu;
                    break;
                case ContactMenuMode.SingleAudioCall:
                    loginCallbackType = LoginCallbackType.ShowAudioCallContactMenu;
                    break;
                case ContactMenuMode.ConferenceCall:
                    loginCallbackType = LoginCallbackType.ShowConferenceCallContactMenu;
                    break;
                default:
                    loginCallbackType = LoginCallbackType.ShowVideoCallContactMenu;
                    break;
            }

            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(new LoginCallback(this, loginCallbackType))) return;

            // All three modes anchor the menu under the bottom-left corner of the video-call
            // button, converted to screen coordinates and passed through Scale.
            var showAnchorOffset = _videoCallButton.PointToScreen(new System.Windows.Point(0, _videoCallButton.ActualHeight)).Scale();

            _videoService.ShowContactsMenu(Window.GetWindow(this), showAnchorOffset, mode);
        }

        private void _audioButton_Click(object sender, RoutedEventArgs e)
        {
            ShowAudioWindow();
        }

        /// <summary>
        /// Ends the blink window started by BlinkHangUpButton(true).
        /// </summary>
        private void _pressTwiceToHangUpTimer_Tick(object sender, EventArgs e)
        {
            Telranor.Wpf.Button.SetIsBlinking(_hangUpButton, false);
            _pressTwiceToHangUpTimer.Stop();
        }

        private void _initialLayoutDelayTimer_Tick(object sender, EventArgs e)
        {
            _initialLayoutDelayTimer.Stop();
        }
        #endregion

        /// <summary>
        /// Called by the owner when closing; it uninitializes the video service.
        /// </summary>
        public void OnClosing()
        {
            _videoService?.Uninitialize(true);
        }

        #region Events
        public void _videoGridContainer_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Dispatcher == null) return;

            // Due to the fact that the embedded Pack controls have a border + window inside of that, I need to account for that when setting
            // and positioning the embedded controls panel as preferred
            if (!DesignerProperties.GetIsInDesignMode(this) && !_useCustomizedZoom)
            {
                if (_videoGridContainer.IsLoaded)
                    this.Dispatcher.BeginInvoke((Action)UpdateZoomWindowHandlerSizeChange, DispatcherPriority.ContextIdle, null);
            }
        }
        #endregion

        #region Do Not Remove
        /// <summary>
        /// Only one incoming call window exists at a time. While a window titled IncomingCall
        /// exists, it is only brought forward, and the new contact, type and text are ignored.
        /// Calls from other threads are marshalled synchronously.
        /// </summary>
        public void ShowIncomingCallWindow(Contact contact, bool isAudioOnly = false, IncomingCallAlertType type = IncomingCallAlertType.Incoming, String message = "")
        {
            if (Dispatcher == null) return;

            if (Dispatcher.CheckAccess())
            {
                if (Misc.WindowExists("IncomingCall"))
                {
                    _incomingCallWindow.Activate();
                    return;
                }

                _incomingCallWindow = new IncomingCallWindow(_authService, _videoService)
                {
                    Topmost = true,
                    Owner = Window.GetWindow(this),
                    Contact = contact,
                    Type = type,
                    Text = message,
                    IsAudioOnly = isAudioOnly
                };
                _incomingCallWindow.Show();
                _incomingCallWindow.Activate();
            }
            else
            {
                Dispatcher.Invoke(() => ShowIncomingCallWindow(contact, isAudioOnly, type, message));
            }
        }

        /// <summary>
        /// A click while the window is open closes it. Otherwise a new window opens under the
        /// button's bottom-left corner in scaled screen coordinates. ShowMicWindow and
        /// ShowAudioWindow follow the same pattern.
        /// </summary>
        private void ShowVolumeWindow()
        {
            if (_volumeWindow == null || _volumeWindow.IsClosed)
            {
                _volumeWindow = new VolumeWindow(_videoService)
                {
                    Owner = Window.GetWindow(this),
                    Position = _volumeButton.PointToScreen(new System.Windows.Point(0, _volumeButton.ActualHeight)).Scale()
                };
                _volumeWindow.Show();
            }
            else
            {
                _volumeWindow.Close();
            }
        }

        private void ShowMicWindow()
        {
            if (_micWindow == null || _micWindow.IsClosed)
            {
                _micWindow = new MicWindow(_videoService)
                {
                    Owner = Window.GetWindow(this),
                    Position = _micButton.PointToScreen(new System.Windows.Point(0, _micButton.ActualHeight)).Scale()
                };
                _micWindow.Show();
            }
            else
            {
                _micWindow.Close();
            }
        }

        private void ShowAudioWindow()
        {
            if (_audioWindow == null || _audioWindow.IsClosed)
            {
                _audioWindow = new Video.Windows.AudioWindow(_videoService)
                {
                    Owner = Window.GetWindow(this),
                    Position = _headsetAudioButton.PointToScreen(new System.Windows.Point(0, _headsetAudioButton.ActualHeight)).Scale()
                };
                _audioWindow.Show();
            }
            else
            {
                _audioWindow.Close();
            }
        }

        /// <summary>
        /// Not marshalled, so it must be called on the UI thread. If a window titled OutgoingCall
        /// exists, it is activated and the new contact list is ignored.
        /// </summary>
        public void ShowOutgoingCallWindow(List<Contact> contacts)
        {
            if (Misc.WindowExists("OutgoingCall"))
            {
                _outgoingCallWindow.Activate();
                return;
            }

            _outgoingCallWindow = new OutgoingCallWindow(_videoService)
            {
                Topmost = true,
                Owner = Window.GetWindow(this),
                Contacts = contacts
            };
            _outgoingCallWindow.Show();
        }

        /// <summary>
        /// Acts only while a window titled OutgoingCall exists.
        /// </summary>
        public void ShowOutgoingCallWindowDismissButton()
        {
            if (Misc.WindowExists("OutgoingCall"))
                _outgoingCallWindow.ShowDismissButton(true);
        }

        /// <summary>
        /// Headset mode shows the headset image; every other mode shows the speakers image.
        /// </summary>
        public void UpdateAudioMode(AudioSettings.Mode mode)
        {
            if (Dispatcher == null) return;

            if (Dispatcher.CheckAccess())
            {
                if (mode == AudioSettings.Mode.Headset)
                {
                    _headsetAudioButton.SetValue(Telranor.Wpf.Button.ImageProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/headset_gray_64x64.png", UriKind.Relative)));
                }
                else
                {
                    _headsetAudioButton.SetValue(Telranor.Wpf.Button.ImageProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/speakers_gray_64x64.png", UriKind.Relative)));
                }
            }
            else
            {
                Dispatcher.Invoke(() => UpdateAudioMode(mode));
            }
        }

        /// <summary>
        /// While the mic is muted the level is ignored, so the muted image set by UpdateMicMuted
        /// stays. Otherwise the normal mic image is restored and the level is passed to the mic
        /// window if it exists.
        /// </summary>
        public void UpdateMicLevel(int level)
        {
            if (Dispatcher == null) return;

            if (Dispatcher.CheckAccess())
            {
                if (_videoService.IsMicMuted()) return;

                _micButton.SetValue(Telranor.Wpf.Button.ImageProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/mic_gray_64x64.png", UriKind.Relative)));
                _micWindow?.SetLevel(level);

            }
            else
            {
                Dispatcher.Invoke(() => UpdateMicLevel(level));
            }
        }

        /// <summary>
        /// The volume maps to four icon pairs: 0, up to 33, up to 66, and above 66. Example: 50
        /// selects the level 2 images. A negative value falls into the up-to-33 branch. While the
        /// speaker is muted the call is ignored.
        /// </summary>
        public void UpdateSpeakerVolume(int volume)
        {
            if (Dispatcher == null) return;

            if (Dispatcher.CheckAccess())
            {
                if (_videoService.IsSpeakerMuted()) return;

                var imageFileName = "";
                var imageOverFileName = "";
                if (volume == 0)
                {
                    imageFileName = "volume_0_gray_64x64.png";
                    imageOverFileName = "volume_0_gray_64x64.png";
                }
                else if (volume <= 33)
                {
                    imageFileName = "volume_1_gray_64x64.png";
                    imageOverFileName = "volume_1_blue_64x64.png";
                }
                else if (volume <= 66)
                {
                    imageFileName = "volume_2_gray_64x64.png";
                    imageOverFileName = "volume_2_blue_64x64.png";
                }
                else
                {
                    imageFileName = "volume_3_gray_64x64.png";
                    imageOverFileName = "volume_3_blue_64x64.png";
                }

                _volumeButton.SetValue(Telranor.Wpf.Button.ImageProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/" + imageFileName, UriKind.Relative)));
                _volumeButton.SetValue(Telranor.Wpf.Button.ImageOverProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/" + imageOverFileName, UriKind.Relative)));
                _volumeWindow?.SetVolume(volume);
            }
            else
            {
                Dispatcher.Invoke(() => UpdateSpeakerVolume(volume));
            }
        }

        /// <summary>
        /// Unmuting always shows the full-volume icons until the next UpdateSpeakerVolume, whatever
        /// the current volume is.
        /// </summary>
        public void UpdateSpeakerMuted(bool muted)
        {
            if (Dispatcher == null) return;

            if (Dispatcher.CheckAccess())
            {
                if (muted)
                {
                    _volumeButton.SetValue(Telranor.Wpf.Button.ImageProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/mute_volume_red_64x64.png", UriKind.Relative)));
                    _volumeButton.SetValue(Telranor.Wpf.Button.ImageOverProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/mute_volume_blue_64x64.png", UriKind.Relative)));
                }
                else
                {
                    _volumeButton.SetValue(Telranor.Wpf.Button.ImageProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/volume_3_gray_64x64.png", UriKind.Relative)));
                    _volumeButton.SetValue(Telranor.Wpf.Button.ImageOverProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/volume_3_blue_64x64.png", UriKind.Relative)));
                }
                _volumeWindow?.UpdateSpeakerMuted(muted);
            }
            else
            {
                Dispatcher.Invoke(() => UpdateSpeakerMuted(muted));
            }
        }

        /// <summary>
        /// Unlike the other updaters, this one does not check the dispatcher, so callers must
        /// already be on the UI thread.
        /// </summary>
        public void UpdateMicMuted(bool muted)
        {
            if (muted)
            {
                _micButton.SetValue(Telranor.Wpf.Button.ImageProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/mute_mic_red_64x64.png", UriKind.Relative)));
            }
            else
            {
                _micButton.SetValue(Telranor.Wpf.Button.ImageProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri("/eNet;component/Resources/Buttons/HighResImages/mic_gray_64x64.png", UriKind.Relative)));
            }
            _micWindow?.UpdateMicMuted(muted);
        }

        /// <summary>
        /// Closes the window and sets the field to null; does nothing when no window is stored.
        /// </summary>
        public void CloseOutgoingCallWindow()
        {
            if (Dispatcher == null) return;

            if (Dispatcher.CheckAccess())
            {
                if (_outgoingCallWindow != null)
                {
                    _outgoingCallWindow.Close();
                    _outgoingCallWindow = null;
                }
            }
            else
            {
                Dispatcher.Invoke(() => CloseOutgoingCallWindow());
            }
        }

        public void CloseIncomingCallWindow()
        {
            if (Dispatcher == null) return;

            if (Dispatcher.CheckAccess())
            {
                if (_incomingCallWindow != null)
                {
                    _incomingCallWindow.Close();
                    _incomingCallWindow = null;
                }
            }
            else
            {
                Dispatcher.Invoke(() => CloseIncomingCallWindow());
            }
        }

        /// <summary>
        /// Blinking starts the five-second timer whose tick ends the blinking; false stops both at
        /// once. The timer exists only after the first load, hence the ?. calls.
        /// </summary>
        public void BlinkHangUpButton(bool blink)
        {
            if (Dispatcher == null) return;

            if (Dispatcher.CheckAccess())
            {
                Telranor.Wpf.Button.SetIsBlinking(_hangUpButton, blink);

                if (blink)
                    _pressTwiceToHangUpTimer?.Start();
                else
                    _pressTwiceToHangUpTimer?.Stop();
            }
            else
            {
                Dispatcher.Invoke(() => BlinkHangUpButton(blink));
            }
        }

        /// <summary>
        /// Gets the devices back through the service, then turns the local tile's video display on
        /// again. ReleaseDevices does the same two steps in the opposite order.
        /// </summary>
        public void AcquireDevices()
        {
            _videoService?.AcquireDevices();

            var localVideoControl = _videoGridService.Controls?.FirstOrDefault(v => v.IsLocal);
            (localVideoControl as VideoControl)?.ShowMeetingVideo(true);
        }

        public void ApplySettingsWithoutRestart(Settings.ChangedSettings changedSettings)
        {
            _videoService?.ApplySettingsWithoutRestart(changedSettings);
        }

        public void ReleaseDevices()
        {
            var localVideoControl = _videoGridService.Controls?.FirstOrDefault(v => v.IsLocal);
            (localVideoControl as VideoControl)?.ShowMeetingVideo(false);

            _videoService?.ReleaseDevices();
        }

        /// <summary>
        /// The type is stored before the thread check, so later renders reuse it even if no
        /// dispatcher is available. Every VideoControl in the grid service then gets the badge
        /// shown for Cloud or hidden for None; any other type leaves the badges unchanged.
        /// </summary>
        public void ShowRecordingIndicator(VideoRecordingType recordingType)
        {
            _meetingRecordingType = recordingType;

            if (Dispatcher == null) return;

            if (Dispatcher.CheckAccess())
            {
                var videoControls = _videoGridService.Controls;
                if (videoControls == null) return;

                foreach (IVideoControl videoControl in videoControls)
                {
                    // Ideally this logic should be in the VideoControl class, but VideoControl treats badges in general, not just the recording badge
                    // So ideally there needs to be other changes to properly separate the badges from each other logically before this can be moved.
                    if (videoControl is VideoControl vc)
                    {
                        if (recordingType == VideoRecordingType.Cloud)
                        {
                            vc?.ShowRecordingIndicator(true);
                        }
                        else if (recordingType == VideoRecordingType.None)
                        {
                            vc?.ShowRecordingIndicator(false);
                        }
                    }
                }
            }
            else
            {
                Dispatcher.Invoke(() => ShowRecordingIndicator(recordingType));
            }
        }

        public void OnUsbDevicesChanged()
        {
        }
        #endregion

        #region Do Not Remove
        /// <summary>
        /// The async call is started and not awaited, so the key handlers return at once.
        /// </summary>
        public void UpdateSpaceKeyStatus(bool down)
        {
            _zoomVideoService?.UpdateSpaceKeyStatusAsync(down);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Repositions the legacy handler against the grid container and the main grid. Does
        /// nothing on the customized path, where no handler exists.
        /// </summary>
        private void UpdateZoomWindowHandlerSizeChange()
        {
            UIElement ctlPanel = this._mainGrid;
            _legacyZoomLegacyWindowHandler?.HostWindowSizeChanged(this._videoGridContainer, ctlPanel);
        }
        #endregion

        #region Do Not Remove
        public void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            // Due to the fact that the embedded Pack controls have a border + window inside of that, I need to account for that when setting
            // and positioning the embedded controls panel as preferred
            if (!DesignerProperties.GetIsInDesignMode(this) && this._videoGridContainer.IsLoaded)
                this.Dispatcher?.BeginInvoke((Action)UpdateZoomWindowHandlerSizeChange, DispatcherPriority.ContextIdle, null);
        }

        #region IVideoGridControl interface methods
        /// <summary>
        /// Rebuilds the rows and columns with equal star sizes, but only when a count changes, so
        /// repeated calls with the same size do no work.
        /// </summary>
        public void SetGridSize(int rowCount, int columnCount)
        {
            if (_videoGrid.RowDefinitions.Count == rowCount && _videoGrid.ColumnDefinitions.Count == columnCount) return;

            _videoGrid.RowDefinitions.Clear();
            for (int i = 0; i < rowCount; i++)
            {
                _videoGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            }

            _videoGrid.ColumnDefinitions.Clear();
            for (int i = 0; i < columnCount; i++)
            {
                _videoGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            }
        }

        private void ShowVideoSideBar(bool show)
        {
            _verticalGridSplitter.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            _videoSidebarScrollViewer.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public void AddGridVideo(IVideoControl videoControl) => _videoGrid.Children.Add(videoControl.Control);
        public void RemoveGridVideo(IVideoControl videoControl) => _videoGrid.Children.Remove(videoControl.Control);

        /// <summary>
        /// Opens the sidebar on every add. Only the scaled 200-pixel height is applied, and only to
        /// tiles that are not placeholders.
        /// </summary>
        public void AddSidebarVideo(IVideoControl videoControl)
        {
            ShowVideoSideBar(true);

            var size = new System.Drawing.Size((int)videoControl.VideoHost.ActualWidth, DEFAULT_SCROLL_BAR_VIDEO_HEIGHT).Scale();
            if (!(videoControl is VideoPlaceholderControl))
                videoControl.VideoHost.Height = size.Height;

            _videoSidebar.Children.Add(videoControl.Control);
        }

        /// <summary>
        /// Hides the sidebar again once its last child has been removed.
        /// </summary>
        public void RemoveSidebarVideo(IVideoControl videoControl)
        {
            _videoSidebar.Children.Remove(videoControl.Control);

            if (_videoSidebar.Children.Count == 0)
                ShowVideoSideBar(false);
        }
        #endregion
        #endregion

        /// <summary>
        /// One queued event per user id. IsAudioOnly is set only for joins.
        /// </summary>
        private struct PendingTile
        {
            public PendingTileKind Kind;
            public ZoomUser User;
            public bool IsAudioOnly;
        }

        private enum PendingTileKind
        {
            Join,
            Leave
        }

        /// <summary>
        /// Roster entry kept for as long as the participant is in the meeting, so a placeholder or
        /// a new live tile can be built from it after paging.
        /// </summary>
        private struct RemoteParticipant
        {
            public ZoomUser User;
            public bool IsAudioOnly;
        }
    }
}
