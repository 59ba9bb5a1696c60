namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface  IBP zero events
    /// </summary>
    public interface IEventIbpZero : IEvent
    {
        /// <summary>
        /// The zero status
        /// </summary>
        ZeroStatus Status
        {
            // The result of zeroing the IBP transducer on Channel.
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
