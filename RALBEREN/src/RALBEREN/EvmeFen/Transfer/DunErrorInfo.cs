/*
 * Bundles the details of a failure into one object that client handlers pass to the server's
 * DunError event: the exception, the protocol response to report, the socket and its error code,
 * and a description. Any of these may be left null or default by the caller.
 */
using System;
using System.Net.Sockets;

namespace RALBEREN.EvmeFen.Transfer
{
    public class DunErrorInfo : IDunErrorInfo
    {
        private Exception ex;
        private ZdrResponse response;
        private Socket socket;
        private SocketError socketError;
        private string description;   

        public DunErrorInfo(Exception ex,
                            ZdrResponse response,
                            Socket socket,
                            SocketError socketError,
                            string description)
        {
            this.ex = ex;
            this.response = response;
            this.socket = socket;
            this.socketError = socketError;
            this.description = description;
        }

        /// <summary>
        /// Builds the response itself as an ERR response carrying the given error code, so callers
        /// that only know the code need not construct one.
        /// </summary>
        public DunErrorInfo(Exception ex,
                            ZdrResponse.ErrorCodes responseError,
                            Socket socket,
                            SocketError socketError,
                            string description)
        {
            this.ex = ex;
            this.response = new ZdrResponse(ZdrResponse.Responses.ERR, responseError);
            this.socket = socket;
            this.socketError = socketError;
            this.description = description;
        }

        ~DunErrorInfo()
        {
        }

        /// <summary>
        /// Every property has a public setter, so any handler that receives the object can change
        /// what later handlers see.
        /// </summary>
        public Exception Ex
        {
            get { return this.ex; }
            set { this.ex = value; }
        }

        public ZdrResponse Response
        {
            get { return this.response; }
            set { this.response = value; }
        }

        public Socket Socket
        {
            get { return this.socket; }
            set { this.socket = value; }
        }

        public SocketError SocketError
        {
            get { return this.socketError; }
            set { this.socketError = value; }
        }

        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }
    }
}
