/*
 * Wraps one SignalR hub connection. Initialize validates the URL and hub name, tears down any
 * previous connection, builds a new HubConnection with a proxy, attaches the connection event
 * handlers, starts it and then registers two server-to-client callbacks. State changes and the
 * class's own lifecycle steps go out through OnClientConnectionStateChanged, and hub callbacks
 * through the other two events; whenever a dispatcher was captured at construction, each event is
 * raised on that dispatcher. Outgoing messages go through RegisterWithServer and SendMessage,
 * which share a private sender that only invokes the hub while the connection is Connected.
 * Uninitialize and re-initialization both run CleanHubConnection under a static semaphore.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.AspNet.SignalR.Client;
using NLog;

namespace Telranor.eNet.SignalRLocationTracking
{
    public class LocationTracker
    {
        /// <summary>
        /// Created in Initialize and not cleared by CleanHubConnection, so after Uninitialize it
        /// stays set while _hubConnection is null.
        /// </summary>
        private IHubProxy _hubProxy;
        private readonly ILogger _logger;
        /// <summary>
        /// Belongs to each instance and is never reset, so generated ids keep rising across
        /// re-initializations.
        /// </summary>
        private int _messageIdCounter;
        private HubConnection _hubConnection;
        /// <summary>
        /// Captured once in the constructor. When it is non-null, every event is queued to its
        /// thread with BeginInvoke instead of being raised on the SignalR thread that detected it.
        /// </summary>
        private System.Windows.Threading.Dispatcher _userDispatcher;
        
        /// <summary>
        /// Static, so its single permit is shared by every LocationTracker in the process and
        /// serializes all CleanHubConnection calls, not only this instance's.
        /// </summary>
        private static System.Threading.SemaphoreSlim semaphoreSlim = new System.Threading.SemaphoreSlim(1, 1);

        public event OnClientConnectionStateChangedHandler OnClientConnectionStateChanged;

        public event OnClientReceivedSignalrMessageHandler OnClientReceivedSignalrMessage;

        public event OnClientSendSignalrMessageResultHandler OnClientSendSignalrMessageResult;

        public LocationTracker(ILogger logger)
        {
            this._logger = logger;
            // Application.Current must be non-null at construction, because its Dispatcher is read
            // here.
            this._userDispatcher = Application.Current.Dispatcher;
        }

        public async Task<bool> Initialize(string hubUrl, string hubName)
        {
            // Null, empty and whitespace-only values are rejected before any existing connection
            // is touched.
            if (string.IsNullOrEmpty(hubUrl) || string.IsNullOrWhiteSpace(hubUrl))
            {
                throw new ArgumentException("Can't pass null, whitespace or empty hub URL");
            }

            if (!Uri.IsWellFormedUriString(hubUrl, UriKind.Absolute))
            {
                throw new ArgumentException("Can't pass invalid URL");
            }

            if (string.IsNullOrEmpty(hubName) || string.IsNullOrWhiteSpace(hubName))
            {
                throw new ArgumentException("Can't pass null, whitespace or empty hub Name");
            }

            // Re-initializing first stops and detaches the previous connection, so its handlers
            // cannot keep raising events alongside the new one. Only this cleanup runs under the
            // semaphore; the creation below does not.
            if (this._hubConnection != null)
            {
                await semaphoreSlim.WaitAsync();
                try
                {
                    await this.CleanHubConnection();
                }
                finally
                {
                    semaphoreSlim.Release();
                }
            }

            this._hubConnection = new HubConnection(hubUrl);
            
            // Uses either the configured midaTra proxy, or the system proxy authenticating as the
            // current Windows user.
            if(Globals.Settings.Tracking.UseMidatraProxySettings)
            {
                this._hubConnection.Proxy = Globals.Settings.General.GetMidatraProxy();
            }
            else
            {
                this._hubConnection.Proxy = WebRequest.GetSystemWebProxy();
                this._hubConnection.Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
            }

            // The hub proxy has to be created before Start, because the SignalR 2 client rejects
            // new hub proxies once the connection has started.
            this._hubProxy = this._hubConnection.CreateHubProxy(hubName);
            
            // Set up handler that will be hit when connection is closed
            this._hubConnection.Closed += this.OnHubConnectionClosed;
            
            // Handlers are attached before Start so that transitions during the start itself are
            // reported. CleanHubConnection detaches these same seven.
            this._hubConnection.Error += this.OnHubConnectionError;
            
            this._hubConnection.Received += this.OnHubConnectionReceived;
            
            this._hubConnection.ConnectionSlow += this.OnHubConnectionSlow;
            
            this._hubConnection.Reconnected += this.OnHubConnectionReconnected;
            
            this._hubConnection.Reconnecting += this.OnHubConnectionReconnecting;
            
            this._hubConnection.StateChanged += this.OnHubConnectionStateChanged;
            
            try
            {
                // Consumers see Starting, then Started once Start completes, then the mapped
                // connection state from OnConnected. A failed start yields Error instead of
                // Started.
                this._OnClientConnectionStateChanged(SignalrClientState.Starting);

                await this._hubConnection.Start();

                if (this._hubProxy != null)
                {
                    this._OnClientConnectionStateChanged(SignalrClientState.Started);

                    // Set handler for data received from server
                    this._hubProxy.On<Dictionary<string, string>>("OnReceiveMessage", this.OnReceiveMessage);
                    // Payloads pushed under "OnSendMessageResult" are surfaced as a
                    // SendSignalrMessageResult of type MessageSent.
                    this._hubProxy.On<Dictionary<string, string>>("OnSendMessageResult", this.OnSendMessageResult);

                    this.OnConnected();
                }
            }
            catch (Exception ex)
            {
                // Start failures are reported like runtime connection errors: an Error state plus
                // a logged exception. The caller gets false rather than an exception.
                this.OnHubConnectionError(ex);

                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Reports UnInitializing before waiting on the semaphore and UnInitialized in finally, so
        /// consumers get both even if cleanup throws. It returns false only when an exception
        /// escapes, because CleanHubConnection's own false result is not inspected.
        /// </summary>
        public async Task<bool> Uninitialize()
        {
            try
            {
                this._logger.Info("Uninitializing SignalR connection...");

                this._OnClientConnectionStateChanged(SignalrClientState.UnInitializing);

                await semaphoreSlim.WaitAsync();
                try
                {
                    await this.CleanHubConnection();
                }
                finally
                {
                    semaphoreSlim.Release();
                }
                this._logger.Info("Uninitialized SignalR connection.");
            }
            catch (Exception ex)
            {
                this._logger.Error(ex, "Error uninitializing SignalR connection!");

                return false;
            }
            finally
            {
                this._OnClientConnectionStateChanged(SignalrClientState.UnInitialized);
            }

            return true;
        }

        /// <summary>
        /// Stops the connection off the calling thread, reports Stopping then Stopped, detaches the
        /// seven handlers and clears _hubConnection. With no connection it only logs and returns
        /// true. Both callers hold the static semaphore around it.
        /// </summary>
        private async Task<bool> CleanHubConnection()
        {
            try
            {
                this._logger.Info("Cleaning Hub connection...");

                if (this._hubConnection != null)
                {
                    this._OnClientConnectionStateChanged(SignalrClientState.Stopping);

                    await Task.Run(() =>
                    {
                        // TimeSpan(long) counts 100-nanosecond ticks, so 1000 ticks gives a Stop
                        // timeout of 0.1 ms.
                        TimeSpan timeoutSpan = new TimeSpan(1000);

                        try
                        {
                            // Stop is synchronous, which is why it runs inside Task.Run. A failure
                            // here is logged, and Stopped is still reported from finally.
                            this._hubConnection.Stop(timeoutSpan);
                        }
                        catch(Exception ex)
                        {
                            this._logger.Error(ex, "Error stopping Hub connection!");
                        }
                        finally
                        {
                            this._OnClientConnectionStateChanged(SignalrClientState.Stopped);
                        }
                    });

                    // Handlers are removed only after Stop returns, so Closed and StateChanged
                    // raised while stopping still reach this class and its consumers.
                    this._hubConnection.Closed -= this.OnHubConnectionClosed;
                    
                    this._hubConnection.Error -= this.OnHubConnectionError;
                    
                    this._hubConnection.Received -= this.OnHubConnectionReceived;
                    
                    this._hubConnection.ConnectionSlow -= this.OnHubConnectionSlow;
                    
                    this._hubConnection.Reconnected -= this.OnHubConnectionReconnected;
                    
                    this._hubConnection.Reconnecting -= this.OnHubConnectionReconnecting;
                    
                    this._hubConnection.StateChanged -= this.OnHubConnectionStateChanged;
                }

                // After this, the private SendMessage sees a null connection state, logs it and
                // does not invoke the hub.
                this._hubConnection = null;

                this._logger.Info("Cleaned Hub connection.");
            }
            catch (Exception ex)
            {
                this._logger.Error(ex, "Error cleaning Hub connection!");

                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Sends under the "Register" hub method. Unlike the public SendMessage, it does not add a
        /// MessageId.
        /// </summary>
        public void RegisterWithServer(Dictionary<string, string> message)
        {
            this._logger.Info("SignalR RegisterWithServer");

            this.SendMessage("Register", message);
        }

        /// <summary>
        /// A message without a "MessageId" key is given one: the first such message gets "0", the
        /// next "1", and so on. An id that the message factory set is kept, so that a retried
        /// message goes out under the same id.
        /// </summary>
        public void SendMessage(Dictionary<string, string> message)
        {
            this._logger.Info("SignalR SendMessage");
            
            string messageId;

            if (!message.TryGetValue("MessageId", out messageId))
            {
                // The id is written into the caller's own dictionary, so the caller sees it after
                // the call returns.
                message["MessageId"] = (this._messageIdCounter++).ToString();
            }

            this.SendMessage("SendMessage", message);
        }
        
        /// <summary>
        /// Both public senders end here. It checks _hubProxy first and then the connection state; a
        /// null state prints as empty in the log message.
        /// </summary>
        private void SendMessage(string messageType, Dictionary<string, string> message)
        {
            if (this._hubProxy == null)
            {
                this._logger.Error("Cannot send message because _hubProxy is null");

                return;
            }
            
            if (this._hubConnection?.State == ConnectionState.Connected)
            {
                // The Task returned by Invoke is not awaited, so a server-side failure does not
                // reach the caller of this method.
                this._hubProxy.Invoke(messageType, message);
            }
            else
            {
                this._logger.Error($"Cannot send message to SignalR server, because connection state is {this._hubConnection?.State}!");
            }
        }
        
        /// <summary>
        /// Every result is tagged MessageSent, and the payload dictionary is copied into the result
        /// object.
        /// </summary>
        private void OnSendMessageResult(Dictionary<string, string> updateData)
        {
            if (this.OnClientSendSignalrMessageResult != null)
            {
                SendSignalrMessageResult sendingResult = new SendSignalrMessageResult(SendSignalrMessageResultType.MessageSent,
                    updateData);

                if (this._userDispatcher != null)
                {
                    // BeginInvoke queues the handler on the dispatcher thread and returns at once,
                    // so subscribers run after this callback has returned.
                    this._userDispatcher.BeginInvoke(this.OnClientSendSignalrMessageResult, sendingResult);
                }
                else
                {
                    this.OnClientSendSignalrMessageResult(sendingResult);
                }
            }
        }

        private void OnReceiveMessage(Dictionary<string, string> receivedData)
        {
            if (this.OnClientReceivedSignalrMessage != null)
            {
                // The server's dictionary is copied into the message before being handed to
                // another thread.
                ReceivedSignalrMessage receivedMessage = new ReceivedSignalrMessage(receivedData);

                if (this._userDispatcher != null)
                {
                    this._userDispatcher.BeginInvoke(this.OnClientReceivedSignalrMessage, receivedMessage);
                }
                else
                {
                    this.OnClientReceivedSignalrMessage(receivedMessage);
                }
            }
        }
        
        private void OnConnected()
        {
            // Maps the connection's current state instead of assuming Connected.
            this._OnClientConnectionStateChanged(this.GetSignalrClientState(this._hubConnection?.State));

            this._logger.Info("SignalR OnConnected");
        }

        private void OnHubConnectionClosed()
        {
            this._OnClientConnectionStateChanged(SignalrClientState.Closed);

            this._logger.Info("SignalR OnHubConnectionClosed");
        }

        private void OnHubConnectionSlow()
        {
            this._OnClientConnectionStateChanged(SignalrClientState.Slow);

            this._logger.Info("SignalR OnHubConnectionSlow");
        }

        private void OnHubConnectionError(Exception ex)
        {
            this._OnClientConnectionStateChanged(SignalrClientState.Error);

            this._logger.Error(ex, "SignalR OnHubConnectionError");
        }

        private void OnHubConnectionReceived(string data)
        {
            // Only traces raw data. Hub payloads reach consumers through the proxy callbacks
            // registered in Initialize.
            this._logger.Trace("SignalR OnHubConnectionReceived");
        }

        private void OnHubConnectionReconnected()
        {
            this._OnClientConnectionStateChanged(this.GetSignalrClientState(this._hubConnection?.State));

            this._logger.Info("SignalR OnHubConnectionReconnected");
        }

        private void OnHubConnectionReconnecting()
        {
            this._OnClientConnectionStateChanged(this.GetSignalrClientState(this._hubConnection?.State));

            this._logger.Info("SignalR OnHubConnectionReconnecting");
        }
        
        private void OnHubConnectionStateChanged(StateChange state)
        {
            // The StateChange argument is ignored. The state is read from _hubConnection at the
            // time the handler runs, and the reported transition is mapped from that.
            this._OnClientConnectionStateChanged(this.GetSignalrClientState(this._hubConnection?.State));
        }
        
        /// <summary>
        /// A null state (no connection) and any value not listed here map to Invalid.
        /// </summary>
        private SignalrClientState GetSignalrClientState(ConnectionState? state)
        {
            if (state == ConnectionState.Connecting)
            {
                return SignalrClientState.Connecting;
            }

            if (state == ConnectionState.Connected)
            {
                return SignalrClientState.Connected;
            }

            if (state == ConnectionState.Reconnecting)
            {
                return SignalrClientState.Reconnecting;
            }

            if (state == ConnectionState.Disconnected)
            {
                return SignalrClientState.Disconnected;
            }

            return SignalrClientState.Invalid;
        }
        
        /// <summary>
        /// This is the only place OnClientConnectionStateChanged is raised. With a dispatcher,
        /// successive states are queued and delivered in order on its thread.
        /// </summary>
        private void _OnClientConnectionStateChanged(SignalrClientState state)
        {
            if (this.OnClientConnectionStateChanged != null)
            {
                if (this._userDispatcher != null)
                {
                    this._userDispatcher.BeginInvoke(this.OnClientConnectionStateChanged, state);
                }
                else
                {
                    this.OnClientConnectionStateChanged(state);
                }
            }
        }
    }
}
