/*
 * Declares the callback that receives each newly added call history item.
 */
namespace Telranor.eNet.Video.History
{
    public delegate void OnNewCallHistoryItemHandler(CallHistoryItem callHistoryItem);
}
