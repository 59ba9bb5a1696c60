namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for Alarm Button Status Events
    /// </summary>
    public interface IEventAlarmButtonStatus : IEvent
    {
        /// <summary>
        /// The current status of the alarm button
        ///        0 - Off
        ///        1 - Silence
        ///        2 - Volume
        /// </summary>
        AlarmButtonStatus AlarmButtonStatus
        {
            // Only the three values listed above are defined.
            get;
        }
    }
}
