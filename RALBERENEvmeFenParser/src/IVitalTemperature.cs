namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for temperature events
    /// </summary>
    public interface IVitalTemperature : IVital
    {
        /// <summary>
        /// The temperature for measurement source T1
        /// </summary>
        float Temperature0
        {
            // Temperature0 is T1 and Temperature1 is T2, so each index is one below its channel
            // name.
            get;
        }

        /// <summary>
        /// The temperature for measurement source T2
        /// </summary>
        float Temperature1
        {
            // Channel T2; read it only when Temperature1Valid is true.
            get;
        }

        /// <summary>
        /// The thresholds alarm status for T1
        /// </summary>
        VitalAlarm Temperature0Alarm
        {
            get;
        }

        /// <summary>
        ///  The thresholds alarm status for T2
        /// </summary>
        VitalAlarm Temperature1Alarm
        {
            get;
        }

        /// <summary>
        /// The thresholds alarm status for the delta between T1 and T2
        /// </summary>
        VitalAlarm DeltaAlarm
        {
            // Alarm status for T1 minus T2; no delta value is held here.
            get;
        }

        /// <summary>
        /// The temperature units, e.g Celsius or Fahrenheit
        /// </summary>
        TemperatureUnit Units
        {
            // Shared by both channels.
            get;
        }

        /// <summary>
        /// True if the value of T1 is valid
        /// </summary>
        bool Temperature0Valid
        {
            // Check each channel's flag before reading its value.
            get;
        }

        /// <summary>
        /// True if the value of T2 is valid
        /// </summary>
        bool Temperature1Valid
        {
            get;
        }

        /// <summary>
        /// True if the value of the delta between T1 and T2 is valid
        /// </summary>
        bool TemperatureDeltaValid
        {
            // Gives whether the T1 and T2 delta is valid.
            get;
        }
    }
}
