/*
 * Records a shock with its energy in joules and its count, both stored as shorts.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventShock : Event, IEventShock
    {
        public EventShock(int index, int time, short joules, short count) : base(index, time,
            EventType.Shock)
        {
            Joules = joules;
            Count = count;
        }

        public short Joules { get; private set; }
        public short Count { get; private set; }

        public override string ToString()
        {
            // Count is passed before Joules, the reverse of the constructor's order, so the first
            // placeholder takes the count. Shock 2 at 200 joules gives arguments 2 then 200.
            return string.Format(Resources.EventShock, Count, Joules);
        }
    }
}
