using RALBEREN.EvmeFen.Utils;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Indicates that an alarm limit exceeded time occurred.</summary>
    internal class EventAlarm : Event, IEventAlarm
    {
        /// <summary>
        /// Base class for limit-exceeded alarms. The type lets subclasses such as NIBP, IBP and
        /// temperature share one formatted description.
        /// </summary>
        public EventAlarm(int second, int millisecond, EventType type, VitalAlarm alarm)
            : base(second, millisecond, type)
        {
            Alarm = alarm;
        }

        /// <summary>
        /// Gets the vital sign detected (i.e. Bp, NiBp, SpO2,..).
        /// </summary>
        public VitalAlarm Alarm { get; private set; }
         
         /// <summary>
         /// Formats the alarm as the event type plus the vital sign alarmed, using a localized
         /// template.
         /// </summary>
         public override string ToString()
         {
             return
                        string.Format(RsManager.EventAlarm,
                                      EnumUtils.Description(Type),
                                      EnumUtils.Description(Alarm));
         }
    }
}
