namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Indicates that an alarm limit exceeded time occurred associated with an invasive blood pressure channel.</summary>
    internal class EventAlarmInvasiveBloodPressure : EventAlarm, IEventAlarmInvasiveBloodPressure
    {
        /// <summary>
        /// IBP limit alarm. It keeps the pressure component and channel, but ToString from
        /// EventAlarm describes only the type and vital sign, not the channel.
        /// </summary>
        public EventAlarmInvasiveBloodPressure(int second, int millisecond, VitalAlarm alarm, PressureComponent pressureComponent, short channel)
            : base(second, millisecond, EventType.AlarmIbp, alarm)
        {
            PressureComponent = pressureComponent;
            Channel = channel;
        }

        /// <summary>
        /// Gets the pressure component source of alarm (i.e. Sys, Dia).
        /// </summary>
        public PressureComponent PressureComponent { get; private set; }

        /// <summary>
        /// Gets the ibp alarmed channel - ibp 1, 2 or 3.
        /// </summary>
        public short Channel { get; private set; }
    }
}
