namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for SpMET events
    /// </summary>
    public interface IVitalSpMet : IVital
    {
        /// <summary>
        /// The SpMET value, as a percentage
        /// </summary>
        double Percentage
        {
            // Given as a percentage.
            get;
        }

        /// <summary>
        /// The SpMET thresholds alarm status
        /// </summary>
        VitalAlarm Alarm
        {
            get;
        }
    }
}
