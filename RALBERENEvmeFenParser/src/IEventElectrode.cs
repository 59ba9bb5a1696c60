using System;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for electrode events
    /// </summary>
    public interface IEventElectrode : IEvent
    {
        /// <summary>
        /// Indictates if the electrode has a fault condition
        /// </summary>
        [Obsolete]
        bool Fault
        {
            // Marked obsolete; read ElectrodeStatus for the fault state.
            get;
        }
        /// <summary>
        /// The electrode status
        /// </summary>
        ComponentStatus ElectrodeStatus
        {
            get;
        }
        /// <summary>
        /// The electrode platform ID
        /// </summary>
        ElectrodeType Electrode
        {
            get;
        }
        /// <summary>
        /// The patient impedance measurement
        /// </summary>
        PatientImpedance Impedance
        {
            get;
        }
        /// <summary>
        /// The electrode type. Sets if patient is adult or pediatric.
        /// </summary>
        ElectrodePlatform ElectrodePlatform
        {
            get;
        }
        /// <summary>
        /// Value is true if the electrode is designated for a pediatric patient.
        /// </summary>
        bool IsElectrodeForPediatric
        {
            // Flags a pediatric electrode, which may call for a different energy.
            get;
        }
    }
}
