namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for waveform snapshots
    /// </summary>
    public interface IEventSnapshot : IEvent
    {
        /// <summary>
        /// Type of snapshot, freeze, reset or soft reset
        /// </summary>
        SnapshotType SnapshotType
        {
            // Freeze, reset or soft reset.
            get;
        }
    }
}
