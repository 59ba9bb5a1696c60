namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for heart rate events
    /// </summary>
    public interface IVitalHeartRate : IVital
    {
        /// <summary>
        /// The heart rate, in BPM
        /// </summary>
        short Rate
        {
            // Given in BPM; Source tells ECG from SpO2.
            get;
        }

        /// <summary>
        /// The heart rate nadler thresholds alarm status
        /// </summary>
        VitalAlarm Alarm
        {
            // Status against the heart rate thresholds.
            get;
        }

        /// <summary>
        /// The source of the heart rate value - ECG or SpO2
        /// </summary>
        HeartRateSource Source
        {
            get;
        }
    }
}
