/*
 * Records a pacer state change. The constructor tags the event as PacerState and stores the state,
 * and ToString inserts the state's Description() into the EventPace format.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventPace : Event, IEventPace
    {
        public EventPace(int index, int time, PacerState state) : base(index, time, EventType.PacerState)
        {
            State = state;
        }

        public PacerState State { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventPace, State.Description());
        }
    }
}
