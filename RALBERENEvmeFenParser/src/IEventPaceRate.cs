namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for pace rate events
    /// </summary>
    public interface IEventPaceRate : IEvent
    {
        /// <summary>
        /// Pacing rate
        /// </summary>
        short Rate
        {
            // Pacing rate as a plain short, with no unit given.
            get;
        }
    }
}
