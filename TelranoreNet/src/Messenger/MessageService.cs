/*
 * Keeps a list of displayed messages in step with a local message database, moves outgoing
 * messages through a send-queue state machine, and reacts to login, connection and server-settings
 * events. Subclasses supply the transport: they implement the abstract send, poll and flag methods
 * and call the protected On* callbacks when the server replies. Database writes run
 * asynchronously, and messages enter and leave the displayed collection only from the database's
 * completion events, so what is shown follows what is stored. Work starts when server settings
 * load: stored messages load, the queue is processed after five seconds, polling starts and the
 * forwarding folder is watched; a non-child logout stops these timers and the watching.
 */
using AutoMapper;
using Delimon.Win32.IO;
using VelnoTor;
using VelnoTor.Config;
using Telranor.eNet.Authorization;
using Telranor.eNet.Common;
using Telranor.eNet.Messenger.Forwarding;
using Telranor.eNet.SignalR;
using Telranor.eNet.Tracking;
using NLog;
using PubNubSdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Telranor.eNet.Messenger
{
	/// <summary>
	/// Abstract base; a subclass reports server results through the protected On* methods, and this
	/// class turns them into database updates and send-queue state changes.
	/// </summary>
	public abstract class MessageService : IMessageService
	{
		public Action OnLoadedDatabaseMessages;
		public Action OnConnectingToJalnoDex;
		public Action OnConnectedToJalnoDex;
		public Action<JalnoDexErrors> OnErrorConnectingToJalnoDex;
		public Action<Message> OnMessageReceived;
		public Action<Message> OnUnacknowledgedSentMessage;
		public Action<ICollection<Device>> OnDevicesLoaded;
		public DeviceService DeviceService { get; set; }
		/// <summary>
		/// In-memory view of messages that is filled and changed only by the MessageDatabase event
		/// handlers below.
		/// </summary>
		protected readonly DisplayedMessages _displayedMessages = new DisplayedMessages();
		public AttachmentManager AttachmentManager { get; }
		public MessageCollection Messages { get { return _displayedMessages.Messages; }}
		private readonly IMainWindow _mainWindow;
		private readonly MessageListControl _messageListControl;
		private readonly AuthService _authService;
		private readonly ForwardingManager _forwardingManager;
		protected readonly MessageDatabase _messageDatabase;
		protected readonly IStatusManager _statusManager;
		protected readonly ServerSettingsService _serverSettingsService;
		/// <summary>
		/// Gates every network send in SendMessage(SendItem); set true on connect and when settings
		/// load, false on a non-child logout and on connection errors.
		/// </summary>
		protected bool _isConnected = false;
		/// <summary>
		/// Threading timers run their callbacks on the thread pool, while the DispatcherTimers
		/// below tick on the UI thread.
		/// </summary>
		private readonly System.Threading.Timer _checkForMessagesTimer;
		private readonly System.Threading.Timer _getMessageStatusTimer;
		private readonly DispatcherTimer _deleteOldMessagesTimer;
		private readonly DispatcherTimer _processMessagesTimer;
		protected static readonly Logger _logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Once this many reinitialization ticks have happened without a successful connect,
		/// transient errors are handed to the auth service for a relogin instead.
		/// </summary>
		private const int RELOGIN_AFTER_RECONNECT_ATTEMPTS = 10;
		/// <summary>
		/// Seconds between the periodic send-queue passes driven by _processMessagesTimer.
		/// </summary>
		private const int RETRY_PROCESSING_MESSAGES_INTERVAL = 10;
		/// <summary>
		/// Raised on each reinitialization tick and reset to zero by OnConnectedToServer.
		/// </summary>
		private int _reinitializationCount;
		private DispatcherTimer _reinitializationDelayTimer;
		/// <summary>
		/// Items stay here across passes until PurgeSendQue removes those marked RemoveFromQue or
		/// whose messages are all deleted.
		/// </summary>
		protected readonly List<SendItem> _sendQue = new List<SendItem>();
		/// <summary>
		/// True while ProcessSendQue runs; PurgeSendQue skips its removals then, so a pass started
		/// while another awaits a send does not remove entries the outer loop still reads by index.
		/// </summary>
		private bool sendQueInprogress = false;
		protected readonly Dispatcher _uiDispatcher;
		public Action OnRequestingCamera;
		public Action OnReleasedCamera;
		public Action ConnectingToSignalrServer;
		public Action ConnectedToSignalrServer;
		public Action ErrorConnectingToSignalrServer;
		public Action<ISignalrMessage> ReceivedTripUpdateMessage;
		public Action<int> ReceivedStopTrackingMessage;
		public Action DeviceUpdated;
		/// <summary>
		/// Created lazily by ProcessSendQueAfterDelay and stopped on logout.
		/// </summary>
		private Common.Timer _processSendQueDelayTimer;
		public abstract String GetServiceName();
		public abstract void OnReceivedMidatraTrackingMessage();
		public abstract void SendArrivedMessage(Trip trip);
		public abstract void SendStopTrackingMessage(Trip trip);
		protected abstract void ReinitializeAfterADelay();
		public abstract Task CheckForNewMessages();
		public abstract Task GetMessageStatus();
		public abstract Task SetMessageFlagOnServer(Message message, Flag.Types type, bool set);
		protected abstract Task<bool> SendMessage(Message message);
		protected abstract Task<bool> SendBatchMessages(List<Message> messages);
		private readonly DispatcherTimer _unacknowledgedMessagesTimer;
		/// <summary>
		/// Sent messages that requested acknowledgement; checked each minute by
		/// OnUnacknowledgedMessagesTimerTick.
		/// </summary>
		private readonly List<Message> _unacknowledgedMessages;
		/// <summary>
		/// Wires the auth, settings, device, database and forwarding events to the handlers below
		/// and starts database initialization without awaiting it.
		/// </summary>
		public MessageService(
			IMainWindow mainWindow,
			MessageListControl messageListControl,
			AuthService authService,
			IStatusManager statusManager,
			IPubNubService pubNubService,
			DeviceService deviceService,
			ServerSettingsService serverSettingsService,
			IMidatraService midatraService,
			ForwardingManager forwardingManager)
		{
			_mainWindow = mainWindow;
			_messageListControl = messageListControl;
			_authService = authService;
			_authService.AccountLoggedIn += OnAccountLoggedIn;
			_authService.AccountLoggedOut += OnAccountLoggedOut;
			_statusManager = statusManager;
			_serverSettingsService = serverSettingsService;
			_serverSettingsService.SettingsLoaded += OnSettingsLoaded;
			_serverSettingsService.SettingsChanged += OnSettingsChanged;
			_unacknowledgedMessages = new List<Message>();
			// A due time and period of -1 create both polling timers disabled;
			// StartCheckingForNewMessages and StartGettingMessageStatus enable them later.
			_checkForMessagesTimer = new System.Threading.Timer(CheckForNewMessagesHandleTimerElapsed, null, -1, -1);
			_getMessageStatusTimer = new System.Threading.Timer(GetMessageStatusHandleTimerElapsed, null, -1, -1);
			_deleteOldMessagesTimer = new DispatcherTimer();
			_deleteOldMessagesTimer.Tick += OnDeleteOldMessagesTimerTick;
			_processMessagesTimer = new DispatcherTimer();
			_processMessagesTimer.Tick += OnProcessMessagesTimerTick;
			// This timer starts at once and runs a queue pass every 10 seconds even while
			// disconnected; in that state SendMessage(SendItem) returns false, so items in Send
			// move to ErrorSending and are retried on later passes.
			_processMessagesTimer.Interval = TimeSpan.FromSeconds(RETRY_PROCESSING_MESSAGES_INTERVAL);
			_processMessagesTimer.Start();
			// Started only when the first unacknowledged message is added and stopped again when
			// that list empties.
			_unacknowledgedMessagesTimer = new DispatcherTimer
			{
				Interval = TimeSpan.FromMinutes(1)
			};
			_unacknowledgedMessagesTimer.Tick += OnUnacknowledgedMessagesTimerTick;
			AttachmentManager = new AttachmentManager(this);
			AttachmentManager.OnRequestingCamera += AttachmentManager_OnRequestingCamera;
			AttachmentManager.OnReleasedCamera += AttachmentManager_OnReleasedCamera;
			DeviceService = deviceService;
			DeviceService.LoadedDevices += (devices) =>
			{
				OnDevicesLoaded?.Invoke(devices);
			};
			_messageDatabase = new MessageDatabase();
			_messageDatabase.OnLoadedMessages += MessageDatabase_OnLoadedMessages;
			_messageDatabase.OnAddedMessage += MessageDatabase_OnAddedMessage;
			_messageDatabase.OnFinishedAddingMessages += MessageDatabase_OnFinishedAddingMessages;
			_messageDatabase.OnDeletedMessage += MessageDatabase_OnDeletedMessage;
			_messageDatabase.OnUpdatedMessageTransactionId += MessageDatabase_OnUpdatedMessageTransactionId;
			_messageDatabase.OnUpdatedMessagePartFlags += MessageDatabase_OnUpdatedMessagePartFlags;
			_messageDatabase.OnUpdatedMessageArrivedTime += MessageDatabase_OnUpdatedMessageArrivedTime;
			_forwardingManager = forwardingManager;
			_forwardingManager.OnParsedForwardingInfo += ForwardingManager_OnParsedForwardingInfo;
			// Not awaited; the database reports its progress through the events subscribed above.
			_messageDatabase.InitializeAsync();
			// Captured so OnErrorConnectingToServer can run the error callback on the UI thread
			// whichever thread the subclass reports from.
			_uiDispatcher = Application.Current.Dispatcher;
		}
		private void AttachmentManager_OnRequestingCamera()
		{
			OnRequestingCamera?.Invoke();
		}
		private void AttachmentManager_OnReleasedCamera()
		{
			OnReleasedCamera?.Invoke();
		}
		public void AcquireCamera()
		{
			AttachmentManager.AcquireCamera();
		}
		/// <summary>
		/// A trip without a linked message id only logs a warning; otherwise the database's
		/// arrived-time event later updates the displayed copies.
		/// </summary>
		public void MessageTripArrived(Trip trip)
		{
			if (!trip.LinkedMessageId.HasValue)
			{
				_logger.Warn("MessageTripArrived: Trip LinkedMessageId is null");
				return;
			}
			_messageDatabase.UpdateTrackingMessageArrivedTimeAsync(trip.LinkedMessageId.Value, trip.ArrivalTime);
		}
		private void MessageDatabase_OnLoadedMessages(List<Message> messages)
		{
			// Remove the messages because the messages could have a series of "flag updated to database" messages.
			// In that case the new and old flags will be passed in and will update incorrectly.
			_displayedMessages.Clear();
			foreach (Message message in messages)
			{
				_displayedMessages.AddMessage(message);
			}
			// Expired messages are deleted before the send queue is rebuilt; any rebuilt item
			// whose messages finish deleting is purged later, once IsDeleted is set.
			DeleteOldMessages();
			PopulateSendQue();
			StartDeleteOldMessagesTimerIfNeeded();
			OnLoadedDatabaseMessages?.Invoke();
		}
		/// <summary>
		/// Stops the timer first so a settings change restarts it with a fresh interval; it is left
		/// stopped when neither delete time is positive.
		/// </summary>
		private void StartDeleteOldMessagesTimerIfNeeded()
		{
			_logger.Info("StartDeleteOldMessagesTimerIfNeeded");
			_deleteOldMessagesTimer.Stop();
			if (_serverSettingsService.DeleteReceivedMessagesTime > 0 ||
				_serverSettingsService.DeleteSentMessagesTime > 0)
			{
				// Example: received messages kept 7200 seconds and sent messages 0 gives 30
				// minutes and one day, so the timer ticks every 30 minutes.
				_deleteOldMessagesTimer.Interval = GetDeleteOldMessageTimerInterval();
				_deleteOldMessagesTimer.Start();
				_logger.Info($"Timer interval set to: {_deleteOldMessagesTimer.Interval.TotalSeconds} seconds");
			}
		}
		protected void OnReceivedFacilities(List<Facility> facilities)
		{
			DeviceService.SetFacilities(facilities);
		}
		protected void OnReceivedDevices(List<Device> devices)
		{
			DeviceService.SetDevices(devices);
		}
		protected void OnReceivedDeviceFacilityLinks(List<DeviceFacilityLink> deviceFacilityLinks)
		{
			DeviceService.SetDeviceFacilityLinks(deviceFacilityLinks);
		}
		public virtual void OnServerSettingsUpdated(Authorization.Account account)
		{
		}
		/// <summary>
		/// Standard and Child logins reveal the message grid; other login types leave it as it is.
		/// </summary>
		private void OnAccountLoggedIn(Authorization.Account account)
		{
			if (account.Device.LoginType == LoginType.Standard ||
				account.Device.LoginType == LoginType.Child)
			{
				_messageListControl._messageDataGrid.Visibility = Visibility.Visible;
			}
		}
		/// <summary>
		/// A Child logout only hides the grid; connection state, polling timers and folder
		/// monitoring are left running.
		/// </summary>
		private void OnAccountLoggedOut(Authorization.Account account)
		{
			_messageListControl._messageDataGrid.Visibility = Visibility.Hidden;
			if (account.Device.LoginType == LoginType.Child)
			{
				return;
			}
			_isConnected = false;
			_processSendQueDelayTimer?.StopTimer();
			// Change(-1, -1) disables the timer without disposing it, so
			// StartCheckingForNewMessages can enable it again after the next login.
			_checkForMessagesTimer?.Change(-1, -1);
			_getMessageStatusTimer?.Change(-1, -1);
			_forwardingManager.StopMonitoringFolder();
		}
		/// <summary>
		/// With an account logged in, items still in Sending are failed and the error decides
		/// between a delayed reconnect, a relogin or only a log entry; during a login attempt the
		/// error goes straight to the auth service.
		/// </summary>
		protected void OnErrorConnectingToServer(JalnoDexErrors error)
		{
			if (_authService.LoggedInStandardOrParentAccount != Authorization.Account.Null)
			{
				_isConnected = false;
				_logger.Log(LogLevel.Info, "OnErrorConnectingToMidatraServer....");
				_logger.Log(LogLevel.Info, $"Error {error}");
				// Any item left in Sending is moved to ErrorSending so the next queue pass retries
				// it or expires it.
				foreach (SendItem sendItem in _sendQue)
				{
					if (sendItem.State == SendItem.States.Sending)
					{
						sendItem.State = SendItem.States.ErrorSending;
						SetMessageError(sendItem, MessageError.Types.UnknownError);
					}
				}
				if (OnErrorConnectingToJalnoDex != null)
				{
					// Invoke blocks until the UI thread has run the callback.
					_uiDispatcher.Invoke(OnErrorConnectingToJalnoDex, error);
				}
				switch (error)
				{
					case JalnoDexErrors.Undefined:
					case JalnoDexErrors.CannotReachServer:
					case JalnoDexErrors.CommunicationError:
					case JalnoDexErrors.UnExpectedError:
						// Example: with the limit of 10, counts 0 to 9 schedule another delayed
						// reinitialization, and a count of 10 starts the relogin.
						if (_reinitializationCount < RELOGIN_AFTER_RECONNECT_ATTEMPTS)
						{
							_logger.Info($"Reinitializing {GetServiceName()} due to {error}");
							ReinitializeConnectionAfterADelay();
						}
						else
						{
							_logger.Info($"Start relogin process after {_reinitializationCount} reinitializing attempts.");
							_authService.OnErrorConnectingToJalnoDex(error);
						}
						break;
					case JalnoDexErrors.RefreshTokenError:
						_authService.OnErrorConnectingToJalnoDex(error);
						break;
					case JalnoDexErrors.ErrorInitializingSdk:
					case JalnoDexErrors.InvalidCredentials:
					case JalnoDexErrors.InvalidUsername:
					case JalnoDexErrors.UserLockedOut:
					case JalnoDexErrors.InvalidHandle:
					case JalnoDexErrors.InvalidLogin:
					case JalnoDexErrors.WrongTime:
					default:
						_logger.Error($"Not reinitializing {GetServiceName()} due to {error}");
						break;
				}
			}
			else if (_authService.AccountBeingLoggedIn != Authorization.Account.Null)
			{
				if (OnErrorConnectingToJalnoDex != null)
				{
					_uiDispatcher.Invoke(OnErrorConnectingToJalnoDex, error);
				}
				_authService.OnErrorConnectingToJalnoDex(error);
			}
		}
		protected void OnConnectingToServer()
		{
			// A connect attempt is already under way, so a pending delayed reinitialization is
			// cancelled.
			_reinitializationDelayTimer?.Stop();
			OnConnectingToJalnoDex?.Invoke();
		}
		/// <summary>
		/// One timer serves all errors; while it is running, further errors do not restart it, so
		/// several failures within 15 seconds cause a single reinitialization.
		/// </summary>
		private void ReinitializeConnectionAfterADelay()
		{
			if (_reinitializationDelayTimer == null)
			{
				_reinitializationDelayTimer = new DispatcherTimer
				{
					Interval = TimeSpan.FromSeconds(15)
				};
				_reinitializationDelayTimer.Tick += OnReinitializationDelayTimerTick;
			}
			if (!_reinitializationDelayTimer.IsEnabled)
			{
				_reinitializationDelayTimer.Start();
			}
		}
		/// <summary>
		/// Stops the timer so it fires once per scheduled delay, and counts the attempt before the
		/// subclass reconnects.
		/// </summary>
		private void OnReinitializationDelayTimerTick(object sender, EventArgs e)
		{
			_reinitializationCount += 1;
			_logger.Info(GetServiceName() + " reinitialization timer tick");
			_reinitializationDelayTimer.Stop();
			ReinitializeAfterADelay();
		}
		/// <summary>
		/// Clears the retry count and runs a queue pass so items waiting while disconnected are
		/// sent now.
		/// </summary>
		protected virtual async void OnConnectedToServer()
		{
			_reinitializationCount = 0;
			_isConnected = true;

			_reinitializationDelayTimer?.Stop();

			OnConnectedToJalnoDex?.Invoke();

			await ProcessSendQue();
		}
		protected void OnReceivedAllowedExtensions(List<string> allowedExtensions)
		{
			AttachmentManager.AllowedExtensions = allowedExtensions;
		}
		public void OnClosing()
		{
			DeviceService?.SaveCollapsedFacilityIds();
			AttachmentManager?.ClearDecryptedDirectory();
		}
		public void DeleteDecryptedFiles(Message message)
		{
			AttachmentManager.DeleteDecryptedFiles(message);
		}
		/// <summary>
		/// The interval is in seconds from settings; zero or less leaves polling off. Example: 30
		/// runs one check now and then one every 30000 ms.
		/// </summary>
		private void StartCheckingForNewMessages()
		{
			int interval = Globals.Settings.Messenger.CheckForNewMessagesInterval;
			if (interval > 0)
			{
				CheckForNewMessages();
				_checkForMessagesTimer.Change(interval * 1000, interval * 1000);
			}
		}
		private void CheckForNewMessagesHandleTimerElapsed(Object state)
		{
			CheckForNewMessages();
		}
		/// <summary>
		/// Moves attachments, fills facilities and aliases, flags tracking messages and stores the
		/// message; completeness is checked once the database reports it added.
		/// </summary>
		protected void OnReceivedMessage(Message message)
		{
			foreach (Attachment attachment in message.Attachments)
			{
				AttachmentManager.MoveAttachmentToAttachmentDirectory(attachment, false, false);
			}
			PopulateMessageDeviceFacilities(message);
			PopulateMessageDeviceAliases(message);
			// A message counts as tracking only if it is incoming, its subject yields an ETA and
			// its body yields a position; the extracted values are discarded.
			bool isTracking = message.IsIncoming &&
				TripUpdateFactory.ExtractEtaInSecondsFromSubject(message.Subject, out int tripMinutes, out String addressText) &&
				TripUpdateFactory.ExtractPositionFromBody(message.Text, out GpsPoint gpsPoint, out String text);
			message.Header.IsTracking = isTracking;
			_messageDatabase.AddMessageAsync(message, AddMessageReasons.Receiving);
		}
		private void MessageDatabase_OnAddedMessage(Message message, AddMessageReasons reason)
		{
			_displayedMessages.AddMessage(message);
		}
		/// <summary>
		/// Receiving batches are checked for completeness message by message; Sending batches
		/// advance their send item through the queue.
		/// </summary>
		private async void MessageDatabase_OnFinishedAddingMessages(List<Message> messages, AddMessageReasons reason)
		{
			if (reason == AddMessageReasons.Receiving)
			{
				foreach (Message message in messages)
				{
					await CheckIfMessageIsCompletelyReceived(message);
				}
			}
			else if (reason == AddMessageReasons.Sending)
			{
				// Only the first message is needed: GetSendItem returns the item holding it, which
				// for a batch covers all its messages, so one state change advances the whole
				// batch.
				foreach (Message message in messages)
				{
					await UpdateSendQue(message, SendItem.States.AddedToDatabase);
					break;
				}
			}
		}
		/// <summary>
		/// Complete means the displayed copy has as many parts as expected; if no displayed copy
		/// exists the null count never equals the expected count and nothing happens.
		/// </summary>
		private async Task CheckIfMessageIsCompletelyReceived(Message message)
		{
			var displayedMessage = _displayedMessages.GetMessageByMessageId(message.Id);
			if (displayedMessage?.Parts.Count == message.ExpectedPartCount)
			{
				_statusManager.AddStatus(Status.Ids.ReceivedMessage);
				// These messages get their Opened flag set on the server instead of raising
				// OnMessageReceived.
				if (displayedMessage.IsMrxMessage())
				{
					await SetMessageFlagOnServer(displayedMessage, Flag.Types.Opened, true);
				}
				else
				{
					OnMessageReceived?.Invoke(displayedMessage);
				}
			}
		}
		/// <summary>
		/// Same scheme as StartCheckingForNewMessages, using the status interval in seconds.
		/// </summary>
		private void StartGettingMessageStatus()
		{
			int interval = Globals.Settings.Messenger.GetMessageStatusInterval;
			if (interval > 0)
			{
				GetMessageStatus();
				_getMessageStatusTimer.Change(interval * 1000, interval * 1000);
			}
		}
		private void GetMessageStatusHandleTimerElapsed(Object state)
		{
			GetMessageStatus();
		}
		/// <summary>
		/// Writes to the database only when the reported flags differ from the displayed ones,
		/// avoiding redundant updates and events.
		/// </summary>
		protected void OnReceivedMessageStatus(MessageStatusArgs e)
		{
			if (_displayedMessages.FlagsNeedToBeUpdated(e.TransactionId, e.PartNumber, e.Flags))
			{
				_messageDatabase.UpdateMessagePartFlagsAsync(e.TransactionId, e.PartNumber, e.Flags, FlagUpdateReasons.ReceivedMessageStatus);
			}
		}
		protected void OnFlagUpdated(UpdatedFlagEventArgs e)
		{
			_messageDatabase.UpdateMessagePartFlagsAsync(e.TransactionId, e.PartNumber, new List<Flag>
			{
				e.Flag
			}, FlagUpdateReasons.ServerUpdatedFlag);
		}
		/// <summary>
		/// Only updates that came from OnSentMessage (reason SendingMessage) lead on to the sent
		/// check.
		/// </summary>
		private async void MessageDatabase_OnUpdatedMessagePartFlags(int transactionId, int partNumber, List<Flag> flags, FlagUpdateReasons flagUpdateReason)
		{
			_displayedMessages.UpdateMessagePartFlags(transactionId, partNumber, flags);
			if (flagUpdateReason == FlagUpdateReasons.SendingMessage)
			{
				await IsMessageCompletelySent(transactionId);
			}
		}
		/// <summary>
		/// A transaction id can match both an incoming and an outgoing copy; each one that exists
		/// receives the new arrival time.
		/// </summary>
		private void MessageDatabase_OnUpdatedMessageArrivedTime(int transactionId, DateTime arrivedTime)
		{
			Message incomingMessage = _displayedMessages.GetMessageByTransactionId(transactionId, Directions.Incoming);
			if (incomingMessage != null)
			{
				incomingMessage.UpdateArrivedTime(arrivedTime);
			}
			Message outgoingMessage = _displayedMessages.GetMessageByTransactionId(transactionId, Directions.Outgoing);
			if (outgoingMessage != null)
			{
				outgoingMessage.UpdateArrivedTime(arrivedTime);
			}
		}
		public Message GetMessageByTransactionId(int transactionId, Directions direction)
		{
			return _displayedMessages?.GetMessageByTransactionId(transactionId, direction);
		}
		/// <summary>
		/// When the outgoing copy reads as sent, the status is raised, acknowledgement tracking
		/// starts if requested, and the send item moves to Sent; otherwise it waits for further
		/// parts.
		/// </summary>
		private async Task IsMessageCompletelySent(int transactionId)
		{
			_logger.Log(LogLevel.Info, $"Checking if message is completely sent (tx_id: {transactionId})");
			var displayedMessage = GetMessageByTransactionId(transactionId, Directions.Outgoing);
			if (displayedMessage == null)
			{
				_logger.Log(LogLevel.Error, $"Could not find the message in displayed message list.");
				return;
			}
			if (displayedMessage.Sent.ToBool())
			{
				_statusManager.AddStatus(Status.Ids.MessageSent);
				if (displayedMessage.IsRequestingAcknowledge)
				{
					AddUnacknowledgedMessage(displayedMessage);
				}
				await UpdateSendQue(displayedMessage, SendItem.States.Sent);
			}
			else
			{
				_logger.Log(LogLevel.Info, "Message is not completely sent yet (parts remaining).");
			}
		}
		/// <summary>
		/// Rebuilds the queue from stored outgoing messages whose Sent flag is Cleared; these are
		/// already in the database, so they start at AddedToDatabase or, with an UnknownError, at
		/// ErrorSending.
		/// </summary>
		private void PopulateSendQue()
		{
			_logger.Log(LogLevel.Info, "Populating send que:");
			_sendQue.Clear();
			int logCount = 1;
			foreach (Message message in _displayedMessages.Messages)
			{
				if (message.Direction == Directions.Outgoing)
				{
					if (message.Sent.State == Flag.States.Cleared)
					{
						if (message.Error.Type == MessageError.Types.UnknownError)
						{
							SendItem sendItem = new SendItem(message);
							sendItem.State = SendItem.States.ErrorSending;
							_sendQue.Add(sendItem);
							_logger.Log(LogLevel.Info, $"\t{logCount++}. Adding send item with error: {sendItem}");
						}
						else
						{
							SendItem sendItem = new SendItem(message);
							sendItem.State = SendItem.States.AddedToDatabase;
							_sendQue.Add(sendItem);
							_logger.Log(LogLevel.Info, $"\t{logCount++}. Adding send item: {sendItem}");
						}
					}
					else
					{
						// Messages already sent are skipped silently; any other flag state is
						// skipped and logged as an error.
						if (message.Sent.State != Flag.States.Set)
						{
							_logger.Log(LogLevel.Error, $"\t\tNOT adding [msg id = {message.Id}], because its sent flag is {message.Sent.State}");
						}
					}
				}
			}
			_logger.Log(LogLevel.Info, "Finished populating send que");
		}

		/// <summary>
		/// All messages share one send item, starting at AddToDatabase so the first pass stores
		/// them together.
		/// </summary>
		public async Task SendMessagesAsBatch(List<Message> batchMessages)
		{
			SendItem batchSendItem = new SendItem(batchMessages);
			batchSendItem.State = SendItem.States.AddToDatabase;
			_sendQue.Add(batchSendItem);
			_logger.Log(LogLevel.Info, $"Adding send item to be sent as batch: {batchSendItem}");
			await ProcessSendQue();
		}
		/// <summary>
		/// Only one delayed pass can be pending; while the timer runs, a new request and its delay
		/// are ignored.
		/// </summary>
		private void ProcessSendQueAfterDelay(int delay)
		{
			_logger.Log(LogLevel.Info, $"Scheduling processing send que in {delay} seconds");
			if (_processSendQueDelayTimer == null)
			{
				_processSendQueDelayTimer = new Telranor.eNet.Common.Timer();
				_processSendQueDelayTimer.Tick += async () =>
				{
					await _processSendQueDelayTimer_Tick();
				};
			}
			if (!_processSendQueDelayTimer.IsStarted())
			{
				_processSendQueDelayTimer.StartTimer(delay);
			}
		}
		/// <summary>
		/// Stops the timer so this delayed pass runs once.
		/// </summary>
		private async Task _processSendQueDelayTimer_Tick()
		{
			_logger.Log(LogLevel.Info, "Time to process send que");
			_processSendQueDelayTimer.StopTimer();
			await ProcessSendQue();
		}
		private void OnProcessMessagesTimerTick(object sender, EventArgs e)
		{
			// Not awaited; the pass runs on the UI thread as the timer ticks.
			ProcessSendQue();
		}
		/// <summary>
		/// Each item passes through ordered checks, so one pass can take it through several stages:
		/// AddToDatabase, then AddedToDatabase, PopulateSenderDevice, PopulateFacilities, Send,
		/// Sending, Sent and RemoveFromQue. It stops where it must wait for a database or server
		/// event or for missing data, and that event calls UpdateSendQue, which runs another pass.
		/// </summary>
		public async Task ProcessSendQue()
		{
			_logger.Log(LogLevel.Info, $"Processing send que ({_sendQue.Count} items)...");
			PurgeSendQue();
			sendQueInprogress = true;
			// The count is fixed before the loop, so items added during a pass wait for the next
			// one, and the index is range-checked because the list can change while the loop
			// awaits a send.
			int sendQueCount = _sendQue.Count;
			for (int i = 0; i < sendQueCount; i++)
			{
				SendItem sendItem = _sendQue.Count > i ? _sendQue[i] : null;
				_logger.Log(LogLevel.Info, $"\tProcessing send item: {sendItem}...");
				if (sendItem?.State == SendItem.States.AddToDatabase)
				{
					// The item waits in AddingToDatabase until OnFinishedAddingMessages moves it
					// to AddedToDatabase.
					sendItem.State = SendItem.States.AddingToDatabase;
					AddMessageToDatabase(sendItem);
					_logger.Log(LogLevel.Info, $"\t\tUpdated send item: {sendItem}");
				}
				if (sendItem?.State == SendItem.States.AddedToDatabase)
				{
					sendItem.State = SendItem.States.PopulateSenderDevice;
					_logger.Log(LogLevel.Info, $"\t\tUpdated send item: {sendItem}");
				}
				if (sendItem?.State == SendItem.States.PopulateSenderDevice)
				{
					// On failure the item stays in PopulateSenderDevice and is retried on a later
					// pass.
					if (PopulateMessageSenderDevice(sendItem))
					{
						sendItem.State = SendItem.States.PopulateFacilities;
						_logger.Log(LogLevel.Info, $"\t\tUpdated send item: {sendItem}");
					}
					else
					{
						_logger.Log(LogLevel.Error, $"\t\tError populating sender device of send item: {sendItem}");
					}
				}
				if (sendItem?.State == SendItem.States.PopulateFacilities)
				{
					if (PopulateMessageDeviceFacilities(sendItem))
					{
						sendItem.State = SendItem.States.Send;
						_logger.Log(LogLevel.Info, $"\t\tUpdated send item: {sendItem}");
					}
					else
					{
						_logger.Log(LogLevel.Error, $"\t\tError populating device facilities of send item: {sendItem}");
					}
				}
				// Items past DeleteUnsentMessagesTime are deleted; the rest are marked failed and
				// get their part Sent flags cleared, then go back to Send unless past
				// RetryUnsentMessagesForTime, where they stay in ErrorSending. A time of zero or
				// less disables either check.
				if (sendItem?.State == SendItem.States.ErrorSending)
				{
					// Example: a limit of 3600 seconds and a message created two hours ago deletes
					// the messages and marks the item for purging.
					if (isUnsentMessageOlderThan(sendItem, _serverSettingsService.DeleteUnsentMessagesTime))
					{
						sendItem.State = SendItem.States.RemoveFromQue;
						DeleteMessagesFromSendItem(sendItem);
						_logger.Log(LogLevel.Error, $"\t\tRetry timeout has been expired for item: {sendItem}. Unsent messages deleted.");
						continue;
					}
					else
					{
						SetMessageError(sendItem, MessageError.Types.UnknownError);
						_statusManager.AddStatus(Status.Ids.ErrorSendingMessage);
						SetMessageAsUnsent(sendItem);
					}
					if (isUnsentMessageOlderThan(sendItem, _serverSettingsService.RetryUnsentMessagesForTime))
					{
						_logger.Log(LogLevel.Error, $"\t\tFailed sending item - retry time expired of send item: {sendItem}");
						continue;
					}
					sendItem.State = SendItem.States.Send;
					SetMessageError(sendItem, MessageError.Types.None);
					_logger.Log(LogLevel.Info, $"\t\tUpdated send item: {sendItem}");
				}
				// A successful send leaves the item in Sending until OnSentMessage and
				// IsMessageCompletelySent move it to Sent; a failure marks it ErrorSending for a
				// later pass.
				if (sendItem?.State == SendItem.States.Send)
				{
					sendItem.State = SendItem.States.Sending;
					if (await SendMessage(sendItem))
					{
						_logger.Log(LogLevel.Info, $"\t\tUpdated send item: {sendItem}");
					}
					else
					{
						sendItem.State = SendItem.States.ErrorSending;
						SetMessageError(sendItem, MessageError.Types.UnknownError);
						_logger.Log(LogLevel.Error, $"\t\tError sending send item: {sendItem}");
					}
				}
				// Clears any leftover error; the item itself leaves the list in the next
				// PurgeSendQue.
				if (sendItem?.State == SendItem.States.Sent)
				{
					SetMessageError(sendItem, MessageError.Types.None);
					sendItem.State = SendItem.States.RemoveFromQue;
					_logger.Log(LogLevel.Info, $"\t\tUpdated send item: {sendItem}");
				}
			}
			sendQueInprogress = false;
			_logger.Log(LogLevel.Info, $"Finished processing send que ({_sendQue.Count} send items remaining)");
		}
		private void DeleteMessagesFromSendItem(SendItem sendItem)
		{
			foreach (Message message in sendItem.Messages)
			{
				DeleteMessage(message);
			}
		}
		/// <summary>
		/// True as soon as any one message in the item is past the limit.
		/// </summary>
		private bool isUnsentMessageOlderThan(SendItem sendItem, int timeToCheck)
		{
			foreach (Message message in sendItem.Messages)
			{
				if (isUnsentMessageOlderThan(message, timeToCheck))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Only outgoing messages can qualify, and a limit of zero or less never does. Example: 600
		/// seconds and a message created 11 minutes ago returns true.
		/// </summary>
		private bool isUnsentMessageOlderThan(Message message, int timeToCheck)
		{
			DateTime now = DateTime.Now;
			TimeSpan ShouldDeleteTime = TimeSpan.FromSeconds(timeToCheck);
			if (message.Direction == Directions.Outgoing && ShouldDeleteTime.TotalSeconds > 0 && (now - message.CreatedTime) > ShouldDeleteTime)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Items are gathered first and removed after the loop, since removing during the foreach
		/// would break the enumeration; an item with no messages counts as all deleted and is
		/// removed too.
		/// </summary>
		private void PurgeSendQue()
		{
			if (!sendQueInprogress)
			{
				_logger.Log(LogLevel.Info, "Purging send que...");
				List<SendItem> itemsToBeRemoved = new List<SendItem>();
				foreach (SendItem sendItem in _sendQue)
				{
					if (sendItem.State == SendItem.States.RemoveFromQue)
					{
						itemsToBeRemoved.Add(sendItem);
						_logger.Log(LogLevel.Info, $"\tRemoving send item: {sendItem}");
					}
					bool allMessagesDeleted = sendItem.Messages.All(batchMessage => batchMessage.IsDeleted);
					if (allMessagesDeleted)
					{
						itemsToBeRemoved.Add(sendItem);
						_logger.Log(LogLevel.Info, $"\tRemoving send item because its messages are all deleted: {sendItem}");
					}
				}
				foreach (SendItem sendItem in itemsToBeRemoved)
				{
					_sendQue.Remove(sendItem);
				}
				_logger.Log(LogLevel.Info, $"Removed {itemsToBeRemoved.Count} send items. {_sendQue.Count} send items remaining.  ");
			}
			else
			{
				_logger.Log(LogLevel.Info, "Skip purging send que.");
			}
		}
		/// <summary>
		/// Returns false without touching any counts while disconnected; otherwise it raises each
		/// qualifying message's failed-send count before the attempt.
		/// </summary>
		private async Task<bool> SendMessage(SendItem sendItem)
		{
			if (_isConnected)
			{
				_statusManager.AddStatus(Status.Ids.SendingMessage);
				foreach (Message message in sendItem.Messages.Where(m => m.IsStatusComplete))
				{
					message.FailedSendCount++;
					_messageDatabase.UpdateFailedSendCountAsync(message.Id, message.FailedSendCount);
				}
				// A single message uses the subclass's single send; two or more go through the
				// batch send.
				if (sendItem.Messages.Count == 1)
				{
					return await SendMessage(sendItem.Messages[0]);
				}
				else
				{
					return await SendBatchMessages(sendItem.Messages);
				}
			}
			return false;
		}
		protected void SetMessageError(SendItem sendItem, MessageError.Types errorType)
		{
			SetMessageError(sendItem.Messages, errorType);
		}
		/// <summary>
		/// Only messages whose error type actually changes are written to the database.
		/// </summary>
		protected void SetMessageError(List<Message> messages, MessageError.Types errorType)
		{
			foreach (Message message in messages)
			{
				if (message.Header.Error.Type != errorType)
				{ // Only update if changed
					message.SetErrorType(errorType);
					_messageDatabase.UpdateMessageErrorAsync(message.Id, message.Error);
				}
			}
		}
		private void AddMessageToDatabase(SendItem sendItem)
		{
			_messageDatabase.AddMessagesAsync(sendItem.Messages, AddMessageReasons.Sending);
		}
		/// <summary>
		/// Fills a missing sender, or one with Id 0, from the logged-in account's device; returns
		/// false if nobody is logged in, possibly after updating earlier messages in the batch.
		/// </summary>
		private bool PopulateMessageSenderDevice(SendItem sendItem)
		{
			foreach (Message message in sendItem.Messages)
			{
				if (message.Sender == null ||
					message.Sender.Id == 0)
				{
					if (_authService.LoggedInStandardOrParentAccount.IsLoggedIn)
					{
						message.Sender = _authService.LoggedInStandardOrParentAccount.Device;
						_messageDatabase.UpdateMessageSenderAsync(message.Id, message.Sender);
					}
					else
					{
						return false;
					}
				}
			}
			return true;
		}
		private bool PopulateMessageDeviceFacilities(SendItem sendItem)
		{
			foreach (Message message in sendItem.Messages)
			{
				if (!PopulateMessageDeviceFacilities(message))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Nothing to do when both facility ids are set; otherwise both are looked up once devices
		/// are loaded, and false means the caller must wait for devices.
		/// </summary>
		private bool PopulateMessageDeviceFacilities(Message message)
		{
			if (message.Sender.Facility != null && message.Sender.Facility.Id != 0 &&
				message.Recipient.Facility != null && message.Recipient.Facility.Id != 0)
			{
				return true;
			}
			else if (DeviceService.AreDevicesLoaded)
			{
				message.Sender.Facility = DeviceService.GetFacilityByDeviceId(message.Sender.Id);
				message.Recipient.Facility = DeviceService.GetFacilityByDeviceId(message.Recipient.Id);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Copies aliases for whichever sender and recipient devices are found; returns false only
		/// when devices are not loaded yet.
		/// </summary>
		private bool PopulateMessageDeviceAliases(Message message)
		{
			if (DeviceService.AreDevicesLoaded)
			{
				Device senderDevice = DeviceService.GetDeviceById(message.Sender.Id);
				if (senderDevice != null)
				{
					message.Sender.Alias = senderDevice.Alias;
				}
				Device recipientDevice = DeviceService.GetDeviceById(message.Recipient.Id);
				if (recipientDevice != null)
				{
					message.Recipient.Alias = recipientDevice.Alias;
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Clears each part's Sent flag on the in-memory messages only; no database call is made
		/// here.
		/// </summary>
		private void SetMessageAsUnsent(SendItem sendItem)
		{
			_logger.Log(LogLevel.Info, $"\t\tSetting sent item messages as unsent: {sendItem}");
			foreach (Message message in sendItem.Messages)
			{
				foreach (MessagePart messagePart in message.Parts)
				{
					messagePart.Sent.State = Flag.States.Cleared;
				}
			}
		}
		/// <summary>
		/// Lowest failed-send count in the item; Enumerable.Min throws InvalidOperationException
		/// for an item with no messages.
		/// </summary>
		private int GetMessageFailedToSendCount(SendItem sendItem)
		{
			return sendItem.Messages.Min(batchMessage => batchMessage.FailedSendCount);
		}
		/// <summary>
		/// Not awaited; an unknown id gives a null item, which UpdateSendQue ignores.
		/// </summary>
		protected void OnMessageError(Int32 messageId)
		{
			SendItem sendItem = GetSendItem(messageId);
			UpdateSendQue(sendItem, SendItem.States.ErrorSending);
		}
		protected virtual async Task UpdateSendQue(Message message, SendItem.States newState)
		{
			SendItem sendItem = GetSendItem(message);
			await UpdateSendQue(sendItem, newState);
		}
		/// <summary>
		/// Sets the state and then runs a full queue pass so the item advances at once.
		/// </summary>
		protected virtual async Task UpdateSendQue(SendItem sendItem, SendItem.States newState)
		{
			if (sendItem != null)
			{
				_logger.Log(LogLevel.Info, $"Updating send item state: {sendItem} to {newState}");
				sendItem.State = newState;
				await ProcessSendQue();
			}
		}
		protected SendItem GetSendItem(Message message)
		{
			foreach (SendItem sendItem in _sendQue)
			{
				if (sendItem.Messages.Contains(message))
				{
					return sendItem;
				}
			}
			_logger.Log(LogLevel.Error, $"\t\tFailed to obtain send item for message id: {message?.Id}");
			return null;
		}
		protected SendItem GetSendItem(Int32 messageId)
		{
			foreach (SendItem sendItem in _sendQue)
			{
				if (sendItem.Messages.Any(message => message.Id == messageId))
				{
					return sendItem;
				}
			}
			return null;
		}
		/// <summary>
		/// The database event handler then updates the displayed message and tries to resume
		/// tracking for that transaction.
		/// </summary>
		protected void OnReceivedTransactionId(Int32 messageId, Int32 transactionId, String messageGroupId)
		{
			_messageDatabase.UpdateMessageTransactionIdAsync(messageId, transactionId, messageGroupId);
		}
		private async Task MessageDatabase_OnUpdatedMessageTransactionId(Int32 messageId, Int32 transactionId)
		{
			_displayedMessages.UpdateMessageTransactionId(messageId, transactionId);
			await HandleTracking(transactionId);
		}
		/// <summary>
		/// Builds a Sent flag stamped with the send time for the reported part; SMS and MMS parts
		/// also get Received, Opened and Acknowledged marked NotApplicable at the same time.
		/// </summary>
		protected void OnSentMessage(SentMessageEventArgs e)
		{
			_logger.Log(LogLevel.Info, $"Message part has been sent (tx_id: {e.TransactionId}; msg_part: {e.PartNumber})");
			List<Flag> flags = new List<Flag>();
			Flag sentFlag = new Flag
			{
				Type = Flag.Types.Sent,
				State = Flag.States.Set,
				Time = e.SentTime,
			};
			flags.Add(sentFlag);
			if (e.TransactionType == TransactionTypes.Sms ||
				e.TransactionType == TransactionTypes.Mms)
			{
				Flag receivedFlag = new Flag
				{
					Type = Flag.Types.Received,
					State = Flag.States.NotApplicable,
					Time = e.SentTime
				};
				flags.Add(receivedFlag);
				Flag openedFlag = new Flag
				{
					Type = Flag.Types.Opened,
					State = Flag.States.NotApplicable,
					Time = e.SentTime
				};
				flags.Add(openedFlag);
				Flag acknowledgedFlag = new Flag
				{
					Type = Flag.Types.Acknowledged,
					State = Flag.States.NotApplicable,
					Time = e.SentTime
				};
				flags.Add(acknowledgedFlag);
			}
			// The SendingMessage reason makes the flag handler check whether the whole message is
			// now sent.
			_messageDatabase.UpdateMessagePartFlagsAsync(e.TransactionId, e.PartNumber, flags, FlagUpdateReasons.SendingMessage);
		}
		public Action<Message> DeletedMessage { get; set; }
		/// <summary>
		/// DeletedMessage is raised and attachments removed before the database delete; IsDeleted
		/// is set only when the database reports completion.
		/// </summary>
		public void DeleteMessage(Message message)
		{
			if (message != null)
			{
				DeletedMessage?.Invoke(message);
				AttachmentManager.DeleteAttachments(message);
				_messageDatabase.DeleteMessageAsync(message);
			}
		}
		private void MessageDatabase_OnDeletedMessage(Message message)
		{
			_displayedMessages.DeleteMessage(message);
			// IsDeleted lets PurgeSendQue and the acknowledgement timer drop their references to
			// this message.
			message.IsDeleted = true;
		}
		/// <summary>
		/// Uses the shorter of the intervals for the received and sent retention times, so the
		/// stricter setting drives the timer.
		/// </summary>
		private TimeSpan GetDeleteOldMessageTimerInterval()
		{
			TimeSpan receivedMessageInterval = GetDeleteOldMessageTimerInterval(_serverSettingsService.DeleteReceivedMessagesTime);
			TimeSpan sentMessageInterval = GetDeleteOldMessageTimerInterval(_serverSettingsService.DeleteSentMessagesTime);
			return receivedMessageInterval < sentMessageInterval ? receivedMessageInterval : sentMessageInterval;
		}
		/// <summary>
		/// Shorter retention periods are checked more often: up to an hour every minute, up to a
		/// day every 30 minutes, up to 30 days (2592000 seconds) every 12 hours, longer or disabled
		/// once a day.
		/// </summary>
		private TimeSpan GetDeleteOldMessageTimerInterval(int seconds)
		{
			if (seconds <= 0)
			{
				return TimeSpan.FromDays(1);
			}
			else if (seconds < 3600)
			{
				return TimeSpan.FromMinutes(1);
			}
			else if (seconds < 86400)
			{
				return TimeSpan.FromMinutes(30);
			}
			else if (seconds < 2592000)
			{
				return TimeSpan.FromHours(12);
			}
			else
			{
				return TimeSpan.FromDays(1);
			}
		}
		private void OnDeleteOldMessagesTimerTick(object sender, EventArgs e)
		{
			DeleteOldMessages();
		}
		/// <summary>
		/// Incoming messages age from their received time; sent outgoing messages from their sent
		/// time; failed ones from creation; pending ones are skipped entirely, including the
		/// incomplete-group check below.
		/// </summary>
		private void DeleteOldMessages()
		{
			_logger.Info("DeleteOldMessages");
			List<Message> messagesToDelete = new List<Message>();
			DateTime now = DateTime.Now;
			TimeSpan incomingMessageInterval = TimeSpan.FromSeconds(_serverSettingsService.DeleteReceivedMessagesTime);
			TimeSpan outgoingMessageInterval = TimeSpan.FromSeconds(_serverSettingsService.DeleteSentMessagesTime);
			TimeSpan unSentMessageInterval = TimeSpan.FromDays(1);
			_logger.Info($"Delete incoming messages older than {incomingMessageInterval.TotalSeconds} seconds");
			_logger.Info($"Delete outgoing messages older than {outgoingMessageInterval.TotalSeconds} seconds");
			foreach (Message message in _displayedMessages.Messages)
			{
				if (message.Direction == Directions.Incoming && incomingMessageInterval.TotalSeconds > 0)
				{
					// Example: a 86400-second setting and a message received 25 hours ago selects
					// it for deletion.
					if (now - message.Received.Time > incomingMessageInterval)
					{
						messagesToDelete.Add(message);
						continue;
					}
				}
				else if (message.Direction == Directions.Outgoing && outgoingMessageInterval.TotalSeconds > 0)
				{
					TimeSpan elapsedTime;
					if (message.Sent.ToBool())
					{
						elapsedTime = (now - message.Sent.Time);
					}
					else if (message.Error.Type != MessageError.Types.None)
					{
						elapsedTime = (now - message.CreatedTime);
					}
					else
					{
						continue;
					}
					if (elapsedTime > outgoingMessageInterval)
					{
						messagesToDelete.Add(message);
						continue;
					}
				}
				if (message.Parts.Count < message.ExpectedPartCount &&
					now - message.CreatedTime > unSentMessageInterval)
				{ // Always delete messages that belongs to a message group but have not completed sent/received yet, because they could have lost their parent in the database. 
					messagesToDelete.Add(message);
				}
			}
			// Deletion happens after the loop, so the enumeration over Messages is not disturbed
			// by removals.
			foreach (Message messageToDelete in messagesToDelete)
			{
				_logger.Info($"Deleting {messageToDelete.Direction.ToString()} message with id: {messageToDelete.Id}");
				DeleteMessage(messageToDelete);
			}
		}
		/// <summary>
		/// The minute timer starts with the first entry and runs until the list empties.
		/// </summary>
		private void AddUnacknowledgedMessage(Message message)
		{
			_unacknowledgedMessages.Add(message);
			if (!_unacknowledgedMessagesTimer.IsEnabled)
			{
				_unacknowledgedMessagesTimer.Start();
			}
		}
		/// <summary>
		/// Drops messages that were acknowledged or deleted and raises the alarm once per message
		/// past the offset. Example: an offset of 300 seconds with one-minute ticks fires between
		/// five and six minutes after sending.
		/// </summary>
		private void OnUnacknowledgedMessagesTimerTick(object sender, EventArgs e)
		{
			List<Message> removeMessages = new List<Message>();
			foreach (Message message in _unacknowledgedMessages)
			{
				if (message.Acknowledged.ToBool() ||
					message.IsDeleted)
				{
					removeMessages.Add(message);
				}
				else if (DateTime.Now - message.Sent.Time >= TimeSpan.FromSeconds(Globals.Settings.Alarm.UnacknowledgedAlarmOffset))
				{
					// message has failed to acknowledged
					OnUnacknowledgedSentMessage?.Invoke(message);
					removeMessages.Add(message);
				}
			}
			foreach (Message removeMessage in removeMessages)
			{
				_unacknowledgedMessages.Remove(removeMessage);
			}
			if (_unacknowledgedMessages.Count == 0)
			{
				_unacknowledgedMessagesTimer.Stop();
			}
		}
		/// <summary>
		/// Only QuickMessage and Message forwardings open a compose window; a forwarding carrying a
		/// quick message is built from it, otherwise from the forwarding info itself.
		/// </summary>
		private async void ForwardingManager_OnParsedForwardingInfo(Forwarding.Info forwardingInfo)
		{
			MessageInfo messageInfo;
			if (forwardingInfo.ForwardingType != Forwarding.Info.ForwardingTypes.QuickMessage && forwardingInfo.ForwardingType != Forwarding.Info.ForwardingTypes.Message)
			{
				return;
			}
			if (forwardingInfo.QuickMessage == null)
			{
				messageInfo = new MessageInfo(forwardingInfo, DeviceService);
			}
			else
			{
				messageInfo = new MessageInfo(forwardingInfo.QuickMessage, DeviceService);
			}
			await _messageListControl.ShowCreateMessageWindow(messageInfo);
			// The main window is raised only after the compose window has been shown and only when
			// the message info asks for it.
			if (messageInfo.IsMaximizeRequired())
			{
				_mainWindow.BringToFront();
			}
		}
		/// <summary>
		/// Resumes outbound tracking only for a stored tracking message created within the resume
		/// timeout; a timeout of 0 disables resuming. Example: a 600-second timeout and a message
		/// created five minutes ago resumes it with the given trip id.
		/// </summary>
		public async Task<bool> HandleTracking(Int32 transactionId, string tripGuid = null)
		{
			if (_messageListControl.TrackingService == null)
			{
				return false;
			}

			// Check if tracking should be resumed
			MessageTrackingInfo messageTrackingInfo = _messageDatabase.GetTrackingInfo(transactionId);
			if (messageTrackingInfo == null ||
				!messageTrackingInfo.IsTracking ||
				Globals.Settings.Tracking.OutboundTrackingResumeTimeoutInSeconds == 0 || // No tracking resuming 
				DateTime.Now - messageTrackingInfo.CreatedTime > TimeSpan.FromSeconds(Globals.Settings.Tracking.OutboundTrackingResumeTimeoutInSeconds))
			{
				return false;
			}
			messageTrackingInfo.TripGuid = tripGuid;
			await _messageListControl.TrackingService.StartSendingTracking(messageTrackingInfo);
			return true;
		}
		public async Task SendQuickMessage(VelnoTor.Config.QuickMessage quickMessage)
		{
			MessageInfo messageInfo = new MessageInfo(quickMessage, DeviceService);
			await _messageListControl.ShowCreateMessageWindow(messageInfo);
		}
		private void OnSettingsChanged()
		{
			StartDeleteOldMessagesTimerIfNeeded();
		}
		/// <summary>
		/// Messages load only for Standard and Parent logins, but the service is marked connected
		/// and the queue, polling and folder monitoring start for any login.
		/// </summary>
		private void OnSettingsLoaded()
		{
			Authorization.Account account = _authService.LoggedInStandardOrParentAccount;
			if (account.Device.LoginType == LoginType.Standard ||
				account.Device.LoginType == LoginType.Parent)
			{
				_messageDatabase.LoadMessagesAsync(_authService.LoggedInStandardOrParentAccount.Device.Id);
			}
			_isConnected = true;
			// The first queue pass is delayed five seconds, giving the database load above time to
			// report its messages.
			ProcessSendQueAfterDelay(5);
			StartCheckingForNewMessages();
			StartGettingMessageStatus();
			_forwardingManager.StartMonitoringFolder(_serverSettingsService.GetEffectiveFolderMonitors());
			_forwardingManager.DeleteOldForwardingFiles();
		}
	}
}
