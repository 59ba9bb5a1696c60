/*
 * Records an action on twelve-lead analysis, tagged TwelveLeadAnalysis. The action's Description()
 * fills the EventTwelveLeadAnalysis format, which apart from the type tag is its only difference
 * from the acquisition event.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventTwelveLeadAnalysis : Event, IEventTwelveLeadAnalysis
    {
        public EventTwelveLeadAnalysis(int index, int time, TwelveLeadAction action) : base(index, time,
            EventType.TwelveLeadAnalysis)
        {
            Action = action;
        }

        public TwelveLeadAction Action { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventTwelveLeadAnalysis, Action.Description());
        }
    }
}
