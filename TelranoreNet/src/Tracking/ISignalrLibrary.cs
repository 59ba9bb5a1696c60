using System.Collections.Generic;

namespace Telranor.eNet.Tracking
{
    public interface ISignalrLibrary
    {
        /// <summary>
        /// Takes the Telranor.eNet.SignalR message type, not the SignalRLocationTracking one.
        /// </summary>
        void SendMessage(Telranor.eNet.SignalR.ISignalrMessage message);

        event SendSignalrLibraryMessageResultHandler SendSignalrLibraryMessageResult;
    }

    public delegate void SendSignalrLibraryMessageResultHandler(int resultType, Dictionary<string, string> resultFields);
}
