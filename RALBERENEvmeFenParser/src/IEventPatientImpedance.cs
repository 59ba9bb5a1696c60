namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for patient impedance events
    /// </summary>
    public interface IEventPatientImpedance : IEvent
    {
        /// <summary>
        /// Patient impedance/resistance value, in Ohms
        /// </summary>
        short Ohms
        {
            // Given as whole Ohms.
            get;
        }
    }
}
