namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for alarm enable/disable events
    /// </summary>
    public interface IEventAlarmEnable : IEvent
    {
        /// <summary>
        /// The alarm for the setting
        /// </summary>
        AlarmType Alarm
        {
            // Which alarm was changed; Enabled gives its new on or off state.
            get;
        }
        /// <summary>
        /// Is the alarm enabled or disabled
        /// </summary>
        bool Enabled
        {
            get;
        }
    }
}
