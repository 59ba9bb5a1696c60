/*
 * Watches one directory for newly created files that match a pattern and waits until each file's
 * size stops growing. Once it settles, the file is deleted if its extension is on the ignore list,
 * or else its path goes to OnDetectedFile on the WPF dispatcher. Start sets the directory and,
 * depending on its argument, first clears or scans the files already there. Both watcher events
 * and that scan feed ProcessDetectedFileAsync, and several of these chains can run at once. A
 * case-insensitive in-flight set, shared by all chains under one lock, lets only one chain per
 * path run at a time and releases the path when the chain ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telranor.Utilities;

namespace Telranor.eNet.Messenger.Forwarding
{
    public class FileWatcher
    {
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly System.IO.FileSystemWatcher _watcher;
        private readonly string _searchPattern;

        public delegate void OnDetectedFileHandler(string path);
        public event OnDetectedFileHandler OnDetectedFile;
        
        /// <summary>
        /// Extensions to delete on sight, separated by any of ; , | space, tab or newline. A
        /// leading "*" or "." on an entry is ignored, so "*.tmp" works like "tmp".
        /// </summary>
        public string IgnoreAndDeleteExtensions = "";
        
        // Guard against overlapping detection chains for the same path.
        private readonly HashSet<string> _inFlight = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly object _inFlightLock = new object();

        /// <summary>
        /// With the 1000 ms poll interval below, this allows about 60 size checks before a file is
        /// given up on.
        /// </summary>
        private const int TIME_TO_WAIT_FOR_FILE_TO_FINISH_BEING_WRITTEN_TO_IN_SECONDS = 60;
        private const int CHECK_FILE_SIZE_INTERVAL_IN_MILLISECONDS = 1000;

        public FileWatcher(string searchPattern = "*.*")
        {
            this._searchPattern = searchPattern;
            this._watcher = new FileSystemWatcher();
            this._watcher.Filter = searchPattern;
            // Only Created events are subscribed, so a file renamed into the folder or a change to
            // an existing file does not start detection.
            this._watcher.Created += OnFileCreated;
        }


        public bool Start(string path, ExistingFilesAction existingFilesAction = ExistingFilesAction.Detect)
        {
            if (!Directory.Exists(path))
            {
                // A missing directory returns false without enabling events.
                return false;
            }
            this._watcher.Path = path;
            
            if (existingFilesAction == ExistingFilesAction.Delete)
            {
                // Existing files are cleared before events are enabled, so nothing already in the
                // folder is reported.
                Files.ClearDirectory(path, false);
            }
            
            // Events are enabled before the scan below, so a file created in between can arrive by
            // both routes. The in-flight set drops the second arrival while the first is still
            // waiting.
            this._watcher.EnableRaisingEvents = true;

            if (existingFilesAction == ExistingFilesAction.Detect)
            {
                this.DetectExistingFiles(path);
            }

            return true;
        }

        public void Stop()
        {
            // This only stops new events. Chains already waiting on a file keep running and may
            // still call the handler.
            this._watcher.EnableRaisingEvents = false;
        }

        /// <summary>
        /// As an async void event handler, this returns control to the watcher at the first await
        /// inside the detection chain.
        /// </summary>
        private async void OnFileCreated(object sender, FileSystemEventArgs e)
        {
            _logger.Info($"FileSystemWatcher detected {e.ChangeType} event for file: {e.FullPath} ");
            await ProcessDetectedFileAsync(e.FullPath);
        }

        private void DetectExistingFiles(string path)
        {
            // The scan uses the same search pattern as the watcher filter and looks at the top
            // level only.
            string[] files = Directory.GetFiles(path, this._searchPattern, SearchOption.TopDirectoryOnly);
            foreach (string file in files)
            {
                // fire-and-forget is intentional
                ProcessDetectedFileAsync(file);
            }
        }

        private async Task ProcessDetectedFileAsync(string path)
        {
            // With no subscriber, nothing is waited on or deleted, including files with ignored
            // extensions.
            if (this.OnDetectedFile == null)
            {
                return;
            }

            // Only files are handed to the handler; ignore events for directories.
            if (Directory.Exists(path))
            {
                _logger.Info("Ignoring directory-created event (not a file): " + path);
                return;
            }

            // Drop a duplicate detection for a path that's already mid-flight.
            lock (this._inFlightLock)
            {
                // The set compares paths ignoring case, so "A.PDF" and "a.pdf" count as the same
                // file.
                if (this._inFlight.Contains(path))
                {
                    _logger.Info("Ignoring already in-flight detection for file: " + path);
                    return;
                }
                this._inFlight.Add(path);
            }

            try
            {
                // return if the file never finishes being written to
                if (!await WaitForFileToFinishBeingWrittenTo(path, TIME_TO_WAIT_FOR_FILE_TO_FINISH_BEING_WRITTEN_TO_IN_SECONDS))
                {
                    // On timeout the file is neither deleted nor dispatched, and its path is
                    // released, so a later event for it can start over.
                    return;
                }

                if (this.IsFileExtensionIgnored(path))
                {
                    // Deletion happens only after the size has settled.
                    Files.Delete(path);
                    return;
                }

                // The event is read again after a wait of up to 60 seconds, because subscribers
                // may have been removed in the meantime. The local copy keeps it from changing
                // between the null check and the call.
                OnDetectedFileHandler handler = this.OnDetectedFile;
                if (handler != null)
                {
                    await DispatchDetectedFileAsync(handler, path);
                }
            }
            finally
            {
                // This runs on every exit from the try, including the timeout and
                // ignored-extension returns, so a path never stays blocked.
                lock (this._inFlightLock)
                {
                    this._inFlight.Remove(path);
                }
            }
        }
        
        protected virtual Task DispatchDetectedFileAsync(OnDetectedFileHandler handler, string path)
        {
            // BeginInvoke queues the handler on the application's dispatcher, and the returned
            // Task completes when that queued call has run. Because the method is virtual, a
            // subclass can replace this dispatch path.
            return Application.Current.Dispatcher.BeginInvoke(handler, path).Task;
        }

        private async Task<bool> WaitForFileToFinishBeingWrittenTo(string path, int timeoutInSeconds = 0)
        {
            // A timeout of 0 means no deadline. The caller passes 60, so checks stop 60 seconds
            // after the first call.
            DateTime stopCheckingTime = timeoutInSeconds == 0 ? DateTime.MaxValue : DateTime.UtcNow + TimeSpan.FromSeconds(timeoutInSeconds);

            // Starting at -1 makes the first reading always count as growth, so success needs at
            // least two readings one second apart.
            long previousSize = -1;

            _logger.Info("Waiting for file to finish being written to. (" + path + ")");
            while (DateTime.UtcNow < stopCheckingTime)
            {
                try
                {
                    await Task.Delay(FileWatcher.CHECK_FILE_SIZE_INTERVAL_IN_MILLISECONDS);

                    FileInfo info = new FileInfo(path);
                    long currentSize = info.Length;

                    _logger.Info($"Current size: {currentSize} bytes; Previous size: {previousSize} bytes; ({path})");
                    // Trace with readings 500 then 500: the first is larger than -1 and becomes
                    // previousSize; the second is not larger and is positive, so the file counts
                    // as finished. A file that stays at 0 bytes never passes and polls until the
                    // timeout.
                    if (currentSize > previousSize)
                    {
                        previousSize = currentSize;
                        continue;
                    }

                    if (currentSize > 0)
                    {
                        // File is no longer being written to. WE ARE DONE!
                        return true;
                    }
                }
                catch (Exception e)
                {
                    // Errors such as the file being locked or gone are logged, and polling
                    // continues until the deadline.
                    _logger.Info("Error checking file size (" + path + "); " + e.Message);
                }
            }

            _logger.Error($"Error waiting for file to finish being written to: (path: {path}; timeout: {timeoutInSeconds}s)");
            return false;
        }

        private bool IsFileExtensionIgnored(string path)
        {
            // GetExtension keeps the dot, giving ".TMP" for "a.tmp". A path with no extension
            // gives an empty string and is never ignored.
            string ext = System.IO.Path.GetExtension(path)?.ToUpper();
            // The upper-cased list is split into entries and each entry must equal the extension,
            // e.g. "tmp;log" ignores "a.TMP".
            return !string.IsNullOrEmpty(ext) && this.IgnoreAndDeleteExtensions.ToUpper()
                .Split(new[] { ';', ',', ' ', '|', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(entry => entry.TrimStart('*', '.') == ext.TrimStart('.'));
        }
    }
}
