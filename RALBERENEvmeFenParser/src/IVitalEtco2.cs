using System;
namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for ETCO2 events
    /// </summary>
    public interface IVitalEtco2 : IVital
    {
        /// <summary>
        /// The ETCO2 value, in mmHg
        /// </summary>
        [Obsolete]
        short CO2
        {
            // Marked obsolete; read Value together with Units.
            get;
        }

        /// <summary>
        /// The ETCO2 units mmHG, kPA or percentage
        /// </summary>
        Co2Units Units
        {
            get;
        }

        /// <summary>
        /// The EtCO2 thresholds alarm status
        /// </summary>
        VitalAlarm Alarm
        {
            get;
        }

        /// <summary>
        /// The actual value of the ETCO2 reading
        /// </summary>
        double Value
        {
            // In Units, which may be mmHg, kPa or a percentage.
            get;
        }
    }
}
