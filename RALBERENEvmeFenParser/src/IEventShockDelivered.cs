namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for shock delivered events
    /// </summary>
    public interface IEventShockDelivered : IEvent
    {
        /// <summary>
        /// Shock/defib energy level, in Joules
        /// </summary>
        short Joules
        {
            // Given in Joules.
            get;
        }
    }
}
