/*
 * Event recording a change of alarm button status, always typed AlarmButtonStatus. Its text is the
 * EventAlarmButtonStatus resource format filled with the status description.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Represents a change to the alarm button when pressed or released.</summary>
    [ComVisible(false)]
    internal class EventAlarmButtonStatus : Event, IEventAlarmButtonStatus
    {
        public EventAlarmButtonStatus(int second, int millisecond, AlarmButtonStatus alarmButtonStatus)
            : base(second, millisecond, EventType.AlarmButtonStatus)
        {
            AlarmButtonStatus = alarmButtonStatus;
        }

        public AlarmButtonStatus AlarmButtonStatus { get; private set; }
        
        public override string ToString()
        {
            // The status description from EnumUtils is the only argument inserted into the format.
            return string.Format(RsManager.EventAlarmButtonStatus,EnumUtils.Description(AlarmButtonStatus));
        }
    }
}
