/*
 * Records an action on twelve-lead acquisition. It shares the TwelveLeadAction enum with the
 * analysis event, and differs from it only in its EventType and the resource format used for the
 * text.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventTwelveLeadAcquisition : Event, IEventTwelveLeadAcquisition
    {
        public EventTwelveLeadAcquisition(int index, int time, TwelveLeadAction action) : base(index, time,
            EventType.TwelveLeadAcquisition)
        {
            Action = action;
        }

        public TwelveLeadAction Action { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventTwelveLeadAcquisition, Action.Description());
        }
    }
}
