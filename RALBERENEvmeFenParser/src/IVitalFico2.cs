namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for FiCO2 events
    /// </summary>
    public interface IVitalFico2 : IVital
    {
        /// <summary>
        /// The FiCO2 value, in mmHg
        /// </summary>
        short CO2
        {
            // Given in mmHg, while Units may name another unit.
            get;
        }

        /// <summary>
        /// The FiCO2 units, mmHg, kPA or percentage
        /// </summary>
        Co2Units Units
        {
            get;
        }

        /// <summary>
        /// The FiCO2 thresholds alarm status
        /// </summary>
        VitalAlarm Alarm
        {
            get;
        }
    }
}
