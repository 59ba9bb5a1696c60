/*
 * Adapts the event-driven eNetComm library to the messenger. It turns outgoing work into library
 * requests: sign-in, text and file transactions, flag changes, status queries and destination
 * lookups. It turns the library's callbacks into the app's Message, Device, Facility and Flag
 * objects, which it raises through its own events. Startup runs as a chain: Initialize attaches
 * the handlers, builds the SignalR managers and starts library init. The init result goes to the
 * auth service. SignIn runs when the auth service reports a local login. A successful sign-in
 * connects to the server, and a successful connection asks for the signed-in device. As
 * ISignalrLibrary it also carries tracking messages between the SignalR managers, a message
 * factory and a parser.
 */
using Delimon.Win32.IO;
using VelnoTor;
using VelnoTor.Devices;
using eNetCommLib;
using eNetCommLib.SignalR;
using Telranor.eNet.Authorization;
using Telranor.eNet.Common;
using Telranor.eNet.Messenger.Devices;
using Telranor.eNet.SignalR;
using Telranor.eNet.Tracking;
using Telranor.Utilities;
using NLog;
using PubNubSdk;
using PubNubSdk.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Path = Delimon.Win32.IO.Path;

namespace Telranor.eNet.Messenger
{
    /// <summary>
    /// Works in both directions: it consumes library callbacks and is also the ISignalrLibrary
    /// transport. InitializeSignalrServerManager passes this adapter itself to the
    /// SignalrMessageManager constructor.
    /// </summary>
    internal class EnetCommAdapter : ISignalrLibrary
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Null until Initialize runs. SetMessageFlag and GetTransactions check for that, while the
        /// other members call the library directly, so Initialize has to come first.
        /// </summary>
        private IeNetComm _eNetCommDll;
        private readonly AuthService _authService;
        private readonly IMidatraService _midatraService;
        /// <summary>
        /// Codes the library puts in a transaction's type field. GetTransactionType(string) matches
        /// them exactly and case-sensitively, so "ttt" or any other value maps to
        /// TransactionTypes.Undefined.
        /// </summary>
        private const string TEXT_TRANSACTION_ID = "TTT";
        private const string FILE_TRANSACTION_ID = "FFF";
        private const string SMS_TRANSACTION_ID = "SMS";
        private const string MMS_TRANSACTION_ID = "MMS";
        /// <summary>
        /// Set from the init callback's success flag and cleared by the uninitialized callback.
        /// ReinitializeCommLibrary reads it to choose between uninitializing first and initializing
        /// straight away.
        /// </summary>
        private bool _isEnetCommDllInitialized;
        /// <summary>
        /// Child devices fetched in ReceivedUpdateCachedDataMessage. They are used once by the next
        /// destination list that contains the parent device, then reset to null.
        /// </summary>
        private List<VelnoTor.Devices.Device> _cachedChildDevices;
        /// <summary>
        /// Created in InitializeSignalrServerManager. The logout, signed-in-device, comm-error and
        /// connection-state handlers reach it without a null check, so Initialize must have run
        /// first.
        /// </summary>
        private SignalrServerManager _signalrServerManager;
        private SignalrMessageManager _signalrMessageManager;
        /// <summary>
        /// Plain Actions rather than events, raised from the server-manager callbacks below with
        /// null-conditional Invoke.
        /// </summary>
        public Action ConnectingToSignalrServer;
        public Action ConnectedToSignalrServer;
        public Action ErrorConnectingToSignalrServer;
        /// <summary>
        /// Assigned from outside. _eNetCommDll_GetSignedInDestinationEvent calls it without a
        /// check, so it must be set before the signed-in device arrives.
        /// GetSanitizedSenderDisplayName tolerates null.
        /// </summary>
        public DeviceService DeviceService { get; set; }

        /// <summary>
        /// Each event below is raised only after a null check, so a raise with no subscribers does
        /// nothing.
        /// </summary>
        public delegate void OnConnectedToJalnoDexHandler();
        public event OnConnectedToJalnoDexHandler OnConnectedToJalnoDex;
        public delegate void OnConnectingToJalnoDexHandler();
        public event OnConnectingToJalnoDexHandler OnConnectingToJalnoDex;
        public delegate void OnErrorConnectingToJalnoDexHandler(JalnoDexErrors error);
        public event OnErrorConnectingToJalnoDexHandler OnErrorConnectingToJalnoDex;
        public delegate void OnReceivedFacilitiesHandler(List<Facility> facilities);
        public event OnReceivedFacilitiesHandler OnReceivedFacilities;
        public delegate void OnReceivedDevicesHandler(List<Device> devices);
        public event OnReceivedDevicesHandler OnReceivedDevices;
        public delegate void OnReceivedDeviceFacilityLinksHandler(List<DeviceFacilityLink> deviceFacilityLinks);
        public event OnReceivedDeviceFacilityLinksHandler OnReceivedDeviceFacilityLinks;
        public delegate void OnReceivedAllowedExtensionsHandler(List<string> allowedExtensions);
        public event OnReceivedAllowedExtensionsHandler OnReceivedAllowedExtensions;
        public delegate void OnReceivedMessageHandler(Message message);
        public event OnReceivedMessageHandler OnReceivedMessage;
        /// <summary>
        /// messageId is the local reference number from the send request. transactionId is the
        /// server id parsed to int, or -1 when parsing fails.
        /// </summary>
        public delegate void OnReceivedTransactionIdHandler(int messageId, int transactionId, string messageGroupId);
        public event OnReceivedTransactionIdHandler OnReceivedTransactionId;
        public delegate void OnSentMessageHandler(SentMessageEventArgs e);
        public event OnSentMessageHandler OnSentMessage;
        public delegate void OnReceivedMessageStatusHandler(MessageStatusArgs e);
        public event OnReceivedMessageStatusHandler OnReceivedMessageStatus;
        public delegate void OnUpdatedFlagHandler(UpdatedFlagEventArgs e);
        public event OnUpdatedFlagHandler OnUpdatedFlag;
        /// <summary>
        /// Receives the LocalRefNum of a failed request. For batch sends that value is message.Id,
        /// set in CreateEnetDeviceRequestObjects.
        /// </summary>
        public delegate void OnMessageErrorHandler(int messageId);
        public event OnMessageErrorHandler OnMessageError;

        /// <summary>
        /// Only subscribes to auth and PubNub events. The library object is created later, in
        /// Initialize, so Initialize has to run before a local login triggers SignIn.
        /// </summary>
        public EnetCommAdapter(AuthService authService, IPubNubService pubNubService, IMidatraService midatraService)
        {
            _authService = authService;
            _midatraService = midatraService;
            _authService.UserLoggedInLocally += SignIn;
            _authService.AccountLoggedOut += AccountLoggedOut;
            pubNubService.ReceivedUpdateCachedDataMessage += ReceivedUpdateCachedDataMessage;
        }

        /// <summary>
        /// Child-account logouts leave the SignalR connection alone. A logout with any other login
        /// type asks the server manager to disconnect.
        /// </summary>
        private void AccountLoggedOut(Account account)
        {
            if (account.Device.LoginType == LoginType.Child)
            {
                return;
            }
            _signalrServerManager.RequestDisconnectFromSignalrServer();
        }

        /// <summary>
        /// Creates a fresh library instance and attaches every handler before any library call, so
        /// early callbacks such as the init result are not missed.
        /// </summary>
        public void Initialize()
        {
            _eNetCommDll = new eNetComm();
            _eNetCommDll.IniteNetCommDLLEvent += _eNetCommDll_IniteNetCommDLLEvent;
            _eNetCommDll.ServerStatusEvent += _eNetCommDll_ServerStatusEvent;
            _eNetCommDll.SignInEvent += _eNetCommDll_SignInEvent;
            _eNetCommDll.ConnectToServerEvent += _eNetCommDll_ConnectToServerEvent;
            _eNetCommDll.GetSignedInDestinationEvent += _eNetCommDll_GetSignedInDestinationEvent;
            _eNetCommDll.UninitializedEvent += _eNetCommDll_UninitializedEvent;
            _eNetCommDll.DestinationListEvent += _eNetCommDll_DestinationListEvent;
            _eNetCommDll.FileTypeListEvent += _eNetCommDll_FileTypeListEvent;
            _eNetCommDll.LiveStreamingSettingsEvent += _eNetCommDll_LiveStreamingSettingsEvent;
            _eNetCommDll.TransactionListEvent += _eNetCommDll_TransactionListEvent;
            _eNetCommDll.GetTextTransactionByIdEvent += _eNetCommDll_GetTextTransactionByIdEvent;
            _eNetCommDll.GetFileTransactionByIdEvent += _eNetCommDll_GetFileTransactionByIdEvent;
            _eNetCommDll.GetEncryptedFileTransactionByIdEvent += _eNetCommDll_GetEncryptedFileTransactionByIdEvent;
            _eNetCommDll.GetTransactionStatusEvent += _eNetCommDll_GetTransactionStatusEvent;
            _eNetCommDll.SetTransactionOpenedEvent += _eNetCommDll_SetTransactionOpenedEvent;
            _eNetCommDll.SetTransactionReviewedEvent += _eNetCommDll_SetTransactionReviewedEvent;
            _eNetCommDll.SetTransactionReceivedEvent += _eNetCommDll_SetTransactionReceivedEvent;
            _eNetCommDll.SendTextTransactionToDeviceEvent += _eNetCommDll_SendTextTransactionToDeviceEvent;
            _eNetCommDll.SendFileTransactionToDeviceEvent += _eNetCommDll_SendFileTransactionToDeviceEvent;
            _eNetCommDll.SendEncryptedFileTransactionToDeviceEvent += _eNetCommDll_SendEncryptedFileTransactionToDeviceEvent;
            _eNetCommDll.StartTransactionToDeviceEvent += _eNetCommDll_StartTransactionToDeviceEvent;
            _eNetCommDll.CommErrorEvent += _eNetCommDll_CommErrorEvent;
            _eNetCommDll.SignalrConnectionStateChanged += _eNetCommDll_SignalrConnectionStateChanged;
            _eNetCommDll.SendSignalrMessageResult += _eNetCommDll_SendSignalrMessageResult;
            _eNetCommDll.ReceivedSignalrMessage += _eNetCommDll_ReceivedSignalrMessage;
            // The managers are built before library init because later callbacks use
            // _signalrServerManager and _signalrMessageManager without null checks.
            InitializeSignalrServerManager();
            InitializeCommLibrary();
        }

        /// <summary>
        /// Builds the init request from app paths, the messenger server address and the proxy
        /// settings in Globals, then starts initialization. The result arrives later in
        /// _eNetCommDll_IniteNetCommDLLEvent. An exception thrown by the call itself is logged and
        /// reported here as ErrorInitializingSdk.
        /// </summary>
        private void InitializeCommLibrary()
        {
            if (OnConnectingToJalnoDex != null)
            {
                OnConnectingToJalnoDex();
            }
            var mainDllPath = Paths.GetGDAppDataPath();
            var appPath = Paths.GetMessengerPath();
            var nLogPath = Path.Combine(appPath, "eNetCommLib_NLog.config");
            var configFilePath = Path.Combine(appPath, "eNetCommLib.dll.config");
            var cachePath = Paths.GetAttachmentsPath();
            var attachmentsPath = Paths.GetAttachmentsPath();
            var proxySettings = new EnetProxySettings();
            proxySettings.ProxyServerEnabled = Globals.Settings.General.EnableProxy;
            proxySettings.ServerAddress = Globals.Settings.General.ProxyAddress;
            // The library takes the port as text, so a configured port of 8080 is sent as "8080".
            proxySettings.PortNumber = Globals.Settings.General.ProxyPort.ToString();
            proxySettings.UseAuthentication = Globals.Settings.General.EnableProxyAuthentication;
            proxySettings.ProxyUserName = Globals.Settings.General.ProxyUserName;
            proxySettings.ProxyPassword = Globals.Settings.General.ProxyPassword;

            EnetDLLInitRequest iniEnetRequest = new EnetDLLInitRequest(null, configFilePath, attachmentsPath, Globals.Settings.Messenger.ServerAddress, proxySettings, false, "");

            try
            {
                _logger.Info("Initializing eNetComm DLL");
                _eNetCommDll.IniteNetCommDLL(iniEnetRequest);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Initializing eNetComm DLL exception!");
                if (OnErrorConnectingToJalnoDex != null)
                {
                    OnErrorConnectingToJalnoDex(JalnoDexErrors.ErrorInitializingSdk);
                }
            }
        }

        /// <summary>
        /// Restarts the same library instance. The auth service is told first. If the library is
        /// initialized it is uninitialized, and InitializeCommLibrary then runs from the
        /// uninitialized callback. Otherwise it is initialized right away. Subscribers see
        /// OnConnectingToJalnoDex here and again from InitializeCommLibrary.
        /// </summary>
        public void ReinitializeCommLibrary()
        {
            _logger.Info("Reinitializing eNetComm DLL");
            if (OnConnectingToJalnoDex != null)
            {
                OnConnectingToJalnoDex();
            }

            _authService.OnUninitializedEnetCommDll();

            // Uninitialize before re-initializing library.
            if (_isEnetCommDllInitialized)
            {
                _logger.Info("Uninitializing eNetComm DLL");
                _eNetCommDll.Uninitialize(); // will call OnUninitialized event handler after done
            }
            else
            {
                InitializeCommLibrary();
            }
        }

        /// <summary>
        /// Second half of the reinitialize sequence. The flag is cleared before re-init, and the
        /// init callback sets it again only if that init succeeds.
        /// </summary>
        private void _eNetCommDll_UninitializedEvent()
        {
            _isEnetCommDllInitialized = false;
            _logger.Info("eNetComm DLL uninitialized");
            InitializeCommLibrary();
        }

        /// <summary>
        /// Only the success flag is used. On success the auth service is notified. On failure
        /// subscribers get ErrorInitializingSdk, the same error as a thrown init call.
        /// </summary>
        private void _eNetCommDll_IniteNetCommDLLEvent(bool success, EnetServerSettings serverSettings, List<EnetServiceSettings> serviceSettingsList, EnetProxySettings proxySettings)
        {
            _isEnetCommDllInitialized = success;
            if (success)
            {
                _logger.Info("eNetComm DLL initialized.");
                _authService.OnInitializedEnetCommDll();
            }
            else
            {
                _logger.Error("eNetComm DLL initialization error!");
                if (OnErrorConnectingToJalnoDex != null)
                {
                    OnErrorConnectingToJalnoDex(JalnoDexErrors.ErrorInitializingSdk);
                }
            }
        }

        /// <summary>
        /// Sends the user's credentials together with this assembly's version. The result comes
        /// back in _eNetCommDll_SignInEvent.
        /// </summary>
        public void SignIn(User user)
        {
            _logger.Info("_eNetCommDll.SignIn(" + user?.Username + ")");
            _eNetCommDll.SignIn(user.Username, user.Password, Assembly.GetExecutingAssembly().GetName().Version);
        }

        /// <summary>
        /// Reachable only produces a log line. Unreachable also raises CannotReachServer.
        /// </summary>
        private void _eNetCommDll_ServerStatusEvent(bool isReachable)
        {
            if (isReachable)
            {
                _logger.Info("GD Server is reachable");
            }
            else
            {
                _logger.Error("Cannot reach GD Server!");
                if (OnErrorConnectingToJalnoDex != null)
                {
                    OnErrorConnectingToJalnoDex(JalnoDexErrors.CannotReachServer);
                }
            }
        }

        /// <summary>
        /// Success leads straight into ConnectToServer. On failure the auth service is told first,
        /// then the library result is mapped to a JalnoDexErrors value. Results not listed in the
        /// switch stay Undefined.
        /// </summary>
        private void _eNetCommDll_SignInEvent(UserLoginResult userLoginResult)
        {
            var logLevel = userLoginResult == UserLoginResult.Success ? LogLevel.Info : LogLevel.Error;
            _logger.Log(logLevel, $"_eNetCommDll_SignInEvent response: {userLoginResult}");

            if (userLoginResult == UserLoginResult.Success)
            {
                _eNetCommDll.ConnectToServer();
            }
            else
            {
                _authService.OnErrorLoggingUserIntoServer(null, true);
                var messengerError = JalnoDexErrors.Undefined;
                switch (userLoginResult)
                {
                    case UserLoginResult.InvalidCredentials:
                        messengerError = JalnoDexErrors.InvalidCredentials;
                        break;
                    case UserLoginResult.InvalidPassword:
                        messengerError = JalnoDexErrors.InvalidPassword;
                        break;
                    case UserLoginResult.InvalidUsername:
                        messengerError = JalnoDexErrors.InvalidUsername;
                        break;
                    case UserLoginResult.UserLockedOut:
                        messengerError = JalnoDexErrors.UserLockedOut;
                        break;
                    case UserLoginResult.CannotReachServer:
                        messengerError = JalnoDexErrors.CannotReachServer;
                        break;
                }
                if (OnErrorConnectingToJalnoDex != null)
                {
                    OnErrorConnectingToJalnoDex(messengerError);
                }
            }
        }

        /// <summary>
        /// On success, subscribers get OnConnectedToJalnoDex before the signed-in device is
        /// requested; that device arrives in _eNetCommDll_GetSignedInDestinationEvent. Failures
        /// other than InvalidHandle and InvalidLogin are reported as Undefined.
        /// </summary>
        private void _eNetCommDll_ConnectToServerEvent(ServerConnectionResult serverConnectionResult)
        {
            var logLevel = serverConnectionResult == ServerConnectionResult.Success ? LogLevel.Info : LogLevel.Error;
            _logger.Log(logLevel, $"_eNetCommDll_ConnectToServerEvent response: {serverConnectionResult}");

            if (serverConnectionResult == ServerConnectionResult.Success)
            {
                if (OnConnectedToJalnoDex != null)
                {
                    OnConnectedToJalnoDex();
                }
                _eNetCommDll.GetSignedInDevice();
            }
            else
            {
                var messengerError = JalnoDexErrors.Undefined;
                switch (serverConnectionResult)
                {
                    case ServerConnectionResult.InvalidHandle:
                        messengerError = JalnoDexErrors.InvalidHandle;
                        break;
                    case ServerConnectionResult.InvalidLogin:
                        messengerError = JalnoDexErrors.InvalidLogin;
                        break;
                }
                if (OnErrorConnectingToJalnoDex != null)
                {
                    OnErrorConnectingToJalnoDex(messengerError);
                }
            }
        }

        /// <summary>
        /// A null destination means no signed-in device came back, so only the auth service's error
        /// hook runs. Otherwise the device gets its facility from DeviceService before the auth
        /// service receives it. With tracking enabled, this is also where the SignalR server
        /// manager learns the connection is up.
        /// </summary>
        private void _eNetCommDll_GetSignedInDestinationEvent(EnetDestination eNetDestination)
        {
            if (eNetDestination == null)
            {
                _authService.OnErrorReceivingLoggedInDevice();
                return;
            }
            var device = EnetDestinationToDevice(eNetDestination);
            device.Facility = DeviceService.GetFacilityByDeviceId(device.Id);
            _authService.OnReceivedLoggedInDevice(device);
            if (Globals.Settings.Tracking.Enable)
            {
                _signalrServerManager.OnConnectedToJalnoDex();
            }
        }

        /// <summary>
        /// Logs up to three levels of exception, then classifies the error in a fixed order. A
        /// device-time mismatch is checked first, so it wins over any ErrorType. A general web
        /// error raises OnMessageError with the request's local reference. A socket failure raises
        /// CommunicationError. Other errors are only logged. Only the time and socket cases count
        /// as a lost connection, and they reach the SignalR manager when tracking is enabled.
        /// </summary>
        private void _eNetCommDll_CommErrorEvent(EnetCommErrorResponse Error)
        {
            bool shouldDisconnectFromServer = false;
            if (Error.BaseException != null)
            {
                _logger.Error(Error.BaseException, "Base Exception: ");
            }
            if (Error.InnerException != null)
            {
                _logger.Error(Error.InnerException, "Inner Exception: ");
                if (Error.InnerException.InnerException != null)
                {
                    _logger.Error(Error.InnerException.InnerException, "Inner Inner Exception: ");
                }
            }
            if (Error.ExceptionType == ENET_WEB_EXCEPTION.DEVICE_TIME_NOT_MATCH)
            {
                if (OnErrorConnectingToJalnoDex != null)
                {
                    OnErrorConnectingToJalnoDex(JalnoDexErrors.WrongTime);
                }
                shouldDisconnectFromServer = true;
            }
            else if (Error.ErrorType == ENET_COMM_ERROR_TYPE.WEB_ERROR_GENERAL)
            {
                if (OnMessageError != null)
                {
                    OnMessageError(Error.LocalRefNum);
                }
            }
            else if (Error.ErrorType == ENET_COMM_ERROR_TYPE.SOCKET_FAILURE)
            {
                if (OnErrorConnectingToJalnoDex != null)
                {
                    OnErrorConnectingToJalnoDex(JalnoDexErrors.CommunicationError);
                }
                shouldDisconnectFromServer = true;
            }

            if (shouldDisconnectFromServer && Globals.Settings.Tracking.Enable)
            {
                _signalrServerManager.OnErrorConnectingToJalnoDex();
            }
        }

        /// <summary>
        /// Sends a message with encryption
        /// </summary>
        public bool SendMessage(Message message)
        {
            return SendMessage(message, true);
        }

        /// <summary>
        /// Marks every part SetPending before handing the request over. The outcome comes later: a
        /// transaction id through StartTransactionToDeviceEvent and per-part send events through
        /// HandleSentTransactionEvent. The method returns true whenever the call does not throw, so
        /// true means only that the request was passed to the library.
        /// </summary>
        public bool SendMessage(Message message, bool encrypt)
        {
            foreach (var messagePart in message.Parts)
            {
                messagePart.Sent.State = Flag.States.SetPending;
            }
            // Numbers travel as text. The part count includes text and file parts alike, and a
            // Priority enum value of 2 is sent as "2".
            EnetTextAndFilesTransactionRequest textAndFileTransaction = new EnetTextAndFilesTransactionRequest(
                message.Id,
                message.Sender.Id.ToString(),
                message.Parts.Count.ToString(),
                message.Subject,
                message.IsRequestingAcknowledge,
                message.Recipient.Id.ToString(),
                ((int)message.Priority).ToString(),
                CreateEnetTextRequestObject(message),
                CreateEnetFileRequestObjects(message));
            if (encrypt)
            {
                _eNetCommDll.SendEncryptedTextAndFilesTransactionToDevice(textAndFileTransaction);
            }
            else
            {
                _eNetCommDll.SendTextAndFilesTransactionToDevice(textAndFileTransaction);
            }

            return true;
        }

        /// <summary>
        /// Encrypts by default, like the single-message overload.
        /// </summary>
        public bool SendBatchMessages(List<Message> messages)
        {
            return SendBatchMessages(messages, true);
        }

        /// <summary>
        /// An empty list returns false before anything changes. Every message's parts go pending,
        /// but subject, sender, part count, text and files all come from the first message.
        /// Recipient, acknowledge flag, priority and local reference vary per entry, so each
        /// recipient gets the first message's content.
        /// </summary>
        public bool SendBatchMessages(List<Message> messages, bool encrypt)
        {
            if (messages.Count == 0)
            {
                return false;
            }
            foreach (Message message in messages)
            {
                foreach (MessagePart messagePart in message.Parts)
                {
                    messagePart.Sent.State = Flag.States.SetPending;
                }
            }
            var firstMessage = messages[0];
            EnetTextAndFilesToDevicesTransactionRequest batchTextAndFilesTransaction = new EnetTextAndFilesToDevicesTransactionRequest(
                CreateEnetDeviceRequestObjects(messages),
                firstMessage.Sender.Id.ToString(),
                firstMessage.Parts.Count.ToString(),
                firstMessage.Subject,
                CreateEnetTextRequestObject(firstMessage),
                CreateEnetFileRequestObjects(firstMessage));
            if (encrypt)
            {
                _eNetCommDll.SendEncryptedTextAndFilesTransactionToDevices(batchTextAndFilesTransaction);
            }
            else
            {
                _eNetCommDll.SendTextAndFilesTransactionToDevices(batchTextAndFilesTransaction);
            }
            return true;
        }

        /// <summary>
        /// Produces one entry per message. LocalRefNum carries message.Id, which later comes back
        /// in callbacks such as StartTransactionToDeviceEvent and the general web error.
        /// </summary>
        private List<EnetDeviceRequestObject> CreateEnetDeviceRequestObjects(List<Message> messages)
        {
            var deviceRequestObjects = new List<EnetDeviceRequestObject>();
            foreach (var message in messages)
            {
                var deviceRequestObject = new EnetDeviceRequestObject();
                deviceRequestObject.LocalRefNum = message.Id;
                deviceRequestObject.RequiresACK = message.IsRequestingAcknowledge;
                deviceRequestObject.ReceiverDeviceID = message.Recipient.Id.ToString();
                deviceRequestObject.Priority = ((int)message.Priority).ToString();
                deviceRequestObjects.Add(deviceRequestObject);
            }
            return deviceRequestObjects;
        }

        /// <summary>
        /// Includes only file parts, each keyed by its part number as RowID. The cast is covered by
        /// the Type check. A message without files yields an empty list, not null.
        /// </summary>
        private List<EnetFileRequestObject> CreateEnetFileRequestObjects(Message message)
        {
            var fileEnetRequestObjects = new List<EnetFileRequestObject>();
            foreach (var messagePart in message.Parts)
            {
                if (messagePart.Type == MessagePart.Types.File)
                {
                    var enetFileRequestObject = new EnetFileRequestObject();
                    enetFileRequestObject.RowID = messagePart.Number.ToString();
                    var attachment = ((FileMessagePart)messagePart).Attachment;
                    enetFileRequestObject.FilePath = attachment.GetPath();
                    fileEnetRequestObjects.Add(enetFileRequestObject);
                }
            }
            return fileEnetRequestObjects;
        }

        /// <summary>
        /// Text stays null until a text part is found. With several text parts the last one wins.
        /// With none, the object is returned with null Text and no RowID.
        /// </summary>
        private EnetTextRequestObject CreateEnetTextRequestObject(Message message)
        {
            var textEnetRequest = new EnetTextRequestObject();
            textEnetRequest.Text = null;
            foreach (var messagePart in message.Parts)
            {
                if (messagePart.Type == MessagePart.Types.Text)
                {
                    textEnetRequest.RowID = messagePart.Number.ToString();
                    textEnetRequest.Text = (messagePart as TextMessagePart).Text;
                }
            }
            return textEnetRequest;
        }

        /// <summary>
        /// An unparseable server id becomes -1, the fallback passed to Conversion.StringToInt.
        /// </summary>
        private void _eNetCommDll_StartTransactionToDeviceEvent(EnetTransactionStartResponse transaction)
        {
            if (OnReceivedTransactionId != null)
            {
                OnReceivedTransactionId(transaction.LocalRefNum, Conversion.StringToInt(transaction.TransactionID, -1), transaction.ReceivingGroupID);
            }
        }

        /// <summary>
        /// Text, file and encrypted-file send confirmations all go through the shared handler
        /// below.
        /// </summary>
        private void _eNetCommDll_SendTextTransactionToDeviceEvent(EnetSendTextTransactionResponse transaction)
        {
            HandleSentTransactionEvent(transaction);
        }

        private void _eNetCommDll_SendFileTransactionToDeviceEvent(EnetSendFileTransactionResponse transaction)
        {
            HandleSentTransactionEvent(transaction);
        }

        private void _eNetCommDll_SendEncryptedFileTransactionToDeviceEvent(EnetSendFileTransactionResponse transaction)
        {
            HandleSentTransactionEvent(transaction);
        }

        /// <summary>
        /// Builds the args only when someone listens. The GMT send time is converted to local time.
        /// TransType picks the type, so "FFF" gives File and unknown codes give Undefined.
        /// Transaction or row ids that fail to parse become -1.
        /// </summary>
        private void HandleSentTransactionEvent(EnetSendTransactionResponse transaction)
        {
            if (OnSentMessage != null)
            {
                SentMessageEventArgs e = new SentMessageEventArgs();
                e.TransactionId = Conversion.StringToInt(transaction.TransactionID, -1);
                e.PartNumber = Conversion.StringToInt(transaction.RowID, -1);
                e.SentTime = Conversion.StringToDateTime(transaction.SentTime);
                e.SentTime = Time.GmtToLocal(e.SentTime);
                e.TransactionType = GetTransactionType(transaction);
                OnSentMessage(e);
            }
        }

        private TransactionTypes GetTransactionType(EnetSendTransactionResponse transaction)
        {
            return GetTransactionType(transaction.TransType);
        }

        /// <summary>
        /// Asks only about parts that already have a transaction id and part number of at least 0,
        /// which excludes the -1 parse fallback, and whose status is not complete. If nothing
        /// qualifies, an empty list is still passed to the library. Answers arrive in
        /// _eNetCommDll_GetTransactionStatusEvent.
        /// </summary>
        public void GetMessageStatus(List<Message> messages)
        {
            var transactionStatisticsRequestList = new List<EnetTransactionStatisticsRequest>();
            foreach (var message in messages)
            {
                foreach (var messagePart in message.Parts)
                {
                    if (messagePart.TransactionId >= 0 && messagePart.Number >= 0 && !messagePart.IsStatusComplete())
                    {
                        var transactionStatisticsRequest = new EnetTransactionStatisticsRequest(messagePart.TransactionId.ToString(), messagePart.Number.ToString());
                        transactionStatisticsRequestList.Add(transactionStatisticsRequest);
                    }
                }
            }
            _eNetCommDll.GetTransactionStatus(transactionStatisticsRequestList);
        }

        /// <summary>
        /// Each response becomes a full flag set. Sent is set unconditionally with the creation
        /// time. Received, Opened and Acknowledged follow the response's booleans, each with its
        /// own GMT time converted to local.
        /// </summary>
        private void _eNetCommDll_GetTransactionStatusEvent(List<EnetTransactionStatisticsResponse> responses)
        {
            foreach (var response in responses)
            {
                var sentFlag = new Flag(Flag.Types.Sent);
                sentFlag.Time = Time.GmtToLocal(Conversion.StringToDateTime(response.CreatedDate));
                sentFlag.Set(true);

                var receivedFlag = new Flag(Flag.Types.Received);
                receivedFlag.Time = Time.GmtToLocal(Conversion.StringToDateTime(response.ReceivingTime));
                receivedFlag.Set(response.Received);

                var openedFlag = new Flag(Flag.Types.Opened);
                openedFlag.Time = Time.GmtToLocal(Conversion.StringToDateTime(response.OpeningTime));
                openedFlag.Set(response.Opened);

                var ackFlag = new Flag(Flag.Types.Acknowledged);
                ackFlag.Time = Time.GmtToLocal(Conversion.StringToDateTime(response.ReviewingTime));
                ackFlag.Set(response.Reviewed);

                if (OnReceivedMessageStatus != null)
                {
                    MessageStatusArgs args = new MessageStatusArgs();
                    args.TransactionId = Conversion.StringToInt(response.TransactionID, -1);
                    args.PartNumber = Conversion.StringToInt(response.RowID, -1);
                    args.Flags.Add(sentFlag);
                    args.Flags.Add(receivedFlag);
                    args.Flags.Add(openedFlag);
                    // Acknowledged is left out of the args only when its State is NotApplicable
                    // after Set; the other three flags are always included.
                    if (ackFlag.State != Flag.States.NotApplicable)
                    {
                        args.Flags.Add(ackFlag);
                    }
                    OnReceivedMessageStatus(args);
                }
            }
        }

        /// <summary>
        /// Does nothing before Initialize or for a null message. Otherwise it applies the same flag
        /// change to each part, which means one library request per part.
        /// </summary>
        public void SetMessageFlag(Message message, Flag.Types flagType, bool set)
        {
            if (_eNetCommDll == null || message == null)
            {
                return;
            }
            foreach (var messagePart in message.Parts)
            {
                SetMessagePartFlag(messagePart, flagType, set);
            }
        }

        /// <summary>
        /// Changes the local flag state first (SetMyCopy or NotSet), then asks the library to
        /// record it. The server's confirmation returns through the matching Set…Event and
        /// OnUpdatedFlag. Sent is a no-op here; it changes only through sending and status
        /// callbacks. Ids go as text, so a part with TransactionId -1 is sent as "-1".
        /// </summary>
        public void SetMessagePartFlag(MessagePart part, Flag.Types flagType, bool set)
        {
            var flagSet = new EnetTransactionStatusRequest(part.TransactionId.ToString(), part.Number.ToString(), set);
            switch (flagType)
            {
                case Flag.Types.Sent:
                    break;
                case Flag.Types.Received:
                    part.Received.State = set ? Flag.States.SetMyCopy : Flag.States.NotSet;
                    _eNetCommDll.SetTransactionReceived(flagSet);
                    break;
                case Flag.Types.Opened:
                    part.Opened.State = set ? Flag.States.SetMyCopy : Flag.States.NotSet;
                    _eNetCommDll.SetTransactionOpened(flagSet);
                    break;
                case Flag.Types.Acknowledged:
                    part.Acknowledged.State = set ? Flag.States.SetMyCopy : Flag.States.NotSet;
                    _eNetCommDll.SetTransactionReviewed(flagSet);
                    break;
            }
        }

        /// <summary>
        /// The Opened, Reviewed and Received confirmations share HandleFlagUpdatedEvent. The
        /// library's Reviewed state maps to the app's Acknowledged flag.
        /// </summary>
        private void _eNetCommDll_SetTransactionOpenedEvent(EnetTransactionStatusOpenedResponse response)
        {
            HandleFlagUpdatedEvent(response, Flag.Types.Opened, response.Opened);
        }

        private void _eNetCommDll_SetTransactionReviewedEvent(EnetTransactionStatusReviewedResponse response)
        {
            HandleFlagUpdatedEvent(response, Flag.Types.Acknowledged, response.Reviewed);
        }

        private void _eNetCommDll_SetTransactionReceivedEvent(EnetTransactionStatusReceivedResponse response)
        {
            HandleFlagUpdatedEvent(response, Flag.Types.Received, response.Received);
        }

        /// <summary>
        /// Ids that fail to parse become -1. The flag time is the server's modified date converted
        /// from GMT to local.
        /// </summary>
        private void HandleFlagUpdatedEvent(EnetTransactionStatusResponse response, Flag.Types flagType, bool flagSet)
        {
            UpdatedFlagEventArgs e = new UpdatedFlagEventArgs();
            e.TransactionId = Conversion.StringToInt(response.TransactionID, -1);
            e.PartNumber = Conversion.StringToInt(response.RowID, -1);
            Flag flag = new Flag(flagType);
            flag.Set(flagSet);
            flag.Time = Time.GmtToLocal(Conversion.StringToDateTime(response.ModifiedDate));
            e.Flag = flag;
            if (OnUpdatedFlag != null)
            {
                OnUpdatedFlag(e);
            }
        }

        // Process transactions
        public void GetTransactions()
        {
            // Always asks for the standard or parent account's device, never the child's. The
            // null-conditional call makes this a no-op before Initialize. Results arrive in
            // _eNetCommDll_TransactionListEvent.
            _eNetCommDll?.GetTransactions(_authService.LoggedInStandardOrParentAccount.Device.Id.ToString());
        }

        private void _eNetCommDll_TransactionListEvent(List<EnetGetTransactionResponse> transactions)
        {
            HandleReceivedTransactionListEvent(transactions);
        }

        /// <summary>
        /// The list only names transactions. Each text or file entry starts a separate fetch by
        /// transaction id and row id, answered by the matching GetXTransactionByIdEvent. File
        /// entries always go through the encrypted fetch, so their subject is decrypted in that
        /// handler. SMS, MMS and undefined entries are skipped.
        /// </summary>
        private void HandleReceivedTransactionListEvent(List<EnetGetTransactionResponse> transactions)
        {
            foreach (var transaction in transactions)
            {
                var request = new EnetTransactionRequest(transaction.TransactionID, transaction.RowID);
                if (GetTransactionType(transaction) == TransactionTypes.Text)
                {
                    _eNetCommDll.GetTextTransactionById(request);
                }
                else if (GetTransactionType(transaction) == TransactionTypes.File)
                {
                    _eNetCommDll.GetEncryptedFileTransactionById(request);
                }
            }
        }

        private TransactionTypes GetTransactionType(EnetGetTransactionResponse transaction)
        {
            return GetTransactionType(transaction.TransactionType);
        }

        private TransactionTypes GetTransactionType(string transactionType)
        {
            switch (transactionType)
            {
                case TEXT_TRANSACTION_ID:
                    return TransactionTypes.Text;
                case FILE_TRANSACTION_ID:
                    return TransactionTypes.File;
                case SMS_TRANSACTION_ID:
                    return TransactionTypes.Sms;
                case MMS_TRANSACTION_ID:
                    return TransactionTypes.Mms;
                default:
                    return TransactionTypes.Undefined;
            }
        }

        private void _eNetCommDll_GetTextTransactionByIdEvent(EnetGetTextTransactionResponse transaction)
        {
            HandleReceivedTransactionEvent(transaction);
        }

        private void _eNetCommDll_GetFileTransactionByIdEvent(EnetGetFileTransactionResponse transaction)
        {
            HandleReceivedTransactionEvent(transaction);
        }

        /// <summary>
        /// Only the subject is decrypted here. The file itself stays at the path the response
        /// reports, except that MRx demo mode also writes a decrypted copy in HandleMrxAttachments.
        /// </summary>
        private void _eNetCommDll_GetEncryptedFileTransactionByIdEvent(EnetGetFileTransactionResponse transaction)
        {
            transaction.Subject = Encryption.DecryptString(transaction.Subject, "TRANSACTION_PASSPHRASE_PLACEHOLDER");
            HandleReceivedTransactionEvent(transaction);
        }

        /// <summary>
        /// Marks the new incoming message as received both locally and on the server through
        /// SetMessageFlag before subscribers see it, so each delivered part also starts a
        /// SetTransactionReceived request.
        /// </summary>
        private void HandleReceivedTransactionEvent(EnetGetTransactionResponse transaction)
        {
            var message = TransactionToMessage(transaction);
            message.Direction = Directions.Incoming;
            SetMessageFlag(message, Flag.Types.Received, true);
            OnReceivedMessage?.Invoke(message);
        }

        /// <summary>
        /// The header is built first because IsRequestingAcknowledge decides the part's
        /// Acknowledged state. A part of unsupported type produces a message with no parts. Without
        /// an acknowledge request, Acknowledged becomes NotApplicable, overriding the value
        /// PopulateBaseMessagePartFields took from Reviewed.
        /// </summary>
        private Message TransactionToMessage(EnetGetTransactionResponse transaction)
        {
            var message = new Message(TransactionToMessageHeader(transaction));
            var messagePart = TransactionToMessagePart(transaction);
            if (messagePart != null)
            {
                if (!message.IsRequestingAcknowledge)
                {
                    messagePart.Acknowledged.State = Flag.States.NotApplicable;
                }
                message.AddPart(messagePart);
            }
            return message;
        }

        private MessageHeader TransactionToMessageHeader(EnetGetTransactionResponse transaction)
        {
            // Ids that fail to parse become -1, but priority falls back to 0 before the cast to
            // Priorities. Sender and Recipient use nested initializers without new, so they set
            // properties on the objects the header already owns.
            var messageHeader = new MessageHeader
            {
                TransactionId = Conversion.StringToInt(transaction.TransactionID, -1),
                ExpectedPartCount = Conversion.StringToInt(transaction.TotalRecordsNumberPerDevice, -1),
                Priority = (Priorities)Conversion.StringToInt(transaction.Priority, 0),
                IsRequestingAcknowledge = transaction.RequiresACK,
                Sender =
                {
                    Id = Conversion.StringToInt(transaction.SenderDeviceID, -1),
                    Name = transaction.SenderDeviceName
                },
                Recipient =
                {
                    Id = Conversion.StringToInt(transaction.ReceiverDeviceID, -1),
                    Name = transaction.ReceiverDeviceName
                },
                Subject = transaction.Subject,
                GroupId = transaction.ReceivingGroupID,
                SuppressAlert = transaction.SuppressAlert
            };
            return messageHeader;
        }

        private MessagePart TransactionToMessagePart(EnetGetTransactionResponse transaction)
        {
            // The casts assume the type code matches the response class the library delivered: a
            // text-coded transaction must be an EnetGetTextTransactionResponse, and a file-coded
            // one an EnetGetFileTransactionResponse.
            switch (GetTransactionType(transaction))
            {
                case TransactionTypes.Text:
                    return TextTransactionToTextMessagePart((EnetGetTextTransactionResponse)transaction);
                case TransactionTypes.File:
                    return FileTransactionToFileMessagePart((EnetGetFileTransactionResponse)transaction);
                default:
                    return null;
            }
        }

        private TextMessagePart TextTransactionToTextMessagePart(EnetGetTextTransactionResponse transaction)
        {
            var part = new TextMessagePart();
            PopulateBaseMessagePartFields(transaction, part);
            part.Text = transaction.TextMessage;
            return part;
        }

        private FileMessagePart FileTransactionToFileMessagePart(EnetGetFileTransactionResponse transaction)
        {
            var fileMessagePart = new FileMessagePart();
            PopulateBaseMessagePartFields(transaction, fileMessagePart);
            // The attachment points at the file path from the response. IsMrxMessage is set only
            // in demo mode and keeps its default otherwise.
            var attachment = new Attachment("", false);
            attachment.SetPath(transaction.FilePath, false);
            fileMessagePart.Attachment = attachment;

            // Handle special MRx messages
            if (Globals.Settings.Midatra.EnableMrxDemoMode)
            {
                fileMessagePart.IsMrxMessage = HandleMrxAttachments(transaction.FilePath, transaction.SenderDeviceID);
            }

            return fileMessagePart;
        }

        /// <summary>
        /// Opened, Received and Acknowledged follow the response booleans. Sent is Set with a local
        /// time when CreatedDate is present and NotApplicable when it is empty.
        /// </summary>
        private void PopulateBaseMessagePartFields(EnetGetTransactionResponse transaction, MessagePart part)
        {
            part.TransactionId = Conversion.StringToInt(transaction.TransactionID, -1);
            part.Number = Conversion.StringToInt(transaction.RowID, -1);
            part.Opened.Set(transaction.Opened);
            part.Sent.State = string.IsNullOrEmpty(transaction.CreatedDate) ? Flag.States.NotApplicable : Flag.States.Set;
            if (!string.IsNullOrEmpty(transaction.CreatedDate))
            {
                part.Sent.Time = Time.GmtToLocal(DateTime.Parse(transaction.CreatedDate));
            }
            part.Received.Set(transaction.Received);
            part.Acknowledged.Set(transaction.Reviewed);
        }

        /// <summary>
        /// Decrypts two special attachment types into fixed folders, matching the extension
        /// case-insensitively. Other extensions return false and nothing is written. The output
        /// name drops every "enc_" and inserts the sender alias before every dot. For example,
        /// "enc_scan.TSX" from alias "Unit 5" becomes "scan[Unit 5].TSX". A name with two dots gets
        /// the alias twice.
        /// </summary>
        private bool HandleMrxAttachments(string filePath, string senderDeviceId)
        {
            var extension = Path.GetExtension(filePath);
            var outputFileName = Path.GetFileName(filePath)?.Replace("enc_", "");
            var displayName = GetSanitizedSenderDisplayName(senderDeviceId);
            if (!string.IsNullOrEmpty(displayName))
            {
                outputFileName = outputFileName?.Replace(".", "[" + displayName + "].");
            }
            string outputPath;
            string handshakeFilePath = "";
            // Image
            if (string.Compare(extension, ".TSX", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Image files go to a fixed folder and get no handshake file.
                outputPath = @"C:\ProgramData\Northwind Medical\CAREpoint\Monitored Folder";
            }
            // Report
            else if (string.Compare(extension, ".TGZ", StringComparison.OrdinalIgnoreCase) == 0)
            {
                outputPath = @"C:\Bluetooth\zentevikMRX\events";
                // Upper-casing the whole name first makes the .TGZ replacement match whatever case
                // the file used. "scan[Unit 5].tgz" gives the marker name "SCAN[UNIT 5].DON".
                var handshakeFileName = outputFileName?.ToUpper().Replace(".TGZ", ".DON");
                handshakeFilePath = Path.Combine(outputPath, handshakeFileName);
            }
            // No special handling necessary
            else
            {
                return false;
            }
            var outputFilePath = Path.Combine(outputPath, outputFileName);
            // Decryption runs before the marker is created, so the marker appears only once the
            // report has been written. An exception here leaves no marker and propagates out of
            // the conversion.
            Encryption.DecryptFile(filePath, outputFilePath, "TRANSACTION_PASSPHRASE_PLACEHOLDER");
            if (!string.IsNullOrEmpty(handshakeFilePath))
            {
                try
                {
                    // File.Create returns an open stream, and Dispose closes it at once, leaving
                    // an empty marker file. Any error while creating the marker is swallowed.
                    File.Create(handshakeFilePath).Dispose();
                }
                catch (Exception) { }
            }
            return true;
        }

        /// <summary>
        /// Returns null when DeviceService is unset, when the id is not an integer, or when the
        /// device or its Alias is missing; in those cases no alias is added to the file name. Alias
        /// is filled from the destination's OtherDeviceId in EnetDestinationToDevice.
        /// </summary>
        private string GetSanitizedSenderDisplayName(string senderDeviceId)
        {
            if (DeviceService == null)
            {
                return null;
            }
            if (!int.TryParse(senderDeviceId, out var senderDeviceIdInt))
            {
                return null;
            }
            var displayName = DeviceService.GetDeviceById(senderDeviceIdInt)?.Alias;
            if (displayName == null)
            {
                return null;
            }
            // Square brackets are removed because they wrap the alias in the output name. The
            // other removed characters cannot appear in Windows file names. For example, "A/B [1]"
            // becomes "AB 1".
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

        /// <summary>
        /// Runs when PubNub reports changed cached data. If devices changed and the parent's device
        /// id is positive, the parent's child devices are fetched and cached before destinations
        /// are requested, so the destination handler can attach them. With no parent id,
        /// destinations are still refreshed.
        /// </summary>
        private async void ReceivedUpdateCachedDataMessage(UpdateCachedDataMessage message)
        {
            if (message.UpdateDevices)
            {
                var parentDeviceId = _authService.ParentAccount.Device.Id;
                if (parentDeviceId > 0)
                {
                    var getDevicesRequest = new GetDevicesRequest { IncludeChildDevicesOnly = true, DeviceIds = new List<int> { parentDeviceId } };
                    var resp = await _midatraService.GetDevices(getDevicesRequest);
                    _cachedChildDevices = resp.Devices;
                }
                GetDestinations();
            }
        }

        public void GetDestinations()
        {
            // The answer arrives in _eNetCommDll_DestinationListEvent.
            _eNetCommDll.GetDestinations();
        }

        /// <summary>
        /// Builds three lists from one destination list. Devices includes only supported types.
        /// Facilities is deduplicated by id, and the first name seen wins. Links gets one entry per
        /// destination, including destinations whose device type was filtered out. It also
        /// refreshes the Device objects of the logged-in accounts, then raises facilities, devices
        /// and links in that order.
        /// </summary>
        private void _eNetCommDll_DestinationListEvent(List<EnetDestination> eNetDestinations)
        {
            var devices = new List<Device>();
            var facilities = new List<Facility>();
            var deviceFacilityLinks = new List<DeviceFacilityLink>();
            foreach (var eNetDestination in eNetDestinations)
            {
                var device = EnetDestinationToDevice(eNetDestination);
                if (IsDeviceTypeValid(device))
                {
                    devices.Add(device);
                }
                var facility = EnetDestinationToFacility(eNetDestination);
                // Two destinations in facility 7 produce a single Facility with id 7, named from
                // the first of them.
                if (!facilities.Any(f => f.Id == facility.Id))
                {
                    facilities.Add(facility);
                }
                var deviceFacilityLink = EnetDestinationToDeviceFacilityLink(eNetDestination);
                deviceFacilityLinks.Add(deviceFacilityLink);

                // A standard or parent match replaces that account's device. The child account is
                // checked only when the first test fails. The parent test below is separate, so
                // one destination can update both.
                if (_authService.LoggedInStandardOrParentAccount.Device.Id == device.Id)
                {
                    _authService.LoggedInStandardOrParentAccount.Device = device;
                }
                else if (_authService.ChildAccount.Device.Id == device.Id)
                {
                    _authService.ChildAccount.Device = device;
                }
                if (_authService.ParentAccount.Device.Id == device.Id)
                {
                    // The cached children are added to whatever Device the parent account holds at
                    // this point, after the destination's own child list. The cache is then
                    // dropped, so later lists add nothing until another fetch runs.
                    if (_cachedChildDevices != null)
                    {
                        foreach (var cachedChild in _cachedChildDevices)
                        {
                            _authService.ParentAccount.Device.Children.Add(new Child
                            {
                                DisplayName = cachedChild.DisplayName,
                                Username = cachedChild.Username
                            });
                        }
                        _cachedChildDevices.Clear();
                        _cachedChildDevices = null;
                    }
                }
            }
            if (OnReceivedFacilities != null)
            {
                OnReceivedFacilities(facilities);
            }
            if (OnReceivedDevices != null)
            {
                OnReceivedDevices(devices);
            }
            if (OnReceivedDeviceFacilityLinks != null)
            {
                OnReceivedDeviceFacilityLinks(deviceFacilityLinks);
            }
        }

        /// <summary>
        /// Ids that fail to parse become -1.
        /// </summary>
        private DeviceFacilityLink EnetDestinationToDeviceFacilityLink(EnetDestination eNetDestination)
        {
            return new DeviceFacilityLink
            {
                DeviceId = Conversion.StringToInt(eNetDestination.DeviceId, -1),
                FacilityId = Conversion.StringToInt(eNetDestination.FacilityId, -1)
            };
        }

        private Facility EnetDestinationToFacility(EnetDestination eNetDestination)
        {
            return new Facility
            {
                Id = Conversion.StringToInt(eNetDestination.FacilityId, -1),
                Name = eNetDestination.FacilityName
            };
        }

        /// <summary>
        /// Device ids fall back to 0 here, while the link and facility built from the same
        /// destination use -1. Optional fields are copied only when present: latitude and longitude
        /// when non-empty, and the arrival radius when it parses as an integer.
        /// </summary>
        private Device EnetDestinationToDevice(EnetDestination eNetDestination)
        {
            var device = new Device
            {
                Type = GetDeviceType(eNetDestination),
                Id = Conversion.StringToInt(eNetDestination.DeviceId, 0),
                Name = eNetDestination.DeviceName,
                Alias = eNetDestination.OtherDeviceId,
                OrganizationId = Conversion.StringToInt(eNetDestination.OrganizationId, 0),
                OrganizationName = eNetDestination.OrganizationName,
                SipAddress = eNetDestination.SipAddress,
                LoginType = (LoginType)eNetDestination.LoginType,
                IsVisibleDestination = eNetDestination.IsVisibleDestination
            };
            if (!string.IsNullOrEmpty(eNetDestination.Latitude))
            {
                device.Latitude = Convert.ToDouble(eNetDestination.Latitude);
            }
            if (!string.IsNullOrEmpty(eNetDestination.Longitude))
            {
                device.Longitude = Convert.ToDouble(eNetDestination.Longitude);
            }
            if (int.TryParse(eNetDestination.ArrivedRadiusInFeet, out var arrivedRadius))
            {
                device.ArrivedRadiusInFeet = arrivedRadius;
            }
            device.IsSipEnabled = eNetDestination.SipEnabled;
            // The case roles are copied into new CaseRole objects. Child devices are null-checked
            // and copied only when the destination has them.
            foreach (var eNetCaseRole in eNetDestination.CaseRoles)
            {
                device.CaseRoles.Add(new CaseRole { Id = eNetCaseRole.Id, Name = eNetCaseRole.Name });
            }
            if (eNetDestination.ChildDevices != null)
            {
                foreach (var eNetChildDevice in eNetDestination.ChildDevices)
                {
                    device.Children.Add(new Child
                    {
                        Username = eNetChildDevice.Username,
                        DisplayName = eNetChildDevice.DisplayName
                    });
                }
            }
            return device;
        }

        /// <summary>
        /// Only the five supported types pass, so Undefined devices are kept out of the device
        /// list. Their facility and link entries are still recorded.
        /// </summary>
        private bool IsDeviceTypeValid(Device device)
        {
            if (device.Type == Device.Types.EnetMessenger
                || device.Type == Device.Types.EnetMessenger_Ios
                || device.Type == Device.Types.EnetMessenger_Android
                || device.Type == Device.Types.Sms || device.Type == Device.Types.Email)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private Device.Types GetDeviceType(EnetDestination eNetDestination)
        {
            // The match is exact and case-sensitive. "ENM" maps to EnetMessenger, and "enm" or an
            // unknown code maps to Undefined.
            switch (eNetDestination.DeviceType)
            {
                case "ENM":
                    return Device.Types.EnetMessenger;
                case "EMI":
                    return Device.Types.EnetMessenger_Ios;
                case "EMA":
                    return Device.Types.EnetMessenger_Android;
                case "SMS":
                    return Device.Types.Sms;
                case "EML":
                    return Device.Types.Email;
                default:
                    return Device.Types.Undefined;
            }
        }

        /// <summary>
        /// Extensions are copied in the server's order without changes. An empty list is still
        /// raised to subscribers.
        /// </summary>
        private void _eNetCommDll_FileTypeListEvent(List<EnetFileType> fileTypeList)
        {
            var allowedExtensions = new List<string>();
            foreach (var item in fileTypeList)
            {
                allowedExtensions.Add(item.FileExtension);
            }
            if (OnReceivedAllowedExtensions != null)
            {
                OnReceivedAllowedExtensions(allowedExtensions);
            }
        }

        private void _eNetCommDll_LiveStreamingSettingsEvent(EnetLiveStreamingSetting enetSettings)
        {
            // The server names differ from the app's: AuthenticationName fills AuthorizationName,
            // SipPassword fills Password, and UserName fills Username.
            var sipAccount = new LiveStreamingSettings()
            {
                AuthorizationName = enetSettings.AuthenticationName,
                DisplayName = enetSettings.DisplayName,
                Domain = enetSettings.Domain,
                Password = enetSettings.SipPassword,
                SipServer = enetSettings.SipServer,
                OutboundProxy = enetSettings.OutboundProxy,
                Username = enetSettings.UserName,
                Enabled = enetSettings.Enabled
            };
            // Server values replace and persist the local SIP settings only when this option is
            // on. The auth service always receives them. Enabled switches both Midatra and call
            // history.
            if (Globals.Settings.Messenger.DownloadSettingsFromServer)
            {
                Globals.Settings.SipAccount.AuthorizationName = sipAccount.AuthorizationName;
                Globals.Settings.SipAccount.DisplayName = sipAccount.DisplayName;
                Globals.Settings.SipAccount.Domain = sipAccount.Domain;
                Globals.Settings.SipAccount.Password = sipAccount.Password;
                Globals.Settings.SipAccount.SipServer = sipAccount.SipServer;
                Globals.Settings.SipAccount.OutboundProxy = sipAccount.OutboundProxy;
                Globals.Settings.SipAccount.Username = sipAccount.Username;
                Globals.Settings.Midatra.IsEnabled = sipAccount.Enabled;
                Globals.Settings.Midatra.IsCallHistoryEnabled = sipAccount.Enabled;
                // Saves every setting changed above in one go, and only inside the option branch.
                Globals.Settings.Save();
            }
            _authService.OnReceivedLiveStreamingSettings(sipAccount);
        }

        /// <summary>
        /// The server manager drives connecting and disconnecting through events that call back
        /// into this class. The message manager gets this adapter as its transport. Its success and
        /// failure events add or remove the SignalR error status.
        /// </summary>
        private void InitializeSignalrServerManager()
        {
            _signalrServerManager = new SignalrServerManager(new Common.Timer());
            _signalrServerManager.ConnectToSignalrServer += ConnectToSignalrServer;
            _signalrServerManager.DisconnectFromSignalrServer += DisconnectFromSignalrServer;
            _signalrServerManager.Connecting += SignalrServerManager_OnConnecting;
            _signalrServerManager.ErrorConnecting += SignalServerManager_ErrorConnecting;
            _signalrServerManager.Connected += SignalrServerManager_OnConnected;
            _signalrMessageManager = new SignalrMessageManager(this, new Common.Timer());
            _signalrMessageManager.ErrorSendingMessage += SignalrMessageManager_OnErrorSendingMessage;
            _signalrMessageManager.SuccessSendingMessage += SignalrMessageManager_OnSuccessSendingMessage;
        }

        /// <summary>
        /// Does nothing unless tracking is enabled. The message factory is created only after the
        /// connect call returns, keyed to the standard or parent account's device id, and is
        /// replaced on each connect. If the connect call throws, the error is logged and no new
        /// factory is made.
        /// </summary>
        private void ConnectToSignalrServer()
        {
            if (Globals.Settings.Tracking.Enable)
            {
                try
                {
                    string url = Globals.Settings.Messenger.GetSignalrServiceUrl();
                    _logger.Log(LogLevel.Info, "Connecting to SignalR server @: " + url + "!");
                    _eNetCommDll.ConnectToSignalrServer(url);
                    _signalrMessageFactory = new SignalrMessageFactory(_authService.LoggedInStandardOrParentAccount.Device.Id);
                }
                catch (Exception exception)
                {
                    _logger.Log(LogLevel.Error, exception, "Error connecting to SignalR server!");
                }
            }
        }

        private void DisconnectFromSignalrServer()
        {
            // Queued outgoing messages are cleared before the library disconnects.
            _signalrMessageManager?.ClearSendingQueue();
            _eNetCommDll.DisconnectFromSignalrServer();
        }

        private void SignalServerManager_ErrorConnecting()
        {
            // Clearing IsConnected lets the next Connected callback register again.
            _signalrMessageManager.IsConnected = false;
            ErrorConnectingToSignalrServer?.Invoke();
        }

        private void SignalrServerManager_OnConnecting()
        {
            // Clearing IsConnected here too means a reconnect goes through the full Connected
            // path, including SendRegisterMessage.
            _signalrMessageManager.IsConnected = false;
            ConnectingToSignalrServer?.Invoke();
        }

        /// <summary>
        /// The IsConnected guard means repeated Connected notifications send the register message
        /// only once per connection.
        /// </summary>
        private void SignalrServerManager_OnConnected()
        {
            if (!_signalrMessageManager.IsConnected)
            {
                _signalrMessageManager.IsConnected = true;
                ConnectedToSignalrServer?.Invoke();
                SendRegisterMessage();
            }
        }

        private void _eNetCommDll_SignalrConnectionStateChanged(SignalrClientState state)
        {
            // Passes each library state to the matching server-manager hook. Only START also tells
            // the message manager that the server started. States not listed are just logged.
            switch (state)
            {
                case SignalrClientState.SC_STATE_CONNECTING:
                    _signalrServerManager.OnServerConnecting();
                    break;
                case SignalrClientState.SC_STATE_RECONNECTING:
                    _signalrServerManager.OnServerReconnecting();
                    break;
                case SignalrClientState.SC_STATE_CONNECTED:
                    _signalrServerManager.OnServerConnected();
                    break;
                case SignalrClientState.SC_STATE_DISCONNECTED:
                    _signalrServerManager.OnServerDisconnected();
                    break;
                case SignalrClientState.SC_STATE_INIT:
                    _signalrServerManager.OnServerStarting();
                    break;
                case SignalrClientState.SC_STATE_START:
                    _signalrServerManager.OnServerStarted();
                    _signalrMessageManager.ServerStarted();
                    break;
                case SignalrClientState.SC_STATE_CLOSE:
                    _signalrServerManager.OnServerClosed();
                    break;
                case SignalrClientState.SC_STATE_SLOW:
                    _signalrServerManager.OnServerSlow();
                    break;
                case SignalrClientState.SC_STATE_STOP:
                    _signalrServerManager.OnServerStopping();
                    break;
                case SignalrClientState.SC_STATE_STOPPED:
                    _signalrServerManager.OnServerStopped();
                    break;
                case SignalrClientState.SC_STATE_UNINIT:
                    _signalrServerManager.OnServerUnInitializing();
                    break;
                case SignalrClientState.SC_STATE_UNINITIALIZED:
                    _signalrServerManager.OnServerUnInitialized();
                    break;
            }
            _logger.Log(LogLevel.Info, $"SignalR server changed to {state}");
        }

        public void OnReceivedMidatraTrackingMessage()
        {
            _signalrServerManager.OnReceivedMidatraTrackingMessage();
        }

        /// <summary>
        /// Sent for any trip protocol, unlike SendStopTrackingMessage, which sends only for SignalR
        /// trips. The ambulance position may be null, in which case null coordinates are passed.
        /// </summary>
        public void SendArrivedMessage(Trip trip)
        {
            var message = _signalrMessageFactory?.CreateArrivedMessage(trip.LinkedCaseOrMessageId, GetReceivingDeviceIds(trip),
                trip.HospitalDeviceId, trip.AmbulancePosition?.Latitude, trip.AmbulancePosition?.Longitude, trip.EtaInSeconds, trip.IsCaseTrip);
            _signalrMessageManager.Send(message);
        }

        public void SendStopTrackingMessage(Trip trip)
        {
            if (trip.Protocol != TripMessageProtocol.SignalR)
            {
                return;
            }
            var message = _signalrMessageFactory?.CreateStopTrackingMessage(trip.LinkedCaseOrMessageId, GetReceivingDeviceIds(trip),
                trip.HospitalDeviceId, trip.AmbulancePosition?.Latitude, trip.AmbulancePosition?.Longitude, trip.EtaInSeconds, trip.IsCaseTrip);
            _signalrMessageManager.Send(message);
        }

        /// <summary>
        /// Copies the trip's ids so the trip's own list is not changed. It removes the sending
        /// device id (only its first occurrence, as List.Remove does) and appends the ambulance
        /// device when there is one. For example, ids [5, 9] with sender 5 and ambulance 12 give
        /// [9, 12].
        /// </summary>
        private List<int> GetReceivingDeviceIds(Trip trip)
        {
            var receivingDeviceIdsList = new List<int>(trip.ReceivingDeviceIds);
            if (_signalrMessageFactory != null)
            {
                receivingDeviceIdsList.Remove(_signalrMessageFactory.SendingDeviceId);
            }
            if (trip.AmbulanceDeviceId.HasValue)
            {
                receivingDeviceIdsList.Add(trip.AmbulanceDeviceId.Value);
            }
            return receivingDeviceIdsList;
        }

        private void SendRegisterMessage()
        {
            var message = _signalrMessageFactory?.CreateRegisterMessage();
            _signalrMessageManager.Send(message);
        }

        /// <summary>
        /// The ISignalrLibrary send. A null message is dropped. The server manager is told about
        /// the send before the fields go to the library, and the result returns through
        /// _eNetCommDll_SendSignalrMessageResult.
        /// </summary>
        public void SendMessage(ISignalrMessage message)
        {
            if (message == null)
            {
                return;
            }
            _signalrServerManager.OnSendingSignalrMessage();
            _eNetCommDll.SendSignalrMessage(message.Fields);
        }

        private void SignalrMessageManager_OnSuccessSendingMessage()
        {
            // Clears the SignalR error status that SignalrMessageManager_OnErrorSendingMessage
            // adds.
            Globals.StatusManager.RemoveStatus(Status.Ids.ErrorSendingSignalrMessage);
        }

        private void SignalrMessageManager_OnErrorSendingMessage()
        {
            Globals.StatusManager.AddStatus(Status.Ids.ErrorSendingSignalrMessage);
        }

        public event SendSignalrLibraryMessageResultHandler SendSignalrLibraryMessageResult;

        /// <summary>
        /// Passes the result type as its integer value together with the fields the library
        /// returns.
        /// </summary>
        private void _eNetCommDll_SendSignalrMessageResult(SendSignalrMessageResult result)
        {
            SendSignalrLibraryMessageResult?.Invoke((int)result.resultType, result.Fields);
        }

        /// <summary>
        /// Logs every incoming message in full. The parser is created on the first message. Its
        /// events are forwarded through lambdas that read the public Actions when they fire, so
        /// Actions assigned after that still receive messages.
        /// </summary>
        private void _eNetCommDll_ReceivedSignalrMessage(Dictionary<string, string> messageFields)
        {
            _logger.Log(LogLevel.Info, "Received SignalR message: " + Conversion.FieldsToString(messageFields));
            if (_signalrParser == null)
            {
                _signalrParser = new SignalrParser();
                _signalrParser.ReceivedTripUpdateMessage += (m) => ReceivedTripUpdateMessage?.Invoke(m);
                _signalrParser.ReceivedStopTrackingMessage += (linkedMessageOrCaseId) => ReceivedStopTrackingMessage?.Invoke(linkedMessageOrCaseId);
            }
            var message = new SignalrMessage
            {
                Fields = messageFields
            };
            _signalrParser.Parse(message);
        }

        /// <summary>
        /// Set in ConnectToSignalrServer. Its SendingDeviceId is removed from receiver lists in
        /// GetReceivingDeviceIds.
        /// </summary>
        private SignalrMessageFactory _signalrMessageFactory;
        private SignalrParser _signalrParser;
        /// <summary>
        /// Fed by the parser's trip-update and stop-tracking events. The stop Action receives the
        /// linked message or case id.
        /// </summary>
        public Action<ISignalrMessage> ReceivedTripUpdateMessage;
        public Action<int> ReceivedStopTrackingMessage;
    }
}
