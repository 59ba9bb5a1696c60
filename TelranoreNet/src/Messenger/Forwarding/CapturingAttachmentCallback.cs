using System.Threading.Tasks;
using System.Windows;

namespace Telranor.eNet.Messenger.Forwarding
{
    /// <summary>
    /// Wraps the real <see cref="IAttachmentCallback"/> so the caller can observe when the
    /// processor reports done and see whether the attach actually worked.
    ///
    /// Everything else is a pass-through: the real control must still be told about progress, about the
    /// attachment, and so on - this is only listening in.
    /// </summary>
    public class CapturingAttachmentCallback : IAttachmentCallback
    {
        private readonly IAttachmentCallback _inner;
        /// <summary>
        /// Completes once. A second OnProcessedAllAttachments call reaches TrySetResult, which
        /// leaves the first result in place.
        /// </summary>
        private readonly TaskCompletionSource<bool> _completed =
            new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        /// <summary>
        /// Overwritten on each OnProcessedAttachment, so with several attachments Completion
        /// reports the last one. It stays false if none was reported.
        /// </summary>
        private bool _lastSuccess;

        public CapturingAttachmentCallback(IAttachmentCallback inner)
        {
            _inner = inner;
        }

        /// <summary>
        /// Completes with whether the last processed attachment succeeded.
        /// </summary>
        public Task<bool> Completion
        {
            get { return _completed.Task; }
        }

        public bool IsClosed
        {
            get { return _inner.IsClosed; }
        }

        public Window Window
        {
            get { return _inner.Window; }
        }

        public async Task OnProcessedAttachment(bool success, Attachment attachment)
        {
            // Recorded before forwarding, so it counts even if the inner call throws.
            _lastSuccess = success;
            await _inner.OnProcessedAttachment(success, attachment);
        }

        public async Task OnProcessedAllAttachments()
        {
            // The inner call may throw. Completion is still set, and the exception still reaches
            // this method's caller.
            try
            {
                await _inner.OnProcessedAllAttachments();
            }
            finally
            {
                // RunContinuationsAsynchronously keeps the awaiting caller off this thread.
                _completed.TrySetResult(_lastSuccess);
            }
        }
    }
}
