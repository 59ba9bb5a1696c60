/*
 * Adapts LocationTracker to the Tracking.ISignalrLibrary contract. SignalrServerManager decides
 * through its events when to connect and disconnect, and each client state that LocationTracker
 * reports is turned back into a call on that manager. Outgoing messages are built by
 * SignalrMessageFactory and passed to SignalrMessageManager, which receives this object at
 * construction and whose IsConnected flag this class sets. SendSignalrMessage routes each message
 * to the hub as either a register or an ordinary message. Incoming hub messages go to a
 * SignalrParser whose trip-update and stop-tracking events are re-raised through public delegates.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Microsoft.AspNet.SignalR.Client;
using Telranor.eNet;
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;
using Telranor.eNet.SignalR;
using Telranor.eNet.Tracking;
using Telranor.Utilities;
using NLog;

namespace Telranor.eNet.SignalRLocationTracking
{
    public class SignalRLocationTracking : Tracking.ISignalrLibrary
    {
        // ReSharper disable once InconsistentNaming
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private LocationTracker _locationTracker;

        private AuthService _authService;
        
        private SignalrParser _signalrParser;
        
        public System.Action<Telranor.eNet.SignalR.ISignalrMessage> ReceivedTripUpdateMessage;

        public System.Action<int> ReceivedStopTrackingMessage;
        
        private SignalrServerManager _signalrServerManager;
        
        private SignalrMessageManager _signalrMessageManager;
        
        private SignalrMessageFactory _signalrMessageFactory;
        
        /// <summary>
        /// False until the message manager exists. After that it mirrors the flag that the server
        /// manager handlers below set and clear.
        /// </summary>
        public bool IsConnected { 
            get
            { 
                if (this._signalrMessageManager == null)
                {
                    return false;
                }

                return this._signalrMessageManager.IsConnected;
            }
        }

        public System.Action ConnectingToSignalrServer;

        public System.Action ConnectedToSignalrServer;
        
        public System.Action ErrorConnectingToSignalrServer;

        public event SendSignalrLibraryMessageResultHandler SendSignalrLibraryMessageResult;

        /// <summary>
        /// Only wires things up. No connection starts here; that waits until SignalrServerManager
        /// raises ConnectToSignalrServer.
        /// </summary>
        public SignalRLocationTracking(AuthService authService)
        {
            this._authService = authService;

            this._authService.AccountLoggedOut += this.AccountLoggedOut;

            this.InitializeSignalrServerManager();
        }

        private void InitializeSignalrServerManager()
        {
            this._signalrServerManager = new SignalrServerManager(new Common.Timer());
            
            this._signalrServerManager.ConnectToSignalrServer += this.ConnectToSignalrServer;

            this._signalrServerManager.DisconnectFromSignalrServer += this.DisconnectSignalrServer;
            
            this._signalrServerManager.Connecting += this.SignalrServerManager_OnConnecting;
            
            this._signalrServerManager.ErrorConnecting += this.SignalServerManager_ErrorConnecting;
            
            this._signalrServerManager.Connected += this.SignalrServerManager_OnConnected;

            this._signalrMessageManager = new SignalrMessageManager(this, new Common.Timer());

            this._signalrMessageManager.ErrorSendingMessage += this.SignalrMessageManager_OnErrorSendingMessage;

            this._signalrMessageManager.SuccessSendingMessage += this.SignalrMessageManager_OnSuccessSendingMessage;
        }

        /// <summary>
        /// Does nothing unless tracking is enabled. The factory is created after the connect call
        /// returns. If reading the logged-in account's device throws, the exception is logged and
        /// the factory is left as it was, possibly null.
        /// </summary>
        private void ConnectToSignalrServer()
        {
            if (Globals.Settings.Tracking.Enable)
            {
                try
                {
                    string signalrServiceUrl = Globals.Settings.Messenger.GetSignalrServiceUrl();
                    
                    _logger.Log(LogLevel.Info, $"Connecting to SignalR server @: {signalrServiceUrl}!");
                    
                    // StartLocationHubProxy is async void, so this returns at its first pending
                    // await. Failures after that point do not reach the catch below.
                    this.ConnectToSignalrServer(signalrServiceUrl);

                    this._signalrMessageFactory = new SignalrMessageFactory(this._authService.LoggedInStandardOrParentAccount.Device.Id);
                }
                catch (Exception ex)
                {
                    _logger.Log(LogLevel.Error, ex, "Error connecting to SignalR server!");
                }
            }
        }
        
        /// <summary>
        /// The send queue is cleared first so queued messages are dropped rather than sent. The
        /// disconnect that follows returns before Uninitialize has finished.
        /// </summary>
        private void DisconnectSignalrServer()
        {
            this._signalrMessageManager?.ClearSendingQueue();

            this.DisconnectFromSignalrServer();
        }

        private void AccountLoggedOut(Telranor.eNet.Authorization.Account account)
        {
            // Logging out of a Child account leaves the connection untouched; every other login
            // type disconnects.
            if (account.Device.LoginType == LoginType.Child)
            {
                return;
            }
            
            this.DisconnectSignalrServer();
            
            this._signalrServerManager.RequestDisconnectFromSignalrServer();
        }
        
        private void SignalServerManager_ErrorConnecting()
        {
            // Resetting the flag lets the next Connected transition count again, so
            // SignalrServerManager_OnConnected sends a fresh register message.
            this._signalrMessageManager.IsConnected = false;
            
            this.ErrorConnectingToSignalrServer?.Invoke();
        }
        
        private void SignalrServerManager_OnConnecting()
        {
            this._signalrMessageManager.IsConnected = false;
            
            this.ConnectingToSignalrServer?.Invoke();
        }
        
        private void SignalrServerManager_OnConnected()
        {
            // Acts only on a not-connected to connected transition, so repeated Connected reports
            // send one register message.
            if (!this._signalrMessageManager.IsConnected)
            {
                this._signalrMessageManager.IsConnected = true;
                
                ConnectedToSignalrServer?.Invoke();

                this.SendRegisterMessage();
            }
        }

        public void ConnectToSignalrServer(string serverAddress)
        {
            this.StartLocationHubProxy(serverAddress);
        }

        private async void StartLocationHubProxy(string signalServerAddress)
        {
            // The tracker and its state handler are created once and reused across reconnects.
            if (this._locationTracker == null)
            {
                this._locationTracker = new LocationTracker(_logger);

                this._locationTracker.OnClientConnectionStateChanged += this._OnLocationTrackerHubStateChanged;
            }

            await _locationTracker.Initialize(signalServerAddress+"/signalr", "locationtracking");

            // These two handlers are added after every Initialize. They stay single only if each
            // start is paired with DisconnectFromSignalrServer, which removes them.
            this._locationTracker.OnClientReceivedSignalrMessage += this._OnLocationTrackerHubReceivedSignalrMessage;

            this._locationTracker.OnClientSendSignalrMessageResult += this._OnLocationTrackerHubSendSignalrMessageResult;
        }
        
        public async void DisconnectFromSignalrServer()
        {
            // Calling this before any connect is a no-op. The tracker is kept, not discarded,
            // after disconnecting.
            if (this._locationTracker == null)
            {
                return;
            }
            
            await this._locationTracker.Uninitialize();

            this._locationTracker.OnClientReceivedSignalrMessage -= this._OnLocationTrackerHubReceivedSignalrMessage;

            this._locationTracker.OnClientSendSignalrMessageResult -= this._OnLocationTrackerHubSendSignalrMessageResult;
        }

        public void SendSignalrMessage(Dictionary<string, string> message)
        {
            string messageType = "Undefined";

            // A message with no "MessageType" key is dropped without logging. "Register" goes to
            // RegisterWithServer, which adds no MessageId; every other type goes through
            // SendMessage, which assigns one if missing.
            if (message.TryGetValue("MessageType", out messageType))
            {
                if (message["MessageType"].CompareTo("Register") == 0)
                {
                    this._RegisterToLocationHubProxy(message);
                }
                else
                {
                    this._SendSignalrMessage(message);
                }
            }
        }
        
        private void SignalrMessageManager_OnSuccessSendingMessage()
        {
            Globals.StatusManager.RemoveStatus(Status.Ids.ErrorSendingSignalrMessage);
        }

        private void SignalrMessageManager_OnErrorSendingMessage()
        {
            Globals.StatusManager.AddStatus(Status.Ids.ErrorSendingSignalrMessage);
        }
        
        private void _RegisterToLocationHubProxy(Dictionary<string, string> message)
        {
            this._locationTracker?.RegisterWithServer(message);
        }

        private void _SendSignalrMessage(Dictionary<string, string> message)
        {
            this._locationTracker?.SendMessage(message);
        }

        private void _OnLocationTrackerHubStateChanged(SignalrClientState state)
        {
            // Error, Invalid and any other unlisted states fall to default and are only logged.
            switch (state)
            {
                case SignalrClientState.Connecting:
                {
                    this._signalrServerManager.OnServerConnecting();

                    break;
                }
                case SignalrClientState.Reconnecting:
                {
                    this._signalrServerManager.OnServerReconnecting();
                    
                    break;
                }
                case SignalrClientState.Connected:
                {
                    this._signalrServerManager.OnServerConnected();
                    
                    break;
                }
                case SignalrClientState.Disconnected:
                {
                    this._signalrServerManager.OnServerDisconnected();
                    
                    break;
                }
                case SignalrClientState.Starting:
                {
                    this._signalrServerManager.OnServerStarting();

                    break;
                }
                case SignalrClientState.Started:
                {
                    this._signalrServerManager.OnServerStarted();
                    
                    // Started is the one state also passed to the message manager.
                    this._signalrMessageManager.ServerStarted();
                    
                    break;
                }
                case SignalrClientState.Closed:
                {
                    this._signalrServerManager.OnServerClosed();

                    break;
                }
                case SignalrClientState.Slow:
                {
                    this._signalrServerManager.OnServerSlow();

                    break;
                }
                case SignalrClientState.Stopping:
                {
                    this._signalrServerManager.OnServerStopping();

                    break;
                }
                case SignalrClientState.Stopped:
                {
                    this._signalrServerManager.OnServerStopped();

                    break;
                }
                case SignalrClientState.UnInitializing:
                {
                    this._signalrServerManager.OnServerUnInitializing();

                    break;
                }
                case SignalrClientState.UnInitialized:
                {
                    this._signalrServerManager.OnServerUnInitialized();

                    break;
                }
                default:
                {
                    break;
                }
            }
            
            _logger.Log(LogLevel.Info, $"SignalR server changed to {state}");
        }

        private void _OnLocationTrackerHubReceivedSignalrMessage(ISignalrMessage receivedMessage)
        {
            _logger.Log(LogLevel.Trace, $"Received SignalR message: {receivedMessage.Fields.FieldsToString()}");

            // The parser is created on the first message. Its forwarding lambdas read the public
            // delegates at call time, so subscribers assigned later still receive events.
            if (this._signalrParser == null)
            {
                this._signalrParser = new SignalrParser();

                this._signalrParser.ReceivedTripUpdateMessage += message =>
                {
                    this.ReceivedTripUpdateMessage?.Invoke(message);
                };

                this._signalrParser.ReceivedStopTrackingMessage += linkedMessageOrCaseId =>
                {
                    this.ReceivedStopTrackingMessage?.Invoke(linkedMessageOrCaseId);
                };
            }

            // The new message shares the received Fields dictionary instance rather than copying
            // it.
            SignalR.SignalrMessage signalrMessage = new SignalR.SignalrMessage()
            {
                Fields = receivedMessage.Fields
            };
            
            this._signalrParser.Parse(signalrMessage);
        }
        
        private void _OnLocationTrackerHubSendSignalrMessageResult(SendSignalrMessageResult message)
        {
            // The result type is cast to its int value. Messages from LocationTracker always carry
            // MessageSent.
            this.SendSignalrLibraryMessageResult?.Invoke((int)message.resultType, message.Fields);
        }
        
        private void SendRegisterMessage()
        {
            // The factory is null if no connect has created it yet, or if creating it failed, so
            // Send can receive null here.
            Telranor.eNet.SignalR.ISignalrMessage sendSignalrMessage = this._signalrMessageFactory?.CreateRegisterMessage();
            
            this._signalrMessageManager.Send(sendSignalrMessage);
        }
        
        public void SendMessage(Telranor.eNet.SignalR.ISignalrMessage message)
        {
            if (message == null)
            {
                return;
            }

            // The server manager is told before the send is attempted, including when the send is
            // then dropped for lack of a MessageType or a connection.
            this._signalrServerManager.OnSendingSignalrMessage();
            
            this.SendSignalrMessage(message.Fields);
        }
        
        public void SendArrivedMessage(Trip trip)
        {
            // If the factory is null, null is handed to Send without building a message.
            Telranor.eNet.SignalR.ISignalrMessage message = this._signalrMessageFactory?.CreateArrivedMessage(
                trip.LinkedCaseOrMessageId,
                this.GetReceivingDeviceIds(trip),
                trip.HospitalDeviceId,
                trip.AmbulancePosition?.Latitude,
                trip.AmbulancePosition?.Longitude,
                trip.EtaInSeconds,
                trip.IsCaseTrip);

            this._signalrMessageManager.Send(message);
        }

        public void SendStopTrackingMessage(Trip trip)
        {
            // Trips using any other protocol are ignored here.
            if (trip.Protocol != TripMessageProtocol.SignalR)
            {
                return; 
            }
            
            Telranor.eNet.SignalR.ISignalrMessage message = this._signalrMessageFactory?.CreateStopTrackingMessage(
                trip.LinkedCaseOrMessageId,
                this.GetReceivingDeviceIds(trip),
                trip.HospitalDeviceId,
                trip.AmbulancePosition?.Latitude,
                trip.AmbulancePosition?.Longitude,
                trip.EtaInSeconds,
                trip.IsCaseTrip);
            
            this._signalrMessageManager.Send(message);
        }

        private List<int> GetReceivingDeviceIds(Trip trip)
        {
            // Copies the list so the trip itself is not modified. List.Remove drops only the first
            // match: for receivers [5,7,5], sender 5 and ambulance 9, the result is [7,5,9].
            List<int> receivingDeviceIds = new List<int>(trip.ReceivingDeviceIds);

            if(this._signalrMessageFactory != null) receivingDeviceIds.Remove(this._signalrMessageFactory.SendingDeviceId);
            
            if (trip.AmbulanceDeviceId.HasValue)
            {
                receivingDeviceIds.Add(trip.AmbulanceDeviceId.Value);
            }

            return receivingDeviceIds;
        }

        public void OnReceivedMidatraTrackingMessage()
        {
            this._signalrServerManager.OnReceivedMidatraTrackingMessage();
        }

        public void ConnectToServer()
        {
            if (Globals.Settings.Tracking.Enable)
            {
                // Does nothing while tracking is disabled. Otherwise SignalrServerManager decides
                // whether and when to raise ConnectToSignalrServer.
                this._signalrServerManager.OnConnectedToJalnoDex();
            }
        }
        
        public void DisconnectFromServer()
        {
            this.DisconnectSignalrServer();
            
            this._signalrServerManager.RequestDisconnectFromSignalrServer();
        }
    }
}
