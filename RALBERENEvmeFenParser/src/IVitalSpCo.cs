namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for SpCO events
    /// </summary>
    public interface IVitalSpCo : IVital
    {
        /// <summary>
        /// The SpCO value, as a percentage
        /// </summary>
        double Percentage
        {
            // Given as a percentage.
            get;
        }

        /// <summary>
        /// The SpCO thresholds alarm status
        /// </summary>
        VitalAlarm Alarm
        {
            get;
        }
    }
}
