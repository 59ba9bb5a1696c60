/*
 * Records the pacing current as a short. ToString passes the raw number into the EventPaceCurrent
 * resource format, and this code does no scaling of it.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventPaceCurrent : Event, IEventPaceCurrent
    {
        public EventPaceCurrent(int index, int time, short current) : base(index, time, EventType.PaceCurrent)
        {
            Current = current;
        }

        public short Current { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventPaceCurrent, Current);
        }
    }
}
