/*
 * Records the pacing rate as a short. ToString places the raw number, unscaled by this code, into
 * the EventPaceRate resource format string.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventPaceRate : Event, IEventPaceRate
    {
        public EventPaceRate(int index, int time, short rate) : base(index, time, EventType.PaceRate)
        {
            Rate = rate;
        }

        public short Rate { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventPaceRate, Rate);
        }
    }
}
