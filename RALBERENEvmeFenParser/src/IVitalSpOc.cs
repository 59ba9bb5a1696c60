namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for SpOC events
    /// </summary>
    public interface IVitalSpOc : IVital
    {
        /// <summary>
        /// The SpOC value, as a percentage
        /// </summary>
        double Value
        {
            // The SpOC value.
            get;
        }

        /// <summary>
        /// The SpOC thresholds alarm status
        /// </summary>
        VitalAlarm Alarm
        {
            get;
        }
    }
}
