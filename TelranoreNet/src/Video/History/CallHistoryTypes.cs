/*
 * Defines call direction and an internal store of call history items; GetCalls takes an optional
 * SIP address that defaults to the empty string.
 */
using System.Collections.Generic;

namespace Telranor.eNet.Video.History
{
    public enum CallDirection
    {
        Undefined,
        Incoming,
        Outgoing
    }

    internal interface ICallHistoryRepository
    {
        List<CallHistoryItem> GetCalls(string loggedInUserSipAddress = "");
        void AddCall(CallHistoryItem callHistoryItem);
        void DeleteCall(CallHistoryItem callHistoryItem);
    }
}
