/*
 * Maintains the SignalR connection to the server's push hub for one device and relays hub messages
 * and connection-state changes to the UI thread. ConnectToSignalrAsync builds and starts the
 * connection and must have succeeded before SendTestNotificationToDevice can use it. Every
 * callback is run through Dispatcher.Invoke, which blocks the SignalR handler until the UI
 * subscriber returns. The _connectionClosedByClient flag, set by DisconnectFromSignalr and cleared
 * on each connect, keeps a deliberate stop from being reported as a disconnect.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Telranor.eNet.Workflow;
using Telranor.eNet.Workflow.Service.Dtos;
using Microsoft.AspNetCore.SignalR.Client;
using NLog;
using Dispatcher = System.Windows.Threading.Dispatcher;

namespace Telranor.eNet.Workflow.Service {
    internal class NotificationService {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly Dispatcher _uiDispatcher;
        private HubConnection _connection;

        /// <summary>
        /// Delegate fields set by the owner; each is checked for null before invoking, so unset
        /// ones are skipped.
        /// </summary>
        public Action<WindowsNotification> ReceivedPushNotification;
        public Action<CaseViewStatusResponse> ReceivedViewStatuses;
        public Action SignalrConnected;
        public Action SignalrDisconnected;

        private bool _connectionClosedByClient;

        public NotificationService(Dispatcher uiDispatcher) {
            _uiDispatcher = uiDispatcher;
        }

        public async Task ConnectToSignalrAsync(string serverUrl, int deviceId) {
            _connectionClosedByClient = false;
            try {
                _connection = await StartConnectionAsync(serverUrl, deviceId);
                if (SignalrConnected != null) {
                    _uiDispatcher.Invoke(() => {
                        SignalrConnected.Invoke();
                    });
                }
            } catch (Exception e) {
                // A failed start goes through the same close handler, so subscribers get
                // SignalrDisconnected just as for a dropped connection.
                _logger.Error(e, "Error re-connecting to SignalR!");
                await ConnectionOnClosed(e);
            }
        }

        public async Task DisconnectFromSignalr() {
            _logger.Info("Client initiated disconnect from SignalR");
            // Set before stopping so the Closed event raised by StopAsync does not trigger
            // SignalrDisconnected.
            _connectionClosedByClient = true;
            if (_connection != null) {
                await _connection?.StopAsync();
            }
        }

        private Task ConnectionOnClosed(Exception e) {
            _logger.Error(e, "SignalR connection closed unexpectedly!");
            // Only closes the client did not request are reported; the callback runs synchronously
            // on the UI thread.
            if (!_connectionClosedByClient && SignalrDisconnected != null) {
                _uiDispatcher.Invoke(() => {
                    SignalrDisconnected.Invoke();
                });
            }

            return Task.CompletedTask;
        }

        private async Task<HubConnection> StartConnectionAsync(string serverUrl, int deviceId) {
            IWebProxy proxy;
            // The proxy comes either from the application's settings or from the system proxy
            // using the current user's default network credentials.
            if (Globals.Settings.Tracking.UseMidatraProxySettings) {
                proxy = Globals.Settings.General.GetMidatraProxy();
            } else {
                proxy = WebRequest.GetSystemWebProxy();
                proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
            }
            var connection = new HubConnectionBuilder()
                .WithUrl($"{serverUrl}/push?device-id={deviceId}", (o) => {
                    o.Proxy = proxy;
                })
                .Build();
            connection.Closed += ConnectionOnClosed;
            // Handlers are attached before StartAsync so they are in place as soon as the
            // connection starts receiving.
            connection.On<WindowsNotification>("Notify", (notification) => {
                if (ReceivedPushNotification != null) {
                    _uiDispatcher.Invoke(() => {
                        ReceivedPushNotification.Invoke(notification);
                    });
                }
            });
            connection.On<CaseViewStatusResponse>("ViewStatusChanged", (viesStatusResponse) => {
                if (ReceivedViewStatuses != null) {
                    _uiDispatcher.Invoke(() => {
                        ReceivedViewStatuses.Invoke(viesStatusResponse);
                    });
                }
            });
            await connection.StartAsync();
            return connection;
        }

        public async Task SendTestNotificationToDevice(int deviceId) {
            await _connection.InvokeAsync("SendTestNotificationToClient", deviceId);
        }
    }
}
