using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Represents a change to the Alarm Enable Setting.</summary>
    [ComVisible(false)]
    internal class EventAlarmEnable : Event, IEventAlarmEnable
    {
        /// <summary>
        /// Records an alarm being switched on or off for one vital sign. The event type is always
        /// AlarmEnable.
        /// </summary>
        public EventAlarmEnable(int second, int millisecond, AlarmType alarm, bool enabled)
            : base(second, millisecond, EventType.AlarmEnable)
        {
            Alarm = alarm;
            Enabled = enabled;
        }

        /// <summary>
        /// Gets the vital sign (i.e. Ecg, NiBp, SpO2,..).
        /// </summary>
        public AlarmType Alarm { get; private set; }

        /// <summary>
        /// Gets a value indicating whether or not alarm is enabled.
        /// </summary>
        public bool Enabled { get; private set; }
        
        public override string ToString()
        {
            // The enabled flag is shown as a localized Enabled or Disabled word rather than as a
            // raw boolean.
            return string.Format(RsManager.EventAlarmEnable, EnumUtils.Description(Alarm), Enabled ? RsManager.Enabled : RsManager.Disabled);
        }
    }
}
