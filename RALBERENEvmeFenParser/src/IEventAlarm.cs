namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for alarm events
    /// </summary>
    public interface IEventAlarm : IEvent
    {
        /// <summary>
        /// The alarm
        /// </summary>
        VitalAlarm Alarm
        {
            // Holds the alarm state that fired for this event.
            get;
        }
    }
}
