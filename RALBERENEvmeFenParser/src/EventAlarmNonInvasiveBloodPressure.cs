using RALBEREN.EvmeFen.Utils;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Indicates that an alarm limit exceeded time occurred associated with the non-invasive blood pressure of NIBP monitoring.</summary>
    internal class EventAlarmNonInvasiveBloodPressure : EventAlarm, IEventAlarmNonInvasiveBloodPressure
    {
        /// <summary>
        /// NIBP limit alarm. The pressure component is stored but is not included in the inherited
        /// description.
        /// </summary>
        public EventAlarmNonInvasiveBloodPressure(int second, int millisecond, VitalAlarm alarm, PressureComponent pressureComponent)
            : base(second, millisecond, EventType.AlarmNibp, alarm)
        {
            PressureComponent = pressureComponent;
        }

        /// <summary>
        /// Gets the pressure component source of alarm (i.e. Sys, Dia).
        /// </summary>
        public PressureComponent PressureComponent { get; private set; }
    }
}
