namespace eNetCommLib.SignalR
{
    /// <summary>
    /// Enumeration representing of all the possible states
    /// during the lifetime of a SignalrClient.
    /// </summary>
    public enum SignalrClientState
    {
        /// <summary>
        /// The state is invalid or unknown.
        /// </summary>
        Invalid,
        /// <summary>
        /// The connection is initializing.
        /// It has not yet reached the section of calling
        /// work necessary to begin a connection with a signalr
        /// server however it is moving that way.
        /// </summary>
        Starting,
        /// <summary>
        /// The connection is in started however as of yet it has not
        /// established a connection with the signalr server.
        /// </summary>
        Started,
        /// <summary>
        /// The connection has started and it has found the signalr server
        /// and is currently attempting to establish a connection with it.
        /// </summary>
        Connecting,
        /// <summary>
        /// The SignalrClient is connected to the signalr server.
        /// </summary>
        Connected,
        /// <summary>
        /// The SignalrClient was previously connected to a server.
        /// It has lost that connection however is actively attempting to
        /// reconnect to it automatically.
        /// </summary>
        Reconnecting,
        /// <summary>
        /// The SignalrClient is not connected to the signalr server.
        /// </summary>
        Disconnected,
        /// <summary>
        /// The SignalrClient has gracefully been closed on purpose.
        /// </summary>
        Closed,
        /// <summary>
        /// Members take implicit values in declaration order from Invalid = 0, so Slow is 8,
        /// Stopping 9 and Error 13. Inserting, removing or reordering a member here changes the
        /// numbers of every member after it. Any state stored or compared as an integer would then
        /// map to a different state.
        /// </summary>
        Slow,
        /// <summary>
        /// The client is in the proceeds of manually trying to close the connection to the server.
        /// </summary>
        Stopping,
        /// <summary>
        /// The client has manually or through some form of connection error closed the connection
        /// with the signalr server.
        /// </summary>
        Stopped,
        /// <summary>
        /// The client is the proceeds of uninitializing the connection and
        /// attempting to perform maintenance for setting up the new client instance.
        /// </summary>
        UnInitializing,
        /// <summary>
        /// The client instance has been uninitialized.
        /// </summary>
        UnInitialized,
        /// <summary>
        /// There was an error with the client and there is unknown state at that moment.
        /// </summary>
        Error
    }
}
