namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for component status events
    /// </summary>
    public interface IEventComponentStatus : IEvent
    {
        /// <summary>
        /// The component
        /// </summary>
        Component Component
        {
            get;
        }
        /// <summary>
        /// The status of the component
        /// </summary>
        ComponentStatus ComponentStatus
        {
            // The status of the part named in Component.
            get;
        }
    }
}
