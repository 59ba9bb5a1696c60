namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for 12-lead analysis events
    /// </summary>
    public interface IEventTwelveLeadAnalysis : IEvent
    {
        /// <summary>
        /// The 12-lead analysis action
        /// </summary>
        TwelveLeadAction Action
        {
            // The analysis step that took place.
            get;
        }
    }
}
