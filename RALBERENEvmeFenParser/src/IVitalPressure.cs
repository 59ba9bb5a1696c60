namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for pressure events
    /// </summary>
    public interface IVitalPressure : IVital
    {
        /// <summary>
        /// The systolic pressure in mmHG, rounded
        /// </summary>
        short Systolic
        {
            // Rounded to mmHg; use SystolicInActualUnits to keep kPa precision, for example 16.0
            // kPa is about 120 mmHg.
            get;
        }

        /// <summary>
        /// The actual value of the systolic pressure, before rounding when the actual units are kPa
        /// </summary>
        double SystolicInActualUnits
        {
            // In Units, so it holds kPa values before rounding when Units is kPa.
            get;
        }

        /// <summary>
        /// The systolic thresholds alarm status
        /// </summary>
        VitalAlarm SystolicAlarm
        {
            get;
        }

        /// <summary>
        /// The diastolic pressure in mmHG
        /// </summary>
        short Diastolic
        {
            // Rounded to mmHg; use DiastolicInActualUnits for the unrounded value.
            get;
        }

        /// <summary>
        /// The actual value of the Diastolic pressure, before rounding when the actual units are kPa
        /// </summary>
        double DiastolicInActualUnits
        {
            get;
        }

        /// <summary>
        /// The diastolic thresholds alarm status
        /// </summary>
        VitalAlarm DiastolicAlarm
        {
            get;
        }

        /// <summary>
        /// The mean pressure, in mmHG
        /// </summary>
        short Mean
        {
            // Rounded to mmHg; use MeanInActualUnits for the unrounded value.
            get;
        }

        /// <summary>
        /// The actual value of the Mean pressure, before rounding when the actual units are kPa
        /// </summary>
        double MeanInActualUnits
        {
            get;
        }

        /// <summary>
        /// The mean thresholds alarm status
        /// </summary>
        VitalAlarm MeanAlarm
        {
            get;
        }

        /// <summary>
        /// The pulse/heart rate, in beats per minute
        /// </summary>
        short Pulse
        {
            // Given in beats per minute.
            get;
        }

        /// <summary>
        /// The units (mmHG or kPa) for the rest of the pressure data
        /// </summary>
        PressureUnits Units
        {
            // The unit that the InActualUnits values use.
            get;
        }

        /// <summary>
        /// should be set to false if the underlying picture occurred in specific exceptional circumstances
        /// </summary>
        bool Valid
        {
            // Hides IVital.Valid, so which one is read depends on the type the caller uses.
            get;
        }
    }
}
