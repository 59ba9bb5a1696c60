/*
 * Records a recorder mode change. The type given to the base is EventType.Recorder, not a
 * mode-specific value, and the text is the mode's Description() in the EventRecorderMode format.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventRecorderMode : Event, IEventRecorderMode
    {
        public EventRecorderMode(int index, int time, RecorderMode mode) : base(index, time, EventType.Recorder)
        {
            Mode = mode;
        }

        public RecorderMode Mode { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventRecorderMode, Mode.Description());
        }
    }
}
