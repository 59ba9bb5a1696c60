namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for pace states
    /// </summary>
    public interface IEventPace : IEvent
    {
        /// <summary>
        /// The state of the pacer
        /// </summary>
        PacerState State
        {
            // The pacer state from this event on.
            get;
        }
    }
}
