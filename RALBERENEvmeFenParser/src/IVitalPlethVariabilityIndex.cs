namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for Pleth Variability Events (PVI)
    /// </summary>
    public interface IVitalPlethVariabilityIndex : IVital
    {
        /// <summary>
        /// The PVI value, as a percentage
        /// </summary>
        double Percentage
        {
            // Given as a percentage.
            get;
        }

        /// <summary>
        /// The PVI threshold alarm status
        /// </summary>
        VitalAlarm Alarm
        {
            get;
        }
    }
}
