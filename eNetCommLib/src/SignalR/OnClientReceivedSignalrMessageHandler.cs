namespace eNetCommLib.SignalR
{
    /// <summary>
    /// Delegate which allows for a method to be attached to external code for retrieving
    /// when a message is received from the server through a direct connection.
    /// </summary>
    /// <param name="message">The message which was received.</param>
    public delegate void OnClientReceivedSignalrMessageHandler(ISignalrMessage message);
}
