/*
 * Records a system mode change. The SystemMode is stored at construction, nothing outside the
 * class can change it, and its Description() text goes into the EventSystemMode format.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventSystemMode : Event, IEventSystemMode
    {
        public EventSystemMode(int index, int time, SystemMode mode) : base(index, time, EventType.SystemMode)
        {
            Mode = mode;
        }

        public SystemMode Mode { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventSystemMode, Mode.Description());
        }
    }
}
