/*
 * Collects files to forward from two kinds of sources and turns each one into an Info raised
 * through OnParsedForwardingInfo. The default FileWatcher watches a forwarding directory for
 * "forwarding_info*.xml" files and hands each one to the Parser. When parsing completes, the XML
 * is deleted and the event is raised only if parsing succeeded. Enabled folder monitors report
 * arbitrary files, which are wrapped directly into an Info carrying either a copied quick message
 * or a case template. The installed printer DLL's major version decides which forwarding directory
 * is watched and which one is purged of old files.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;
using NLog;
using Telranor.Utilities;

namespace Telranor.eNet.Messenger.Forwarding
{
    public class ForwardingManager
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private FileWatcher _defaultFileWatcher;
        private Parser _parser;
        private string _newForwardingDirectory;
        private string _legacyForwardingDirectory;
        /// <summary>
        /// Files last written more than this many days ago are removed by DeleteOldForwardingFiles.
        /// </summary>
        private const int NUMBER_OF_DAYS_TO_KEEP_FORWARDING_FILES = 30;

        public delegate void OnParsedForwardingInfoDelegate(Info info);

        public event OnParsedForwardingInfoDelegate OnParsedForwardingInfo;

        public ForwardingManager()
        {
            var dataDirectory = Paths.GetGdAppDataDirectory();

            // The legacy path keeps "e-Net Messenger" as one folder name, while the new path nests
            // "Messenger" under "e-Net". Only the new directory is created here.
            _legacyForwardingDirectory =  Path.Combine(dataDirectory, @"e-Net Messenger\Forwarding");
            _newForwardingDirectory = Path.Combine(dataDirectory, @"e-Net\Messenger\Forwarding");
            
            if (!Directory.Exists(_newForwardingDirectory))
            {
                Directory.CreateDirectory(_newForwardingDirectory);
            }

            _defaultFileWatcher = new FileWatcher("forwarding_info*.xml");
            _defaultFileWatcher.OnDetectedFile += DefaultFileWatcherOnDetectedFile;
            
            _parser = new Parser(_newForwardingDirectory);
           
            _parser.OnParsingCompleted += _parser_OnParsingCompleted;

            // Only monitors enabled at construction get the handler; Start and Stop filter on
            // Enabled again when they run.
            var enabledFolderMonitors = Globals.FolderMonitorSettings.FolderMonitors.Where(fm => fm.Enabled);

            foreach (var folderMonitor in enabledFolderMonitors)
            {
                folderMonitor.OnDetectedFlie += FolderMonitorOnDetectedFile;
            }
        }

        /// <summary>
        /// Called once for each file a folder monitor reports; no parsing happens on this path.
        /// </summary>
        private void FolderMonitorOnDetectedFile(FolderMonitor folderMonitor, string path)
        {
            var forwardingInfo = new Info();
            
            _logger.Log(LogLevel.Info, "Folder monitor '" + folderMonitor.Title + "' detected file: '" + path + "'");

            var quickMessage = Globals.QuickMessageSettings.QuickMessages.FirstOrDefault(qm => qm.Title == folderMonitor.QuickMessageTitle);

            // A matching, enabled quick message takes priority, and the file becomes its
            // attachment, deleted after sending. Otherwise the file itself is forwarded and
            // deleted when done, and a non-empty case template GUID from the monitor makes the
            // Info's ForwardingType Case.
            if (quickMessage != null && quickMessage.Enabled)
            {
                // Copy quick message settings so the original settings doesn't get changed in case this forwarding info gets sent to a case template
                quickMessage = new QuickMessage(quickMessage)
                {
                    AttachmentsString = path
                };
                
                forwardingInfo.QuickMessage = quickMessage;
                forwardingInfo.QuickMessage.DeleteAttachmentsAfterSending = true;
            }
            else
            {
                forwardingInfo.FileToForward = path;
                forwardingInfo.DeleteWhenDone = true;
                forwardingInfo.CaseTemplateGuid = folderMonitor.CaseTemplateGuid;
            }

            if (OnParsedForwardingInfo != null)
            {
                OnParsedForwardingInfo(forwardingInfo);
            }
        }

        public void StartMonitoringFolder()
        {
            var forwardingDirectory = GetForwardingDirectory();

            _logger.Log(LogLevel.Info, "Forwarding directory to be monitored: " + forwardingDirectory);
            // The default ExistingFilesAction is used, so forwarding files already waiting are
            // parsed now. If the directory is missing, the watcher stays off.
            _defaultFileWatcher.Start(forwardingDirectory);

            var enabledFolderMonitors = Globals.FolderMonitorSettings.FolderMonitors.Where(fm => fm.Enabled);

            foreach (var folderMonitor in enabledFolderMonitors)
            {
                _logger.Log(LogLevel.Info, "Directory to be monitored: " + folderMonitor.Path);
                folderMonitor.Start();
            }
        }

        public void StopMonitoringFolder()
        {
            var forwardingDirectory = GetForwardingDirectory();

            _logger.Log(LogLevel.Info, "Forwarding directory to stop monitoring: " + forwardingDirectory);
            _defaultFileWatcher.Stop();

            var enabledFolderMonitors = Globals.FolderMonitorSettings.FolderMonitors.Where(fm => fm.Enabled);

            foreach (var folderMonitor in enabledFolderMonitors)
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
            // The XML file is deleted whatever the outcome, so a file that fails to parse is not
            // picked up again.
            Files.Delete(info.XmlPath);

            if (info.Status == Info.Statuses.Parsed && OnParsedForwardingInfo != null)
            {
                OnParsedForwardingInfo(info);
            }
        }

        private string GetForwardingDirectory()
        {
            return IsGdPrinterDllNewVersion() ? _newForwardingDirectory : _legacyForwardingDirectory;
        }

        /// <summary>
        /// Treats the DLL as new unless it exists and reports a major version below 4. On Windows
        /// XP the "GDPrinter.dll" file in the system x86 directory is checked instead. Example:
        /// version 3.2 selects the legacy directory, while 4.0 or a missing file selects the new
        /// one.
        /// </summary>
        private bool IsGdPrinterDllNewVersion()
        {
            var dll = "GDPrinter7.dll";

            if (Os.GetOs() == Os.OsTypes.WinXP)
            {
                dll = "GDPrinter.dll";
            }

            var path = Path.Combine(Paths.GetSystemX86Directory(), dll);

            if (File.Exists(path))
            {
                var info = FileVersionInfo.GetVersionInfo(path);

                if (info != null && info.FileMajorPart < 4)
                {
                    return false;
                }
            }

            return true;
        }

        public void DeleteOldForwardingFiles()
        {
            try
            {
                var forwardingDirectory = GetForwardingDirectory();

                if (!Directory.Exists(forwardingDirectory))
                {
                    return;
                }

                var directoryInfo = new DirectoryInfo(forwardingDirectory);

                foreach (var fileInfo in directoryInfo.GetFiles())
                {
                    // The age is measured in UTC. A file last written exactly 30 days ago is kept,
                    // and one written 30 days and a minute ago is deleted.
                    if (DateTime.UtcNow - fileInfo.LastWriteTimeUtc <= TimeSpan.FromDays(NUMBER_OF_DAYS_TO_KEEP_FORWARDING_FILES))
                    {
                        continue;
                    }

                    // A failure on one file is logged and the loop moves on; the outer catch
                    // covers failures while listing the directory.
                    try
                    {
                        _logger.Info("Deleting old forwarding file: " + fileInfo.Name);
                        fileInfo.Delete();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e, "Error deleting old forwarding file " + fileInfo.Name);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error deleting old forwarding files");
            }
        }
    }
}
