namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for transmission events
    /// </summary>
    public interface IEventXmit : IEvent
    {
        /// <summary>
        /// The transmission method
        /// </summary>
        XmitMethod Method
        {
            // How the data was sent.
            get;
        }
        /// <summary>
        /// The number of destinations
        /// </summary>
        string Number
        {
            // A string, not a number, so it may not be a count.
            get;
        }
    }
}
