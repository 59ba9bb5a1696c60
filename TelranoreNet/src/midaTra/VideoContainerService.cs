/*
 * Connects a video-calling service to the video container control. The constructor subscribes to
 * the service's call-status, connection, device and audio events. Each call-status change then
 * runs, in a fixed sequence, through status messages, sounds, a single call notification timer, UI
 * callbacks, call history and closing of popup windows. Public methods turn user actions such as
 * dial, answer, reject, hang up, full screen and audio controls into service requests, and the
 * service's completion events push results back into the control. Shared state covers the timer,
 * which ends calls left unanswered, the current call history record, the full-screen window and a
 * flag saying whether the last dial reached phone or email destinations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using Telranor.eNet.Authorization;
using Telranor.eNet.Base.Controls;
using Telranor.eNet.Common;
using Telranor.eNet.midaTra.History;
using Telranor.eNet.midaTra.Zoom;
using PubNubSdk;

namespace Telranor.eNet.midaTra
{
    /// <summary>
    /// Most handlers call VideoContainerControl without a null check, so the control given to the
    /// constructor has to be non-null.
    /// </summary>
    public class VideoContainerService : IVideoContainerService
    {
        /// <summary>
        /// Receives the caller's device id. It is invoked directly by the call-status handler, not
        /// through the UI dispatcher, and only when that id is present.
        /// </summary>
        public Action<int> OnIncomingZoomCall { get; set; }
        public Action<int> OnIncomingZoomCallWhileInCall { get; set; }
        /// <summary>
        /// Receives the caller's device id and the request's notification text when someone asks to
        /// join.
        /// </summary>
        public Action<int, string> OnIncomingJoinVideoCall { get; set; }
        /// <summary>
        /// Answer invokes this before it sends the join request, so it runs even if the join later
        /// fails.
        /// </summary>
        public Action OnAnsweredCall { get; set; }
        public Action OnHangupCall { get; set; }
        /// <summary>
        /// Fires right after ReleaseDevices sends its request, and again whenever the service
        /// raises its ReleasedDevices event.
        /// </summary>
        public Action OnReleasedDevices { get; set; }

        /// <summary>
        /// The status handler posts these three connection callbacks to the UI dispatcher with
        /// BeginInvoke, so they run later on the UI thread.
        /// </summary>
        public Action OnInitializingZoomServerConnection { get; set; }
        public Action OnConnectedToZoomServer { get; set; }
        public Action OnErrorConnectingToZoomServer { get; set; }

        /// <summary>
        /// Invoked directly when the service reports that a call started or ended.
        /// </summary>
        public Action OnZoomVideoMeetingStarted { get; set; }
        public Action OnZoomVideoMeetingEnded { get; set; }


        /// <summary>
        /// Chooses which configured wav path PlaySound uses and whether the sound loops.
        /// </summary>
        private enum SoundType
        {
            RingOut,
            RingIn,
            Disconnected,
            Connected
        }
  
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly Settings _settings;
        private readonly System.Windows.Threading.Dispatcher _uiDispatcher;
        private readonly IZoomVideoService _zoomVideoService;
        /// <summary>
        /// FullScreenVideo creates a new window each time. ExitFullScreenVideo only hides it, and
        /// the next FullScreenVideo closes it.
        /// </summary>
        private FullScreenVideoWindow _fullScreenVideoWindow;
        /// <summary>
        /// Record for the call in progress. It is created on VideoCallStarted, and on
        /// VideoCallEnded it gets an end time and is published.
        /// </summary>
        private CallHistoryItem _callHistoryItem;
        /// <summary>
        /// One timer serves incoming and outgoing calls alike. When it ticks, the ringing call is
        /// treated as unanswered.
        /// </summary>
        private readonly ITimer _zoomCallNotificationTimer = new Timer();
        /// <summary>
        /// Timeout for ringing calls. Dials to phone or email destinations use the settings value
        /// instead.
        /// </summary>
        private const int CALL_NOTIFICATION_INTERVAL_IN_SECONDS = 60;
        /// <summary>
        /// Written only by Dial and read when the meeting-started status arrives, so the timer
        /// length follows the destinations of the most recent dial.
        /// </summary>
        private bool _isSmsOrEmailCall;
        /// <summary>
        /// One player is reused for every sound, and SoundLocation is reset before each play.
        /// </summary>
        private readonly SoundPlayer _soundPlayer = new SoundPlayer();
        public VideoContainerControl VideoContainerControl { get; set; }

        /// <summary>
        /// Reads the global settings once, wires every handled service event and captures
        /// Application.Current.Dispatcher, so the WPF Application must already exist when this
        /// runs.
        /// </summary>
        public VideoContainerService(VideoContainerControl videoContainerControl, AuthService authService, IPubNubService pubNubService, IZoomVideoService zoomVideoService)
        {
            _settings = Globals.Settings;

            VideoContainerControl = videoContainerControl;
            _zoomVideoService = zoomVideoService;
            _zoomVideoService.CallStatusChanged += _zoomVideoService_CallStatusChanged;
            _zoomVideoService.StatusChanged += _zoomVideoService_StatusChanged;
            _zoomVideoService.LoadDevicesCompleted += _zoomVideoService_LoadDevicesCompleted;
            _zoomVideoService.SetAudioModeCompleted += _zoomVideoService_SetAudioModeCompleted;
            _zoomVideoService.GetSpeakerVolumeCompleted += _zoomVideoService_GetSpeakerVolumeCompleted;
            _zoomVideoService.GetMicLevelCompleted += _zoomVideoService_GetMicLevelCompleted;
            _zoomVideoService.SetSpeakerVolumeCompleted += _zoomVideoService_SetSpeakerVolumeCompleted;
            _zoomVideoService.SetMicLevelCompleted += _zoomVideoService_SetMicLevelCompleted;
            _zoomVideoService.MuteSpeakerCompleted += _zoomVideoService_MuteSpeakerCompleted;
            _zoomVideoService.MuteMicCompleted += _zoomVideoService_MuteMicCompleted;
            _zoomVideoService.ReleasedDevices += _zoomVideoService_ReleasedDevices;
            _zoomVideoService.RecordingVideo += _zoomVideoService_RecordingVideo;

            _uiDispatcher = System.Windows.Application.Current.Dispatcher;

            // The tick handler ends a call that has rung for the whole interval.
            _zoomCallNotificationTimer.Tick += _zoomCallNotificationTimer_Tick;
 
        }

        /// <summary>
        /// Runs six updates in a fixed sequence, and each one switches on the same status on its
        /// own, so one status can change several things. For example, IncomingVideoCallRequest adds
        /// the IncomingCall status, starts the looping ring tone, starts the 60-second timer and
        /// raises OnIncomingZoomCall.
        /// </summary>
        private void _zoomVideoService_CallStatusChanged(ZoomVideoCallStatus status, ZoomMeetingInfo info)
        {
            _logger.Info($"On call status changed: {status} [Called]");

            UpdateStatus(status);
            UpdateSound(status);
            UpdateNotificationTimer(status);
            UpdateUI(status, info);
            UpdateCallHistory(status, info);
            UpdatePopupWindows(status);

            _logger.Info($"On call status changed: {status} [Ended]");
        }

        /// <summary>
        /// Starting or ending a call in any way closes both call windows. A join request closes
        /// only the outgoing window, and any other status closes neither.
        /// </summary>
        private void UpdatePopupWindows(ZoomVideoCallStatus status)
        {
            _logger.Info($"Update popup windows current call status {status}");

            switch (status)
            {
                case ZoomVideoCallStatus.VideoCallStarted:
                case ZoomVideoCallStatus.VideoCallEnded:
                case ZoomVideoCallStatus.VideoCallEndedRemotely:
                case ZoomVideoCallStatus.VideoCallEndedLocally:
                    VideoContainerControl.CloseIncomingCallWindow();
                    VideoContainerControl.CloseOutgoingCallWindow();
                    break;
                case ZoomVideoCallStatus.JoinVideoCallRequest:
                    VideoContainerControl.CloseOutgoingCallWindow();
                    break;
            }
        }

        /// <summary>
        /// Only VideoCallStarted and VideoCallEnded touch history. The remote and local end
        /// statuses don't finish the record by themselves.
        /// </summary>
        private void UpdateCallHistory(ZoomVideoCallStatus status, ZoomMeetingInfo info)
        {
            _logger.Info($"Update call history current call status {status}");

            switch (status)
            {
                case ZoomVideoCallStatus.VideoCallStarted:
                    StartCallHistoryItem(info);
                    break;
                case ZoomVideoCallStatus.VideoCallEnded:
                    EndCallHistoryItem();
                    break;
            }
        }

        /// <summary>
        /// The three request cases match only when the caller's device id is non-null. Without an
        /// id no case matches and no callback fires, and the guard also makes sure the nullable id
        /// has a value before the cast to int.
        /// </summary>
        private void UpdateUI(ZoomVideoCallStatus status, ZoomMeetingInfo info)
        {
            _logger.Info($"Update UI current call status {status}");

            switch (status)
            {
                case ZoomVideoCallStatus.VideoCallStarted :
                    OnZoomVideoMeetingStarted?.Invoke();
                    break;
                case ZoomVideoCallStatus.VideoCallEnded:
                    OnZoomVideoMeetingEnded?.Invoke();
                    break;
                case ZoomVideoCallStatus.IncomingVideoCallRequest when info?.Incoming?.Caller?.DeviceId != null: 
                    OnIncomingZoomCall?.Invoke((int)info?.Incoming?.Caller?.DeviceId);
                    break;
                case ZoomVideoCallStatus.IncomingVideoCallRequestWhileInCall when info?.Incoming?.Caller?.DeviceId != null:
                    OnIncomingZoomCallWhileInCall?.Invoke((int)info?.Incoming?.Caller?.DeviceId);
                    break;
                case ZoomVideoCallStatus.JoinVideoCallRequest when info?.Incoming?.Caller?.DeviceId != null: 
                    OnIncomingJoinVideoCall?.Invoke((int)info?.Incoming?.Caller?.DeviceId, info?.Incoming?.NotificationText);
                    break;
                // Every answer, failure, rejection, busy or end status closes the outgoing call
                // window.
                case ZoomVideoCallStatus.OutgoingVideoCallAnswered:
                case ZoomVideoCallStatus.CannotCreateZoomMeeting: 
                case ZoomVideoCallStatus.CannotStartZoomMeeting:
                case ZoomVideoCallStatus.VideoCallRejectRequest:
                case ZoomVideoCallStatus.VideoCallBusyRequest:
                case ZoomVideoCallStatus.VideoCallEndedRemotely:
                case ZoomVideoCallStatus.VideoCallEndedLocally:
                case ZoomVideoCallStatus.IncomingVideoCallAnswered:
                case ZoomVideoCallStatus.ZoomMeetingStarted:
                    VideoContainerControl.CloseOutgoingCallWindow();
                    break;
            }
        }

        /// <summary>
        /// Any answer, end, rejection or busy status stops the timer. Incoming requests start it
        /// with the 60-second interval. The two failure statuses and any status not named leave the
        /// timer as it is.
        /// </summary>
        private void UpdateNotificationTimer(ZoomVideoCallStatus status)
        {
            _logger.Info($"Update notification timer current call status {status}");

            switch (status)
            {
                case ZoomVideoCallStatus.VideoCallEndedRemotely:
                case ZoomVideoCallStatus.VideoCallEndedLocally:
                case ZoomVideoCallStatus.OutgoingVideoCallAnswered:
                case ZoomVideoCallStatus.IncomingVideoCallAnswered:
                case ZoomVideoCallStatus.VideoCallRejectRequest:
                case ZoomVideoCallStatus.VideoCallBusyRequest:
                    StartZoomCallNotificationTimer(false);
                    break;
                case ZoomVideoCallStatus.ZoomMeetingStarted:
                    // A start is skipped while the timer is already running, so after Dial has
                    // started it this does nothing unless the timer was stopped in the meantime.
                    StartZoomCallNotificationTimer(true, _isSmsOrEmailCall);
                    break;
                case ZoomVideoCallStatus.IncomingVideoCallRequest:
                case ZoomVideoCallStatus.IncomingVideoCallRequestWhileInCall:
                    StartZoomCallNotificationTimer(true);
                    break;
                case ZoomVideoCallStatus.CannotCreateZoomMeeting: 
                case ZoomVideoCallStatus.CannotStartZoomMeeting:
                    break;

            }
        }

        /// <summary>
        /// Every kind of end, rejection or busy plays the disconnected sound. Answers play the
        /// connected sound, incoming requests start the looping ring tone, and other statuses leave
        /// the player alone.
        /// </summary>
        private void UpdateSound(ZoomVideoCallStatus status)
        {
            _logger.Info($"Update sound current call status {status}");

            switch (status)
            {
                case ZoomVideoCallStatus.VideoCallEndedRemotely:
                case ZoomVideoCallStatus.VideoCallEndedLocally:
                case ZoomVideoCallStatus.VideoCallRejectRequest:
                case ZoomVideoCallStatus.VideoCallBusyRequest:
                    PlaySound(SoundType.Disconnected);
                    break;
                case ZoomVideoCallStatus.OutgoingVideoCallAnswered:
                case ZoomVideoCallStatus.IncomingVideoCallAnswered:
                    PlaySound(SoundType.Connected);
                    break;
                case ZoomVideoCallStatus.IncomingVideoCallRequest:
                case ZoomVideoCallStatus.IncomingVideoCallRequestWhileInCall:
                    PlaySound(SoundType.RingIn);
                    break;
                case ZoomVideoCallStatus.CannotCreateZoomMeeting:
                case ZoomVideoCallStatus.CannotStartZoomMeeting:
                case ZoomVideoCallStatus.ZoomMeetingStarted:
                    break;
            }
        }

        /// <summary>
        /// Maps each status to one status message id. The listed no-op statuses, and any status not
        /// named, add nothing.
        /// </summary>
        private void UpdateStatus(ZoomVideoCallStatus status)
        {
            _logger.Info($"Update status current call status {status}");

            switch (status)
            {
                case ZoomVideoCallStatus.VideoCallEnded:
                    AddStatus(Status.Ids.ZoomCallEnded);
                    break;
                case ZoomVideoCallStatus.VideoCallEndedRemotely:
                    // A remote end that happens while the service is hanging up in order to answer
                    // another call is part of switching calls, so no remote hang-up message is
                    // added.
                    if(_zoomVideoService.IsHangingUpAndAnswering()) break;
                    AddStatus(Status.Ids.CallHungUpRemotely);
                    break;
                case ZoomVideoCallStatus.VideoCallEndedLocally:
                    AddStatus(Status.Ids.CallHungUpLocally);
                    break;
                case ZoomVideoCallStatus.OutgoingVideoCallAnswered:
                    AddStatus(Status.Ids.OutgoingCallAnswered);
                    break;
                case ZoomVideoCallStatus.IncomingVideoCallAnswered:
                    AddStatus(Status.Ids.AnsweredCall);
                    break;
                case ZoomVideoCallStatus.IncomingVideoCallRequest:
                    AddStatus(Status.Ids.IncomingCall);
                    break;
                case ZoomVideoCallStatus.IncomingVideoCallRequestWhileInCall:
                    AddStatus(Status.Ids.IncomingCall);
                    break;
                case ZoomVideoCallStatus.VideoCallRejectRequest:
                    AddStatus(Status.Ids.OutgoingCallRejected);
                    break;
                case ZoomVideoCallStatus.VideoCallBusyRequest:
                    AddStatus(Status.Ids.AnotherCallInProgress);
                    break;
                case ZoomVideoCallStatus.Error:
                    AddStatus(Status.Ids.ErrorConnecting);
                    break;
                case ZoomVideoCallStatus.CannotCreateZoomMeeting:
                case ZoomVideoCallStatus.CannotStartZoomMeeting:
                case ZoomVideoCallStatus.ZoomMeetingStarted:
                case ZoomVideoCallStatus.JoinVideoCallRequest:
                case ZoomVideoCallStatus.CannotEndLastZoomMeeting:
                    break;
            }
        }

        /// <summary>
        /// Connection states are forwarded to the UI thread. Once the service reports Ready, the
        /// speaker volume and mic level are requested, and their completion events update the
        /// control.
        /// </summary>
        private void _zoomVideoService_StatusChanged(ZoomVideoStatus status)
        {
            if (status == ZoomVideoStatus.Connecting)
            {
                if (OnInitializingZoomServerConnection != null)
                    _uiDispatcher.BeginInvoke(OnInitializingZoomServerConnection);                
            }
            else if (status == ZoomVideoStatus.Connected)
            {
                if (OnConnectedToZoomServer != null)
                    _uiDispatcher.BeginInvoke(OnConnectedToZoomServer);
            }
            else if (status == ZoomVideoStatus.Disconnected)
            {
                if (OnErrorConnectingToZoomServer != null)
                    _uiDispatcher.BeginInvoke(OnErrorConnectingToZoomServer);
            }
            else if (status == ZoomVideoStatus.Ready)
            {
                GetSpeakerVolume();
                GetMicLevel();
            }
        }
        
        public void Answer(Contact contact)
        {
            OnAnsweredCall?.Invoke();

            _zoomVideoService?.JoinZoomMeetingAsync(contact);
        }

        /// <summary>
        /// For both directions, the status, disconnected sound and timer stop come first. An
        /// incoming call is then rejected and nothing more runs. An outgoing call leaves the
        /// meeting only when it isn't a conference, or when the conference meeting is still
        /// connecting, so an established conference is not left here.
        /// </summary>
        public void RejectOrHangUpCall(bool isIncoming)
        {
            AddStatus(Status.Ids.CallHungUpLocally);

            PlaySound(SoundType.Disconnected);

            StartZoomCallNotificationTimer(false);

            if(isIncoming)
            {
                _zoomVideoService?.RejectZoomMeetingAsync();
                return;
            }

            if (!_zoomVideoService.IsInConference())
            {
                _logger.Info("Hangup requested by user during two party call");
                _zoomVideoService.LeaveZoomMeetingAsync();
            }
            else if (_zoomVideoService.IsMeetingConnecting())
            {
                _logger.Info("Hangup requested by user during meeting connecting");
                _zoomVideoService.LeaveZoomMeetingAsync();
            }

        }

        /// <summary>
        /// Unlike RejectOrHangUpCall, this always asks to leave the meeting, plays no sound, and
        /// raises OnHangupCall after the leave request.
        /// </summary>
        public void HangUp()
        {
            AddStatus(Status.Ids.CallHungUpLocally);

            StartZoomCallNotificationTimer(false);

            _zoomVideoService.LeaveZoomMeetingAsync();

            OnHangupCall?.Invoke();
        }

        /// <summary>
        /// HangUpAndAnswer and HangUpAndJoin send the same service request.
        /// </summary>
        public void HangUpAndAnswer(Contact contact)
        {
            _zoomVideoService.HangupAndJoinZoomMeetingAsync(contact);
        }

        public void HangUpAndJoin(Contact contact)
        {
            _zoomVideoService.HangupAndJoinZoomMeetingAsync(contact);
        }

        public void AskToJoin(Contact contact)
        {
            _zoomVideoService.AskToJoinZoomMeetingAsync(contact);
        }

        /// <summary>
        /// OnReleasedDevices is invoked as soon as the release is requested, not when it completes.
        /// </summary>
        public void ReleaseDevices()
        {
            if (_zoomVideoService != null)
            {
                _zoomVideoService?.ReleaseZoomDevicesAsync();

                OnReleasedDevices?.Invoke();
            }
        }

        /// <summary>
        /// Callers can't await this async void method. Control returns to them at the first await,
        /// after the window, status and timer are already set up.
        /// </summary>
        public async void Dial(List<Contact> contacts)
        {
            // Dialing contacts the service reports as already in the call only posts a status and
            // returns before any window or timer changes.
            if (_zoomVideoService.IsAlreadyInCall(contacts))
            {
                AddStatus(Status.Ids.AlreadyInCallWith);
                return;
            }

            VideoContainerControl.ShowOutgoingCallWindow(contacts);

            // The flag is kept for the later meeting-started timer start. Example: a single
            // contact with only a SIP address gives false, so the 60-second timer and the
            // OutgoingCall status; adding a contact with a phone number gives true, the settings
            // timeout and OutgoingSmsCall.
            var containsSmsOrEmailDestinations = ContactsContainSmsOrEmailDestinations(contacts);
            _isSmsOrEmailCall = containsSmsOrEmailDestinations;
            StartZoomCallNotificationTimer(true, containsSmsOrEmailDestinations);
            AddStatus(containsSmsOrEmailDestinations ? Status.Ids.OutgoingSmsCall : Status.Ids.OutgoingCall);
 
            var participants = new List<ZoomParticipant>();
            foreach (var c in contacts)
            {
                if (c == null)
                    continue;

                var participant = new ZoomParticipant
                {
                    Name = c.Name,
                    Sms = c.PhoneNumber,
                    Email = c.EmailAddress,
                    SipAddress = c.SipAddress
                };

                // Only positive ids or exactly -1 are copied. Zero and other negative ids leave
                // the participant's DeviceId at its default.
                if (c.DeviceId > 0 || c.DeviceId == -1) participant.DeviceId = c.DeviceId;

                participants.Add(participant);
            }

            // If a meeting is already running, the participants are added to it. Otherwise a new
            // meeting is started and awaited.
            if (_zoomVideoService.IsInMeeting())
            {
                _zoomVideoService?.AddToZoomMeetingAsync(participants);
            }
            else
            {
                 await _zoomVideoService.StartZoomMeeting(participants);
            }
        }

        /// <summary>
        /// Forwards the id to the global status manager.
        /// </summary>
        public void AddStatus(Status.Ids statusId)
        {
            Globals.StatusManager.AddStatus(statusId);
        }

        public IZoomVideoService GetVideoService()
        {
            return _zoomVideoService;
        }

        /// <summary>
        /// Raised through the UI dispatcher with the finished record when a call ends.
        /// </summary>
        public event OnNewCallHistoryItemHandler OnNewCallHistoryItem;
        /// <summary>
        /// Start time is local time. Remote names are appended with no separator, starting from
        /// null, so remote users Ann and Bob give RemoteCallerName "AnnBob".
        /// </summary>
        private void StartCallHistoryItem(ZoomMeetingInfo info)
        {
            _callHistoryItem = new CallHistoryItem
            {
                Direction = info.Direction,
                LocalCallerName = info?.LocalUser?.Name,
                StartTime = DateTime.Now
            };
            foreach (var participant in info?.RemoteUsers)
                _callHistoryItem.RemoteCallerName += participant.Name;

            // Each record gets a new Guid as its identifier.
            _callHistoryItem.Guid = Guid.NewGuid();
        }

        /// <summary>
        /// Does nothing when no record was started. After publishing, the field still holds the
        /// record, so a later VideoCallEnded would publish the same item again with a new end time.
        /// </summary>
        private void EndCallHistoryItem()
        {
            if (_callHistoryItem == null) return;

            _callHistoryItem.EndTime = DateTime.Now;

            if (OnNewCallHistoryItem != null)
                _uiDispatcher.BeginInvoke(OnNewCallHistoryItem, _callHistoryItem);

            // Stops any hang-up button blink left over from the press-twice prompt.
            VideoContainerControl?.BlinkHangUpButton(false);
        }

        /// <summary>
        /// Returns true when any contact has a non-empty phone number or email address. A null list
        /// and an empty list both give false.
        /// </summary>
        private bool ContactsContainSmsOrEmailDestinations(List<Contact> contacts)
        {
            if (contacts == null)
                return false;

            return contacts.Any(c =>
                !string.IsNullOrEmpty(c.PhoneNumber)
                || !string.IsNullOrEmpty(c.EmailAddress));
        }

        /// <summary>
        /// start=false always stops the timer. start=true starts it only when the timer exists and
        /// isn't running, because a null IsStarted result makes the comparison false. For phone or
        /// email dials the settings timeout is used, and a value of 0 or less starts no timer at
        /// all.
        /// </summary>
        private void StartZoomCallNotificationTimer(bool start, bool smsCalling = false)
        {
            if (start)
            {
                if (!_zoomCallNotificationTimer?.IsStarted() == true)
                {                  
                    if (smsCalling)
                    {
                        var smsTimeoutSecs = Globals.Settings.Video.SmsOrEmailSmsCallTimeoutInSeconds;
                        if (smsTimeoutSecs > 0)
                        {
                            _zoomCallNotificationTimer?.StartTimer(smsTimeoutSecs);
                        }
                    }
                    else
                    {
                        _zoomCallNotificationTimer?.StartTimer(CALL_NOTIFICATION_INTERVAL_IN_SECONDS);
                    }
                }
            }
            else
            {
                _zoomCallNotificationTimer?.StopTimer();
            }
        }

        /// <summary>
        /// Reached when a call rang for the whole interval. Both windows close; an outgoing call
        /// gets the rejected status, while an incoming one has its IncomingCall status removed. An
        /// outgoing meeting is left only when it isn't a conference, and the timer is then stopped.
        /// </summary>
        private void _zoomCallNotificationTimer_Tick()
        {
            VideoContainerControl.CloseIncomingCallWindow();
            VideoContainerControl.CloseOutgoingCallWindow();

            if (_zoomVideoService?.GetCallDirection()==CallDirection.Outgoing)
            {
                AddStatus(Status.Ids.OutgoingCallRejected); 
            }
            else
            {
                Globals.StatusManager.RemoveStatus(Status.Ids.IncomingCall);
            }

            PlaySound(SoundType.Disconnected);

            if (_zoomVideoService?.GetCallDirection() == CallDirection.Outgoing && !_zoomVideoService.IsInConference())
            {
                     _zoomVideoService.LeaveZoomMeetingAsync();
            }

            StartZoomCallNotificationTimer(false);
        }

        /// <summary>
        /// Returns false whenever no sound starts. With the compatibility audio mode setting on,
        /// ring-out is skipped and a disconnect only stops whatever is playing.
        /// </summary>
        private bool PlaySound(SoundType soundType)
        {
            string path;
            var loop = false;

            switch (soundType)
            {
                case SoundType.RingOut:

                    if (_settings.Audio.EnableXpCompatibilityAudioMode)
                        return false;

                    path = _settings.Audio.RingOutWavPath;
                    // Ring sounds use PlayLooping and keep repeating until the player is stopped.
                    loop = true;
                    break;

                case SoundType.Disconnected:

                    if (_settings.Audio.EnableXpCompatibilityAudioMode)
                    {
                        StopPlayingSound();
                        return false;
                    }

                    path = _settings.Audio.DisconnectedWavPath;
                    break;

                case SoundType.Connected:

                    path = _settings.Audio.ConnectedWavPath;
                    break;

                case SoundType.RingIn:

                    path = _settings.Audio.RingToneWavPath;
                    loop = true;
                    break;

                default:
                    return false;
            }

            return PlaySound(path, loop);
        }

        /// <summary>
        /// An empty or missing path returns false without logging. Load or play errors are logged
        /// and return false. Play and PlayLooping both return before the sound finishes.
        /// </summary>
        private bool PlaySound(string path, bool loop)
        {
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
            {
                return false;
            }

            try
            {
                _soundPlayer.SoundLocation = path;

                if (loop)
                {
                    _soundPlayer.PlayLooping();
                }
                else
                {
                    _soundPlayer.Play();
                }

                return true;
            }
            catch (Exception e)
            {
                _logger.Error("Cannot play sound " + e.Message);
                return false;
            }
        }

        private void StopPlayingSound()
        {
            _soundPlayer.Stop();
        }

        /// <summary>
        /// Moves the video control out of the container into a new full-screen window, closing any
        /// earlier one first. The window's owner is the window that hosts the container.
        /// </summary>
        public void FullScreenVideo(VideoControl videoControl)
        {
            VideoContainerControl.RemoveVideoControl(videoControl);

            _fullScreenVideoWindow?.Close();
            _fullScreenVideoWindow = new FullScreenVideoWindow();
            _fullScreenVideoWindow.AddVideoControl(videoControl);
            _fullScreenVideoWindow.VideoContainerControl = VideoContainerControl;
            _fullScreenVideoWindow.Owner = System.Windows.Window.GetWindow(VideoContainerControl);
            _fullScreenVideoWindow.Show();
        }

        /// <summary>
        /// The control returned to the container is the one the full-screen window holds. The
        /// window is hidden, not closed, and if no window exists null is passed to AddVideoControl.
        /// </summary>
        public void ExitFullScreenVideo(VideoControl videoControl)
        {
            var otherControl = _fullScreenVideoWindow?.VideoControl;
            _fullScreenVideoWindow?.RemoveZoomVideoControl();
            _fullScreenVideoWindow?.Hide();
            VideoContainerControl.AddVideoControl(otherControl);
        }

        public void SwitchLocalCamera()
        {
            _zoomVideoService.SwitchLocalCameraAsync();
        }

        /// <summary>
        /// The resulting mode arrives later through the SetAudioModeCompleted handler, which
        /// updates the control.
        /// </summary>
        public void SetAudioMode(AudioSettings.Mode mode)
        {
            _zoomVideoService.SetAudioModeAsync(mode);
        }

        /// <summary>
        /// The value comes back through GetSpeakerVolumeCompleted. The Ready status and the speaker
        /// mute completion also call this.
        /// </summary>
        public void GetSpeakerVolume()
        {
            _zoomVideoService.GetSpeakerVolumeAsync();
        }

        /// <summary>
        /// The value comes back through GetMicLevelCompleted. The Ready status and the mic mute
        /// completion also call this.
        /// </summary>
        public void GetMicLevel()
        {
            _zoomVideoService.GetMicLevelAsync();
        }

        public void ExecuteCameraImCommand(ImCommand command)
        {
           
        }

        public void SendIm(ImCommand command)
        {
        }

        public void SendIm(string message)
        {
        }

        public bool IsMicMuted()
        {
            return _zoomVideoService.IsMicMuted();
        }

        /// <summary>
        /// The applied level comes back through SetMicLevelCompleted.
        /// </summary>
        public void SetMicLevel(int level)
        {
            _zoomVideoService.SetMicLevelAsync(level);
        }

        public void MuteMic(bool mute)
        {
            _zoomVideoService.MuteMicAsync(mute);
        }

        /// <summary>
        /// isClosing is passed to the service unchanged.
        /// </summary>
        public void Uninitialize(bool isClosing  = false)
        {
            _zoomVideoService.UniInitialize(isClosing);
        }

        public void AcquireDevices()
        {
            _zoomVideoService.AcquireZoomDevicesAsync();
        }
  
        public void UsbDevicesChanged()
        {

        }

        /// <summary>
        /// Hands the changed settings to the service's settings initialization.
        /// </summary>
        public void ApplySettingsWithoutRestart(ChangedSettings changedSettings)
        {
           _zoomVideoService.InitializeZoomSettings(changedSettings);
        }

        public void Hold(bool hold)
        {
          
        }

        /// <summary>
        /// Two-press hang-up. While a meeting is active, a press that isn't already blinking posts
        /// a prompt, starts the blink and returns; the next press, made while blinking, hangs up.
        /// With no active meeting the call is hung up at once.
        /// </summary>
        public void HangUp(bool isHangUpBlinking)
        {
            if (!isHangUpBlinking && IsCallActive())
            {
                Globals.StatusManager.AddStatus(Status.Ids.PressTwiceToHangUp);
                VideoContainerControl.BlinkHangUpButton(true);
                return;
            }

            HangUp();
        }

        /// <summary>
        /// A call counts as active only while the service reports it is in a meeting.
        /// </summary>
        private bool IsCallActive()
        {
            if (_zoomVideoService.IsInMeeting())
            {
                return true;
            }
            return false;
        }

        public bool IsSpeakerMuted()
        {
            return _zoomVideoService.IsSpeakerMuted();
        }

        public void ExitFullScreenLayout()
        {
        }

        /// <summary>
        /// The applied volume comes back through SetSpeakerVolumeCompleted.
        /// </summary>
        public void SetSpeakerVolume(int volume)
        {
            _zoomVideoService.SetSpeakerVolumeAsync(volume);
        }

        public void MuteSpeaker(bool mute)
        {
            _zoomVideoService.MuteSpeakerAsync(mute);
        }

        /// <summary>
        /// The speaker and mic lists in settings are cleared and refilled from the report. Video
        /// devices are merged instead, so stored entries keep their data.
        /// </summary>
        private void _zoomVideoService_LoadDevicesCompleted(LoadDevicesCompletedArgs args)
        {
            Globals.Settings.Audio.SpeakerDevices.Clear();
            foreach (var d in args.SpeakerDevices)
                Globals.Settings.Audio.SpeakerDevices.Add(d);

            Globals.Settings.Audio.MicDevices.Clear();
            foreach (var d in args.MicDevices)
                Globals.Settings.Audio.MicDevices.Add(d);
 
            MergeVideoDevices(args.VideoDevices);
        }

        /// <summary>
        /// Devices are matched by HardwareId. A known device is updated and marked present, and an
        /// unknown one is added marked present. Stored devices missing from the list are left
        /// unchanged, including their Exists flag.
        /// </summary>
        private void MergeVideoDevices(List<Device> existingDevices)
        {
            foreach( var device in existingDevices)
            {
                var settingsDevice = Globals.Settings.Video.Devices.FirstOrDefault(d => d.HardwareId == device.HardwareId);
                if (settingsDevice != null)
                {
                    settingsDevice.Update(device);
                    settingsDevice.Exists = true;
                }
                else
                {
                    device.Exists = true;
                    Globals.Settings.Video.Devices.Add(device);
                }
            }
        }

        private void _zoomVideoService_SetAudioModeCompleted(AudioSettings.Mode mode)
        {
            VideoContainerControl.UpdateAudioMode(mode);
        }

        private void _zoomVideoService_GetMicLevelCompleted(int micLevel)
        {
            VideoContainerControl.UpdateMicLevel(micLevel);
        }

        private void _zoomVideoService_GetSpeakerVolumeCompleted(int speakerVolume)
        {
            VideoContainerControl.UpdateSpeakerVolume(speakerVolume);
        }

        private void _zoomVideoService_SetSpeakerVolumeCompleted(int speakerVolume)
        {
            VideoContainerControl.UpdateSpeakerVolume(speakerVolume);
        }

        private void _zoomVideoService_SetMicLevelCompleted(int micLevel)
        {
            VideoContainerControl.UpdateMicLevel(micLevel);
        }

        /// <summary>
        /// After the mute state changes, the mic level is read again so the control shows the
        /// current value.
        /// </summary>
        private void _zoomVideoService_MuteMicCompleted(bool muted)
        {
            VideoContainerControl.UpdateMicMuted(muted);
            GetMicLevel();
        }

        /// <summary>
        /// After the mute state changes, the speaker volume is read again so the control shows the
        /// current value.
        /// </summary>
        private void _zoomVideoService_MuteSpeakerCompleted(bool muted)
        {
            VideoContainerControl.UpdateSpeakerMuted(muted);
            GetSpeakerVolume();
        }

        /// <summary>
        /// Forwards the service's release notice to the same callback that ReleaseDevices invokes.
        /// </summary>
        private void _zoomVideoService_ReleasedDevices()
        {
            if (OnReleasedDevices != null) OnReleasedDevices();
        }

        /// <summary>
        /// The recording type from the service is passed to the control's recording indicator.
        /// </summary>
        private void _zoomVideoService_RecordingVideo(VideoRecordingType recordingType)
        {
            VideoContainerControl.ShowRecordingIndicator(recordingType);
        }
    }
}
