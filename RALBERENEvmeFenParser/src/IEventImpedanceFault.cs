namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for Impedance Fault events
    /// </summary>
    public interface IEventImpedanceFault : IEvent
    {
        /// <summary>
        /// If true, there is a fault condition
        /// </summary>
        bool Fault
        {
            get;
        }
        /// <summary>
        /// The source of the impedance fault
        /// </summary>
        ImpedanceFaultSource Source
        {
            // Tells which source raised the fault; Fault says whether it is set or cleared.
            get;
        }
    }
}
