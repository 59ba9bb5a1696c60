/*
 * Declares a callback that receives a result for each processed attachment and a final all-done
 * call, both returning Task.
 */
#pragma warning disable 1591

using System.Threading.Tasks;
using System.Windows;

namespace Telranor.eNet.Messenger
{
    public interface IAttachmentCallback
    {
        bool IsClosed { get; }
        Window Window { get; }
        Task OnProcessedAttachment(bool success, Attachment attachment);
        Task OnProcessedAllAttachments();
    }
}
