/*
 * Lists the ways dashboard cards can be sorted, with priority, ETA and age each offered in both
 * directions, plus None.
 */
namespace Telranor.eNet.Dashboard
{
    public enum CardSortOrder
    {
        None,
        HighestPriority,
        LowestPriority,
        ShortestEta,
        LongestEta,
        Newest,
        Oldest
    }
}
