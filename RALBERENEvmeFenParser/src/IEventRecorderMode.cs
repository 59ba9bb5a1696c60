namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for recorder mode events
    /// </summary>
    public interface IEventRecorderMode : IEvent
    {
        /// <summary>
        /// The recorder mode
        /// </summary>
        RecorderMode Mode
        {
            // The recorder mode in force after this event.
            get;
        }
    }
}
