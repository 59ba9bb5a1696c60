namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for pace current events
    /// </summary>
    public interface IEventPaceCurrent : IEvent
    {
        /// <summary>
        /// The pacer current, in milliAmps
        /// </summary>
        short Current
        {
            // Given in milliamps.
            get;
        }
    }
}
