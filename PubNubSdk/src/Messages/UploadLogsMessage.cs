/*
 * Log upload request with flags for also including the database and the settings.
 */
namespace PubNubSdk.Messages
{
    public class UploadLogsMessage : Message
    {
        public UploadLogsMessage()
        {
            Type = MessageType.UploadLogs;
        }

        public bool IncludeDatabase { get; set; }
        public bool IncludeSettings { get; set; }
    }
}
