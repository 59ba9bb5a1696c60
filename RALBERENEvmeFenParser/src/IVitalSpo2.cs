namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for SpO2 events
    /// </summary>
    public interface IVitalSpo2 : IVital
    {
        /// <summary>
        /// The SpO2 value as a percentage
        /// </summary>
        short Percentage
        {
            // A whole percentage.
            get;
        }

        /// <summary>
        /// The SpO2 thresholds alarm status
        /// </summary>
        VitalAlarm Alarm
        {
            get;
        }
    }
}
