namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for respiration rate events
    /// </summary>
    public interface IVitalRespirationRate : IVital
    {
        /// <summary>
        /// The respiration rate or the number of breathes per minute
        /// </summary>
        short Rate
        {
            // Breaths per minute.
            get;
        }

        /// <summary>
        /// The respiration rate threshold alarm status
        /// </summary>
        VitalAlarm Alarm
        {
            get;
        }

        /// <summary>
        /// The source of the respiration rate (e.g. Capnography, impedance)
        /// </summary>
        RespirationSource Source
        {
            // Capnography or impedance.
            get;
        }
    }
}
