namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for perfusion index (P-I) events
    /// </summary>
    public interface IVitalPerfusionIndex : IVital
    {
        /// <summary>
        /// The P-I value, as a percentage
        /// </summary>
        double Percentage
        {
            // Given as a percentage.
            get;
        }

        /// <summary>
        /// The P-I thresholds alarm status
        /// </summary>
        VitalAlarm Alarm
        {
            get;
        }
    }
}
