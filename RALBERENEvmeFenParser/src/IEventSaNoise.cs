namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for Spontaneous Activity segments with noise detected in the ECG
    /// </summary>
    public interface IEventSaNoise : IEvent
    {
        /// <summary>
        /// A detected high slew rate/noise period
        /// </summary>
        short NoisySegments
        {
            // A count of noisy segments found.
            get;
        }
    }
}
