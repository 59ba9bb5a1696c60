namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for patient mode events
    /// </summary>
    public interface IEventPatientMode : IEvent
    {
        /// <summary>
        /// The current patient mode, Manual, Adult, Pediatric
        /// </summary>
        PatientMode PatientMode
        {
            // Manual, Adult or Pediatric, from this event on.
            get;
        }
    }
}
