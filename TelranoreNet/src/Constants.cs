/*
 * Gathers shared literals: directory and database file names, text markers, and the ids and
 * display names of the SMS, email and SIP destinations.
 */
namespace Telranor.eNet
{
    public static class Constants
    {
        public const string APPLICATION_DIRECTORY_NAME = "e-Net";
        public const string LOG_DIRECTORY_NAME = "Logs";
        public const string MESSENGER_DIRECTORY_NAME = "Messenger";
        public const string MESSENGER_ATTACHMENTS_DIRECTORY_NAME = "Attachments";
        public const string MESSENGER_DOWNLOADS_DIRECTORY_NAME = "Downloads";
        public const string MESSENGER_TEMP_DIRECTORY_NAME = "Temp";
        public const string MESSENGER_VIDEO_DIRECTORY_NAME = "Video";
        public const string MESSENGER_AUDIO_DIRECTORY_NAME = "Audio";
        public const string MESSAGE_DATABASE_FILE_NAME = "MessageDatabase.sqlite";
        public const string SETTINGS_DIRECTORY_NAME = "Settings";
        public const string SOUNDS_DIRECTORY_NAME = "Sounds";
        public const string UPDATES_DIRECTORY_NAME = "Updates";
        public const string WORKFLOW_DIRECTORY_NAME = "Workflow";
        public const string WORKFLOW_DATABASE_FILE_NAME = "Workflow.sqlite";
        public const string DECRYPTION_ERROR = "decryption_failed!";
        public const string ARRIVED_CHECK_MARK = "✔";
        /// <summary>
        /// The three destination ids are negative, which keeps them apart from positive ids; there
        /// is no -1002 among them.
        /// </summary>
        public const int SMS_DESTINATION_ID = -1000;
        public const int EMAIL_DESTINATION_ID = -1001;
        public const int SIP_DESTINATION_ID = -1003;
        public const string SMS_DESTINATION_NAME = "SMS Destination";
        public const string EMAIL_DESTINATION_NAME = "Email Destination";
        public const string SIP_DESTINATION_NAME = "SIP Destination";
        /// <summary>
        /// A composite format string with one placeholder: string.Format(DONT_ASK_CODE_AGAIN_TEXT,
        /// "30 days") gives "Don't ask for code again for 30 days on this device".
        /// </summary>
        public const string DONT_ASK_CODE_AGAIN_TEXT = "Don't ask for code again for {0} on this device";
    }
}
