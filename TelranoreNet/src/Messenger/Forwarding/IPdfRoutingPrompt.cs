using System.Threading.Tasks;

namespace Telranor.eNet.Messenger.Forwarding
{
    /// <summary>
    /// Asks the operator where a captured PDF goes and attaches it there; PdfRoutingCoordinator
    /// awaits one prompt at a time.
    /// </summary>
    public interface IPdfRoutingPrompt
    {
        Task<PdfRoutingOutcome> PromptAsync(PdfRoutingRequest request);
    }
}
