namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for power status events
    /// </summary>
    public interface IEventPowerStatus : IEvent
    {
        /// <summary>
        /// AC status - connected or disconnected
        /// </summary>
        AcStatus AcStatus
        {
            // Whether AC power is connected.
            get;
        }
        /// <summary>
        /// The battery status - operational, replace or absent
        /// </summary>
        BatteryStatus BatteryStatus
        {
            // Operational, replace or absent, as noted above.
            get;
        }
    }
}
