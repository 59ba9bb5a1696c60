namespace eNetCommLib.SignalR
{
    /// <summary>
    /// Enumeration which defines a list of possible options done when sending an outbound message.
    /// </summary>
    public enum SendSignalrMessageResultType
    {
        /// <summary>
        /// The message was sent.
        /// </summary>
        MessageSent = 0,
        /// <summary>
        /// There was an error sending the message.
        /// </summary>
        ErrorSendingMessage = 1
    }
}
