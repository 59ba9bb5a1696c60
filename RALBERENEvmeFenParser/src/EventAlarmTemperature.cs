using RALBEREN.EvmeFen.Utils;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Indicates that an alarm limit exceeded time occurred associated with the temperature channel.</summary>
    internal class EventAlarmTemperature : EventAlarm, IEventAlarmTemperature
    {
        /// <summary>
        /// Temperature limit alarm. The channel is stored but is not shown by the inherited
        /// ToString.
        /// </summary>
        public EventAlarmTemperature(int second, int millisecond, VitalAlarm alarm, TemperatureChannel temperatureChannel)
            : base(second, millisecond, EventType.AlarmTemperature, alarm)
        {
            TemperatureChannel = temperatureChannel;
        }

        /// <summary>
        /// Gets the temperature source of alarm (i.e. Channel 1, 2 or Delta).
        /// </summary>
        public TemperatureChannel TemperatureChannel { get; private set; }
    }
}
