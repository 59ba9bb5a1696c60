/*
 * Writes DunServer lifecycle, connection and event-routing messages through the Log method
 * inherited from DunLogger. Every method is static and runs inside a try whose catch discards any
 * exception. A null argument or an endpoint getter that throws therefore drops that message
 * instead of disturbing the server. Failure methods write the exception's message and stack trace,
 * then recurse on InnerException so each nested exception gets its own line. The chosen levels
 * separate routine events (DEBUG, INFO), missing event subscribers and accept errors (ERROR),
 * option failures (WARN), and a listener that cannot queue another accept (FATAL).
 */
using System;
using System.Net.Sockets;

namespace RALBEREN.EvmeFen.Transfer
{
    public class DunServerLogger : DunLogger
    {
        public DunServerLogger() {}

        public static void Connected(Socket socket)
        {
            try
            {
                // Called right after EndAcceptSocket, so both endpoints are normally available; a
                // throwing getter only drops this line.
                Log(Level.INFO, (string.Format("(Local {0}, Remote {1}) Connected", socket.LocalEndPoint, socket.RemoteEndPoint)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void Starting(int port)
        {
            try
            {
                Log(Level.INFO, (string.Format("DunServer starting on port {0}", port)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void Stopping(int port)
        {
            try
            {
                Log(Level.INFO, (string.Format("DunServer stopping on port {0}", port)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void Started(TcpListener listener)
        {
            try
            {
                // After listener.Start the LocalEndpoint holds the bound address, so a server
                // created with port 0 logs the port actually assigned.
                Log(Level.INFO, (string.Format("DunServer started on {0}", listener.LocalEndpoint.ToString())));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void Stopped(int port)
        {
            try
            {
                Log(Level.INFO, (string.Format("DunServer stopped on port {0}", port)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void Constructed(DunServer server)
        {
            try
            {
                // Reads back through the public properties, so the server must have its fields
                // assigned before this runs.
                Log(Level.DEBUG, (string.Format("Constructed on port {0} ({1} second timeout)", server.Port, server.TimeoutInSeconds)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void Destroyed(DunServer server)
        {
            try
            {
                // Called from the server's finalizer, where the try keeps a logging failure inside
                // this method.
                Log(Level.DEBUG, (string.Format("Destroyed (port {0})", server.Port)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void FileTransferStarted()
        {
            try
            {
                // An empty argument array with no placeholders leaves the text unchanged.
                Log(Level.DEBUG, (string.Format("FileTransferStarted", new object[0])));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void NoFileTransferStartedHandlerSpecified()
        {
            try
            {
                Log(Level.ERROR, "No file transfer started handler has been specified!");
            }
            catch (System.Exception) 
            {
            }
        }

        public static void NewFileReceived(RealtimeInfo info)
        {
            try
            {
                // A null info throws inside the try and no line is written; the four fields print
                // through their ToString values.
                Log(Level.DEBUG, (string.Format("new file received, {0}, InfoType: {1}, DestinationType: {2}, Destination {3}", new object[] { info.FileName, info.InfoType, info.DestinationType, info.Destination })));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void NoFileHandlerSpecified()
        {
            try
            {
                Log(Level.ERROR, "No new file handler has been specified!");
            }
            catch (System.Exception) 
            {
            }
        }

        public static void DunError(DunErrorInfo error)
        {
            try
            {
                // Logged at DEBUG although it reports an error. A null Response or Socket throws
                // while building the text, so that error produces no line at all.
                Log(Level.DEBUG, (String.Format("DunError: {0} {1} ({2}) (Local {3}) - {4}: {5}", new object[] { error.Ex, error.Response.Response, error.Response.ErrorCode, error.Socket.LocalEndPoint, error.SocketError, error.Description })));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void NoDunErrorHandlerSpecified()
        {
            try
            {
                Log(Level.ERROR, "No dun error handler has been specified!");
            }
            catch (System.Exception) 
            {
            }
        }

        public static void GetCustomerIdStatus(string CustomerId)
        {
            try
            {
                // Only the customer id is written; the software key that the server also receives
                // is not.
                Log(Level.DEBUG, (String.Format("GetCustomerIdStatus: {0}", CustomerId)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void NoGetCustomerIdStatusHandlerSpecified()
        {
            try
            {
                Log(Level.ERROR, "No get customer id status handler has been specified!");
            }
            catch (System.Exception) 
            {
            }
        }

        public static void GetDistributionListStatus(string CustomerId, string ListName)
        {
            try
            {
                // Logs the customer id and list name; the software key is not written.
                Log(Level.DEBUG, (String.Format("GetDistributionListStatus: {0} {1}", CustomerId, ListName)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void NoGetDistributionListStatusHandlerSpecified()
        {
            try
            {
                Log(Level.ERROR, "No get distribution list status handler has been specified!");
            }
            catch (System.Exception) 
            {
            }
        }

        public static void AcceptingNewConnection(TcpListener listener)
        {
            try
            {
                // Logged before EndAcceptSocket runs, so this line appears even for accepts that
                // then fail.
                Log(Level.INFO, (String.Format("AcceptSocketCallback: Accepting new connection ({0})", listener.LocalEndpoint)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void ListeningAgain(int port)
        {
            try
            {
                Log(Level.DEBUG, (String.Format("AcceptSocketCallback: Successfully listening again for port {0}", port)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void StopFailure(System.Exception ex)
        {
            try
            {
                // Writes message and stack trace; the recursive call below adds one line per
                // nested InnerException, stopping at the first one that is null.
                Log(Level.ERROR, (string.Format("Exception in DunServer::Stop: {0} {1}", ex.Message, ex.StackTrace)));
                if (ex.InnerException != null)
                {
                    StopFailure(ex.InnerException);
                }
            }
            catch (System.Exception) 
            {
            }
        }

        public static void StartFailure(System.Exception ex)
        {
            try
            {
                // Same pattern as StopFailure; DunServer.Start rethrows after this, so the caller
                // also receives the exception.
                Log(Level.ERROR, (string.Format("Exception in DunServer::Start: {0} {1}", ex.Message, ex.StackTrace)));
                if (ex.InnerException != null)
                {
                    StartFailure(ex.InnerException);
                }
            }
            catch (System.Exception) 
            {
            }
        }

        public static void AcceptSocketConnectionFailure(System.Exception ex)
        {
            try
            {
                // Shares its text prefix with the two methods that follow; only this one and
                // StartClientHandlerFailure log at ERROR.
                Log(Level.ERROR, (string.Format("Exception in AcceptSocketCallback: {0} {1}", ex.Message, ex.StackTrace)));
                if (ex.InnerException != null)
                {
                    AcceptSocketConnectionFailure(ex.InnerException);
                }
            }
            catch (System.Exception) 
            {
            }
        }

        public static void SetSocketParametersFailure(System.Exception ex)
        {
            try
            {
                // Logged at WARN, the only thing that tells an option-setting failure apart from
                // the same text written by its neighbours.
                Log(Level.WARN, (string.Format("Exception in AcceptSocketCallback: {0} {1}", ex.Message, ex.StackTrace)));
                if (ex.InnerException != null)
                {
                    SetSocketParametersFailure(ex.InnerException);
                }
            }
            catch (System.Exception) 
            {
            }
        }

        public static void StartClientHandlerFailure(System.Exception ex)
        {
            try
            {
                // Recurses through InnerException like the other failure methods, one ERROR line
                // per level.
                Log(Level.ERROR, (string.Format("Exception in AcceptSocketCallback: {0} {1}", ex.Message, ex.StackTrace)));
                if (ex.InnerException != null)
                {
                    StartClientHandlerFailure(ex.InnerException);
                }
            }
            catch (System.Exception) 
            {
            }
        }

        public static void BeginAcceptSocketFailure(int port, System.Exception ex)
        {
            try
            {
                // FATAL because the listener can no longer queue an accept; the port prints before
                // the colon, followed by the message and stack trace.
                Log(Level.FATAL, (string.Format("Fatal Exception in AcceptSocketCallback: Can't re-open listener on port {0}:{1} {2}", port, ex.Message, ex.StackTrace)));
                if (ex.InnerException != null)
                {
                    BeginAcceptSocketFailure(port, ex.InnerException);
                }
            }
            catch (System.Exception) 
            {
            }
        }
    }
}
