using System;

namespace eNetCommLib.SignalR
{
    /// <summary>
    /// Delegate which allows for a method to be attached to external code for retrieving
    /// the current connection state of a signalrclient.
    /// </summary>
    /// <param name="state">The current connection state.</param>
    public delegate void OnClientConnectionStateChangedHandler(SignalrClientState state);
}
