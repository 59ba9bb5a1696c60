/*
 * Callback signature that receives a single newly created call history item.
 */
namespace Telranor.eNet.midaTra.History
{
    public delegate void OnNewCallHistoryItemHandler(CallHistoryItem callHistoryItem);
}
