/*
 * Keeps a queue of status messages for a status bar. Each new message is shown at once; a
 * one-second dispatcher timer then cycles through the queued messages of each type every three
 * seconds and counts down their lifetimes. AddStatus turns an id into a Status through
 * CreateStatus. That switch sets text, color, type, lifetime and log level, and can also remove
 * statuses the new one supersedes or start and stop the view model's connection timer, before the
 * new entry is queued. The tick handler advances a shared seconds counter and compares it with the
 * per-type refresh times that AddStatus and RefreshStatus set, then decrements lifetimes and drops
 * expired entries. General statuses and all other types rotate independently, each on its own
 * schedule; a type with nothing queued is blanked and its schedule parked at zero until a new
 * status of that type is added.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Drawing;
using System.Linq;
using NLog;

namespace Telranor.eNet
{
    /// <summary>
    /// Implements IStatusManager. The single _statuses list is the rotation queue for both status
    /// types, ordered so that the front entry of a type is the next one shown.
    /// </summary>
    public class StatusManager : IStatusManager
    {
        /// <summary>
        /// Shared logger that CreateStatus uses to record each status text at the level its switch
        /// case chose.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Seconds between a status being shown and the next rotation step for its type; a status
        /// shown at second 10 is followed by a refresh at second 13.
        /// </summary>
        private const uint STATUS_REFRESH_INTERVAL_IN_SECONDS = 3;

        /// <summary>
        /// Drives both rotation and lifetime countdown. Each tick counts as one second of
        /// _elapsedSeconds, so all timing here is measured in ticks.
        /// </summary>
        private DispatcherTimer _oneSecondTimer = new DispatcherTimer();

        StatusViewModel _statusViewModel;
        /// <summary>
        /// Statuses still in rotation. Only statuses with a nonzero Timeout are added, and order
        /// matters because RequeStatus moves each shown entry to the end.
        /// </summary>
        private List<Status> _statuses = new List<Status>();
        /// <summary>
        /// Ticks since construction. Starts at 0 and is incremented before any comparison, so it is
        /// at least 1 whenever a refresh time is checked.
        /// </summary>
        private uint _elapsedSeconds;
        /// <summary>
        /// Tick at which General statuses rotate next. 0 means no rotation is pending; it can never
        /// match, because _elapsedSeconds is already 1 or more at the first comparison.
        /// </summary>
        private uint _nextTimeToRefreshGeneralStatus;
        /// <summary>
        /// Same kind of schedule, used for every type other than General, which in the switch means
        /// Specific statuses.
        /// </summary>
        private uint _nextTimeToRefreshCallStatus;

        /// <summary>
        /// The timer starts right away, so ticks begin before any status exists; with both
        /// schedules at 0, early ticks only run the lifetime countdown on an empty list.
        /// </summary>
        public StatusManager(StatusViewModel statusViewModel)
        {
            _statusViewModel = statusViewModel;
            _oneSecondTimer.Tick += _oneSecondTimer_Tick;
            _oneSecondTimer.Interval = TimeSpan.FromSeconds(1);
            _oneSecondTimer.Start();
        }

        /// <summary>
        /// One-argument form that passes null, so CreateStatus keeps the text it sets for the id.
        /// </summary>
        public void AddStatus(Status.Ids statusId)
        {
            AddStatus(statusId, null);
        }

        /// <summary>
        /// Shows the status at once and schedules its type's next rotation step three seconds out.
        /// Timeout rules: 0 means shown once and never queued; -1 means queued until removed by id;
        /// a positive number is the count of ticks before it drops out. The side effects inside
        /// CreateStatus, such as removals and connection timer calls, happen even when the result
        /// has no text and is therefore neither shown nor queued.
        /// </summary>
        public void AddStatus(Status.Ids statusId, string statusText = null)
        {
            // None returns before CreateStatus, so it neither logs nor removes anything.
            if (statusId == Status.Ids.None)
                return;

            Status status = CreateStatus(statusId, statusText);
            // Ids such as InitializingVideoSdk, VideoSdkInitialized, NoNewUpdatesFound and
            // ZoomCallEnded get no text in the switch, so without caller text they stop here.
            if (!string.IsNullOrEmpty(status.Text))
            {
                DisplayStatus(status);
                // Restarting the schedule gives a fresh status a full three seconds on screen,
                // even if a rotation step for its type was due sooner.
                ScheduleNextTimeToRefreshStatus(status.Type);

                // A one-shot status such as ConnectedToSipServer is displayed now and later
                // replaced by the next queued status of its type, or by a blank when none is
                // queued.
                if (status.Timeout != 0)
                {
                    _statuses.Add(status);
                }
            }
        }

        /// <summary>
        /// Removes every queued entry with this id and does nothing when none matches. It does not
        /// change what is on screen, which only changes on the next display or rotation step.
        /// </summary>
        public void RemoveStatus(Status.Ids id)
        {
            _statuses.RemoveAll(status => status.Id == id);
        }

        /// <summary>
        /// All output goes through the view model's UpdateStatus, including the ClearStatus entries
        /// built by BlankStatus.
        /// </summary>
        private void DisplayStatus(Status status)
        {
            _statusViewModel.UpdateStatus(status);
        }

        /// <summary>
        /// Per tick: advance the counter, rotate General, rotate the other type, then count down
        /// lifetimes. Because rotation runs first, a status whose countdown reaches 0 on this tick
        /// can still be picked and shown; it is removed afterwards and stays on screen until its
        /// type's next step.
        /// </summary>
        private void _oneSecondTimer_Tick(object sender, EventArgs e)
        {
            _elapsedSeconds++;

            // An exact match is enough, because schedules are always set ahead of the counter and
            // the counter moves up one step per tick.
            if (_elapsedSeconds == _nextTimeToRefreshGeneralStatus)
                RefreshStatus(Status.Types.General);

            if (_elapsedSeconds == _nextTimeToRefreshCallStatus)
                RefreshStatus(Status.Types.Specific);

            UpdateStatusTimeouts();
        }

        /// <summary>
        /// Shows the next queued status of the given type and keeps the rotation going, or blanks
        /// that type and stops its rotation when nothing of that type is queued.
        /// </summary>
        private void RefreshStatus(Status.Types statusType)
        {
            // The lookup also moves the found entry to the end of the list, so repeated calls
            // cycle through every queued status of the type; with A then B queued, the display
            // shows A, then B, then A.
            Status nextStatus = GetNextStatusToDisplay(statusType);
            if (nextStatus != null)
            {
                DisplayStatus(nextStatus);
                ScheduleNextTimeToRefreshStatus(statusType);
            }
            else
            {
                // Setting the schedule to 0 stops further refreshes for this type; AddStatus
                // restarts it when the next status of the type is shown.
                BlankStatus(statusType);
                if (statusType == Status.Types.General)
                    _nextTimeToRefreshGeneralStatus = 0;
                else
                    _nextTimeToRefreshCallStatus = 0;
            }
        }

        /// <summary>
        /// Counts lifetimes down by one tick. -1 marks a permanent entry, and 0 is excluded so it
        /// is never decremented to -1. A status added with Timeout 5 just before tick 11 becomes 4,
        /// 3, 2, 1 and then 0 at tick 15, when it is removed.
        /// </summary>
        private void UpdateStatusTimeouts()
        {
            foreach (Status status in _statuses)
            {
                if (status.Timeout != 0 && status.Timeout != -1)
                    status.Timeout--;
            }
            // Removal is a separate pass after the loop, because a List cannot be changed while
            // foreach is enumerating it.
            _statuses.RemoveAll(status => status.Timeout == 0);
        }

        /// <summary>
        /// Clears the display for one type by sending a ClearStatus entry with no text; the entry
        /// is never queued.
        /// </summary>
        private void BlankStatus(Status.Types statusType)
        {
            Status status = new Status()
            {
                Id = Status.Ids.ClearStatus,
                Type = statusType,
            };

            DisplayStatus(status);
        }

        /// <summary>
        /// Any type other than General uses the second schedule. With _elapsedSeconds at 10, the
        /// next refresh becomes tick 13.
        /// </summary>
        private void ScheduleNextTimeToRefreshStatus(Status.Types statusType)
        {
            if (statusType == Status.Types.General)
            {
                _nextTimeToRefreshGeneralStatus = _elapsedSeconds + STATUS_REFRESH_INTERVAL_IN_SECONDS;
            }
            else
            {
                _nextTimeToRefreshCallStatus = _elapsedSeconds + STATUS_REFRESH_INTERVAL_IN_SECONDS;
            }
        }

        /// <summary>
        /// Scans from the front and returns the first queued status of the type after requeueing
        /// it; returns null when none of that type is queued, including when the list is empty.
        /// </summary>
        private Status GetNextStatusToDisplay(Status.Types statusType)
        {
            for (int statusIdx = 0; statusIdx < _statuses.Count(); statusIdx++)
            {
                Status status = _statuses[statusIdx];

                if (status.Type == statusType)
                {
                    // The entry was captured before requeueing, so the returned reference is the
                    // same one that is moved to the end.
                    RequeStatus(statusIdx);
                    return status;
                }
            }
            return null;
        }

        /// <summary>
        /// Moves one entry from its index to the back; later entries shift forward one place and
        /// keep their relative order.
        /// </summary>
        private void RequeStatus(int statusIdx)
        {
            Status status = _statuses[statusIdx];
            _statuses.RemoveAt(statusIdx);
            _statuses.Add(status);
        }

        /// <summary>
        /// Forwards to the view model; called only from switch cases that mark a call as connected.
        /// </summary>
        private void StartConnectionTimer()
        {
            _statusViewModel.StartConnectionTimer();
        }

        /// <summary>
        /// Forwards to the view model; RemoveCallStatuses calls it each time call statuses are
        /// cleared.
        /// </summary>
        private void StopConnectionTimer()
        {
            _statusViewModel.StopConnectionTimer();
        }

        /// <summary>
        /// Maps an id to a new Status and applies its side effects. Cases that remove superseded
        /// statuses do so before AddStatus queues the new one, so an id whose case removes its own
        /// id, such as CheckingForUpdates, or Dialing through RemoveCallStatuses, never leaves
        /// duplicates. Fields a case leaves unset keep the Status defaults, which for Type and
        /// Timeout decide how the entry rotates and whether it is queued.
        /// </summary>
        private Status CreateStatus(Status.Ids statusId, string statusText)
        {
            Status status = new Status();
            status.Id = statusId;
            // Trace is the level for ids that fall to the default branch. Those ids also get no
            // text, so they are logged only when a caller supplies text.
            LogLevel logLevel = LogLevel.Trace;

            switch (statusId)
            {
                // SDK
                case Status.Ids.InitializingVideoSdk:
                    status.Color = Color.Orange;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;

                    // A fresh SDK initialization clears every SDK and SIP status, earlier errors
                    // included. No text is set for this id, so it is shown only with caller text.
                    RemoveSdkStatuses();
                    break;

                case Status.Ids.VideoSdkInitialized:
                    // No text is set here either, so without caller text this id only removes the
                    // initializing entry.
                    status.Color = Color.Green;
                    status.Timeout = 10;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.InitializingVideoSdk);
                    break;

                case Status.Ids.ErrorInitializingVideoSdk:
                    status.Text = "Error initializing Video component";
                    status.Color = Color.Red;
                    status.Timeout = -1;
                    logLevel = LogLevel.Error;

                    // Each SDK-level error ends the initializing status, so rotation no longer
                    // returns to it; the error itself stays queued (-1) until removed.
                    RemoveStatus(Status.Ids.InitializingVideoSdk);
                    break;

                case Status.Ids.ErrorInitializingVideoSdkCore:
                    status.Text = "Error initializing Video SDK core";
                    status.Color = Color.Red;
                    status.Timeout = -1;
                    logLevel = LogLevel.Error;

                    RemoveStatus(Status.Ids.InitializingVideoSdk);
                    break;

                case Status.Ids.ErrorInitializingSipAccount:
                    status.Text = "Error initializing Video account";
                    status.Color = Color.Red;
                    status.Timeout = -1;
                    logLevel = LogLevel.Error;

                    RemoveStatus(Status.Ids.InitializingVideoSdk);
                    break;

                case Status.Ids.ConnectingToSipServer:
                    status.Text = "Initializing Video...";
                    status.Color = Color.Orange;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;

                    // A new connection attempt drops the previous connection error so the two do
                    // not alternate on screen.
                    RemoveStatus(Status.Ids.ErrorConnectingToSipServer);
                    break;

                case Status.Ids.ConnectedToSipServer:
                    status.Text = "Video initialized";
                    status.Color = Color.Green;
                    // Timeout 0: shown once and not queued. Removing the connecting entry ends the
                    // rotation of its progress text.
                    status.Timeout = 0;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.ConnectingToSipServer);
                    break;

                case Status.Ids.ErrorConnectingToSipServer:
                    status.Text = "Error initializing Video";
                    status.Color = Color.Red;
                    status.Timeout = -1;
                    logLevel = LogLevel.Error;

                    // A connection error also ends the SDK initialization status, not only the
                    // connecting one.
                    RemoveStatus(Status.Ids.ConnectingToSipServer);
                    RemoveStatus(Status.Ids.InitializingVideoSdk);
                    break;

                case Status.Ids.SdkCoreNotInitialized:
                    status.Text = "Video Component not initialized";
                    status.Color = Color.Red;
                    // These three are Specific and expire after 15 ticks, while the SDK and SIP
                    // cases above leave Type at its default.
                    status.Type = Status.Types.Specific;
                    logLevel = LogLevel.Error;
                    status.Timeout = 15;
                    break;

                case Status.Ids.AccountNotLoggedIntoSipServer:
                    status.Text = "Account not logged into SIP server";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    logLevel = LogLevel.Error;
                    status.Timeout = 15;
                    break;

                case Status.Ids.NoDestinationAddressSpecified:
                    status.Text = "No destination specified";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    logLevel = LogLevel.Error;
                    status.Timeout = 15;
                    break;

                // Calls

                case Status.Ids.AnotherCallInProgress:
                    status.Text = "Another call in progress";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    logLevel = LogLevel.Error;
                    status.Timeout = 5;
                    break;

                case Status.Ids.Dialing:
                    status.Text = "Dialing...";
                    status.Timeout = 30;
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    logLevel = LogLevel.Info;

                    // A new dial clears every call-progress and hold status and stops the view
                    // model's connection timer, so states from an earlier call stop rotating.
                    RemoveCallStatuses();
                    break;

                case Status.Ids.ErrorConnecting:
                    status.Text = "Error connecting";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 5;
                    logLevel = LogLevel.Error;
                    break;

                case Status.Ids.Ringing:
                    status.Text = "Ringing...";
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;

                    // Ringing replaces Dialing, and its -1 lifetime keeps it in rotation until a
                    // later call status removes it.
                    RemoveStatus(Status.Ids.Dialing);
                    break;

                case Status.Ids.OutgoingCallAnswered:
                    status.Text = "Connected";
                    status.Color = Color.Green;
                    status.Type = Status.Types.Specific;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;

                    // RemoveCallStatuses stops the connection timer, so StartConnectionTimer must
                    // come after it to leave the timer running for the new call.
                    RemoveCallStatuses();
                    StartConnectionTimer();
                    break;

                case Status.Ids.OutgoingCallRejected:
                    status.Text = "Call rejected";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    // Timeout is left at the Status default here, and that default decides whether
                    // this entry is queued.
                    logLevel = LogLevel.Info;

                    // Only the ringing and dialing entries are removed; unlike the hang-up cases,
                    // the connection timer is not stopped here.
                    RemoveStatus(Status.Ids.Ringing);
                    RemoveStatus(Status.Ids.ZoomSmsOrEmailCalling);
                    break;

                case Status.Ids.CallHungUpLocally:
                    status.Text = "Call hung up locally";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 5;
                    logLevel = LogLevel.Info;

                    // Clears the call's progress and hold entries and stops the connection timer;
                    // the hang-up message itself is queued afterwards for 5 ticks.
                    RemoveCallStatuses();
                    break;

                case Status.Ids.CallHungUpRemotely:
                    status.Text = "Call hung up remotely";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 5;
                    logLevel = LogLevel.Info;

                    RemoveCallStatuses();
                    break;

                case Status.Ids.OffHold:
                    status.Text = "Off Hold";
                    status.Color = Color.Green;
                    status.Type = Status.Types.Specific;
                    // As with OutgoingCallRejected, Timeout keeps the Status default.
                    // UpdateHoldStatus adds this id only after a hold status was queued.
                    logLevel = LogLevel.Info;
                    break;

                case Status.Ids.LocalHold:
                    status.Text = "On Hold";
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    // The three hold variants stay queued (-1) until UpdateHoldStatus or
                    // RemoveCallStatuses removes them.
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;
                    break;

                case Status.Ids.RemoteHold:
                    status.Text = "On Hold (Remote)";
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;
                    break;

                case Status.Ids.LocalAndRemoteHold:
                    status.Text = "On Hold (Local & Remote)";
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;
                    break;

                case Status.Ids.IncomingCall:
                    status.Text = "Incoming call...";
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;

                    // An incoming call clears any earlier call statuses and stops the connection
                    // timer, the same as a new dial.
                    RemoveCallStatuses();
                    break;

                case Status.Ids.AnsweredCall:
                    status.Text = "Connected";
                    status.Color = Color.Green;
                    status.Type = Status.Types.Specific;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;

                    // Only the incoming entry is removed before the timer starts, so
                    // RemoveCallStatuses is not involved and the timer is not stopped first.
                    RemoveStatus(Status.Ids.IncomingCall);
                    StartConnectionTimer();
                    break;

                case Status.Ids.ErrorAnsweringCall:
                    status.Text = "Error answering call";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 10;
                    logLevel = LogLevel.Error;

                    // An answering error ends the incoming entry and stays queued for 10 ticks.
                    RemoveStatus(Status.Ids.IncomingCall);
                    break;

                case Status.Ids.PressTwiceToHangUp:
                    status.Text = "Press twice to hang up";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 5;
                    logLevel = LogLevel.Info;
                    break;

                case Status.Ids.AlreadyInCallWith:
                    status.Text = "Already on a call";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 5;
                    logLevel = LogLevel.Info;
                    break;

                // Messaging

                case Status.Ids.ConnectingToJalnoDex:
                    status.Text = "Initializing Messaging...";
                    status.Color = Color.Orange;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;

                    // A new connection attempt drops the previous messaging error so it no longer
                    // rotates.
                    RemoveStatus(Status.Ids.ErrorConnectingToJalnoDex);
                    break;

                case Status.Ids.ConnectedToJalnoDex:
                    status.Text = "Messaging initialized";
                    status.Color = Color.Green;
                    status.Timeout = 0;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.ConnectingToJalnoDex);
                    // Success removes both the attempt and any earlier error, and is itself shown
                    // once (Timeout 0).
                    RemoveStatus(Status.Ids.ErrorConnectingToJalnoDex);
                    break;

                case Status.Ids.ErrorConnectingToJalnoDex:
                    status.Text = "Error initializing Messaging";
                    status.Color = Color.Red;
                    status.Timeout = -1;
                    logLevel = LogLevel.Error;

                    RemoveStatus(Status.Ids.ConnectingToJalnoDex);
                    break;

                case Status.Ids.CheckingForMessages:
                    status.Text = "Checking for new messages...";
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 0;
                    // Off makes the final check in this method skip logging for this status; it is
                    // still displayed once, since its Timeout is 0.
                    logLevel = LogLevel.Off;
                    break;

                case Status.Ids.ReceivedMessage:
                    status.Text = "Received message";
                    status.Color = Color.Green;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 0;
                    logLevel = LogLevel.Info;
                    break;

                case Status.Ids.SendingMessage:
                    status.Text = "Sending message...";
                    status.Color = Color.Orange;
                    status.Timeout = -1;
                    status.Type = Status.Types.Specific;
                    logLevel = LogLevel.Info;

                    // A new send drops an earlier send error so the two messages do not alternate.
                    RemoveStatus(Status.Ids.ErrorSendingMessage);
                    break;

                case Status.Ids.ErrorSendingMessage:
                    status.Text = "Error sending message";
                    status.Color = Color.Red;
                    status.Timeout = 10;
                    status.Type = Status.Types.Specific;
                    logLevel = LogLevel.Error;

                    // The send error replaces the in-progress entry and stays in rotation for 10
                    // ticks.
                    RemoveStatus(Status.Ids.SendingMessage);
                    break;

                case Status.Ids.MessageSent:
                    status.Text = "Message sent";
                    status.Color = Color.Green;
                    status.Timeout = 10;
                    status.Type = Status.Types.Specific;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.SendingMessage);
                    break;

                case Status.Ids.CloseButtonDisabled:
                    status.Text = "'Close' button is disabled";
                    status.Color = Color.Red;
                    // Set explicitly to General, so this message rotates with general statuses
                    // rather than call ones.
                    status.Type = Status.Types.General;
                    status.Timeout = 5;
                    logLevel = LogLevel.Info;
                    break;

                // Monitors

                case Status.Ids.DiscoveringMonitors:
                    status.Text = "Searching for monitors...";
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;
                    break;

                case Status.Ids.NoMonitorsDiscovered:
                    status.Text = "No monitors found";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 5;
                    logLevel = LogLevel.Info;

                    // Both discovery outcomes end the searching entry, whose -1 lifetime would
                    // otherwise keep it queued.
                    RemoveStatus(Status.Ids.DiscoveringMonitors);
                    break;

                case Status.Ids.DiscoveredMonitors:
                    status.Text = "Monitor found";
                    status.Color = Color.Green;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 0;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.DiscoveringMonitors);
                    break;

                // 12-leads

                case Status.Ids.Getting12LeadList:
                    status.Text = "Searching for 12-Leads...";
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;
                    break;

                case Status.Ids.No12LeadsFound:
                    status.Text = "No 12-Leads found";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 5;
                    logLevel = LogLevel.Info;

                    // Each 12-lead step follows the same pattern: the in-progress entry lives
                    // until an outcome case removes it; an error stays 5 ticks and a success is
                    // shown once.
                    RemoveStatus(Status.Ids.Getting12LeadList);
                    break;

                case Status.Ids.ErrorGetting12LeadList:
                    status.Text = "Error getting 12-Leads";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 5;
                    logLevel = LogLevel.Error;

                    RemoveStatus(Status.Ids.Getting12LeadList);
                    break;

                case Status.Ids.Got12LeadList:
                    status.Text = "12-Leads found";
                    status.Color = Color.Green;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 0;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.Getting12LeadList);
                    break;

                case Status.Ids.Downloading12Lead:
                    status.Text = "Downloading latest 12-Lead...";
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;
                    break;

                case Status.Ids.ErrorDownloading12Lead:
                    status.Text = "Error downloading latest 12-Lead";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 5;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.Downloading12Lead);
                    break;

                case Status.Ids.Downloaded12Lead:
                    status.Text = "Downloaded latest 12-Lead";
                    status.Color = Color.Green;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 0;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.Downloading12Lead);
                    break;

                case Status.Ids.Converting12LeadToPdf:
                    status.Text = "Generating 12-Lead report...";
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;
                    break;

                case Status.Ids.ErrorConverting12LeadToPdf:
                    status.Text = "Error generating 12-Lead report";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 5;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.Converting12LeadToPdf);
                    break;

                case Status.Ids.Converted12LeadToPdf:
                    status.Text = "Generated 12-Lead report";
                    status.Color = Color.Green;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 0;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.Converting12LeadToPdf);
                    break;

                case Status.Ids.Converting12LeadToTlm:
                    status.Text = "Creating 12-Lead message...";
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;
                    break;

                case Status.Ids.ErrorConverting12LeadToTlm:
                    status.Text = "Error creating 12-Lead message";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 5;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.Converting12LeadToTlm);
                    break;

                case Status.Ids.Converted12LeadToTlm:
                    status.Text = "12-Lead message created";
                    status.Color = Color.Green;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 0;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.Converting12LeadToTlm);
                    break;

                case Status.Ids.Sending12Lead:
                    status.Text = "Sending 12-Lead...";
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;
                    break;

                case Status.Ids.ErrorSending12Lead:
                    status.Text = "Error sending 12-Lead";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 5;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.Sending12Lead);
                    break;

                case Status.Ids.Sent12Lead:
                    status.Text = "12-Lead sent";
                    status.Color = Color.Green;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 0;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.Sending12Lead);
                    break;

                // Vitals

                case Status.Ids.GettingCaseList:
                    status.Text = "Searching for vitals...";
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;
                    break;

                case Status.Ids.NoCasesFound:
                    status.Text = "No vitals found";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 5;
                    logLevel = LogLevel.Info;

                    // Vitals cases follow the same pattern: the outcome removes the in-progress
                    // entry, an error stays 5 ticks and a success is shown once.
                    RemoveStatus(Status.Ids.GettingCaseList);
                    break;

                case Status.Ids.ErrorGettingCaseList:
                    status.Text = "Error getting vitals";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 5;
                    logLevel = LogLevel.Error;

                    RemoveStatus(Status.Ids.GettingCaseList);
                    break;

                case Status.Ids.GotCaseList:
                    status.Text = "Vitals found";
                    status.Color = Color.Green;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 0;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.GettingCaseList);
                    break;

                case Status.Ids.DownloadingCase:
                    status.Text = "Downloading latest vitals...";
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;
                    break;

                case Status.Ids.ErrorDownloadingCase:
                    status.Text = "Error downloading latest vitals";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 5;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.DownloadingCase);
                    break;

                case Status.Ids.DownloadedCase:
                    status.Text = "Downloaded latest vitals";
                    status.Color = Color.Green;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 0;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.DownloadingCase);
                    break;

                case Status.Ids.ConvertingCaseToPdf:
                    status.Text = "Generating vitals report...";
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;
                    break;

                case Status.Ids.ErrorConvertingCaseToPdf:
                    status.Text = "Error generating vitals report";
                    status.Color = Color.Red;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 5;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.ConvertingCaseToPdf);
                    break;

                case Status.Ids.ConvertedCaseToPdf:
                    status.Text = "Generated vitals report";
                    status.Color = Color.Green;
                    status.Type = Status.Types.Specific;
                    status.Timeout = 0;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.ConvertingCaseToPdf);
                    break;

                // Updates

                case Status.Ids.CheckingForUpdates:
                    status.Text = "Checking for updates...";
                    status.Color = Color.Orange;
                    status.Type = Status.Types.General;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.ErrorCheckingForUpdates);
                    // Removing its own id keeps only one checking entry, and a result from an
                    // earlier check (NewUpdateFound) is dropped too.
                    RemoveStatus(Status.Ids.CheckingForUpdates);
                    RemoveStatus(Status.Ids.NewUpdateFound);
                    break;

                case Status.Ids.ErrorCheckingForUpdates:
                    status.Text = "Error checking for updates";
                    status.Color = Color.Red;
                    status.Type = Status.Types.General;
                    status.Timeout = 15;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.CheckingForUpdates);
                    break;

                case Status.Ids.NoNewUpdatesFound:
                    // No text is set, so without caller text this id only removes the checking
                    // entry.
                    status.Color = Color.Green;
                    status.Type = Status.Types.General;
                    status.Timeout = 15;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.CheckingForUpdates);
                    break;

                case Status.Ids.NewUpdateFound:
                    status.Text = "New update available";
                    status.Color = Color.Green;
                    status.Type = Status.Types.General;
                    status.Timeout = 15;
                    logLevel = LogLevel.Info;

                    RemoveStatus(Status.Ids.CheckingForUpdates);
                    break;

                // EMS Tracking

                case Status.Ids.ConnectingToSignalrServer:
                    status.Text = "Initializing EMS Tracking...";
                    status.Color = Color.Orange;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;

                    // A new tracking connection attempt drops the earlier connection error.
                    RemoveStatus(Status.Ids.ErrorConnectingToSignalrServer);
                    break;

                case Status.Ids.ConnectedToSignalrServer:
                    status.Text = "EMS Tracking initialized";
                    status.Color = Color.Green;
                    status.Timeout = 0;
                    logLevel = LogLevel.Info;

                    // Success clears both the attempt and any earlier error and is itself shown
                    // once.
                    RemoveStatus(Status.Ids.ConnectingToSignalrServer);
                    RemoveStatus(Status.Ids.ErrorConnectingToSignalrServer);
                    break;

                case Status.Ids.ErrorConnectingToSignalrServer:
                    status.Text = "Error initializing EMS Tracking";
                    status.Color = Color.Red;
                    status.Timeout = -1;
                    logLevel = LogLevel.Error;

                    RemoveStatus(Status.Ids.ConnectingToSignalrServer);
                    break;

                case Status.Ids.ErrorSendingSignalrMessage:
                    status.Text = "Error sending EMS Tracking message";
                    status.Color = Color.Red;
                    status.Timeout = 10;
                    status.Type = Status.Types.Specific;
                    logLevel = LogLevel.Error;
                    break;

                // Workflow

                case Status.Ids.ConnectingToWorkflowServer:
                    status.Text = "Initializing Workflow...";
                    status.Color = Color.Orange;
                    status.Timeout = -1;
                    logLevel = LogLevel.Info;

                    // A new workflow connection attempt drops the earlier connection error.
                    RemoveStatus(Status.Ids.ErrorConnectingToWorkflowServer);
                    break;

                case Status.Ids.ConnectedToWorkflowServer:
                    status.Text = "Workflow initialized";
                    status.Color = Color.Green;
                    status.Timeout = 0;
                    logLevel = LogLevel.Info;

                    // Success clears both the attempt and any earlier error and is itself shown
                    // once.
                    RemoveStatus(Status.Ids.ConnectingToWorkflowServer);
                    RemoveStatus(Status.Ids.ErrorConnectingToWorkflowServer);
                    break;

                case Status.Ids.ErrorConnectingToWorkflowServer:
                    status.Text = "Error initializing Workflow";
                    status.Color = Color.Red;
                    status.Timeout = -1;
                    logLevel = LogLevel.Error;

                    RemoveStatus(Status.Ids.ConnectingToWorkflowServer);
                    break;

                case Status.Ids.ZoomCallEnded:
                    // No text is set, so unless a caller passes text, this id only clears call
                    // statuses and stops the connection timer.
                    RemoveCallStatuses();
                    break;

                case Status.Ids.ZoomSmsOrEmailCalling:
                    status.Text = "Dialing...";
                    status.Timeout = -1;
                    status.Color = Color.Orange;
                    status.Type = Status.Types.Specific;
                    logLevel = LogLevel.Info;
                    // RemoveCallStatuses removes this id as well, so repeating it leaves a single
                    // queued entry.
                    RemoveCallStatuses();
                    break;

                case Status.Ids.ErrorSettingAlertsStatus:
                    // These three cases leave Type unset, so they rotate with whatever type Status
                    // defaults to.
                    status.Color = Color.Red;
                    status.Timeout = 5;
                    logLevel = LogLevel.Error;
                    status.Text = "Error changing alert setting";
                    break;

                case Status.Ids.ErrorCheckingAlertsStatus:
                    status.Color = Color.Red;
                    status.Timeout = 5;
                    logLevel = LogLevel.Error;
                    status.Text = "Error checking alerts setting";
                    break;

                case Status.Ids.ErrorTimeIsInThePast:
                    status.Color = Color.Red;
                    status.Timeout = 5;
                    logLevel = LogLevel.Error;
                    status.Text = "You cannot select a time in the past";
                    break;

                default:
                    break;
            }

            // A non-null caller text replaces the switch's text for any id, including ids that
            // have no text of their own.
            if (statusText != null)
                status.Text = statusText;

            // Logs the final text after any override; Off or an empty text skips logging.
            if ((logLevel != LogLevel.Off) && !string.IsNullOrEmpty(status.Text))
                _logger.Log(logLevel, "Status Text: " + status.Text);

            return status;
        }

        /// <summary>
        /// Replaces any queued hold status with the one matching the two flags. For example, true
        /// and true adds LocalAndRemoteHold; a later false and false removes it and adds OffHold.
        /// OffHold is added only when a hold status was queued before the call, so reporting no
        /// hold while none was queued adds nothing.
        /// </summary>
        public void UpdateHoldStatus(bool localHold, bool remoteHold)
        {
            // Checked before RemoveHoldStatuses runs, because after that removal this test would
            // always be false.
            bool holdStatusActive = _statuses.Any(status => (status.Id == Status.Ids.LocalHold) || (status.Id == Status.Ids.RemoteHold) || (status.Id == Status.Ids.LocalAndRemoteHold));

            // Clearing first keeps at most one hold entry, since the hold cases in CreateStatus
            // remove nothing themselves.
            RemoveHoldStatuses();

            if (!localHold && !remoteHold)
            {
                if (holdStatusActive)
                {
                    AddStatus(Status.Ids.OffHold);
                }
            }
            else
            {
                if (localHold && !remoteHold)
                {
                    AddStatus(Status.Ids.LocalHold);
                }
                else if (!localHold && remoteHold)
                {
                    AddStatus(Status.Ids.RemoteHold);
                }
                else
                {
                    AddStatus(Status.Ids.LocalAndRemoteHold);
                }
            }
        }

        /// <summary>
        /// Clears call-progress and hold entries and stops the connection timer. Result messages
        /// such as CallHungUpLocally, ErrorConnecting and AnotherCallInProgress are not in this
        /// list, so they survive a new call until they time out.
        /// </summary>
        private void RemoveCallStatuses()
        {
            RemoveHoldStatuses();
            RemoveStatus(Status.Ids.Dialing);
            RemoveStatus(Status.Ids.Ringing);
            RemoveStatus(Status.Ids.OutgoingCallAnswered);
            RemoveStatus(Status.Ids.OutgoingCallRejected);
            RemoveStatus(Status.Ids.IncomingCall);
            RemoveStatus(Status.Ids.AnsweredCall);
            RemoveStatus(Status.Ids.ErrorAnsweringCall);
            RemoveStatus(Status.Ids.PressTwiceToHangUp);
            RemoveStatus(Status.Ids.ZoomSmsOrEmailCalling);

            StopConnectionTimer();
        }

        /// <summary>
        /// Clears every video SDK and SIP status; only InitializingVideoSdk calls this, so each new
        /// initialization starts with no earlier state in rotation.
        /// </summary>
        private void RemoveSdkStatuses()
        {
            RemoveStatus(Status.Ids.InitializingVideoSdk);
            RemoveStatus(Status.Ids.VideoSdkInitialized);
            RemoveStatus(Status.Ids.ErrorInitializingVideoSdk);
            RemoveStatus(Status.Ids.ErrorInitializingVideoSdkCore);
            RemoveStatus(Status.Ids.ErrorInitializingSipAccount);
            RemoveStatus(Status.Ids.ConnectingToSipServer);
            RemoveStatus(Status.Ids.ConnectedToSipServer);
            RemoveStatus(Status.Ids.ErrorConnectingToSipServer);
            RemoveStatus(Status.Ids.SdkCoreNotInitialized);
            RemoveStatus(Status.Ids.AccountNotLoggedIntoSipServer);
            RemoveStatus(Status.Ids.NoDestinationAddressSpecified);
        }

        /// <summary>
        /// Clears all four hold-related ids, OffHold included, so a new hold state never rotates
        /// alongside an earlier one.
        /// </summary>
        private void RemoveHoldStatuses()
        {
            RemoveStatus(Status.Ids.OffHold);
            RemoveStatus(Status.Ids.LocalHold);
            RemoveStatus(Status.Ids.RemoteHold);
            RemoveStatus(Status.Ids.LocalAndRemoteHold);
        }
    }
}
