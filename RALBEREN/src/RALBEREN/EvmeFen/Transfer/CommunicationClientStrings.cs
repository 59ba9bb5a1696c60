// Written for this build: the log texts of CommunicationClient were missing.
namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// Log texts of the communication client.
    /// </summary>
    internal static class CommunicationClientStrings
    {
        /// <summary>
        /// {0} the client type, {1} the time, {2} the entry.
        /// </summary>
        public const string LogEntry = "{0} {1:yyyy-MM-dd HH:mm:ss.fff}: {2}";

        /// <summary>
        /// {0} the exception.
        /// </summary>
        public const string Error = "Error: {0}";

        /// <summary>
        /// {0} the exception.
        /// </summary>
        public const string CloseBTConnection = "Closing the Bluetooth connection failed: {0}";
    }
}
