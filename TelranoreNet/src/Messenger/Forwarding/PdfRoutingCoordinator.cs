using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telranor.Utilities;
using NLog;

namespace Telranor.eNet.Messenger.Forwarding
{
    /// <summary>
    /// Serializes Prompt-mode (folder monitor / printer) captures so that files arriving together
    /// each get their own routing dialog, one at a time, first arrived first served.
    ///
    /// A path already queued or in flight is ignored, so a monitor reporting the same file twice
    /// cannot stack a duplicate dialog. Lifetime of each item: validate &#8594; prompt (dialog and
    /// attach) &#8594; delete file.
    ///
    /// The prompt is an injected <see cref="IPdfRoutingPrompt"/> and the validator a simple
    /// <c>Func&lt;string, PdfIntakeValidation&gt;</c>, so the sequencing does not depend on the UI.
    /// </summary>
    public class PdfRoutingCoordinator
    {
        /// <summary>
        /// One capture waiting for its turn. The monitor title is copied as a string when the item
        /// is queued, so a queued item does not depend on the FolderMonitor object afterwards.
        /// </summary>
        private struct QueuedFile
        {
            public readonly string FilePath;
            public readonly string MonitorTitle;
            public QueuedFile(string filePath, string monitorTitle)
            {
                FilePath = filePath;
                MonitorTitle = monitorTitle;
            }
        }

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly IPdfRoutingPrompt _prompt;
        private readonly Func<string, PdfIntakeValidation> _validate;
        private readonly Action<PdfRoutingRequest> _notifyUnavailable;

        // Paths are coalesced, not queued twice: a path is added to _known when it is enqueued and
        // removed only after it has been handled, so a duplicate detection of the same file while
        // it is waiting or its dialog is open is ignored.
        private readonly object _gate = new object();
        private readonly Queue<QueuedFile> _queue = new Queue<QueuedFile>();
        /// <summary>
        /// Case-insensitive because Windows paths are, so "C:\Scan\A.pdf" and "c:\scan\a.pdf" count
        /// as one entry and the second is ignored as a duplicate.
        /// </summary>
        private readonly HashSet<string> _known = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Set and cleared only under _gate. The pump clears it itself when it finds the queue
        /// empty, so at most one pump loop runs at a time.
        /// </summary>
        private bool _pumping;

        public PdfRoutingCoordinator(IPdfRoutingPrompt prompt, Func<string, PdfIntakeValidation> validate,
            Action<PdfRoutingRequest> notifyUnavailable)
        {
            _prompt = prompt ?? throw new ArgumentNullException("prompt");
            _validate = validate ?? throw new ArgumentNullException("validate");
            _notifyUnavailable = notifyUnavailable ?? throw new ArgumentNullException("notifyUnavailable");
        }

        /// <summary>
        /// Queues a captured printer/folder-monitor export and kicks the pump. The dialog opens once
        /// every file ahead of it has been dealt with - first to land, first to be asked. Safe to call
        /// from the FileSystemWatcher thread: it only takes the lock.
        /// </summary>
        public void Enqueue(FolderMonitor monitor, string path)
        {
            // A null or empty path is dropped without logging and never reaches the queue.
            if (string.IsNullOrEmpty(path))
                return;

            lock (_gate)
            {
                if (_known.Contains(path))
                {
                    _logger.Info("PDF routing: '" + path + "' is already queued or in-flight; ignoring duplicate.");
                    return;
                }
                _known.Add(path);
                // A null monitor gives an empty title, so the request never carries a null title.
                _queue.Enqueue(new QueuedFile(path, monitor?.Title ?? ""));
                if (_pumping)
                    return;
                // Claimed under the lock, so two watcher threads reporting different files at once
                // cannot both start a pump.
                _pumping = true;
            }

            // The first (and only) pump for this burst. _pumping stays true, so anything that arrives
            // while we are awaiting the dialog just queues up behind it and is served in turn - one
            // dialog on screen at any moment, regardless of how many files have landed.
            PumpAsync();
        }

        /// <summary>
        /// Each item is awaited before the next is dequeued, so dialogs never overlap. Until its
        /// first incomplete await, the first item's validation and prompt run on the thread that
        /// called Enqueue.
        /// </summary>
        private async Task PumpAsync()
        {
            while (true)
            {
                string path;
                QueuedFile item;
                lock (_gate)
                {
                    // The empty check and the clearing of _pumping share one lock. An Enqueue
                    // racing with this exit either lands first and is dequeued, or sees _pumping
                    // false and starts a new pump, so no item is stranded.
                    if (_queue.Count == 0)
                    {
                        _pumping = false;
                        return;
                    }
                    item = _queue.Dequeue();
                    // Keep the path in _known until after the file is handled, so a duplicate event that
                    // arrives while the dialog is up cannot queue a second prompt for the same file.
                    // Released in the finally below.
                    path = item.FilePath;
                }

                try
                {
                    await ProcessOneAsync(item);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "PDF routing: unhandled error processing '" + path + "'; dropping.");
                    // The file is removed even after a failure, so it is not left behind to be
                    // detected again. TryDelete logs a failed delete and does not rethrow.
                    TryDelete(path);
                }
                finally
                {
                    lock (_gate)
                    {
                        // Released only after the delete, so a later file arriving under the same
                        // path is queued as new.
                        _known.Remove(path);
                    }
                }
            }
        }

        private async Task ProcessOneAsync(QueuedFile item)
        {
            string path = item.FilePath;
            var request = new PdfRoutingRequest(path, System.IO.Path.GetFileName(path), item.MonitorTitle);

            // Validate first, before anyone sees anything about it. Anything we cannot route
            // is deleted here without a dialog - and never attached anywhere.
            PdfIntakeValidation validation = _validate(path);
            // Only Select goes on to a dialog. Every other value deletes the file, and only
            // Unavailable also notifies.
            if (validation != PdfIntakeValidation.Select)
            {
                _logger.Warn(string.Format("PDF routing: '{0}' not routed - {1}; dropping.",
                    path, validation));
                if (validation == PdfIntakeValidation.Unavailable)
                    _notifyUnavailable(request);
                TryDelete(path);
                return;
            }

            // If PromptAsync throws, the finally still deletes the file. The exception then
            // reaches PumpAsync, which logs it and calls TryDelete again.
            PdfRoutingOutcome outcome = PdfRoutingOutcome.Failed;
            try
            {
                outcome = await _prompt.PromptAsync(request);
            }
            finally
            {
                // Deleted whatever the outcome (Attached, Cancelled or Failed), so a cancelled
                // capture is never offered a second time.
                TryDelete(path);
            }

            _logger.Info(string.Format("PDF routing: '{0}' outcome={1}.", path, outcome));
        }

        /// <summary>
        /// Never throws; a failed delete is only logged.
        /// </summary>
        private void TryDelete(string path)
        {
            // Telranor.Utilities.Files.Delete, not File.Delete: the captured file may be read-only.
            try { Files.Delete(path); }
            catch (Exception ex) { _logger.Error(ex, "PDF routing: failed to delete captured file '" + path + "'."); }
        }

    }
}
