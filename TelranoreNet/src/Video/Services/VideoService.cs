/*
 * Connects the application UI to the video-call service. User actions such as dial, answer,
 * reject, hang up, join, mute and volume become calls on _zoomVideoService. That service's events
 * come back as status messages, sounds, popup changes, call-history items and UI callbacks. Every
 * call-status change passes through one handler, which updates status, sound, the notification
 * timer, the UI, history and popups in that order. Dial paths turn destinations into contacts and
 * check their alert status through the alert manager, sometimes with a modal prompt, before adding
 * participants to the current meeting or starting a new one. The container control, case list and
 * alert manager are supplied after construction through their setters and are mostly used without
 * null checks.
 */
namespace Telranor.eNet.Video.Services;

using Alert;
using Authorization;
using Common;
using Controls;
using Contacts;
using VelnoTor.Config;
using History;
using Microsoft.Win32;
using NLog;
using Ptz;
using Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Telranor.eNet.Messenger;
using Telranor.eNet.Video;
using Telranor.eNet.Video.Zoom;
using Telranor.eNet.Windows;
using Telranor.eNet.Workflow.Service.Dtos;
using Windows;
using Workflow;
using static Telranor.eNet.Messenger.Device.Types;
using CallType = VelnoTor.Config.CallType;
using Device = Telranor.eNet.Messenger.Device;

public class VideoService : IVideoService
{
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Prompt text for when every checked contact has alerts disabled; {0} takes the
    /// comma-separated display names. The single-contact check in CheckContactHasEnabledAlerts uses
    /// it too.
    /// </summary>
    private const string ALL_CONTACTS_DISABLED_ALERTS_MSG = "Cannot call {0}\r\nThey have disabled alerts at this time.";
    /// <summary>
    /// {0} takes the names of contacts whose alerts are disabled and {1} the names that can still
    /// be called; this text is shown with Yes and No buttons.
    /// </summary>
    private const string SOME_CONTACTS_DISABLED_ALERTS_MSG = "Cannot call {0}.\r\nThey have disabled alerts at this time.\r\nProceed calling: {1}?";
    private const string DISABLED_ALERTS_POPUP_IMG = "/Resources/Buttons/HighResImages/error_gray_64x64.png";
    private const string DISABLED_ALERTS_POPUP_TITLE = "Cannot call contacts";
    private const string MULTIPLE_DISABLED_ALERTS_POPUP_TITLE = "Cannot call contact";

    // SOUNDS ***************************************
    private enum SoundType { RingOut, RingIn, Disconnected, Connected }

    private readonly Telranor.eNet.Settings _settings;
    private readonly Dispatcher _uiDispatcher;
    private readonly IZoomVideoService _zoomVideoService;
    private readonly AuthService _authService;
    private readonly DeviceService _deviceService;
    private readonly ServerSettingsService _serverSettingsService;
    private readonly MainWindow _mainWindow;
    /// <summary>
    /// Contacts offered in the contact menu; OnLoadedDevices refills it and each new
    /// ContactMenuWindow receives it.
    /// </summary>
    private readonly List<Device> _devices = new();
    /// <summary>
    /// Only one full-screen window is kept; ShowFullScreenVideo closes the previous one before it
    /// creates another.
    /// </summary>
    private FullScreenVideoWindow _fullScreenVideoWindow;
    private AlertManager _alertManager;
    private ContactMenuWindow _contactMenuWindow;
    /// <summary>
    /// Shared by both alert checks, so only one unavailable-contact prompt is open at a time; while
    /// it is open, a further check shows no prompt.
    /// </summary>
    private PromptWindow _contactIsUnavailablePrompt;

    // Notification Timer ***************************
    private const int CALL_NOTIFICATION_INTERVAL_IN_SECONDS = 60;
    /// <summary>
    /// Counts down an unanswered outgoing or incoming call, and its Tick ends the ringing. It is
    /// started and stopped only through StartZoomCallNotificationTimer.
    /// </summary>
    private readonly ITimer _zoomCallNotificationTimer = new Timer();
    /// <summary>
    /// Holds whether the most recent Dial included an SMS or email destination, so that a later
    /// ZoomMeetingStarted status picks the server timeout instead of the fixed 60 seconds.
    /// </summary>
    private bool _isSmsOrEmailCall;

    // ********************** PROPERTIES

    public Action<int, bool> IncomingZoomCall { get; set; }
    public Action<int, bool> IncomingZoomCallWhileInCall { get; set; }
    public Action<int, bool, string> IncomingJoinVideoCall { get; set; }
    public Action AnsweredCall { get; set; }
    public Action HungUpCall { get; set; }
    public Action ReleasedDevices { get; set; }
    public Action InitializingZoomServerConnection { get; set; }
    public Action ConnectedToZoomServer { get; set; }
    public Action ErrorConnectingToZoomServer { get; set; }
    public Action OpenVideoCallDestinations { get; set; }
    public Action<Meeting> MeetingConnecting { get; set; }
    public Action<Meeting> MeetingStarted { get; set; }
    public Action<Meeting> MeetingEnded { get; set; }
    public Action<ZoomUser, Meeting, bool> UserJoinedMeeting { get; set; }
    public Action<ZoomUser, Meeting> UserLeftMeeting { get; set; }
    public Action<CallHistoryItem> CompletedCallHistoryItem { get; set; }
    public VideoContainerControl VideoContainerControl { get; set; }
    public CaseListControl CaseListControl { get; set; }

    /// <summary>
    /// Connects every service event to a handler below. Because the dispatcher is read from
    /// Application.Current, this constructor needs a running WPF application.
    /// </summary>
    public VideoService(IZoomVideoService zoomVideoService,
                        AuthService authService,
                        DeviceService deviceService,
                        ServerSettingsService serverSettingsService,
                        MainWindow mainWindow)
    {
        _settings = Globals.Settings;
        _zoomVideoService = zoomVideoService;
        _authService = authService;
        _deviceService = deviceService;
        _serverSettingsService = serverSettingsService;
        _mainWindow = mainWindow;

        // Subscribe to main service events
        _deviceService.LoadedDevices += OnLoadedDevices;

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
        _zoomVideoService.UserJoined += (user, meeting, isAudioOnly) => { UserJoinedMeeting?.Invoke(user, meeting, isAudioOnly); };
        _zoomVideoService.UserLeft += (user, meeting) => { UserLeftMeeting?.Invoke(user, meeting); };
        // When an idle call expires, the parameterless HangUp ends it, with the same status, timer
        // stop and leave request as a hang-up by the user.
        _zoomVideoService.IdleCallTimerExpired += HangUp;

        // Kept so that connection-state and call-history callbacks are posted to the UI thread
        // with BeginInvoke.
        _uiDispatcher = Application.Current.Dispatcher;
        _zoomCallNotificationTimer.Tick += _zoomCallNotificationTimer_Tick;
    }

    // PHONE CALLS ********************************************************************

    public void SetVideoContainerControl(VideoContainerControl control)
    {
        // Must be set before any call-status event arrives, because the update methods call into
        // this control without null checks.
        VideoContainerControl = control;
    }

    public void SetCaseListControl(CaseListControl control)
    {
        CaseListControl = control;
    }

    public void SetAlertManager(AlertManager alertManager)
    {
        // Dial and AskToJoin query alert status through this manager, so it must be set before
        // either of them runs.
        _alertManager = alertManager;
    }

    public void OnLoadedDevices(ICollection<Device> devices)
    {
        // The list is cleared before the null check, so a null collection leaves the menu with no
        // contacts rather than the previous ones.
        _devices.Clear();

        if (devices == null) return;
        foreach (var device in devices)
        {
            // A device with Id -1 is always kept. Any other device must be non-custom, a visible
            // destination, SIP-enabled and one of the three messenger types. For example, a
            // visible, SIP-enabled Android messenger device is kept, while the same device marked
            // custom is dropped.
            if (device.Id == -1 ||
                (!device.IsCustom &&
                 device.IsVisibleDestination &&
                 device.IsSipEnabled &&
                 (device.Type == EnetMessenger ||
                  device.Type == EnetMessenger_Ios ||
                  device.Type == EnetMessenger_Android)))
            {
                _devices.Add(device);
            }
        }
    }

    /// <summary>
    /// Works as a toggle: a call while a menu of the same mode is open closes that menu, otherwise
    /// a new menu is built. caseClientId is captured by the selection handler, so a menu keeps
    /// dialing with the case it was opened for until it is closed and opened again.
    /// </summary>
    public void ShowContactsMenu(Window owner, Point position, ContactMenuMode mode, List<int> selectedDeviceIds = null, string caseClientId = null)
    {
        // If we already have a menu and it is the wrong type close it
        if (mode != _contactMenuWindow?.Mode)
        {
            // A menu of another mode is closed here so that the check below, once the menu reports
            // closed, builds one in the requested mode.
            _contactMenuWindow?.Close();
        }

        if (_contactMenuWindow == null || _contactMenuWindow.IsClosed)
        {
            // Create new Menu
            _contactMenuWindow = new ContactMenuWindow(_authService, _devices, mode, selectedDeviceIds, _serverSettingsService)
            {
                Owner = owner,
                Position = position,
                FadeOutOnDeactivation = false,
            };

            // A selection goes through the full contact Dial path, including the alert check and
            // the already-in-call check.
            _contactMenuWindow.ContactsSelected += (contacts, isAudioOnly) =>
            {
                Dial(contacts, isAudioOnly, caseClientId);
            };

            _contactMenuWindow.Show();
            _contactMenuWindow.FadeOutOnDeactivation = true;
        }
        else
        {
            // Close the existing menu
            _contactMenuWindow.Close();
        }
    }

    // ZOOM VIDEO CALL EVENTS *********************************************************
    private void _zoomVideoService_CallStatusChanged(ZoomVideoCallStatus status, Meeting meeting)
    {
        // Single entry point for call-status events. The six updates run in a fixed order, and
        // each one switches on the same status and ignores the values it does not handle, so one
        // status can affect several of them or none.
        _logger.Info($"On call status changed: {status} [Called]");

        // Update status messages
        UpdateStatus(status);

        // Update sound
        UpdateSound(status);

        // Update Zoom Call Notification Timer
        UpdateNotificationTimer(status);

        // Update UI
        UpdateUI(status, meeting);
        UpdateCallHistory(status, meeting);

        // Update popup for incoming/outgoing calls.
        UpdatePopupWindows(status);

        _logger.Info($"On call status changed: {status} [Ended]");
    }

    /// <summary>
    /// VideoCallEnded and the two answered statuses close both popups, VideoCallStarted closes only
    /// the incoming one, and JoinVideoCallRequest closes only the outgoing one.
    /// </summary>
    private void UpdatePopupWindows(ZoomVideoCallStatus status)
    {
        _logger.Info($"Update popup windows current call status {status}");
        switch (status)
        {
            case ZoomVideoCallStatus.VideoCallEnded:
                VideoContainerControl.CloseIncomingCallWindow();
                VideoContainerControl.CloseOutgoingCallWindow();
                break;

            case ZoomVideoCallStatus.OutgoingVideoCallAnswered:
            case ZoomVideoCallStatus.IncomingVideoCallAnswered:
                VideoContainerControl.CloseIncomingCallWindow();
                VideoContainerControl.CloseOutgoingCallWindow();
                break;

            case ZoomVideoCallStatus.VideoCallStarted:
                VideoContainerControl.CloseIncomingCallWindow();
                break;

            case ZoomVideoCallStatus.JoinVideoCallRequest:
                VideoContainerControl.CloseOutgoingCallWindow();
                break;
        }
    }

    /// <summary>
    /// A history item is opened on VideoCallStarted and finished on VideoCallEnded; no other status
    /// touches it.
    /// </summary>
    private void UpdateCallHistory(ZoomVideoCallStatus status, Meeting meeting)
    {
        _logger.Info($"Update call history current call status {status}");
        switch (status)
        {
            case ZoomVideoCallStatus.VideoCallStarted:
                StartCallHistoryItem(meeting);
                break;

            case ZoomVideoCallStatus.VideoCallEnded:
                CompleteCallHistoryItem(meeting);
                break;
        }
    }

    /// <summary>
    /// Raises the meeting callbacks directly on the thread that delivered the status, unlike the
    /// connection callbacks in _zoomVideoService_StatusChanged, which go through the dispatcher.
    /// </summary>
    private void UpdateUI(ZoomVideoCallStatus status, Meeting meeting)
    {
        _logger.Info($"Update UI current call status {status}");
        switch (status)
        {
            case ZoomVideoCallStatus.VideoCallConnecting:
                MeetingConnecting?.Invoke(meeting);
                break;

            case ZoomVideoCallStatus.VideoCallStarted:
                MeetingStarted?.Invoke(meeting);
                break;

            case ZoomVideoCallStatus.VideoCallEnded:
                MeetingEnded?.Invoke(meeting);
                break;

            case ZoomVideoCallStatus.IncomingVideoCallRequest:
                // A request without a caller device id raises no incoming-call callback, although
                // the status, ring tone and timer updates that run earlier in the handler have
                // already been applied.
                if (meeting?.Incoming?.Caller?.DeviceId != null)
                {
                    IncomingZoomCall?.Invoke(meeting.Incoming.Caller.DeviceId.Value, meeting.Incoming.IsAudioCall);
                }
                break;

            case ZoomVideoCallStatus.IncomingVideoCallRequestWhileInCall:
                if (meeting?.Incoming?.Caller?.DeviceId != null)
                {
                    IncomingZoomCallWhileInCall?.Invoke(meeting.Incoming.Caller.DeviceId.Value, meeting.Incoming.IsAudioCall);
                }
                break;

            case ZoomVideoCallStatus.JoinVideoCallRequest:
                if (meeting?.Incoming?.Caller?.DeviceId != null)
                {
                    // A join request also passes the caller's NotificationText to the subscriber.
                    IncomingJoinVideoCall?.Invoke(meeting.Incoming.Caller.DeviceId.Value, meeting.Incoming.IsAudioCall, meeting.Incoming.NotificationText);
                }
                break;

            // For outgoing calls, close popup when other party starts call or call is failed/rejected (not between participants)
            // Close the outgoing popup for incoming calls when the call is answered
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
    /// Any end, answer, reject or busy status stops the timer. Incoming requests start it with 60
    /// seconds, and ZoomMeetingStarted starts it with the timeout chosen for the last Dial. A start
    /// while the timer is running does nothing, so a meeting-started status after a Dial keeps the
    /// countdown that Dial began.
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
                StartZoomCallNotificationTimer(true, _isSmsOrEmailCall);
                break;
            case ZoomVideoCallStatus.IncomingVideoCallRequest:
            case ZoomVideoCallStatus.IncomingVideoCallRequestWhileInCall:
                StartZoomCallNotificationTimer(true);
                break;
        }
    }

    /// <summary>
    /// Answered statuses play the connected tone, incoming requests loop the ring tone, and end,
    /// reject and busy statuses play the disconnect tone, which takes over the shared player from a
    /// looping ring. Meeting-creation failures and ZoomMeetingStarted leave whatever sound is
    /// playing.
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

            default:
                break;
        }
    }

    /// <summary>
    /// Maps each call status to one status message through Globals.StatusManager; statuses not
    /// listed here add nothing.
    /// </summary>
    private void UpdateStatus(ZoomVideoCallStatus status)
    {
        _logger.Info($"Update status current call status {status}");
        switch (status)
        {
            case ZoomVideoCallStatus.VideoCallEnded:
                {
                    AddStatus(Status.Ids.ZoomCallEnded);
                    break;
                }

            case ZoomVideoCallStatus.VideoCallEndedRemotely:
                {
                    // Watch out! We combine VideoCallEndRequest and VideoCallAnswerRequest into a single
                    //            request as a quick fix for the issue of endpoints being destroyed before
                    //            the outgoing call was answered.
                    //
                    //            Hangup and Answer Requests can also be triggered with different steps:
                    //              Step 1: Leaving current call with `reason=false`
                    //              Step 2: For answer only - server sends back just a hangup request with
                    //                        remoteParticipants with `reason=false` and responseNeeded = false
                    //                          or
                    //                        For hangup only - server sends back hangup request to caller
                    //                          with `candidateRequest.reason` = call duration
                    //              Step 3: For answer only - server sends back hangup request to caller with
                    //                        precisely `candidateRequest.reason = true`, so zLib will answer
                    //                        the call request
                    //
                    //            In order to avoid showing confusing statuses to the operators, we check whether
                    //            there is a sequence of a couple of steps that indicate we are hanging and 
                    //            anwering at the same time. Since we don't actually have an answer request,
                    //            we check whether the hangup reason is "false".
                    if (!_zoomVideoService.IsHangingUpAndAnswering())
                    {
                        AddStatus(Status.Ids.CallHungUpRemotely);
                    }
                    break;
                }

            case ZoomVideoCallStatus.VideoCallEndedLocally:
                {
                    AddStatus(Status.Ids.CallHungUpLocally);
                    break;
                }

            case ZoomVideoCallStatus.OutgoingVideoCallAnswered:
                {
                    AddStatus(Status.Ids.OutgoingCallAnswered);
                    break;
                }

            case ZoomVideoCallStatus.IncomingVideoCallAnswered:
                {
                    AddStatus(Status.Ids.AnsweredCall);
                    break;
                }

            case ZoomVideoCallStatus.IncomingVideoCallRequest:
            case ZoomVideoCallStatus.IncomingVideoCallRequestWhileInCall:
                {
                    AddStatus(Status.Ids.IncomingCall);
                    break;
                }

            case ZoomVideoCallStatus.VideoCallRejectRequest:
                {
                    AddStatus(Status.Ids.OutgoingCallRejected);
                    break;
                }

            case ZoomVideoCallStatus.VideoCallBusyRequest:
                {
                    AddStatus(Status.Ids.AnotherCallInProgress);
                    break;
                }

            case ZoomVideoCallStatus.Error:
                {
                    AddStatus(Status.Ids.ErrorConnecting);
                    break;
                }
        }
    }

    /// <summary>
    /// Connection callbacks are posted to the UI thread, and only when someone has subscribed.
    /// Connecting and DisconnectedFromPubNubService both report as initializing. Ready instead asks
    /// the service for speaker volume and mic level; the answers come back through the
    /// Get...Completed handlers, which update the container control.
    /// </summary>
    private void _zoomVideoService_StatusChanged(ZoomVideoStatus status)
    {
        if ((status == ZoomVideoStatus.Connecting) || (status == ZoomVideoStatus.DisconnectedFromPubNubService))
        {
            if (InitializingZoomServerConnection != null)
            {
                _uiDispatcher.BeginInvoke(InitializingZoomServerConnection);
            }
        }
        else if (status == ZoomVideoStatus.Connected)
        {
            if (ConnectedToZoomServer != null)
            {
                _uiDispatcher.BeginInvoke(ConnectedToZoomServer);
            }
        }
        else if (status == ZoomVideoStatus.Disconnected)
        {
            if (ErrorConnectingToZoomServer != null)
            {
                _uiDispatcher.BeginInvoke(ErrorConnectingToZoomServer);
            }
        }
        else if (status == ZoomVideoStatus.Ready)
        {
            GetSpeakerVolume();
            GetMicLevel();
        }
    }

    // CALL HANDLING ******************************************************************
    public void Answer(Contact contact)
    {
        // Subscribers hear about the answer before the join request is issued. The join is not
        // awaited, and its outcome arrives later as call-status events.
        AnsweredCall?.Invoke();

        // Join existing meeting (no incoming acceptance required
        _zoomVideoService?.JoinZoomMeetingAsync(contact);
    }

    /// <summary>
    /// Reject or hang-up while a call is ringing. Status, disconnect tone and timer stop apply in
    /// both directions before the service receives any request.
    /// </summary>
    public void RejectOrHangUpCall(bool isIncoming)
    {
        // Update status
        AddStatus(Status.Ids.CallHungUpLocally);

        // Stop call sounds
        PlaySound(SoundType.Disconnected);

        // Stop timeout timer
        StartZoomCallNotificationTimer(false);

        if (isIncoming)
        {
            // Send hangup/reject request back to caller.
            _zoomVideoService?.RejectZoomMeetingAsync();
        }
        else
        {
            // For an outgoing call the meeting is left only while it is not yet a conference or
            // while it is still connecting; in a connected conference this method changes only
            // status, sound and timer.
            if (!_zoomVideoService.IsInConference()) //we're still calling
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
    }

    /// <summary>
    /// Ends the local ringing state without sending any request to the service.
    /// </summary>
    public void Dismiss()
    {
        // Update status
        AddStatus(Status.Ids.ZoomCallEnded);

        // Stop call sounds
        PlaySound(SoundType.Disconnected);

        // Stop timeout timer
        StartZoomCallNotificationTimer(false);
    }

    /// <summary>
    /// Full local hang-up, used by the second hang-up press and by idle-call expiry. HungUpCall is
    /// raised right after the leave request is issued, without waiting for the leave to finish.
    /// </summary>
    public void HangUp()
    {
        // Update status
        AddStatus(Status.Ids.CallHungUpLocally);

        // Stop Timers
        StartZoomCallNotificationTimer(false);

        // Leave existing meeting (no incoming acceptance required)
        _zoomVideoService.LeaveZoomMeetingAsync();

        HungUpCall?.Invoke();
    }

    /// <summary>
    /// Leaves the current meeting and joins the contact's meeting in one service request;
    /// HangUpAndJoin below issues the same request.
    /// </summary>
    public void HangUpAndAnswer(Contact contact)
    {
        // Leave existing meeting and in turn join/create a new one
        _zoomVideoService.HangupAndJoinZoomMeetingAsync(contact);
    }

    public void HangUpAndJoin(Contact contact)
    {
        // Leave existing meeting and in turn join/create a new one
        _zoomVideoService.HangupAndJoinZoomMeetingAsync(contact);
    }

    /// <summary>
    /// The alert check can show a modal prompt, and the join request is sent only when the
    /// contact's alerts are reported enabled.
    /// </summary>
    public async void AskToJoin(Contact contact)
    {
        if (await CheckContactHasEnabledAlerts(contact))
        {
            // Join existing meeting (incoming acceptance required)
            _zoomVideoService.AskToJoinZoomMeetingAsync(contact);
        }
    }

    /// <summary>
    /// ReleasedDevices is raised as soon as the release is requested. The service's own
    /// ReleasedDevices event raises it again through _zoomVideoService_ReleasedDevices.
    /// </summary>
    public void ReleaseDevices()
    {
        if (_zoomVideoService != null)
        {
            _zoomVideoService?.ReleaseZoomDevicesAsync();
            ReleasedDevices?.Invoke();
        }
    }

    /// <summary>
    /// Turns a configured call into contacts. Each organization or facility destination becomes
    /// every device the device service returns for it, a user destination becomes one device, and
    /// SMS and email destinations become a synthetic contact that holds the value. Devices for
    /// which Contact.From returns null are skipped.
    /// </summary>
    public void Dial(VideoCall videoCall)
    {
        var contacts = new List<Contact>();

        foreach (var destination in videoCall.Destinations)
        {
            Contact contact;
            switch (destination.Type)
            {
                case VideoCallDestinationType.Organization:
                    var orgDevices = _deviceService.GetOrganizationDevices(destination.Id);
                    foreach (var device in orgDevices)
                    {
                        contact = Contact.From(device);
                        if (contact != null)
                        {
                            contacts.Add(contact);
                        }
                    }
                    break;
                case VideoCallDestinationType.Facility:
                    var facilityDevices = _deviceService.GetFacilityDevices(destination.Id);
                    foreach (var device in facilityDevices)
                    {
                        contact = Contact.From(device);
                        if (contact != null)
                        {
                            contacts.Add(contact);
                        }
                    }
                    break;
                case VideoCallDestinationType.User:
                    var userDevice = _deviceService.GetDeviceById(destination.Id);
                    contact = Contact.From(userDevice);
                    if (contact != null)
                    {
                        contacts.Add(contact);
                    }
                    break;
                case VideoCallDestinationType.SmsDestination:
                    // The negative DeviceId of this synthetic contact never reaches the meeting,
                    // because the contact Dial passes on only ids above zero or equal to -1; the
                    // phone number is what gets sent.
                    contacts.Add(new()
                    {
                        Name = "SMS Destination",
                        SipAddress = null,
                        DeviceId = -1000,
                        PhoneNumber = destination.SmsEmailValue,
                        EmailAddress = null
                    });
                    break;
                case VideoCallDestinationType.Email:
                    contacts.Add(new()
                    {
                        Name = "Email Destination",
                        SipAddress = null,
                        DeviceId = -1001,
                        EmailAddress = destination.SmsEmailValue,
                        PhoneNumber = null
                    });
                    break;
            }
        }

        // Remove same user device
        contacts.RemoveAll(c => c.DeviceId == _authService.LoggedInStandardOrParentAccount.Device.Id);

        // Audio-only follows the call type, and no case id is passed on this path.
        Dial(contacts, videoCall.CallType == CallType.Audio);

    }

    /// <summary>
    /// Unknown ids and devices that give no contact are dropped; if none remain, the contact
    /// overload returns at its empty check.
    /// </summary>
    public void Dial(List<int> deviceIds, bool isAudioOnlyCall, string caseClientId = null)
    {
        var contacts = new List<Contact>();
        foreach (var deviceId in deviceIds)
        {
            var device = _deviceService.GetDeviceById(deviceId);
            var contact = Contact.From(device);
            if (contact != null)
            {
                contacts.Add(contact);
            }
        }
        Dial(contacts, isAudioOnlyCall, caseClientId);
    }

    /// <summary>
    /// Starts a meeting as host from a one-time-link result. A missing HostJoin, PoolUserZakToken
    /// or logged-in device is logged and returns false before the service is called; otherwise the
    /// service's own result is returned.
    /// </summary>
    public async Task<bool> JoinOneTimeLinkZoom(OneTimeLinkZoomStartResult result, string caseClientId)
    {
        var host = result?.HostJoin;
        if (host is null)
        {
            _logger.Error("JoinOneTimeLinkZoom: response has no HostJoin section");
            return false;
        }

        if (string.IsNullOrEmpty(host.PoolUserZakToken))
        {
            _logger.Error("JoinOneTimeLinkZoom: HostJoin section has no PoolUserZakToken");
            return false;
        }

        var account = _authService?.LoggedInStandardOrParentAccount;
        if (account?.Device is null)
        {
            _logger.Error("JoinOneTimeLinkZoom: no logged-in account/device - cannot determine local user name + deviceId");
            return false;
        }

        // The local alias and device id identify this user in the started meeting.
        var localUserName = account.Device.Alias;
        var localDeviceId = account.Device.Id;

        // MeetingNumber is passed on in its string form.
        var meetingNumber = host.MeetingNumber.ToString();

        return await _zoomVideoService.StartMeetingAsHost(
            meetingNumber,
            host.PoolUserZakToken,
            localUserName,
            localDeviceId,
            caseClientId,
            host.Passcode);
    }

    /// <summary>
    /// Shared end point of every dial path. The steps run in this order: empty check, alert check
    /// (which may prompt and narrow the list), already-in-call check, popup and ring tone, timer
    /// and status, then the service request. A null or empty list returns before any prompt or
    /// sound.
    /// </summary>
    public async void Dial(List<Contact> contacts, bool isAudioOnlyCall, string caseClientId = null)
    {
        if (contacts == null || contacts.Count == 0)
        {
            return;
        }

        var (contactsHaveEnabledAlerts, availableContacts) = await CheckContactsHaveEnabledAlerts(contacts);
        if (!contactsHaveEnabledAlerts)
        {
            return;
        }

        // availableContacts is set only when some, but not all, contacts had alerts disabled and
        // Yes was clicked; otherwise the original list stays. For example, A, B and C with B
        // disabled and Yes clicked leaves A and C.
        contacts = availableContacts ?? contacts;

        // If we have already called the device, present a message and don't do anything
        if (_zoomVideoService.IsAlreadyInCall(contacts))
        {
            AddStatus(Status.Ids.AlreadyInCallWith);
            return;
        }

        // Minimize Any Cases
        if (caseClientId != null)
        {
            var caseWindow = CaseListControl.GetCaseWindowByCaseClientId(caseClientId);
            // The case window for this dial is minimized if it is found; an unknown case id is
            // ignored.
            if (caseWindow != null) caseWindow.WindowState = WindowState.Minimized;
        }

        // Show outgoing calling window
        VideoContainerControl.ShowOutgoingCallWindow(contacts);

        // Start calling sound
        PlaySound(SoundType.RingOut);

        // Any contact with a phone number or email makes this an SMS/email call, which selects the
        // server timeout and the CallingSMS status. The flag is also stored for the later
        // ZoomMeetingStarted status.
        var isSmsOrEmailCall = ContactsContainSmsOrEmailDestinations(contacts);
        _isSmsOrEmailCall = isSmsOrEmailCall;
        StartZoomCallNotificationTimer(true, isSmsOrEmailCall);
        AddStatus(isSmsOrEmailCall ? Status.Ids.CallingSMS : Status.Ids.CallingDevices);

        var zoomParticipants = new List<ZoomParticipant>();
        foreach (var contact in contacts)
        {
            if (contact == null) continue;
            var participant = new ZoomParticipant
            {
                Name = contact.Name,
                Sms = contact.PhoneNumber,
                Email = contact.EmailAddress,
                SipAddress = contact.SipAddress
            };
            // Only device ids above zero and -1 are forwarded. Synthetic SMS and email ids, and 0,
            // leave the participant's DeviceId unset.
            if ((contact.DeviceId > 0) ||
               (contact.DeviceId == -1))
            {
                participant.DeviceId = contact.DeviceId;
            }

            zoomParticipants.Add(participant);
        }

        // If a meeting is already running, the participants are added to it and the outgoing
        // window gets a dismiss button; otherwise a new meeting starts with the audio-only flag
        // and case id.
        if (_zoomVideoService.IsInMeeting())
        {
            if (_zoomVideoService.IsInMeeting())
            {
                VideoContainerControl.ShowOutgoingCallWindowDismissButton();
            }

            _zoomVideoService?.AddToZoomMeetingAsync(zoomParticipants);
        }
        else
        {
            await _zoomVideoService.StartZoomMeeting(zoomParticipants, isAudioOnlyCall, caseClientId);
        }
    }

    /// <summary>
    /// Returns a pair: whether to proceed, and the narrowed list. It proceeds when every returned
    /// status has alerts enabled. A null status list gives (false, null), so Dial stops without a
    /// prompt. Contacts are matched to disabled statuses by device id, and contacts with no status
    /// entry count as callable. If the disabled entries match no contact, the result stays false
    /// with no prompt.
    /// </summary>
    private async Task<(bool, List<Contact>)> CheckContactsHaveEnabledAlerts(List<Contact> contacts)
    {
        var deviceIds = contacts.Select(x => x.DeviceId).ToList();
        var devicesAlertsStatus = await _alertManager.GetDeviceAlertsStatus(deviceIds);

        List<Contact> availableContacts = null;
        var contactsHaveEnabledAlerts = devicesAlertsStatus != null && devicesAlertsStatus.All(x => x.AreAlertsEnabled);

        if (!contactsHaveEnabledAlerts && devicesAlertsStatus != null)
        {
            var contactsWithoutEnabledAlerts = contacts.Join(
                devicesAlertsStatus.Where(x => !x.AreAlertsEnabled),
                contact => contact.DeviceId,
                device => device.DeviceId,
                (contact, device) => contact).ToList();

            if (contactsWithoutEnabledAlerts.Any())
            {
                string msg;
                // When every contact is disabled, the prompt shows only Yes and the result stays
                // false whatever is clicked. Otherwise No is offered too, and Yes proceeds with
                // the remaining contacts.
                var allContactsHaveDisabledAlerts = contactsWithoutEnabledAlerts.Count == contacts.Count;
                if (allContactsHaveDisabledAlerts)
                {
                    msg = string.Format(ALL_CONTACTS_DISABLED_ALERTS_MSG, string.Join(", ", contactsWithoutEnabledAlerts.Select(c => c.DisplayName)));
                }
                else
                {
                    availableContacts = contacts.Except(contactsWithoutEnabledAlerts).ToList();
                    var availableContactsNames = string.Join(", ", availableContacts.Select(c => c.DisplayName));
                    msg = string.Format(SOME_CONTACTS_DISABLED_ALERTS_MSG, string.Join(", ", contactsWithoutEnabledAlerts.Select(c => c.DisplayName)), availableContactsNames);
                }

                // If a prompt from an earlier check is still open, no new prompt appears and the
                // result stays false, so this dial is dropped.
                if (_contactIsUnavailablePrompt == null || _contactIsUnavailablePrompt.IsClosed)
                {
                    _contactIsUnavailablePrompt = new PromptWindow
                    {
                        Owner = _mainWindow,
                        Title = MULTIPLE_DISABLED_ALERTS_POPUP_TITLE,
                        Text = msg,
                        Image = DISABLED_ALERTS_POPUP_IMG,
                        ShowYesButton = true,
                        ShowNoButton = !allContactsHaveDisabledAlerts
                    };

                    _contactIsUnavailablePrompt.ShowDialog();

                    contactsHaveEnabledAlerts = _contactIsUnavailablePrompt.WasYesButtonClicked && !allContactsHaveDisabledAlerts;
                }
            }
        }

        return (contactsHaveEnabledAlerts, availableContacts);
    }

    /// <summary>
    /// Single-contact check used by AskToJoin. A null or empty status list counts as disabled,
    /// because only an explicit true passes. The prompt offers only OK, and the result is false
    /// either way.
    /// </summary>
    private async Task<bool> CheckContactHasEnabledAlerts(Contact contact)
    {
        var devicesAlertsStatus = await _alertManager.GetDeviceAlertsStatus(new List<int> { contact.DeviceId });
        var contactHasAlertsEnabled = devicesAlertsStatus?.FirstOrDefault()?.AreAlertsEnabled == true;
        if (!contactHasAlertsEnabled)
        {
            var msg = string.Format(ALL_CONTACTS_DISABLED_ALERTS_MSG, contact.DisplayName);
            if (_contactIsUnavailablePrompt == null || _contactIsUnavailablePrompt.IsClosed)
            {
                _contactIsUnavailablePrompt = new PromptWindow
                {
                    Owner = _mainWindow,
                    Title = DISABLED_ALERTS_POPUP_TITLE,
                    Text = msg,
                    Image = DISABLED_ALERTS_POPUP_IMG,
                    ShowOkButton = true,
                    ShowCancelButton = false
                };

                _contactIsUnavailablePrompt.ShowDialog();
            }
        }

        return contactHasAlertsEnabled;
    }

    public void AddStatus(Status.Ids statusId)
    {
        // Every status message in this class goes through the global StatusManager.
        Globals.StatusManager.AddStatus(statusId);
    }

    public IZoomVideoService GetZoomVideoService()
    {
        return _zoomVideoService;
    }

    // CALLS HISTORY ******************************************************************
    private CallHistoryItem _callHistoryItem;

    private void StartCallHistoryItem(Meeting meeting)
    {
        // A null meeting leaves the previously opened item in place.
        if (meeting == null) return;

        // The item records direction, local caller name and start time. The loop below adds each
        // remote participant's device id for calling back.
        _callHistoryItem = new()
        {
            Guid = Guid.NewGuid(),
            Direction = meeting.Direction,
            LocalCallerName = meeting.LocalParticipant?.Name,
            StartTime = DateTime.Now,
        };

        // Builds a comma-separated remote name. For example, participants A, B and C give "A, B,
        // C", with no separator after the last one. Participants without a device id still add
        // their name.
        for (int i = 0; i < meeting.RemoteParticipants.Count; i += 1)
        {
            var participant = meeting.RemoteParticipants[i];
            if (participant.DeviceId != null)
            {
                _callHistoryItem.CallBackDeviceIds.Add(participant.DeviceId.Value);
            }
            _callHistoryItem.RemoteCallerName += participant.Name;
            if (i < meeting.RemoteParticipants.Count - 1)
            {
                _callHistoryItem.RemoteCallerName += ", ";
            }
        }
    }

    private void CompleteCallHistoryItem(Meeting meeting)
    {
        // Returns early only if no item has been opened since construction; the meeting argument
        // is not read.
        if (_callHistoryItem == null) return;

        _callHistoryItem.EndTime = DateTime.Now;

        if (CompletedCallHistoryItem != null)
        {
            // The finished item is posted to the UI thread. The field keeps pointing at it until
            // the next StartCallHistoryItem.
            _uiDispatcher.BeginInvoke(CompletedCallHistoryItem, _callHistoryItem);
        }

        // Cancel call hung local state if hangup was in blinking state
        VideoContainerControl?.BlinkHangUpButton(false);
    }

    #region SMS/Email
    private bool ContactsContainSmsOrEmailDestinations(List<Contact> contacts)
    {
        // A null list counts as no SMS or email; device contacts from Contact.From also count if
        // they carry a phone number or email.
        if (contacts == null) return false;

        return contacts.Any(c => !string.IsNullOrEmpty(c.PhoneNumber) ||
                                 !string.IsNullOrEmpty(c.EmailAddress));
    }
    #endregion

    // NOTIFICATION TIMER *************************************************************
    // Call Notification timer
    private void StartZoomCallNotificationTimer(bool start, bool smsCalling = false)
    {
        // A false start always stops the timer. A true start does nothing while the timer runs.
        // Otherwise SMS/email calls use the server's SmsOrEmailCallTimeoutInSeconds, where 0 or
        // less starts no timer at all, and other calls use 60 seconds.
        if (start)
        {
            if (_zoomCallNotificationTimer?.IsStarted() == false)
            {
                if (smsCalling)
                {
                    var timeout = _serverSettingsService.SmsOrEmailCallTimeoutInSeconds;
                    if (timeout > 0)
                    {
                        _zoomCallNotificationTimer?.StartTimer(timeout);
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
    /// Runs when a call went unanswered. It closes both popups, marks an outgoing call as rejected
    /// or clears the incoming-call status, plays the disconnect tone, and leaves the meeting only
    /// for an outgoing call that is not yet a conference. Finally it stops the timer.
    /// </summary>
    private void _zoomCallNotificationTimer_Tick()
    {
        // Close window
        VideoContainerControl.CloseIncomingCallWindow();
        VideoContainerControl.CloseOutgoingCallWindow();

        // Status update
        if (_zoomVideoService?.GetCallDirection() == History.CallDirection.Outgoing)
        {
            AddStatus(Status.Ids.OutgoingCallRejected);
        }
        else
        {
            Globals.StatusManager.RemoveStatus(Status.Ids.IncomingCall);
        }

        // External calling sound
        PlaySound(SoundType.Disconnected);

        if (_zoomVideoService?.GetCallDirection() == History.CallDirection.Outgoing &&
            !_zoomVideoService.IsInConference())
        {
            _zoomVideoService.LeaveZoomMeetingAsync();
        }

        // Stop timer
        StartZoomCallNotificationTimer(false);
    }

    // SOUND **************************************************************************
    private bool PlaySound(SoundType soundType)
    {
        string path;
        var loop = false;

        // Picks the wave path from the audio settings and whether to loop. Ring tones loop until
        // another sound or Stop takes over the player. Returns false when no sound was started.
        switch (soundType)
        {
            case SoundType.RingOut:
                {
                    // In EnableXpCompatibilityAudioMode no ring-out tone is played, and the
                    // current sound is left as it is.
                    if (_settings.Audio.EnableXpCompatibilityAudioMode) return false;
                    path = _settings.Audio.RingOutWavPath;
                    loop = true;
                    break;
                }

            case SoundType.Disconnected:
                // In that mode the disconnect case stops the current sound instead of playing a
                // tone.
                if (_settings.Audio.EnableXpCompatibilityAudioMode)
                {
                    StopPlayingSound();
                    return false;
                }
                path = _settings.Audio.DisconnectedWavPath;
                break;

            case SoundType.Connected:
                {
                    path = _settings.Audio.ConnectedWavPath;
                    break;
                }

            case SoundType.RingIn:
                {
                    path = _settings.Audio.RingToneWavPath;
                    loop = true;
                    break;
                }

            default:
                return false;
        }
        return PlaySound(path, loop);
    }

    /// <summary>
    /// One player serves every sound, so each new sound takes over from the one before it.
    /// </summary>
    private readonly System.Media.SoundPlayer _soundPlayer = new();

    private bool PlaySound(string path, bool loop)
    {
        // An empty path or missing file returns false and leaves the current sound playing; load
        // and play errors are logged and also return false.
        if (string.IsNullOrEmpty(path) ||
            !System.IO.File.Exists(path)) return false;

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
        catch (Exception ex)
        {
            _logger.Error("Cannot play sound " + ex.Message);
            return false;
        }
    }

    private void StopPlayingSound()
    {
        _soundPlayer.Stop();
    }

    //SETTINGS ************************************************************************

    public void ShowFullScreenVideo(VideoControl videoControl)
    {
        // The control is removed from the container before it is added to the full-screen window,
        // since a WPF element can have only one parent at a time.
        VideoContainerControl.RemoveVideoControl(videoControl);

        _fullScreenVideoWindow?.Close();
        _fullScreenVideoWindow = new();
        _fullScreenVideoWindow.AddVideoControl(videoControl);
        _fullScreenVideoWindow.VideoContainerControl = VideoContainerControl;
        // The window is owned by the window that hosts the container control.
        _fullScreenVideoWindow.Owner = Window.GetWindow(VideoContainerControl);
        _fullScreenVideoWindow.Show();
    }

    public void ExitFullScreenVideo(VideoControl videoControl)
    {
        // The full-screen window is hidden, not closed; the next ShowFullScreenVideo closes it
        // before creating a new one.
        _fullScreenVideoWindow?.RemoveZoomVideoControl();
        _fullScreenVideoWindow?.Hide();
        VideoContainerControl.AddVideoControl(videoControl);
    }

    public void SwitchLocalCamera()
    {
        _zoomVideoService.SwitchLocalCameraAsync();
    }

    public void SetAudioMode(AudioSettings.Mode mode)
    {
        _zoomVideoService.SetAudioModeAsync(mode);
    }

    private void _zoomVideoService_LoadDevicesCompleted(LoadDevicesCompletedArgs args)
    {
        // The speaker and mic lists in the global settings are replaced in full, while video
        // devices are merged so that existing entries keep their identity.
        Globals.Settings.Audio.SpeakerDevices.Clear();
        foreach (var device in args.SpeakerDevices)
        {
            Globals.Settings.Audio.SpeakerDevices.Add(device);
        }

        Globals.Settings.Audio.MicDevices.Clear();
        foreach (var device in args.MicDevices)
        {
            Globals.Settings.Audio.MicDevices.Add(device);
        }

        MergeVideoDevices(args.VideoDevices);
    }

    /// <summary>
    /// Matches devices by HardwareId. A known device is updated and marked Exists; a new one is
    /// marked Exists and appended. Entries missing from the incoming list are neither removed nor
    /// changed here.
    /// </summary>
    private void MergeVideoDevices(List<Zoom.Device> existingDevices)
    {
        foreach (var device in existingDevices)
        {
            var originalDevice = Globals.Settings.Video.Devices.FirstOrDefault(d => d.HardwareId == device.HardwareId);
            if (originalDevice != null)
            {
                originalDevice.Update(device);
                originalDevice.Exists = true;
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

    private void _zoomVideoService_MuteMicCompleted(bool muted)
    {
        // After a mute change the mic level is read again, and the value comes back through
        // GetMicLevelCompleted.
        VideoContainerControl.UpdateMicMuted(muted);
        GetMicLevel();
    }

    private void _zoomVideoService_MuteSpeakerCompleted(bool muted)
    {
        // After a mute change the speaker volume is read again, and the value comes back through
        // GetSpeakerVolumeCompleted.
        VideoContainerControl.UpdateSpeakerMuted(muted);
        GetSpeakerVolume();
    }

    private void _zoomVideoService_ReleasedDevices()
    {
        ReleasedDevices?.Invoke();
    }

    private void _zoomVideoService_RecordingVideo(VideoRecordingType recordingType)
    {
        VideoContainerControl.ShowRecordingIndicator(recordingType);
    }

    //USER COMMANDS *******************************************************************
    public void ExecuteCameraImCommand(ImCommand command) { }

    public void SendIm(ImCommand command) { }
    public void SendIm(string message) { }

    public bool IsMicMuted()
    {
        return _zoomVideoService.IsMicMuted();
    }

    public void SetMicLevel(int level)
    {
        // The applied level comes back through SetMicLevelCompleted, which updates the container
        // control.
        _zoomVideoService.SetMicLevelAsync(level);
    }

    public void MuteMic(bool mute)
    {
        _zoomVideoService.MuteMicAsync(mute);
    }

    public void Uninitialize(bool isClosing = false)
    {
        _zoomVideoService.UniInitialize(isClosing);
    }

    public void AcquireDevices()
    {
        _zoomVideoService.AcquireZoomDevicesAsync();
    }

    public void OnUsbDevicesChanged() { }

    public void ApplySettingsWithoutRestart(ChangedSettings changedSettings)
    {
        _zoomVideoService.InitializeZoomSettings(changedSettings);
    }

    //STATE CHANGES *********************************************************************

    public void Hold(bool hold) { }

    /// <summary>
    /// Two-step hang-up. The first press during an active meeting only shows PressTwiceToHangUp and
    /// blinks the button. A press while the button blinks, or any press with no meeting, hangs up
    /// at once. CompleteCallHistoryItem clears the blinking when the call ends.
    /// </summary>
    public void HangUp(bool isHangUpBlinking)
    {
        // A second hangup click sets the call as hung up.
        // This is a timeout mechanism to handle the case where,
        // for one reason or another (i.e. network issue), the user does not receive a clear response
        if (!isHangUpBlinking && IsCallActive())
        {
            Globals.StatusManager.AddStatus(Status.Ids.PressTwiceToHangUp);
            VideoContainerControl.BlinkHangUpButton(true);
        }
        else
        {
            HangUp();
        }
    }

    private bool IsCallActive()
    {
        // A call counts as active only while the service reports being in a meeting.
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

    public void SetSpeakerVolume(int volume)
    {
        // The applied volume comes back through SetSpeakerVolumeCompleted, which updates the
        // container control.
        _zoomVideoService.SetSpeakerVolumeAsync(volume);
    }


    public void MuteSpeaker(bool mute)
    {
        _zoomVideoService.MuteSpeakerAsync(mute);
    }

    public void GetSpeakerVolume()
    {
        // The request is not awaited; the volume arrives through GetSpeakerVolumeCompleted and
        // updates the container control.
        _zoomVideoService.GetSpeakerVolumeAsync();
    }

    public void GetMicLevel()
    {
        // The request is not awaited; the level arrives through GetMicLevelCompleted and updates
        // the container control.
        _zoomVideoService.GetMicLevelAsync();
    }
}
