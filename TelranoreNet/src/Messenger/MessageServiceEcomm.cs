/*
 * Implements the MessageService operations by passing each one to an EnetCommAdapter built in the
 * constructor. The constructor gives its services to the adapter, subscribes the base class
 * handlers to the adapter's connection, data and message events, and re-raises the SignalR and
 * tracking events as this service's own. Only after that does it call Initialize. The Task
 * returning overrides do their work synchronously and return completed tasks, and the two polling
 * calls return early while _isConnected is false.
 */
using VelnoTor;
using NLog;
using PubNubSdk;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telranor.eNet.Authorization;
using Telranor.eNet.SignalR;
using Telranor.eNet.Messenger.Forwarding;
using Telranor.eNet.Tracking;

namespace Telranor.eNet.Messenger
{
	public class MessageServiceEcomm : MessageService
	{
		private readonly EnetCommAdapter _eNetCommAdapter;

		public MessageServiceEcomm(IMainWindow mainWindow, MessageListControl messageListControl, AuthService authService, IStatusManager statusManager, IPubNubService pubNubService, DeviceService deviceService, ServerSettingsService serverSettingsService, IMidatraService midatraService, ForwardingManager forwardingManager) : base(mainWindow, messageListControl, authService, statusManager, pubNubService, deviceService, serverSettingsService, midatraService, forwardingManager)
		{
			_eNetCommAdapter = new EnetCommAdapter(authService, pubNubService, midatraService);
			_eNetCommAdapter.DeviceService = DeviceService;

			_eNetCommAdapter.OnConnectingToJalnoDex += OnConnectingToServer;
			_eNetCommAdapter.OnConnectedToJalnoDex += OnConnectedToServer;
			_eNetCommAdapter.OnErrorConnectingToJalnoDex += OnErrorConnectingToServer;
			_eNetCommAdapter.OnReceivedFacilities += OnReceivedFacilities;
			_eNetCommAdapter.OnReceivedDevices += OnReceivedDevices;
			_eNetCommAdapter.OnReceivedDeviceFacilityLinks += OnReceivedDeviceFacilityLinks;
            _eNetCommAdapter.OnReceivedAllowedExtensions += OnReceivedAllowedExtensions;
            _eNetCommAdapter.OnReceivedMessage += OnReceivedMessage;
			_eNetCommAdapter.OnReceivedTransactionId += OnReceivedTransactionId;
			_eNetCommAdapter.OnSentMessage += OnSentMessage;
			_eNetCommAdapter.OnReceivedMessageStatus += OnReceivedMessageStatus;
			_eNetCommAdapter.OnUpdatedFlag += OnFlagUpdated;
			_eNetCommAdapter.OnMessageError += OnMessageError;
            // These lambdas read this service's events at the moment the adapter raises them, so
            // handlers attached to this service after construction are still called. The null
            // check makes a raise with no subscribers do nothing.
            _eNetCommAdapter.ConnectingToSignalrServer += () => { ConnectingToSignalrServer?.Invoke(); };
            _eNetCommAdapter.ConnectedToSignalrServer += () => { ConnectedToSignalrServer?.Invoke(); };
            _eNetCommAdapter.ErrorConnectingToSignalrServer += () => { ErrorConnectingToSignalrServer?.Invoke(); };
            _eNetCommAdapter.ReceivedTripUpdateMessage += message =>
            {
                ReceivedTripUpdateMessage?.Invoke(message);
            };
            _eNetCommAdapter.ReceivedStopTrackingMessage += linkedMessageOrCaseId =>
            {
                ReceivedStopTrackingMessage?.Invoke(linkedMessageOrCaseId);
            };

            // Initialize is called after every subscription is in place, so any event the adapter
            // raises while initializing reaches its handler.
            _eNetCommAdapter.Initialize();
		}

		//==================================================================================================

		public override string GetServiceName()
		{
			return "e-Net Comm Library";
		}

		public override void OnReceivedMidatraTrackingMessage()
		{
			_eNetCommAdapter.OnReceivedMidatraTrackingMessage();
		}
		public override void SendArrivedMessage(Trip trip)
		{
			_eNetCommAdapter.SendArrivedMessage(trip);
        }
        public override void SendStopTrackingMessage(Trip trip)
        {
            _eNetCommAdapter.SendStopTrackingMessage(trip);
        }

        protected override void ReinitializeAfterADelay()
		{
			_eNetCommAdapter.ReinitializeCommLibrary();
		}

		public override Task CheckForNewMessages()
		{
			if (!_isConnected)
			{
				return Task.CompletedTask;
			}

			// The result of the adapter call is not used here, so any transactions it fetches can
			// reach this service only through the events wired in the constructor.
			_eNetCommAdapter.GetTransactions();
			return Task.CompletedTask;
		}

		public override Task GetMessageStatus()
		{
			if (!_isConnected)
			{
				return Task.CompletedTask;
			}

			var list = new List<Message>();

			// Only messages whose status is not yet complete are included. For example, with three
			// displayed messages of which one is incomplete, the adapter receives a list of one;
			// with none incomplete, no call is made.
			foreach (Message message in _displayedMessages.Messages)
			{
				if (!message.IsStatusComplete)
				{
					list.Add(message);
				}
			}

			if (list.Count > 0)
			{
				_eNetCommAdapter.GetMessageStatus(list);
			}

			return Task.CompletedTask;
		}

        public override Task SetMessageFlagOnServer(Message message, Flag.Types type, bool set)
		{
			// Unlike the polling methods, this method does not check _isConnected before calling
			// the adapter.
			_eNetCommAdapter.SetMessageFlag(message, type, set);
			return Task.CompletedTask;
		}

		protected override Task<bool> SendMessage(Message message)
		{
			// Task.FromResult wraps the adapter's bool, so the send finishes on the caller's
			// thread before the task is returned.
			return Task.FromResult(_eNetCommAdapter.SendMessage(message));
		}

		protected override Task<bool> SendBatchMessages(List<Message> messages)
		{
			return Task.FromResult(_eNetCommAdapter.SendBatchMessages(messages));
		}
	}
}
