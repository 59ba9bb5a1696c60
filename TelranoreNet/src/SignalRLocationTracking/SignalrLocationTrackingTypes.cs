/*
 * Defines what the location-tracking SignalR client exchanges: a message interface, three callback
 * delegates for connection state, received messages and send results, and the client state and
 * send result enums.
 */
using System.Collections.Generic;

namespace Telranor.eNet.SignalRLocationTracking
{
    /// <summary>
    /// This is not the Telranor.eNet.SignalR ISignalrMessage. Here MessageType is a plain string,
    /// and there is no EventType.
    /// </summary>
    public interface ISignalrMessage
    {
        int MessageId { get; set; }
        string MessageType { get; set; }
        Dictionary<string, string> Fields { get; set; }
    }

    public delegate void OnClientConnectionStateChangedHandler(SignalrClientState state);

    public delegate void OnClientReceivedSignalrMessageHandler(ISignalrMessage message);

    public delegate void OnClientSendSignalrMessageResultHandler(SendSignalrMessageResult messageResult);

    /// <summary>
    /// Only two outcomes, and MessageSent is zero, so a default result reads as sent.
    /// </summary>
    public enum SendSignalrMessageResultType
    {
        MessageSent,
        ErrorSendingMessage
    }

    /// <summary>
    /// Invalid is zero, so an uninitialized state reads as Invalid rather than as any live state.
    /// </summary>
    public enum SignalrClientState
    {
        Invalid,
        Starting,
        Started,
        Connecting,
        Connected,
        Reconnecting,
        Disconnected,
        Closed,
        Slow,
        Stopping,
        Stopped,
        UnInitializing,
        UnInitialized,
        Error
    }
}
