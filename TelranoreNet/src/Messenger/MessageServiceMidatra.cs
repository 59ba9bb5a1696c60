/*
 * Implements the messaging service on top of the Midatra SDK wrapper. The auth service raises
 * events that drive sign-in here: password, token or SSO login, then SMS or TOTP multi-factor
 * steps. Every successful path ends in ProcessAuthenticateResponse, which must run before the
 * signed-in device is reported and the connection is declared. Once connected, outgoing messages
 * are sent in batches with their attachments uploaded per row. The polls for new messages and for
 * statuses are guarded by in-progress flags and skip counters, and they share one escalation
 * counter. Server statuses, flag changes and downloaded attachments are turned into the base
 * class's events and message objects.
 */
namespace Telranor.eNet.Messenger
{
    using Telranor.eNet.Authorization;
    using Telranor.eNet.Authorization.MFA;
    using Telranor.eNet.Messenger.Devices;
    using Telranor.eNet.Messenger.Forwarding;
    using Telranor.eNet.Properties;
    using Telranor.eNet.SignalR;
    using Telranor.eNet.SignalRLocationTracking;
    using Telranor.eNet.Tracking;
    using Telranor.eNet.Windows;
    using Telranor.Utilities;
    using VelnoTor;
    using VelnoTor.Authentication;
    using VelnoTor.Devices;
    using VelnoTor.Messages;
    using VelnoTor.Shared;
    using NLog;
    using Polly;
    using PubNubSdk;
    using PubNubSdk.Messages;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// Messaging service backed by the Midatra SDK. It handles sign-in, sending in batches, polling
    /// for new messages and statuses, flag updates, and attachment download.
    /// </summary>
    public class MessageServiceMidatra : MessageService
    {
        /// <summary>
        /// SDK wrapper. It holds the current access and refresh tokens and the last
        /// AuthenticateResponse, which SignIn, ProcessAuthenticateResponse and the MFA handlers
        /// read after each authentication call.
        /// </summary>
        private IMidatraService _midatraService;
        private SignalRLocationTracking _signalRLocationTracking;
        private AuthService _authService;
        /// <summary>
        /// True while SignIn runs. While it is set, AccountLoggedOut does not unauthenticate the
        /// SDK. OnConnectedToServer and the end of SignIn clear it.
        /// </summary>
        private bool isLoggingIn;
        /// <summary>
        /// Set while GetMessageStatus is querying the server, so an overlapping poll is skipped
        /// instead of run twice. Its finally block clears it on every exit.
        /// </summary>
        private bool _getStatusInprogress;
        /// <summary>
        /// Counts consecutive status polls skipped because one was already in progress. Once it
        /// exceeds _maxSkipCount, the guard is overridden and the poll runs anyway.
        /// </summary>
        private int _getStatusSkipCount;
        /// <summary>
        /// Set while CheckForNewMessages is fetching unopened messages. Its finally block clears
        /// it, and so do ReinitializeAfterADelay and AccountLoggedOut.
        /// </summary>
        private bool _checkNewMessagesInprogress;
        /// <summary>
        /// Counts consecutive new-message polls skipped because of _checkNewMessagesInprogress. It
        /// works the same way as _getStatusSkipCount.
        /// </summary>
        private int _checkNewMessagesSkipCount;
        /// <summary>
        /// Shared by both polls. It counts how many times a stuck guard was forced open. When it
        /// passes _maxSkipCount, a communication error is raised. Any poll that finds its own guard
        /// clear resets it to 0.
        /// </summary>
        private int _initSkipCount;
        /// <summary>
        /// Retry policy for the destination list. Any exception is logged with its attempt number
        /// and retried up to three times, so there are at most four calls in total.
        /// </summary>
        private readonly Polly.AsyncPolicy _getDevicesPolicy;
        /// <summary>
        /// Device built from the last AuthenticateResponse in ProcessAuthenticateResponse. It is
        /// handed to the auth service after login, gets extra fields from GetDestinations, and is
        /// cleared when logout also clears the tokens.
        /// </summary>
        private Device _signedInDevice;
        private string _errorMessage;
        #region Constants
        /// <summary>
        /// Largest number of transaction ids put into one GetMessageStatuses request.
        /// </summary>
        private int _maxQueryItemCount = 500;
        /// <summary>
        /// Number of messages packed into one SendMessages request. Each batch becomes one
        /// MessageInfo with one recipient entry per message.
        /// </summary>
        private int _sendItemBatchCount = 100;
        /// <summary>
        /// Threshold for the poll skip counters and for _initSkipCount. With 10, a stuck poll is
        /// forced on its twelfth call: 11 skips take the counter from 0 to 11, and 11 &gt; 10 trips
        /// the override.
        /// </summary>
        private int _maxSkipCount = 10;
        private const string TEXT_TRANSACTION_ID = "TTT";
        private const string FILE_TRANSACTION_ID = "FFF";
        private const string SMS_TRANSACTION_ID = "SMS";
        private const string MMS_TRANSACTION_ID = "MMS";
        private const int DAYS_BEFORE_NEXT_ASK_MFA = 30;
        #endregion
        /// <summary>
        /// Child devices from the last device-update push. They are passed to GetDestinations as
        /// children of the signed-in device and stay null until such a push returns devices.
        /// </summary>
        private List<VelnoTor.Authentication.ChildDevice> _cachedChildDevices;
        /// <summary>
        /// Wires this service to auth, SDK, location-tracking and push events. It then starts a
        /// health check without awaiting it, so the constructor returns before the auth service
        /// hears the service is initialized.
        /// </summary>
        public MessageServiceMidatra(IMainWindow mainWindow, MessageListControl messageListControl, AuthService authService, IStatusManager statusManager, PubNubSdk.IPubNubService pubNubService, DeviceService deviceService, ServerSettingsService serverSettingsService, IMidatraService midatraService, ForwardingManager forwardingManager)
            : base(mainWindow, messageListControl, authService, statusManager, pubNubService, deviceService, serverSettingsService, midatraService, forwardingManager)
        {
            _midatraService = midatraService;
            _authService = authService;
            // Each handler below is invoked by the auth service. SignIn and the MFA handlers are
            // async void, so their errors are not seen by the raiser.
            authService.UserLoggedInLocally += SignIn;
            authService.AccountLoggedOut += AccountLoggedOut;
            authService.UserSumbitSmsCode += MfaSmsAuthenticate;
            authService.ResendSmsCode += MfaResendSmsCode;
            authService.TotpEnrollmentRequest += InitiateTotpEnrollment;
            authService.CompleteTotpEnrollment += CompleteTotpEnrollment;
            authService.ValidateTotp += ValidateTotp;
            authService.CancelTotpEnrollmentAndLogin += CancelTotpEnrollmentAndLogin;
            authService.SsoDiscoverUrlRequested += SsoDiscoverUrlRequested;

            // The tracking client's connection and trip events are re-raised through this
            // service's own events, so listeners only subscribe here.
            _signalRLocationTracking = new SignalRLocationTracking(authService);
            _signalRLocationTracking.ConnectingToSignalrServer += () => ConnectingToSignalrServer?.Invoke();
            _signalRLocationTracking.ConnectedToSignalrServer += () => ConnectedToSignalrServer?.Invoke();
            _signalRLocationTracking.ErrorConnectingToSignalrServer += () => ErrorConnectingToSignalrServer?.Invoke();
            _signalRLocationTracking.ReceivedTripUpdateMessage += (SignalR.ISignalrMessage message) => ReceivedTripUpdateMessage?.Invoke(message);
            _signalRLocationTracking.ReceivedStopTrackingMessage += (int linkedMessageOrCaseId) => ReceivedStopTrackingMessage?.Invoke(linkedMessageOrCaseId);
            
            // A push telling clients to refresh cached data triggers a device and destination
            // reload in ReceivedUpdateCachedDataMessage.
            pubNubService.ReceivedUpdateCachedDataMessage += ReceivedUpdateCachedDataMessage;
            // SDK callbacks may arrive off the UI thread. The handlers below marshal to the
            // dispatcher where they touch UI-facing state.
            _midatraService.OnCommunicationError += CommunicationErrorConnectingToServer;
            _midatraService.OnRefreshTokenInvalidError += RefreshTokenInvalidError;
            _midatraService.OnTokensRefreshed += OnTokensRefreshed;
            // Fire-and-forget: CheckHealth is async void and reports initialization to the auth
            // service once the health call completes.
            CheckHealth();

            // Used only by GetDestinations. GetDestinationsForDevice throws on an empty list, so
            // an empty answer is retried like a network error.
            _getDevicesPolicy = Policy
                .Handle<Exception>()
                .RetryAsync(3, (ex, retryCount) =>
                {
                    _logger.Error(ex, $"Error getting destination list (attempt #{retryCount}).");
                    return Task.CompletedTask;
                });
        }

        #region Connection Events

        /// <summary>
        /// Reports a generic communication error through the base error path on the UI dispatcher
        /// thread.
        /// </summary>
        private void CommunicationErrorConnectingToServer()
        {
            _uiDispatcher.Invoke(() => OnErrorConnectingToServer(JalnoDexErrors.CommunicationError));
        }

        /// <summary>
        /// When the refresh token is rejected while connected, the user sees a token error. During
        /// a login attempt, the tokens on the account being logged in are blanked instead, so the
        /// rejected pair is not reused.
        /// </summary>
        private void RefreshTokenInvalidError()
        {
            if (_isConnected)
            {
                _logger.Error("Error: invalid refresh token.");
                _uiDispatcher.Invoke(() => OnErrorConnectingToServer(JalnoDexErrors.RefreshTokenError));
            }
            else
            {
                if (_authService.AccountBeingLoggedIn != Account.Null)
                {
                    _authService.AccountBeingLoggedIn.User.AccessToken = string.Empty;
                    _authService.AccountBeingLoggedIn.User.RefreshToken = string.Empty;
                }
            }
        }

        /// <summary>
        /// Copies the SDK's newly refreshed tokens onto the logged-in standard or parent account,
        /// so its stored user matches what the SDK now uses. It does nothing when no such account
        /// is logged in.
        /// </summary>
        private void OnTokensRefreshed()
        {
            if (_authService.LoggedInStandardOrParentAccount != Account.Null)
            {
                _authService.LoggedInStandardOrParentAccount.User.AccessToken = _midatraService.GetAccessToken;
                _authService.LoggedInStandardOrParentAccount.User.RefreshToken = _midatraService.GetRefreshToken;
            }
        }

        /// <summary>
        /// Checks server health once. When unhealthy, it only waits one second, and the auth
        /// service is notified as initialized either way.
        /// </summary>
        private async void CheckHealth()
        {
            bool isHealthy = await _midatraService.GetHealth();
            if (!isHealthy)
            {
                await Task.Delay(1000);
            }
            _authService.OnInitializedEnetCommDll();
        }

        #endregion

        #region Send Messages
        /// <summary>
        /// Sends the messages in order, in batches of _sendItemBatchCount. Each batch goes out as
        /// one MessageInfo: every message adds a recipient, while priority, acknowledge request,
        /// subject, body and attachment names come from the batch's first message. The method
        /// returns true only when every message ends up marked sent. An empty list returns false
        /// without touching anything.
        /// </summary>
        public async Task<bool> SendMessages(List<Message> allMessages)
        {
            if (allMessages.Count == 0)
                return false;

            // Every part is set to SetPending before any request is made, so the UI shows the send
            // as in progress. Parts of messages that fail are later set to Cleared.
            foreach (Message message in allMessages)
            {
                foreach (MessagePart part in message.Parts)
                {
                    part.Sent.State = Flag.States.SetPending;
                }
            }

            // order matters
            List<List<Message>> messagesGroups = new List<List<Message>>();
            List<Message> messagesGroupToAdd = new List<Message>();
            // With 250 messages and a batch size of 100: indexes 0 to 99 fill the first group;
            // index 100 closes it and starts a new one; the same happens at 200; the last index
            // appends the final group of 50. A single message gives one group of one.
            for (int i = 0; i < allMessages.Count; i++)
            {
                if (messagesGroupToAdd.Count < _sendItemBatchCount)
                    messagesGroupToAdd.Add(allMessages[i]);
                else
                {
                    messagesGroups.Add(messagesGroupToAdd);
                    messagesGroupToAdd = new List<Message>() { allMessages[i] };
                }

                if (i == allMessages.Count - 1)
                    messagesGroups.Add(messagesGroupToAdd);
            }
            _logger.Log(LogLevel.Info, $"\t\t\tSending {allMessages.Count} items in {messagesGroups.Count} batch{(messagesGroups.Count > 1 ? "es" : "")}.");
            bool success = true;
            List<VelnoTor.Messages.MessageInfo> messagesStatuses = new List<VelnoTor.Messages.MessageInfo>();

            List<long> uploadedFileIds = new List<long>();
            int batchId = 0;
            #region Send messages
            // batchId counts from 1 and is used only in log lines.
            foreach (var messages in messagesGroups)
            {
                batchId++;
                if (messages.Count == 0)
                    continue;

                _logger.Log(LogLevel.Info, $"\t\t\tSending {batchId} batch. Items: [{string.Join(",", messages.Select(m => m.Id).ToList())}]");

                var messageInfos = new List<VelnoTor.Messages.MessageInfo>();
                // Each batch gets a fresh request id. LocalRefNum carries the local message id, so
                // results can be matched back to messages.
                string requestId = Guid.NewGuid().ToString();
                messageInfos.Add(new VelnoTor.Messages.MessageInfo
                {
                    RequestId = requestId,
                    Priority = (int)messages[0].Priority,
                    RequiresAcknowledge = messages[0].IsRequestingAcknowledge,
                    To = messages.Select(m => new VelnoTor.Messages.MessageUser
                    {
                        DeviceId = m.Recipient.Id,
                        LocalRefNum = m.Id
                    }).ToList(),
                    Subject = messages[0].Subject,
                    Body = messages[0].Parts.Where(m => m.Type == MessagePart.Types.Text).Select(m => m as TextMessagePart).FirstOrDefault()?.Text,
                    Attachments = messages[0].Parts.Where(f => f.Type == MessagePart.Types.File).Select(f => new VelnoTor.Messages.MessageAttachment
                    {
                        FileName = Path.GetFileName((f as FileMessagePart).Attachment.GetPath())
                    }).ToList(),
                });

                // A null result skips the whole batch. Its messages never become IsSent, so they
                // fall into the failure handling at the end.
                var result = await _midatraService.SendMessages(messageInfos);
                if (result == null)
                {
                    _logger.Log(LogLevel.Warn, $"\t\tReceived NULL response for SendMessages.");
                    continue;
                }

                // All batch results are kept for the final pass, which decides which messages
                // count as sent.
                messagesStatuses.AddRange(result);
                Dictionary<int, List<long>> fileAttachments = new Dictionary<int, List<long>>();
                foreach (var messageStatus in result)
                {
                    if (messageStatus.Error != null)
                    {
                        _logger.Log(LogLevel.Error, "\t\t" + messageStatus.Error.GetLogMessage());
                        continue;
                    }

                    // The first recipient's LocalRefNum identifies the local message. A result
                    // with no recipients yields 0.
                    int localRefNum = messageStatus?.To?.Count > 0 ? messageStatus.To[0].LocalRefNum.Value : 0;
                    // The server transaction id and receiving group are linked to the local
                    // message before the sent event is raised for its text row.
                    OnReceivedTransactionId(localRefNum, messageStatus.Id, messageStatus.ReceivingGroupId);
                    await HandleSentTextTransactionEvent(messageStatus);

                    // File ids are grouped by attachment RowId. One row can come back in several
                    // results, for example once per recipient, so each row collects a list of ids.
                    if (messageStatus.Attachments?.Count > 0)
                    {
                        foreach (var attachment in messageStatus.Attachments.Where(a => a.FileId != null))
                        {
                            if (attachment.FileId.HasValue)
                            {
                                if (!fileAttachments.ContainsKey(attachment.RowId))
                                    fileAttachments.Add(attachment.RowId, new List<long>());
                                fileAttachments[attachment.RowId].Add(attachment.FileId.Value);
                            }
                        }
                    }
                }
                if (fileAttachments.Keys.Count > 0)
                {
                    foreach (int key in fileAttachments.Keys)
                    {
                        // One upload request is made per row, carrying every file id collected for
                        // it. The bytes come from the file part whose Number equals that row id.
                        // When no part matches, the request has no binary data.
                        var requestFile = new FileAttachment() { FileIds = fileAttachments[key] };
                        if (allMessages.Count == 0)
                        {
                            _logger.Log(LogLevel.Error, "\t\t\tError send attachment: empty message.");
                            break;
                        }

                        var filePart = allMessages[0].Parts.FirstOrDefault(p => p.Type == MessagePart.Types.File && p.Number == key);
                        if (filePart != null)
                            requestFile.BinaryData = File.ReadAllBytes((filePart as FileMessagePart).Attachment.GetPath());

                        // Each file id confirmed by the upload is added to uploadedFileIds, and a
                        // sent event is raised for the attachment row, including for attachments
                        // that returned no id.
                        var attUploadResult = await _midatraService.UploadAttachment(requestFile);
                        if (attUploadResult != null)
                        {
                            foreach (VelnoTor.Messages.MessageInfo fileMessageStatus in attUploadResult)
                            {
                                if (fileMessageStatus.Attachments?.Count > 0)
                                {
                                    foreach (VelnoTor.Messages.MessageAttachment attachment in fileMessageStatus.Attachments)
                                    {
                                        if (attachment.FileId.HasValue)
                                            uploadedFileIds.Add(attachment.FileId.Value);
                                        await HandleSentFileTransactionEvent(fileMessageStatus, attachment);
                                    }
                                }
                            }
                        }

                    }
                }
            }
            #endregion

            // mark messages whose text and attachments were all accepted as sent
            foreach (var messageStatus in messagesStatuses)
            {
                if (messageStatus.Error != null)
                    continue;

                // For each accepted result, the local message is located by LocalRefNum.
                int localRefNum = messageStatus.To?.Count > 0 ? messageStatus.To[0].LocalRefNum.Value : 0;
                bool allAttachmentsUploaded = true;
                if (messageStatus.Attachments?.Count > 0)
                {
                    // A message counts as sent only if every file id the server assigned to its
                    // attachments was confirmed by an upload. For example, ids 7 and 8 with only 7
                    // uploaded leave the message unsent.
                    if (messageStatus.Attachments.Any(a => a.FileId.HasValue && !uploadedFileIds.Contains(a.FileId.Value)))
                        allAttachmentsUploaded = false;
                }

                // A sent message is removed from its queued send item, so queue processing will
                // not send it again.
                Message sentMessage = allMessages.FirstOrDefault(m => m.Id == localRefNum);
                if (sentMessage != null && allAttachmentsUploaded)
                {
                    sentMessage.IsSent = true;
                    SendItem sendItem = GetSendItem(sentMessage.Id);
                    if (sendItem != null)
                        sendItem.Messages.RemoveAll(m => m.Id == sentMessage.Id);
                }
            }

            // Failure path: a message is failed when its batch got no response, its result had an
            // error, or an attachment was not confirmed.
            if (allMessages.Exists(m => !m.IsSent))
            {
                List<Message> failedMessages = allMessages.Where(m => !m.IsSent).ToList();
                _logger.Log(LogLevel.Warn, $"\t\t\tFailed items: [" + string.Join(",", failedMessages.Select(m => m.Id).ToList()) + "]");

                // sending failed clear messages
                foreach (Message message in failedMessages)
                {
                    foreach (MessagePart part in message.Parts)
                    {
                        // Parts go back to Cleared so the UI no longer shows them pending. The
                        // failed-send count is incremented and written to the database without
                        // awaiting the write.
                        part.Sent.State = Flag.States.Cleared;
                    }

                    message.FailedSendCount++;
                    _messageDatabase.UpdateFailedSendCountAsync(message.Id, message.FailedSendCount);
                }

                success = false;

                // Only the send item of the first failed message is moved to ErrorSending.
                Message message2 = allMessages.FirstOrDefault(m => !m.IsSent);
                if (message2 != null)
                    await OnMessageError(message2.Id);
            }

            return success;
        }

        /// <summary>
        /// Raises the sent event for a message's text row, using the server's GMT send time
        /// converted to local time. It runs synchronously and returns an already completed task.
        /// </summary>
        private Task HandleSentTextTransactionEvent(VelnoTor.Messages.MessageInfo messageInfo)
        {
            var args = new SentMessageEventArgs();
            args.TransactionId = messageInfo.Id;
            args.PartNumber = messageInfo.RowId;
            args.SentTime = Time.GmtToLocal(messageInfo.Date);
            args.TransactionType = TransactionTypes.Text;

            OnSentMessage(args);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Same as the text variant, but the part number is the attachment's RowId and the
        /// transaction type is File. The time still comes from the message-level Date.
        /// </summary>
        private Task HandleSentFileTransactionEvent(VelnoTor.Messages.MessageInfo messageInfo, VelnoTor.Messages.MessageAttachment messageAttachment)
        {
            var args = new SentMessageEventArgs();
            args.TransactionId = messageInfo.Id;
            args.PartNumber = messageAttachment.RowId;
            args.SentTime = Time.GmtToLocal(messageInfo.Date);
            args.TransactionType = TransactionTypes.File;
            
            OnSentMessage(args);
            return Task.CompletedTask;
        }
        #endregion Send Messages


        public override string GetServiceName()
        {
            return "Midatra Service";
        }

        /// <summary>
        /// Clears the login flag before the base class announces the connection, so a logout raised
        /// from its handlers can unauthenticate normally.
        /// </summary>
        protected override void OnConnectedToServer()
        {
            isLoggingIn = false;
            base.OnConnectedToServer();
        }

        /// <summary>
        /// The three tracking members forward directly to the SignalR location-tracking client
        /// created in the constructor.
        /// </summary>
        public override void OnReceivedMidatraTrackingMessage()
        {
            _signalRLocationTracking.OnReceivedMidatraTrackingMessage();
        }

        public override void SendArrivedMessage(Trip trip)
        {
            _signalRLocationTracking.SendArrivedMessage(trip);
        }

        public override void SendStopTrackingMessage(Trip trip)
        {
            _signalRLocationTracking.SendStopTrackingMessage(trip);
        }


        /// <summary>
        /// A single message is sent as a batch of one, so it follows exactly the same success and
        /// failure rules.
        /// </summary>
        protected override async Task<bool> SendMessage(Message message)
        {
            return await SendMessages(new List<Message>() { message });
        }

        protected override async Task<bool> SendBatchMessages(List<Message> messages)
        {
            return await SendMessages(messages);
        }

        /// <summary>
        /// Fetches unopened messages from the server, converts each one, raises it as received, and
        /// flags it Received on the server. It does nothing while disconnected.
        /// </summary>
        public override async Task CheckForNewMessages()
        {
            if (!_isConnected)
                return;

            // While a previous check is running, calls are skipped and counted. Past _maxSkipCount
            // the counter resets, _initSkipCount grows, and this call proceeds anyway. If
            // _initSkipCount also passes the limit, a communication error is raised, but the check
            // still runs.
            if (_checkNewMessagesInprogress)
            {
                if (_checkNewMessagesSkipCount > _maxSkipCount)
                {
                    _logger.Log(LogLevel.Warn, $"Init checking for new messages skip count after {_maxSkipCount} skips.");
                    _checkNewMessagesSkipCount = 0;
                    _initSkipCount++;
                    if (_initSkipCount > _maxSkipCount)
                    {
                        ErrorGettingMessagesFromService();
                    }
                }
                else
                {
                    _checkNewMessagesSkipCount++;
                    _logger.Log(LogLevel.Warn, "Skip checking for new messages previous check in progress.");
                    return;
                }
            }
            else
            {
                _checkNewMessagesSkipCount = 0;
                _initSkipCount = 0;
            }

            // The flag is set here, and the finally block clears it on every exit, including
            // exceptions.
            _checkNewMessagesInprogress = true;
            _logger.Log(LogLevel.Info, "Checking for new messages...");
            List<VelnoTor.Messages.MessageInfo> statuses;
            try
            {
                _statusManager.AddStatus(Status.Ids.CheckingForMessages);

                var unopenedMessagesRequest = new UnopenedMessagesRequest();
                // A positive age threshold limits the query to messages newer than now minus that
                // many seconds; for example, 3600 gives a StartDate one hour ago in UTC. A
                // threshold of 0 or less sends no StartDate.
                if (_serverSettingsService.NewMessagesAgeThresholdInSeconds > 0)
                    unopenedMessagesRequest.StartDate = DateTime.UtcNow - Time.GetTimeSpan(_serverSettingsService.NewMessagesAgeThresholdInSeconds, Time.Unit.Seconds);

                statuses = await _midatraService.GetUnopenedMessages(unopenedMessagesRequest);

                #region Process results
                // A null list is logged as an error, and an empty list does nothing.
                if (statuses != null)
                {
                    if (statuses?.Count > 0)
                    {
                        foreach (var messageStatus in statuses)
                        {
                            if (messageStatus.Error != null)
                            {
                                _logger.Log(LogLevel.Error, "\t\t" + messageStatus.Error.GetLogMessage());
                                continue;
                            }

                            // An id of 0 means the server sent an empty entry, so it is logged and
                            // skipped.
                            if (messageStatus.Id == 0)
                            {
                                _logger.Log(LogLevel.Error, "\t\tCheckForNewMessages: empty message received.");
                                continue;
                            }

                            // Each message has its own try block, so one bad conversion or
                            // download does not stop the rest. The Received flag is set only after
                            // the message has been raised locally.
                            try
                            {
                                var message = await MessageInfoToMessage(messageStatus);
                                message.Direction = Directions.Incoming;
                                OnReceivedMessage(message);
                                await SetMessageFlag(message, Flag.Types.Received, true);
                            }
                            catch (Exception e)
                            {
                                _logger.Log(LogLevel.Error, e, "\t\tCheckForNewMessages Exception");
                            }
                        }
                    }
                }
                else
                    _logger.Log(LogLevel.Error, $"\t\tError getting new messages.");
                #endregion Process results
            }
            catch (Exception e)
            {
                _logger.Log(LogLevel.Error, e, "\t\tCheckForNewMessages Exception");
                return;
            }
            finally
            {
                _checkNewMessagesInprogress = false;
            }
        }

        /// <summary>
        /// Polls the server for the status of displayed messages whose parts are not all complete,
        /// and raises status events for the text body and each attachment row. It uses the same
        /// skip and escalation scheme as CheckForNewMessages, with its own guard flag and counter.
        /// </summary>
        public override async Task GetMessageStatus()
        {
            if (!_isConnected)
                return;

            if (_getStatusInprogress)
            {
                if (_getStatusSkipCount > _maxSkipCount)
                {
                    _logger.Log(LogLevel.Warn, $"Init checking message statuses skip count after {_maxSkipCount} skips.");
                    _getStatusSkipCount = 0;
                    _initSkipCount++;
                    if (_initSkipCount > _maxSkipCount)
                    {
                        ErrorGettingMessagesFromService();
                    }

                }
                else
                {
                    _getStatusSkipCount++;
                    _logger.Log(LogLevel.Warn, "Skip checking message statuses previous check in progress.");
                    return;
                }
            }
            else
            {
                _getStatusSkipCount = 0;
                _initSkipCount = 0;
            }

            _getStatusInprogress = true;
            _logger.Log(LogLevel.Info, "Checking message statuses...");

            try
            {
                List<List<Message>> messageGroups = new List<List<Message>>();
                var messagesInprocess = new List<Message>();
                // Messages are skipped when their status is already complete or when they are
                // marked as not found on the server. Messages with any negative part transaction
                // id or number are also skipped, as are those whose parts are all complete.
                foreach (var message in _displayedMessages.Messages)
                {
                    if (message.IsStatusComplete)
                        continue;

                    if (message.Error != null && message.Error.Type == MessageError.Types.MesssageNotFoundOnServer)
                        continue;

                    bool hasValidTransactionAndNumbers = true;
                    bool isHandled = true;
                    foreach (var part in message.Parts)
                    {
                        // A single negative transaction id or part number excludes the whole
                        // message, and the rest of its parts are not inspected.
                        if (part.TransactionId < 0 || part.Number < 0)
                        {
                            hasValidTransactionAndNumbers = false;
                            break;
                        }

                        if (!part.IsStatusComplete())
                            isHandled = false;
                    }

                    // ignore rogue messages(transactionId == -1 or partNumber == -1)
                    if (!hasValidTransactionAndNumbers)
                        continue;

                    // ignore processed messages
                    if (isHandled)
                        continue;

                    // Messages are chunked into groups of _maxQueryItemCount. For example, 1,200
                    // pending messages give groups of 500, 500 and 200.
                    if (messagesInprocess.Count < _maxQueryItemCount)
                        messagesInprocess.Add(message);
                    else
                    {
                        messageGroups.Add(messagesInprocess);
                        messagesInprocess = new List<Message> { message };
                    }
                }

                if (messagesInprocess.Count <= _maxQueryItemCount)
                    messageGroups.Add(messagesInprocess);

                foreach (var messages in messageGroups)
                {
                    #region Get Message Statuses
                    if (messages.Count > 0)
                    {
                        // Each message is queried by its transaction id with a fresh request id.
                        var messageStatuses = new List<VelnoTor.Messages.MessageStatus>();
                        foreach (Message message in messages)
                        {
                            messageStatuses.Add(new VelnoTor.Messages.MessageStatus()
                            {
                                Id = message.TransactionId,
                                RequestId = Guid.NewGuid().ToString()
                            });
                        };
                        List<VelnoTor.Messages.MessageStatus> result = await _midatraService.GetMessageStatuses(messageStatuses);
                        if (result != null)
                        {
                            // process results
                            foreach (var messageStatus in result)
                            {
                                if (messageStatus.Error != null)
                                {
                                    // A not-found answer marks the displayed message with
                                    // MesssageNotFoundOnServer, so later polls exclude it.
                                    if (messageStatus.Error.Code == ErrorCode.MessageNotFound)
                                    {
                                        _logger.Log(LogLevel.Warn, $"\t\t{messageStatus.Error.GetLogMessage()} Message Id: {messageStatus.Id} ");
                                        if (messageStatus.Id != 0)
                                        {
                                            Message message = _displayedMessages.Messages.FirstOrDefault(m => m.TransactionId == messageStatus.Id);
                                            message?.SetErrorType(MessageError.Types.MesssageNotFoundOnServer);
                                        }
                                    }
                                    else
                                        _logger.Log(LogLevel.Error, "\t\t" + messageStatus.Error.GetLogMessage());

                                    continue;
                                }

                                // The body status is processed first, then each attachment status,
                                // all under the message's transaction id.
                                await ProcessMessageStatus(messageStatus.Id, messageStatus.Body);
                                if (messageStatus.Attachments?.Count > 0)
                                    foreach (var attachmentStatus in messageStatus.Attachments)
                                        await ProcessMessageStatus(messageStatus.Id, attachmentStatus);
                            }
                            // A non-null result skips the error log below, which is reached only
                            // when the server returned null for the group.
                            continue;
                        }

                        _logger.Log(LogLevel.Error, $"\t\tError getting message statuses.");
                    }
                    #endregion Get Message Statuses
                }
                return;
            }
            catch (Exception e)
            {
                _logger.Log(LogLevel.Error, e, "\t\tGetting message statuses exception");
                return;
            }
            finally
            {
                _getStatusInprogress = false;
            }
        }

        /// <summary>
        /// Updating a flag on request uses the same SetMessageFlag path as the received flag set
        /// after an incoming message.
        /// </summary>
        public override async Task SetMessageFlagOnServer(Message message, Flag.Types type, bool set)
        {
            await SetMessageFlag(message, type, set);
        }

        /// <summary>
        /// Raises connecting, then makes one health call. On success it clears both poll guards and
        /// their skip counters, leaving _initSkipCount as it is, and reports connected. Otherwise
        /// it reports a communication error.
        /// </summary>
        protected override async void ReinitializeAfterADelay()
        {
            OnConnectingToServer();
            bool isHealthy = await _midatraService.GetHealth();
            if (isHealthy)
            {
                _getStatusInprogress = false;
                _checkNewMessagesInprogress = false;
                _getStatusSkipCount = 0;
                _checkNewMessagesSkipCount = 0;
                OnConnectedToServer();
            }
            else
            {
                OnErrorConnectingToServer(JalnoDexErrors.CommunicationError);
            }
        }

        /// <summary>
        /// Marks the send item that holds this message as ErrorSending.
        /// </summary>
        protected async Task OnMessageError(int messageId)
        {
            SendItem sendItem = GetSendItem(messageId);
            sendItem.State = SendItem.States.ErrorSending;
        }

        /// <summary>
        /// When the message's send item is already Sent, the message is removed from it before the
        /// state change is forwarded to the SendItem overload.
        /// </summary>
        protected override async Task UpdateSendQue(Message message, SendItem.States newState)
        {
            SendItem sendItem = GetSendItem(message);
            if (sendItem != null)
            {
                if (sendItem.State == SendItem.States.Sent)
                    sendItem.Messages.RemoveAll(m => m.Id == message.Id);
                await UpdateSendQue(sendItem, newState);
            }
        }

        /// <summary>
        /// A state change is ignored when it would not change the state, or when it would move an
        /// item from ErrorSending to Sent. Any other change is applied and the send queue is
        /// reprocessed.
        /// </summary>
        protected override async Task UpdateSendQue(SendItem sendItem, SendItem.States newState)
        {
            if (sendItem != null)
            {
                bool invokeProcessSendQue = true;
                if ((newState == SendItem.States.Sent && sendItem.State == SendItem.States.ErrorSending) ||
                    sendItem.State == newState)
                    invokeProcessSendQue = false;

                if (invokeProcessSendQue)
                {
                    _logger.Log(LogLevel.Info, $"Updating send item state: {sendItem} to {newState}");
                    sendItem.State = newState;
                    await ProcessSendQue();
                }
            }
        }

        /// <summary>
        /// Connects or disconnects location tracking to match the tracking setting, only when the
        /// state actually differs. Child logins never change the tracking connection.
        /// </summary>
        public override void OnServerSettingsUpdated(Account account)
        {
            if (Globals.Settings.Tracking.Enable)
            {
                if (account.Device.LoginType != LoginType.Child && !_signalRLocationTracking.IsConnected)
                    _signalRLocationTracking.ConnectToServer();
            }
            else
            {
                if (account.Device.LoginType != LoginType.Child && _signalRLocationTracking.IsConnected)
                    _signalRLocationTracking.DisconnectFromServer();
            }
        }

        /// <summary>
        /// Raised when both polls have forced their guards too often. It reports a communication
        /// error to the auth service on the UI dispatcher.
        /// </summary>
        private void ErrorGettingMessagesFromService()
        {
            _uiDispatcher.Invoke(() => _authService.OnErrorConnectingToJalnoDex(JalnoDexErrors.CommunicationError));
        }

        /// <summary>
        /// Resets every poll guard and counter so the next session starts clean. The SDK session is
        /// dropped only when no login is in progress, the account is not a child login, and the
        /// user asked for tokens to be cleared on logout.
        /// </summary>
        private void AccountLoggedOut(Account account)
        {
            _getStatusInprogress = false;
            _getStatusSkipCount = 0;
            _checkNewMessagesInprogress = false;
            _checkNewMessagesSkipCount = 0;
            _initSkipCount = 0;

            if (!isLoggingIn && account.Device.LoginType != LoginType.Child)
            {
                if (account.User.ClearTokenOnLogout)
                {
                    _midatraService.UnAuthenticate();
                    _signedInDevice = null;
                }
            }
        }

        /// <summary>
        /// Stores the refresh token in application settings only when it is non-empty and differs
        /// by ordinal comparison from the saved one, so the settings file is written only on real
        /// changes.
        /// </summary>
        private static void SaveRefreshTokenLocally(string refreshToken)
        {
            if (!string.IsNullOrEmpty(refreshToken))
            {
                if (!string.Equals(Properties.Settings.Default.RefreshToken, refreshToken, StringComparison.Ordinal))
                {
                    Properties.Settings.Default.RefreshToken = refreshToken;
                    Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Hands the saved refresh token to the SDK only when the SDK has none of its own, so a
        /// token already in memory is never overwritten.
        /// </summary>
        private void LoadSavedRefreshToken()
        {
            if (string.IsNullOrEmpty(_midatraService.GetRefreshToken) && !string.IsNullOrEmpty(Properties.Settings.Default.RefreshToken))
            {
                _midatraService.LoadSavedRefreshTokenFromClient(Properties.Settings.Default.RefreshToken, "");
            }
        }

        #region SignIn
        /// <summary>
        /// Logs a user in and routes the result. With no MFA, it finishes the login and connects.
        /// When MFA is required, it passes the details to the auth service's MFA flow. On failure,
        /// it maps the first server error code and decides whether to show the error, keep an
        /// existing parent session, or report a connection error.
        /// </summary>
        public async void SignIn(User user)
        {
            LoadSavedRefreshToken();

            isLoggingIn = true;
            _logger.Info($"_midatraService.Authenticate({user?.Username})");
            bool hasLoggedIn = false;

            // A password login is used when the user is not SSO or has no access token, and a
            // password is present. Otherwise a stored access token is used. An SSO user with
            // neither gets an organization login error, and hasLoggedIn stays false.
            if ((!user.IsSso || string.IsNullOrEmpty(user.AccessToken)) && !string.IsNullOrEmpty(user.Password))
            {
                hasLoggedIn = await _midatraService.Authenticate(user.Username, user.Password, GetDeviceFingerprint());
            }
            else if (!string.IsNullOrEmpty(user.AccessToken))
            {
                hasLoggedIn = await _midatraService.AuthenticateWithToken(user.Username, user.AccessToken, user.RefreshToken, user.LoginType);
            }
            else
            {
                _logger.Warn($"No access token for login sso user {user.Username}");
                _authService.OnErrorLoggingUserIntoServer($"Error logging in as {user.DisplayName} (organization login error)");
            }

            if (hasLoggedIn)
            {
                SaveRefreshTokenLocally(_midatraService.GetRefreshToken);
                // A response without an MFA type completes the login here. Any other type hands
                // over to the auth service, and the login finishes later in one of the MFA
                // handlers below.
                if (_midatraService.AuthenticateResponse.MfaType == VelnoTor.Authentication.MfaType.None)
                {
                    // This only applies to credential logins of non-child accounts that returned a
                    // token.
                    if (_midatraService.AuthenticateResponse.LoginType != (int)LoginType.Child && string.IsNullOrEmpty(user.AccessToken) && !string.IsNullOrEmpty(_midatraService.AuthenticateResponse.Token))
                    {
                        // This path means logging in 1-pass using credentails
                        user.AccessToken = _midatraService.AuthenticateResponse.Token;
                        user.RefreshToken = _midatraService.AuthenticateResponse.RefreshToken;
                    }
                    await ProcessAuthenticateResponse();
                    _authService.OnReceivedLoggedInDevice(_signedInDevice);
                    OnConnectedToServer();
                }
                else
                {
                    // TOTP enrollment is treated as required when the response carries a non-blank
                    // token.
                    _authService.AuthWithMfa(new MFALoginUser
                    {
                        MfaType = _midatraService.AuthenticateResponse.MfaType,
                        UserName = user?.Username,
                        LoginType = (LoginType)_midatraService.AuthenticateResponse.LoginType,
                        PhoneNumber = _midatraService.AuthenticateResponse.PhoneNumber,
                        TotpEnrollmentRequired = !string.IsNullOrWhiteSpace(_midatraService.AuthenticateResponse.Token),
                        DoNotAskDurationInSeconds = _midatraService.AuthenticateResponse.MfaDoNotAskDurationInSeconds
                    });
                }
            }
            else
            {
                // Only three server codes are mapped. Anything else, or no errors at all, leaves
                // Undefined.
                JalnoDexErrors errorCode = JalnoDexErrors.Undefined;
                if (_midatraService.AuthenticateResponse?.Errors?.Count > 0)
                {
                    switch (_midatraService.AuthenticateResponse.Errors[0].Code)
                    {
                        case ErrorCode.InvalidCredentials:
                            errorCode = JalnoDexErrors.InvalidCredentials;
                            break;
                        case ErrorCode.AccountLocked:
                            errorCode = JalnoDexErrors.InvalidLogin;
                            break;
                        case ErrorCode.UnExpectedError:
                            errorCode = JalnoDexErrors.UnExpectedError;
                            break;
                    }

                    // The server's own message is shown for every mapped or unmapped code except
                    // UnExpectedError.
                    if (errorCode != JalnoDexErrors.UnExpectedError)
                        _authService.OnErrorLoggingUserIntoServer(_midatraService.AuthenticateResponse?.Errors?.FirstOrDefault()?.Message);
                }

                // When a parent account is already logged in and the error was mapped to a known
                // code, the error is shown. The existing connection is then re-announced one
                // second later on the application dispatcher, so the parent session stays usable.
                if (_authService.ParentAccount.IsLoggedIn && errorCode != JalnoDexErrors.Undefined && errorCode != JalnoDexErrors.UnExpectedError)
                {
                    if (OnErrorConnectingToJalnoDex != null)
                        _uiDispatcher.Invoke(OnErrorConnectingToJalnoDex, errorCode);
                    if (OnConnectedToJalnoDex != null)
                        Task.Delay(1000).ContinueWith(_ => Application.Current.Dispatcher.Invoke(() => OnConnectedToServer()));
                }
                else
                {
                    // With a parent logged in and a different user failing with an unknown error,
                    // only a generic login error is raised, and the method returns early after
                    // clearing the login flag itself.
                    if (_authService.ParentAccount.IsLoggedIn && _authService.AccountBeingLoggedIn != Account.Null)
                    {
                        if (_authService.ParentAccount.User?.Username != _authService.AccountBeingLoggedIn.User?.Username)
                        {
                            if (errorCode == JalnoDexErrors.Undefined || errorCode == JalnoDexErrors.UnExpectedError)
                            {
                                _authService.OnErrorLoggingUserIntoServer();
                                isLoggingIn = false;
                                return;
                            }
                        }
                    }

                    // Invalid credentials go to the login error event. Every other remaining case
                    // goes through the base connection-error path.
                    if (errorCode == JalnoDexErrors.InvalidCredentials)
                    {
                        if (OnErrorConnectingToJalnoDex != null)
                            _uiDispatcher.Invoke(OnErrorConnectingToJalnoDex, errorCode);
                    }
                    else
                    {
                        OnErrorConnectingToServer(errorCode);
                    }
                }
            }

            // Reached on every path except the early return, which clears the flag itself.
            isLoggingIn = false;
        }

        /// <summary>
        /// Builds the SSO start URL for the given email with client type "PC", and hands either the
        /// URL or the exception message to the auth service on the UI dispatcher.
        /// </summary>
        private void SsoDiscoverUrlRequested(string email)
        {
            try
            {
                var redirectUrl = _midatraService.BuildSsoStartUrl(email, "PC");
                _uiDispatcher.Invoke(() => _authService.OnSsoDiscoverResponse(redirectUrl));
            }
            catch (Exception ex)
            {
                _uiDispatcher.Invoke(() => _authService.OnSsoError(ex.Message));
            }
        }

        /// <summary>
        /// Runs after every successful authentication. It reports the app version and device type,
        /// then builds _signedInDevice from the response. For non-child logins it also publishes
        /// the allowed extensions and live-streaming settings, then loads destinations. Callers
        /// rely on _signedInDevice being set before they report the device.
        /// </summary>
        private async Task ProcessAuthenticateResponse()
        {
            var updateRequest = new UpdateDeviceInfoRequest()
            {
                AppVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                // PC = 4
                DeviceType = 4
            };

            // The device type value matches the code that GetDeviceType maps to EnetMessenger.
            await _midatraService.UpdateDeviceInfo(updateRequest);

            _signedInDevice = MidatraAuthenticateResponseToDevice(_midatraService.AuthenticateResponse);
            if (_midatraService.AuthenticateResponse.LoginType != (int)LoginType.Child)
            {
                if (_midatraService.AuthenticateResponse.AllowedFileExtensions != null)
                {
                    OnReceivedAllowedExtensions(_midatraService.AuthenticateResponse.AllowedFileExtensions);
                }

                LiveStreamingSettings liveStreamingSettings = new LiveStreamingSettings() { Enabled = _midatraService.AuthenticateResponse.IsLiveStreamingEnabled };
                // The server's live-streaming flag overwrites the local settings only when
                // settings are configured to download from the server. The auth service is told
                // about it either way.
                if (Globals.Settings.Messenger.DownloadSettingsFromServer)
                {
                    Globals.Settings.Midatra.IsEnabled = liveStreamingSettings.Enabled;
                    Globals.Settings.Midatra.IsCallHistoryEnabled = liveStreamingSettings.Enabled;
                    Globals.Settings.Save();
                }
                _authService.OnReceivedLiveStreamingSettings(liveStreamingSettings);
                // The child devices from the login response are attached to the signed-in device
                // in the destination list.
                await GetDestinations(_signedInDevice, false, _midatraService.AuthenticateResponse.ChildDevices);
            }
        }

        /// <summary>
        /// Joins the OS label, the machine name and the MAC address with '|'. It is sent for
        /// password logins and, when a trust duration is requested, with MFA codes.
        /// </summary>
        private string GetDeviceFingerprint()
        {
            var osType = "Windows";
            var osName = Environment.MachineName;
            var macAddress = NetworkInfo.GetMacAddress();
            var fingerprint = $"{osType}|{osName}|{macAddress}";
            return fingerprint;
        }

        /// <summary>
        /// Checks an SMS code. A positive dontAskAgainFor sends the fingerprint and trust duration
        /// so the server can skip MFA on this device. Zero sends no fingerprint. On success, the
        /// login finishes the same way as SignIn does.
        /// </summary>
        public async void MfaSmsAuthenticate(string userName, LoginType loginType, string smsCode, int dontAskAgainFor)
        {
            _logger.Info("_midatraService.ValidateSmsCode()");
            var validateSmsCodeRequest = new ValidateSmsCodeRequest
            {
                Username = userName, SmsCode = smsCode,
                DeviceFingerprint = dontAskAgainFor > 0 ? GetDeviceFingerprint() : null,
                MfaTrustDurationInSeconds = dontAskAgainFor
            };

            var resp = await _midatraService.ValidateSmsCode((int)loginType, validateSmsCodeRequest);

            if (resp != null && resp.IsCodeValid)
            {
                // Do not save the refresh token for the child login
                // as it was causing the initial login account to get over-written by the child one
                // and thereby causing the tracking to fail
                if (loginType != LoginType.Child)
                    SaveRefreshTokenLocally(resp.RefreshToken);
                await ProcessAuthenticateResponse();
                _authService.OnReceivedLoggedInDevice(_signedInDevice);
                OnConnectedToServer();
            }
            else
            {
                // cleanUpUserInfo false keeps the entered user details, so the code can be
                // retried.
                _authService.OnErrorLoggingUserIntoServer(resp?.ErrorMessage, cleanUpUserInfo: false);
            }
        }

        /// <summary>
        /// Asks the server to send a new SMS code. Only a failure or a null response is reported.
        /// Success raises nothing.
        /// </summary>
        public async void MfaResendSmsCode(string userName)
        {
            _logger.Info("_midatraService.ResendSmsCode()");
            var resendSmsCodeRequest = new ResendSmsCodeRequest { Username = userName };
            var resp = await _midatraService.ResendSmsCode(resendSmsCodeRequest);

            if (resp == null || !resp.IsSuccessful)
            {
                _authService.OnErrorLoggingUserIntoServer(resp?.ErrorMessage, cleanUpUserInfo: false);
            }
        }

        /// <summary>
        /// Starts TOTP enrollment. A missing secret is treated as a failed login and clears the
        /// user info. Otherwise the secret goes to the auth service, which carries on enrollment.
        /// </summary>
        public async void InitiateTotpEnrollment(string userName, int doNotAskDurationInSeconds)
        {
            _logger.Info("_midatraService.InitiateTotpEnrollment()");
            var resendSmsCodeRequest = new InitiateTotpEnrollmentRequest { Username = userName };
            var resp = await _midatraService.InitiateTotpEnrollment(resendSmsCodeRequest);

            if (resp == null || string.IsNullOrWhiteSpace(resp.TotpSecret))
            {
                _authService.OnErrorLoggingUserIntoServer(cleanUpUserInfo: true);
            }
            else
            {
                _authService.ProcessTotpEnrollmentResponse(userName, doNotAskDurationInSeconds, resp);
            }
        }

        /// <summary>
        /// Finishes TOTP enrollment with the first code and the secret. Success completes the login
        /// the same way as SignIn. Failure keeps the user info for a retry.
        /// </summary>
        public async void CompleteTotpEnrollment(string userName, string totpCode, string totpSecret, int dontAskAgainFor)
        {
            _logger.Info("_midatraService.CompleteTotpEnrollment()");
            var completeTotpEnrollmentRequest = new CompleteTotpEnrollmentRequest
            {
                Username = userName,
                TotpCode = totpCode, TotpSecret = totpSecret,
                DeviceFingerprint = dontAskAgainFor > 0 ? GetDeviceFingerprint() : null,
                MfaTrustDurationInSeconds = dontAskAgainFor
            };

            var resp = await _midatraService?.CompleteTotpEnrollment(completeTotpEnrollmentRequest);
            if (resp == null || !resp.IsSuccessful)
            {
                _authService.OnErrorLoggingUserIntoServer(resp?.ErrorMessage, cleanUpUserInfo: false);
            }
            else
            {
                await ProcessAuthenticateResponse();
                _authService.OnReceivedLoggedInDevice(_signedInDevice);
                OnConnectedToServer();
            }
        }

        /// <summary>
        /// Checks a TOTP code in the same way as the SMS code, with the same trust-duration
        /// handling and the same rule for saving the refresh token.
        /// </summary>
        public async void ValidateTotp(string userName, LoginType loginType, string totpCode, int dontAskAgainFor)
        {
            _logger.Info("_midatraService.ValidateTotpCode()");
            var validateTotpCodeRequest = new ValidateTotpCodeRequest
            {
                Username = userName,
                TotpCode = totpCode,
                DeviceFingerprint = dontAskAgainFor > 0 ? GetDeviceFingerprint() : null,
                MfaTrustDurationInSeconds = dontAskAgainFor
            };
            var resp = await _midatraService?.ValidateTotpCode((int)loginType, validateTotpCodeRequest);
            if (resp == null || !resp.IsCodeValid)
            {
                _authService.OnErrorLoggingUserIntoServer(resp?.ErrorMessage, cleanUpUserInfo: false);
            }
            else
            {
                // Do not save the refresh token for the child login
                // as it was causing the initial login account to get over-written by the child one
                // and thereby causing the tracking to fail
                if (loginType != LoginType.Child)
                    SaveRefreshTokenLocally(resp.RefreshToken);
                await ProcessAuthenticateResponse();
                _authService.OnReceivedLoggedInDevice(_signedInDevice);
                OnConnectedToServer();
            }
        }

        /// <summary>
        /// Skips enrollment and completes the login using the AuthenticateResponse the SDK still
        /// holds from SignIn.
        /// </summary>
        public async void CancelTotpEnrollmentAndLogin()
        {
            _logger.Info("_midatraService.CancelTotpEnrollmentAndLogin()");
            await ProcessAuthenticateResponse();
            _authService.OnReceivedLoggedInDevice(_signedInDevice);
            OnConnectedToServer();
        }

        #endregion

        #region ProcessMessageStatus

        /// <summary>
        /// Turns one server status entry into Sent, Received, Opened and Acknowledged flags and
        /// raises them on the UI dispatcher. Sent is always set. Missing times become
        /// DateTime.MinValue before conversion. A transaction id of 0 becomes -1, and a missing
        /// entry gives part number -1.
        /// </summary>
        private Task ProcessMessageStatus(int transactionId, VelnoTor.Messages.MessageStatusInfo messageStatusInfo)
        {
            Flag sentFlag = new Flag(Flag.Types.Sent);
            sentFlag.Time = Time.GmtToLocal(messageStatusInfo?.CreatedTime ?? DateTime.MinValue);
            sentFlag.Set(true);

            Flag receivedFlag = new Flag(Flag.Types.Received);
            receivedFlag.Time = Time.GmtToLocal(messageStatusInfo?.ReceivedTime ?? DateTime.MinValue);
            receivedFlag.Set(messageStatusInfo?.IsReceived ?? false);

            Flag openedFlag = new Flag(Flag.Types.Opened);
            openedFlag.Time = Time.GmtToLocal(messageStatusInfo?.OpenedTime ?? DateTime.MinValue);
            openedFlag.Set(messageStatusInfo?.IsOpened ?? false);

            Flag acknowledgedFlag = new Flag(Flag.Types.Acknowledged);
            acknowledgedFlag.Time = Time.GmtToLocal(messageStatusInfo?.ReviewedTime ?? DateTime.MinValue);
            acknowledgedFlag.Set(messageStatusInfo?.IsReviewed ?? false);

            var args = new MessageStatusArgs()
            {
                TransactionId = transactionId == 0 ? -1 : transactionId,
                PartNumber = messageStatusInfo?.RowId ?? -1,
            };
            args.Flags.Add(sentFlag);
            args.Flags.Add(receivedFlag);
            args.Flags.Add(openedFlag);
            // The Acknowledged flag is included only when its state after Set is not
            // NotApplicable.
            if (acknowledgedFlag.State != Flag.States.NotApplicable)
                args.Flags.Add(acknowledgedFlag);

            _uiDispatcher.Invoke(() => OnReceivedMessageStatus(args));
            return Task.CompletedTask;
        }
        #endregion

        #region Get Destinations List
        /// <summary>
        /// On a device-update push, the parent's child devices are refetched and cached, then
        /// destinations are reloaded with updateDevices true, so DeviceUpdated is raised. When the
        /// parent id is not positive, the previously cached children are reused.
        /// </summary>
        private async void ReceivedUpdateCachedDataMessage(UpdateCachedDataMessage message)
        {
            if (message.UpdateDevices)
            {
                var parentDeviceId = _authService.ParentAccount.Device.Id;
                if (parentDeviceId > 0)
                {
                    var request = new GetDevicesRequest
                    {
                        IncludeChildDevicesOnly = true,
                        DeviceIds = new List<int> { parentDeviceId }
                    };
                    var response = await _midatraService.GetDevices(request);
                    if (response?.Devices != null)
                    {
                        _cachedChildDevices = response.Devices.Select(d =>
                            new VelnoTor.Authentication.ChildDevice
                            { Id = d.Id, Username = d.Username, DisplayName = d.DisplayName }).ToList();
                    }
                }
                await GetDestinations(_authService.LoggedInStandardOrParentAccount.Device, true, _cachedChildDevices);
            }
        }


        /// <summary>
        /// Requests the device list for one device, including linked, own-organization and support
        /// devices but not device tokens. A null or empty answer is thrown as an exception, so the
        /// retry policy tries again.
        /// </summary>
        private async Task<GetDevicesResponse> GetDestinationsForDevice(int deviceId)
        {
            try
            {
                var request = new GetDevicesRequest
                {
                    IncludeDeviceTokens = false,
                    IncludeLinkedOrganizationDevices = true,
                    IncludeOwnOrganizationDevices = true,
                    IncludeSupportDevice = true,
                    DeviceIds = new List<int>() { deviceId }
                };

                var response = await _midatraService.GetDevices(request);
                if (response == null || response.Devices == null || response.Devices.Count == 0)
                    throw new Exception("Empty destinations list received!");

                return response;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the destination list through the retry policy. If all attempts fail, the error is
        /// logged and no events are raised. Otherwise it publishes facilities, destination devices
        /// and device-facility links, and updates the signed-in device's copy of its own server
        /// fields.
        /// </summary>
        public async Task GetDestinations(Device signedInDevice, bool updateDevices = false, List<VelnoTor.Authentication.ChildDevice> childDevices = null)
        {
            GetDevicesResponse result = null;
            try
            {
                result = await _getDevicesPolicy.ExecuteAsync<GetDevicesResponse>(() => GetDestinationsForDevice(signedInDevice.Id));
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
                return;
            }

            List<Device> devices = new List<Device>();
            List<Facility> facilities = new List<Facility>();
            List<DeviceFacilityLink> deviceFacilityLinks = new List<DeviceFacilityLink>();

            // Only devices of a valid type become destinations, but every device returned
            // contributes its facility, deduplicated by id, and its device-facility link.
            foreach (VelnoTor.Devices.Device serviceDevice in result.Devices)
            {
                Device device = ServiceDeviceToDevice(serviceDevice);
                if (IsDeviceTypeValid(device))
                {
                    // The signed-in device's own entry gets a " (This Device)" suffix in the list.
                    // The suffix is removed again when the alias is copied back onto
                    // signedInDevice.
                    if (signedInDevice?.Id == device.Id)
                        device.Alias += " (This Device)";

                    devices.Add(device);
                }
                Facility facility = ServiceDeviceToFacility(serviceDevice);
                if (facilities.Any(f => f.Id == facility.Id) == false)
                    facilities.Add(facility);
                DeviceFacilityLink deviceFacilityLink = ServiceDeviceFacilityLink(serviceDevice);
                deviceFacilityLinks.Add(deviceFacilityLink);

                // Child devices are attached only to the signed-in device's entry.
                if (signedInDevice.Id == device.Id && childDevices != null)
                {
                    device.Children = new System.Collections.Generic.List<Telranor.eNet.Messenger.Devices.Child>();
                    foreach (var childDevice in childDevices)
                    {
                        device.Children.Add(new Telranor.eNet.Messenger.Devices.Child { DisplayName = childDevice.DisplayName, Username = childDevice.Username });
                    }
                }

                // Server-side fields such as SIP, visibility, location and arrival radius are
                // copied onto the caller's signed-in device object, so it reflects the latest
                // server values.
                if (signedInDevice != null && signedInDevice.Id == device.Id)
                {
                    signedInDevice.SipAddress = device.SipAddress;
                    signedInDevice.IsVisibleDestination = device.IsVisibleDestination;
                    signedInDevice.Latitude = device.Latitude;
                    signedInDevice.Longitude = device.Longitude;
                    signedInDevice.ArrivedRadiusInFeet = device.ArrivedRadiusInFeet;
                    signedInDevice.IsSipEnabled = device.IsSipEnabled;
                    signedInDevice.Alias = device.Alias.Replace(" (This Device)", "");
                }
            }

            // Facilities are published first, then devices, then the links between them.
            OnReceivedFacilities(facilities);
            OnReceivedDevices(devices);
            OnReceivedDeviceFacilityLinks(deviceFacilityLinks);

            // Only reloads triggered by a push raise DeviceUpdated. Reloads during login do not.
            if (updateDevices && DeviceUpdated != null)
                _uiDispatcher.Invoke(DeviceUpdated);
        }

        private DeviceFacilityLink ServiceDeviceFacilityLink(VelnoTor.Devices.Device device)
        {
            return new DeviceFacilityLink()
            {
                DeviceId = device.Id,
                FacilityId = device.FacilityId
            };
        }

        private Facility ServiceDeviceToFacility(VelnoTor.Devices.Device device)
        {
            return new Facility()
            {
                Id = device.FacilityId,
                Name = device.FacilityName,
                OrganizationId = device.OrganizationId
            };
        }

        /// <summary>
        /// Maps an SDK device to the app's Device. VideoCallsEnabled becomes IsSipEnabled, and each
        /// role string becomes a CaseRole.
        /// </summary>
        private Device ServiceDeviceToDevice(VelnoTor.Devices.Device serviceDevice)
        {
            Device device = new Device()
            {
                Type = GetDeviceType(serviceDevice.Type),
                Id = serviceDevice.Id,
                Name = serviceDevice.Name,
                Alias = serviceDevice.DisplayName,
                OrganizationId = serviceDevice.OrganizationId,
                OrganizationName = serviceDevice.OrganizationName,
                SipAddress = serviceDevice.SipAddress,
                LoginType = (LoginType)serviceDevice.LoginType,
                IsVisibleDestination = serviceDevice.IsVisibleDestination,
                Latitude = serviceDevice.Latitude,
                Longitude = serviceDevice.Longitude,
                ArrivedRadiusInFeet = serviceDevice.ArrivedRadiusInFeet,
                IsSipEnabled = serviceDevice.VideoCallsEnabled
            };

            foreach (string role in serviceDevice.Roles)
            {
                device.CaseRoles.Add(new CaseRole { Name = role });
            }

            return device;
        }

        /// <summary>
        /// Builds the signed-in device from the login response, using the device name as the alias,
        /// attaching its facility, case roles and any child devices.
        /// </summary>
        private Device MidatraAuthenticateResponseToDevice(VelnoTor.Authentication.AuthenticateResponse authResponse)
        {
            Device device = new Device()
            {
                Type = GetDeviceType(authResponse.DeviceType),
                Id = authResponse.DeviceId,
                Name = authResponse.DeviceName,
                Alias = authResponse.DeviceName,
                OrganizationId = authResponse.OrganizationId,
                OrganizationName = authResponse.OrganizationName,
                LoginType = (LoginType)authResponse.LoginType,
                Facility = new Facility()
                {
                    Id = authResponse.FacilityId,
                    Name = authResponse.FacilityName
                }
            };

            foreach (string role in authResponse.CaseRoles)
            {
                device.CaseRoles.Add(new CaseRole { Name = role });
            }

            if (authResponse.ChildDevices != null)
            {
                foreach (var childDevice in authResponse.ChildDevices)
                {
                    device.Children.Add(new Telranor.eNet.Messenger.Devices.Child { Username = childDevice.Username, DisplayName = childDevice.DisplayName });
                }
            }
            return device;
        }

        /// <summary>
        /// Accepts exactly five device types as destinations. Undefined and every other type are
        /// left out of the list.
        /// </summary>
        private bool IsDeviceTypeValid(Device device)
        {
            if (device.Type == Device.Types.EnetMessenger || device.Type == Device.Types.EnetMessenger_Ios ||
                device.Type == Device.Types.EnetMessenger_Android || device.Type == Device.Types.Sms ||
                device.Type == Device.Types.Email)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Device type codes not listed here map to Undefined, which IsDeviceTypeValid rejects.
        /// </summary>
        private Device.Types GetDeviceType(int deviceType)
        {
            switch (deviceType)
            {
                case 4:
                    return Device.Types.EnetMessenger;
                case 8:
                    return Device.Types.EnetMessenger_Ios;
                case 9:
                    return Device.Types.EnetMessenger_Android;
                case 7:
                    return Device.Types.Sms;
                case 12:
                    return Device.Types.Email;
                default:
                    return Device.Types.Undefined;
            }
        }


        #endregion Get Destinations List

        #region SetMessageFlag

        /// <summary>
        /// Sends one flag change for every part of a message in a single request. The text part
        /// fills Body, and each file part adds an attachment row keyed by its part number. Local
        /// parts become SetPending or Cleared first. On a clear, no status field is set to true.
        /// The response must echo the message's transaction id, or it is logged and ignored.
        /// </summary>
        public async Task SetMessageFlag(Message message, Flag.Types flagType, bool set)
        {
            VelnoTor.Messages.MessageStatus messageStatus = new VelnoTor.Messages.MessageStatus() { Id = message.TransactionId };
            messageStatus.Attachments = new List<VelnoTor.Messages.MessageStatusInfo>();
            foreach (MessagePart part in message.Parts)
            {
                switch (part.Type)
                {
                    case MessagePart.Types.Text:
                        messageStatus.Body = new VelnoTor.Messages.MessageStatusInfo();
                        switch (flagType)
                        {
                            case Flag.Types.Received:
                                part.Received.State = set ? Flag.States.SetPending : Flag.States.Cleared;
                                if (set)
                                    messageStatus.Body.IsReceived = true;
                                break;
                            case Flag.Types.Opened:
                                part.Opened.State = set ? Flag.States.SetPending : Flag.States.Cleared;
                                if (set)
                                    messageStatus.Body.IsOpened = true;
                                break;
                            case Flag.Types.Acknowledged:
                                part.Acknowledged.State = set ? Flag.States.SetPending : Flag.States.Cleared;
                                if (set)
                                    messageStatus.Body.IsReviewed = true;
                                break;
                        }
                        break;
                    case MessagePart.Types.File:
                        var att = new VelnoTor.Messages.MessageStatusInfo() { RowId = part.Number };
                        switch (flagType)
                        {
                            case Flag.Types.Received:
                                part.Received.State = set ? Flag.States.SetPending : Flag.States.Cleared;
                                if (set)
                                    att.IsReceived = true;
                                break;
                            case Flag.Types.Opened:
                                part.Opened.State = set ? Flag.States.SetPending : Flag.States.Cleared;
                                if (set)
                                    att.IsOpened = true;
                                break;
                            case Flag.Types.Acknowledged:
                                part.Acknowledged.State = set ? Flag.States.SetPending : Flag.States.Cleared;
                                if (set)
                                    att.IsReviewed = true;
                                break;
                        }

                        messageStatus.Attachments.Add(att);
                        break;
                }
            }
            var response = await _midatraService.UpdateMessageStatuses(new List<VelnoTor.Messages.MessageStatus> { messageStatus });
            if (response == null || response.Count == 0 || response[0].Id != message.TransactionId)
            {
                _logger.Log(LogLevel.Error, $"\t\tUpdate message status. Transaction:{message.TransactionId}.");
                return;
            }

            HandleFlagUpdatedEvent(response, flagType, set);
        }

        /// <summary>
        /// Applies the server's answer to a flag update. Errors mark the displayed message as not
        /// found or as failed to update. On success, any error is cleared and a flag event is
        /// raised for the body and for each attachment row. Statuses for messages that are not
        /// displayed are ignored.
        /// </summary>
        private void HandleFlagUpdatedEvent(List<VelnoTor.Messages.MessageStatus> statuses, Flag.Types flagType, bool flagSet)
        {
            if (statuses == null)
                return;

            foreach (var messageStatus in statuses)
            {
                Message message = _displayedMessages.Messages.FirstOrDefault(m => m.TransactionId == messageStatus.Id);
                if (message != null)
                {
                    if (messageStatus.Error != null)
                    {
                        if (messageStatus.Error.Code == ErrorCode.MessageStatusNotFound)
                        {
                            _logger.Log(LogLevel.Warn, $"\t\t{messageStatus.Error.GetLogMessage()} Message Id: {messageStatus.Id} ");
                            message.SetErrorType(MessageError.Types.MesssageNotFoundOnServer);
                        }
                        else
                        {
                            _logger.Log(LogLevel.Error, "\t\t" + messageStatus.Error.GetLogMessage());
                            message.SetErrorType(MessageError.Types.ErrorUpdatingMessageStatus);
                        }
                    }
                    else
                    {
                        if (message.Error.Type != MessageError.Types.None)
                            message.SetErrorType(MessageError.Types.None);

                        // The flag time is the server's time for that flag, or the current UTC
                        // time when it is missing. Attachment events reuse the same time as the
                        // body.
                        DateTime flagTime = DateTime.UtcNow;
                        if (messageStatus.Body != null)
                        {
                            switch (flagType)
                            {
                                case Flag.Types.Received:
                                    flagTime = messageStatus.Body.ReceivedTime ?? DateTime.UtcNow;
                                    break;
                                case Flag.Types.Opened:
                                    flagTime = messageStatus.Body.OpenedTime ?? DateTime.UtcNow;
                                    break;
                                case Flag.Types.Acknowledged:
                                    flagTime = messageStatus.Body.ReviewedTime ?? DateTime.UtcNow;
                                    break;
                            }

                            var args = new UpdatedFlagEventArgs();
                            args.TransactionId = messageStatus.Id;
                            args.PartNumber = messageStatus.Body.RowId;
                            Flag flag = new Flag(flagType);
                            flag.Set(flagSet);
                            flag.Time = Time.GmtToLocal(flagTime);
                            args.Flag = flag;
                            OnFlagUpdated(args);
                        }

                        if (messageStatus.Attachments?.Count > 0)
                        {
                            foreach (var attachment in messageStatus.Attachments)
                            {
                                var args = new UpdatedFlagEventArgs();
                                args.TransactionId = messageStatus.Id;
                                args.PartNumber = attachment.RowId;
                                Flag flag = new Flag(flagType);
                                flag.Set(flagSet);
                                flag.Time = Time.GmtToLocal(flagTime);
                                args.Flag = flag;
                                OnFlagUpdated(args);
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region MessageInfoToMessage
        /// <summary>
        /// Builds a local incoming Message from a server MessageInfo. The body becomes a text part,
        /// and each attachment is downloaded, saved to the downloads folder and added as a file
        /// part. Attachments are downloaded one after another, so conversion time grows with the
        /// attachment count.
        /// </summary>
        private async Task<Message> MessageInfoToMessage(VelnoTor.Messages.MessageInfo messageInfo)
        {
            var header = new MessageHeader();
            header.TransactionId = messageInfo.Id;
            header.ExpectedPartCount = messageInfo.RowCount;
            // A missing sender gives id -1 and a null name.
            header.Sender.Id = messageInfo.From?.DeviceId ?? -1;
            header.Sender.Name = messageInfo.From?.DisplayName;
            header.Priority = (Priorities)messageInfo.Priority;
            header.IsRequestingAcknowledge = messageInfo.RequiresAcknowledge;
            // Without an explicit recipient, the logged-in standard or parent device is used as
            // the recipient when one is logged in.
            if (messageInfo.To != null && messageInfo.To.Count > 0)
            {
                header.Recipient.Id = messageInfo.To[0].DeviceId.Value;
                header.Recipient.Name = messageInfo.To[0].DisplayName;
            }
            else if (_authService.LoggedInStandardOrParentAccount.IsLoggedIn)
            {
                header.Recipient.Id = _authService.LoggedInStandardOrParentAccount.Device.Id;
                header.Recipient.Name = _authService.LoggedInStandardOrParentAccount.Device.Name;
            }
            header.Subject = messageInfo.Subject;
            header.GroupId = messageInfo.ReceivingGroupId;
            header.SuppressAlert = messageInfo.SuppressAlert;

            var message = new Message(header);

            if (messageInfo.Body != null)
            {
                TextMessagePart textPart = new TextMessagePart();
                textPart.Text = messageInfo.Body;
                textPart.TransactionId = messageInfo.Id;
                textPart.Number = messageInfo.RowId;
                textPart.Opened.Set(messageInfo.IsOpened);
                // Sent is Set when the server supplied a date. The time is converted from GMT to
                // local.
                textPart.Sent.State = (messageInfo.Date != null) ? Flag.States.Set : Flag.States.NotApplicable;
                textPart.Sent.Time = Time.GmtToLocal(messageInfo.Date);
                textPart.Received.Set(messageInfo.IsReceived);
                textPart.Acknowledged.Set(messageInfo.IsReviewed);
                // When no acknowledgement was requested, Acknowledged is NotApplicable, so it is
                // not shown or polled as pending.
                if (!(message.IsRequestingAcknowledge))
                {
                    textPart.Acknowledged.State = Flag.States.NotApplicable;
                }

                message.AddPart(textPart);
            }
            else
            {
                _logger.Error($"Received unopened message with null body! TransactionId: {messageInfo.Id}, ExpectedPartCount: {messageInfo.RowCount}, Attachments count: {messageInfo.Attachments?.Count}");
            }

            if (messageInfo.Attachments?.Count > 0)
            {
                foreach (VelnoTor.Messages.MessageAttachment messageAttachment in messageInfo.Attachments)
                {
                    FileMessagePart filePart = new FileMessagePart();

                    filePart.TransactionId = messageInfo.Id; ;
                    filePart.Number = messageAttachment.RowId;
                    filePart.Opened.Set(messageAttachment.IsOpened);
                    filePart.Sent.State = (messageInfo.Date != null) ? Flag.States.Set : Flag.States.NotApplicable;
                    filePart.Sent.Time = Time.GmtToLocal(messageInfo.Date);
                    filePart.Received.Set(messageAttachment.IsReceived);
                    filePart.Acknowledged.Set(messageAttachment.IsReviewed);
                    if (!(message.IsRequestingAcknowledge))
                    {
                        filePart.Acknowledged.State = Flag.States.NotApplicable;
                    }

                    Attachment attachment = new Attachment("");
                    var file = await _midatraService.DownloadAttachment(new VelnoTor.Messages.DownloadAttachmentRequest() { Id = messageInfo.Id, Attachment = new VelnoTor.Messages.MessageAttachment { FileId = messageAttachment.FileId } });
                    var fileName = messageAttachment.FileName;
                    // Only the last path component of the server's file name is kept. A name that
                    // cannot be parsed becomes empty and is treated as a failed download.
                    try { fileName = Path.GetFileName(fileName); }
                    catch (Exception ex)
                    {
                        fileName = string.Empty;
                        _logger.Log(LogLevel.Error, ex, $"Error parsing fileName! Id:{messageInfo.Id} Name:{messageAttachment.FileName}", Array.Empty<object>());
                    }

                    // A failed download or an unusable name is replaced by a small UTF-8 text file
                    // describing the missing attachment, so the message still shows a part for
                    // that row.
                    if (file == null || string.IsNullOrEmpty(fileName))
                    {
                        _logger.Log(LogLevel.Error, $"Error getting attachment Id:{messageInfo.Id} Name:{messageAttachment.FileName}");
                        // create text attachement, to show user that attachment not available
                        var enc = new System.Text.UTF8Encoding();
                        var err = $"Attachment not found!\r\n\tTransaction ID: {messageInfo.Id}\r\n\tFile ID: {messageAttachment.FileId}\r\n\tOriginal File: {messageAttachment.FileName}";
                        file = enc.GetBytes(err);
                        fileName = "Attachment Error.txt";
                    }

                    var info = SaveFileToLocalDrive(fileName, file);
                    attachment.SetPath(info, false);
                    filePart.Attachment = attachment;

                    // Demo mode also routes matching attachments to external monitored folders and
                    // marks the part as such when that happened.
                    if (Globals.Settings.Midatra.EnableMrxDemoMode)
                    {
                        filePart.IsMrxMessage = HandleMrxAttachments(info, messageInfo.From.DisplayName);
                    }

                    message.AddPart(filePart);
                }
            }

            return message;
        }

        /// <summary>
        /// Saves the bytes into the downloads folder, creating it if needed, and returns the full
        /// path. Names are never overwritten: "report.pdf" becomes "report(1).pdf", then
        /// "report(2).pdf", and so on until a free name is found.
        /// </summary>
        private string SaveFileToLocalDrive(string fileName, byte[] fileContents)
        {
            string path = Paths.GetDownloadsPath();
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            // Avoid overwriting existing files with the same name
            int k = 1;
            string fileNameUsed = fileName;
            while (File.Exists(path + @"\" + fileNameUsed))
            {
                fileNameUsed = fileName;
                string originalFileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileNameUsed);
                string originalFileNameExtension = Path.GetExtension(fileNameUsed);
                fileNameUsed = originalFileNameWithoutExtension + "(" + k.ToString() + ")" + originalFileNameExtension;
                k++;
            }

            File.WriteAllBytes(path + @"\" + fileNameUsed, fileContents);
            path = path + @"\" + fileNameUsed;

            return path;
        }

        /// <summary>
        /// Decrypts a downloaded attachment into a monitored folder chosen by its extension and
        /// returns true. Other extensions return false and nothing is written. The target name
        /// drops "enc_" and inserts the sanitized sender name before every dot. For example,
        /// "enc_scan.tgz" from "Unit 5" becomes "scan[Unit 5].tgz".
        /// </summary>
        private bool HandleMrxAttachments(string filePath, string senderDisplayName)
        {
            string extension = Path.GetExtension(filePath);
            string originalFileName = Path.GetFileName(filePath);

            originalFileName = originalFileName?.Replace("enc_", "");
            senderDisplayName = GetSanitizedSenderDisplayName(senderDisplayName);
            if (!string.IsNullOrEmpty(senderDisplayName))
                originalFileName = originalFileName?.Replace(".", "[" + senderDisplayName + "].");

            string monitoredFolder;
            string donFilePath = "";
            if (string.Compare(extension, ".TSX", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // TSX files go to a fixed monitored folder and get no marker file.
                monitoredFolder = @"C:\ProgramData\Contoso\CAREpoint\Monitored Folder";
            }
            else if (string.Compare(extension, ".TGZ", StringComparison.OrdinalIgnoreCase) == 0)
            {
                monitoredFolder = @"C:\Bluetooth\zentevikMRX\events";
                // TGZ files also get an empty marker file: the name is upper-cased and its ".TGZ"
                // is replaced with ".DON", as in "SCAN[UNIT 5].DON".
                var donFileName = originalFileName?.ToUpper().Replace(".TGZ", ".DON");
                donFilePath = Path.Combine(monitoredFolder, donFileName);
            }
            else
            {
                return false;
            }

            string loadFilePath = Path.Combine(monitoredFolder, originalFileName);

            Encryption.DecryptFile(filePath, loadFilePath, "MRX_FILE_KEY_PLACEHOLDER");
            if (!string.IsNullOrEmpty(donFilePath))
            {
                try
                {
                    // The marker file is created empty and disposed at once. Failures to create it
                    // are ignored, and the method still returns true.
                    File.Create(donFilePath).Dispose();
                }
                catch (Exception)
                {
                }
            }

            return true;
        }

        /// <summary>
        /// Removes brackets and the characters not allowed in Windows file names. Brackets are
        /// removed because the name is later wrapped in brackets. An empty or null name returns
        /// null, so no sender tag is added.
        /// </summary>
        private string GetSanitizedSenderDisplayName(string displayName)
        {
            if (string.IsNullOrEmpty(displayName))
                return null;

            displayName = displayName.Replace("[", "");
            displayName = displayName.Replace("]", "");
            displayName = displayName.Replace("/", "");
            displayName = displayName.Replace("\\", "");
            displayName = displayName.Replace("*", "");
            displayName = displayName.Replace("?", "");
            displayName = displayName.Replace("\"", "");
            displayName = displayName.Replace("<", "");
            displayName = displayName.Replace(">", "");
            displayName = displayName.Replace("|", "");

            return displayName;
        }

        #endregion
    }
}
