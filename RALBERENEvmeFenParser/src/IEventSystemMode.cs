namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for system mode
    /// </summary>
    public interface IEventSystemMode : IEvent
    {
        /// <summary>
        /// The current system mode
        /// </summary>
        SystemMode Mode
        {
            // The system mode from this event on.
            get;
        }
    }
}
