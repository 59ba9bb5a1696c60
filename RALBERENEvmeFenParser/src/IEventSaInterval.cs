namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for Spontaneous Activity segments containing artifact/interference with the ECG input
    /// </summary>
    public interface IEventSaInterval : IEvent
    {
        /// <summary>
        /// Artifact/interference detected in the first 3 second segment of the ECG
        /// </summary>
        bool Segment1
        {
            // Each flag covers one 3 second segment; the three together span 9 seconds, in order.
            get;
        }
        /// <summary>
        /// Artifact/interference detected in the second 3 second segment of the ECG
        /// </summary>
        bool Segment2
        {
            get;
        }
        /// <summary>
        /// Artifact/interference detected in the third 3 second segment of the ECG
        /// </summary>
        bool Segment3
        {
            get;
        }
    }
}
