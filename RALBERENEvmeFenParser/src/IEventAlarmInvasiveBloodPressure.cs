namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for invasive blood pressure alarm events
    /// </summary>
    public interface IEventAlarmInvasiveBloodPressure : IEventAlarm
    {
        /// <summary>
        /// The pressure component for the alarm, systolic, diastolic or pressure
        /// </summary>
        PressureComponent PressureComponent
        {
            get;
        }

        /// <summary>
        /// The channel for the alarm single, IBP1, IBP2 or IBP3
        /// </summary>
        short Channel
        {
            // A short channel number, not an enum; single, IBP1, IBP2 and IBP3 share this one
            // field.
            get;
        }
    }
}
