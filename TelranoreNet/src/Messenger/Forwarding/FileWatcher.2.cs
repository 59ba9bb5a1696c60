/*
 * Watches one directory for newly created files matching a search pattern and reports each
 * finished file through OnDetectedFile. Start can first report or delete files already present,
 * then enables the FileSystemWatcher's Created events. For each creation, OnFileCreated drops
 * repeat events for the same path within five seconds and polls the file size until it stops
 * growing. It then deletes files whose extension is listed in IgnoreAndDeleteExtensions, or raises
 * the event on the application dispatcher. The last detected path and time are kept between events
 * to drive the duplicate check.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using NLog;
using Application = System.Windows.Application;
using Path = System.IO.Path;

namespace Telranor.eNet.Messenger.Forwarding
{
    public class FileWatcher
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly FileSystemWatcher _watcher;
        private readonly string _searchPattern;
        /// <summary>
        /// Together with _lastDetectionTime, this holds only the most recent detection, so a repeat
        /// is suppressed only when no other file was detected in between.
        /// </summary>
        private string _lastDetectedFilePath;
        private DateTime _lastDetectionTime = DateTime.MinValue;
        
        private const int IGNORE_DUPLICATE_DETECTION_TIME_IN_SECONDS = 5;
        private const int TIME_TO_WAIT_FOR_FILE_TO_FINISH_BEING_WRITTEN_TO_IN_SECONDS = 60;
        private const int CHECK_FILE_SIZE_INTERVAL_IN_MILLISECONDS = 1000; // 1 second

        public delegate void OnDetectedFileHandler(string path);
        public event OnDetectedFileHandler OnDetectedFile;
        /// <summary>
        /// Extensions may be separated by semicolons, commas, spaces, pipes, tabs or line breaks;
        /// an empty string ignores nothing.
        /// </summary>
        public string IgnoreAndDeleteExtensions = "";

        public FileWatcher(string searchPattern = "*.*")
        {
            _searchPattern = searchPattern;
            _watcher = new FileSystemWatcher();

            _watcher.Filter = searchPattern;
            _watcher.Created += OnFileCreated;
        }

        /// <summary>
        /// Returns false without touching the watcher when the directory does not exist. Existing
        /// files are handled before events are enabled, and any other ExistingFilesAction value
        /// leaves existing files alone.
        /// </summary>
        public bool Start(string path, ExistingFilesAction existingFilesAction = ExistingFilesAction.Detect)
        {
            if (!Directory.Exists(path))
            {
                return false;
            }
            
            switch(existingFilesAction)
            {
                case ExistingFilesAction.Detect:
                    DetectExistingFiles(path);
                    break;
                case ExistingFilesAction.Delete:
                    Utilities.Files.ClearDirectory(path);
                    break;
            }
            
            _watcher.Path = path;
            _watcher.EnableRaisingEvents = true;
            return true;
        }

        public void Stop()
        {
            _watcher.EnableRaisingEvents = false;
        }

        /// <summary>
        /// This is async void because it is an event handler. It runs once for each Created event
        /// and may wait up to about a minute while the file is still being written.
        /// </summary>
        private async void OnFileCreated(object sender, FileSystemEventArgs e)
        {
            _logger.Info($"FileSystemWatcher detected {e.ChangeType} event for file: {e.FullPath} ");

            // With no subscribers, the file is neither waited on nor deleted.
            if (OnDetectedFile == null)
            {
                return;
            }

            // Example: a second event for "a.xml" three seconds after the first is ignored, while
            // one arriving seven seconds later is handled again.
            if (e.FullPath == _lastDetectedFilePath)
            {
                if ((DateTime.UtcNow - _lastDetectionTime).TotalSeconds < IGNORE_DUPLICATE_DETECTION_TIME_IN_SECONDS)
                {
                    _logger.Info($"Ignoring duplicate {e.ChangeType} event for file: {e.FullPath} (less than {IGNORE_DUPLICATE_DETECTION_TIME_IN_SECONDS} seconds since last detection)");
                    return;
                }
            }

            // Recorded before the wait, so duplicate events that arrive during the size polling
            // are already suppressed.
            _lastDetectedFilePath = e.FullPath;
            _lastDetectionTime = DateTime.UtcNow;

            if (!await WaitForFileToFinishBeingWrittenTo(e.FullPath, TIME_TO_WAIT_FOR_FILE_TO_FINISH_BEING_WRITTEN_TO_IN_SECONDS))
            {
                return;
            }

            // Ignored files are deleted, not reported, and only after they finish being written.
            if (IsFileExtensionIgnored(e.FullPath))
            {
                Utilities.Files.Delete(e.FullPath);
                return;
            }

            // Checked again because subscribers may have been removed during the awaits above.
            if (OnDetectedFile != null)
            {
                // Awaiting the dispatcher operation completes once the subscribers have run on the
                // UI thread.
                await Application.Current.Dispatcher.BeginInvoke(OnDetectedFile, e.FullPath);
            }
        }

        /// <summary>
        /// Polls the file length once a second and returns true once a reading is non-zero and not
        /// larger than the previous one. It returns false when the deadline passes, and a timeout
        /// of zero never expires. Example: readings of 0, 500 and 500 return true on the third
        /// poll, about three seconds in, while a file that stays empty returns false after 60
        /// seconds.
        /// </summary>
        private async Task<bool> WaitForFileToFinishBeingWrittenTo(string path, int timeoutInSeconds = 0)
        {
            var stopCheckingTime = (timeoutInSeconds == 0) ? DateTime.MaxValue : DateTime.UtcNow + TimeSpan.FromSeconds(timeoutInSeconds);
            // Starting at -1 makes the first reading, even 0, count as growth, so at least two
            // polls are needed.
            long previousSize = -1;

            _logger.Info("Waiting for file to finish being written to. (" + path + ")");

            while (DateTime.UtcNow < stopCheckingTime)
            {
                try
                {
                    await Task.Delay(CHECK_FILE_SIZE_INTERVAL_IN_MILLISECONDS);

                    var fileInfo = new FileInfo(path);
                    var size = fileInfo.Length;

                    _logger.Info($"Current size: {size} bytes; Previous size: {previousSize} bytes; ({path})");

                    if (size > previousSize)
                    {
                        previousSize = size;
                        continue;
                    }
                    
                    if (size > 0)
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    // Errors such as a missing or locked file are logged, and polling continues
                    // until the deadline.
                    _logger.Info("Error checking file size (" + path + "); " + e.Message);
                }
            }

            _logger.Error($"Error waiting for file to finish being written to: (path: {path}; timeout: {timeoutInSeconds}s)");
            return false;
        }

        private void DetectExistingFiles(string path)
        {
            // Only the top directory is searched. Subscribers run synchronously on the caller's
            // thread here, unlike the dispatcher hop used for new files.
            foreach (var file in Directory.GetFiles(path, _searchPattern, SearchOption.TopDirectoryOnly))
            {
                if (IsFileExtensionIgnored(file))
                {
                    Utilities.Files.Delete(file);
                }
                else
                {
                    OnDetectedFile?.Invoke(file);
                }
            }
        }

        private bool IsFileExtensionIgnored(string path)
        {
            // GetExtension includes the leading dot, giving for example ".XML" after upper-casing,
            // and a file without an extension is never ignored. List entries written as "*.xml" or
            // ".xml" also match, because leading asterisks and dots are stripped.
            var extension = Path.GetExtension(path)?.ToUpper();

            // The comparison is case-insensitive and each list entry must equal the extension
            // without its dot; for example, "report.xml" matches a list of "tmp,xml".
            if (!string.IsNullOrEmpty(extension) && IgnoreAndDeleteExtensions.ToUpper()
                .Split(new[] { ';', ',', ' ', '|', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(entry => entry.TrimStart('*', '.') == extension.TrimStart('.')))
            {
                return true;
            }

            return false;
        }
    }
}
