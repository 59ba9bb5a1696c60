/*
 * Keeps the list of active alerts, shows them in the alert window, and plays at most one alert's
 * audio at a time while the others wait in a queue. Each alert's SoundInfo events drive audio
 * start and stop, snoozing and dismissal. Dismissals and snoozes are forwarded to linked devices
 * as PubNub handle-alert messages, and incoming ones dismiss or snooze the matching local alert.
 * Remote messages that arrive before their alert exists are cached briefly. A device-wide
 * alerts-enabled flag, read from or toggled through the case service or its proxy, mutes some
 * alert kinds.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;
using Telranor.eNet.Tracking;
using Telranor.eNet.Video.Services;
using Telranor.eNet.Workflow;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using Telranor.Utilities;
using NLog;
using PubNubSdk;
using PubNubSdk.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Case = Telranor.eNet.Workflow.Database.Entities.Case;
using Device = PubNubSdk.Device;
using Message = Telranor.eNet.Messenger.Message;
using NotificationEvent = Telranor.eNet.Workflow.Database.Entities.NotificationEvent;

namespace Telranor.eNet.Alert
{
    public class AlertManager
    {
        /// <summary>
        /// Each value is a shift count, not a mask, for building the lParam in
        /// SendAlertNotificationToCarepoint.
        /// </summary>
        private enum AlertStatusBitPositions
        {
            StartPlayingAudio = 0x0,
            RemoteAlarmRelay = 0x1,
            RemoteAlarmSpeaker = 0x2,
        }

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private const string MSG_MUTE_ALERT = "Mute {0} alert due to disabled alerts";

        /// <summary>
        /// A null state, meaning not yet known or a failed server reply, reads as enabled, so only
        /// an explicit false mutes alerts.
        /// </summary>
        public bool AreAlertsEnabled
        {
            get
            {
                if (!_areAlertsEnabled.HasValue)
                    return true;

                return _areAlertsEnabled == true;
            }
        }

        private readonly List<IAlert> _alerts = new List<IAlert>();
        /// <summary>
        /// When audio batching is enabled, alerts go through this batcher, and its callback starts
        /// each alert's sound in place of the direct Start call in AddAlert.
        /// </summary>
        private readonly Batcher<IAlert> _batcher = new Batcher<IAlert>(1, alert => alert.SoundInfo.Start());
        /// <summary>
        /// Holds alerts whose audio has started and not yet stopped, excluding visible-only ones;
        /// its first entry resumes when the playing alert goes silent.
        /// </summary>
        private readonly List<IAlert> _audibleAlerts = new List<IAlert>();
        /// <summary>
        /// Holds handle-alert messages from other devices that arrived before the matching alert
        /// existed. Entries older than 120 seconds are pruned only when a new one is added.
        /// </summary>
        private readonly List<CachedHandleAlertMessage> _cachedHandleAlertMessages = new List<CachedHandleAlertMessage>();
        private readonly AuthService _authService;
        private readonly IPubNubService _pubNubService;
        private readonly IAlertWindowManager _alertWindowManager;
        private readonly ISoundPlayer _soundPlayer;
        private readonly IMessageListControl _messageListControl;
        /// <summary>
        /// Not readonly because SetCaseListControl can supply it after construction when the
        /// constructor got null.
        /// </summary>
        private ICaseListControl _caseListControl;
        private readonly DeviceService _deviceService;
        private readonly VelnoTor.IMidatraService _midatraService;
        private readonly ServerSettingsService _serverSettingsService;
        /// <summary>
        /// Not readonly for the same reason, via SetCaseService; when null, the proxy below is used
        /// instead.
        /// </summary>
        private ICaseService _caseService;
        private readonly IVideoService _videoService;
        private readonly CaseServiceProxy _caseServiceProxy;
        /// <summary>
        /// Overwritten by device status messages and by every status get or set; a failed reply
        /// sets it back to null.
        /// </summary>
        private bool? _areAlertsEnabled = null;
        /// <summary>
        /// The alert whose audio is playing, or null when nothing plays.
        /// </summary>
        private IAlert _alertBeingPlayed;

        /// <summary>
        /// Receives AreAlertsEnabled after every state update; it is invoked without a null check
        /// in those places.
        /// </summary>
        public Action<bool> AlertsStateChanged;
        public Action<int> AlertCountChanged;
        public Action AddedAlert;


        /// <summary>
        /// The case service, message list control and case list control may be null, and their
        /// events are then skipped. The alert window manager and video service are used without a
        /// check.
        /// </summary>
        public AlertManager(AuthService authService, IPubNubService pubNubService, IAlertWindowManager alertWindowManager, ISoundPlayer soundPlayer, IMessageListControl messageListControl, ICaseListControl caseListControl, DeviceService deviceService, VelnoTor.IMidatraService midatraService, ServerSettingsService serverSettingsService, ICaseService caseService, IVideoService videoService)
        {
            _authService = authService;
            _pubNubService = pubNubService;
            _alertWindowManager = alertWindowManager;
            _soundPlayer = soundPlayer;
            _messageListControl = messageListControl;
            _caseListControl = caseListControl;
            _deviceService = deviceService;
            _midatraService = midatraService;
            _serverSettingsService = serverSettingsService;
            _caseService = caseService;
            _videoService = videoService;
            // The proxy is always built, even when a case service is given, and is only used while
            // _caseService is null.
            _caseServiceProxy = new CaseServiceProxy(Globals.Settings.Messenger.GetWorkflowServiceUrl(), authService);

            _authService.AccountLoggedOut += OnAccountLoggedOut;
            _pubNubService.ReceivedHandleAlertMessage += OnReceivedHandleAlertMessage;
            _pubNubService.ReceivedDeviceStatusChangedMessage += OnReceivedDeviceStatusChangedMessage;

            if (_caseService != null)
            {
                _caseService.CaseServiceConnected += CaseServiceConnected;
                _caseService.CaseServiceReconnected += CaseServiceReconnected;
            }

            if (_messageListControl != null)
            {
                _messageListControl.OpenedMessage += OnOpenedMessage;
                _messageListControl.DeletedMessage += OnDeletedMessage;
            }

            if (_caseListControl != null)
            {
                _caseListControl.OpenedCase += OnOpenedOrDeletedCase;
                _caseListControl.DeletedCase += OnOpenedOrDeletedCase;
            }

            // Both collaborators get a reference back to this manager so they can call into it.
            alertWindowManager.SetAlertManager(this);
            _videoService.SetAlertManager(this);
        }

        /// <summary>
        /// Queries the server only when the state is still unknown, so a state already set is not
        /// re-read on the first connection.
        /// </summary>
        public async void CaseServiceConnected()
        {
            if (!_areAlertsEnabled.HasValue)
            {
                await CheckDeviceAlertsStatus();
            }
        }

        /// <summary>
        /// A reconnect always re-reads the state, since it may have changed while disconnected.
        /// </summary>
        public async void CaseServiceReconnected()
        {
            await CheckDeviceAlertsStatus();
        }

        private void OnAccountLoggedOut(Account account)
        {
            // Only the window display is switched to disabled; _areAlertsEnabled keeps its value.
            _alertWindowManager.SetDeviceAlertsStatus(false, null);
        }

        /// <summary>
        /// The control is set and its events are hooked only when none was set yet, so handlers are
        /// never attached twice; otherwise it returns false and keeps the existing control.
        /// </summary>
        public bool SetCaseListControl(ICaseListControl caseListControl)
        {
            if (_caseListControl == null)
            {
                _caseListControl = caseListControl;
                _caseListControl.OpenedCase += OnOpenedOrDeletedCase;
                _caseListControl.DeletedCase += OnOpenedOrDeletedCase;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Same rule as SetCaseListControl: the service is accepted only when none is set, and the
        /// return value tells whether it was taken.
        /// </summary>
        public bool SetCaseService(ICaseService caseService)
        {
            if (_caseService == null)
            {
                _caseService = caseService;
                _caseService.CaseServiceConnected += CaseServiceConnected;
                _caseService.CaseServiceReconnected += CaseServiceReconnected;

                return true;
            }

            return false;
        }

        public void ShowAlertWindow()
        {
            _alertWindowManager.OpenAlertWindow();
        }
        
        /// <summary>
        /// Order matters: the cached remote message is checked first, older alerts are silenced
        /// before the new one joins the list, and the SoundInfo handlers are attached before Start
        /// so a StartedAudio raised by Start reaches OnAlertIsAudible.
        /// </summary>
        public void AddAlert(IAlert alert)
        {
            _logger.Debug($"Adding {alert.Type} alert to alert window");

            // Any cached handle message for the same item and type drops the alert, including a
            // cached Snooze, and that message is consumed.
            if (HasAlertBeenDismissedRemotely(alert))
            {
                _logger.Info("Ignoring alert based on cached handle alert message");
                return;
            }

            SilencePreviousAlertsOfTheSameTypeAndLowerOrEqualPriority(alert);

            _alerts.Add(alert);
            _alertWindowManager.AddAlert(alert);
            _alertWindowManager.OpenAlertWindow();

            alert.SoundInfo.StartedAudio += () => OnAlertIsAudible(alert);
            alert.SoundInfo.StoppedAudio += () => OnAlertIsSilent(alert);
            alert.SoundInfo.SnoozedAlarm += (snoozed, isRemoteSnooze) => OnSnoozedAlarm(alert, snoozed, isRemoteSnooze);
            alert.SoundInfo.DismissedAlarm += (reason) => OnDismissedAlarm(alert, reason);

            if (Globals.Settings.General.IsAlertAudioBatchingEnabled)
            {
                _batcher.Add(alert);
            }
            else
            {
                alert.SoundInfo.Start();
            }

            AlertCountChanged?.Invoke(_alerts.Count);
            AddedAlert?.Invoke();
        }

        /// <summary>
        /// Marks existing alerts of the same type visible-only when the new alert's priority is at
        /// least theirs. Example: an existing priority 2 alert becomes visible-only when a priority
        /// 3 or 2 alert arrives, but stays audible for a priority 1 alert.
        /// </summary>
        private void SilencePreviousAlertsOfTheSameTypeAndLowerOrEqualPriority(IAlert newAlert)
        {
            var alertsOfTheSameType = _alerts.Where(a => a.Type == newAlert.Type);
            foreach (var alert in alertsOfTheSameType)
            {
                if(newAlert.Priority >= alert.Priority)
                {
                    alert.SoundInfo.IsVisibleOnly = true;
                }
            }
        }

        /// <summary>
        /// Removes from the batcher only when batching is on, matching how AddAlert added it. Once
        /// the list is empty, the window closes, because Any is false on no alerts.
        /// </summary>
        private void RemoveAlert(IAlert alert)
        {
            if (Globals.Settings.General.IsAlertAudioBatchingEnabled)
            {
                _batcher.Remove(alert);
            }

            _alerts.Remove(alert);
            _alertWindowManager.RemoveAlert(alert);
            CloseAlertWindowIfNoUnsnoozedAlertsLeft();

            AlertCountChanged?.Invoke(_alerts.Count);
        }

        /// <summary>
        /// The alert is removed locally before the reason is forwarded to linked devices.
        /// </summary>
        private void OnDismissedAlarm(IAlert alert, DismissReason reason)
        {
            _logger.Info($"Dismissed alert for {alert.Type} #{alert.ItemId} due to {reason}");
            RemoveAlert(alert);
            HandleAlertRemotely(alert, reason);
        }

        /// <summary>
        /// Only a local snooze is forwarded, so a snooze received from another device is not sent
        /// back out. An unsnooze is never forwarded.
        /// </summary>
        private void OnSnoozedAlarm(IAlert alert, bool snoozed, bool isRemoteSnooze)
        {
            CloseAlertWindowIfNoUnsnoozedAlertsLeft();

            if (snoozed && !isRemoteSnooze)
            {
                HandleAlertRemotely(alert, "Snooze");
            }
        }

        /// <summary>
        /// Keeps the window open while at least one alert is not snoozed; an empty list closes it.
        /// </summary>
        private void CloseAlertWindowIfNoUnsnoozedAlertsLeft()
        {
            if (_alerts.Any(a => !a.SoundInfo.IsSnoozed))
                return;

            _alertWindowManager.CloseAlertWindow();
        }

        /// <summary>
        /// Muted when alerts are disabled. A priority with no sound info produces no alert.
        /// </summary>
        public void AddIncomingMessageAlert(Message message)
        {
            if (!AreAlertsEnabled)
            {
                _logger.Info(string.Format(MSG_MUTE_ALERT, "message"));
                return;
            }

            SoundInfo soundInfo = SoundInfo.GetIncomingMessageAlertSoundInfo(message.Priority);
            if (soundInfo != null)
            {
                AddAlert(new IncomingMessageAlert(_authService, soundInfo, _messageListControl, message));
            }
        }

        /// <summary>
        /// No alerts-enabled check here. Acknowledgement is watched through the message's
        /// PropertyChanged for "Acknowledged", which dismisses the alert through
        /// OnAcknowledgedSentMessage.
        /// </summary>
        public void AddUnacknowledgedMessageAlert(Message message)
        {
            SoundInfo soundInfo = SoundInfo.GetUnacknowledgedMessageAlertSoundInfo();
            if (soundInfo == null)
            {
                return;
            }

            message.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Acknowledged")
                {
                    OnAcknowledgedSentMessage(message);
                }
            };

            AddAlert(new UnacknowledgedMessageAlert(_authService, soundInfo, _messageListControl, message));
        }

        public void AddAmbulanceArrivedAlert(Trip trip)
        {
            if (!AreAlertsEnabled)
            {
                _logger.Info(string.Format(MSG_MUTE_ALERT, "case"));
                return;
            }

            SoundInfo soundInfo = SoundInfo.GetAmbulanceSoundInfo();
            if (soundInfo != null)
            {
                AddAlert(new AmbulanceArrivedAlert(_authService, soundInfo, trip));
            }
        }

        /// <summary>
        /// No alerts-enabled check here; AddCaseNotificationAlert checks before calling it, but
        /// direct callers are not muted.
        /// </summary>
        public void AddIncomingCaseAlert(Case @case, string audioFileName)
        {
            _logger.Debug($"Adding incoming case alert for case #{@case.SequenceNumber} (server id: {@case.ServerId})");

            SoundInfo soundInfo = SoundInfo.GetIncomingCaseSoundInfo(audioFileName);
            if (soundInfo != null)
            {
                AddAlert(new IncomingCaseAlert(_authService, soundInfo, _caseListControl, @case));
            }
        }

        /// <summary>
        /// The sound file is SoundName plus ".wav". Text starting "New" and ending "Case" or
        /// "Case!" becomes an incoming case alert. Example: Text "New Urgent Case!" with SoundName
        /// "chime" calls AddIncomingCaseAlert with "chime.wav".
        /// </summary>
        public void AddCaseNotificationAlert(NotificationEvent notificationEvent)
        {
            if (!AreAlertsEnabled)
            {
                _logger.Info(string.Format(MSG_MUTE_ALERT, "case"));
                return;
            }

            string audioFileName = $"{notificationEvent.SoundName}.wav";
            if (notificationEvent.Text.StartsWith("New") && (notificationEvent.Text.EndsWith("Case") || notificationEvent.Text.EndsWith("Case!")))
            {
                AddIncomingCaseAlert(notificationEvent.Case, audioFileName);
                return;
            }
            else if (notificationEvent.Text.StartsWith("New Chat") && _caseListControl.IsChatWindowOpen(notificationEvent.CaseId, notificationEvent.ControlName))
            {
                return;
            }
            else
            {
                SoundInfo soundInfo = SoundInfo.GetCaseNotificationSoundInfo(audioFileName);
                if (soundInfo != null)
                {
                    AddAlert(new CaseNotificationAlert(_authService, soundInfo, _caseListControl, _messageListControl, notificationEvent));
                }
            }
        }

        /// <summary>
        /// The window is shown even for a visible-only alert, but only an audible one takes over
        /// the player. The interrupted alert stays in _audibleAlerts so it can resume later.
        /// </summary>
        private void OnAlertIsAudible(IAlert alert)
        {
            ShowAlertWindow();

            if (alert.SoundInfo.IsVisibleOnly)
            {
                return;
            }

            if (_alertBeingPlayed != null)
            {
                StopPlayingAudio();
            }

            if (!_audibleAlerts.Contains(alert))
            {
                _audibleAlerts.Add(alert);
            }

            StartPlayingAudio(alert);
        }

        /// <summary>
        /// Silencing a waiting alert only removes it from the queue. Silencing the playing one
        /// resumes the first queued alert. Example: A plays, B starts and preempts it with queue
        /// [A, B]; B stops, so the queue becomes [A] and A plays again.
        /// </summary>
        private void OnAlertIsSilent(IAlert alert)
        {
            _audibleAlerts.Remove(alert);

            if (alert == _alertBeingPlayed)
            {
                StopPlayingAudio();

                if (_audibleAlerts.Count > 0)
                {
                    StartPlayingAudio(_audibleAlerts[0]);
                }
            }
        }

        /// <summary>
        /// The remote alarm is notified before the local player starts.
        /// </summary>
        private void StartPlayingAudio(IAlert alert)
        {
            _logger.Debug("Starting playig audio: " + alert.SoundInfo.SoundFilePath);

            SendAlertNotificationToCarepoint(true);

            _alertBeingPlayed = alert;
            _soundPlayer.Play(alert.SoundInfo.SoundFilePath);
        }

        private void StopPlayingAudio()
        {
            _logger.Debug("Stop playig audio");

            SendAlertNotificationToCarepoint(false);

            _alertBeingPlayed = null;
            _soundPlayer.Stop();
        }

        /// <summary>
        /// Nothing is broadcast unless a remote relay or speaker is enabled. Example: start with
        /// relay on and speaker off gives 1|2 = 3; stop with both on gives 2|4 = 6.
        /// </summary>
        private void SendAlertNotificationToCarepoint(bool startPlayingAudio)
        {
            if (!Globals.Settings.General.IsRemoteAlarmSpeakerEnabled && !Globals.Settings.General.IsRemoteAlarmRelayEnabled)
                return;

            int lParam = 0x0;
            lParam |= startPlayingAudio ? 1 << (int)AlertStatusBitPositions.StartPlayingAudio : 0x0;
            lParam |= Globals.Settings.General.IsRemoteAlarmRelayEnabled ? 1 << (int)AlertStatusBitPositions.RemoteAlarmRelay : 0x0;
            lParam |= Globals.Settings.General.IsRemoteAlarmSpeakerEnabled ? 1 << (int)AlertStatusBitPositions.RemoteAlarmSpeaker : 0x0;

            WindowsMessage.Broadcast(WindowsMessage.UMSG_FROM_ENET_TO_CAREPOINT, WindowsMessage.WPARAM_ENET_ALERT_STATUS, lParam);
        }

        /// <summary>
        /// Loops backward so indexes stay valid if dismissing removes the alert from _alerts, as
        /// OnDismissedAlarm does. An unacknowledged alert is only snoozed on open; acknowledgement,
        /// handled in OnAcknowledgedSentMessage, dismisses it.
        /// </summary>
        private void OnOpenedMessage(Message message)
        {
            for (int i = _alerts.Count - 1; i >= 0; i--)
            {
                var alert = _alerts[i];

                if (alert is IncomingMessageAlert incomingMessageAlert)
                {
                    if (incomingMessageAlert.IsAssociatedWithMessage(message))
                    {
                        alert.Dismiss(DismissReason.ItemOpened);
                    }
                }
                else if (alert is UnacknowledgedMessageAlert unacknowledgedMessageAlert)
                {
                    if (unacknowledgedMessageAlert.IsAssociatedWithMessage(message))
                    {
                        alert.Snooze(false);
                    }
                }
            }
        }

        private void OnAcknowledgedSentMessage(Message message)
        {
            for (int i = _alerts.Count - 1; i >= 0; i--)
            {
                var alert = _alerts[i];
                if (alert is UnacknowledgedMessageAlert unacknowledgedMessageAlert)
                {
                    if (unacknowledgedMessageAlert.IsAssociatedWithMessage(message))
                    {
                        alert.Dismiss(DismissReason.ItemAcknowledged);
                    }
                }
            }
        }

        /// <summary>
        /// Any MessageAlert tied to the deleted message is dismissed.
        /// </summary>
        private void OnDeletedMessage(Message message)
        {
            for (int i = _alerts.Count - 1; i >= 0; i--)
            {
                var alert = _alerts[i];
                if (alert is MessageAlert messageAlert)
                {
                    if (messageAlert.IsAssociatedWithMessage(message))
                    {
                        alert.Dismiss(DismissReason.ItemDeleted);
                    }
                }
            }
        }

        /// <summary>
        /// Public, with no event hooked for it; callers must invoke it when a trip is removed.
        /// </summary>
        public void OnAmbulanceRemoved(Trip trip)
        {
            for (int i = _alerts.Count - 1; i >= 0; i--)
            {
                var alert = _alerts[i];
                if (alert is AmbulanceArrivedAlert ambulanceArrivedAlert)
                {
                    if (ambulanceArrivedAlert.IsAssociatedWithAmbulance(trip))
                    {
                        alert.Dismiss(DismissReason.ItemDeleted);
                    }
                }
            }
        }

        /// <summary>
        /// A null case is ignored. Matching uses ServerId, and a deletion is also reported as
        /// ItemOpened.
        /// </summary>
        private void OnOpenedOrDeletedCase(Case caseWithoutEvents)
        {
            if (caseWithoutEvents == null)
            {
                return;
            }

            var caseId = caseWithoutEvents.ServerId;
            for (int i = _alerts.Count - 1; i >= 0; i--)
            {
                var alert = _alerts[i];
                if (alert is IncomingCaseAlert incomingCaseAlert)
                {
                    if (incomingCaseAlert.IsAssociatedWithCase(caseId))
                    {
                        alert.Dismiss(DismissReason.ItemOpened);
                    }
                }
                else if (alert is CaseNotificationAlert caseNotificationAlert)
                {
                    if (caseNotificationAlert.IsAssociatedWithCase(caseId))
                    {
                        alert.Dismiss(DismissReason.ItemOpened);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a dismiss reason to a remote action: ItemOpened and ItemDeleted send "Open",
        /// acknowledgement and remote dismissal send nothing, and Undefined or any other reason
        /// sends "Dismiss". Skipping RemoteDismissal keeps a remotely received dismissal from being
        /// echoed.
        /// </summary>
        private void HandleAlertRemotely(IAlert alert, DismissReason reason)
        {
            string actionType;
            switch (reason)
            {
                case DismissReason.Undefined:
                default:
                    actionType = "Dismiss";
                    break;
                case DismissReason.ItemOpened:
                case DismissReason.ItemDeleted:
                    actionType = "Open";
                    break;
                case DismissReason.ItemAcknowledged:
                case DismissReason.RemoteDismissal:
                    return;
            }

            HandleAlertRemotely(alert, actionType);
        }

        /// <summary>
        /// Sends nothing when no linked devices are configured, when the own device is the only one
        /// listed, or when the alert has no ItemId. The logged-in account's device is dereferenced
        /// without a check.
        /// </summary>
        private void HandleAlertRemotely(IAlert alert, string actionType)
        {
            if(_serverSettingsService.LinkedAlertDeviceIds == null)
            {
                return;
            }

            var linkedAlertDevices = Device.From(_serverSettingsService.LinkedAlertDeviceIds, DeviceType.Unknown);
            linkedAlertDevices.RemoveAll(d => d.Id == _authService.LoggedInStandardOrParentAccount.Device.Id);

            if (linkedAlertDevices.Any() && !string.IsNullOrEmpty(alert.ItemId))
            {
                _pubNubService.SendMessageToDevices(new HandleAlertMessage
                {
                    Action = actionType,
                    AlertType = alert.Type.ToString(),
                    ItemId = alert.ItemId
                }, linkedAlertDevices);

                HandleMobileReminders(alert);
            }
        }

        /// <summary>
        /// Applies to incoming message alerts only, passing the alert's ItemId as the message group
        /// id.
        /// </summary>
        private void HandleMobileReminders(IAlert alert)
        {
            if (alert.Type != AlertType.IncomingMessage)
            {
                return;
            }

            var request = new VelnoTor.Messages.StopUnopenedMessageRemindersRequest
            {
                MessageGroupId = alert.ItemId,
                LinkedAlertDeviceIds = _serverSettingsService.LinkedAlertDeviceIds
            };
            _midatraService.StopUnopenedMessageReminders(request);
        }

        /// <summary>
        /// When AlertType does not parse, the ignored TryParse leaves the default AlertType value.
        /// </summary>
        private void OnReceivedHandleAlertMessage(HandleAlertMessage message)
        {
            Enum.TryParse(message.AlertType, out AlertType alertType);
            var alert = _alerts.FirstOrDefault(a => a.ItemId == message.ItemId && a.Type == alertType);

            // An unmatched message is cached so a later AddAlert for that item and type drops its
            // alert.
            if(alert == null)
            {
                _cachedHandleAlertMessages.RemoveAll(cm => DateTime.UtcNow - cm.CachedTime > TimeSpan.FromSeconds(120));
                _cachedHandleAlertMessages.Add(new CachedHandleAlertMessage(message, alertType));
                return;
            }
            else if (message.Action == "Dismiss" || message.Action == "Open")
            {
                _logger.Info($"Dismissing alert for {alert.Type} #{alert.ItemId} based on remote handle alert message");
                alert.Dismiss(DismissReason.RemoteDismissal);
            }
            else if (message.Action == "Snooze")
            {
                _logger.Info($"Snoozing alert for {alert.Type} #{alert.ItemId} based on remote handle alert message");
                alert.Snooze(true);
            }
        }

        /// <summary>
        /// Consumes only the first match, and its age is not checked here.
        /// </summary>
        private bool HasAlertBeenDismissedRemotely(IAlert alert)
        {
            var cachedHandleAlertMessage = _cachedHandleAlertMessages.FirstOrDefault(cm => alert.ItemId == cm.ItemId && alert.Type == cm.AlertType);
            if (cachedHandleAlertMessage != null)
            {
                _cachedHandleAlertMessages.Remove(cachedHandleAlertMessage);
            }

            return cachedHandleAlertMessage != null;
        }

        /// <summary>
        /// The message's value replaces the local state as is, including null.
        /// </summary>
        private void OnReceivedDeviceStatusChangedMessage(DeviceStatusChangedMessage deviceStatusChangedMessage)
        {
            _areAlertsEnabled = deviceStatusChangedMessage.AreAlertsEnabled;
            AlertsStateChanged(AreAlertsEnabled);
            _alertWindowManager.SetDeviceAlertsStatus(AreAlertsEnabled, deviceStatusChangedMessage.NextAlertStatusChange);
        }


        /// <summary>
        /// Sends the negation of the current state, with unknown mapped to true: null sends true,
        /// true sends false, false sends true. A missing or null reply raises an error status and
        /// resets the state to unknown, which reads as enabled.
        /// </summary>
        public async Task<DeviceStatus> SetDeviceAlertsStatus(DateTime? nextAlertStatusChange = null,
            bool untilNextSchedule = false)
        {
            List<DeviceStatus> deviceAlertStatutses;

            if (_caseService != null)
            {
                deviceAlertStatutses = await _caseService.SetDeviceAlertsStatus(!_areAlertsEnabled ?? true,
                    0,
                    nextAlertStatusChange,
                    untilNextSchedule);
            }
            else
            {
                deviceAlertStatutses = await _caseServiceProxy.SetDeviceAlertsStatus(_authService.LoggedInStandardOrParentAccount.Device.Id,
                    !_areAlertsEnabled ?? true,
                    nextAlertStatusChange,
                    untilNextSchedule);
            }

            var deviceAlertsStatus = deviceAlertStatutses?.FirstOrDefault();

            if (deviceAlertsStatus?.AreAlertsEnabled == null)
            {
                Globals.StatusManager.AddStatus(Status.Ids.ErrorSettingAlertsStatus);
            }

            _areAlertsEnabled = deviceAlertsStatus?.AreAlertsEnabled;
            AlertsStateChanged(AreAlertsEnabled);
            _alertWindowManager.SetDeviceAlertsStatus(AreAlertsEnabled, deviceAlertsStatus?.NextAlertStatusChange);

            return deviceAlertsStatus;
        }

        /// <summary>
        /// Without a case service, the proxy is queried for the given ids or for the own device,
        /// using id 0 when the account or device is missing.
        /// </summary>
        public async Task<List<DeviceStatus>> GetDeviceAlertsStatus(List<int> deviceIds = null)
        {
            if (_caseService != null)
            {
                return await _caseService.GetDeviceAlertsStatus(deviceIds);
            }
            else
            {
                return await _caseServiceProxy.GetDeviceAlertsStatus(deviceIds ?? new List<int> { _authService?.LoggedInStandardOrParentAccount?.Device?.Id ?? 0 });
            }
        }

        /// <summary>
        /// Uses the first returned status. A missing one raises an error status and leaves the
        /// state unknown, which reads as enabled.
        /// </summary>
        public async Task CheckDeviceAlertsStatus()
        {
            var deviceAlertStatutses = await GetDeviceAlertsStatus();
            var deviceAlertsStatus = deviceAlertStatutses?.FirstOrDefault();

            if (deviceAlertsStatus?.AreAlertsEnabled == null)
            {
                Globals.StatusManager.AddStatus(Status.Ids.ErrorCheckingAlertsStatus);
            }

            _areAlertsEnabled = deviceAlertsStatus?.AreAlertsEnabled;
            AlertsStateChanged(AreAlertsEnabled);
            _alertWindowManager.SetDeviceAlertsStatus(AreAlertsEnabled, deviceAlertsStatus?.NextAlertStatusChange);
        }
    }
}
