/*
 * Builds folder paths for the program's shared data and install locations. Each application-data
 * path starts from the machine-wide common application-data folder plus one fixed vendor folder
 * name, with the messenger, attachments and downloads folders nested below it. The program-files
 * and system lookups prefer the 32-bit folder and fall back to the native one. These methods only
 * combine strings and never create or check a folder.
 */
using System;
using System.IO;

namespace Telranor.Utilities
{
    public static class Paths
    {
        public const string GENERAL_DEVICES_DIRECTORY_NAME = "Contoso Instruments";

        public static string GetGdAppDataDirectory()
        {
            return Path.Combine(GetAppDataDirectory(), GENERAL_DEVICES_DIRECTORY_NAME);
        }
        public static string GetGdProgramFilesDirectory()
        {
            return Path.Combine(GetProgramFilesDirectory(), GENERAL_DEVICES_DIRECTORY_NAME);
        }

        /// <summary>
        /// Returns exactly what GetGdAppDataDirectory returns.
        /// </summary>
        public static string GetGDAppDataPath()
        {
            return GetGdAppDataDirectory();
        }
        /// <summary>
        /// The program's messenger folder: e-Net\Messenger under the shared application-data folder.
        /// </summary>
        public static string GetMessengerPath()
        {
            return Path.Combine(GetGdAppDataDirectory(), "e-Net", "Messenger");
        }
        public static string GetAttachmentsPath()
        {
            // The result ends in e-Net\Messenger\Attachments under the vendor folder.
            return Path.Combine(GetMessengerPath(), "Attachments");
        }
        public static string GetDownloadsPath()
        {
            return Path.Combine(GetMessengerPath(), "Downloads");
        }

        public static string GetAppDataDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
        public static string GetProgramFilesDirectory()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            // GetFolderPath returns an empty string when the system has no such folder, so the
            // native Program Files folder is used instead.
            if (String.IsNullOrEmpty(path))
                path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            return path;
        }
        public static string GetSystemX86Directory()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);
            // Falls back to the native system folder when no 32-bit system folder is reported.
            if (String.IsNullOrEmpty(path))
                path = Environment.GetFolderPath(Environment.SpecialFolder.System);
            return path;
        }
    }
}
