/*
 * Holds an IBP alarm enable change for one channel; the constructor stores the flag and channel,
 * and ToString fills the resource format with the channel first and an enabled or disabled word
 * second.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventIbpAlarmEnable : Event, IEventIbpAlarmEnable
    {
        public EventIbpAlarmEnable(int index, int time, bool enabled, short channel) : base(index, time, EventType.IbpAlarmEnable)
        {
            Enabled = enabled;
            Channel = channel;
        }

        public bool Enabled { get; private set; }
        public short Channel { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventIbpAlarmEnable, Channel, Enabled ? Resources.Enabled : Resources.Disabled);
        }
    }
}
