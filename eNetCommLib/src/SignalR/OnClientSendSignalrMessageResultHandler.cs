namespace eNetCommLib.SignalR
{
    /// <summary>
    /// Delegate which allows for a method to be attached to external code for retrieving
    /// when a message is sent to the server through a direct connection.
    /// </summary>
    /// <param name="messageResult">The result of sending a message.</param>
    public delegate void OnClientSendSignalrMessageResultHandler(SendSignalrMessageResult messageResult);
}
