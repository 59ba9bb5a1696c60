/*
 * Records a three-segment interval result with one bool per segment, where true means shockable.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventSaInterval : Event, IEventSaInterval
    {
        public EventSaInterval(int index, int time, bool segment1, bool segment2, bool segment3) : base(index, time,
            EventType.SaInterval)
        {
            Segment1 = segment1;
            Segment2 = segment2;
            Segment3 = segment3;
        }

        public bool Segment1 { get; private set; }
        public bool Segment2 { get; private set; }
        public bool Segment3 { get; private set; }

        public override string ToString()
        {
            // Each flag becomes the shockable or not-shockable word, placed as arguments 0, 1 and
            // 2 in segment order. For example, true, false, true gives shockable, not shockable,
            // shockable.
            return string.Format(Resources.EventSaInterval, Segment1 ? Resources.Shockable : Resources.NotShockable, Segment2 ? Resources.Shockable : Resources.NotShockable, Segment3 ? Resources.Shockable : Resources.NotShockable);
        }
    }
}
