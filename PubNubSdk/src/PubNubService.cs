/*
 * Connects this device to PubNub, publishes Message objects to device, facility, organization or
 * broadcast channels, and routes received messages to typed handler actions. ConnectWithRetries
 * runs Connect under a Polly policy that retries forever with growing waits. Each Connect tears
 * down the old client, fetches fresh credentials, builds a new client, subscribes and then waits
 * five seconds for StatusCallback to report a connection. _status, set by StatusCallback and reset
 * by Disconnect, is the connection state every path checks. Sends run under a separate retry
 * policy, and a send that fails after its retries starts a reconnect. Handler and Connected
 * callbacks are posted to the supplied SynchronizationContext.
 */
using Newtonsoft.Json.Linq;
using NLog;
using Polly;
using PubnubApi;
using PubNubSdk.Messages;
using PubNubSdk.Messages.Wrapper;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TaskCanceledException = System.Threading.Tasks.TaskCanceledException;

namespace PubNubSdk
{
    public class PubNubService : IPubNubService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly ICredentialService _credentialService;
        private readonly SynchronizationContext _synchronizationContext;
        private Pubnub _pubNub;
        private SubscribeCallbackExt _subscribeCallback;
        /// <summary>
        /// Last status category reported by StatusCallback. IsConnected reads only this value, and
        /// Disconnect resets it so that each attempt needs a new connected report.
        /// </summary>
        private PNStatusCategory _status;

        private readonly AsyncPolicy _connectionPolicy;
        private readonly AsyncPolicy _sendMessagePolicy;
        private CancellationTokenSource _connectionPolicyCancellationToken;
        /// <summary>
        /// Seconds that Connect waits after subscribing before it checks _status.
        /// </summary>
        private const int CONNECTION_CALLBACK_TIMEOUT = 5;
        /// <summary>
        /// The retry wait grows 5 s per failure and is capped at 60 s: the first retry waits 5 s,
        /// the third 15 s, and the twelfth and every later retry wait 60 s.
        /// </summary>
        private const int RETRY_WAIT_TIME_INCREMENT = 5;
        private const int MAX_RETRY_WAIT_TIME = 60;

        /// <summary>
        /// Stops overlapping retry loops and tells StatusCallback that a non-connected status is
        /// part of an attempt rather than a dropped connection.
        /// </summary>
        private bool _isConnecting;

        private Config _config;
        private SdkCredentials _sdkCredentials;

        /// <summary>
        /// Receives the current connected state, through the synchronization context, after every
        /// status change and every failed connect attempt.
        /// </summary>
        public Action<bool> Connected { get; set; }

        public PubNubService(ICredentialService credentialService, SynchronizationContext synchronizationContext)
        {
            _credentialService = credentialService;
            _synchronizationContext = synchronizationContext;

            // Any exception from Connect, including its timeout, causes another attempt. The loop
            // ends only when Connect returns or the token is cancelled.
            _connectionPolicy = Policy
                .Handle<Exception>()
                .WaitAndRetryForeverAsync(
                    (retryNumber, context) => TimeSpan.FromSeconds(Math.Min(retryNumber * RETRY_WAIT_TIME_INCREMENT, MAX_RETRY_WAIT_TIME)),
                    (ex, retryCount, timeSpan, context) =>
                    {
                        _logger.Error(ex, $"Failure #{retryCount} to {context.OperationKey}.  Will retry after {timeSpan} seconds");
                        if (Connected != null)
                        {
                            // Posting lets listeners show the disconnected state after each
                            // failure, not only when a status event arrives.
                            _synchronizationContext?.Post(o => { Connected(IsConnected()); }, null);
                        }
                    });

            // Allows up to three attempts in total: the first, then retries after 3 s and 6 s,
            // since the wait is retryCount times 3 seconds.
            _sendMessagePolicy = Policy
                .Handle<Exception>()
                .WaitAndRetryAsync(2, 
                    retryCount => TimeSpan.FromSeconds(retryCount * 3),
                    (ex, timeSpan, retryCount, context) =>
                    {
                        var retryMessage = retryCount >= 2 ? "No more retries." : $"Will retry after {timeSpan} seconds.";
                        _logger.Error(ex, $"Failure #{retryCount} to {context.OperationKey}. {retryMessage}");
                    });
        }

        /// <summary>
        /// Because the method is async void, it returns to the caller at the first await and cannot
        /// be awaited. A call made while a loop is already running returns at once, and the config
        /// passed with that call is not stored.
        /// </summary>
        public async void ConnectWithRetries(Config config)
        {
            if (_isConnecting)
            {
                return;
            }

            _isConnecting = true;

            // Connect, every send and the automatic reconnect in StatusCallback all read this
            // stored config.
            _config = config;
            var context = new Context("ConnectToPubNub");
            // The new token source is kept in a field so that CancelConnecting can stop this loop.
            _connectionPolicyCancellationToken = new CancellationTokenSource();
            context.Add("CancellationTokenSource", _connectionPolicyCancellationToken);

            try
            {
                // Connect's bool result is discarded: success simply means that no exception
                // reached the policy.
                await _connectionPolicy.ExecuteAsync((ctx, ct) => Connect(), context, _connectionPolicyCancellationToken.Token);
            }
            catch (TaskCanceledException)
            {
                _logger.Error("Connect to PubNub retry Task was canceled.");
            }
            
            // Runs after success or a logged cancellation, which allows the next
            // ConnectWithRetries call to start.
            _isConnecting = false;
        }

        /// <summary>
        /// Does nothing when no loop is running. The lambda in ConnectWithRetries ignores the
        /// token, so cancellation takes effect between attempts or during a wait, not inside
        /// Connect itself.
        /// </summary>
        public void CancelConnecting()
        {
            if (!_isConnecting) { return; }

            try
            {
                _connectionPolicyCancellationToken.Cancel();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error canceling retry CancellationToken!");
            }
        }

        public async Task<bool> Connect()
        {
            _logger.Info("Connecting to PubNub...");

            // Tearing down first means repeated attempts never leave an old client or listener
            // behind. It also resets _status, so the check after the delay reflects only this
            // attempt.
            Disconnect();

            // Credentials are fetched on every attempt. A null result throws, and the connection
            // policy then retries.
            _sdkCredentials = await _credentialService.GetCredentials();

            if (_sdkCredentials == null)
            {
                throw new Exception("Error connecting to PubNub due to failure to obtain SDK credentials from e-Bridge Service");
            }

            // ReconnectionPolicy NONE turns off the client's own reconnecting, so StatusCallback
            // and failed sends are the only paths that reconnect. The PubNubLog sink is attached
            // only when Config enables it.
            var pnConfig = new PNConfiguration
            {
                SubscribeKey = _sdkCredentials.SdkSubscribeKey,
                PublishKey = _sdkCredentials.SdkPublishKey,
                SecretKey = _sdkCredentials.SdkSecret,
                LogVerbosity = PNLogVerbosity.BODY,
                PubnubLog = _config.EnableInternalPubNubLog ? new PubNubLog() : null,
                Uuid = _config.Uuid,
                ReconnectionPolicy = PNReconnectionPolicy.NONE,
                PresenceTimeout = _config.PubNubPresenceTimeoutInSeconds,
                Secure = true,
                Proxy = _config.Proxy
            };

            // The origin is overridden only when one is supplied; otherwise the client keeps its
            // default.
            if (!string.IsNullOrEmpty(_sdkCredentials.OriginName))
            {
                pnConfig.Origin = _sdkCredentials.OriginName;
            }

            _pubNub = new Pubnub(pnConfig);

            // The listener is added before subscribing so that the status event the subscription
            // produces is not missed.
            _subscribeCallback = new SubscribeCallbackExt(MessageCallback, PresenceCallback, StatusCallback);
            _pubNub.AddListener(_subscribeCallback);
            _logger.Debug("Subscribed to PubNub callbacks");

            if (SubscribeToChannels())
            {
                _logger.Info($"Subscribed to PubNub channels. Waiting {CONNECTION_CALLBACK_TIMEOUT} seconds for connection callback event...");

                // This is a fixed wait, not a wait on the event. A connection reported after five
                // seconds still counts as a failure here, and the next attempt's Disconnect
                // discards it.
                await Task.Delay(TimeSpan.FromSeconds(CONNECTION_CALLBACK_TIMEOUT));
                
                if (IsConnected())
                {
                    return true;
                }

                throw new Exception("Timed out connecting to PubNub.");
            }

            throw new Exception($"Error subscribing to channels: {_config.ServerName}, Organization id: {_config.OrganizationId},Facility id: {_config.FacilityId}Device id: {_config.DeviceId}");
        }

        /// <summary>
        /// With no client, this only resets _status. Connect passes false so that it does not
        /// cancel the retry loop it is running inside.
        /// </summary>
        public void Disconnect(bool cancelExistingConnectionAttempt = false)
        {
            _logger.Info("Disconnecting and uninitializing PubNub");

            if (cancelExistingConnectionAttempt)
            {
                CancelConnecting();
            }
            if (_pubNub != null)
            {
                // The client is disconnected, its listener removed and the client destroyed before
                // the reference is cleared, so no callbacks stay attached to a discarded client.
                _pubNub.Disconnect<string>();
                _pubNub.RemoveListener(_subscribeCallback);
                _pubNub.Destroy();
                _pubNub = null;
            }
            _status = PNStatusCategory.PNUnknownCategory;
        }

        /// <summary>
        /// Sends to one device at a time and stops at the first failure: earlier devices already
        /// have the message and later ones never get it. An empty list returns true.
        /// </summary>
        public bool SendMessageToDevices(Message message, List<Device> devices)
        {
            foreach (var device in devices)
            {
                if (!SendMessageUsingPolicy(message, ChannelType.Device, device.Id, device.Type))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same stop-at-first-failure loop as the device path. Facility channels always get
        /// DeviceType.Undefined.
        /// </summary>
        public bool SendMessageToFacilities(Message message, List<int> facilityIds)
        {
            foreach (var facilityId in facilityIds)
            {
                if (!SendMessageUsingPolicy(message, ChannelType.Facility, facilityId, DeviceType.Undefined))
                {
                    return false;
                }
            }

            return true;
        }

        public bool SendMessageToOrganizations(Message message, List<int> organizationIds)
        {
            foreach (var organizationId in organizationIds)
            {
                if (!SendMessageUsingPolicy(message, ChannelType.Organization, organizationId))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The broadcast channel takes no id suffix.
        /// </summary>
        public bool SendMessageToAll(Message message)
        {
            return SendMessageUsingPolicy(message, ChannelType.Broadcast);
        }

        /// <summary>
        /// Blocks the caller on .Result until the policy finishes. If every attempt fails, that is
        /// at least 9 s of waiting plus the time of three publish attempts.
        /// </summary>
        private bool SendMessageUsingPolicy(Message message, ChannelType channelType, int? destinationId = null, DeviceType deviceType = DeviceType.Undefined)
        {
            // A missing config or client fails at once, with no retries and no reconnect.
            if (!CanSendMessage(message))
            {
                return false;
            }

            // The operation key appears in retry logs; for ChannelType.Facility it reads
            // "SendfacilityPubNubMessage".
            var context = new Context($"Send{channelType.Name()}PubNubMessage");

            // ExecuteAndCaptureAsync records the final exception in the result instead of throwing
            // it, so failure is read from Outcome.
            var result = _sendMessagePolicy.ExecuteAndCaptureAsync(dontCareContext => Task.Run(() =>
            {
                SendMessage(message, channelType, destinationId, deviceType);
            }), context).Result;
            

            if (result.Outcome == OutcomeType.Successful)
            {
                return true;
            }

            _logger.Warn($"Error retrying sending {message}!");
            // A send that fails after all retries starts a reconnect without waiting for it. This
            // call does nothing if a retry loop is already running.
            ConnectWithRetries(_config);
            return false;
        }

        /// <summary>
        /// Changes the caller's message object: it sets FromDeviceId and fills MessageId only when
        /// empty. A message sent to several destinations, or retried, therefore keeps one id.
        /// </summary>
        private void SendMessage(Message message, ChannelType channelType, int? destinationId = null, DeviceType deviceType = DeviceType.Undefined)
        {
            message.FromDeviceId = _config.DeviceId;
            if (string.IsNullOrEmpty(message.MessageId))
            {
                message.MessageId = Guid.NewGuid().ToString();
            }
            // VoIP messages move to the voip channel only when IsNewKeySet is true; null counts as
            // false. The destination id stays the same.
            if (message.IsVoipMessage && _sdkCredentials.IsNewKeySet == true)
            {
                channelType = ChannelType.Voip;
            }
            // Example: server "production", Device and id 12 give "production.device.12", VoIP
            // redirect gives "production.voip.12", and Broadcast gives "production.broadcast".
            var serverChannel = _config.ServerName + "." + channelType.Name();
            if (channelType != ChannelType.Broadcast)
            {
                serverChannel += $".{destinationId}";
            }
            _logger.Info($"Sending {message} to {serverChannel}");
            // The key-set and FCM flags come from the current credentials, and the environment
            // flag comes from the server name.
            var pubNubMessage = new PubNubMessage(message, deviceType, _sdkCredentials.IsNewKeySet == true, IsProductionEnvironment(_config?.ServerName), _sdkCredentials.IsV1Fcm);
            _logger.Debug("Message contents: " + _pubNub.JsonPluggableLibrary.SerializeToJsonString(pubNubMessage));
            // Publishes synchronously on the Task.Run thread. An exception from this call is what
            // the send policy retries.
            var result = _pubNub.Publish()
                        .Message(pubNubMessage)
                        .Channel(serverChannel)
                        .Sync();
            _logger.Info($"Success sending {message} (time token: {result.Timetoken})");
        }

        /// <summary>
        /// Only these two exact, case-sensitive names count; any other name, including null, is
        /// treated as non-production.
        /// </summary>
        private bool IsProductionEnvironment(string serverName)
        {
            return serverName == "production" || serverName == "staging";
        }

        private bool CanSendMessage(Message message)
        {
            if (_config == null)
            {
                _logger.Warn($"Cannot send {message}, because _config is null");
                return false;
            }

            if (_pubNub == null)
            {
                _logger.Warn($"Error sending {message} because _pubNub is null!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Subscribes to five channels, and the device and voip channels both use DeviceId; with
        /// server "staging" and device 12 they are "staging.device.12" and "staging.voip.12".
        /// Execute does not wait for the connection, which is reported later through
        /// StatusCallback. An exception here returns false, and Connect turns that into a thrown
        /// error.
        /// </summary>
        private bool SubscribeToChannels()
        {
            try
            {
                _pubNub.Subscribe<string>()
                    .Channels(new[]
                    {
                        $"{_config.ServerName}.broadcast",
                        $"{_config.ServerName}.organization.{_config.OrganizationId}",
                        $"{_config.ServerName}.facility.{_config.FacilityId}",
                        $"{_config.ServerName}.device.{_config.DeviceId}",
                        $"{_config.ServerName}.voip.{_config.DeviceId}"
                    })
                    .Execute();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error subscribing to PubNub channels!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each received message type goes to exactly one of these actions. All five Zoom variants
        /// share ReceivedZoomMessage, so its handler must tell them apart by runtime type or Type.
        /// When an action is null, the message is only logged.
        /// </summary>
        public Action<ZoomMessage> ReceivedZoomMessage { get; set; }
        public Action<GetDashboardMessage> ReceivedGetDashboardMessage { get; set; }
        public Action<SetDashboardMessage> ReceivedSetDashboardMessage { get; set; }
        public Action<CaseChangedMessage> ReceivedCaseChangedMessage { get; set; }
        public Action<UploadLogsMessage> ReceivedUploadLogsMessage { get; set; }
        public Action<HandleAlertMessage> ReceivedHandleAlertMessage { get; set; }
        public Action<MovePtzCameraMessage> ReceivedMovePtzCameraMessage { get; set; }
        public Action<MovePtzCameraToMessage> ReceivedMovePtzCameraToMessage { get; set; }
        public Action<SetPtzPresetMessage> ReceivedSetPtzPresetMessage { get; set; }
        public Action<GoToPtzPresetMessage> ReceivedGoToPtzPresetMessage { get; set; }
        public Action<UpdateCachedDataMessage> ReceivedUpdateCachedDataMessage { get; set; }
        public Action<StartSendingTrackingUpdatesMessage> ReceivedStartSendingTrackingUpdatesMessage { get; set; }
        public Action<StopSendingTrackingUpdatesMessage> ReceivedStopSendingTrackingUpdatesMessage { get; set; }
        public Action<TrackingUpdateMessage> ReceivedTrackingUpdateMessage { get; set; }
        public Action<StoppedSendingTrackingUpdatesMessage> ReceivedStoppedSendingTrackingUpdatesMessage { get; set; }

        public Action<CheckForUpdateMessage> ReceivedCheckForUpdateMessage { get; set; }
        public Action<RestartAppMessage> ReceivedRestartAppMessage { get; set; }
        public Action<ReloginUserMessage> ReceivedReloginUserMessage { get; set; }
        public Action<GoToPercentageMessage> ReceivedGoToPercentageMessage { get; set; }
        public Action<LogoutUserMessage> ReceivedLogoutUserMessage { get; set; }
        public Action<DeviceStatusChangedMessage> ReceivedDeviceStatusChangedMessage { get; set; }

        /// <summary>
        /// Expects JSON with a "data" object whose "type" string names a MessageType member; the
        /// whole "data" object is then deserialized into the matching class. No filter is applied
        /// on FromDeviceId.
        /// </summary>
        private void MessageCallback(Pubnub pubnubObj, PNMessageResult<object> messageResult)
        {
            if(messageResult == null)
            {
                return;
            }
            _logger.Debug($"Received PubNub message. Channel: {messageResult.Channel}; Subscription: {messageResult.Subscription}; Time Token: {messageResult.Timetoken}; Publisher: {messageResult.Publisher}");

            try
            {
                var jsonParameter = messageResult.Message.ToString();
                _logger.Debug("Received json contents: " + jsonParameter);
                var message = JObject.Parse(jsonParameter);
                // A missing "data" or "type" property throws, and the catch below logs the error
                // and drops the message.
                var messageTypeText = message["data"]["type"].Value<string>();
                // The parse result is not checked. On failure messageType holds the enum's zero
                // value, so routing follows any case equal to zero, or else the default branch
                // logs the type as unknown.
                Enum.TryParse(messageTypeText, out MessageType messageType);
                switch (messageType)
                {
                    case MessageType.ZoomVideoCall:
                    {
                        ReceivedMessage(ReceivedZoomMessage, message.ExtractMessage<ZoomMessage>());
                        break;
                    }
                    case MessageType.StartZoomVideoCall:
                    {
                        ReceivedMessage(ReceivedZoomMessage, message.ExtractMessage<StartZoomVideoCallMessage>());
                        break;
                    }
                    case MessageType.RejectZoomVideoCall:
                    {
                        ReceivedMessage(ReceivedZoomMessage, message.ExtractMessage<RejectZoomVideoCallMessage>());
                        break;
                    }
                    case MessageType.ZoomVideoCallBusy:
                    {
                        ReceivedMessage(ReceivedZoomMessage, message.ExtractMessage<ZoomVideoCallBusyMessage>());
                        break;
                    }
                    case MessageType.JoinZoomVideoCall:
                    {
                        ReceivedMessage(ReceivedZoomMessage, message.ExtractMessage<JoinZoomVideoCallMessage>());
                        break;
                    }
                    case MessageType.GetDashboard:
                    {
                        ReceivedMessage(ReceivedGetDashboardMessage, message.ExtractMessage<GetDashboardMessage>());
                        break;
                    }
                    case MessageType.SetDashboard:
                    {
                        ReceivedMessage(ReceivedSetDashboardMessage, message.ExtractMessage<SetDashboardMessage>());
                        break;
                    }
                    case MessageType.CaseChanged:
                    {
                        ReceivedMessage(ReceivedCaseChangedMessage, message.ExtractMessage<CaseChangedMessage>());
                        break;
                    }
                    case MessageType.UploadLogs:
                    {
                        ReceivedMessage(ReceivedUploadLogsMessage, message.ExtractMessage<UploadLogsMessage>());
                        break;
                    }
                    case MessageType.HandleAlert:
                    {
                        ReceivedMessage(ReceivedHandleAlertMessage, message.ExtractMessage<HandleAlertMessage>());
                        break;
                    }
                    case MessageType.MovePtzCamera:
                    {
                        ReceivedMessage(ReceivedMovePtzCameraMessage, message.ExtractMessage<MovePtzCameraMessage>());
                        break;
                    }
                    case MessageType.MovePtzCameraTo:
                    {
                        ReceivedMessage(ReceivedMovePtzCameraToMessage, message.ExtractMessage<MovePtzCameraToMessage>());
                        break;
                    }
                    case MessageType.SetPtzPreset:
                    {
                        ReceivedMessage(ReceivedSetPtzPresetMessage, message.ExtractMessage<SetPtzPresetMessage>());
                        break;
                    }
                    case MessageType.GoToPtzPreset:
                    {
                        ReceivedMessage(ReceivedGoToPtzPresetMessage, message.ExtractMessage<GoToPtzPresetMessage>());
                        break;
                    }
                    case MessageType.UpdateCachedData:
                    {
                        ReceivedMessage(ReceivedUpdateCachedDataMessage, message.ExtractMessage<UpdateCachedDataMessage>());
                        break;
                    }
                    case MessageType.StartSendingTrackingUpdates:
                    {
                        ReceivedMessage(ReceivedStartSendingTrackingUpdatesMessage, message.ExtractMessage<StartSendingTrackingUpdatesMessage>());
                        break;
                    }
                    case MessageType.StopSendingTrackingUpdates:
                    {
                        ReceivedMessage(ReceivedStopSendingTrackingUpdatesMessage, message.ExtractMessage<StopSendingTrackingUpdatesMessage>());
                        break;
                    }
                    case MessageType.TrackingUpdate:
                    {
                        ReceivedMessage(ReceivedTrackingUpdateMessage, message.ExtractMessage<TrackingUpdateMessage>());
                        break;
                    }
                    case MessageType.StoppedSendingTrackingUpdates:
                    {
                        ReceivedMessage(ReceivedStoppedSendingTrackingUpdatesMessage, message.ExtractMessage<StoppedSendingTrackingUpdatesMessage>());
                        break;
                    }
                    case MessageType.CheckForUpdate:
                    {
                        ReceivedMessage(ReceivedCheckForUpdateMessage, message.ExtractMessage<CheckForUpdateMessage>());
                        break;
                    }
                    case MessageType.RestartApp:
                    {
                        ReceivedMessage(ReceivedRestartAppMessage, message.ExtractMessage<RestartAppMessage>());
                        break;
                    }
                    case MessageType.ReloginUser:
                    {
                        ReceivedMessage(ReceivedReloginUserMessage, message.ExtractMessage<ReloginUserMessage>());
                        break;
                    }
                    case MessageType.GoToPercentage:
                    {
                        ReceivedMessage(ReceivedGoToPercentageMessage, message.ExtractMessage<GoToPercentageMessage>());
                        break;
                    }
                    case MessageType.LogoutUser:
                    {
                        ReceivedMessage(ReceivedLogoutUserMessage, message.ExtractMessage<LogoutUserMessage>());
                        break;
                    }
                    case MessageType.DeviceStatusChanged:
                    {
                        ReceivedMessage(ReceivedDeviceStatusChangedMessage, message.ExtractMessage<DeviceStatusChangedMessage>());
                        break;
                    }
                    default:
                        _logger.Error("Received unknown PubNub message type: " + messageTypeText + "!");
                        break;
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Error receiving PubNub message!");
            }
        }

        /// <summary>
        /// Logs every received message, even one with no handler. The handler runs wherever the
        /// synchronization context runs posted work, not on the PubNub callback thread; with a null
        /// context it is never called.
        /// </summary>
        private void ReceivedMessage<T>(Action<T> handlerAction, T message) where T : Message
        {
            _logger.Info($"Received {message}");

            if (handlerAction != null)
            {
                _synchronizationContext?.Post(o => { handlerAction(message); }, null);
            }
        }

        /// <summary>
        /// Presence events are only logged.
        /// </summary>
        private void PresenceCallback(Pubnub pubnubObj, PNPresenceEventResult presenceResult)
        {
            if (presenceResult == null)
            {
                return;
            }

            _logger.Info("SubscribeCallback received PNPresenceEventResult");
            _logger.Info($"{presenceResult.Channel} {presenceResult.Occupancy} {presenceResult.Event}");
        }

        private void StatusCallback(Pubnub pubnubObj, PNStatus statusResult)
        {
            // Logs the old category before _status is overwritten with the new one.
            _logger.Info($"PubNub status changed from {_status} to {statusResult.Category}");
            if (statusResult.Error)
            {
                // Assumes ErrorData is present whenever Error is set.
                _logger.Error(statusResult.ErrorData.Throwable, "PubNub error data: " + statusResult.ErrorData.Information + ")");
            }

            _status = statusResult.Category;

            if (IsConnected())
            {
                _logger.Info("Connected to PubNub.");
            }
            else if(_isConnecting)
            {
                _logger.Error("Failed to connect to PubNub");
            }
            else
            { 
                _logger.Error("Disconnected from PubNub.");
                // Any other non-connected status is treated as a dropped connection and starts a
                // new retry loop. This is the reconnect path that stands in for the client's own,
                // which ReconnectionPolicy NONE turns off.
                ConnectWithRetries(_config);
            }

            if (Connected != null)
            {
                _synchronizationContext?.Post(o => { Connected(IsConnected()); }, null);
            }
        }

        /// <summary>
        /// Both the first connection and a reconnection count as connected; every other category,
        /// including the reset value, counts as disconnected.
        /// </summary>
        private bool IsConnected()
        {
            return _status == PNStatusCategory.PNConnectedCategory || _status == PNStatusCategory.PNReconnectedCategory;
        }
    }
}
