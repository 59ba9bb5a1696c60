namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for sync mode events
    /// </summary>
    public interface IEventSyncMode : IEvent
    {
        /// <summary>
        /// Is sync mode enabled or disabled
        /// </summary>
        bool Enabled
        {
            // Enabled says whether sync mode is on; SyncState gives the sync status.
            get;
        }

        /// <summary>
        /// Sync Mode Status
        /// </summary>
        SyncState SyncState
        {
            get;
        }
    }
}
