/*
 * Tracks the SignalR connection state and retries failed connections with a timeout timer and an
 * attempt counter. The host wires the ConnectToSignalrServer, DisconnectFromSignalrServer and
 * ErrorConnecting delegates and forwards the client's lifecycle callbacks here. Each attempt
 * starts a timer. OnServerConnected stops that timer and resets the counter, while a timer tick or
 * an unexpected disconnect raises ErrorConnecting and tries again. Retrying stops once the counter
 * passes MAX_CONNECTION_ATTEMPTS, unless IsConnectedJalnoDex is true. Activity hooks reset the
 * counter and start an attempt when the client is neither connected nor connecting.
 */
using System;
using Telranor.eNet.Common;
using NLog;

namespace Telranor.eNet.Tracking
{
    public class SignalrServerManager
	{
		/// <summary>
		/// A running timer means an attempt is still waiting for OnServerConnected.
		/// </summary>
		private readonly ITimer _timer;

		private static Logger _logger = LogManager.GetCurrentClassLogger();

		public const int CONNECTION_TIMER_INTERVAL_IN_SECONDS = 15;
		public const int MAX_CONNECTION_ATTEMPTS = 3;

		public event Action Connecting;
		public event Action Connected;

		public Action ConnectToSignalrServer;
		public Action DisconnectFromSignalrServer;
		public Action ErrorConnecting;

		/// <summary>
		/// Set by RequestDisconnectFromSignalrServer and cleared by the next stop path, which then
		/// skips the error event and the retry.
		/// </summary>
		private bool _isDisconnectRequestedByClient;

		public bool IsConnected { get; set; }
		public bool IsConnecting { get; set; }
		public bool IsConnectedJalnoDex { get; set; }

		public int ConnectionAttempts { get; set; }

		public SignalrServerManager(ITimer timer)
		{
			if (timer == null)
			{
				throw new ArgumentNullException("timer");
			}

			_timer = timer;
			// Every expiry of the timer goes to the error-and-retry path.
			_timer.Tick += TimerOnTick;
		}

		public void OnErrorConnectingToJalnoDex()
		{
			_logger.Log(LogLevel.Debug, "Signalr client : OnErrorConnectingToJalnoDex()");
			IsConnectedJalnoDex = false;
		}

		public void OnConnectedToJalnoDex()
		{
			_logger.Log(LogLevel.Debug, "Signalr client AttemptConnectingIfNotAlreadyConnectingOrConnected : OnConnectedToJalnoDex()");
			IsConnectedJalnoDex = true;
			AttemptConnectingIfNotAlreadyConnectingOrConnected();
		}

		public void OnReceivedMidatraTrackingMessage()
		{
			_logger.Log(LogLevel.Debug, "Signalr client AttemptConnectingIfNotAlreadyConnectingOrConnected : OnReceivedMidatraTrackingMessage()");
			AttemptConnectingIfNotAlreadyConnectingOrConnected();
		}

		public void OnSendingSignalrMessage()
		{
			_logger.Log(LogLevel.Debug, "Signalr client AttemptConnectingIfNotAlreadyConnectingOrConnected : OnSendingSignalrMessage()");
			AttemptConnectingIfNotAlreadyConnectingOrConnected();
		}

		private void AttemptConnectingIfNotAlreadyConnectingOrConnected()
		{
			// The counter is reset even when already connected, so each activity event gives a
			// fresh budget of attempts.
			ConnectionAttempts = 0;

			if (IsConnected)
			{
				_logger.Log(LogLevel.Debug, "Signalr client returns IsConnected <True> : AttemptConnectingIfNotAlreadyConnectingOrConnected()");
				return;
			}

			if (IsConnecting)
			{
				_logger.Log(LogLevel.Warn, "Will not attempt connecting to SignalR server, because is already in the process of connecting!");
				return;
			}
			_logger.Log(LogLevel.Debug, "Signalr client attempt connecting : AttemptConnectingIfNotAlreadyConnectingOrConnected()");
			AttemptConnecting();
		}

		private void TimerOnTick()
		{
			_logger.Log(LogLevel.Warn, string.Format("SignalR server connection timer expired ({0} seconds)!", CONNECTION_TIMER_INTERVAL_IN_SECONDS));
			StopTimer_TriggerErrorConnectingEvent_AttemptConnecting();
		}

		public void OnServerDisconnected()
		{
			_logger.Log(LogLevel.Debug, "Signalr client disconnected");

			// Just a warning/communication, not an actual timeout
			if (_timer.IsStarted())
			{
				return;
			}

			IsConnected = false;

			StopTimer_TriggerErrorConnectingEvent_AttemptConnecting();
		}

		private void StopTimer_TriggerErrorConnectingEvent_AttemptConnecting()
		{
			_logger.Log(LogLevel.Debug, "Signalr client Stop Timer : StopTimer_TriggerErrorConnectingEvent_AttempConnecting()");
			_timer.StopTimer();

			// The client asked for this disconnect, so the flag is consumed once and no error is
			// raised or retry made.
			if (_isDisconnectRequestedByClient)
			{
				_isDisconnectRequestedByClient = false;
				return;
			}

			if (ErrorConnecting != null)
			{
				ErrorConnecting();
			}

			AttemptConnecting();
		}

		public void AttemptConnecting()
		{
			ConnectionAttempts += 1;

			// The counter goes 1, 2, 3 over the attempts, and the fourth call makes it 4 > 3 and
			// gives up. If IsConnectedJalnoDex is true, attempts continue without limit.
			if (ConnectionAttempts > MAX_CONNECTION_ATTEMPTS && !IsConnectedJalnoDex)
			{
				_logger.Log(LogLevel.Error, string.Format("Exceeded maximum numer of SignalR server connection attempts ({0} attempts)!", MAX_CONNECTION_ATTEMPTS));
				IsConnecting = false;

				return;
			}

			IsConnecting = true;
			_logger.Log(LogLevel.Debug, "Signalr client attempt connecting : AttemptConnecting()");
			// The timer is started before the connect delegate runs, so if OnServerConnected does
			// not arrive within 15 seconds, TimerOnTick retries.
			_timer.StartTimer(CONNECTION_TIMER_INTERVAL_IN_SECONDS);

			if (ConnectToSignalrServer != null)
			{
				ConnectToSignalrServer();
			}
		}

		public void OnServerConnecting()
		{
			_logger.Log(LogLevel.Debug, "Signalr client connecting");
			OnServerConnectingOrReconnecting();
		}

		public void OnServerReconnecting()
		{
			_logger.Log(LogLevel.Debug, "Signalr client reconnecting");
			OnServerConnectingOrReconnecting();
		}

		private void OnServerConnectingOrReconnecting()
		{
			// This is also reached for reconnects the client starts itself, which never go through
			// AttemptConnecting.
			IsConnected = false;
			IsConnecting = true;

			if (Connecting != null)
			{
				Connecting();
			}
		}

		public void OnServerConnected()
		{
			_logger.Log(LogLevel.Debug, "Signalr client connected");
			// Stopping the timer cancels the pending timeout, so no tick can trigger a retry after
			// success.
			_timer.StopTimer();
			IsConnected = true;
			IsConnecting = false;
			ConnectionAttempts = 0;

			if (Connected != null)
			{
				Connected();
			}
		}

		public void OnServerStarting()
		{
			_logger.Log(LogLevel.Debug, "Signalr client starting");
		}

		public void OnServerStarted()
		{
			_logger.Log(LogLevel.Debug, "Signalr client started");
		}

		public void OnServerClosed()
		{
			_logger.Log(LogLevel.Debug, "Signalr client closed");
		}

		public void OnServerSlow()
		{
			_logger.Log(LogLevel.Debug, "Signalr client slow");
		}

		public void OnServerStopping()
		{
			_logger.Log(LogLevel.Debug, "Signalr client stopping");
		}

		public void OnServerStopped()
		{
			_logger.Log(LogLevel.Debug, "Signalr client stopped");
		}

		public void OnServerUnInitializing()
		{
			_logger.Log(LogLevel.Debug, "Signalr client uninitializing");
		}

		public void OnServerUnInitialized()
		{
			_logger.Log(LogLevel.Debug, "Signalr client uninitialized");
		}

		public void OnServerError()
		{
			_logger.Log(LogLevel.Debug, "Signalr client error");
		}

		public void RequestDisconnectFromSignalrServer()
		{
			// Clearing IsConnectedJalnoDex here restores the attempt limit for any later
			// reconnects.
			_isDisconnectRequestedByClient = true;
			IsConnectedJalnoDex = false;
			IsConnected = false;
			IsConnecting = false;

			if (DisconnectFromSignalrServer != null)
			{
				DisconnectFromSignalrServer();
			}
		}
	}
}
