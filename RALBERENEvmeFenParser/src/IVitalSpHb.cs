namespace RALBEREN.EvmeFen.Parser
{
    using System;

    /// <summary>
    /// Interface for SpHB (Hemoglobin) events
    /// </summary>
    public interface IVitalSpHb : IVital
    {
        /// <summary>
        /// The SpHB value, as a percentage
        /// </summary>
        [Obsolete("Actual units of measurement are g/dL, not percentage, use Value property instead")]
        double Percentage
        {
            // Marked obsolete, since the unit is g/dL; read Value.
            get;
        }

        /// <summary>
        /// The SpHB thresholds alarm status
        /// </summary>
        VitalAlarm Alarm
        {
            get;
        }

        /// <summary>
        /// The Hemoglobin Value (SpHb)
        /// </summary>
        double Value
        {
            // Given in g/dL.
            get;
        }
    }
}
