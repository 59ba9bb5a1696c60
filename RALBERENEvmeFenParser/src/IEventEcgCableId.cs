namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for identifying the different ECG cable types
    /// </summary>
    public interface IEventEcgCableId : IEvent
    {
        /// <summary>
        /// Indicates the ECG cable type M1608B
        /// </summary>
        EcgCableId EcgCableId
        {
            // Tells which ECG cable type was attached.
            get;
        }
    }
}
