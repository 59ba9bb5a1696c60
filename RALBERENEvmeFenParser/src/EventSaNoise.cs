/*
 * Records how many segments were noisy, as a short. ToString passes that count unchanged into the
 * EventSaNoise resource format, so a count of zero shows as 0.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventSaNoise : Event, IEventSaNoise
    {
        public EventSaNoise(int index, int time, short noisySegments) : base(index, time, EventType.SaNoise)
        {
            NoisySegments = noisySegments;
        }

        public short NoisySegments { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventSaNoise, NoisySegments);
        }
    }
}
