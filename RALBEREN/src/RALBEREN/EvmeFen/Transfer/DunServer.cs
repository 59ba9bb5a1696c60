/*
 * Runs a TCP server that refuses to be built without a valid license, listens on every interface,
 * and keeps exactly one asynchronous accept pending. Each accepted socket is tuned and handed to a
 * new ClientHandler whose events are routed through private On methods; these log and forward to
 * the public events, or supply defaults when no one subscribes. Start, Stop and the accept
 * callback all lock on stoppedEvent, which also records whether the server is stopped. Start may
 * be called again to restart, since it first stops a running listener.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RALBEREN.EvmeFen.License;

namespace RALBEREN.EvmeFen.Transfer
{
    public class DunServer : IDunServer
    {
        private readonly int port;
        private readonly int timeout_sec;
        private TcpListener listener;
        /// <summary>
        /// Starts signaled, so a newly built server reports Stopped until Start succeeds. It serves
        /// both as that flag and as the lock object.
        /// </summary>
        private EventWaitHandle stoppedEvent = new EventWaitHandle(true, EventResetMode.ManualReset);

        public DunServer(int port, int timeout_sec)
        {
			ILicense zLicense = new RALBEREN.EvmeFen.License.License();
            LicenseValidationResult zLicenseCheck = zLicense.ValidateLicense();
			// The check relies on the ordering of the enum values: any result that orders below
			// Valid throws here, so no server object is returned.
			if (zLicenseCheck < LicenseValidationResult.Valid)
			{
				throw new System.Exception(RALBEREN.EvmeFen.Resource.Resources.LicenseNotValid);
			}

            this.port = port;
            this.timeout_sec = timeout_sec;
            // Runs after port and timeout are assigned, so the logged values are the real ones.
            DunServerLogger.Constructed(this);
        }

        ~DunServer()
        {
            // Runs on the finalizer thread; the logger swallows any exception, so a failed log
            // call cannot escape the finalizer.
            DunServerLogger.Destroyed(this);
        }

        public int Port
        {
            get { return this.port; }
        }

        public int TimeoutInSeconds
        {
            get { return this.timeout_sec; }
        }

        public void Start()
        {
            DunServerLogger.Starting(this.port);
            // Stopping first closes a previous listener, so a second Start rebinds the port rather
            // than opening a second listener on it.
            if (!this.Stopped) this.Stop();    // in case it's already started

            lock (this.stoppedEvent)
            {
                try
                {
                    // IPAddress.Any binds on all local interfaces; a port already in use makes
                    // listener.Start throw into the catch below.
                    listener = new TcpListener(IPAddress.Any, port);
                    listener.Start();
                    // Reset before the first accept is queued so its callback sees the server
                    // running. If anything throws, the event is set again and Stopped remains true.
                    stoppedEvent.Reset();
                    listener.BeginAcceptSocket(new AsyncCallback(AcceptSocketCallback), this);
                }
                catch (System.Exception ex)
                {
                    stoppedEvent.Set();
                    DunServerLogger.StartFailure(ex);
                    // The failure is logged and then rethrown, so the caller of Start still sees
                    // the original exception.
                    throw;
                }
            }
            // Logs the listener's actual endpoint, so with port 0 it shows the port the operating
            // system chose.
            DunServerLogger.Started(listener);
        }

        public void Stop()
        {
            lock (this.stoppedEvent)
            {
                if (listener != null)
                {
                    try
                    {
                        DunServerLogger.Stopping(this.port);
                        listener.Stop();
                        // Clearing the field makes a second Stop skip this block.
                        listener = null;
                        DunServerLogger.Stopped(this.port);
                    }
                    catch (System.Exception ex)
                    {
                        DunServerLogger.StopFailure(ex);
                    }
                }
                // Set even if listener was already null or Stop threw, so after any Stop call the
                // Stopped property returns true.
                stoppedEvent.Set();
            }
        }

        /// <summary>
        /// A zero timeout makes WaitOne a non-blocking test: true means the event is set and the
        /// server is stopped.
        /// </summary>
        public bool Stopped { get { return stoppedEvent.WaitOne(0, false); } }

        // this is raised when a client handler reports that a file transfer has started
        public event FileTransferStartedHandler FileTransferStarted;

        private void OnFileTransferStarted()
        {
            if (FileTransferStarted != null)
            {
                FileTransferStarted();
            }
        }

        // this is raised whenever we receive a new file
        public event NewFileHandler NewFileReceived;

        private void OnNewFileReceived(RealtimeInfo info, string userName, string password)
        {
            DunServerLogger.NewFileReceived(info);
            if (NewFileReceived != null)
            {
                NewFileReceived(info, userName, password);
            }
            else
            {
                DunServerLogger.NoFileHandlerSpecified();
            }
        }

        // this is raised if the client requests the status of the customer id
        public event GetCustomerStatusHandler GetCustomerIdStatus;

        /// <summary>
        /// Without a subscriber, every customer is reported as DoesNotExist; the same default
        /// applies to distribution lists below.
        /// </summary>
        private CustomerStatusType OnGetCustomerStatus(string CustomerId, string SoftwareKey)
        {
            DunServerLogger.GetCustomerIdStatus(CustomerId);
            if (GetCustomerIdStatus != null)
            {
                return GetCustomerIdStatus(CustomerId, SoftwareKey);
            }
            else
            {
                DunServerLogger.NoGetCustomerIdStatusHandlerSpecified();
                return CustomerStatusType.DoesNotExist;
            }
        }

        // this is raised if the client requests the status of a distribution list
        public event GetDistributionListStatusHandler GetDistributionListStatus;

        private DistributionListStatusType OnGetDistributionListStatusHandler(string CustomerId, string SoftwareKey, string ListName)
        {
            DunServerLogger.GetDistributionListStatus(CustomerId, ListName);
            if (GetDistributionListStatus != null)
            {
                return GetDistributionListStatus(CustomerId, SoftwareKey, ListName);
            }
            else
            {
                DunServerLogger.NoGetDistributionListStatusHandlerSpecified();
                return DistributionListStatusType.DoesNotExist;
            }
        }

        // this is raised whenever an error occurs
        public event DunErrorHandler DunError;

        private void OnDunError(DunErrorInfo error)
        {
            DunServerLogger.DunError(error);
            if (DunError != null)
            {
                DunError(error);
            }
            else
            {
                DunServerLogger.NoDunErrorHandlerSpecified();
            }
        }

        // this is the callback (asyncState == DunServer object) that gets called when we have a successful connection from a DMD
        public void AcceptSocketCallback(IAsyncResult ar)
        {
            DunServer server = (DunServer)ar.AsyncState;
            // This first check runs without the lock and cheaply drops a callback that fires after
            // the server has stopped.
            if (server == null || server.Stopped) return;

            Socket socket = null;
            lock (this.stoppedEvent)
            {
                // Checked again under the lock. A Stop that ran between the first check and taking
                // the lock has set the event by now, so the callback exits without touching the
                // cleared listener.
                if (server.Stopped) return;

                try
                {
                    DunServerLogger.AcceptingNewConnection(server.listener);
                    socket = server.listener.EndAcceptSocket(ar);
                    DunServerLogger.Connected(socket);
                }
                catch (System.Exception ex)
                {
                    DunServerLogger.AcceptSocketConnectionFailure(ex);
                    if (socket != null)
                    {
                        socket.Close();
                    }
                    // A failed accept still queues the next one, so one bad connection does not
                    // end listening.
                    ListenAgain(server);
                    return;
                }

                try
                {
                    // Linger of 30 seconds makes Close wait up to that long to send queued data.
                    // NoDelay turns off Nagle batching so small responses go out at once.
                    socket.LingerState = new LingerOption(true, 30);
                    socket.DontFragment = true;
                    socket.Ttl = 128;
                    socket.NoDelay = true;
                    //we will give ourselves double the receive buffer size to get the best read speed
                    socket.ReceiveBufferSize *= 2;
                }
                catch (System.Exception ex)
                {
                    // An option that cannot be set is logged as a warning only; the socket still
                    // goes to a handler.
                    DunServerLogger.SetSocketParametersFailure(ex);
                }

                try
                {
                    // Each handler takes this server's timeout and is wired to this server's
                    // private On methods, so its events surface on the server's public events.
                    ClientHandler handler = new ClientHandler(timeout_sec);
                    handler.FileTransferStarted += new ClientHandler.FileTransferStartedHandler(server.OnFileTransferStarted);
                    handler.NewFileReceived += new ClientHandler.NewFileHandler(server.OnNewFileReceived);
                    handler.GetCustomerStatus += new ClientHandler.GetCustomerStatusHandler(server.OnGetCustomerStatus);
                    handler.GetDistributionListStatus += new ClientHandler.GetDistributionListStatusHandler(server.OnGetDistributionListStatusHandler);
                    handler.DunError += new ClientHandler.DunErrorHandler(server.OnDunError);
                    handler.Start(socket);
                }
                catch (System.Exception ex)
                {
                    // If the handler fails to start, only the log records it; the socket is not
                    // closed here.
                    DunServerLogger.StartClientHandlerFailure(ex);
                }

                // Exactly one accept is outstanding at a time; the next one is queued only after
                // this connection has been handed off or has failed.
                ListenAgain(server);
            }
        }

        private void ListenAgain(DunServer server)
        {
            try
            {
                // If this throws, the failure is logged as FATAL and no accept remains pending.
                // Stopped still returns false, and no further connections are accepted until Start
                // is called again.
                server.listener.BeginAcceptSocket(new AsyncCallback(AcceptSocketCallback), server);
                DunServerLogger.ListeningAgain(server.Port);
            }
            catch (System.Exception ex)
            {
                DunServerLogger.BeginAcceptSocketFailure(server.Port, ex);
            }
        }
    }
}
