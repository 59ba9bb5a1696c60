namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for asynchronous pace enabled/disabled events
    /// </summary>
    public interface IEventAsyncPace : IEvent
    {
        /// <summary>
        /// Indicates is async pace was enabled or disabled
        /// </summary>
        bool Enabled
        {
            // True means asynchronous pacing was turned on.
            get;
        }
    }
}
