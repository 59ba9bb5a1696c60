/*
 * Contract for call history storage: read items as a list for an optional user SIP address, add
 * one item, or delete one.
 */
using System.Collections.Generic;

namespace Telranor.eNet.midaTra.History
{
    internal interface ICallHistoryRepository
    {
        List<CallHistoryItem> GetCalls(string loggedInUserSipAddress = "");
        void AddCall(CallHistoryItem callHistoryItem);
        void DeleteCall(CallHistoryItem callHistoryItem);
    }
}
