// Written for this build: this half of ReportStripsEventSummary, which picks the events that get a
// strip, was missing.
using System.Linq;
using RALBEREN.EvmeFen.Parser;

namespace RALBEREN.EvmeFen.Rendering
{
    internal sealed partial class ReportStripsEventSummary
    {
        /// <summary>
        /// True for an event within the range, inclusive, whose type is among the selected event
        /// types; with no types selected every type is.
        /// </summary>
        private bool IsEventSelected(IEvent e, int startSecond, int endSecond)
        {
            if (e.Second < startSecond || e.Second > endSecond)
                return false;
            return GetEventTypes() == null || !GetEventTypes().Any() || GetEventTypes().Contains(e.Type);
        }
    }
}
