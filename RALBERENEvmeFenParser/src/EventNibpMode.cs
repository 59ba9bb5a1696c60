/*
 * Records an NIBP mode change. The NibpMode is stored once at construction, and ToString inserts
 * the mode's Description() text into the EventNibpMode resource format.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventNibpMode : Event, IEventNibpMode
    {
        public EventNibpMode(int index, int time, NibpMode mode) : base(index, time, EventType.NibpMode)
        {
            Mode = mode;
        }

        public NibpMode Mode { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventNibpMode, Mode.Description());
        }
    }
}
