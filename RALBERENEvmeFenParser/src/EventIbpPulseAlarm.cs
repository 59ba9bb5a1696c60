/*
 * Holds an IBP pulse alarm event with a status flag and a channel, both stored once by the
 * constructor.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventIbpPulseAlarm : Event, IEventIbpPulseAlarm
    {
        public EventIbpPulseAlarm(int index, int time, bool status, short channel) : base(index, time, EventType.IbpPulsatileAlarm)
        {
            Status = status;
            Channel = channel;
        }

        public bool Status { get; private set; }
        public short Channel { get; private set; }

        public override string ToString()
        {
            // Only Status reaches the text: true picks the presented word and false the cleared
            // word. Channel is not passed to the format.
            return string.Format(Resources.EventIbpPulseAlarm, Status ? Resources.Presented : Resources.Cleared);
        }
    }
}
