/*
 * Wraps a SignalR hub connection for sending and receiving string dictionaries. Initialize
 * validates the URL and hub name, builds the connection and proxy, hooks connection events for
 * logging, starts the connection, then subscribes to the server's OnReceiveMessage and
 * OnSendMessageResult calls, which are re-raised as this class's events. State changes are cached
 * in _connectionState and forwarded to subscribers. Outgoing messages go through a private
 * SendMessage that invokes the hub only while the cached state is Connected, so sends made before
 * the connection reports Connected are logged and dropped.
 */
using Microsoft.AspNet.SignalR.Client;
using NLog;
using System;
using System.Collections.Generic;

namespace eNetCommLib.SignalR
{
	public delegate void OnHubClientConnectionStateChangedHandler(StateChange state);
	public delegate void OnHubClientReceivedSignalrMessageHandler(ISignalrMessage message);
	public delegate void OnHubClientSendSignalrMessageResultHandler(SendSignalrMessageResult messageResult);

	public class LocationTrackerHubClient
	{
		public event OnHubClientConnectionStateChangedHandler OnHubClientConnectionStateChanged;
		public event OnHubClientReceivedSignalrMessageHandler OnHubClientReceivedSignalrMessage;
		public event OnHubClientSendSignalrMessageResultHandler OnHubClientSendSignalrMessageResult;

		#region Private fields

		private IHubProxy _hubProxy;
		private readonly ILogger _logger;
		/// <summary>
		/// Updated only by OnHubConnectionStateChanged; the send path reads it to decide whether to
		/// invoke the hub.
		/// </summary>
		private ConnectionState _connectionState = ConnectionState.Disconnected;
		/// <summary>
		/// Post-increment means the first stamped message gets "0", the next "1", and so on.
		/// </summary>
		private int _messageIdCounter;

		#endregion

		public LocationTrackerHubClient(ILogger logger)
		{
			_logger = logger;
		}

		/// <summary>
		/// Argument checks throw before any connection exists, while a failure in Start is caught
		/// and logged instead of thrown. Hub method handlers are registered only after Start
		/// completes.
		/// </summary>
		public async void Initialize(string hubUrl, string hubName)
		{
			// IsNullOrWhiteSpace alone already covers null and empty input, so the first check
			// adds nothing beyond it.
			if (String.IsNullOrEmpty(hubUrl) || String.IsNullOrWhiteSpace(hubUrl))
			{
				throw new ArgumentException(@"Can't pass null, whitespace or empty hub URL");
			}

			if (!Uri.IsWellFormedUriString(hubUrl, UriKind.Absolute))
			{
				throw new ArgumentException(@"Can't pass invalid URL");
			}

			if (String.IsNullOrEmpty(hubName) || String.IsNullOrWhiteSpace(hubName))
			{
				throw new ArgumentException(@"Can't pass null, whitespace or empty hub Name");
			}

			var connection = new HubConnection(hubUrl);
			_hubProxy = connection.CreateHubProxy(hubName);

			// Print connection updates into Log
			connection.Closed += OnHubConnectionClosed;
			connection.Error += OnHubConnectionError;
			connection.Received += OnHubConnectionReceived;
			connection.ConnectionSlow += OnHubConnectionSlow;
			connection.Reconnected += OnHubConnectionReconnected;
			connection.Reconnecting += OnHubConnectionReconnecting;
			connection.StateChanged += OnHubConnectionStateChanged;

			try
			{
				await connection.Start();

				// Configure hub events
				if (_hubProxy != null)
				{
					_hubProxy.On<Dictionary<string, string>>("OnReceiveMessage", OnReceiveMessage);

					_hubProxy.On<Dictionary<string, string>>("OnSendMessageResult", OnSendMessageResult);

					OnConnected();
				}
			}
			catch (Exception exception)
			{
				OnHubConnectionError(exception);
			}
		}

		public void RegisterWithServer(Dictionary<string, string> message)
		{
			_logger.Info(@"SignalR RegisterWithServer");
			SendMessage("Register", message);
		}

		public void SendMessage(Dictionary<string, string> message)
		{
			_logger.Info(@"SignalR SendMessage");

			// Add unique numeric message ID
			if (message.TryGetValue("MessageId", out _))
			{
				message["MessageId"] = (_messageIdCounter++).ToString();
			}

			SendMessage("SendMessage", message);
		}

		private void SendMessage(string messageType, Dictionary<string, string> message)
		{
			if (_hubProxy == null)
			{
				_logger.Error(@"Cannot send message because _hubProxy is null");
				return;
			}

			// Any state other than Connected, including Connecting and Reconnecting, makes the
			// message get logged and dropped rather than queued.
			if (_connectionState == ConnectionState.Connected)
			{
				_hubProxy.Invoke(messageType, message);
			}
			else
			{
				_logger.Error($@"Cannot send message to SignalR server, because connection state is {_connectionState}!");
			}
		}

		#region Connection Events

		private void OnSendMessageResult(Dictionary<string, string> updateData)
		{
			// Every result call from the server is reported as MessageSent, with the server's data
			// passed along as-is.
			OnHubClientSendSignalrMessageResult?.Invoke(new SendSignalrMessageResult(SendSignalrMessageResultType.MessageSent, updateData));
		}

		private void OnReceiveMessage(Dictionary<string, string> receivedData)
		{
			OnHubClientReceivedSignalrMessage?.Invoke(new ReceivedSignalrMessage(receivedData));
		}

		private void OnConnected()
		{
			_logger.Info(@"SignalR OnConnected");
		}

		private void OnHubConnectionClosed()
		{
			_logger.Info(@"SignalR OnHubConnectionClosed");
		}

		private void OnHubConnectionSlow()
		{
			_logger.Info(@"SignalR OnHubConnectionSlow");
		}

		private void OnHubConnectionError(Exception ex)
		{
			_logger.Error(ex, @"SignalR OnHubConnectionError");
		}

		private void OnHubConnectionReceived(string data)
		{
			_logger.Trace(@"SignalR OnHubConnectionReceived");
		}

		private void OnHubConnectionReconnected()
		{
			_logger.Info(@"SignalR OnHubConnectionReconnected");
		}

		private void OnHubConnectionReconnecting()
		{
			_logger.Info(@"SignalR OnHubConnectionReconnecting");
		}

		private void OnHubConnectionStateChanged(StateChange state)
		{
			// The cached state is set before subscribers are notified, so a handler that sends on
			// Connected passes the check in the private SendMessage.
			_connectionState = state.NewState;
			OnHubClientConnectionStateChanged?.Invoke(state);
		}

		#endregion
	}
}
