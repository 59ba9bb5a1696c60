namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for 12-lead acquisition events
    /// </summary>
    public interface IEventTwelveLeadAcquisition : IEvent
    {
        /// <summary>
        /// The 12-lead acquisition action
        /// </summary>
        TwelveLeadAction Action
        {
            // The acquisition step that took place.
            get;
        }
    }
}
