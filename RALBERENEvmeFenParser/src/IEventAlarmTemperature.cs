namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for temperature alarm events
    /// </summary>
    public interface IEventAlarmTemperature : IEventAlarm
    {
        /// <summary>
        /// The temperature channel
        /// </summary>
        TemperatureChannel TemperatureChannel
        {
            // Tells which temperature channel raised the alarm.
            get;
        }
    }
}
