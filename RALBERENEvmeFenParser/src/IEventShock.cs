namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for shock or defib delivery events
    /// </summary>
    public interface IEventShock : IEvent
    {
        /// <summary>
        /// Shock/defib energy in Joules
        /// </summary>
        short Joules
        {
            // Given in Joules; Count numbers the shock within the run.
            get;
        }
        /// <summary>
        /// Shock/defib energy sequence/count
        /// </summary>
        short Count
        {
            // Counts shocks in order within the run.
            get;
        }
    }
}
