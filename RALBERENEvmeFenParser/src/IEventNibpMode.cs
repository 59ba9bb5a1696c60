namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for NIBP mode events
    /// </summary>
    public interface IEventNibpMode : IEvent
    {
        /// <summary>
        /// The NIBP mode
        /// </summary>
        NibpMode Mode
        {
            // The NIBP mode in force after this event.
            get;
        }
    }
}
