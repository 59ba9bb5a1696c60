/*
 * Records a delivered shock by its energy in joules, stored as a short and placed unchanged into
 * the EventShockDelivered format. Unlike EventShock, it carries no count.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventShockDelivered : Event, IEventShockDelivered
    {
        public EventShockDelivered(int index, int time, short joules) : base(index, time,
            EventType.ShockDelivered)
        {
            Joules = joules;
        }

        public short Joules { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventShockDelivered, Joules);
        }
    }
}
