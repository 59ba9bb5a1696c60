namespace Telranor.eNet.Messenger.Forwarding
{
    /// <summary>
    /// How a routing prompt ended. The captured file is deleted whatever the outcome.
    /// </summary>
    public enum PdfRoutingOutcome
    {
        Attached,
        Cancelled,
        Failed
    }
}
