/*
 * Records a lead selection event holding a LeadType. Its text is the lead's Description() alone,
 * with no surrounding resource format.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventLead : Event, IEventLead
    {
        public EventLead(int index, int time, LeadType lead) : base(index, time, EventType.Lead)
        {
            Lead = lead;
        }

        public LeadType Lead { get; private set; }

        public override string ToString()
        {
            return Lead.Description();
        }
    }
}
