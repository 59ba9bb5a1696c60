namespace Telranor.eNet.Messenger.Forwarding
{
    /// <summary>
    /// What the validator of PdfRoutingCoordinator says of a captured file before anyone is asked:
    /// Select opens the routing dialog; Unavailable drops the file and tells the user that routing
    /// is unavailable; Invalid (nothing there that could be attached) drops it without a word.
    /// </summary>
    public enum PdfIntakeValidation
    {
        Select,
        Unavailable,
        Invalid
    }
}
