/*
 * Drives the call button of a case window. With a single call option it starts that option at
 * once; with several it shows a menu. A chosen option then dials, opens a contacts menu, asks
 * whether to make an audio or video call, or starts a one-time-link Zoom meeting through the case
 * service. The constructor subscribes to four video-service meeting events, and Unsubscribe
 * removes them. The meeting handlers ignore meetings of other cases and record start, stop, join
 * and leave as video-call case events, with the template's started or ended events added after
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Telranor.eNet.Video.Contacts;
using Telranor.eNet.Video.Zoom;
using Telranor.eNet.Windows;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using Telranor.Utilities;
using Newtonsoft.Json.Linq;
using CaseEvent = Telranor.eNet.Workflow.Database.Entities.CaseEvent;
using VideoCallEvent = Telranor.eNet.Workflow.Database.Entities.VideoCallEvent;
using VideoCallEventDestination = Telranor.eNet.Workflow.Database.Entities.VideoCallEventDestination;

namespace Telranor.eNet.Workflow.Controls.Calls
{
    /// <summary>
    /// Start call controller
    /// </summary>
    public class StartCall
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Gives access to the case, the services and the case window; every call path and event
        /// handler goes through it.
        /// </summary>
        private readonly TemplateControl _templateControl;

        /// <summary>0 = no OTL Zoom in flight, 1 = one in flight. Guards the menu-click events.</summary>
        private int _otlExecuteInProgress;

        /// <summary>
        /// Kept so that a second click on the call button closes the open menu instead of opening
        /// another.
        /// </summary>
        private MenuItemsWindow _callInfoMenuItemsWindow;
        /// <summary>
        /// Held in a field so the cancel handler can reach the prompt it belongs to.
        /// </summary>
        private PromptWindow _callTypePrompt;

        public OnCallStarted OnCallStarted { get; set; }

        public OnCallEnded OnCallEnded { get; set; }

        /// <summary>
        /// ShowCallInfoMenu removes entries from this list in place, so a removal lasts for every
        /// later click on the same instance.
        /// </summary>
        public List<CallInfo> CallInfos { get; set; }

        /// <summary>
        /// StartCall
        /// </summary>
        /// <param name="templateControl"></param>
        /// <returns></returns>
        public StartCall(TemplateControl templateControl)
        {
            // Every constructed instance listens to meeting events from here on until Unsubscribe
            // is called; FromJson also creates instances through this constructor.
            _templateControl = templateControl;
            _templateControl.VideoService.MeetingConnecting += OnMeetingConnecting;
            _templateControl.VideoService.MeetingEnded += OnMeetingEnded;
            _templateControl.VideoService.UserJoinedMeeting += OnUserJoinedMeeting;
            _templateControl.VideoService.UserLeftMeeting += OnUserLeftMeeting;
        }

        /// <summary>
        /// StartCall
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="templateControl"></param>
        /// <returns></returns>
        public static StartCall FromJson(JToken parent, TemplateControl templateControl)
        {
            // A missing startCall key returns null before any instance is built, so templates
            // without calls make no event subscriptions.
            var child = parent?["startCall"];
            if (child == null)
            {
                return null;
            }

            return new StartCall(templateControl)
            {
                OnCallStarted = OnCallStarted.FromJson(child, templateControl),
                OnCallEnded = OnCallEnded.FromJson(child, templateControl),
                CallInfos = child.ParseArray("callInfos", CallInfo.FromJson, templateControl)
            };
        }

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="buttonTopLeft"></param>
        public void Execute(Point buttonTopLeft)
        {
            // One option runs immediately with no menu. Two or more options show the menu anchored
            // at the button. An empty list does nothing.
            if (CallInfos.Count == 1)
            {
                MenuItemClicked(CallInfos[0]);
            }
            else if (CallInfos.Count > 0)
            {
                ShowCallInfoMenu(buttonTopLeft);
            }
        }

        /// <summary>ShowCallInfoMenu</summary>
        /// <param name="buttonTopLeft"></param>
        private void ShowCallInfoMenu(Point buttonTopLeft)
        {
            // The menu works as a toggle: a new window is built when none exists or the last one
            // has closed; otherwise the open window is closed.
            if (_callInfoMenuItemsWindow == null || _callInfoMenuItemsWindow.IsClosed)
            {
                // This check runs only while a new menu is being built. RemoveAll changes
                // CallInfos itself, so a removed option stays removed. If one option remains,
                // later clicks take the direct single-option path in Execute.
                if (_templateControl.Case.CreatedByDeviceId == _templateControl.AuthService.LoggedInStandardOrParentAccount.Device.Id)
                {
                    // Remove "Call {CaseCreator}" as menu item
                    // since device is the case creator
                    CallInfos.RemoveAll(ci => ci.Destinations.Any(d => d.Source == "CaseCreator"));
                }

                // In each item title, {CaseCreator} is replaced with the creator's display name.
                // The icon depends on the type: Ask gets the audio/video icon, Audio gets the
                // phone icon, and any other type gets the camera icon.
                _callInfoMenuItemsWindow = new MenuItemsWindow(MenuItem.From(
                    CallInfos,
                    (callInfo) => callInfo.Title.Contains("{CaseCreator}") ?
                        callInfo.Title.Replace("{CaseCreator}", _templateControl.GetDisplayNameByDeviceId(_templateControl.Case.CreatedByDeviceId)) : callInfo.Title,
                    (callInfo) => callInfo.Type == CallType.Ask ? "/Resources/Buttons/HighResImages/audio_video_gray_64x64_96dpi.png" :
                        callInfo.Type == CallType.Audio ? "/Resources/Buttons/HighResImages/call_gray_64x64.png" :
                        "/Resources/Buttons/HighResImages/video_camera_gray_64x64.png"
                ), true, true)
                {
                    Owner = _templateControl.CaseWindow,
                    Title = "Call",
                    OpenUpwards = true,
                    Position = buttonTopLeft
                };

                // Menu clicks go to the same MenuItemClicked that the single-option path calls
                // directly.
                _callInfoMenuItemsWindow.MenuItemClicked += MenuItemClicked;
                _callInfoMenuItemsWindow.Show();
            }
            else
            {
                _callInfoMenuItemsWindow.Close();
            }
        }

        /// <summary>
        /// Returns a user-facing reason when the lone OTL Zoom button cannot execute, or
        /// null when execution may proceed.
        ///
        /// Returning a non-null string lets the caller surface its own modal prompt,
        /// avoiding a duplicate dialog from ExecuteOneTimeLinkZoomAsync's internal preflight.
        /// </summary>
        public string GetSingleCallInfoPreflightRefusalReason()
        {
            // A refusal is given only when there is exactly one option, matching the case where
            // Execute skips the menu. A null single entry also gives no refusal.
            if (CallInfos == null || CallInfos.Count != 1)
            {
                return null;
            }

            CallInfo callInfo = CallInfos[0];
            if (callInfo == null)
            {
                return null;
            }

            // Uses the same ServerId <= 0 test as ExecuteOneTimeLinkZoomAsync and the same text as
            // ShowPreCaseErrorPrompt, so a caller that shows this reason matches the internal
            // prompt.
            if (callInfo.IsOneTimeLinkZoom && _templateControl.Case.ServerId <= 0)
            {
                return "Open the case first. The conference cannot start until the case has been opened.";
            }

            return null;
        }

        /// <summary>MenuItemClicked</summary>
        /// <param name="itemContent"></param>
        private void MenuItemClicked(object itemContent)
        {
            // Menu items carry their CallInfo as content; any other content is ignored.
            if (!(itemContent is CallInfo callInfo))
            {
                return;
            }

            // OTL branch -> async fire-and-forget.
            if (callInfo.IsOneTimeLinkZoom)
            {
                // The task is discarded. ExecuteOneTimeLinkZoomAsync catches and logs exceptions
                // from its main body itself.
                _ = ExecuteOneTimeLinkZoomAsync(callInfo);
                return;
            }

            // Existing audio/video behaviour.
            if (callInfo.Type == CallType.Ask)
            {
                // The bool returned by the modal prompt is discarded; the user's choice takes
                // effect through the prompt's button handlers.
                _ = ShowCallTypePrompt(callInfo);
            }
            else
            {
                // The Audio type makes an audio call; every other type that is not Ask makes a
                // video call.
                Execute(callInfo, callInfo.Type == CallType.Audio);
            }
        }

        /// <summary>
        /// ExecuteOneTimeLinkZoomAsync
        ///
        /// Runs on the UI thread (called from <see cref="MenuItemClicked"/>). Every
        /// downstream consumer of StartOneTimeLinkZoomAsync's result calls into UI
        /// singletons (segment editor + Zoom SDK), so we MUST NOT switch to a thread-pool
        /// continuation with .ConfigureAwait(false) until those handoffs are explicitly
        /// marshaled.
        ///
        /// _otlExecuteInProgress flag: if the menu ever produces two clicks while one
        /// execution is still running, we refuse the second one.
        /// </summary>
        private async System.Threading.Tasks.Task ExecuteOneTimeLinkZoomAsync(CallInfo callInfo)
        {
            // Atomically changes the flag from 0 to 1. If it was already 1, another run is active
            // and this click is dropped. From the try onward, the finally block resets the flag to
            // 0 on every exit, including the early returns.
            if (Interlocked.CompareExchange(ref _otlExecuteInProgress, 1, 0) != 0)
            {
                _logger.Warn("ExecuteOneTimeLinkZoomAsync: ignored - already in progress for '" + callInfo.Title + "'");
                return;
            }

            try
            {
                // Defence-in-depth guard: warnings fire at template load time from
                // CallInfo.FromJson. This check is the runtime backstop.
                if (callInfo.IsInvalid)
                {
                    _logger.Error(
                        "ExecuteOneTimeLinkZoomAsync: refusing to execute - callInfo '" + callInfo.Title +
                        "' is invalid (template misuse; see parse-time error logs for the specific " +
                        "validation that failed)");
                    return;
                }

                // ServerId is read once, so the check, the log and the request all use the same
                // value. Zero or below shows the user a prompt instead of calling the case
                // service.
                int serverCaseId = _templateControl.Case.ServerId;
                if (serverCaseId <= 0)
                {
                    _logger.Error(
                        $"ExecuteOneTimeLinkZoomAsync: refusing to execute - Case.ServerId={serverCaseId} (the case must be uploaded via Notify before the OTL Zoom endpoint can be called)");
                    ShowPreCaseErrorPrompt(callInfo.Title);
                    return;
                }

                _logger.Info($"ExecuteOneTimeLinkZoomAsync: starting OTL Zoom for case ServerId={serverCaseId}, callInfo='{callInfo.Title}'");

                OneTimeLinkZoomStartResult result =
                    await _templateControl.CaseService.StartOneTimeLinkZoomAsync(serverCaseId);

                // A null result or a non-zero error code is logged and ends the run without
                // joining. An Error object with code 0 counts as success.
                if (result == null)
                {
                    _logger.Error($"ExecuteOneTimeLinkZoomAsync: orchestrator returned null response for case {serverCaseId} (HTTP failure or deserialization error - check midatra.log)");
                    return;
                }

                if (result.Error != null && result.Error.Code != 0)
                {
                    _logger.Error($"ExecuteOneTimeLinkZoomAsync: orchestrator failed for case {serverCaseId} - errorCode={result.Error.Code}, msg={result.Error.Message ?? "(null)"}");
                    return;
                }

                _logger.Info($"ExecuteOneTimeLinkZoomAsync: orchestrator returned for case {serverCaseId} - hostJoin={(result.HostJoin != null ? "present" : "NULL")}, zoom.meetingNumber={result.Zoom?.MeetingNumber}, otl.url={(string.IsNullOrEmpty(result.OneTimeLink?.Url) ? "NULL" : "present")}");

                // Passes the case's client id, the same id that IsMeetingForThisCase compares
                // meetings against. A false return is only logged.
                if (!await _templateControl.VideoService.JoinOneTimeLinkZoom(result, _templateControl.Case.ClientId))
                {
                    _logger.Error($"ExecuteOneTimeLinkZoomAsync: VideoService.JoinOneTimeLinkZoom returned false for case {serverCaseId}");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than rethrown, because MenuItemClicked discards the
                // returned task.
                _logger.Error(ex, "ExecuteOneTimeLinkZoomAsync: unhandled exception starting OTL Zoom for '" + callInfo.Title + "'");
            }
            finally
            {
                Interlocked.Exchange(ref _otlExecuteInProgress, 0);
            }
        }

        /// <summary>ShowPreCaseErrorPrompt</summary>
        /// <param name="callInfoTitle"></param>
        private void ShowPreCaseErrorPrompt(string callInfoTitle)
        {
            try
            {
                // Shown with Show, which does not block, so this method returns without waiting
                // for the user to press OK.
                var prompt = new PromptWindow
                {
                    Owner = _templateControl.CaseWindow,
                    Title = callInfoTitle,
                    MinWidth = 400,
                    Image = "/Resources/Buttons/HighResImages/error_gray_64x64.png",
                    Text = "Open the case first. The conference cannot start until the case has been opened.",
                    ShowOkButton = true
                };

                prompt.Show();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "ShowPreCaseErrorPrompt: failed to display error prompt");
            }
        }

        /// <summary>ShowCallTypePrompt</summary>
        /// <param name="callInfo"></param>
        private bool ShowCallTypePrompt(CallInfo callInfo)
        {
            // The Yes button starts a video call and the No button an audio call, through the
            // handlers below. The prompt does not reactivate its owner on close unless Cancel is
            // pressed.
            _callTypePrompt = new PromptWindow
            {
                Owner = _templateControl.CaseWindow,
                Title = "Call",
                MinWidth = 400,
                Image = "/Resources/Buttons/HighResImages/call_gray_64x64_96dpi.png",
                Text = "Select call type:",
                ShowYesButton = true,
                ShowNoButton = true,
                YesButtonImage = "/Resources/Buttons/HighResImages/video_camera_gray_64x64.png",
                NoButtonImage = "/Resources/Buttons/HighResImages/call_gray_64x64.png",
                YesButtonText = "Video Call",
                NoButtonText = "Audio Call",
                ShowCancelButton = true,
                ActivateOwnerOnClose = false
            };

            _callTypePrompt.YesButtonClicked += (sender, args) => Execute(callInfo, false);
            _callTypePrompt.NoButtonClicked += (sender, args) => Execute(callInfo, true);
            _callTypePrompt.CancelButtonClicked += (sender, args) =>
            {
                // Only Cancel sets the prompt to reactivate the case window when it closes; Yes
                // and No leave that setting off.
                _callTypePrompt.ActivateOwnerOnClose = true;
            };

            // ShowDialog blocks until the prompt closes; this returns true only when the dialog
            // result is true.
            return _callTypePrompt.ShowDialog() == true;
        }

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="callInfo"></param>
        /// <param name="isAudioCall"></param>
        private void Execute(CallInfo callInfo, bool isAudioCall)
        {
            // Destinations are converted to device ids up front, because both the contacts menu
            // and the direct dial need them.
            List<int> destinationDeviceIds = Destination.ToDeviceIds(callInfo.Destinations);
            if (callInfo.ShowContactsMenu)
            {
                // Any destinations switch the mode to a conference call, whatever the audio/video
                // choice; an empty list keeps the single-call mode. For example, two destinations
                // with isAudioCall true still open in ConferenceCall mode.
                ContactMenuMode mode = (isAudioCall) ? ContactMenuMode.SingleAudioCall : ContactMenuMode.SingleVideoCall;
                if (callInfo.Destinations.Count > 0)
                {
                    mode = ContactMenuMode.ConferenceCall;
                }

                // The menu is placed at the case window's top-left corner in screen coordinates,
                // passed through Dpi.Scale.
                Point p = Dpi.Scale(_templateControl.CaseWindow.PointToScreen(new Point(0,0)));
                _templateControl.VideoService.ShowContactsMenu(
                    _templateControl.CaseWindow,
                    p,
                    mode,
                    destinationDeviceIds,
                    _templateControl.Case.ClientId);
            }
            else
            {
                // Without the contacts menu, the destination devices are dialled directly.
                _templateControl.VideoService.Dial(destinationDeviceIds, isAudioCall, _templateControl.Case.ClientId);
            }
        }

        /// <summary>
        /// Meetings of other cases are ignored. The start event is added before OnCallStarted's
        /// events; when OnCallStarted is null, null is passed to AddEventsAsync.
        /// </summary>
        private async void OnMeetingConnecting(Meeting meeting)
        {
            if (IsMeetingForThisCase(meeting))
            {
                await _templateControl.AddEventAsync(ToCaseEvent(EventSubTypeId.Start, meeting));
                await _templateControl.AddEventsAsync(OnCallStarted?.ToCaseEvents());
            }
        }

        private async void OnMeetingEnded(Meeting meeting)
        {
            if (IsMeetingForThisCase(meeting))
            {
                if (meeting.IsOneTimeLinkZoom)
                {
                    // Not awaited: the end request to the case service runs alongside the local
                    // events and logs its own failures, so the stop event is not held back by it.
                    FireOneTimeLinkZoomEndAsync(_templateControl.Case.ServerId);
                }
                await _templateControl.AddEventAsync(ToCaseEvent(EventSubTypeId.Stop, meeting));
                await _templateControl.AddEventsAsync(OnCallEnded?.ToCaseEvents());
            }
        }

        /// <summary>
        /// Tell the orchestrator the OTL meeting is over. Called once per OTL meeting from
        /// <see cref="OnMeetingEnded"/>, on the UI thread before the local stop event is
        /// added to the case.
        ///
        /// The fire-and-forget shape is intentional: meeting end is fail-fast UI, and
        /// failures are only logged.
        /// </summary>
        private async System.Threading.Tasks.Task FireOneTimeLinkZoomEndAsync(int caseServerId)
        {
            try
            {
                // Without a positive server id no end request is sent, matching the check on the
                // start side.
                if (caseServerId <= 0)
                {
                    _logger.Warn($"FireOneTimeLinkZoomEndAsync: skipping - Case.ServerId={caseServerId}");
                    return;
                }

                OneTimeLinkZoomEndResult result = await _templateControl.CaseService.EndOneTimeLinkZoomAsync(caseServerId);

                // A null result or a non-zero error code is only logged as a warning; no retry or
                // user prompt follows.
                if (result == null)
                {
                    _logger.Warn($"FireOneTimeLinkZoomEndAsync: /end returned null for case {caseServerId} (server unreachable or deserialize failure)");
                    return;
                }

                if (result.Error != null && result.Error.Code != 0)
                {
                    _logger.Warn($"FireOneTimeLinkZoomEndAsync: /end errorCode={result.Error.Code} msg={result.Error.Message ?? "(null)"} for case {caseServerId}");
                    return;
                }

                _logger.Info($"FireOneTimeLinkZoomEndAsync: /end ack for case {caseServerId} - wasEnded={result.WasEnded}, realZoomMeetingEnded={result.RealZoomMeetingEnded}, meetingNumber={result.MeetingNumber}");
            }
            catch (Exception ex)
            {
                // Exceptions stay inside this method, because OnMeetingEnded does not observe the
                // returned task.
                _logger.Error(ex, $"FireOneTimeLinkZoomEndAsync: unhandled exception calling /end for case {caseServerId}");
            }
        }

        private async void OnUserJoinedMeeting(ZoomUser user, Meeting meeting, bool isAudioOnly)
        {
            if (IsMeetingForThisCase(meeting))
            {
                // isAudioOnly is recorded only for join events; ToCaseEvent leaves it null for the
                // other subtypes.
                await _templateControl.AddEventAsync(ToCaseEvent(EventSubTypeId.Join, meeting, user, isAudioOnly));
            }
        }

        private async void OnUserLeftMeeting(ZoomUser user, Meeting meeting)
        {
            if (IsMeetingForThisCase(meeting))
            {
                await _templateControl.AddEventAsync(ToCaseEvent(EventSubTypeId.Leave, meeting, user));
            }
        }

        /// <summary>
        /// Matches on the case's client id; every meeting handler returns without adding events
        /// when the meeting belongs to another case.
        /// </summary>
        private bool IsMeetingForThisCase(Meeting meeting)
        {
            return meeting.CaseClientId == _templateControl.Case.ClientId;
        }

        private CaseEvent ToCaseEvent(EventSubTypeId subtype, Meeting meeting, ZoomUser user = null, bool? isAudioOnly = null)
        {
            VideoCallEvent caseEvent = new VideoCallEvent
            {
                SubTypeId = subtype,
                IsAudioOnly = isAudioOnly,
                IsAlreadyApplied = true
            };

            // A meeting id that does not parse as a long leaves MeetingId at its default instead
            // of throwing.
            if (long.TryParse(meeting.Id, out long meetingId))
            {
                caseEvent.MeetingId = meetingId;
            }

            // Start events list every remote participant whose device id is known, and leave out
            // the rest. Other subtypes record at most the one user who joined or left.
            if (subtype == EventSubTypeId.Start)
            {
                caseEvent.Destinations = new List<VideoCallEventDestination>();
                foreach (ZoomParticipant participant in meeting.RemoteParticipants)
                {
                    if (participant.DeviceId != null)
                    {
                        caseEvent.Destinations.Add(new VideoCallEventDestination
                        {
                            DeviceId = (int)participant.DeviceId
                        });
                    }
                }
            }
            else if (user != null)
            {
                int deviceId = user.DeviceId;
                // A zero device id counts as unknown. The user's name is then found among the
                // remote participants by user id and looked up as a display name. If either step
                // fails, deviceId stays 0 and the event gets no destination.
                if (deviceId == 0)
                {
                    // Device id unknown: fall back to a name lookup when we can.
                    string name = meeting.RemoteParticipants
                        .FirstOrDefault(p => p.ZoomUserId == user.UserId)?.Name;

                    if (name != null)
                    {
                        deviceId = _templateControl.GetDeviceByDisplayName(name)?.Id ?? 0;
                    }
                }

                if (deviceId != 0)
                {
                    caseEvent.Destinations = new List<VideoCallEventDestination>
                    {
                        new VideoCallEventDestination { DeviceId = deviceId }
                    };
                }
            }

            return caseEvent;
        }

        /// <summary>
        /// Unsubscribe
        /// </summary>
        public void Unsubscribe()
        {
            // Removes the four handlers the constructor added. Until this runs, the video service
            // holds the instance and its handlers keep adding case events.
            _templateControl.VideoService.MeetingConnecting -= OnMeetingConnecting;
            _templateControl.VideoService.MeetingEnded -= OnMeetingEnded;
            _templateControl.VideoService.UserJoinedMeeting -= OnUserJoinedMeeting;
            _templateControl.VideoService.UserLeftMeeting -= OnUserLeftMeeting;
        }
    }
}
