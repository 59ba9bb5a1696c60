/*
 * Watches one directory for files matching a pattern and passes the full path of each changed,
 * created, deleted or renamed file to OnFileChanged on the WPF dispatcher. Starting runs under a
 * Polly policy that retries every five seconds with no limit. A watcher error turns raising off,
 * waits five seconds and starts again through the same policy.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using NLog;
using Polly;

namespace Telranor.eNet.Dashboard
{
    public class FileWatcherService
    {
        public Action<string> OnFileChanged;

        private readonly FileSystemWatcher _watcher;
        private readonly AsyncPolicy _watcherRetryPolicy;
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly string _path;
        private readonly string _searchPattern;

        public FileWatcherService(string path, string searchPattern = "*.*")
        {
            _path = path;
            _searchPattern = searchPattern;

            // A fixed five-second wait before each retry, with no attempt limit; the log names the
            // operation through the Context key set in StartWatchingWithRetries.
            _watcherRetryPolicy = Policy.Handle<Exception>().WaitAndRetryForeverAsync((retryCount, context) => TimeSpan.FromSeconds(5), (ex, retryCount, timeSpan, context) =>
            {
                _logger.Error($"Retry #{retryCount} for {context.OperationKey}, after waiting {timeSpan} seconds, because: {ex.Message}");
            });

            try
            {
                _watcher = new FileSystemWatcher();
                _watcher.Error += WatcherOnError;
                _watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;
                _watcher.Filter = _searchPattern;
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Error creating dashboard file watcher in: " + path);
                return;
            }

            _watcher.Changed += OnChanged;
            _watcher.Created += OnChanged;
            _watcher.Deleted += OnChanged;
            _watcher.Renamed += OnChanged;
        }

        public void StartWatchingWithRetries(bool detectExistingFiles = false)
        {
            // Fire and forget: the task is discarded, so this returns before the watcher has
            // started, and exceptions from StartWatching are retried by the policy rather than
            // thrown to the caller.
            _ = _watcherRetryPolicy.ExecuteAsync(context => StartWatching(detectExistingFiles), new Polly.Context("StartWatchingDashboardDirectory"));
        }

        private Task StartWatching(bool detectExistingFiles = false)
        {
            _logger.Info("Starting dashboard file watcher.");

            // Path is assigned here rather than in the constructor, so a directory that does not
            // exist yet makes this throw inside the retry policy and is tried again five seconds
            // later.
            _watcher.Path = _path;

            if (detectExistingFiles)
            {
                // Runs before raising is enabled, and invokes OnFileChanged directly on the
                // calling thread rather than through the dispatcher.
                DetectExistingFiles();
            }

            _watcher.EnableRaisingEvents = true;

            _logger.Info("Started dashboard file watcher.");

            return Task.CompletedTask;
        }

        private async void WatcherOnError(object sender, ErrorEventArgs e)
        {
            _logger.Error(e.GetException(), "Dashboard file system watcher error");

            _watcher.EnableRaisingEvents = false;

            await Task.Delay(TimeSpan.FromSeconds(5));

            StartWatchingWithRetries();
        }

        private void OnChanged(object source, FileSystemEventArgs e)
        {
            // FileSystemWatcher raises its events on background threads; BeginInvoke queues the
            // callback on the UI thread without waiting for it.
            Application.Current.Dispatcher.BeginInvoke(OnFileChanged, e.FullPath);
        }

        private void DetectExistingFiles()
        {
            var existingFileNames = Directory.GetFiles(_path, _searchPattern, SearchOption.TopDirectoryOnly);

            foreach (var fileName in existingFileNames)
            {
                OnFileChanged?.Invoke(fileName);
            }
        }
    }
}
