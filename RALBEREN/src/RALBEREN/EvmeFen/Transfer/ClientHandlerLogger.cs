/*
 * Turns client-handler events on a socket connection into formatted text and passes it to the Log
 * method inherited from DunLogger, with a fixed level for each kind of event. Every method is
 * static and puts all of its work inside a try block whose catch discards any exception. As a
 * result, a null socket, a closed socket whose endpoint getters throw, or a failing log call loses
 * only that one message and never reaches the caller. The methods that report exceptions call
 * themselves on InnerException, so a chain of nested exceptions is written as one line per level,
 * outermost first.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// Holds no state; the constructor exists, but every member is static and is called through the
    /// type name.
    /// </summary>
    public class ClientHandlerLogger : DunLogger
    {
        public ClientHandlerLogger() { }

        public static void Starting(Socket socket)
        {
            try
            {
                // LocalEndPoint and RemoteEndPoint are read inside the try, so if they throw on an
                // already closed socket, this line is skipped without any trace.
                Log(Level.INFO, (string.Format("(Local: {0}, Remote {1}) Starting client handler", socket.LocalEndPoint, socket.RemoteEndPoint)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void ThreadStarted(Socket socket)
        {
            try
            {
                Log(Level.INFO, (string.Format("(Local: {0}, Remote {1}) Client thread started", socket.LocalEndPoint, socket.RemoteEndPoint)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void ClientDisconnected(Socket socket)
        {
            try
            {
                Log(Level.INFO, (string.Format("(Local: {0}, Remote {1}) Client has disconnected", socket.LocalEndPoint, socket.RemoteEndPoint)));
            }
            catch (System.Exception) 
            {
            }
        }

        /// <summary>
        /// Takes no socket, so the message cannot name the endpoints of the connection being
        /// closed.
        /// </summary>
        public static void ProcessHeaderFailed()
        {
            try
            {
                Log(Level.DEBUG, "Invalid header received, closing connection");
            }
            catch (System.Exception) 
            {
            }
        }

        public static void LeavingThreadProc()
        {
            try
            {
                Log(Level.INFO, "Exiting thread");
            }
            catch (System.Exception) 
            {
            }
        }

        public static void ReceiveCallbackBytesReceived(int NumBytes, Socket socket)
        {
            try
            {
                // Placeholders are out of argument order: {1} and {2} are the local and remote
                // endpoints and {0} is the count, so 512 bytes gives "(local => remote) 512 Bytes
                // received".
                Log(Level.DEBUG, (string.Format("({1} => {2}) {0} Bytes received", NumBytes, socket.LocalEndPoint, socket.RemoteEndPoint)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void ReceiveSocketError(string SocketError, Socket socket)
        {
            try
            {
                // The socket error arrives as text, so the caller formats the code itself; the
                // next method differs from this one only in the wording of the message.
                Log(Level.ERROR, (string.Format("({1} => {2}) Socket error in ReceiveCallback {0}", SocketError, socket.LocalEndPoint, socket.RemoteEndPoint)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void ReceiveCallbackSocketError(string SocketError, Socket socket)
        {
            try
            {
                Log(Level.ERROR, (string.Format("({1} => {2}) Socket Error in ReceiveCallback: {0}", SocketError, socket.LocalEndPoint, socket.RemoteEndPoint)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void StartingReceive(int NumBytes, bool IsHeader, Socket socket)
        {
            try
            {
                // Four values exceed the three-argument overloads of string.Format, hence the
                // object array; NumBytes 16 with IsHeader true gives "Starting Receive for 16
                // Bytes of Header".
                Log(Level.INFO, (string.Format("({1} => {2}) Starting Receive for {3} Bytes of {0}", new object[] { IsHeader ? "Header" : "Content", socket.LocalEndPoint, socket.RemoteEndPoint, NumBytes })));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void BytesReceivedBytesRemaining(int NumBytesReceived, int NumBytesRemaining)
        {
            try
            {
                // Carries no endpoint, so lines from several connections cannot be told apart
                // here; 100 received with 400 remaining reads "Received 100 Bytes, 400 Bytes
                // Remaining".
                Log(Level.DEBUG, (string.Format("Received {0} Bytes, {1} Bytes Remaining", NumBytesReceived, NumBytesRemaining)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void Constructed(int timeout_sec)
        {
            try
            {
                Log(Level.DEBUG, (string.Format("ClientHandler Constructed ({0} second timeout)", timeout_sec)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void Destroyed()
        {
            try
            {
                Log(Level.DEBUG, "ClientHandler Destroyed");
            }
            catch (System.Exception) 
            {
            }
        }

        public static void ThreadStartFailure(Socket socket, Exception ex)
        {
            try
            {
                // Each level writes one ERROR line with message and stack trace. If a line fails,
                // the catch below ends the recursion and deeper inner exceptions go unlogged.
                Log(Level.ERROR, (string.Format("(Local: {0}, Remote {1}) Exception Starting Client Thread: {2} {3}", new object[] { socket.LocalEndPoint, socket.RemoteEndPoint, ex.Message, ex.StackTrace })));
                // A chain of three nested exceptions produces three calls and three lines, ending
                // at the exception whose InnerException is null.
                if (ex.InnerException != null)
                {
                    ThreadStartFailure(socket, ex.InnerException);
                }
            }
            catch (System.Exception) 
            {
            }
        }

        public static void ThreadProcFailure(Socket socket, Exception ex)
        {
            try
            {
                // Same recursion as ThreadStartFailure, but for exceptions raised while the client
                // thread runs rather than while it starts.
                Log(Level.ERROR, (string.Format("(Local: {0}, Remote {1}) Exception in Client Thread: {2} {3}", new object[] { socket.LocalEndPoint, socket.RemoteEndPoint, ex.Message, ex.StackTrace })));
                if (ex.InnerException != null)
                {
                    ThreadProcFailure(socket, ex.InnerException);
                }
            }
            catch (System.Exception) 
            {
            }
        }

        public static void ReceiveTimedOut(Socket socket, int BytesReceived, int BytesExpected, bool ReceivingHeader)
        {
            try
            {
                // With BytesReceived 200, BytesExpected 1024 and ReceivingHeader false, this reads
                // "Receive of Content Bytes Timed-Out (200 of 1024 Bytes Received)".
                Log(Level.WARN, (string.Format("Receive of {0} Bytes Timed-Out ({1} of {2} Bytes Received) (Local: {3}, Remote: {4})", new object[] { ReceivingHeader ? "Header" : "Content", BytesReceived, BytesExpected, socket.LocalEndPoint, socket.RemoteEndPoint })));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void SendResponseCallbackError(Socket socket, SocketError error)
        {
            try
            {
                // ToString on the SocketError enum gives the member name, e.g. "ConnectionReset".
                // The text announces a shutdown, but this method does not touch the socket.
                Log(Level.WARN, (string.Format("SendResponseCallback finished with socket error {0}.  Shutting down socket (Local {1}, Remote {2})", error.ToString(), socket.LocalEndPoint, socket.RemoteEndPoint)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void BeginSendError(Socket socket, SocketError error)
        {
            try
            {
                Log(Level.WARN, (string.Format("BeginSend finished with socket error {0}.  Shutting down socket (Local {1}, Remote {2})", error.ToString(), socket.LocalEndPoint, socket.RemoteEndPoint)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void HandlerNullInReceiveCallback()
        {
            try
            {
                // With an empty argument array and no placeholders, string.Format returns the text
                // unchanged.
                Log(Level.INFO, (string.Format("ClientHandler is null in ReceiveCallback", new object[0])));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void HandlerStoppedInReceiveCallback(Socket socket)
        {
            try
            {
                Log(Level.INFO, (string.Format("ClientHandler is stopped in ReceiveCallback (Local {0}, Remote {1}", socket.LocalEndPoint, socket.RemoteEndPoint)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void ReceiveCallbackError(Socket socket, Exception ex)
        {
            try
            {
                // Writes only the exception's Message, without the stack trace or inner exceptions
                // that the failure methods above include.
                Log(Level.ERROR, (string.Format("(Local {0}, Remote {1}) Exception in ReceiveCallback {2}", socket.LocalEndPoint, socket.RemoteEndPoint, ex.Message)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void SendingResponse(Socket socket, ZdrResponse response)
        {
            try
            {
                // A null response throws inside the try, so no line is written; Response and
                // ErrorCode appear through their ToString values.
                Log(Level.INFO, (string.Format("Sending response: {0}  Error: {1} (Local {2}, Remote {3})", new object[] { response.Response.ToString(), response.ErrorCode.ToString(), socket.LocalEndPoint, socket.RemoteEndPoint })));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void SendTimedOut(Socket socket, int NumBytes)
        {
            try
            {
                Log(Level.WARN, (string.Format("Send of {0} Bytes Timed-Out (Local: {1}, Remote: {2})", NumBytes, socket.LocalEndPoint, socket.RemoteEndPoint)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void UnsupportedOperation(string Operation, string Customer)
        {
            try
            {
                Log(Level.WARN, (string.Format("File Operation Type {0} from Customer {1} is not supported by this server version", Operation, Customer)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void UnsupportedDestinationType(byte DestinationType, string Customer)
        {
            try
            {
                // A zero byte is replaced by the code of the character '0'. Because the value is
                // formatted as a number here and not cast to char, a zero input appears in the
                // text as 48.
                if (DestinationType == 0) DestinationType = (byte)'0';
                Log(Level.WARN, (string.Format("Destination Type {0} from Customer {1} is not supported by this server version", DestinationType, Customer)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void LogonFailed(string Customer)
        {
            try
            {
                Log(Level.WARN, (string.Format("Customer {0} is invalid or not allowed", Customer)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void ProcessingFile(string Operation, string Customer, byte DestinationType, string Destination, string DestinationName, string FileName, UInt32 FileSize, byte[] EncryptionKey)
        {
            try
            {
                // The byte is cast to char in the format call below, so this turns zero into a
                // visible "0" instead of a control character; byte 70 would print as "F".
                if (DestinationType == 0) DestinationType = (byte)'0';
                // Null and empty destinations both print as "[none]", so the two cannot be told
                // apart in the log.
                if (Destination == null || Destination == string.Empty) Destination = "[none]";
                // Customer is argument {0} but appears after the operation in the text; FileSize
                // prints as an unsigned 32-bit number.
                Log(Level.INFO, (string.Format("Processing {1} Request from Customer {0}, Destination Type {2}, Destination {3}, DestinationName {4}, File Name {5}, File Size {6}", new object[] { Customer, Operation, (char)DestinationType, Destination, DestinationName, FileName, FileSize })));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void ProcessingPing(string Customer, byte DestinationType, string Destination)
        {
            try
            {
                // Applies the same zero-to-'0' and empty-to-"[none]" normalization as
                // ProcessingFile before formatting.
                if (DestinationType == 0) DestinationType = (byte)'0';
                if (Destination == null || Destination == string.Empty) Destination = "[none]";
                Log(Level.INFO, (string.Format("Processing Ping: Customer {0}, dest type: {1}, dest type: {2}", Customer, (char)DestinationType, Destination)));
            }
            catch (System.Exception) 
            {
            }
        }

        public static void DistributionListFailure(string FailedMethod, string Customer, string ListName, Exception ex)
        {
            try
            {
                // Logs only the exception's Message and then recurses on InnerException with the
                // same method, customer and list name, one ERROR line per level.
                Log(Level.ERROR, (string.Format("{0}: Exception in ClientHandlerLogger.DistributionListFailure: {1} {2} {3}", new object[] { Customer, ListName, FailedMethod, ex.Message })));
                if (ex.InnerException != null)
                {
                    DistributionListFailure(FailedMethod, Customer, ListName, ex.InnerException);
                }
            }
            catch (System.Exception) 
            {
            }
        }
    }
}
