namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for alarm setting events
    /// </summary>
    public interface IEventAlarmSettings : IEvent
    {
        /// <summary>
        /// The alarm for the setting
        /// </summary>
        AlarmType Alarm
        {
            get;
        }
        /// <summary>
        /// Is the alarm enabled or disabled
        /// </summary>
        AlarmEnable Enable
        {
            get;
        }
        /// <summary>
        /// The alarm low limit
        /// </summary>
        short Low
        {
            // Low and High share the units of the alarm named in Alarm and are only in force while
            // Enable turns the alarm on.
            get;
        }
        /// <summary>
        /// The alarm high limit
        /// </summary>
        short High
        {
            get;
        }
        /// <summary>
        /// The channel, single, IBP1, IBP2 or IBP3, where this alarm exists
        /// </summary>
        short Channel
        {
            // Only means something for alarms that can have more than one channel.
            get;
        }
    }
}
