namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for SpO2 settings
    /// </summary>
    public interface IEventSettingsSpo2 : IEvent
    {
        /// <summary>
        /// SpO2 sensitivity mode
        /// </summary>
        Sensitivity Sensitivity
        {
            // The SpO2 sensitivity in force after this event.
            get;
        }

        /// <summary>
        /// SpO2 averaging time period
        /// </summary>
        short AverageTimeInSeconds
        {
            // Given in seconds.
            get;
        }
    }
}
