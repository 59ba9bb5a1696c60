namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for IBP enable/disable alarm events
    /// </summary>
    public interface IEventIbpAlarmEnable : IEvent
    {
        /// <summary>
        /// Is IBP alarm enabled or not
        /// </summary>
        bool Enabled
        {
            get;
        }
        /// <summary>
        /// Channel, IBP1 - IBP3
        /// </summary>
        short Channel
        {
            // Kept as a short channel number for IBP1 through IBP3.
            get;
        }
    }
}
