/*
 * Turns files that appear in watched folders into forwarding Info objects and raises them through
 * OnParsedForwardingInfo. Files matching forwarding_info*.xml in the forwarding directory go to
 * the parser. When parsing completes, the XML is deleted and the result is raised only if its
 * status is Parsed. Files seen by enabled folder monitors skip parsing: each becomes an Info
 * holding either a quick message with the file as its attachment, or the bare file to forward. The
 * constructor wires all handlers, and StartMonitoringFolder and StopMonitoringFolder then start
 * and stop the watcher and the monitors.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Telranor.Utilities;
using NLog;

namespace Telranor.eNet.Messenger.Forwarding
{
    class Manager
    {
        private FileWatcher _defaultFileWatcher;
        private Parser _parser;
        /// <summary>
        /// Of the two candidate directories, only the new one is created here and passed to the
        /// parser; GetForwardingDirectory decides which one the watcher watches.
        /// </summary>
        private string _newForwardingDirectory;
        private string _legacyForwardingDirectory;

        public delegate void OnParsedForwardingInfoDelegate(Info info);

        public event OnParsedForwardingInfoDelegate OnParsedForwardingInfo;

        public Manager()
        {
            var gdAppDataDir = Paths.GetGdAppDataDirectory();
            _legacyForwardingDirectory = Path.Combine(gdAppDataDir, @"e-Net Messenger\Forwarding");

            _newForwardingDirectory = Path.Combine(gdAppDataDir, @"e-Net\Messenger\Forwarding");
            if (!Directory.Exists(_newForwardingDirectory))
            {
                Directory.CreateDirectory(_newForwardingDirectory);
            }

            _defaultFileWatcher = new FileWatcher("forwarding_info*.xml");
            _defaultFileWatcher.OnDetectedFile += DefaultFileWatcherOnDetectedFile;
            _parser = new Parser(_newForwardingDirectory);
            _parser.OnParsingCompleted += _parser_OnParsingCompleted;

            // Only monitors enabled at construction time get the handler, while Start and Stop
            // re-filter the list at call time.
            foreach (var folderMonitor in Globals.FolderMonitorSettings.FolderMonitors.Where(fm => fm.Enabled))
            {
                folderMonitor.OnDetectedFlie += FolderMonitorOnDetectedFlie;
            }
        }

        private void FolderMonitorOnDetectedFlie(FolderMonitor folderMonitor, string path)
        {
            var info = new Info();

            // Matching is by title, and the first match wins; if no entry matches or it is
            // disabled, the file is forwarded as-is and flagged for deletion.
            var quickMessage = Globals.QuickMessageSettings.QuickMessages.FirstOrDefault(qm => qm.Title == folderMonitor.QuickMessageTitle);
            if (quickMessage != null && quickMessage.Enabled)
            {
                // The path and the delete flag are set on a newly built QuickMessage, never on the
                // settings entry itself.
                quickMessage = new QuickMessage(quickMessage);
                quickMessage.AttachmentsString = path;
                info.QuickMessage = quickMessage;

                info.QuickMessage.DeleteAttachmentsAfterSending = true;
            }
            else
            {
                info.FileToForward = path;
                info.DeleteWhenDone = true;
            }

            // With no subscribers, the Info is dropped.
            if (OnParsedForwardingInfo != null)
            {
                OnParsedForwardingInfo(info);
            }
        }

        public void StartMonitoringFolder()
        {
            var forwardingDir = GetForwardingDirectory();
            _logger.Log(LogLevel.Info, "Forwarding directory to be monitored: " + forwardingDir);
            _defaultFileWatcher.Start(forwardingDir, ExistingFilesAction.Detect);

            foreach (var folderMonitor in Globals.FolderMonitorSettings.FolderMonitors.Where(fm => fm.Enabled))
            {
                _logger.Log(LogLevel.Info, "Directory to be monitored: " + folderMonitor.Path);
                folderMonitor.Start();
            }
        }

        public void StopMonitoringFolder()
        {
            // The directory is only logged here; Stop takes no path.
            var forwardingDir = GetForwardingDirectory();
            _logger.Log(LogLevel.Info, "Forwarding directory to stop monitoring: " + forwardingDir);
            _defaultFileWatcher.Stop();

            foreach (var folderMonitor in Globals.FolderMonitorSettings.FolderMonitors.Where(fm => fm.Enabled))
            {
                _logger.Log(LogLevel.Info, "Directory to stop monitoring: " + folderMonitor.Path);
                folderMonitor.Stop();
            }
        }

        private void DefaultFileWatcherOnDetectedFile(string path)
        {
            _logger.Log(LogLevel.Info, "Detected forwarding info file: " + path);
            Parse(path);
        }

        public void Parse(string path)
        {
            _parser.StartParsing(path);
        }

        private void _parser_OnParsingCompleted(Info info)
        {
            // The XML is deleted whatever the parse status, and only Parsed results reach
            // subscribers.
            Files.Delete(info.XmlPath);
            if (info.Status == Info.Statuses.Parsed && OnParsedForwardingInfo != null)
            {
                OnParsedForwardingInfo(info);
            }
        }

        private string GetForwardingDirectory()
        {
            if (IsGdPrinterDllNewVersion())
            {
                return _newForwardingDirectory;
            }
            return _legacyForwardingDirectory;
        }

        /// <summary>
        /// Returns false only if the DLL exists, has version info and its major version is below 4,
        /// so version 3.x selects the legacy directory. A missing DLL counts as new. On Windows XP
        /// GDPrinter.dll is checked, otherwise GDPrinter7.dll, both in the x86 system directory.
        /// </summary>
        private bool IsGdPrinterDllNewVersion()
        {
            var dll = "GDPrinter7.dll";
            if (Os.GetOs() == Os.OsTypes.WinXP)
            {
                dll = "GDPrinter.dll";
            }

            var dllPath = Path.Combine(Paths.GetSystemX86Directory(), dll);
            if (File.Exists(dllPath))
            {
                var gdPrinterDllVersionInfo = FileVersionInfo.GetVersionInfo(dllPath);
                if (gdPrinterDllVersionInfo != null && gdPrinterDllVersionInfo.FileMajorPart < 4)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A static logger shared by every Manager instance.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();
    }
}
