/*
 * Serves one client connection on a background thread. Start stores the socket and launches
 * ProcessClient, which repeatedly reads a 1024-byte header, parses it with ZdrFileHeaderFactory
 * and passes it to ProcessHeader until a step fails. The header's Process call receives this
 * handler, whose ValidateRequest, ProcessFile and ProcessPing check credentials and destinations
 * through subscriber callbacks, send ZdrResponse replies and read the file body. Every socket read
 * and write is asynchronous but waited on synchronously: the caller resets mReceiveEventFlag,
 * begins the operation under a lock on mThreadRunning, and a static callback sets the flag.
 * mThreadRunning is also the stop signal; once it is set, callbacks return without touching the
 * socket.
 */
namespace RALBEREN.EvmeFen.Transfer
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Threading;
    using System.Net.Sockets;

    using Resource;
    using SDK;
    #endregion

    #region public class ClientHandler
    public class ClientHandler
    {
        #region Public Types

        #region Delegates

        /// <summary>
        /// Subscriber callback that DoValidateLogin maps to a login result; with several
        /// subscribers only the last one's return value is used, as with any multicast delegate.
        /// </summary>
        public delegate CustomerStatusType GetCustomerStatusHandler(string UserName, string Password);
        /// <summary>
        /// Subscriber callback that DoListCheck maps to a distribution-list error code.
        /// </summary>
        public delegate DistributionListStatusType GetDistributionListStatusHandler(string UserName, string Password, string ListName);
        /// <summary>
        /// Raised for socket failures, timeouts and every response sent with an error code other
        /// than NO_ERROR.
        /// </summary>
        public delegate void DunErrorHandler(DunErrorInfo Error);

        public delegate void FileTransferStartedHandler();
        /// <summary>
        /// Raised once a file body has been received and acknowledged, carrying the assembled
        /// RealtimeInfo and the caller's credentials.
        /// </summary>
        public delegate void NewFileHandler(RealtimeInfo Info, string UserName, string Password);

        #endregion

        #region Operations
        /// <summary>
        /// Operation names that a request may carry; IsValidOperation compares strings against
        /// these names, and ProcessFile maps TWL, VTH and VTR to InfoType values.
        /// </summary>
        public enum Operations : byte
        {
            PNG = 0,
            VTH = 1,
            VTR = 2,
            TWL = 3
        }
        #endregion

        #endregion

        #region Private Members

        /// <summary>
        /// Upper bound on a single BeginReceive; larger reads are assembled from several chunks of
        /// at most this size.
        /// </summary>
        private const int ReceiveChunkSize = 8192;

        /// <summary>
        /// Applies both to the whole of one ReceiveData call, as a single deadline, and to each
        /// SendResponse wait.
        /// </summary>
        private readonly int connectionTimeoutSeconds;

        private Thread mThread;
        /// <summary>
        /// Byte count from the latest EndReceive only, not a running total; ReceiveData zeroes it
        /// before each BeginReceive and adds it to its own total afterwards.
        /// </summary>
        private int mNumberOfBytesReceivedSoFar;
        /// <summary>
        /// Set by ReceiveCallback only when EndReceive succeeded with at least one byte, so a
        /// signalled wait with this still false means the read failed or the peer closed.
        /// </summary>
        private bool mCallbackStatus;
        /// <summary>
        /// Manual-reset flag shared by the receive and send paths; each operation resets it before
        /// beginning and its callback sets it when done.
        /// </summary>
        private EventWaitHandle mReceiveEventFlag = new EventWaitHandle(false, EventResetMode.ManualReset);
        /// <summary>
        /// Doubles as the lock that serialises socket calls and as the stop signal; it is reset in
        /// Start and set when ProcessClient exits, after which HasThreadBeenTold2Stop returns true.
        /// </summary>
        private EventWaitHandle mThreadRunning = new EventWaitHandle(false, EventResetMode.ManualReset);
        /// <summary>
        /// Assigned only in Start and never cleared, so an instance serves at most one socket.
        /// </summary>
        private Socket mSocket = null;

        private GetCustomerStatusHandler GetCustomerStatusEvent;
        private GetDistributionListStatusHandler GetDistributionListStatusEvent;
        private DunErrorHandler DunErrorEvent;

        private FileTransferStartedHandler FileTransferStartedEvent;
        private NewFileHandler NewFileReceivedEvent;

        /// <summary>
        /// Name string of Operations.PNG, compared against the operation text to choose ping-style
        /// responses.
        /// </summary>
        public static readonly string oursPNG = Operations.PNG.ToString();

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// The timeout is kept for all later reads and sends; nothing else happens until Start is
        /// called.
        /// </summary>
        public ClientHandler(int timeout_sec)
        {
            this.connectionTimeoutSeconds = timeout_sec;

            ClientHandlerLogger.Constructed(timeout_sec);
        }

        ~ClientHandler()
        {
            ClientHandlerLogger.Destroyed();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// A null socket is reported to DunError subscribers and then thrown as
        /// ArgumentNullException. If a socket is already set, the method returns without starting a
        /// second thread. A failure to create or start the thread is logged and reported, not
        /// thrown.
        /// </summary>
        public void Start(Socket socket)
        {
            if (socket == null)
            {
                if (DunErrorEvent != null)
                {
                    DunErrorEvent(new DunErrorInfo(null, null, socket, SocketError.SocketError, "null socket"));
                }

                throw new ArgumentNullException(StringResource.ClientHandler_Start_Socket_cannot_be_null_);
            }

            ClientHandlerLogger.Starting(socket);

            lock (mThreadRunning)
            {
                // Clears the stop signal so that callbacks for the new connection are not ignored.
                mThreadRunning.Reset();

                if (mSocket != null)
                {
                    return;
                }

                mSocket = socket;

                try
                {
                    mThread = new Thread(new ThreadStart(ProcessClient));
                    // Background, so an open connection does not keep the process alive.
                    mThread.IsBackground = true;
                    mThread.Start();
                }
                catch (Exception ex)
                {
                    ClientHandlerLogger.ThreadStartFailure(mSocket, ex);

                    if (DunErrorEvent != null)
                    {
                        DunErrorEvent(new DunErrorInfo(ex, null, mSocket, SocketError.SocketError, null));
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the handler's thread for the life of the connection. Each pass reads a full
        /// 1024-byte header, and the loop continues only while ProcessHeader returns true, so one
        /// connection can carry several requests in sequence.
        /// </summary>
        private void ProcessClient()
        {
            try
            {
                ClientHandlerLogger.ThreadStarted(mSocket);

                int cbMaxBytesNeeded;
                ZdrResponse.ErrorCodes headerErrorCode;
                bool processHeaderResult = true;
                byte[] headerBytes;

                do
                {
                    // The out argument named cbMaxBytesNeeded receives the number of bytes
                    // actually read before any failure, not a requested size.
                    headerBytes = ReceiveData(
                        1024,
                        true,
                        out cbMaxBytesNeeded,
                        out headerErrorCode);

                    if (headerBytes == null)
                    {
                        // An error reply is sent only when part of a header arrived; a connection
                        // that fails with zero bytes read gets no response.
                        if (cbMaxBytesNeeded > 0)
                        {
                            SendZdrErrorResponse(headerErrorCode);
                        }

                        return;
                    }

                    if (mNumberOfBytesReceivedSoFar == 0)
                    {
                        ClientHandlerLogger.ClientDisconnected(mSocket);
                        return;
                    }

                    // A null header from the factory is handled in ProcessHeader, which replies
                    // with the factory's error code.
                    ZdrFileHeader fileHeader = ZdrFileHeaderFactory.CreateHeader(
                        headerBytes, out headerErrorCode);

                    processHeaderResult = ProcessHeader(fileHeader, headerErrorCode);
                }
                while (processHeaderResult == true);

                ClientHandlerLogger.ProcessHeaderFailed();
            }
            catch (Exception ex)
            {
                ClientHandlerLogger.ThreadProcFailure(mSocket, ex);

                if (DunErrorEvent != null)
                {
                    DunErrorEvent(new DunErrorInfo(ex, null, mSocket, SocketError.SocketError, null));
                }
            }
            finally
            {
                // Setting the stop signal first makes any late receive or send callback return
                // early. The 30-second sleep happens while the lock is held, so Start on this
                // instance blocks for that time before the socket is closed.
                lock (mThreadRunning)
                {
                    mThreadRunning.Set();
                    Thread.Sleep(30 * 1000);

                    mSocket.Close();
                }
            }

            ClientHandlerLogger.LeavingThreadProc();
        }

        /// <summary>
        /// Completes a BeginReceive issued by ReceiveData; AsyncState is the handler itself.
        /// Whatever happens, the finally block sets mReceiveEventFlag so the waiting thread wakes
        /// and inspects mCallbackStatus, unless the handler reference itself is null.
        /// </summary>
        private static void ReceiveCallback(IAsyncResult ar)
        {
            ClientHandler client = (ClientHandler)ar.AsyncState;

            try
            {
                if (client == null)
                {
                    ClientHandlerLogger.HandlerNullInReceiveCallback();
                    return;
                }

                // After ProcessClient has finished, the socket may be about to close, so the
                // result is not collected.
                if (client.HasThreadBeenTold2Stop())
                {
                    ClientHandlerLogger.HandlerStoppedInReceiveCallback(client.mSocket);

                    return;
                }

                SocketError socketError;

                lock (client.mThreadRunning)
                {
                    // Taken under the same lock ReceiveData holds around BeginReceive, so the
                    // count cannot be overwritten while a new receive is being issued.
                    client.mNumberOfBytesReceivedSoFar = client.mSocket.EndReceive(
                        ar, out socketError);
                }

                ClientHandlerLogger.ReceiveCallbackBytesReceived(client.mNumberOfBytesReceivedSoFar, client.mSocket);

                if (socketError != SocketError.Success)
                {
                    ClientHandlerLogger.ReceiveCallbackSocketError(socketError.ToString(), client.mSocket);
                    return;
                }

                // Zero bytes means the peer closed the connection; mCallbackStatus stays false and
                // ReceiveData treats the read as failed.
                if (client.mNumberOfBytesReceivedSoFar > 0)
                {
                    client.mCallbackStatus = true;
                }
                else
                {
                    ClientHandlerLogger.ClientDisconnected(client.mSocket);
                }
            }
            catch (Exception ex)
            {
                ClientHandlerLogger.ReceiveCallbackError(client.mSocket, ex);
            }
            finally
            {
                if (client != null)
                    client.mReceiveEventFlag.Set();
            }
        }

        /// <summary>
        /// Reads exactly cbMaxBytesNeeded bytes or returns null. CbBytesReceived reports how many
        /// bytes arrived either way, and received carries an error code for send failures and
        /// timeouts. For example, a 20000-byte file uses an 8192-byte buffer and, if every receive
        /// fills its request, asks for 8192, 8192 and then 3616 bytes. A request of zero skips the
        /// loop and returns an empty array.
        /// </summary>
        private byte[] ReceiveData(int cbMaxBytesNeeded, bool fHeader, out int CbBytesReceived,
                out ZdrResponse.ErrorCodes received)
        {
            ClientHandlerLogger.StartingReceive(cbMaxBytesNeeded, fHeader, mSocket);

            CbBytesReceived = 0;
            received = ZdrResponse.ErrorCodes.NO_ERROR;

            if (cbMaxBytesNeeded < 0)
            {
                throw new ArgumentOutOfRangeException("cbMaxBytesNeeded");
            }

            MemoryStream finalBuffer = new MemoryStream(Math.Min(cbMaxBytesNeeded, ReceiveChunkSize));
            byte[] asynchronousBuffer = new byte[Math.Min(cbMaxBytesNeeded, ReceiveChunkSize)];
            SocketError errorCode;
            int cbBytesNeeded;

            // One deadline covers the whole read, so a slow sender that keeps trickling data still
            // times out once the total time passes.
            TimeSpan ts = new TimeSpan(0, 0, 0, connectionTimeoutSeconds, 0);
            DateTime dt = DateTime.Now + ts;

            while (CbBytesReceived < cbMaxBytesNeeded)
            {
                // Reset before each chunk so a signal left by an earlier receive or send cannot
                // satisfy this wait.
                mReceiveEventFlag.Reset();

                // Never asks for more than is still missing, so bytes of a following message are
                // not consumed here.
                cbBytesNeeded = Math.Min(cbMaxBytesNeeded - CbBytesReceived, asynchronousBuffer.Length);
                ClientHandlerLogger.BytesReceivedBytesRemaining(CbBytesReceived, cbMaxBytesNeeded - CbBytesReceived);

                lock (mThreadRunning)
                {
                    // Cleared under the lock before BeginReceive, so the callback's values belong
                    // to this chunk only.
                    mNumberOfBytesReceivedSoFar = 0;
                    mCallbackStatus = false;

                    mSocket.BeginReceive(asynchronousBuffer, 0, cbBytesNeeded,
                        SocketFlags.None, out errorCode,
                        new AsyncCallback(ClientHandler.ReceiveCallback), this);
                }

                if (errorCode != SocketError.Success)
                {
                    received = ZdrResponse.ErrorCodes.SYSTEM_FAILURE_RECEIVING_FILE;

                    ClientHandlerLogger.ReceiveSocketError(errorCode.ToString(), mSocket);

                    if (DunErrorEvent != null)
                    {
                        DunErrorEvent(new DunErrorInfo(
                            null,
                            new ZdrResponse(ZdrResponse.Responses.ERR, received),
                            mSocket,
                            errorCode, null));
                    }

                    return null;
                }

                TimeSpan toWait = (dt - DateTime.Now);

                bool status;

                // An expired deadline is treated as a timeout without waiting, which also keeps a
                // negative value out of WaitOne.
                if (toWait.TotalMilliseconds < 0)
                {
                    status = false;
                }
                else
                {
                    status = mReceiveEventFlag.WaitOne((int)toWait.TotalMilliseconds, false);
                }

                if (status)
                {
                    // The callback ran but did not record data: a socket error, a stop, an
                    // exception or a closed peer. In this case received stays NO_ERROR.
                    if (mCallbackStatus == false)
                    {
                        if (DunErrorEvent != null)
                        {
                            DunErrorEvent(new DunErrorInfo(null, received, mSocket, errorCode,
                                StringResource.ClientHandler_receiveFileUsingThreadEvent_EndReceive_call_failed_));
                        }

                        return null;
                    }

                    if (mNumberOfBytesReceivedSoFar == 0)
                    {
                        ClientHandlerLogger.ClientDisconnected(mSocket);

                        if (DunErrorEvent != null)
                        {
                            DunErrorEvent(new DunErrorInfo(
                                null, new ZdrResponse(
                                    ZdrResponse.Responses.ERR, received),
                                mSocket, errorCode,
                                String.Format(StringResource.ClientHandler_receiveFileUsingThreadEvent_Client_disconnected__0__at__1_,
                                mSocket.RemoteEndPoint, DateTime.Now)));
                        }

                        return null;
                    }

                    finalBuffer.Write(asynchronousBuffer, 0, mNumberOfBytesReceivedSoFar);

                    CbBytesReceived += mNumberOfBytesReceivedSoFar;
                }
                else
                {
                    // The code tells the caller whether the header or the file body was
                    // incomplete; ProcessFile uses it to decide whether to reply at all.
                    received = fHeader ? ZdrResponse.ErrorCodes.TIMED_OUT_WAITING_FOR_FULL_HEADER :
                        ZdrResponse.ErrorCodes.TIMED_OUT_WAITING_FOR_FULL_FILE;

                    ClientHandlerLogger.ReceiveTimedOut(mSocket, CbBytesReceived, cbMaxBytesNeeded, fHeader);

                    if (DunErrorEvent != null)
                    {
                        DunErrorEvent(new DunErrorInfo(null,
                            new ZdrResponse(ZdrResponse.Responses.ERR, received),
                            mSocket, errorCode,
                            String.Format(StringResource.ClientHandler_receiveFileUsingThreadEvent_Timed_out_waiting_for_data_start_at_ +
                                DateTime.Now, new object[0])));
                    }

                    return null;
                }
            }

            return finalBuffer.ToArray();
        }

        /// <summary>
        /// Returns true only when the header was created, passed IsValid and its Process call
        /// succeeded; that keeps ProcessClient reading the next header. When the header is null or
        /// invalid, an error reply is sent here. A false result from Process sends nothing here.
        /// </summary>
        private bool ProcessHeader(ZdrFileHeader fileHeader, ZdrResponse.ErrorCodes headerErrorCode)
        {
            if (fileHeader != null)
            {
                // attempt to validate the header
                ZdrResponse.Responses notValidResponse;

                // IsValid overwrites headerErrorCode with its own code, which is then sent in the
                // reply.
                if (!fileHeader.IsValid(out notValidResponse, out headerErrorCode))
                {
                    SendResponse(new ZdrResponse(notValidResponse, headerErrorCode));
                    return false;
                }

                // attempt to process the header
                if (!fileHeader.Process(this))
                {
                    return false;
                }
            }
            else
            {
                SendZdrErrorResponse(headerErrorCode);
                return false;
            }

            return true;
        }

        private void SendZdrErrorResponse(ZdrResponse.ErrorCodes e)
        {
            ZdrResponse response =
                new ZdrResponse(ZdrResponse.Responses.ERR, e);

            SendResponse(response);
        }

        /// <summary>
        /// Completes a send started by SendResponse. When the stop signal is already set it returns
        /// without setting the flag, so SendResponse then waits for its full timeout.
        /// </summary>
        private static void SendResponseCallback(IAsyncResult ar)
        {
            ClientHandler client = (ClientHandler)ar.AsyncState;

            if (client == null)
                return;

            if (client.HasThreadBeenTold2Stop())
                return;

            SocketError errorCode;

            // Shares the lock with SendResponse's BeginSend so socket calls on this handler do not
            // overlap.
            lock (client.mThreadRunning)
            {
                client.mSocket.EndSend(ar, out errorCode);
            }

            if (errorCode != SocketError.Success)
            {
                ClientHandlerLogger.SendResponseCallbackError(client.mSocket, errorCode);
            }

            client.mReceiveEventFlag.Set();
        }

        /// <summary>
        /// Sends one response and blocks until the send callback signals or
        /// connectionTimeoutSeconds pass; a timeout or BeginSend failure is only logged. Any
        /// response carrying an error code is reported to DunError, whether or not the send itself
        /// succeeded.
        /// </summary>
        private void SendResponse(ZdrResponse r)
        {
            ClientHandlerLogger.SendingResponse(mSocket, r);

            byte[] responseBytes = r.GetBytes();

            // Reset before BeginSend so a signal from a finished receive does not end this wait
            // early.
            mReceiveEventFlag.Reset();

            SocketError errorCode;

            lock (mThreadRunning)
            {

                mSocket.BeginSend(responseBytes, 0, responseBytes.Length,
                   SocketFlags.None, out errorCode,
                   new AsyncCallback(SendResponseCallback), this);
            }

            if (errorCode != SocketError.Success)
            {
                ClientHandlerLogger.BeginSendError(mSocket, errorCode);
            }
            else
            {
                bool signalled = mReceiveEventFlag.WaitOne(this.connectionTimeoutSeconds * 1000, false);

                if (!signalled)
                {
                    ClientHandlerLogger.SendTimedOut(mSocket, responseBytes.Length);
                }
            }

            if (DunErrorEvent != null && r.ErrorCode != ZdrResponse.ErrorCodes.NO_ERROR)
            {
                DunErrorEvent(new DunErrorInfo(null, r, mSocket, errorCode, null));
            }
        }

        /// <summary>
        /// Case-sensitive exact match against the enum names; null or any other text returns false.
        /// </summary>
        public static bool IsValidOperation(string Operation)
        {
            foreach (string name in Enum.GetNames(typeof(Operations)))
            {
                if (Operation == name)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region ValidateLogin event

        /// <summary>
        /// Lock-free accessor: reads the current delegate, builds the combined or reduced one, and
        /// publishes it with CompareExchange, retrying if another thread changed the field in
        /// between. The other events below use the same loop.
        /// </summary>
        public event GetCustomerStatusHandler GetCustomerStatus
        {
            add
            {
                GetCustomerStatusHandler oldHandler;
                GetCustomerStatusHandler assumedHandler = this.GetCustomerStatusEvent;
                do
                {
                    oldHandler = assumedHandler;
                    GetCustomerStatusHandler newHandler = (GetCustomerStatusHandler)Delegate.Combine(oldHandler, value);
                    assumedHandler = System.Threading.Interlocked.CompareExchange(ref this.GetCustomerStatusEvent, newHandler, oldHandler);
                } while (assumedHandler != oldHandler);
            }
            remove
            {
                GetCustomerStatusHandler oldHandler;
                GetCustomerStatusHandler assumedHandler = this.GetCustomerStatusEvent;
                do
                {
                    oldHandler = assumedHandler;
                    GetCustomerStatusHandler newHandler = (GetCustomerStatusHandler)Delegate.Remove(oldHandler, value);
                    assumedHandler = System.Threading.Interlocked.CompareExchange(ref this.GetCustomerStatusEvent, newHandler, oldHandler);
                } while (assumedHandler != oldHandler);
            }
        }

        /// <summary>
        /// Valid and Empty count as a successful login. Unknown, Unsupported, any other value, and
        /// having no subscriber at all yield LOGON_FAILURE.
        /// </summary>
        private ZdrResponse.ErrorCodes DoValidateLogin(string CustomerId, string Password)
        {
            if (GetCustomerStatusEvent != null)
            {
                CustomerStatusType customerStatus = GetCustomerStatusEvent(CustomerId, Password);
                switch (customerStatus)
                {
                    case CustomerStatusType.Valid:
                    case CustomerStatusType.Empty:
                        return ZdrResponse.ErrorCodes.NO_ERROR;
                    case CustomerStatusType.Unknown:
                    case CustomerStatusType.Unsupported:
                    default:
                        return ZdrResponse.ErrorCodes.LOGON_FAILURE;
                }
            }

            return ZdrResponse.ErrorCodes.LOGON_FAILURE;
        }
        #endregion

        #region ValidateDistributor event

        public event GetDistributionListStatusHandler GetDistributionListStatus
        {
            add
            {
                GetDistributionListStatusHandler oldHandler;
                GetDistributionListStatusHandler assumedHandler = this.GetDistributionListStatusEvent;
                do
                {
                    oldHandler = assumedHandler;
                    GetDistributionListStatusHandler newHandler = (GetDistributionListStatusHandler)Delegate.Combine(oldHandler, value);
                    assumedHandler = System.Threading.Interlocked.CompareExchange(ref this.GetDistributionListStatusEvent, newHandler, oldHandler);
                } while (assumedHandler != oldHandler);
            }
            remove
            {
                GetDistributionListStatusHandler oldHandler;
                GetDistributionListStatusHandler assumedHandler = this.GetDistributionListStatusEvent;
                do
                {
                    oldHandler = assumedHandler;
                    GetDistributionListStatusHandler newHandler = (GetDistributionListStatusHandler)Delegate.Remove(oldHandler, value);
                    assumedHandler = System.Threading.Interlocked.CompareExchange(ref this.GetDistributionListStatusEvent, newHandler, oldHandler);
                } while (assumedHandler != oldHandler);
            }
        }

        /// <summary>
        /// Maps the subscriber's list status to a response code; Unknown, unlisted values and
        /// having no subscriber all become DISTRIBUTION_LIST_DOES_NOT_EXIST.
        /// </summary>
        private ZdrResponse.ErrorCodes DoListCheck(string CustomerId, string Password, string Destination)
        {
            if (GetDistributionListStatusEvent != null)
            {
                DistributionListStatusType distListStatus = GetDistributionListStatusEvent(CustomerId, Password, Destination);
                switch (distListStatus)
                {
                    case DistributionListStatusType.Good:
                        return ZdrResponse.ErrorCodes.NO_ERROR;
                    case DistributionListStatusType.DoesNotExist:
                        return ZdrResponse.ErrorCodes.DISTRIBUTION_LIST_DOES_NOT_EXIST;
                    case DistributionListStatusType.AllInvalidContents:
                        return ZdrResponse.ErrorCodes.DISTRIBUTION_LIST_ALL_INVALID_CONTENTS;
                    case DistributionListStatusType.SomeInvalidContents:
                        return ZdrResponse.ErrorCodes.DISTRIBUTION_LIST_SOME_INVALID_CONTENTS;
                    case DistributionListStatusType.Unsupported:
                        return ZdrResponse.ErrorCodes.UNSUPPORTED_OPERATION;
                    case DistributionListStatusType.Empty:
                        return ZdrResponse.ErrorCodes.DISTRIBUTION_LIST_IS_EMPTY;
                    case DistributionListStatusType.Unknown:
                    default:
                        return ZdrResponse.ErrorCodes.DISTRIBUTION_LIST_DOES_NOT_EXIST;
                }
            }

            return ZdrResponse.ErrorCodes.DISTRIBUTION_LIST_DOES_NOT_EXIST;
        }

        #endregion

        /// <summary>
        /// Returns null when the request may proceed, otherwise the failure response to send. Error
        /// always receives the final code, even when null is returned. Pings fail with PNG_FAIL,
        /// while other operations fail with HDR_FAIL. Login is checked first, so a bad login never
        /// reaches the destination checks.
        /// </summary>
        public ZdrResponse ValidateRequest(string CustomerId, string Password, string Operation, byte DestinationType,
            string Destination, out ZdrResponse.ErrorCodes Error)
        {
            Error = ZdrResponse.ErrorCodes.NO_ERROR;
            bool isPNG = (Operation == oursPNG);
            ZdrResponse.Responses response = isPNG ? ZdrResponse.Responses.PNG_FAIL : ZdrResponse.Responses.HDR_FAIL;

            Error = DoValidateLogin(CustomerId, Password);
            if (Error != ZdrResponse.ErrorCodes.NO_ERROR)
            {
                ClientHandlerLogger.LogonFailed(CustomerId);
                return new ZdrResponse(response, Error);
            }

            // Destination type 68 is checked through the distribution-list callback, 69 as an
            // email address and 70 as a fax number; 69 and 70 are refused for pings.
            switch (DestinationType)
            {
                case 68:
                    Error = DoListCheck(CustomerId, Password, Destination);
                    break;

                case 69:
                    if (isPNG)
                    {
                        Error = ZdrResponse.ErrorCodes.UNSUPPORTED_OPERATION;
                    }
                    else if (!SendMail.IsValidEmailAddress(Destination))
                    {
                        Error = ZdrResponse.ErrorCodes.INVALID_EMAIL_ADDRESS;
                    }
                    break;

                case 70:
                    if (isPNG)
                    {
                        Error = ZdrResponse.ErrorCodes.UNSUPPORTED_OPERATION;
                    }
                    else if (!SendFax.IsValidPhoneNumber(Destination))
                    {
                        Error = ZdrResponse.ErrorCodes.INVALID_FAX_NUMBER;
                    }
                    break;

                case 0:
                    {
                        if (!isPNG) // Our PNGs don't send a destination type.
                        {
                            Error = ZdrResponse.ErrorCodes.DESTINATION_TYPE_REQUIRED;
                        }

                        break;
                    }

                default:
                    {
                        ClientHandlerLogger.UnsupportedDestinationType(DestinationType, CustomerId);

                        Error = ZdrResponse.ErrorCodes.DESTINATION_TYPE_UNRECOGNIZED;
                        break;
                    }
            }

            // A non-ping list request with only some invalid entries is let through: for example,
            // status SomeInvalidContents returns null with Error set to
            // DISTRIBUTION_LIST_SOME_INVALID_CONTENTS. A ping with the same status gets a PNG_FAIL
            // response.
            if (isPNG || (Error != ZdrResponse.ErrorCodes.DISTRIBUTION_LIST_SOME_INVALID_CONTENTS))
            {
                if (Error != ZdrResponse.ErrorCodes.NO_ERROR)
                {
                    return new ZdrResponse(response, Error);
                }
            }

            return null;
        }

        #region DunError event

        public event DunErrorHandler DunError
        {
            add
            {
                DunErrorHandler oldHandler;
                DunErrorHandler assumedHandler = this.DunErrorEvent;
                do
                {
                    oldHandler = assumedHandler;
                    DunErrorHandler newHandler = (DunErrorHandler)Delegate.Combine(oldHandler, value);
                    assumedHandler = System.Threading.Interlocked.CompareExchange(ref this.DunErrorEvent, newHandler, oldHandler);
                } while (assumedHandler != oldHandler);
            }
            remove
            {
                DunErrorHandler oldHandler;
                DunErrorHandler assumedHandler = this.DunErrorEvent;
                do
                {
                    oldHandler = assumedHandler;
                    DunErrorHandler newHandler = (DunErrorHandler)Delegate.Remove(oldHandler, value);
                    assumedHandler = System.Threading.Interlocked.CompareExchange(ref this.DunErrorEvent, newHandler, oldHandler);
                } while (assumedHandler != oldHandler);
            }
        }
        #endregion

        #region FileTransferStarted event

        public event FileTransferStartedHandler FileTransferStarted
        {
            add
            {
                FileTransferStartedHandler oldHandler;
                FileTransferStartedHandler assumedHandler = this.FileTransferStartedEvent;
                do
                {
                    oldHandler = assumedHandler;
                    FileTransferStartedHandler newHandler = (FileTransferStartedHandler)Delegate.Combine(oldHandler, value);
                    assumedHandler = System.Threading.Interlocked.CompareExchange(ref this.FileTransferStartedEvent, newHandler, oldHandler);
                } while (assumedHandler != oldHandler);
            }
            remove
            {
                FileTransferStartedHandler oldHandler;
                FileTransferStartedHandler assumedHandler = this.FileTransferStartedEvent;
                do
                {
                    oldHandler = assumedHandler;
                    FileTransferStartedHandler newHandler = (FileTransferStartedHandler)Delegate.Remove(oldHandler, value);
                    assumedHandler = System.Threading.Interlocked.CompareExchange(ref this.FileTransferStartedEvent, newHandler, oldHandler);
                } while (assumedHandler != oldHandler);
            }
        }

        #endregion

        #region NewFileReceived event

        public event NewFileHandler NewFileReceived
        {
            add
            {
                NewFileHandler oldHandler;
                NewFileHandler assumedHandler = this.NewFileReceivedEvent;
                do
                {
                    oldHandler = assumedHandler;
                    NewFileHandler newHandler = (NewFileHandler)Delegate.Combine(oldHandler, value);
                    assumedHandler = System.Threading.Interlocked.CompareExchange(ref this.NewFileReceivedEvent, newHandler, oldHandler);
                } while (assumedHandler != oldHandler);
            }
            remove
            {
                NewFileHandler oldHandler;
                NewFileHandler assumedHandler = this.NewFileReceivedEvent;
                do
                {
                    oldHandler = assumedHandler;
                    NewFileHandler newHandler = (NewFileHandler)Delegate.Remove(oldHandler, value);
                    assumedHandler = System.Threading.Interlocked.CompareExchange(ref this.NewFileReceivedEvent, newHandler, oldHandler);
                } while (assumedHandler != oldHandler);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Non-blocking check of the stop signal, which ProcessClient sets in its finally block.
        /// </summary>
        private bool HasThreadBeenTold2Stop()
        {
            return mThreadRunning.WaitOne(0, false);
        }

        /// <summary>
        /// Validates the request, then replies HDRD with the validation code, which can be
        /// DISTRIBUTION_LIST_SOME_INVALID_CONTENTS. It then raises FileTransferStarted, reads
        /// FileSize bytes, replies CH once the body is complete, and only then raises
        /// NewFileReceived. It returns false whenever the request is refused or the body is not
        /// fully received.
        /// </summary>
        public bool ProcessFile(string Operation, string CustomerId, string Password, byte destinationType,
            string Destination, string DestinationName, string FileName, uint FileSize, byte[] EncryptionKey,
            byte[] HeaderBytes)
        {
            ClientHandlerLogger.ProcessingFile(Operation, CustomerId, destinationType, Destination, DestinationName,
                FileName, FileSize, EncryptionKey);

            ZdrResponse.ErrorCodes headerErrorCode;

            ZdrResponse ValidateLoginResponse = this.ValidateRequest(CustomerId, Password,
                Operation, destinationType, Destination, out headerErrorCode);

            if (ValidateLoginResponse != null)
            {
                SendResponse(ValidateLoginResponse);
                return false;
            }

            SendResponse(new ZdrResponse(
                ZdrResponse.Responses.HDRD, headerErrorCode));

            if (FileTransferStartedEvent != null)
            {
                FileTransferStartedEvent();
            }

            int cbBytesReceived;

            // ******************************************************
            // Receive the file
            // ******************************************************
            byte[] encryptedFile = ReceiveData((int)FileSize, false, out cbBytesReceived, out headerErrorCode);

            if (encryptedFile == null || headerErrorCode != ZdrResponse.ErrorCodes.NO_ERROR)
            {
                // A timeout with no bytes received gets no reply; any partial body or other
                // failure gets an ERR response.
                if (cbBytesReceived > 0 ||
                    (headerErrorCode != ZdrResponse.ErrorCodes.TIMED_OUT_WAITING_FOR_FULL_FILE &&
                    headerErrorCode != ZdrResponse.ErrorCodes.TIMED_OUT_WAITING_FOR_FULL_HEADER))
                {
                    SendResponse(new ZdrResponse(ZdrResponse.Responses.ERR, headerErrorCode));
                }

                return false;
            }

            SendResponse(new ZdrResponse(ZdrResponse.Responses.CH, ZdrResponse.ErrorCodes.NO_ERROR));

            if (NewFileReceivedEvent != null)
            {
                RealtimeInfo info = new RealtimeInfo();
                info.InfoSource = InfoSourceType.Dun;

                // Only TWL, VTH and VTR set InfoType; any other operation leaves it at its
                // default.
                if (Operation == Operations.TWL.ToString())
                    info.InfoType = InfoType.Twl;
                else if (Operation == Operations.VTH.ToString())
                    info.InfoType = InfoType.Vth;
                else if (Operation == Operations.VTR.ToString())
                    info.InfoType = InfoType.Vtr;

                info.FileData = encryptedFile;
                info.FileName = string.Format(StringResource.ClientHandler_Heartbeat, FileName, Operation);
                info.EncryptionKey = EncryptionKey;
                info.HeaderData = HeaderBytes;
                info.Destination = Destination;

                // Destination codes outside Email, Fax and List leave info.DestinationType at its
                // default.
                switch ((ZdrFileHeader.ReceiverAttributes)destinationType)
                {
                    case ZdrFileHeader.ReceiverAttributes.Email:
                        info.DestinationType = DestinationType.Email;
                        break;
                    case ZdrFileHeader.ReceiverAttributes.Fax:
                        info.DestinationType = DestinationType.Fax;
                        break;
                    case ZdrFileHeader.ReceiverAttributes.List:
                        info.DestinationType = DestinationType.DistributionList;
                        break;
                }

                info.DestinationName = DestinationName;
                info.CustomerId = CustomerId;

                NewFileReceivedEvent(info, CustomerId, Password);
            }

            return true;
        }

        /// <summary>
        /// Validates the credentials and destination as a ping. On success it replies PNG with the
        /// resulting code and returns true; otherwise it sends the PNG_FAIL response from
        /// ValidateRequest and returns false.
        /// </summary>
        public bool ProcessPing(string CustomerId, string Password, byte destinationType, string Destination)
        {
            ClientHandlerLogger.ProcessingPing(CustomerId, destinationType, Destination);

            bool loginValid = false;

            ZdrResponse.ErrorCodes headerErrorCode;

            ZdrResponse ValidateLoginResponse = this.ValidateRequest(CustomerId, Password, oursPNG,
                destinationType, Destination, out headerErrorCode);

            if (ValidateLoginResponse == null)
            {
                ValidateLoginResponse = new ZdrResponse(
                    ZdrResponse.Responses.PNG, headerErrorCode);

                loginValid = true;
            }

            SendResponse(ValidateLoginResponse);

            return loginValid;
        }
        #endregion
    }
    #endregion

}
