namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for IBP catheter dislodgement detection events
    /// </summary>
    public interface IEventIbpPulseAlarm : IEvent
    {
        /// <summary>
        /// Dislodgement status
        /// </summary>
        bool Status
        {
            // True means catheter dislodgement was detected on Channel.
            get;
        }
        /// <summary>
        /// Channel, IBP1 - IBP3
        /// </summary>
        short Channel
        {
            get;
        }
    }
}
