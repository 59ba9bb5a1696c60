namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for patient current events
    /// </summary>
    public interface IEventPatientCurrent : IEvent
    {
        /// <summary>
        /// The patient current, in Amperes
        /// </summary>
        short Amps
        {
            // Given as whole Amperes in a short, so fractions are lost.
            get;
        }
    }
}
