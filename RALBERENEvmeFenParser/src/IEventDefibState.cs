namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for defib state events
    /// </summary>
    public interface IEventDefibState : IEvent
    {
        /// <summary>
        /// The defib state
        /// </summary>
        DefibState State
        {
            // The defib state at the time of this event.
            get;
        }
    }
}
