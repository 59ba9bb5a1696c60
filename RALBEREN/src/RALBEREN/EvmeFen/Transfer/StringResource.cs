// Written for this build: the texts of ClientHandler were missing.
namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// Texts of the dial-up client handler.
    /// </summary>
    internal static class StringResource
    {
        public const string ClientHandler_Start_Socket_cannot_be_null_ = "Socket cannot be null.";
        public const string ClientHandler_receiveFileUsingThreadEvent_EndReceive_call_failed_ = "EndReceive call failed.";
        public const string ClientHandler_receiveFileUsingThreadEvent_Client_disconnected__0__at__1_ = "Client disconnected {0} at {1}";
        public const string ClientHandler_receiveFileUsingThreadEvent_Timed_out_waiting_for_data_start_at_ = "Timed out waiting for data, start at ";

        /// <summary>
        /// The name of a received file: {0} the file name the device sent, {1} the operation.
        /// </summary>
        public const string ClientHandler_Heartbeat = "{0}.{1}";
    }
}
