namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for ECG lead events
    /// </summary>
    public interface IEventLead : IEvent
    {
        /// <summary>
        /// The ECG lead
        /// </summary>
        LeadType Lead
        {
            // The lead picked from this event on.
            get;
        }
    }
}
