namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for non-invasive blood pressure alarm events
    /// </summary>
    public interface IEventAlarmNonInvasiveBloodPressure : IEventAlarm
    {
        /// <summary>
        /// The pressure component for the alarm, systolic, diastolic or pressure
        /// </summary>
        PressureComponent PressureComponent
        {
            // NIBP has a single cuff, so this alarm has no channel.
            get;
        }
    }
}
