namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for ETCO2 compensation events
    /// </summary>
    public interface IEventEtco2Compensation : IEvent
    {
        /// <summary>
        /// The compensation value
        /// </summary>
        Etco2Compensation Compensation
        {
            // The ETCO2 compensation setting in force from this event on.
            get;
        }
    }
}
